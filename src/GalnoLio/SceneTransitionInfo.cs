/*
 * Carries the settings for one scene transition: a texture path, a duration in During, an easing
 * type, and a transition type that defaults to TextureWipe. The duration-only constructor leaves
 * TexturePath null.
 */
using Nez.Tweens;

namespace GalnoLio;

public class SceneTransitionInfo
{
    public readonly string TexturePath;
    public readonly float During;
    public readonly EaseType EaseType;

    public SceneTransitionType SceneTransitionType = SceneTransitionType.TextureWipe;
        
    public SceneTransitionInfo(string texturePath, float during = 1f, EaseType easeType = EaseType.Linear)
    {
        TexturePath = texturePath;
        During = during;
        EaseType = easeType;
    }

    public SceneTransitionInfo(float during, EaseType easeType = EaseType.Linear)
    {
        During = during;
        EaseType = easeType;
    }
}

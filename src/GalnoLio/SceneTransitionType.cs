namespace GalnoLio
{
    /// <summary>
    /// How a scene change looks: a fade, a circle mask, or a texture wipe with one of the wipe
    /// textures (Horizontal, Noise, Wink, Distort).
    /// </summary>
    public enum SceneTransitionType
    {
        FadeIn,
        FadeOut,
        Circle,
        TextureWipe,
        Horizontal,
        Noise,
        Wink,
        Distort
    }
}

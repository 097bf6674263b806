/*
 * Maps a world number to a scene transition type, and a transition type to a shared
 * SceneTransitionInfo, so callers can pick a transition from the world they enter. Worlds 1 to 4
 * map to Horizontal, Noise, Wink and Distort. Any other world number, and any unlisted type, falls
 * back to Horizontal.
 */
using Nez;
using GalnoLio;

namespace QualeLia
{
    public static class GlobalInfo
    {
        public static SceneTransitionInfo GetSceneTransitionFromType(SceneTransitionType sceneTransitionType)
        {
            switch (sceneTransitionType)
            {
                case SceneTransitionType.Horizontal:
                    return HorizontalTransitionInfo;
                case SceneTransitionType.Noise:
                    return NoiseTransitionInfo;
                case SceneTransitionType.Wink:
                    return WinkTransitionInfo;
                case SceneTransitionType.Distort:
                    return DistortTransitionInfo;
                default:
                    return HorizontalTransitionInfo;
            }
        }

        public static SceneTransitionType GetSceneTransitionTypeFromWorld(int world)
		{
            switch (world)
            {
				case 1:
					return SceneTransitionType.Horizontal;				
				case 2:
					return SceneTransitionType.Noise;
				case 3:
					return SceneTransitionType.Wink;
				case 4:
					return SceneTransitionType.Distort;
				default:
					return SceneTransitionType.Horizontal;
			}
		}

		//切换过渡 info
		public static SceneTransitionInfo HorizontalTransitionInfo = new SceneTransitionInfo("nez/textures/textureWipeTransition/wink",1f,Nez.Tweens.EaseType.CubicIn);
        /// <summary>
        /// These are shared static instances, so a change to one affects every later transition
        /// that uses it. Horizontal is built from the wink texture with 1f and CubicIn passed
        /// explicitly, while the others take the constructor's defaults.
        /// </summary>
        public static SceneTransitionInfo NoiseTransitionInfo = new SceneTransitionInfo("nez/textures/textureWipeTransition/noise");
        public static SceneTransitionInfo WinkTransitionInfo = new SceneTransitionInfo("nez/textures/textureWipeTransition/wink");

        public static SceneTransitionInfo DistortTransitionInfo = new SceneTransitionInfo("nez/textures/textureWipeTransition/diagonalDistort");
    }
}

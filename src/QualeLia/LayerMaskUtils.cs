/*
 * Extension that turns a LayerMask value into its int, which callers pass to the collider flag
 * helpers.
 */
using Microsoft.Xna.Framework;
using GalnoLio;

namespace QualeLia
{
    public static class LayerMaskUtils
    {
        public static int GetLayerMask(this LayerMask mask)
        {
            return (int)mask;
        }
    }
}

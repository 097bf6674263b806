// Stand-in for Nez (no registry serves it): alignment flags for UI elements, combined with |.
namespace Nez.UI
{
    public static class Align
    {
        public const int Center = 1 << 0;
        public const int Top = 1 << 1;
        public const int Bottom = 1 << 2;
        public const int Left = 1 << 3;
        public const int Right = 1 << 4;

        /// <summary>Share of the free horizontal space left of the content: 0 for Left, 1 for Right, else a half.</summary>
        internal static float Horizontal(int align) => (align & Left) != 0 ? 0 : (align & Right) != 0 ? 1 : 0.5f;

        /// <summary>Share of the free vertical space above the content: 0 for Top, 1 for Bottom, else a half.</summary>
        internal static float Vertical(int align) => (align & Top) != 0 ? 0 : (align & Bottom) != 0 ? 1 : 0.5f;
    }
}

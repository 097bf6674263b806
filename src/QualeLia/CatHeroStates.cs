/*
 * String constants for the player's animation names. Each value is the same text as its field
 * name, so callers can pass either the constant or that literal.
 */
namespace QualeLia
{
    /// <summary>
    /// The player's animation names, as CatHeroPlayer adds them to its animator.
    /// </summary>
    public static class CatHeroStates
    {
        public const string Empty = "Empty";
        public const string Fishing = "Fishing";
        public const string Idle = "Idle";
        public const string Jump = "Jump";
        public const string Fall = "Fall";
        public const string WallClip = "WallClip";
        public const string Run = "Run";
        public const string Landing = "Landing";
        public const string Slide = "Slide";
        public const string DashBack = "DashBack";
        public const string Attack = "Attack";
        public const string Throw = "Throw";
        public const string ClipAttack = "ClipAttack";
        /// <summary>
        /// AttackDown and AttackDownLanding are separate keys, so the landing part of a downward
        /// attack has its own animation name.
        /// </summary>
        public const string AttackDown = "AttackDown";
        public const string AttackDownLanding = "AttackDownLanding";
        public const string AirAttack = "AirAttack";
        public const string Hit = "Hit";
        public const string Dead = "Dead";
    }
}

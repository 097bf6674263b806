namespace QualeLia
{
    /// <summary>
    /// Sound effects, by file name under Content/Audio/SFX.
    /// </summary>
    public static class FMODSfxKey
    {
        public const string boss_appear = "boss_appear";
        public const string enemy_dead_fall = "enemy_dead_fall";
        public const string enemy_explode = "enemy_explode";
        public const string enemy_fire_bullet = "enemy_fire_bullet";
    }
}

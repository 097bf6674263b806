namespace QualeLia
{
    /// <summary>
    /// The player's sound effects, by file name under Content/Audio/SFX.
    /// </summary>
    public static class CatAudioNames
    {
        public const string cat_attack = "cat_attack";
        public const string cat_dead = "cat_dead";
        public const string cat_jump = "cat_jump";
        public const string cat_landing = "cat_landing";
        public const string jumper = "jumper";
        public const string touchBox = "touch_box";
    }
}

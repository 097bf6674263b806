namespace QualeLia
{
    /// <summary>
    /// Songs, by file name under Content/Audio/Bgm.
    /// </summary>
    public static class FMODSongKey
    {
        public const string boss02 = "boss02";
        public const string boss04 = "boss04";
    }
}

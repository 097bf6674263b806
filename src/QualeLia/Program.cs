namespace QualeLia
{
#if WINDOWS || LINUX
    /// <summary>
    /// The main class.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        public static void Main(string[] args)
        {
            GameEntry entry = new GameEntry();
            entry.Start(args);
        }
    }
#endif
}

// Stand-in for XNA's Microsoft.Xna.Framework.Storage (MonoGame 3.8 no longer has it): StorageContainer on the file system.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// Paths are file-system paths as given (the callers pass full paths under their storage root).
    /// </summary>
    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer()
        {
        }

        public bool DirectoryExists(string directory)
        {
            return Directory.Exists(directory);
        }

        public void CreateDirectory(string directory)
        {
            Directory.CreateDirectory(directory);
        }

        public bool FileExists(string file)
        {
            return File.Exists(file);
        }

        public Stream OpenFile(string file, FileMode fileMode)
        {
            return File.Open(file, fileMode);
        }

        /// <summary>
        /// Nothing is held open by the container itself: each stream from OpenFile is closed by its user.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

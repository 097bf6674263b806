/*
 * Writes log lines to a text file under the storage root and echoes them to Nez's debug log and
 * debug console. Each file write first opens the storage container synchronously to ensure the
 * root directory exists, then appends one timestamped line.
 */
using System.IO;
using System.Threading;
using Microsoft.Xna.Framework.Storage;
using Nez;

namespace GalnoLio.Utils
{
    public static class Logger
    {
        private static string RootPath => Storage.GetStorageRoot();

        public static string LogPath => Path.Combine(RootPath, "log.txt");

        public static void Log(string log)
        {
            // The file write comes first, so its storage wait delays the console line.
            LogToFile(log);
            LogToConsole(log);
        }
        
        public static void LogToFile(string log)
        {
            CheckLogFolder();
            // The true argument opens in append mode and creates the file if it is missing. Each
            // line is prefixed with the local time in general date/time format and ends with a
            // bare newline.
            var streamWriter = new StreamWriter(LogPath, true);
            var time = System.DateTime.Now.ToString("G");
            streamWriter.Write(time + ": " + log + "\n");
            streamWriter.Close();
            Debug.Log(log);
        }

        public static void LogToConsole(string log)
        {
            Nez.Console.DebugConsole.Instance.Log(log);
        }

        /// <summary>
        /// Runs on every LogToFile call and blocks the calling thread, polling every 1 ms until the
        /// device selection and the container opening both complete.
        /// </summary>
        private static void CheckLogFolder()
        {
            //save path
            var result = StorageDevice.BeginShowSelector(null, null);
            while (!result.IsCompleted)
            {
                //wait
                Thread.Sleep(1);
            }

            //get the device
            var device = StorageDevice.EndShowSelector(result);
            //open the container
            result = device.BeginOpenContainer("SaveData", null, null);
            while (!result.IsCompleted)
            {
                //wait
                Thread.Sleep(1);
            }

            var container = device.EndOpenContainer(result);
            // Creates the storage root inside the container only when it is missing, and disposes
            // the container afterwards.
            if (!container.DirectoryExists(RootPath))
            {
                container.CreateDirectory(RootPath);
            }
            
            container.Dispose();
        }
    }
}

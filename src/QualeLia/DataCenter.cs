/*
 * Keeps one lazily created holder for save data and moves it between a save file and memory
 * through the XNA storage container API. Load and Save both block while the storage selector and
 * the container open, polling with one-millisecond sleeps. Both then work on a file whose name
 * comes from a shared static prefix. Load must run before Save: only Load assigns gameData and may
 * switch the prefix to the Steam account ID.
 */
using Microsoft.Xna.Framework.Storage;
using Nez;
using System;
using System.IO;
using System.Text;


namespace QualeLia
{
    public class DataCenter
    {
        private static DataCenter instance;
        private static string savePrefix = "offline";

        private SaveGameData gameData;
        
        /// <summary>
        /// Creates the single instance on first access; the constructor is private, so this
        /// property is the only way to get one.
        /// </summary>
        public static DataCenter Instance => instance ?? (instance = new DataCenter());

        private static string RootPath => Nez.Storage.GetStorageRoot();
        /// <summary>
        /// Depends on savePrefix, which stays "offline" until Load finds an initialized store SDK.
        /// </summary>
        public static string SavePath => Path.Combine(RootPath, savePrefix + ".sav");

        public SaveGameData SaveGameData => gameData;


        private DataCenter()
        {         
        }

        public void Save()
        {

            // Prompt the user for the storage device to use
            IAsyncResult result = StorageDevice.BeginShowSelector(null, null);

            // Polls until the selector completes, blocking the calling thread meanwhile.
            while (!result.IsCompleted)
            {
                System.Threading.Thread.Sleep(1);
            }

            StorageDevice device = StorageDevice.EndShowSelector(result);

            result = device.BeginOpenContainer("SaveData", null, null);

            while (!result.IsCompleted)
            {
                System.Threading.Thread.Sleep(1);
            }

            StorageContainer container = device.EndOpenContainer(result);

            // FileMode.Create replaces any existing file at SavePath, so the previous save is
            // overwritten.
            Stream stream = container.OpenFile(SavePath, FileMode.Create);
            gameData.Serialize(stream);
            stream.Close();

            container.Dispose();
        }

        public void Load()
        {

            // Prompt the user for the storage device to use
            IAsyncResult result = StorageDevice.BeginShowSelector(null, null);

            while (!result.IsCompleted)
            {
                System.Threading.Thread.Sleep(1);
            }

            StorageDevice device = StorageDevice.EndShowSelector(result);

            result = device.BeginOpenContainer("SaveData", null, null);

            while (!result.IsCompleted)
            {
                System.Threading.Thread.Sleep(1);
            }

            StorageContainer container = device.EndOpenContainer(result);
            if (!container.DirectoryExists(RootPath))
            {
                container.CreateDirectory(RootPath);
            }

            // This must come before the FileExists check, because SavePath reads savePrefix; for
            // example, account ID 12345 gives "12345.sav" under the storage root.
            if (GalnoLio.SDKService.Initialized)
            {
                var id = Steamworks.SteamUser.GetSteamID().GetAccountID();
                savePrefix = id.ToString();
                GalnoLio.Utils.Logger.Log("AccountId: " + id);
            }
            else
            {
                GalnoLio.Utils.Logger.Log("AccountId: offline");
            }

            if (!container.FileExists(SavePath))
            {
                // With no save file yet, Load starts fresh data with MaxCompleteWorld set to 1.
                gameData = new SaveGameData();
                gameData.MaxCompleteWorld = 1;
            }
            else
            {
                Stream stream = container.OpenFile(SavePath, FileMode.Open);
                byte[] fileBytes = new byte[stream.Length];
                int bytesInStream;
                // The buffer is sized to the whole stream, and each pass decodes the full buffer
                // as UTF-8 and replaces gameData with the deserialized result.
                while ((bytesInStream = stream.Read(fileBytes, 0, fileBytes.Length)) > 0)
                {
                    string str = System.Text.Encoding.UTF8.GetString(fileBytes, 0, fileBytes.Length);
                    gameData = QualeLia.SaveGameData.Deserialize(str);
                }
                stream.Close();
            }
            container.Dispose();
        }
    }
}

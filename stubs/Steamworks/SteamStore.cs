// Stand-in for Steamworks.NET (no registry serves it): the stand-in client's current user and its stored state (one JSON file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Json;

namespace Steamworks
{
    internal sealed class StoreData
    {
        public Dictionary<ulong, UserData> Users { get; set; } = new Dictionary<ulong, UserData>();
        public List<BoardData> Leaderboards { get; set; } = new List<BoardData>();
    }

    internal sealed class UserData
    {
        public string Name { get; set; }
        public List<string> Achievements { get; set; } = new List<string>();
    }

    internal sealed class BoardData
    {
        public ulong Id { get; set; }
        public string Name { get; set; }
        public bool Ascending { get; set; }

        /// <summary>
        /// In the order the scores were set, so equal scores rank the earlier one first.
        /// </summary>
        public List<EntryData> Entries { get; set; } = new List<EntryData>();
    }

    internal sealed class EntryData
    {
        public ulong SteamId { get; set; }
        public int Score { get; set; }
    }

    /// <summary>
    /// The user is STEAM_STANDIN_USER (else the machine's user name) with account id STEAM_STANDIN_ID
    /// (else one derived from the name). The state lives in steam-standin.json in STEAM_STANDIN_DIR
    /// (else LocalApplicationData/steam-standin).
    /// </summary>
    internal static class SteamStore
    {
        // A 64-bit id of an individual account in the public universe: the account id is its low 32 bits.
        private const ulong IndividualAccountBase = 0x0110000100000000UL;

        private static StoreData data;
        private static string filePath;
        private static string userName;
        private static ulong userSteamId;

        public static StoreData Data
        {
            get
            {
                EnsureLoaded();
                return data;
            }
        }

        public static string UserName
        {
            get
            {
                EnsureLoaded();
                return userName;
            }
        }

        public static ulong UserSteamId
        {
            get
            {
                EnsureLoaded();
                return userSteamId;
            }
        }

        public static UserData CurrentUser => Data.Users[userSteamId];

        public static void Load()
        {
            userName = Environment.GetEnvironmentVariable("STEAM_STANDIN_USER");
            if (string.IsNullOrEmpty(userName))
            {
                userName = Environment.UserName;
            }

            var idSetting = Environment.GetEnvironmentVariable("STEAM_STANDIN_ID");
            var accountId = string.IsNullOrEmpty(idSetting) ? AccountIdFromName(userName) : uint.Parse(idSetting);
            userSteamId = IndividualAccountBase | accountId;

            var folder = Environment.GetEnvironmentVariable("STEAM_STANDIN_DIR");
            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "steam-standin");
            }

            filePath = Path.Combine(folder, "steam-standin.json");
            data = File.Exists(filePath)
                ? JsonSerializer.Deserialize<StoreData>(File.ReadAllText(filePath))
                : new StoreData();

            if (!data.Users.TryGetValue(userSteamId, out var user))
            {
                user = new UserData();
                data.Users[userSteamId] = user;
            }

            user.Name = userName;
            SteamUserStats.LoadCurrentStats();
        }

        public static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllText(filePath, JsonSerializer.Serialize(data, new JsonSerializerOptions { WriteIndented = true }));
        }

        private static void EnsureLoaded()
        {
            if (data == null)
            {
                Load();
            }
        }

        /// <summary>
        /// FNV-1a over the name's UTF-8 bytes: the same name gives the same id in every run.
        /// </summary>
        private static uint AccountIdFromName(string name)
        {
            uint hash = 2166136261;
            foreach (var b in Encoding.UTF8.GetBytes(name))
            {
                hash = (hash ^ b) * 16777619;
            }

            return hash == 0 ? 1 : hash;
        }
    }
}

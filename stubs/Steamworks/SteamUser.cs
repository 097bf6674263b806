// Stand-in for Steamworks.NET (no registry serves it): SteamUser, SteamFriends and SteamUtils.
using System;

namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return new CSteamID(SteamStore.UserSteamId);
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return SteamStore.UserName;
        }

        /// <summary>
        /// The name a user had when last seen by this stand-in; an empty string for an unknown id.
        /// </summary>
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            return SteamStore.Data.Users.TryGetValue(steamIDFriend.m_SteamID, out var user) ? user.Name : "";
        }
    }

    public static class SteamUtils
    {
        /// <summary>
        /// The app id from STEAM_STANDIN_APPID, else 0 (no app id known).
        /// </summary>
        public static uint GetAppID()
        {
            var setting = Environment.GetEnvironmentVariable("STEAM_STANDIN_APPID");
            return string.IsNullOrEmpty(setting) ? 0 : uint.Parse(setting);
        }
    }
}

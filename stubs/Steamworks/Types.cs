// Stand-in for Steamworks.NET (no registry serves it): ids and handles (CSteamID, CGameID, SteamAPICall_t, leaderboard handles).
namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        /// <summary>
        /// The account id is the low 32 bits of the 64-bit id.
        /// </summary>
        public uint GetAccountID()
        {
            // Gives the low 32 bits as a plain uint; Steamworks.NET wraps the same value in an
            // AccountID_t.
            return (uint)(m_SteamID & 0xFFFFFFFFUL);
        }

        public static bool operator ==(CSteamID a, CSteamID b) => a.m_SteamID == b.m_SteamID;
        public static bool operator !=(CSteamID a, CSteamID b) => a.m_SteamID != b.m_SteamID;
        public override bool Equals(object obj) => obj is CSteamID other && other.m_SteamID == m_SteamID;
        public override int GetHashCode() => m_SteamID.GetHashCode();
        public override string ToString() => m_SteamID.ToString();
    }

    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(uint nAppID)
        {
            m_GameID = nAppID;
        }

        public override string ToString() => m_GameID.ToString();
    }

    /// <summary>
    /// Unlike Steamworks.NET, this stub defines no == or != operators for SteamAPICall_t.
    /// </summary>
    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }

        public override string ToString() => m_SteamAPICall.ToString();
    }

    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;

        public SteamLeaderboard_t(ulong value)
        {
            m_SteamLeaderboard = value;
        }

        public static bool operator ==(SteamLeaderboard_t a, SteamLeaderboard_t b) => a.m_SteamLeaderboard == b.m_SteamLeaderboard;
        public static bool operator !=(SteamLeaderboard_t a, SteamLeaderboard_t b) => a.m_SteamLeaderboard != b.m_SteamLeaderboard;
        public override bool Equals(object obj) => obj is SteamLeaderboard_t other && other.m_SteamLeaderboard == m_SteamLeaderboard;
        public override int GetHashCode() => m_SteamLeaderboard.GetHashCode();
        public override string ToString() => m_SteamLeaderboard.ToString();
    }

    public struct SteamLeaderboardEntries_t
    {
        public ulong m_SteamLeaderboardEntries;

        public SteamLeaderboardEntries_t(ulong value)
        {
            m_SteamLeaderboardEntries = value;
        }

        public override string ToString() => m_SteamLeaderboardEntries.ToString();
    }
}

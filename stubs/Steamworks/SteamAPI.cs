// Stand-in for Steamworks.NET (no registry serves it): SteamAPI start-up and the queue of async call results.
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        private static ulong lastCallHandle;
        private static readonly List<KeyValuePair<ulong, object>> pendingResults = new List<KeyValuePair<ulong, object>>();
        private static readonly Dictionary<ulong, ICallResult> waitingCallResults = new Dictionary<ulong, ICallResult>();

        /// <summary>
        /// The stand-in client is always there: Init loads the stored state of the current user
        /// (from STEAM_STANDIN_DIR as it is now) and succeeds.
        /// </summary>
        public static bool Init()
        {
            SteamStore.Load();
            return true;
        }

        /// <summary>
        /// Delivers every result queued before this call to the CallResult set with its handle.
        /// Results queued by the handlers themselves wait for the next call.
        /// </summary>
        public static void RunCallbacks()
        {
            var results = pendingResults.ToArray();
            pendingResults.Clear();

            foreach (var result in results)
            {
                if (waitingCallResults.TryGetValue(result.Key, out var callResult))
                {
                    waitingCallResults.Remove(result.Key);
                    callResult.Dispatch(result.Value, false);
                }
            }
        }

        internal static SteamAPICall_t QueueResult(object result)
        {
            lastCallHandle++;
            pendingResults.Add(new KeyValuePair<ulong, object>(lastCallHandle, result));
            return new SteamAPICall_t(lastCallHandle);
        }

        internal static void WaitFor(ulong handle, ICallResult callResult)
        {
            waitingCallResults[handle] = callResult;
        }

        internal static void StopWaiting(ulong handle)
        {
            waitingCallResults.Remove(handle);
        }
    }
}

// Stand-in for Steamworks.NET (no registry serves it): CallResult<T>, the handler of one async call's result.
namespace Steamworks
{
    internal interface ICallResult
    {
        void Dispatch(object result, bool ioFailure);
    }

    public sealed class CallResult<T> : ICallResult
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        private readonly APIDispatchDelegate handler;
        private ulong handle;

        private CallResult(APIDispatchDelegate handler)
        {
            this.handler = handler;
        }

        public static CallResult<T> Create(APIDispatchDelegate func)
        {
            return new CallResult<T>(func);
        }

        /// <summary>
        /// Binds this CallResult to the call; a call it was bound to before is no longer waited for.
        /// </summary>
        public void Set(SteamAPICall_t hAPICall)
        {
            if (handle != 0)
            {
                SteamAPI.StopWaiting(handle);
            }

            handle = hAPICall.m_SteamAPICall;
            SteamAPI.WaitFor(handle, this);
        }

        void ICallResult.Dispatch(object result, bool ioFailure)
        {
            handle = 0;
            handler((T)result, ioFailure);
        }
    }
}

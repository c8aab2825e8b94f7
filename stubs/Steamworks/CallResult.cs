// Stand-in for Steamworks.NET's CallResult<T>: hands an API call's answer to its handler on the next SteamAPI.RunCallbacks.
using System;

namespace Steamworks
{
    public class CallResult<T>
    {
        SteamAPICall_t call;

        /// <summary>Setting another call drops the one this object waited for.</summary>
        public void Set(SteamAPICall_t call, Action<T, bool> handler)
        {
            this.call = call;
            SteamAPI.Queue(() =>
            {
                if (this.call == call && SteamAPI.Take(call, out object result))
                    handler((T)result, false);
            });
        }
    }
}

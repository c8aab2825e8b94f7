// Stand-in for Steamworks.NET's SteamAPI: the signed-in session, and the answers queued until RunCallbacks hands them on.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static bool running;
        internal static CSteamID user;
        internal static readonly Dictionary<CSteamID, string> names = new();

        static ulong lastCall;
        static readonly Dictionary<SteamAPICall_t, object> results = new();
        static readonly Queue<Action> queue = new();

        /// <summary>Answers queued while a run hands on others wait for the next run, as Steam's do for the next frame.</summary>
        public static void RunCallbacks()
        {
            for (int n = queue.Count; n > 0 && running; n--)
                queue.Dequeue()();
        }

        internal static void SignIn(CSteamID steamId, string personaName)
        {
            running = true;
            user = steamId;
            names[steamId] = personaName;
            SteamUserStats.received = false;
        }

        internal static void Shutdown()
        {
            running = false;
            SteamUserStats.received = false;
            queue.Clear();
            results.Clear();
        }

        internal static void Queue(Action answer)
        {
            if (running)
                queue.Enqueue(answer);
        }

        internal static void Post<T>(T data) => Queue(() => Callback<T>.Raise(data));

        /// <summary>Registers an API call that has already been answered with result; an invalid call while Steam is down.</summary>
        internal static SteamAPICall_t Call(object result)
        {
            if (!running)
                return default;
            var call = new SteamAPICall_t(++lastCall);
            results[call] = result;
            return call;
        }

        internal static bool Take(SteamAPICall_t call, out object result) => results.Remove(call, out result);
    }
}

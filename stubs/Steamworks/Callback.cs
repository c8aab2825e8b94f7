// Stand-in for Steamworks.NET's Callback<T>: handlers that Steam's posted events of type T reach on SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public class Callback<T>
    {
        static readonly List<WeakReference<Callback<T>>> registered = new();
        readonly Action<T> handler;

        Callback(Action<T> handler) { this.handler = handler; }

        /// <summary>The registration lasts while the returned object is referenced.</summary>
        public static Callback<T> Create(Action<T> handler)
        {
            var callback = new Callback<T>(handler);
            registered.Add(new WeakReference<Callback<T>>(callback));
            return callback;
        }

        internal static void Raise(T data)
        {
            registered.RemoveAll(r => !r.TryGetTarget(out _));
            foreach (var r in registered.ToArray())
                if (r.TryGetTarget(out var callback))
                    callback.handler(data);
        }
    }
}

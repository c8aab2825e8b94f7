// Stand-in for the Oculus Platform SDK's requests: each is already answered and hands its message to OnComplete at once.
using System;

namespace Oculus.Platform
{
    public class Request
    {
        readonly Message message;

        internal Request(Message message) { this.message = message; }

        public void OnComplete(Action<Message> callback) { callback(message); }
    }

    public class Request<T>
    {
        readonly Message<T> message;

        internal Request(Message<T> message) { this.message = message; }

        public void OnComplete(Action<Message<T>> callback) { callback(message); }
    }
}

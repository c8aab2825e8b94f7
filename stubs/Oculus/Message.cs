// Stand-in for the Oculus Platform SDK's messages: the answer to a request, or its error.
using Oculus.Platform.Models;

namespace Oculus.Platform
{
    public class Message
    {
        readonly Error error;

        internal Message(Error error) { this.error = error; }

        public bool IsError => error != null;

        public Error GetError() { return error; }
    }

    public class Message<T> : Message
    {
        internal Message(T data, Error error) : base(error) { Data = data; }

        public T Data { get; }
    }
}

// Stand-in for the Oculus Platform SDK's models used by the game.
namespace Oculus.Platform.Models
{
    public class Error
    {
        internal Error(int code, string message) { Code = code; Message = message; }

        public int Code { get; }
        public string Message { get; }
    }

    public class User
    {
        public ulong ID { get; }
        public string OculusID { get; }
    }

    public class PlatformInitialize { }
}

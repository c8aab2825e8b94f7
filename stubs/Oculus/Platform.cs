// Stand-in for the Oculus Platform SDK's services: initialising succeeds, the entitlement check always refuses, no user is signed in.
using Oculus.Platform.Models;

namespace Oculus.Platform
{
    public static class Core
    {
        public static Request<PlatformInitialize> AsyncInitialize()
        {
            return new Request<PlatformInitialize>(new Message<PlatformInitialize>(new PlatformInitialize(), null));
        }
    }

    /// <summary>A licence check: it has no setting or hook that lets it pass.</summary>
    public static class Entitlements
    {
        public static Request IsUserEntitledToApplication()
        {
            return new Request(new Message(new Error(1, "The user is not entitled to this application.")));
        }
    }

    public static class Users
    {
        public static Request<User> GetLoggedInUser()
        {
            return new Request<User>(new Message<User>(null, new Error(1, "No user is signed in.")));
        }
    }
}

// Stand-in for Steamworks.NET's SteamUser, SteamFriends and SteamUtils: the signed-in user, known names and the app id.
namespace Steamworks
{
    public static class SteamUser
    {
        public static CSteamID GetSteamID() => SteamAPI.user;
    }

    public static class SteamFriends
    {
        /// <summary>Names are known for users who have signed in; others are "".</summary>
        public static string GetFriendPersonaName(CSteamID steamIDFriend) =>
            SteamAPI.names.TryGetValue(steamIDFriend, out string name) ? name : "";
    }

    public static class SteamUtils
    {
        public static uint GetAppID() => 480;
    }
}

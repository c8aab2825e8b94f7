/// <summary>
/// Which leaderboard table a display shows.
/// </summary>
public enum LeaderboardDisplayType
{
    Local,
    Friend,
    Global
}

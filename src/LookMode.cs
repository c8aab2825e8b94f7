/// <summary>
/// Where a drone looks.
/// </summary>
public enum LookMode
{
    Player,
    Down,
    Forward
}

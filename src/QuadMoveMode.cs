/// <summary>
/// Quad walker movement modes.
/// </summary>
public enum QuadMoveMode
{
    Running,
    Sniper,
    Leaping,
    StaggerLeft,
    StaggerRight
}

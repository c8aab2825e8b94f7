/// <summary>
/// Strafing states of armed bikes.
/// </summary>
public enum StrafingState
{
    None,
    Unaware,
    Strafing,
    Recovering
}

/// <summary>
/// Spider tank movement states.
/// </summary>
public enum SpiderTankMovementState
{
    Stopped,
    Cruising,
    Jumping,
    Dying,
    Exploded
}

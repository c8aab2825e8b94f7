/// <summary>
/// Hammerhead movement goals. Intro comes first: it is the goal the boss starts with.
/// </summary>
public enum HammerheadMoveGoal
{
    Intro,
    Surface,
    Forward,
    Lower,
    Under,
    Upper,
    Over,
    DeathUp,
    DeathDown
}

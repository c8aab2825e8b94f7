/// <summary>
/// Repeated roadside placement whose spawning a follower, such as a boss, pauses and resumes as it moves;
/// Delaying tells whether it is paused.
/// </summary>
public class FollowerRepeatedPlacement : RoadsideRepeatedPlacement
{
    public bool Delaying => delaying;
}

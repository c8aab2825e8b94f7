/// <summary>
/// How a repel zone pushes enemies.
/// </summary>
public enum RepelMethod
{
    RepellerDown,
    RepellerY,
    AwayOneWay,
    TowardsRoadCenter
}

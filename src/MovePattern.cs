/// <summary>
/// Movement patterns of flyers and drones.
/// </summary>
public enum MovePattern
{
    Primary,
    Secondary,
    BetweenSpawn
}

/// <summary>
/// What a building placer puts down: Random picks a kind at random.
/// </summary>
public enum BuildingPlacerType
{
    Random,
    Mega,
    Cluster
}

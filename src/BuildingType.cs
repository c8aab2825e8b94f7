/// <summary>
/// Building kinds; keys of the building pool.
/// </summary>
public enum BuildingType
{
    Simple,
    Short,
    Small,
    Medium,
    Large,
    Mega,
    Cluster
}

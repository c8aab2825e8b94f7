/// <summary>
/// Fill bands of a meter, from empty to full.
/// </summary>
public enum MeterThreshold
{
    Empty,
    Critical,
    VeryLow,
    Low,
    Normal,
    Full
}

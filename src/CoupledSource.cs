/// <summary>
/// What an enemy was coupled to.
/// </summary>
public enum CoupledSource
{
    Train
}

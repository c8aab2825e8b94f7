/// <summary>
/// Sign kinds on buildings.
/// </summary>
public enum SignType
{
    any,
    small,
    standard
}

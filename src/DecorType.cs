/// <summary>
/// Decor kinds on buildings.
/// </summary>
public enum DecorType
{
    any,
    small,
    standard,
    roof
}

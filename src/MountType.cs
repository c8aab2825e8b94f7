/// <summary>
/// How decor and signs are mounted.
/// </summary>
public enum MountType
{
    bottom,
    side,
    center
}

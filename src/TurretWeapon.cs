/// <summary>
/// Weapons a turret mount can carry. None means no pick.
/// </summary>
public enum TurretWeapon
{
    None,
    Gun,
    DoubleGun,
    Missile,
    Eye,
    Vertical,
    Gatling
}

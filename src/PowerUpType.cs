/// <summary>
/// Power-up kinds. The save file stores them as ints, and 12 (BaseFiring) marks an empty slot.
/// </summary>
public enum PowerUpType
{
    None,
    Key,
    Health,
    BigHealth,
    SmallHealth,
    MiniHealth,
    Missile,
    MissileLarge,
    Grenade,
    GrenadeLarge,
    MSpread,
    Twin,
    BaseFiring = 12,
    MLaser,
    Burster,
    MachineGun,
    SSpread,
    Flak,
    Handcannon,
    SLaser,
    Sword
}

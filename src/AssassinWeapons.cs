using System;

/// <summary>
/// Bit flags, so an enemy can carry any mix. Keep each value a distinct power of two.
/// </summary>
[Flags]
public enum AssassinWeapons
{
    BasicFire = 1,
    TwinGuns = 2,
    Missile = 4,
    Grenade = 8,
    Mine = 16,
    Mines = 32
}

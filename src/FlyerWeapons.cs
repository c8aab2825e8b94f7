using System;

/// <summary>
/// Bit flags, so an enemy can carry any mix. Keep each value a distinct power of two.
/// </summary>
[Flags]
public enum FlyerWeapons
{
    TwinGuns = 1,
    TripleGuns = 2,
    Roller = 4,
    Missile = 8,
    DoubleMissile = 16,
    Laser = 32
}

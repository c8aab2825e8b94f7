using System;

/// <summary>
/// Bit flags, so an enemy can carry any mix. Keep each value a distinct power of two.
/// </summary>
[Flags]
public enum QuadWeapons
{
    Missile = 1,
    Grenade = 2,
    Beam = 4
}

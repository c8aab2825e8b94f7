using System;

/// <summary>
/// Bit flags, so an enemy can carry any mix. Keep each value a distinct power of two.
/// </summary>
[Flags]
public enum HarasserWeapons
{
    Missile = 1,
    Mines = 2
}

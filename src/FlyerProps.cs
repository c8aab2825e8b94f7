using System;

/// <summary>
/// Bit flags, so an enemy can carry any mix. Keep each value a distinct power of two.
/// </summary>
[Flags]
public enum FlyerProps
{
    Ears = 1,
    LowerWings = 2,
    UpperWings = 4,
    SmallTurbine = 8,
    LargeTurbine = 16,
    Antenna = 32
}

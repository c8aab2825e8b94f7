using System;
using UnityEngine;

/// <summary>
/// Bit flags, so a bike can carry any mix of weapons. Keep each value a distinct power of two.
/// </summary>
[Flags]
public enum BikeWeapons
{
    Nothing = 0,
    TwinGuns = 1,
    Roller = 2,
    Missile = 4
}

public class BikeConfiguration : EnemyConfiguration
{
    public bool skipSpawnAnimation;
    
    [EnumFlag]
    [Header("Weapons")]
    public BikeWeapons weapons;
    
    // The leading numbers on these properties are for matching with part indexes for easier inspector setup
    public int body;
    public int front;
    public int rear;
    public int top;
    
    public bool shellArmor;
    public bool extraArmor;
}

/*
 * Weapon flags and per-side turret choices that HarasserPartManager applies when a configuration's
 * name matches.
 */
using UnityEngine;

public class HarasserConfiguration : EnemyConfiguration
{
    [Header("Weapons")]
    [EnumFlag]
    public HarasserWeapons weapons;
    public TurretWeapon rightTurret;
    public TurretWeapon leftTurret;
}

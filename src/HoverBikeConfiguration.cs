/*
 * Weapon flags added to the shared enemy configuration for hover bikes.
 */
using UnityEngine;

public class HoverBikeConfiguration : EnemyConfiguration
{
    [Header("Weapons")]
    [EnumFlag]
    public HoverBikeWeapons weapons;
}

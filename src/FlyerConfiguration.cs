/*
 * Weapon and prop flag sets plus a basic fire switch for one named flyer variant.
 */
using UnityEngine;

public class FlyerConfiguration : EnemyConfiguration
{
    [Header("Weapons"), EnumFlag]
    public FlyerWeapons weapons;
    [Header("Props"), EnumFlag]
    public FlyerProps props;
    public bool basicFire = true;
}

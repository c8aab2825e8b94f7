/*
 * Inspector settings: a quad's weapon flags and its two turrets.
 */
using UnityEngine;

public class QuadConfiguration : EnemyConfiguration {
    [EnumFlag]
    [Header("Weapons")]
    public QuadWeapons weapons;

    public TurretWeapon rightTurret;
    public TurretWeapon leftTurret;
}

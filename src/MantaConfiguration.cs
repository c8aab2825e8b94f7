/*
 * Holds one named manta setup: 1-based door spawner numbers, where 0 enables none, and a turret
 * for each of four mounts.
 */
using UnityEngine;

public class MantaConfiguration : EnemyConfiguration
{
    public int cargoSpawner;
    public int leftDoorSpawner;
    public int rightDoorSpawner;
    public TurretWeapon underLeftTurret;
    public TurretWeapon underRightTurret;
    public TurretWeapon sideLeftTurret;
    public TurretWeapon sideRightTurret;
}

/*
 * Configures the spider tank's parts as the base manager does, then arms both turret mounts with
 * DoubleGun whatever the name.
 */
using UnityEngine;

public class SpiderTankPartManager : EnemyPartManager
{
    public TurretMountManager rightTurretMount;
    public TurretMountManager leftTurretMount;

    public override void ConfigureByName(string name, bool awardsPoints)
    {
        base.ConfigureByName(name, awardsPoints);
        rightTurretMount.AssignTurret(TurretWeapon.DoubleGun);
        leftTurretMount.AssignTurret(TurretWeapon.DoubleGun);
    }
}

/// <summary>
/// Main gun firing modes, picked from the power-ups the gun holds.
/// </summary>
public enum MainGunType
{
    Cannon,
    Twin,
    Spread,
    TwinSpread,
    Burster,
    TwinBurster,
    Cluster,
    TwinCluster,
    Beam,
    TwinBeam,
    Arcbeam,
    TwinArcbeam,
    MachineGun,
    TwinMachineGun,
    Blaster,
    TwinBlaster,
    Thumper,
    TwinThumper
}

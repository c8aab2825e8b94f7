/*
 * Applies a named configuration to the manta. The first MantaConfiguration on the object whose
 * configName matches picks which door spawners are shown and spawning, and which turret goes on
 * each of the four mounts. The chosen spawners are kept so DiableSpawners can later stop each one
 * that was found.
 */
using UnityEngine;

public class MantaPartManager : EnemyPartManager
{
    public Transform cargoDoors;
    public Transform leftDoors;
    public Transform rightDoors;
    public TurretMountManager underLeftTurretMount;
    public TurretMountManager underRightTurretMount;
    public TurretMountManager sideLeftTurretMount;
    public TurretMountManager sideRightTurretMount;

    BossEnemySpawner usedCargo;
    BossEnemySpawner usedLeft;
    BossEnemySpawner usedRight;

    public override void ConfigureByName(string name, bool awardsPoints)
    {
        base.ConfigureByName(name, awardsPoints);

        foreach (var c in GetComponents<MantaConfiguration>())
        {
            if (c.configName == name)
            {
                AssignSpawners(c.cargoSpawner, c.leftDoorSpawner, c.rightDoorSpawner);
                underLeftTurretMount.AssignTurret(c.underLeftTurret);
                underRightTurretMount.AssignTurret(c.underRightTurret);
                sideLeftTurretMount.AssignTurret(c.sideLeftTurret);
                sideRightTurretMount.AssignTurret(c.sideRightTurret);
                pointValue = awardsPoints ? c.pointValue : 0;
                return;
            }
        }
    }

    public void DiableSpawners()
    {
        // Each reference stays null until AssignSpawners picks a door, so these checks let the
        // method run before configuration or with no door chosen.
        if (usedCargo != null)
        {
            usedCargo.Spawning = false;
        }

        if (usedLeft != null)
        {
            usedLeft.Spawning = false;
        }

        if (usedRight != null)
        {
            usedRight.Spawning = false;
        }
    }

    void AssignSpawners(int cargo, int left, int right)
    {
        for (int i = 0; i < cargoDoors.childCount; i++)
        {
            // Door numbers are 1-based: 1 keeps child 0 active. A value of 0, or one above
            // childCount, hides every child and leaves the stored spawner as it was.
            cargoDoors.GetChild(i).gameObject.SetActive(i == cargo - 1);
            if (i == cargo - 1)
            {
                // The cargo spawner is used without a null check, so the chosen cargo child needs
                // a BossEnemySpawner.
                usedCargo = cargoDoors.GetChild(i).gameObject.GetComponent<BossEnemySpawner>();
                usedCargo.Spawning = true;
            }
        }

        for (int i = 0; i < leftDoors.childCount; i++)
        {
            leftDoors.GetChild(i).gameObject.SetActive(i == left - 1);
            if (i == left - 1)
            {
                usedLeft = leftDoors.GetChild(i).gameObject.GetComponent<BossEnemySpawner>();
                // A side door without a spawner leaves usedLeft null, which DiableSpawners skips.
                if (usedLeft != null)
                {
                    usedLeft.Spawning = true;
                }
            }
        }

        for (int i = 0; i < rightDoors.childCount; i++)
        {
            rightDoors.GetChild(i).gameObject.SetActive(i == right - 1);
            if (i == right - 1)
            {
                usedRight = rightDoors.GetChild(i).gameObject.GetComponent<BossEnemySpawner>();
                if (usedRight != null)
                {
                    usedRight.Spawning = true;
                }
            }
        }
    }
}

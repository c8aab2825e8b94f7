/*
 * TurretPicks picks a turret weapon by weighted random choice, and can optionally remove a pick
 * from future draws. TurretMountManager shows the child model matching a weapon, found by name,
 * and sets the swivel audio clip for single or double guns.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TurretPick
{
    public TurretWeapon type;
    public int weight = 1;
}

[System.Serializable]
public class TurretPicks
{
    public List<TurretPick> availableChoices;

    /// <summary>
    /// Cached sum of the weights. It is only recomputed when it is zero or after an exclusion, so
    /// other weight edits are not picked up.
    /// </summary>
    int totalWeight;
    public void GetTotalWeight()
    {
        totalWeight = 0;
        foreach (TurretPick pick in availableChoices)
        {
            totalWeight += pick.weight;
        }
    }

    public TurretWeapon GetRandomPick(bool excludePickFromFutureSelections = false)
    {
        if (totalWeight == 0)
        {
            GetTotalWeight();
        }

        // Example: weights 2 and 1 give a total of 3; a draw of 2 passes the first sum (2) and
        // lands in the second (3). Once every weight is zero, Range(0, 0) returns 0, no sum
        // exceeds it, and None is returned.
        int randPick = UnityEngine.Random.Range(0, totalWeight);
        int currTotal = 0;

        foreach (TurretPick proportion in availableChoices)
        {
            currTotal += proportion.weight;
            if (randPick < currTotal)
            {
                if (excludePickFromFutureSelections)
                {
                    proportion.weight = 0;
                    GetTotalWeight();
                }

                return proportion.type;
            }
        }

        return TurretWeapon.None;
    }
}

public class TurretMountManager : MonoBehaviour
{
    public AudioSource swivelSource;
    public AudioClip singleGunClip;
    public AudioClip doubleGunClip;

    public int turretPoints = 10;
    public TurretWeapon usedConfiguration;

    TurretWeapon lastConfig;

    private void Start()
    {
        // A preset configuration is applied at Start. None leaves the children as the prefab set
        // them.
        if (usedConfiguration != TurretWeapon.None)
        {
            AssignTurret(usedConfiguration);
        }
    }

    public void AssignTurret(TurretWeapon turretConfig)
    {
        lastConfig = turretConfig;

        // Children are matched by name substring, except "swivel_turret", which must match
        // exactly. Children that match nothing are left as they are.
        foreach (Transform child in transform)
        {
            if (child.gameObject.name.Contains("sphere"))
            {
                child.gameObject.SetActive(turretConfig == TurretWeapon.Eye);
            }
            else if (child.gameObject.name.Contains("stationary"))
            {
                child.gameObject.SetActive(turretConfig == TurretWeapon.Missile);
            }
            else if (child.gameObject.name == "swivel_turret")
            {
                child.gameObject.SetActive(turretConfig == TurretWeapon.Gun || turretConfig == TurretWeapon.DoubleGun);
                child.Find("swivel_turret_double").gameObject.SetActive(turretConfig == TurretWeapon.DoubleGun);
                // Both this branch and the Vertical branch set the clip, so whichever of those
                // children comes later in the hierarchy decides the final clip.
                swivelSource.clip = turretConfig == TurretWeapon.DoubleGun ? doubleGunClip : singleGunClip;
            }
            else if (child.gameObject.name.Contains("Vertical"))
            {
                child.gameObject.SetActive(turretConfig == TurretWeapon.Vertical);
                swivelSource.clip = singleGunClip;
            }
            else if (child.gameObject.name.Contains("gatling"))
            {
                child.gameObject.SetActive(turretConfig == TurretWeapon.Gatling);
            }
        }
    }

    public void ReAssignTurret()
    {
        // Reapplies whatever configuration was last assigned. That is None if no assignment has
        // happened yet.
        AssignTurret(lastConfig);
    }

    public void ScoreDestruction()
    {
        // Awards this mount's points as combo score at its position.
        ScoreEvaluator.ComboScore(turretPoints, transform.position);
    }

}

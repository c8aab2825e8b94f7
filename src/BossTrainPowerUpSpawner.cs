/*
 * Sets up what a freight car carries and launches it. SetPowerUpType shows either the key shipping
 * object or the power-up crate, and turns on only the crate icons whose names match the type.
 * LaunchPowerUp spawns a projectile box at the launch point with the matching prefab inside, and
 * pushes it with a random impulse plus the train's movement force. A car whose type stays None
 * shows its prefab's default shipping and launches nothing.
 */
using System;
using UnityEngine;

public class BossTrainPowerUpSpawner : MonoBehaviour
{
    public Follower trainFollower;
    public GameObject powerupShipping;
    public GameObject nonPowerupShipping;
    public GameObject bikeUnlockShipping;
    public Transform[] iconContainers;

    public Transform launchPoint;
    public Vector2 launchForceRange;
    public Transform powerupProjectile;

    [Header("PowerUp Prefabs")]
    public Transform smallHealth;
    public Transform bigHealth;
    public Transform missile;
    public Transform missileCrate;
    public Transform grenade;
    public Transform grenadeCrate;
    public Transform gun;
    public Transform sidearm;
    public Transform bikeKey;

    /// <summary>
    /// Stays None unless the car manager assigns cargo, which keeps LaunchPowerUp from doing
    /// anything.
    /// </summary>
    PowerUpType powerupType = PowerUpType.None;

    public void SetPowerUpType(PowerUpType type)
    {
        // None returns before any shipping object is touched, so the prefab's default shipping
        // stays as it was.
        if (type == PowerUpType.None)
        {
            return;
        }

        powerupType = type;
        if (type == PowerUpType.Key)
        {
            bikeUnlockShipping.SetActive(true);
            powerupShipping.SetActive(false);
            nonPowerupShipping.SetActive(false);
        }
        else
        {
            powerupShipping.SetActive(true);
            bikeUnlockShipping.SetActive(false);
            nonPowerupShipping.SetActive(false);
            // Every child of every icon container is either switched on, if its name contains the
            // substring for this type, or switched off. For example, Flak enables only children
            // named with "Flak". Health, Missile and Grenade each match both sizes of their type.
            foreach (Transform iconHolder in iconContainers)
            {
                foreach (Transform icon in iconHolder)
                {
                    if (powerupType == PowerUpType.Burster && icon.name.Contains("Burst"))
                    {
                        icon.gameObject.SetActive(true);
                    }
                    else if (powerupType == PowerUpType.Flak && icon.name.Contains("Flak"))
                    {
                        icon.gameObject.SetActive(true);
                    }
                    else if (powerupType == PowerUpType.Handcannon && icon.name.Contains("Charge"))
                    {
                        icon.gameObject.SetActive(true);
                    }
                    else if (powerupType == PowerUpType.MachineGun && icon.name.Contains("MGun"))
                    {
                        icon.gameObject.SetActive(true);
                    }
                    else if (powerupType == PowerUpType.MLaser && icon.name.Contains("Beam"))
                    {
                        icon.gameObject.SetActive(true);
                    }
                    else if (powerupType == PowerUpType.MSpread && icon.name.Contains("Wave"))
                    {
                        icon.gameObject.SetActive(true);
                    }
                    else if (powerupType == PowerUpType.SLaser && icon.name.Contains("Laser"))
                    {
                        icon.gameObject.SetActive(true);
                    }
                    else if (powerupType == PowerUpType.SSpread && icon.name.Contains("Spread"))
                    {
                        icon.gameObject.SetActive(true);
                    }
                    else if (powerupType == PowerUpType.Twin && icon.name.Contains("Twin"))
                    {
                        icon.gameObject.SetActive(true);
                    }
                    else if ((powerupType == PowerUpType.SmallHealth || powerupType == PowerUpType.BigHealth) && icon.name.Contains("Health"))
                    {
                        icon.gameObject.SetActive(true);
                    }
                    else if ((powerupType == PowerUpType.Missile || powerupType == PowerUpType.MissileLarge) && icon.name.Contains("Missile"))
                    {
                        icon.gameObject.SetActive(true);
                    }
                    else if ((powerupType == PowerUpType.Grenade || powerupType == PowerUpType.GrenadeLarge) && icon.name.Contains("Grenade"))
                    {
                        icon.gameObject.SetActive(true);
                    }
                    else
                    {
                        icon.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    public void LaunchPowerUp()
    {
        if (powerupType == PowerUpType.None)
        {
            return;
        }

        // The box takes the train follower's rotation, so the cargo faces the same way as the
        // train.
        Transform launchBox = Instantiate(powerupProjectile, launchPoint.position, trainFollower.transform.rotation);
        Transform powerup = Instantiate(GetPowerUpPrefabByType(), launchBox);
        // Several types share one prefab (gun or sidearm), so the type is set on the instance for
        // the pickup to report.
        powerup.GetComponentInChildren<PowerUp>().type = powerupType;
        // The impulse is launchPoint.forward times a random magnitude between launchForceRange.x
        // and .y, plus the follower's movement force, so the box leaves the car carrying the
        // train's motion.
        launchBox.GetComponent<Rigidbody>().AddForce((launchPoint.forward * UnityEngine.Random.Range(launchForceRange.x, launchForceRange.y)) + trainFollower.MovementForce, ForceMode.Impulse);
    }

    Transform GetPowerUpPrefabByType()
    {
        // Weapon types share the gun or sidearm prefab, and any type not listed falls back to
        // smallHealth.
        switch (powerupType)
        {
            case PowerUpType.Grenade:
                return grenade;
            case PowerUpType.GrenadeLarge:
                return grenadeCrate;
            case PowerUpType.Missile:
                return missile;
            case PowerUpType.MissileLarge:
                return missileCrate;
            case PowerUpType.BigHealth:
                return bigHealth;
            case PowerUpType.SmallHealth:
                return smallHealth;
            case PowerUpType.MSpread:
            case PowerUpType.Twin:
            case PowerUpType.MLaser:
            case PowerUpType.Burster:
            case PowerUpType.MachineGun:
                return gun;
            case PowerUpType.SSpread:
            case PowerUpType.Flak:
            case PowerUpType.Handcannon:
            case PowerUpType.SLaser:
                return sidearm;
            case PowerUpType.Key:
                return bikeKey;
            default:
                return smallHealth;
        }
    }
}

using UnityEngine;

/// <summary>
/// Hammerhead weapons, called by its movement: harpoon sets from under the road, rollers carried
/// across the road and dropped over it, and a missile volley before each dive.
/// </summary>
public class HammerheadFireControl : MonoBehaviour
{
    public HammerheadMovement mover;

    [Header("Harpoons")]
    public HarpoonDeployer harpoonDeployer;
    [Tooltip("Minimum time between the starts of two harpoon sets, so a running set is not restarted.")]
    public float harpoonSetInterval = 10f;

    [Header("Rollers")]
    public Transform rollerPrefab;
    public RollerFireable rollerFireable;
    public Transform[] rollerPositions;

    [Header("Missiles")]
    public Fireable[] missileFireables;

    AudioSource source;
    float nextHarpoonSet;

    void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Starts a harpoon set once the interval since the last one has passed; false means the boss
    /// keeps waiting.
    /// </summary>
    public bool HarpoonLaunch(bool phaseAbove2)
    {
        if (Time.time < nextHarpoonSet)
        {
            return false;
        }
        nextHarpoonSet = Time.time + harpoonSetInterval;
        // From phase 3 the harpoons come down chained across the road.
        harpoonDeployer.linkedHarpoons = phaseAbove2;
        harpoonDeployer.StartNewSet();
        return true;
    }

    /// <summary>
    /// Rollers are parented to their positions, so the boss carries them until DropRollers.
    /// </summary>
    public void SpawnRollers()
    {
        foreach (Transform p in rollerPositions)
        {
            rollerFireable.rollers.Add(Instantiate(rollerPrefab, p).GetComponent<Roller>());
        }
    }

    public void DropRollers()
    {
        // Each shot releases one roller and removes it (or any destroyed ones) from the list.
        while (rollerFireable.rollers.Count > 0)
        {
            rollerFireable.Fire(source, mover.MovementForce);
        }
    }

    public void FireMissiles()
    {
        foreach (Fireable f in missileFireables)
        {
            // Missile turrets that were shot off no longer fire.
            if (f.gameObject.activeInHierarchy && f.ReadyToFire())
            {
                f.Fire(source, mover.MovementForce);
            }
        }
    }
}

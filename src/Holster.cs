/*
 * Keeps a sidearm posed at holsteredTransform until a hand takes it. Once the weapon is left
 * loose, it waits PULL_DELAY, then reparents it to playerMoveArea, turns off gravity and shows the
 * tractor beam. FixedUpdate then drives its velocity back toward the holster until it is close or
 * MAX_FREE_TIME passes. It also re-holsters a gun still in hand when slow motion starts Returning.
 * When the sidearm's power-up changes, it swaps which powerupDisplay child is active.
 */
using UnityEngine;
using UnityEngine.Events;

public class Holster : MonoBehaviour
{
    /// <summary>
    /// Squared distances: 0.1 is about 0.32 units and 0.2 about 0.45 units.
    /// </summary>
    const float HOLSTERING_SQ_DIST = 0.1f;
    const float INITIAL_HOLSTERING_SQ_DIST = 0.2f;
    const float PULL_STRENGTH = 15f;
    const float PULL_DELAY = 0.5f;

    const float MAX_FREE_TIME = 2.5f;

    public GameObject heldWeapon;
    public Transform holsteredTransform;
    public GameObject tractorBeam;
    public Transform powerupDisplay;
    [Tooltip("Used by the tutorial to prevent overlap audio.")]
    public bool powerupMuteAudioOverride;
    public Transform playerMoveArea;
    public UnityEvent onHolstered;

    private Sidearm sidearm;
    private Rigidbody sidearmRB;
    private Handlegun handlegun;
    private bool holstered = true;
    private PowerUpType displayedPowerUp = PowerUpType.None;
    private float timeFree = 0f;

    void OnEnable()
    {
        Slomo.onStateChange += HolsterAfterSlowMotion;
    }

    void OnDisable()
    {
        Slomo.onStateChange -= HolsterAfterSlowMotion;
    }

    void Awake()
    {
        // heldWeapon must carry both Sidearm and Handlegun, since later code uses them without
        // null checks.
        sidearm = heldWeapon.GetComponent<Sidearm>();
        handlegun = heldWeapon.GetComponent<Handlegun>();
    }

    private void Start()
    {
        tractorBeam.SetActive(false);
    }
    // Update is called once per frame
    void Update()
    {
        if (holstered)
        {
            // Re-applied every frame so the weapon stays fixed in the holster while holstered.
            heldWeapon.transform.localPosition = holsteredTransform.localPosition;
            heldWeapon.transform.localRotation = holsteredTransform.localRotation;
            if (handlegun.BeingHeld) 
            { 
                holstered = false; 
            }
        }
        else
        {
            // With time stopped, deltaTime is zero and fixed steps do not run, so the pull cannot
            // work. A dropped gun is therefore holstered directly.
            if (Time.timeScale == 0f)
            {
                if (handlegun.Actor == null)
                {
                    if (handlegun.BeingHeld)
                    {
                        if (handlegun.dropped)
                        {
                            HolsterWeapon();
                        }
                    }
                }
            }

            // No parent means the weapon was released into the world.
            if (heldWeapon.transform.parent == null)
            {
                timeFree += Time.deltaTime;
                // Cached lazily because it is needed only once the weapon is free.
                if (sidearmRB == null) { sidearmRB = heldWeapon.GetComponent<Rigidbody>(); }
                if (timeFree > PULL_DELAY)
                {
                    tractorBeam.SetActive(true);
                    sidearmRB.useGravity = false;
                    // After reparenting, the next frame takes the branch below, and FixedUpdate
                    // starts pulling.
                    heldWeapon.transform.SetParent(playerMoveArea);
                }
                Vector3 directionToPlayer = transform.position - heldWeapon.transform.position;
                // Before the pull starts, the wider threshold catches a weapon released near the
                // holster.
                if (directionToPlayer.sqrMagnitude < INITIAL_HOLSTERING_SQ_DIST) { HolsterWeapon(); }
            }
            else if (heldWeapon.transform.parent == playerMoveArea)
            {
                timeFree += Time.deltaTime;
                Vector3 directionToPlayer = transform.position - heldWeapon.transform.position;
                // timeFree keeps counting from the release, so the 2.5 s limit includes the
                // PULL_DELAY wait.
                if ((directionToPlayer.sqrMagnitude < HOLSTERING_SQ_DIST) || (timeFree > MAX_FREE_TIME)) { HolsterWeapon(); }
            }
        }

        // Check if having changed powerups.
        if (sidearm.CurrentPowerUp != displayedPowerUp)
        {
            displayedPowerUp = sidearm.CurrentPowerUp;
            ChangePowerupDisplay(sidearm.PlayPowerupAudio);
        }
    }

    private void FixedUpdate()
    {
        if (!holstered)
        {
            if (heldWeapon.transform.parent == playerMoveArea)
            {
                Vector3 directionToPlayer = transform.position - heldWeapon.transform.position;
                float distToPlayer = directionToPlayer.sqrMagnitude;
                // Velocity is proportional to the offset, e.g. 0.5 units away gives 7.5 units/s,
                // slowing as the weapon nears.
                sidearmRB.velocity = directionToPlayer * PULL_STRENGTH;
            }
        }
    }

    /// <summary>
    /// Subscribed in OnEnable and unsubscribed in OnDisable.
    /// </summary>
    private void HolsterAfterSlowMotion(SlowMotionState newState)
    {
        if (newState == SlowMotionState.Returning)
        {
            if (handlegun.Actor != null)
            {
                HolsterWeapon(true);
            }
        }
    }

    public void ToggleReloadMethod()
    {
        // Flips the saved preference and persists it immediately.
        DataManager.saveData.reloadEmptyOnly = !DataManager.saveData.reloadEmptyOnly;
        DataManager.Save();
    }

    /// <summary>
    /// With handStaysOn the gun is reattached through the handle and posed at once. Otherwise it is
    /// only parented here, and Update's holstered branch applies the pose on the next frame.
    /// </summary>
    public void HolsterWeapon(bool handStaysOn = false)
    {
        if (handStaysOn)
        {
            handlegun.ReAttach(transform);
            heldWeapon.transform.localPosition = holsteredTransform.localPosition;
            heldWeapon.transform.localRotation = holsteredTransform.localRotation;
        }
        else
        {
            heldWeapon.transform.SetParent(transform);
        }
        tractorBeam.SetActive(false);
        holstered = true;
        timeFree = 0f;
        if (onHolstered != null) { onHolstered.Invoke(); }
    }

    private void ChangePowerupDisplay(bool playAudio)
    {
        // Each child whose name contains the keyword for the current power-up is shown and the
        // rest are hidden. When audio plays, the shown child needs an AudioSource.
        foreach (Transform t in powerupDisplay)
        {
            if ((displayedPowerUp == PowerUpType.None && t.name.Contains("Standard")) 
                || (displayedPowerUp == PowerUpType.SSpread && t.name.Contains("Spread")) 
                || (displayedPowerUp == PowerUpType.Flak && t.name.Contains("Flak")) 
                || (displayedPowerUp == PowerUpType.Handcannon && t.name.Contains("Charge"))
                || (displayedPowerUp == PowerUpType.SLaser && t.name.Contains("Laser"))
                || displayedPowerUp == PowerUpType.Sword && t.name.Contains("Sword"))
            {
                t.gameObject.SetActive(true);
                // Play the powerup audio.
                if (playAudio && !powerupMuteAudioOverride) { t.gameObject.GetComponent<AudioSource>().Play(); }
            }
            else
            {
                t.gameObject.SetActive(false);
            }
        }
    }
}

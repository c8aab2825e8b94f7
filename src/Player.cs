/*
 * Configures the player for the saved bike type and owns the power-up state. On Start it shows the
 * matching bike model, writes that bike's numbers into Slomo, PlayerCollision, PlayerMovement and
 * PlayerFollower, applies current power-ups to the sidearms and main gun, and recenters the VR
 * pose. Power-up and ammo state lives in static fields, with a second static copy that the
 * checkpoint methods save, restore and clear. Pickup events from PowerUp update that state while
 * the component is enabled. Static properties give other code the player's parts through a single
 * instance found with FindObjectOfType on first use.
 */
using System;

using System.Collections.Generic;

using UnityEngine;

using PathCreation;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    public PathCreator pathCreator;
    public PlayerFollower follower;
    public PlayerMovement mover;

    public GameObject cameraRig;
    public GameObject head;

    public GameObject vignette;

    public VoiceAudioController voiceAudioController;

    public GameObject bike;

    public Animator bikeAnim;

    public GameObject sidearmRight;
    public GameObject sidearmLeft;
    public MainGun mainGun;
    public PlayerCollision playerCollision;
    public MeterUI healthMeter;

    [Tooltip("How far to the side the player can move.")]
    public float maximumSideDistance = 14.5f;

    /// <summary>
    /// Only the stat writes are skipped; the bike model is still chosen from save data.
    /// </summary>
    [Tooltip("Enable this for stages where you want specific bike settings regardless of bike used.")]
    public bool overrideBikeValues;

    public GameObject shimaModel;
    public GameObject coreModel;
    public GameObject scarabModel;
    public GameObject spartanModel;
    public GameObject cyborgModel;

    /// <summary>
    /// None means no override; a non-empty overrideMainGunPower list likewise replaces the main gun
    /// list in SetPowerUps.
    /// </summary>
    public PowerUpType overrideSidearmPower = PowerUpType.None;

    public List<PowerUpType> overrideMainGunPower = new List<PowerUpType>();

    /// <summary>
    /// Static, so these outlive any one Player instance and are read again by the next one's
    /// SetPowerUps.
    /// </summary>
    public static PowerUpType SidearmPowerUp = PowerUpType.None;
    public static List<PowerUpType> MainGunPowerUps = new List<PowerUpType>();

    /// <summary>
    /// Snapshot taken by SetCheckpointPowerups and restored by AssignCheckpointPowerups.
    /// </summary>
    private static PowerUpType chkSidearmPower = PowerUpType.None;
    public static List<PowerUpType> chkMainPowers = new List<PowerUpType>();

    [Header("Debug Cheats")]
    public bool infiniteMissiles;
    public bool instaRush;

    public static int MissileCount;
    public static int GrenadeCount;

    public static int chkMissiles;
    public static int chkGrenades;

    /// <summary>
    /// Filled lazily by the static members rather than in Awake; with no Player in the scene
    /// FindObjectOfType returns null and the following access throws.
    /// </summary>
    private static Player _instance = null;

    private Slomo slomo;

    private BikeAnimationController bac;

    private Sidearm sidearmR;
    private Sidearm sidearmL;

    private Material vignetteMaterial;

    private void OnEnable()
    {
        PowerUp.gotSidearmPowerUp += GotPowerUp;
        PowerUp.gotMainGunPowerUp += GotPowerUp;
    }
    private void OnDisable()
    {
        PowerUp.gotSidearmPowerUp -= GotPowerUp;
        PowerUp.gotMainGunPowerUp -= GotPowerUp;
    }

    void Awake()
    {
        slomo = GetComponent<Slomo>();
        bac = follower.gameObject.GetComponent<BikeAnimationController>();
        sidearmL = sidearmLeft.GetComponent<Sidearm>();
        sidearmR = sidearmRight.GetComponent<Sidearm>();
        // Reading .material gives this renderer its own material instance, so alpha changes affect
        // only this vignette.
        vignetteMaterial = vignette.GetComponent<MeshRenderer>().material;
    }
    void Start()
    {
        // Runs before SetPowerUps, after Awake has cached the sidearm components both rely on.
        SetBikeType();
        SetPowerUps();

        OVRManager.display.RecenterPose();

        if (infiniteMissiles)
        {
            Debug.LogError("INFINITE MISSILES ENABLED");
        }
        if (instaRush)
        {
            Debug.LogError("INSTANT RUSH MODE ENABLED");
        }
    }

    /// <summary>
    /// Exactly one model ends up active; a bike type matching no branch below leaves every stat as
    /// set in the scene.
    /// </summary>
    public void SetBikeType()
    {
        shimaModel.SetActive(DataManager.saveData.bikeType == BikeType.Shima);
        coreModel.SetActive(DataManager.saveData.bikeType == BikeType.CoreAI);
        cyborgModel.SetActive(DataManager.saveData.bikeType == BikeType.Cyborg);
        scarabModel.SetActive(DataManager.saveData.bikeType == BikeType.Scarab);
        spartanModel.SetActive(DataManager.saveData.bikeType == BikeType.Spartan);

        if (overrideBikeValues)
        {
            return;
        }

        if (DataManager.saveData.bikeType == BikeType.Shima)
        {
            slomo.fullThrottleRechargeSpeed = 1f;
            slomo.baseRechargeSpeed = 0.4f;
            slomo.noThrottleRechargeSpeed = 0f;
            slomo.slomoTimeScale = 0.1f;
            slomo.slomoFiringExponent = 0.5f;
            slomo.enterSlomoDrain = 10f;
            slomo.drainPerSecond = 10f;
            slomo.slomoComboRushMultiplier = 2;
            playerCollision.playerHealth = 100f;
            playerCollision.startingHealth = 100f;
            healthMeter.meterMax = 100f;
            mover.lateralForce = 15;
            mover.slowLateralForce = 5;
            mover.instantBrakeDuration = 1f;
            follower.accelerationRate = 2.5f;
        }
        else if (DataManager.saveData.bikeType == BikeType.CoreAI)
        {
            // CoreAI: 200 max health but starts at 150, slower full-throttle recharge 0.6, a 25
            // cost to enter slow motion and acceleration 1.
            slomo.fullThrottleRechargeSpeed = 0.6f;
            slomo.baseRechargeSpeed = 0.4f;
            slomo.noThrottleRechargeSpeed = 0f;
            slomo.slomoTimeScale = 0.1f;
            slomo.slomoFiringExponent = 0.35f;
            slomo.enterSlomoDrain = 25f;
            slomo.drainPerSecond = 8f;
            slomo.slomoComboRushMultiplier = 1;
            playerCollision.playerHealth = 200f;
            playerCollision.startingHealth = 150f;
            healthMeter.meterMax = 200f;
            mover.lateralForce = 10;
            mover.slowLateralForce = 10;
            mover.instantBrakeDuration = 2.5f;
            follower.accelerationRate = 1f;
        }
        else if (DataManager.saveData.bikeType == BikeType.Cyborg)
        {
            // Cyborg: full-throttle recharge 3 and an entry cost of only 1, but health 80 max,
            // starting at 50, and the fastest acceleration, 5.
            slomo.fullThrottleRechargeSpeed = 3f;
            slomo.baseRechargeSpeed = 0.1f;
            slomo.noThrottleRechargeSpeed = 0f;
            slomo.slomoTimeScale = 0.1f;
            slomo.slomoFiringExponent = 0.5f;
            slomo.enterSlomoDrain = 1f;
            slomo.drainPerSecond = 12f;
            slomo.slomoComboRushMultiplier = 3;
            playerCollision.playerHealth = 80f;
            playerCollision.startingHealth = 50f;
            healthMeter.meterMax = 80f;
            mover.lateralForce = 20f;
            mover.slowLateralForce = 10;
            mover.instantBrakeDuration = 2f;
            follower.accelerationRate = 5f;
        }
        else if (DataManager.saveData.bikeType == BikeType.Spartan)
        {
            // Spartan: the only bike with a non-zero no-throttle recharge (0.6) and the lowest
            // slow-motion time scale, 0.025, but entering costs 80.
            slomo.fullThrottleRechargeSpeed = 1.2f;
            slomo.baseRechargeSpeed = 1f;
            slomo.noThrottleRechargeSpeed = 0.6f;
            slomo.slomoTimeScale = 0.025f;
            slomo.slomoFiringExponent = 1f;
            slomo.enterSlomoDrain = 80f;
            slomo.drainPerSecond = 2f;
            slomo.slomoComboRushMultiplier = 1;
            playerCollision.playerHealth = 100f;
            playerCollision.startingHealth = 100f;
            healthMeter.meterMax = 100f;
            mover.lateralForce = 12;
            mover.slowLateralForce = 2.5f;
            mover.instantBrakeDuration = 1f;
            follower.accelerationRate = 2.5f;
        }
        else if (DataManager.saveData.bikeType == BikeType.Scarab)
        {
            // Scarab: slow-motion time scale 0.45, combo rush multiplier 5 and 75 health.
            slomo.fullThrottleRechargeSpeed = 1f;
            slomo.baseRechargeSpeed = 0.4f;
            slomo.noThrottleRechargeSpeed = 0f;
            slomo.slomoTimeScale = 0.45f;
            slomo.slomoFiringExponent = 0.5f;
            slomo.enterSlomoDrain = 10f;
            slomo.drainPerSecond = 10f;
            slomo.slomoComboRushMultiplier = 5;
            playerCollision.playerHealth = 75f;
            playerCollision.startingHealth = 75f;
            healthMeter.meterMax = 75f;
            mover.lateralForce = 18;
            mover.slowLateralForce = 4;
            mover.instantBrakeDuration = 1.5f;
            follower.accelerationRate = 1.5f;
        }
    }

    /// <summary>
    /// Copies list contents rather than the reference, so later pickups do not alter the saved
    /// snapshot.
    /// </summary>
    public static void SetCheckpointPowerups()
    {
        chkSidearmPower = SidearmPowerUp;
        chkMainPowers.Clear();
        chkMainPowers.AddRange(MainGunPowerUps);

        chkMissiles = MissileCount;
        chkGrenades = GrenadeCount;
    }
    public static void AssignCheckpointPowerups()
    {
        SidearmPowerUp = chkSidearmPower;
        MainGunPowerUps.Clear();
        MainGunPowerUps.AddRange(chkMainPowers);

        MissileCount = chkMissiles;
        GrenadeCount = chkGrenades;
    }
    /// <summary>
    /// Resets only the snapshot; the live power-ups and counts are untouched.
    /// </summary>
    public static void ClearCheckpointPowerups()
    {
        chkSidearmPower = PowerUpType.None;
        chkMainPowers.Clear();

        chkMissiles = 0;
        chkGrenades = 0;
    }

    public void SetPowerUps()
    {
        if (overrideMainGunPower.Count > 0)
        {
            // Assigns the inspector list itself, so later main gun pickups are added to that same
            // list object.
            MainGunPowerUps = overrideMainGunPower;
        }
        if (overrideSidearmPower != PowerUpType.None)
        {
            SidearmPowerUp = overrideSidearmPower;
        }

        // The sidearms get the stored sidearm power, while the main gun is passed None rather than
        // the stored list.
        sidearmL.PoweredUp(SidearmPowerUp, false);
        sidearmR.PoweredUp(SidearmPowerUp, false);
        mainGun.PoweredUp(PowerUpType.None);
    }

    private void GotPowerUp(PowerUpType type)
    {
        switch (type)
        {
            // None shares the sidearm branch, so a None event resets both sidearms.
            case PowerUpType.None:
            case PowerUpType.SSpread:
            case PowerUpType.Handcannon:
            case PowerUpType.Flak:
            case PowerUpType.SLaser:
                // Only the left sidearm is passed true here; at Start both are passed false.
                SidearmPowerUp = type;
                sidearmL.PoweredUp(type, true);
                sidearmR.PoweredUp(type, false);
                break;
            case PowerUpType.MSpread:
            case PowerUpType.Burster:
            case PowerUpType.Twin:
            case PowerUpType.MLaser:
            case PowerUpType.MachineGun:
                // A repeat pickup changes nothing and does not notify the gun.
                if (!MainGunPowerUps.Contains(type))
                {
                    MainGunPowerUps.Add(type);

                    // Burster and MLaser exclude each other, as do MSpread and MachineGun, and the
                    // newest wins: [MLaser, Twin] plus Burster becomes [Twin, Burster].
                    if (type == PowerUpType.Burster && MainGunPowerUps.Contains(PowerUpType.MLaser))
                    {
                        MainGunPowerUps.Remove(PowerUpType.MLaser);
                    }
                    else if (type == PowerUpType.MLaser && MainGunPowerUps.Contains(PowerUpType.Burster))
                    {
                        MainGunPowerUps.Remove(PowerUpType.Burster);
                    }

                    if (type == PowerUpType.MSpread && MainGunPowerUps.Contains(PowerUpType.MachineGun))
                    {
                        MainGunPowerUps.Remove(PowerUpType.MachineGun);
                    }
                    else if (type == PowerUpType.MachineGun && MainGunPowerUps.Contains(PowerUpType.MSpread))
                    {
                        MainGunPowerUps.Remove(PowerUpType.MSpread);
                    }

                    mainGun.PoweredUp(type);
                }
                break;
        }
    }

    /// <summary>
    /// Clears state only; the guns are not told, and the checkpoint snapshot is kept.
    /// </summary>
    public void ClearAllPowerUps()
    {
        MainGunPowerUps.Clear();
        SidearmPowerUp = PowerUpType.None;

        MissileCount = 0;
        GrenadeCount = 0;
    }

    public static PathCreator PlayerPathCreator
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            return _instance.pathCreator;
        }
    }
    public static float PathLength
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            return _instance.pathCreator.path.length;
        }
    }
    public static PlayerFollower Follower
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            return _instance.follower;
        }
    }
    public static PlayerMovement Mover
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            return _instance.mover;
        }
    }
    public static float MaxSideDistance
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            return _instance.maximumSideDistance;
        }
    }
    public static Transform Head
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            return _instance.head.transform;
        }
    }
    public static GameObject CameraRig
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            return _instance.cameraRig;
        }
    }
    public static GameObject Bike
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            return _instance.bike;
        }
    }
    public static Animator BikeAnim
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            return _instance.bikeAnim;
        }
    }
    public static BikeAnimationController BikeAnimController
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            return _instance.bac;
        }
    }
    public static PlayerCollision Collision
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            return _instance.playerCollision;
        }
    }
    public static float RoadCenterDistance
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            return Player.Mover.RoadCenterDistance;
        }
    }
    public static float DistanceOnPath
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            // Subtracts the straight-line gap between follower and bike from the follower's path
            // distance: follower at 120 with the bike 5 units away gives 115.
            return Player.Follower.DistanceOnPath - Vector3.Distance(Player.Follower.transform.position, Player.Bike.transform.position);
        }
    }
    public static bool InfiniteMissiles
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            return _instance.infiniteMissiles;
        }
    }
    public static bool InstantRush
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            return _instance.instaRush;
        }
    }

    public static float VignetteOpacity
    {
        get
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            // Creates the material instance on demand in case this getter runs before Awake.
            if (_instance.vignetteMaterial == null)
            {
                _instance.vignetteMaterial = _instance.vignette.GetComponent<MeshRenderer>().material;
            }

            return _instance.vignetteMaterial.color.a;
        }
        set
        {
            if (_instance == null) { _instance = FindObjectOfType<Player>(); }

            // A value of 0 or less hides the vignette object; alpha is clamped, so 1.4 stores 1.
            _instance.vignette.SetActive(value > 0);

            if (_instance.vignetteMaterial == null)
            {
                _instance.vignetteMaterial = _instance.vignette.GetComponent<MeshRenderer>().material;
            }

            _instance.vignetteMaterial.color = new Color(_instance.vignetteMaterial.color.r, _instance.vignetteMaterial.color.g, _instance.vignetteMaterial.color.b, Mathf.Clamp01(value));
        }
    }

    public static void SetSidearmAnimationSpeed()
    {
        if (_instance == null) { _instance = FindObjectOfType<Player>(); }

        _instance.sidearmL.SidearmAnimSpeed(Slomo.FiringSpeed);
        _instance.sidearmR.SidearmAnimSpeed(Slomo.FiringSpeed);
    }

    public static void SetPlayerSpeedRange(float newBase, float newforwardControl, float newCorneringMin)
    {
        if (_instance == null) { _instance = FindObjectOfType<Player>(); }

        Player.Follower.BaseSpeed = newBase;
        Player.Mover.forwardMovementControl = newforwardControl;
        Player.Follower.corneringSlowestSpeed = newCorneringMin;
    }

    public static void PlayArmorHitAudio()
    {
        if (_instance == null) { _instance = FindObjectOfType<Player>(); }

        // The armor-hit voice line plays only while the tutorial setting is on.
        if (DataManager.saveData.tutorialOn)
        {
            _instance.voiceAudioController.PlayArmorHitAudio();
        }
    }
}

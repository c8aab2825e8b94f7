/*
 * Runs a step-by-step tutorial with an Animator on this object as its state store: Update copies
 * hand, gun and slow-motion conditions into Animator parameters and fires triggers at particular
 * steps, while public methods adjust locks, spawn roadside objects and steer the prompt canvas.
 * currentStep, set only through SetCurrentStep, picks which checks Update makes, and the
 * Animator's FurthestStep only rises, through AdvanceFurthestStep. Start sets the static Hand and
 * Handlegun locks, and OnDisable clears them along with tutorialPause. The next stage scene loads
 * in the background from Start and activates only once StartFirstStage runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialManager : MonoBehaviour
{
    /// <summary>
    /// Hidden while time is stopped for any reason other than tutorialPause; the lerp helpers
    /// redirect its LerpAndLook component's trackedObject.
    /// </summary>
    public GameObject promptCanvas;

    public Hand leftHand, rightHand;
    public Handlegun leftHandlegun, rightHandlegun;

    public Animator transitionAnimator;
    public RoadsideRepeatedPlacement barrels;
    public RoadsideRepeatedPlacement tunnel;
    public RoadsideRepeatedPlacement streetlights;
    public RoadsideSinglePlacement barricade;
    public GameObject transformers;

    public RoadsideSinglePlacement startBlock;
    public RoadsideSinglePlacement restrictedBarrier;
    public RoadsideSinglePlacement healthPlacer;
    public RoadsideSinglePlacement missilePlacer;
    public RoadsideSinglePlacement grenadePlacer;
    public RoadsideSinglePlacement rushPlacer;
    public RoadsideSinglePlacement powerupPlacer;
    public RoadsideSinglePlacement endTunnelPlacer;

    public WaveEnemyOnDemand dronePlacer;
    public WaveEnemyOnDemand droneChainPlacer;

    public LockOnIndicator lockIndicator;

    public Transform grenadeDispenserLerpTarget;
    public Transform rushLerpTarget;
    public Transform comboLerpTarget;
    public Transform healthLerpTarget;

    public MeterUI rushMeterUI;
    public MeterUI comboMeterUI;
    public MeterUI healthMeterUI;

    public GrenadeDispenser grenadeDispenser;

    /// <summary>
    /// Holds the tutorial state as parameters: the FurthestStep integer plus the bools and triggers
    /// set in Update and SetCurrentStep.
    /// </summary>
    private Animator tutorialStateController;
    private LerpAndLook canvasLook;
    /// <summary>
    /// The canvas's tracked object as found in Awake; ResetLerpTarget returns to it.
    /// </summary>
    private Transform defaultTracked;
    /// <summary>
    /// Captured when a lock appears in step 11 or 12; once that object is destroyed, Unity's null
    /// check turns true and Update fires Destroyed.
    /// </summary>
    private Transform lockedTarget;
    /// <summary>
    /// Every RoadsideRepeatedPlacement on the transformers object, paused and resumed together.
    /// </summary>
    private RoadsideRepeatedPlacement[] transformerPlacers;
    private Sidearm rightSidearm, leftSidearm;
    /// <summary>
    /// Meter very-low colors saved before blinking overwrites them, so they can be put back later.
    /// </summary>
    private Color rushLowBase, healthLowBase;
    private AudioSource source;
    /// <summary>
    /// Pending load of STAGE_ONE, held back from activating until StartFirstStage.
    /// </summary>
    private AsyncOperation asyncLoad;

    /// <summary>
    /// Copy of the Animator's FurthestStep, refreshed each Update.
    /// </summary>
    private int furthestStep;
    private int currentStep;
    /// <summary>
    /// Objects from the most recent placer call; each spawn helper replaces the list.
    /// </summary>
    private List<GameObject> spawned = new List<GameObject>();
    /// <summary>
    /// First object of the restricted barrier placement; while it exists, RestrictedBarrierPlace
    /// places nothing more.
    /// </summary>
    private Transform spawnedBarrier;
    /// <summary>
    /// One-shot flags: the barricade and drone are placed at most once, and Destroyed fires at most
    /// once.
    /// </summary>
    private bool spawnedBarricade, spawnedDrone, shotMissile;

    /// <summary>
    /// Copied to the FMOD manager in Update whenever the two differ, so a new value takes effect on
    /// the next frame.
    /// </summary>
    [HideInInspector]
    public float transitionWhoosh;

    private void OnEnable()
    {
        PowerUp.gotAmmoPowerUp += GotAmmo;
        PowerUp.gotHealthPowerUp += GotHealth;
        PowerUp.gotSidearmPowerUp += GotPowerup;
    }

    /// <summary>
    /// Releases every static lock and any tutorial pause, since statics outlive this object and
    /// would otherwise keep their tutorial values.
    /// </summary>
    private void OnDisable()
    {
        PowerUp.gotAmmoPowerUp -= GotAmmo;
        PowerUp.gotHealthPowerUp -= GotHealth;
        PowerUp.gotSidearmPowerUp -= GotPowerup;

        Hand.HoldLock = false;
        Hand.SwapLocked = false;
        leftHandlegun.FireLock = false;
        rightHandlegun.FireLock = false;
        Handlegun.TurnLock = false;

        if(tutorialPause) { UnpauseTime(); }
    }

    /// <summary>
    /// promptCanvas must carry a LerpAndLook and each handlegun a Sidearm; the rest of the class
    /// uses these cached references.
    /// </summary>
    void Awake()
    {
        tutorialStateController = GetComponent<Animator>();
        canvasLook = promptCanvas.GetComponent<LerpAndLook>();
        defaultTracked = canvasLook.trackedObject;
        rightSidearm = rightHandlegun.GetComponent<Sidearm>();
        leftSidearm = leftHandlegun.GetComponent<Sidearm>();
        source = GetComponent<AudioSource>();
        transformerPlacers = transformers.GetComponents<RoadsideRepeatedPlacement>();
    }

    /// <summary>
    /// Starts the background load first, then locks holding, swapping, firing and turning until
    /// SetCurrentStep releases them, and holds back transformer spawning.
    /// </summary>
    private void Start()
    {
        StartCoroutine(LoadFirstStage());

        Hand.HoldLock = true;
        Hand.SwapLocked = true;
        leftHandlegun.FireLock = true;
        rightHandlegun.FireLock = true;
        Handlegun.TurnLock = true;

        DisableTransformerPlacement();

        startBlock.PlaceBlind();
    }

    // Update is called once per frame
    void Update()
    {
        // Visibility follows the time scale: hidden when time is stopped by something other than
        // tutorialPause, shown again once time runs.
        if(Time.timeScale == 0 && promptCanvas.activeSelf == true && !tutorialPause) { promptCanvas.SetActive(false); }
        else if (Time.timeScale > 0 && promptCanvas.activeSelf == false) { promptCanvas.SetActive(true); }

        if(MasterAudioController.FMODManager.TransitionWhoosh != transitionWhoosh)
        {
            MasterAudioController.FMODManager.TransitionWhoosh = transitionWhoosh;

        }

        // Read every frame so AdvanceFurthestStep compares against the Animator's current value.
        furthestStep = tutorialStateController.GetInteger("FurthestStep");

        // Long checks, abstracted to cut down on the if marathon
        tutorialStateController.SetBool("HandlebarGripped", leftHandlegun.Actor != null || rightHandlegun.Actor != null);
        tutorialStateController.SetBool("SidearmHeld", leftHandlegun.BeingHeld || rightHandlegun.BeingHeld);
        tutorialStateController.SetBool("NearGrenade", HandNearGrenade());
        tutorialStateController.SetBool("GrenadeHeld", leftHand.GrippedObject.Contains("Grenade") || rightHand.GrippedObject.Contains("Grenade"));
        // True when at least one of the two sidearms has no ammo left.
        tutorialStateController.SetBool("SidearmEmpty", rightSidearm.CurrentAmmo == 0 || leftSidearm.CurrentAmmo == 0);
        // && binds tighter than ||, so this is true when either hand's gun is held while that gun
        // is in missile mode.
        tutorialStateController.SetBool("MissileSeeking", leftHandlegun.BeingHeld && leftSidearm.InMissileMode || rightSidearm.InMissileMode && rightHandlegun.BeingHeld);
        tutorialStateController.SetBool("SwordDrawn", leftSidearm.CurrentPowerUp == PowerUpType.Sword || rightSidearm.CurrentPowerUp == PowerUpType.Sword);

        // Special cases
        if (currentStep == 12 || currentStep == 11)
        {
            if (lockIndicator.LockedTarget != null)
            {
                lockedTarget = lockIndicator.LockedTarget;
                tutorialStateController.SetTrigger("Locked");
                return;
            }
        }
        // Fires Destroyed on the first frame in step 12 or 13 with no live locked target, then
        // never again.
        if(!shotMissile)
        {
            if (currentStep == 12 || currentStep == 13)
            {
                if (lockedTarget == null)
                {
                    tutorialStateController.SetTrigger("Destroyed");
                    ResetLerpTarget();
                    shotMissile = true;
                    return;
                }
            }
        }

        if(currentStep == 19)
        {
            // Exact equality: the step advances only once slow-motion energy reaches its full
            // maximum.
            if(Slomo.SlomoEnergy == Slomo.instance.slomoMaxEnergy)
            {
                ResetLerpTarget();
                AdvanceFurthestStep(20);
                return;
            }
        }

        if(currentStep == 20 || currentStep == 21)
        {
            // BothHeld is set on every frame that slow motion is starting or active during steps
            // 20 and 21.
            if (Slomo.State == SlowMotionState.Slowing || Slomo.State == SlowMotionState.Slow)
            {
                tutorialStateController.SetTrigger("BothHeld");
                return;
            }
        }

        // Once slow motion starts returning in step 21, the tutorial may move on to step 22.
        if(currentStep == 21 && Slomo.State == SlowMotionState.Returning)
        {
            AdvanceFurthestStep(22);
            return;
        }
        if(currentStep == 23)
        {
            // Called every frame for as long as the tutorial stays in step 23.
            ScoreEvaluator.ExtendCombo();
            return;
        }

        if(currentStep == 25 || currentStep == 26)
        {
            // A thumbstick press only counts from a hand that isn't holding its gun.
            if ((!leftHandlegun.BeingHeld && leftHand.ThumbstickPressed) || (!rightHandlegun.BeingHeld && rightHand.ThumbstickPressed))
            {
                tutorialStateController.SetTrigger("PowerupSwitched");
            }
        }
    }

    /// <summary>
    /// Clears all four button highlights, then applies range-based unlocks, then the step's own
    /// branch, which may re-lock; e.g. step 17 unlocks firing through the range check and its
    /// branch locks it again. Steps with no branch, such as 12 or 19, get only the range effects.
    /// </summary>
    public void SetCurrentStep(int step)
    {
        currentStep = step;

        tutorialStateController.SetBool("TriggerHighlight", false);
        tutorialStateController.SetBool("PrimaryButtonHighlight", false);
        tutorialStateController.SetBool("SecondaryButtonHighlight", false);
        tutorialStateController.SetBool("JoystickPressHighlight", false);

        if (currentStep >= 3) 
        { 
            Handlegun.TurnLock = false; 
        }
        // Holding is released only for steps 7 to 18; from 19 on, HoldLock keeps whatever was last
        // set, e.g. true at 25 and false at 26.
        if (currentStep >= 7 && currentStep < 19) 
        { 
            Hand.HoldLock = false; 
        }
        if(currentStep >= 12) 
        {
            leftHandlegun.FireLock = false;
            rightHandlegun.FireLock = false; 
        }

        if (currentStep == 4) //Gun Intro
        {
            ResetLerpTarget();
            tutorialStateController.SetBool("TriggerHighlight", true);
            leftHandlegun.FireLock = false;
            rightHandlegun.FireLock = false;
            BlinkHealthMeter(false);
        }
        else if (currentStep == 5) //Metering Intro
        {
            tutorialStateController.SetBool("PrimaryButtonHighlight", true);
            // Hides the barricade and locks both guns again after step 4 freed them.
            barricade.gameObject.SetActive(false); 
            Hand.HoldLock = false;
            leftHandlegun.FireLock = true;
            rightHandlegun.FireLock = true;
        }
        else if (currentStep == 6) //Hot Gun
        {
            tutorialStateController.SetBool("PrimaryButtonHighlight", true);
        }
        else if (currentStep == 7) //Cannon Intro
        {
            tutorialStateController.SetBool("TriggerHighlight", true);
        }
        else if (currentStep == 8) //First Shot
        {
            tutorialStateController.SetBool("TriggerHighlight", true);
            leftHandlegun.FireLock = false;
            rightHandlegun.FireLock = false;
        }
        else if(currentStep == 9) //Traffic Stop
        {
            transformers.SetActive(false);
        }
        else if (currentStep == 10) //Ammo Intro
        {
            tutorialStateController.SetBool("SecondaryButtonHighlight", true);
            leftHandlegun.FireLock = true;
            rightHandlegun.FireLock = true;
        }
        else if (currentStep == 13) //Missiles Spawning
        {
            tutorialStateController.SetBool("SpawningGrenades", true);
        }
        else if (currentStep == 14) //Cue Grenades
        {
            ChangeLerpTarget(grenadeDispenserLerpTarget);
            tutorialStateController.SetBool("SecondaryButtonHighlight", true);
        }
        else if (currentStep == 16) //Stop tracking grenade dispenser
        {
            ResetLerpTarget();
        }
        else if(currentStep == 17) //Mortar Time
        {
            tutorialStateController.SetBool("PrimaryButtonHighlight", true);
            leftHandlegun.FireLock = true;
            rightHandlegun.FireLock = true;
        }
        else if (currentStep == 18) //Clear Grenades
        {
            grenadeDispenser.ClearGrenades();
        }
        else if (currentStep == 20) //Hold Guns
        {
            leftHandlegun.FireLock = false;
            rightHandlegun.FireLock = false;
        }
        else if (currentStep == 22) //Rush Intro
        {
            ChangeLerpTarget(rushLerpTarget);
            // Saves the rush meter's very-low color before overwriting it; step 23 restores it
            // along with the threshold and blink interval changed here.
            rushMeterUI.criticalThreshold = 1;
            Slomo.SlomoEnergy = 99;
            rushLowBase = rushMeterUI.veryLowColor;
            rushMeterUI.veryLowColor = rushMeterUI.BaseColor;
            rushMeterUI.criticalBlinkInterval = 0.5f;
        }
        else if (currentStep == 23) //Combo Intro
        {
            ChangeLerpTarget(comboLerpTarget);
            // Undoes the rush meter changes from step 22, then gives the combo meter the same
            // threshold and blink settings; step 24 sets both back to 0.
            Slomo.SlomoEnergy = 0;
            rushMeterUI.criticalThreshold = 0.01f;
            rushMeterUI.veryLowColor = rushLowBase;
            rushMeterUI.criticalBlinkInterval = 0f;
            comboMeterUI.criticalThreshold = 1f;
            comboMeterUI.SetMeter(5);
            comboMeterUI.criticalBlinkInterval = 0.5f;
        }
        else if (currentStep == 24) //Powerups Intro
        {
            comboMeterUI.criticalThreshold = 0f;
            comboMeterUI.criticalBlinkInterval = 0f;
            tutorialStateController.SetBool("SpawningPowerup", true);
        }
        else if (currentStep == 25) //Switching Powerup Intro
        {
            tutorialStateController.SetBool("JoystickPressHighlight", true);
            // Allows swapping while locking holding; step 26 releases holding again.
            Hand.SwapLocked = false;
            Hand.HoldLock = true;
        }
        else if (currentStep == 26) //Switch Powerups
        {
            tutorialStateController.SetBool("PrimaryButtonHighlight", true);
            Hand.HoldLock = false;
        }
        else if(currentStep == 28)
        {
            AchievementManager.Unlock("tutorial");
        }
    }

    /// <summary>
    /// Only raises the value: with furthestStep 12, a call with 10 is ignored and a call with 14 is
    /// written. The comparison uses the value read at the last Update.
    /// </summary>
    public void AdvanceFurthestStep(int step)
    {
        if(step > furthestStep)
        {
            tutorialStateController.SetInteger("FurthestStep", step);
        }
    }

    public void ScreenAppearBlip()
    {
        source.Play();
    }

    public void ChangeLerpTarget(Transform newTarget)
    {
        canvasLook.trackedObject = newTarget;
    }

    /// <summary>
    /// Also puts the canvas interval back to 1 after the track-point helpers change it.
    /// </summary>
    public void ResetLerpTarget()
    {
        ChangeLerpTarget(defaultTracked);
        canvasLook.interval = 1;
    }

    /// <summary>
    /// Each spawn helper here replaces spawned with its placer's result and, when anything was
    /// placed, points the canvas at the first object's tracking child.
    /// </summary>
    public void HealthTankSpawn()
    {
        spawned.Clear();
        spawned = healthPlacer.Place();
        if (spawned.Count > 0) 
        {
            LerpToTrackPoint(spawned[0].transform);
        }
    }

    public void MissileCrateSpawn()
    {
        spawned.Clear();
        spawned = missilePlacer.Place();
        if (spawned.Count > 0) 
        {
            LerpToTrackPoint(spawned[0].transform);
        }
    }

    public void GrenadeCrateSpawn()
    {
        spawned.Clear();
        spawned = grenadePlacer.Place();
        if (spawned.Count > 0) 
        {
            LerpToTrackPoint(spawned[0].transform);
        }
    }

    public void RushZoneSpawn()
    {
        spawned.Clear();
        spawned = rushPlacer.Place();
        if (spawned.Count > 0) 
        {
            LerpToTrackPoint(spawned[0].transform);
        }
    }

    public void PowerupSpawn()
    {
        spawned.Clear();
        spawned = powerupPlacer.Place();
        if (spawned.Count > 0) 
        {
            LerpToTrackPoint(spawned[0].transform);
        }
    }

    /// <summary>
    /// Looks only at direct children and takes the first whose name contains TutorialTrackPoint;
    /// with none, the tracked object and interval stay as they were.
    /// </summary>
    private void LerpToTrackPoint(Transform parentOfTracker, float interval = 0.02f)
    {
        foreach(Transform child in parentOfTracker)
        {
            if(child.name.Contains("TutorialTrackPoint"))
            {
                ChangeLerpTarget(child.transform);
                canvasLook.interval = interval;
                return;
            }
        }
    }

    /// <summary>
    /// Picks the nearest direct-child track point in front of the bike, measured from the canvas's
    /// look object; starting at 1000 ignores points that far or farther. E.g. points ahead at 40
    /// and 25 and one behind at 5 choose the one at 25; if none qualify, nothing changes.
    /// </summary>
    private void LerpToClosestTrackPoint(Transform parentContainer)
    {
        float closestDist = 1000f;
        float trackerDist;
        Transform closest = null;
        Transform tracker;
        foreach(Transform item in parentContainer)
        {
            tracker = item.Find("TutorialTrackPoint");
            if(tracker != null)
            {
                Vector3 dir = tracker.position - canvasLook.lookObject.position;
                if(Vector3.Dot(Player.Bike.transform.forward,dir) > 0f) //Only consider track points ahead of the player
                {
                    trackerDist = dir.magnitude;
                    if(trackerDist < closestDist)
                    {
                        closestDist = trackerDist;
                        closest = tracker;
                    }
                }
            }
        }
        if(closest != null)
        {
            ChangeLerpTarget(closest);
            canvasLook.interval = 0.02f;
        }
    }

    public void BarricadePlace()
    {
        if(!spawnedBarricade)
        {
            // The flag is set only on a successful placement, so a call that places nothing can be
            // retried.
            if(barricade.Place().Count > 0)
            {
                spawnedBarricade = true;
            }
        }
    }

    public void EnableTransformerPlacement()
    {
        foreach(RoadsideRepeatedPlacement r in transformerPlacers)
        { 
            r.ResumeSpawning();
        }
    }

    public void DisableTransformerPlacement()
    {
        foreach (RoadsideRepeatedPlacement r in transformerPlacers)
        {
            r.DelaySpawning();
        }
    }

    public void PointToTransformer()
    {
        LerpToClosestTrackPoint(transformers.transform);
    }

    public void RestrictedBarrierPlace()
    {
        // Places another barrier only while none exists; a destroyed barrier compares as null and
        // allows a new one.
        if(spawnedBarrier == null)
        {
            spawned.Clear();
            spawned = restrictedBarrier.Place();
            if(spawned.Count > 0)
            {
                spawnedBarrier = spawned[0].transform;
            }
        }
    }

    public void RestrictedBarrierTrack()
    {
        if(spawnedBarrier != null) 
        {
            LerpToTrackPoint(spawnedBarrier);
        }
    }

    /// <summary>
    /// Saves the health meter's very-low color before BlinkHealthMeter overwrites it;
    /// BlinkHealthMeter(false) puts that saved color back.
    /// </summary>
    public void ShieldLowStepStart()
    {
        ChangeLerpTarget(healthLerpTarget);
        barrels.DelaySpawning();
        healthLowBase = healthMeterUI.veryLowColor;
        BlinkHealthMeter(true);
    }

    public void HealthTankGrabStepStart()
    {
        barrels.DelaySpawning();
        ResetLerpTarget();
        tutorialStateController.SetBool("SpawningHealth", true);
        BlinkHealthMeter(false);
    }

    public void WatchShieldsStepStart()
    {
        canvasLook.interval = 1;
        ChangeLerpTarget(healthLerpTarget);
        BlinkHealthMeter(true);
    }

    public void PlaceDrone()
    {
        // Only the first successful spawn counts; tracking then waits 0.1 s of real time,
        // unaffected by time scale, before looking for the drone model under the container's first
        // child.
        if(!spawnedDrone)
        {
            GameObject drone = dronePlacer.SpawnEnemy();
            if(drone != null)
            {
                spawnedDrone = true;
                StartCoroutine(DelayedDroneTracking(drone.transform));
            }
        }
    }

    public void PlaceDroneChain()
    {
        droneChainPlacer.SpawnEnemy();
    }

    public void HideRoadsideObjects()
    {
        streetlights.DelaySpawning();
        tunnel.DelaySpawning();
    }

    public void PlaceEndTunnel()
    {
        endTunnelPlacer.Place();
    }

    public void FadeOut()
    {
        transitionAnimator.SetTrigger("SlowFadeOut");
    }

    public void StartFirstStage()
    {
        // Lets the scene whose load began in Start finish activating; LoadFirstStage must already
        // have run.
        asyncLoad.allowSceneActivation = true; //smooth scene load handoff
    }

    public static bool tutorialPause;
    public void PauseTime()
    {
        tutorialPause = true;
        // Switched only while time runs, so the Animator keeps advancing on unscaled time during
        // the pause; UnpauseTime sets it back to Normal.
        if (Time.timeScale > 0) { tutorialStateController.updateMode = AnimatorUpdateMode.UnscaledTime; }

        Slomo.BeginPause(false);
    }

    public void UnpauseTime()
    {
        tutorialPause = false;
        Slomo.EndPause();
        tutorialStateController.updateMode = AnimatorUpdateMode.Normal;
    }

    public void EnableHoldLock()
    {
        Hand.HoldLock = true;
    }

    public void DisableHoldLock()
    {
        Hand.HoldLock = false;
    }

    /// <summary>
    /// Turning the blink on sets the critical threshold to 1 and replaces the very-low color with
    /// the base color; turning it off restores 0.15 and the color saved in ShieldLowStepStart.
    /// </summary>
    private void BlinkHealthMeter(bool blinkOn)
    {
        if(blinkOn)
        {
            healthMeterUI.criticalThreshold = 1;
            healthMeterUI.veryLowColor = healthMeterUI.BaseColor;
        }
        else
        {
            healthMeterUI.SetColor(healthMeterUI.BaseColor);
            healthMeterUI.criticalThreshold = 0.15f;
            healthMeterUI.veryLowColor = healthLowBase;
        }
    }

    /// <summary>
    /// Missile pickups advance to step 10; grenade pickups advance to 14 and stop grenade spawning;
    /// other types do nothing.
    /// </summary>
    private void GotAmmo(PowerUpType type)
    { 
        if(type == PowerUpType.Missile || type == PowerUpType.MissileLarge)
        {
            ResetLerpTarget();
            AdvanceFurthestStep(10);
        }
        else if(type == PowerUpType.Grenade || type == PowerUpType.GrenadeLarge)
        {
            ResetLerpTarget();
            AdvanceFurthestStep(14);
            tutorialStateController.SetBool("SpawningGrenades", false);
        }
    }
    /// <summary>
    /// Only the Handcannon pickup counts, advancing to step 25.
    /// </summary>
    private void GotPowerup(PowerUpType type)
    {
        if(type == PowerUpType.Handcannon)
        {
            ResetLerpTarget();
            AdvanceFurthestStep(25);
            tutorialStateController.SetBool("SpawningPowerup", false);
        }
    }

    private void GotHealth(PowerUpType type)
    {
        // PowerUpType.None also clears the health spawning flag.
        if(type == PowerUpType.BigHealth || type == PowerUpType.None)
        {
            tutorialStateController.SetBool("SpawningHealth", false);
        }
    }

    private bool HandNearGrenade()
    {
        // Near means either hand is attached to an object carrying a GrenadeDispenser.
        if((leftHand.AttachedTo != null && leftHand.AttachedTo.GetComponent<GrenadeDispenser>() != null) || (rightHand.AttachedTo != null && rightHand.AttachedTo.GetComponent<GrenadeDispenser>() != null))
        {
            return true;
        }

        return false;
    }

    IEnumerator LoadFirstStage()
    {
        // With activation held back, isDone stays false until StartFirstStage allows activation,
        // so this loop waits until then.
        asyncLoad = SceneManager.LoadSceneAsync(STAGE_ONE); 
        asyncLoad.allowSceneActivation = false;

        while (!asyncLoad.isDone)
            yield return null;
    }

    IEnumerator DelayedDroneTracking(Transform droneContainer)
    {
        yield return new WaitForSecondsRealtime(0.1f);
        LerpToTrackPoint(droneContainer.GetChild(0).Find("aerial_drone_tactical"),1f);
    }

    private void EnableMusic()
    {
        MasterAudioController.FMODManager.enabled = true;
    }

    /// <summary>
    /// Scene name passed to LoadSceneAsync.
    /// </summary>
    private const string STAGE_ONE = "01_Downtown";
}

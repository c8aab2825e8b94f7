using UnityEngine;

// The 'State' determines the closest slow motion is currently active. This may be different than the time scale because an interval is required to transisition between normal and slow time (to avoid jarring visuals).
public enum SlowMotionState
{
    Normal,     // The player is at normal speed.
    Slowing,    // The time scale is transitioning from normal to slow motion.
    Returning,  // The time scale is transitioning from slow motion to normal.
    Slow,       // The time scale is at its slow motion state.
    SlowingBoss,    // Transition into boss slow mo.
    SlowBoss,       // slow motion while boss is talking.
    ReturningBoss,  // Return to normal after boss cutscene.
    Stop        // Time is stopped (for pause or death).
}

/*
    Handles slow motion and rush meter control.
*/
public class Slomo : MonoBehaviour
{
    [Header("Energy Usage")]
    public MeterUI energyMeter;                     // Visual indicator of energy.
    [Tooltip("How fast energy recharges per second at full brake with no other conditions.")]
    public float noThrottleRechargeSpeed;           // Speed energy recharges with no bonuses and no throttle.
    [HideInInspector]
    public float slomoTimeScale = .1f;              // Amount of time to be multiplied by normally (as visually seen by you) during slow motion.
    [HideInInspector]
    public float slomoFiringExponent = .5f;         // Firing is multiplied by this power of the time scale to allow fast shooting at slow time.
    public float slomoMinPitch = 0.45f;             // Audio pitch will be this during max slow motion.
    public float slomoMaxEnergy = 100f;             // Amount of energy used to reach max slomo.
    [Tooltip("How much energy slow motion uses per unscaled second.")]
    public float drainPerSecond = 15f;              // Drain per second of slow motion.
    [Tooltip("How quickly (unscaled) the slow motion effect switches between normal to slow speed.")]
    public float timescaleSwitchSpeed = 1f;         // Seconds to go from full normal to slow, in actual seconds.

    [Header("Rush Recharge Variables")]
    [Tooltip("How fast energy recharges per second at neutral throttle with no other conditions.")]
    public float baseRechargeSpeed = .4f;           // Base speed energy recharges (with no bonuses and no throttle).
    [Tooltip("How fast energy recharges per second at full throttle with no other conditions.")]
    public float fullThrottleRechargeSpeed = 1.0f;  // Speed energy recharges at full throttle.
    [Tooltip("Amount of energy lost immediately upon entering slow motion. Ensures you can't exploit the 'free' slowdown interval.")]
    public float enterSlomoDrain = 10f;             // Amount of energy to lose every time you enter slow motion.
    [Tooltip("Bonus to rush gained from combos while in slow motion.")]
    public float slomoComboRushMultiplier = 2f;     // Bonus to rush when getting combo kills or charge throws.

    [Header("Other Slow Motion Effects")]
    public Animator slowmoScreenEffectAnim;         // Slow mo screen effects, includes vignette. 
    public AudioSource slomoSoundSource;            // Sound made for slowmonent.
    public AudioClip enterSlomoClip;                // Enter slow motion sound effect.
    public AudioClip exitSlomoClip;                 // Exit slow motion sound effect.
    public AudioClip instantRushGainClip;           // Clip for gaining rush from a certain event.
    public AudioClip rushFullClip;                  // Sound made when rush reaches max.
    public AudioClip rushFullClipJP;                // Japanese version of sound made when rush reaches max.
    public Animator slashFXAnim;                    // Animation of FX on katana slash.

    [Header("Boss Cutscene Variables")]
    // variables for boss cutscene
    public float bossTimeTilMaxSlow = 1f;
    public float bossTimeAtMaxSlow = 1f;
    public float bossTimeToReturn = 0.2f;
    public float bossMaxSlow = 0.2f;

    // Basic fields
    public static Slomo instance = null;            // script instance used by other classes without need for GetComponent
    private static float slomoEnergy = 0;           // amount of energy remaining, use to test for the player's ability to use SlowMotion
    private static float stopDuration = 1f;            // How frequently the time starts getting un-stopped
    private static float prePauseTimeScale = 1f;    // Time scale prior to pausing.
    public static float ModifiedPitch { get; private set; } = 1f;   // Modification to pitch due to time scaling. Indipendent of other audio pitch modifiers and is to be multiplied.
    private static int rushKills = 0;    // kills used for a new achievement

    // Limits for rush energy
    private const float PAUSE_TIME_TIL_STOP = 0.5f;  // amount of time Time.Stop is called before actually stopping
    private const int RUSH_KILLS_FOR_CHEEVO = 10;    // rush kills needed for the achievement
    private static float maxEnergy;                 // Most amount of energy possible.
    private static float prePauseFixedStep;         // Unity's FixedStep time before the game was stopped.
    private static SlowMotionState prePauseState;   // Encodes original state before pausing.
    private float lastTimeScale;                    // Used to determine changes in time scale.
    private float bossSlowCount = 0f;               // used to count seconds during boss dialogue
    private float timeChangeInterval;               // Interval to transition from normal time to slow time (use timescaleSwitchSpeed).
    private Handlegun[] guns;                       // Guns used to determine if player is pressing buttons to initiate slomo.

    // Event that gets called whenever state changes.
    public delegate void OnSlowMotionStateChange(SlowMotionState newState);
    public static OnSlowMotionStateChange onStateChange;

    // Sets the global state.
    private static SlowMotionState slomoState;
    public static SlowMotionState State
    {
        get
        {
            return slomoState;
        }
        set
        {
            slomoState = value;
            onStateChange?.Invoke(slomoState);
        }
    }

    // Modifier to firing speed to make firings faster at slower times.
    public static float FiringSpeed { get; private set; }

    //property for slomoEnergy that sets certain states depending on slomoEnergy's value
    public static float SlomoEnergy {

        get {
            return slomoEnergy;
        }

        set {
            float previousEnergy = slomoEnergy;
            slomoEnergy = value;

            // Cap rush at maximum.
            if (slomoEnergy >= maxEnergy) {
                slomoEnergy = maxEnergy;

                // Play max rush sound.
                if (previousEnergy < maxEnergy && State == SlowMotionState.Normal) {
                    if (DataManager.saveData.language == (int)LanguageId.English) {
                        instance.slomoSoundSource.PlayOneShot(instance.rushFullClip);
                    }
                    if (DataManager.saveData.language == (int)LanguageId.Japanese) {
                        instance.slomoSoundSource.PlayOneShot(instance.rushFullClipJP);
                    }
                }
            }

            // Never allow below 0.
            else if (slomoEnergy < 0) {
                slomoEnergy = 0;
            }
        }
    }

    // Property for time scale that limits what it can be.
    public static float TimeScale {
        get {
            return Time.timeScale;
        }

        set {
            // Everything above 2.5% is fine.
            if (value > 0.025f) {
                Time.timeScale = value;
            }

            // Anything above tiny amounts won't produce noticeably different results when moving.
            else if (value > 0f) {
                Time.timeScale = value;
            }

            // Places like the menu can handle true zero.
            else {
                Time.timeScale = 0f;
            }
        }
    }

    // Reset timer.
    private void Awake()
    {
        rushKills = 0;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Assign instance for future use by other classes if it doesn't exist.
        if (instance == null) {
            instance = this;

            // Firing speed has been modified by slow motion.
            FiringSpeed = Time.timeScale;
        }

        // Sopt last time scale early to prevent processor transitioning on start.
        lastTimeScale = TimeScale;

        // Init maxEnergy to the overrideable slomoMaxEnergy and then clear our pools of energy held.
        maxEnergy = slomoMaxEnergy;
        SlomoEnergy = 0f;

        // Tell meter to display 0 percent.
        energyMeter.SetMeter(SlomoEnergy);

        // Get the both guns.
        guns = GetComponentsInChildren<Handlegun>();
    }

    // Update is called once per frame
    void Update()
    {
        // Each case runs at most one step per frame, and every timed transition here advances by
        // unscaled delta time, so it keeps moving while the time scale is near or at zero.
        switch (State) {
            case SlowMotionState.Normal:
                // Recharge Rush Meter
                RechargeRush();
                // Kill count resets while in Normal or Returning, so GotRushKill counts only kills
                // made during one slow period.
                rushKills = 0;

                // Start transitioning to slomo if meter has max energy, then drain energy instantly by a fixed instant amount, and tell sceen effects and sound to begin.
                if (SlomoEnergy >= maxEnergy && BothGunsHeld() == true) {
                    slowmoScreenEffectAnim.SetBool("SlowMotion", true);
                    slowmoScreenEffectAnim.SetTrigger("StartSlowing");
                    slomoSoundSource.PlayOneShot(enterSlomoClip);
                    State = SlowMotionState.Slowing;
                    // Entering costs enterSlomoDrain at once, so at the default 100 max the meter
                    // drops to 90 before Slow begins draining per second.
                    SlomoEnergy -= enterSlomoDrain;
                }
                break;
            case SlowMotionState.Slowing:
                // Player stopped trying to slow down in this case, so switch back to normal time.
                if (BothGunsHeld() == false) {
                    slowmoScreenEffectAnim.SetBool("SlowMotion", false);
                    slomoSoundSource.PlayOneShot(exitSlomoClip);
                    State = SlowMotionState.Returning;
                } else {
                    // Step size covers the full normal-to-slow span in timescaleSwitchSpeed real
                    // seconds. Example: slomoTimeScale 0.1, switch speed 1, 90 fps gives 0.9 / 90
                    // = 0.01 per frame, about 90 frames.
                    timeChangeInterval = (1f - slomoTimeScale) * Time.unscaledDeltaTime / timescaleSwitchSpeed;
                    TimeScale -= timeChangeInterval;

                    // Once we reach slow time, switch to slow state.
                    if (TimeScale <= slomoTimeScale) {
                        // Clamp the overshoot so the slow state always starts exactly at
                        // slomoTimeScale.
                        TimeScale = slomoTimeScale;
                        State = SlowMotionState.Slow;
                    }
                }
                break;
            case SlowMotionState.Slow:
                // Player stops holding buttons to slow down, so it's time to speed back up.
                if (BothGunsHeld() == false) {
                    slowmoScreenEffectAnim.SetBool("SlowMotion", false);
                    slomoSoundSource.PlayOneShot(exitSlomoClip);
                    State = SlowMotionState.Returning;
                }

                // Still pressing buttons slow down.
                else {
                    // Drain energy due to being in slow motion.
                    SlomoEnergy -= Time.unscaledDeltaTime * drainPerSecond;
                    energyMeter.SetMeter(SlomoEnergy);

                    // Boot out player if they run out of energy.
                    if (SlomoEnergy <= 0f) {
                        slowmoScreenEffectAnim.SetBool("SlowMotion", false);
                        slomoSoundSource.PlayOneShot(exitSlomoClip);
                        State = SlowMotionState.Returning;
                    }
                }
                break;
            case SlowMotionState.Returning:
                rushKills = 0;
                // Returning uses the same rate as slowing, so the two ramps take equal real time.
                timeChangeInterval = (1f - slomoTimeScale) * Time.unscaledDeltaTime / timescaleSwitchSpeed;
                TimeScale += timeChangeInterval;

                // Back to normal, so player can recharge again.
                if (TimeScale >= 1f) {
                    TimeScale = 1f;
                    State = SlowMotionState.Normal;
                }
                break;
            case SlowMotionState.Stop:
                // Fixed Stop condition because we can't get .1% of .1 (100 seconds)
                if (TimeScale > 0) {
                    // stopDuration is the seconds to go from 1 to 0; from a lower start scale it
                    // reaches zero sooner. Nothing in this state ever raises the scale again,
                    // EndPause does.
                    timeChangeInterval = Time.unscaledDeltaTime / stopDuration;
                    TimeScale -= timeChangeInterval;
                }

                break;
            case SlowMotionState.SlowingBoss:
                // These run every frame while in SlowingBoss, so the trigger is set repeatedly
                // until the state changes.
                slowmoScreenEffectAnim.SetBool("SlowMotion", true);
                slowmoScreenEffectAnim.SetTrigger("StartBossIntro");

                // boss slowing 
                timeChangeInterval = (1f - bossMaxSlow) * Time.unscaledDeltaTime / bossTimeTilMaxSlow;
                TimeScale -= timeChangeInterval;

                // once the time is slow enoughed go to slow middle of boss dialogue
                if(TimeScale <= bossMaxSlow)
                {
                    TimeScale = bossMaxSlow;
                    bossSlowCount = 0;
                    State = SlowMotionState.SlowBoss;
                }
                break;
            case SlowMotionState.SlowBoss:
                // increment boss slomo time
                bossSlowCount += Time.unscaledDeltaTime;

                // if enough time has passed transition into return state
                if (bossSlowCount >= bossTimeAtMaxSlow)
                {
                    State = SlowMotionState.ReturningBoss;
                }
                break;
            case SlowMotionState.ReturningBoss:
                slowmoScreenEffectAnim.SetBool("SlowMotion", false);
                // With the default 0.2 second return, 0.8 / 0.2 = 4 per real second, so the climb
                // back takes about 0.2 seconds.
                timeChangeInterval = (1f - bossMaxSlow) * Time.unscaledDeltaTime / bossTimeToReturn;
                TimeScale += timeChangeInterval;

                // once back to normal
                if (TimeScale >= 1f)
                {
                    TimeScale = 1f;
                    State = SlowMotionState.Normal;
                }
                break;
        }

        // Modify effects if time changed.
        if (lastTimeScale != TimeScale) {
            // Pitch maps time scale linearly from slomoTimeScale to 1 onto slomoMinPitch to 1.
            // Example: scale 0.55 with defaults gives (0.45 * 0.55 / 0.9) + 0.45 = 0.725. At or
            // below slomoTimeScale it stays at slomoMinPitch.
            ModifiedPitch = TimeScale > slomoTimeScale ? (TimeScale - slomoTimeScale) * (1 - slomoMinPitch) / (1 - slomoTimeScale) + slomoMinPitch : slomoMinPitch;
            // Firing speed is the time scale to the power 1 - exponent. With exponent 0.5, scale
            // 0.1 gives about 0.316, so firing slows far less than the world.
            FiringSpeed = Mathf.Pow(TimeScale, 1f - slomoFiringExponent);

            // Update sidearm animation
            Player.SetSidearmAnimationSpeed();

            // Unscaled update plus speed set to FiringSpeed makes the slash effect follow the
            // firing rate rather than the raw time scale.
            slashFXAnim.updateMode = AnimatorUpdateMode.UnscaledTime;
            slashFXAnim.speed = FiringSpeed;
        }
        // Recorded every frame so the effect update above runs only on frames where the scale
        // actually moved.
        lastTimeScale = TimeScale;
    }

    // Adds to energy.
    private void RechargeRush()
    {
        float throttleMultiplier = GetThrottleMultiplier();

        if (Player.InstantRush) {
            // Instant rush fills to slomoMaxEnergy; the setter then caps to maxEnergy.
            SlomoEnergy = slomoMaxEnergy;
        } else {
            // Recharge uses scaled delta time, so it stops while time is stopped.
            SlomoEnergy += Time.deltaTime * throttleMultiplier;
        }

        energyMeter.SetMeter(SlomoEnergy);
    }

    // Gets the throttle multiplier.
    private float GetThrottleMultiplier()
    {
        // Use forward throttle or no throttle recharge.
        if (Handlegun.Throttle >= 0f) {
            // Use cyborg specific throttling.
            if (DataManager.saveData.bikeType == BikeType.Cyborg) {
                // Cyborg full-throttle rate grows with health ratio and is clamped to 1..10.
                // Example: rate 1 at full health gives 1; the clamp floor means it never falls
                // below 1 whatever the health.
                float cyborgFullThrottle = Mathf.Clamp(fullThrottleRechargeSpeed * Player.Collision.playerHealth / Player.Collision.PlayerHP, 1f, 10f);
                return Mathf.Lerp(baseRechargeSpeed, cyborgFullThrottle, Handlegun.Throttle);
            }

            // Default full throttle lerp (or 1 for full throttle with basic bikes).
            return Mathf.Lerp(baseRechargeSpeed, fullThrottleRechargeSpeed, Handlegun.Throttle);
        }

        // Use no throttle recharge speed when using negative throttle.
        return Mathf.Lerp(baseRechargeSpeed, noThrottleRechargeSpeed, -Handlegun.Throttle);
    }

    // Checks if both guns are being held.
    private bool BothGunsHeld()
    {
        bool both = true;
        // With no guns found, the loop never runs and this returns true.
        foreach (Handlegun gun in guns) { if (gun.BeingHeld == false) { both = false; break; } };
        return both;
    }

    // Checks if rush is full and in normal time, or if the bike can draw both guns regardless of rush.
    public static bool CanDrawBothGuns()
    {
        // && binds tighter than ||, so a Scarab bike can always draw both guns.
        return SlomoEnergy == maxEnergy && State == SlowMotionState.Normal || DataManager.saveData.bikeType == BikeType.Scarab;
    }

    // Tracks kills made during one slow motion period and unlocks the rush achievement.
    public static void GotRushKill()
    {
        rushKills++;
        // Equality fires the unlock once per slow period, at exactly the tenth kill.
        if (rushKills == RUSH_KILLS_FOR_CHEEVO) {
            AchievementManager.Unlock("rush10");
        }
    }

    // Stops time to present menu to player.
    public static void BeginPause(bool pauseMusic = true)
    {
        // Repeated pause calls while stopped do nothing, so the saved pre-pause state is not
        // overwritten with Stop.
        if (State != SlowMotionState.Stop) {
            // Save current mode.
            prePauseState = State;
            prePauseTimeScale = TimeScale;

            // Over the next half second we reduce time to 0.
            Slomo.StopTime(PAUSE_TIME_TIL_STOP);

            // Pause related sounds.
            if (pauseMusic) {
                MasterAudioController.FMODManager.SetPaused(true);
            }
        }
    }

    // Restarts time flow when player exits the pause menu.
    public static void EndPause()
    {
        if (State == SlowMotionState.Stop) {
            // Return to pre-pause State.
            if (prePauseState != SlowMotionState.Stop) {
                State = prePauseState;
                // Written after State so the restored scale is in place before the next Update.
                TimeScale = prePauseTimeScale;
            }

            // Pre-pause state is for some reason also stop, so go to normal.
            else {
                State = SlowMotionState.Normal;
                TimeScale = 1f;
            }

            // Resume music.
            MasterAudioController.FMODManager.SetPaused(false);
        }
    }

    // Performs a rush gain with sound and animation.
    public void InstantRushGain(float amount, AudioClip altClip = null)
    {
        SlomoEnergy += amount;

        if (altClip != null) {
            slomoSoundSource.PlayOneShot(altClip);
        }
        else {
            slomoSoundSource.PlayOneShot(instance.instantRushGainClip);
        }

        slowmoScreenEffectAnim.SetTrigger("RushGain");
    }

    // Allows throttling the instant rush gain amount.
    public void ThrottledInstantRushGain(float maxAmount, AudioClip altClip = null)
    {
        // Amount scales with current throttle, so the same pad gives more at full throttle than
        // when braking.
        InstantRushGain(maxAmount * GetThrottleMultiplier(), altClip);
    }

    // Gradually stops time over the given number of seconds.
    public static void StopTime(float timeToStop)
    {
        stopDuration = timeToStop;
        State = SlowMotionState.Stop;
    }

    // Pauses from an event callback.
    public void PauseEvent()
    {
        BeginPause();
    }

    // For resuming from a dialogue event.
    public void ResumeNormalTime()
    {
        TimeScale = 1f;
        State = SlowMotionState.Normal;
    }
}

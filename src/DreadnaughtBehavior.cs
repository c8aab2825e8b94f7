/*
 * Runs the boss's attack cycle and routes damage messages by boss phase. In phases 1 and 3, each
 * time the animation returns to Evade it picks a random attack from the remaining set, waits that
 * attack's avoid time, starts it through animControl (plus mover hooks for Stab and Barrage) and
 * drops it from the set. When the set is empty it waits avoidTimeBeforeRush, starts RushStab and
 * enters phase 2. Phase 2 pauses and resumes pad and powerup spawning around the rush patterns. It
 * returns to phase 3 or 1 on Evade, depending on the shield. Music Loop markers count towards the
 * phase 4 finale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DreadnaughtBehavior : MonoBehaviour {
    /// <summary>
    /// Matched as a substring of the hit particle object's name to tell main-gun hits apart in
    /// StabInterrupt.
    /// </summary>
    private const string MAIN_GUN_HIT_NAME = "bike_gun";
    public BossPhaseController phaseController;
    public DreadnaughtAnimationController animControl;
    public DreadnaughtMovement mover;
    public FollowerRepeatedPlacement speedPadPlacer;
    public RoadsideRepeatedPlacement powerupPlacer;

    public int pointsPerDamage = 5;

    [Header("Phase 1 Variables")]
    public float timeTilFirstAttack = 4f;
    public float avoidTimeBeforeSlash = 0.5f;
    public float avoidTimeBeforeStab = 2f;
    public float avoidTimeBeforeCarve = 2f;
    public float avoidTimeBeforeBarrage = 2f;
    public float avoidTimeBeforeRush = 2.5f;

    [Header("Stab Stagger Variables")]
    public float stabInterruptHitPoint = 24f;
    [Tooltip("Multiplier for main gun hits for stagger determination")]
    public float stabMainGunInterruptMultiplier = 3f;
    [Tooltip("Shortest time between staggers.")]
    public float stabStaggerCooldown = 2f;

    [Header("Phase 2 Variables")]
    public float phase2Duration = 15f;

    [Header("Phase 3 Variables")]
    [Tooltip("How many track loops before the finale starts.")]

    [Header("Phase 4 Variables")]
    public int loopsForPhase4 = 2;

    /// <summary>
    /// Attacks not yet used in the current set. Each is removed once started, so each appears at
    /// most once per NewAttackSet.
    /// </summary>
    private List<DreadPattern> remainingAttacks = new List<DreadPattern>();
    /// <summary>
    /// Evade here means the next attack is already scheduled. Setting it to the started attack
    /// makes the next Evade frame schedule a new one.
    /// </summary>
    private DreadPattern previousAction;

    private float nextAttackAt;
    private DreadPattern nextAttack = DreadPattern.Slash;

    private bool hitPlayerWithRush;
    /// <summary>
    /// Damage still needed to stagger a Stab; refilled by StaggerHPReset after a stagger.
    /// </summary>
    private float currentStaggerHP;
    private int currentLoops;

    private void OnEnable() {
        // Subscribing and unsubscribing as a pair keeps the static event from calling this
        // component while it is disabled.
        FMODMusicManager.onMarkerChanged += MarkerChange;
    }

    private void OnDisable() {
        FMODMusicManager.onMarkerChanged -= MarkerChange;
    }
    
    void Awake() {
        mover.transform.Find("Pivot")?.gameObject.SetActive(false);
        mover.transform.Find("Intro")?.gameObject.SetActive(true);
    }

    void Start() {
        currentStaggerHP = stabInterruptHitPoint;
    }

    void Update() {
        if(phaseController.CurrentPhase == 1 || phaseController.CurrentPhase == 3) {
            if(animControl.CurrentPattern == DreadPattern.Evade) {
                if(remainingAttacks.Count > 0) {
                    // This is the first Evade frame after an attack, so pick and schedule.
                    // Example: Stab picked at Time.time 10 with defaults gives nextAttackAt 12.
                    if(previousAction != DreadPattern.Evade) {
                        nextAttack = remainingAttacks[Random.Range(0, remainingAttacks.Count)];
                        nextAttackAt = Time.time + AvoidTimeBeforeAttack(nextAttack);
                        previousAction = DreadPattern.Evade;
                    }
                    else if(Time.time >= nextAttackAt) {
                        animControl.SetPattern(nextAttack);
                        previousAction = nextAttack;

                        if(nextAttack == DreadPattern.Stab) {
                            mover.StartStab();
                        }
                        else if(nextAttack == DreadPattern.Barrage) {
                            mover.Drag();
                        }

                        // The list holds no duplicates, so this removes just the started attack.
                        remainingAttacks.Remove(nextAttack);
                    }
                }
                else {
                    // The set is used up, so the rush follows on the same pattern: one frame
                    // schedules it, a later frame fires it.
                    if(previousAction != DreadPattern.Evade) {
                        nextAttackAt = Time.time + avoidTimeBeforeRush;
                        previousAction = DreadPattern.Evade;
                    }
                    else if(Time.time >= nextAttackAt) {
                        // Re-arms HitPlayer so this rush can damage the player once.
                        hitPlayerWithRush = false;
                        animControl.SetPattern(DreadPattern.RushStab);
                        phaseController.EnterPhase(2);
                    }
                }
            }
        }
        else if(phaseController.CurrentPhase == 2) {
            // The Delaying checks make each resume or delay call happen once per transition rather
            // than every frame.
            if(speedPadPlacer.Delaying && animControl.CurrentPattern == DreadPattern.RushSetup) {
                speedPadPlacer.ResumeSpawning();
                powerupPlacer.ResumeSpawning();
            }
            else if(!speedPadPlacer.Delaying && (animControl.CurrentPattern == DreadPattern.Finisher || animControl.CurrentPattern == DreadPattern.Brake)) {
                speedPadPlacer.DelaySpawning();
                powerupPlacer.DelaySpawning();
            }

            if(animControl.CurrentPattern == DreadPattern.Evade) {
                // The shield state decides whether the cycle continues as phase 3 or back in phase
                // 1.
                phaseController.EnterPhase(animControl.ShieldBroken ? 3 : 1);
            }
        }
    }

    //used for animation event to kick off boss music
    public void KickItOn() {
        MasterAudioController.FMODManager.StartBossMusic();
    }

    /// <summary>
    /// Sets the first attack time; Update waits for it while the boss is still evading from before
    /// the set.
    /// </summary>
    public void NewAttackSet() {
        remainingAttacks.Clear();

        nextAttackAt = Time.time + timeTilFirstAttack;

        remainingAttacks.Add(DreadPattern.Slash);
        remainingAttacks.Add(DreadPattern.Barrage);
        remainingAttacks.Add(DreadPattern.Carve);
        remainingAttacks.Add(DreadPattern.Stab);
    }

    public void TryBlock(bool aimedAt) {
        // Only sets Blocking; nothing here clears it.
        if(!animControl.ShieldBroken & aimedAt && animControl.CurrentPattern == DreadPattern.Evade) {
            animControl.Blocking = true;
        }
    }

    //message from a killzone
    public void GotHit(HitData hitData) {
        TookDamage(hitData.hitDamage);

        if(hitData.hitParticles) {
            Instantiate(hitData.hitParticles, hitData.hitLocation, Quaternion.LookRotation(hitData.hitDirection, hitData.hitUp), transform);
        }
    }

    //message from a killzone
    public void StabInterrupt(HitData hitData) {
        // The budget check also gates damage. After a stagger, hits through this path deal nothing
        // until StaggerHPReset refills the budget.
        if(animControl.CurrentPattern == DreadPattern.Stab && currentStaggerHP > 0f) {
            if(hitData.hitParticles != null && hitData.hitParticles.name.Contains(MAIN_GUN_HIT_NAME)) {
                // Both the stagger budget and boss HP take the multiplied value. Example: an
                // 8-damage main-gun hit counts as 24, using up the default budget in one hit.
                currentStaggerHP -= hitData.hitDamage * stabMainGunInterruptMultiplier;
                TookDamage(hitData.hitDamage * stabMainGunInterruptMultiplier);
            }
            else {
                TookDamage(hitData.hitDamage);
                currentStaggerHP -= hitData.hitDamage;
            }

            // With the shield broken, neither a stagger nor a refill is started.
            if(currentStaggerHP <= 0f && !animControl.ShieldBroken) {
                animControl.Stagger();
                StartCoroutine(StaggerHPReset());
            }
        }
    }

    //message from a killzone; damages the player once per rush
    public void HitPlayer(float damage) {
        // The flag is cleared when RushStab starts in Update, so repeated killzone messages in one
        // rush deal damage once.
        if(!hitPlayerWithRush) {
            hitPlayerWithRush = true;
            Player.Collision.DamagingHit(damage, Player.Bike.transform.forward);
        }
    }

    //debug call to jump straight to the finale.
    public void DebugOutroToggle() {
        animControl.SetPattern(DreadPattern.Finale);
        MasterAudioController.FMODManager.SetParameter(FMODMarker.Outro);
    }

    private void TookDamage(float damage) {
        // HitPoints change for any value, but score is only awarded for positive damage. Example:
        // 10 damage at 5 points per damage gives 50.
        animControl.HitPoints -= damage;

        if(damage > 0f) {
            ScoreEvaluator.NonComboScore(damage * pointsPerDamage);
        }
    }

    private float AvoidTimeBeforeAttack(DreadPattern attack) {
        if(attack == DreadPattern.Barrage) {
            return avoidTimeBeforeBarrage;
        }
        else if(attack == DreadPattern.Carve) {
            return avoidTimeBeforeCarve;
        }
        else if(attack == DreadPattern.Slash) {
            return avoidTimeBeforeSlash;
        }
        else if(attack == DreadPattern.Stab) {
            return avoidTimeBeforeStab;
        }

        // Any other pattern gets no wait.
        return 0f;
    }

    private void MarkerChange(FMODMarker marker) {
        // Only counts before phase 4. With loopsForPhase4 = 2, the second Loop marker starts the
        // Finale, enters phase 4 and switches the music to Outro. A later Finish marker in phase 4
        // ends the finale.
        if(marker == FMODMarker.Loop && phaseController.CurrentPhase < 4) { 
            currentLoops++;
            if(currentLoops >= loopsForPhase4) {
                animControl.SetPattern(DreadPattern.Finale);
                phaseController.AdvancePhase(4);
                MasterAudioController.FMODManager.SetParameter(FMODMarker.Outro);
            }
        }
        else if(marker == FMODMarker.Finish && phaseController.CurrentPhase == 4) {
            animControl.FinaleDone();
        }
    }

    private IEnumerator StaggerHPReset() {
        // Stagger cooldown: the budget stays depleted for stabStaggerCooldown seconds.
        yield return new WaitForSeconds(stabStaggerCooldown);
        currentStaggerHP = stabInterruptHitPoint;
    }
}

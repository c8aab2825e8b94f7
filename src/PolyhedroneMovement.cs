/*
 * Moves a boss drone through numbered phases. SetPhase loads that phase's spin speed, flip speed
 * and force multiplier, and picks a move target. Update spins and flips the pivots, dodges
 * sustained aiming in phase 1, schedules distance or target changes, and sets the follower's
 * target speed. FixedUpdate pushes the body toward the chosen lane and height with a fixed-size
 * force. On its first Update the phase number is still 0, so it asks the phase controller to enter
 * phase 1.
 */
using UnityEngine;
using PathCreation;
using PathCreation.Examples;

public class PolyhedroneMovement : EnemyMovement {
    /// <summary>
    /// Rounded values of sin 60° and sin 30°, used for the phase-2 height.
    /// </summary>
    private const float SIN_60 = 0.866f;
    private const float SIN_30 = 0.5f;
    public BossPhaseController phaseController;

    [Header("Rotation Variables")]
    public Transform flipPivot;
    public Transform spinPivot;
    public float phase1FlipSpeed;

    public float advanceSpeed = 80f;
    public float minDistance = 20f;
    public float farDistanceTarget = 50f;
    public float nearDistanceTarget = 25f;
    [Tooltip("Meant to align rotating beams with player distance.")]
    public float heightAdjust = 1.35f;

    [Header("Avoid Variables")]
    public float avoidNear = 50f;
    public float avoidFar = 100f;
    public float avoidLow = 30f;
    public float avoidHigh = 60f;
    public float phase3AvoidNear = 20f;
    public float phase3AvoidFar = 50f;
    public float phase3AvoidLow = 10f;
    public float phase3AvoidHigh = 30f;
    public float phase1ForceMultiplier = 5f;
    public float phase2ForceMultiplier = 1f;
    public float phase3ForceMultiplier = 10f;
    public float phase3AvgDirectionChangeInterval = 1f;
    public float phase3DirectionChangeIntervalVariation = 0.25f;
    [Tooltip("How long you must be aiming at the drone before it tries to move out of the way.")]
    public float aimReactTime = 0.25f;
    [Tooltip("How long you must be aiming away from the drone before it resets the aimed at timer.")]
    public float aimResetTime = 0.25f;

    private int phaseNum;

    [Header("Distance Variables")]
    public float moveAvgTime = 4f;
    public float moveVariation = 2f;

    private float rotationSpeed;
    public float phase1RotationSpeed = 25;
    public float phase2RotationSpeed = 45;
    public float phase3RotationSpeed = 180;
    private float flipSpeed;
    public float phase2FlipSpeed = 90;
    public float phase3FlipSpeed = 180;
    public float flipAvgTime = 5f;
    public float flipTimeVariation = 4f;
    private float forceMultiplier;

    /// <summary>
    /// Lanes are numbered from 1. With 3 lanes of width 4, lane 1 gives -4, lane 2 gives 0 and lane
    /// 3 gives 4.
    /// </summary>
    private float LaneOffset => (trafficLane - (IncrementalRoadMesh.Lanes + 1) / 2f) * IncrementalRoadMesh.LaneWidth;
    private Vector3 relativeMoveTarget;
    private int trafficLane;
    private bool nearTarget;
    /// <summary>
    /// Inverse of LaneOffset, rounded to the nearest lane number.
    /// </summary>
    private int CurrentLane {
        get {
            return Mathf.RoundToInt(transform.localPosition.x / IncrementalRoadMesh.LaneWidth + (IncrementalRoadMesh.Lanes + 1) / 2f);
        }
    }
    private float rotationDirectionChangeAt;
    private float heightTarget;
    private float nextFlip;
    private float nextMove;
    private float currentAimedAtTime;
    private float currentAimedAwayTime;
    private float currentFlipAmount;

    protected override void Start() {
        base.Start();
        // The first flip and the first move wait longer than later ones: twice and three times the
        // average interval.
        nextFlip = Time.time + flipAvgTime * 2f;
        nextMove = Time.time + moveAvgTime * 3;
        // The integer Random.Range excludes its upper bound, so this yields lanes 1 through Lanes.
        trafficLane = Random.Range(0, IncrementalRoadMesh.Lanes) + 1;
    }

    protected override void Update () {
        base.Update();
        if (phaseNum == 0) { //This switch should stay.
            phaseNum = 1;
            phaseController.EnterPhase(1);
        }
        spinPivot.rotation *= Quaternion.AngleAxis(rotationSpeed * Time.deltaTime, Vector3.up);

        // In phase 2 the flip runs in 180° chunks, and the overshoot is trimmed so each chunk
        // lands exactly. With 9° per frame, the sum goes from 175 to 184, only 5° is applied, and
        // then the next flip time and a new lane are chosen.
        if (Time.time >= nextFlip && phaseNum == 2) {
            float flipVelocity = flipSpeed * Time.deltaTime;
            currentFlipAmount += flipVelocity;
            if (currentFlipAmount > 180f) {
                flipVelocity -= (currentFlipAmount - 180f);
                nextFlip = Time.time + flipAvgTime + Random.Range(-flipTimeVariation, flipTimeVariation);
                currentFlipAmount = 0f;
                trafficLane = Random.Range(0, IncrementalRoadMesh.Lanes) + 1;
            }
            flipPivot.rotation *= Quaternion.AngleAxis(flipVelocity, Vector3.right);

        } else if (phaseNum == 3) {
            // Phase 3 flips continuously, with no stop at 180°.
            flipPivot.rotation *= Quaternion.AngleAxis(flipSpeed * Time.deltaTime, Vector3.right);
         }

        // Dodging counts only in phase 1. Once aiming has lasted aimReactTime, a new target is
        // picked and the timer is set to -0.75, so the next dodge needs 0.75 s more of aiming. The
        // reset branch below needs a positive count, so that negative value stays until aiming
        // resumes. The flag is cleared every frame, so AimedAtCheck must set it again each frame.
        if (BeingAimedAt && phaseNum < 2) {
            currentAimedAtTime += Time.deltaTime;
            currentAimedAwayTime = 0f;
            if (currentAimedAtTime >= aimReactTime) {
                currentAimedAtTime = -0.75f;
                SetNewMoveTarget();
            }
            BeingAimedAt = false;

        } else if (currentAimedAtTime > 0f) {
            currentAimedAwayTime += Time.deltaTime;
            if (currentAimedAwayTime >= aimResetTime) {
                currentAimedAtTime = 0f;
                currentAimedAwayTime = 0f;
            }
        }

        // Before phase 3, each interval toggles between the near and far distance targets; phase 3
        // instead picks a whole new target.
        if (Time.time >= nextMove) {
            if (phaseNum < 3) {
                nextMove = Time.time + moveAvgTime + Random.Range(-moveVariation, moveVariation);
                nearTarget = !nearTarget;
            } else {
                Phase3Move();
            }
        }

        follower.TargetSpeed = GetSpeedTarget();
    }

    protected override void FixedUpdate() {
        base.FixedUpdate();
        rb.AddForce(GetLateralForceDirection());
    }

    /// <summary>
    /// Only a true value is stored; false is ignored, and Update does the clearing.
    /// </summary>
    public void AimedAtCheck(bool aimedAt) {
        if (aimedAt) {
            BeingAimedAt = aimedAt;
        }
    }

    public void Phase3Move() {
        nextMove = Time.time + phase3AvgDirectionChangeInterval + Random.Range(-phase3DirectionChangeIntervalVariation, phase3DirectionChangeIntervalVariation);
        SetNewMoveTarget();
    }

    public void StartBossSlomo() {
        Slomo.State = SlowMotionState.SlowingBoss;
    }

    /// <summary>
    /// Doubles the speeds that are current now. forceMultiplier was copied in SetPhase, so the new
    /// phase3ForceMultiplier only takes effect on a later SetPhase(3).
    /// </summary>
    public void SpazOut() {
        rotationSpeed *= 2f;
        flipSpeed *= 2f;
        phase3AvgDirectionChangeInterval = 1f;
        phase3DirectionChangeIntervalVariation = 0.5f;
        phase3ForceMultiplier = 10f;
    }

    /// <summary>
    /// Phase 2 keeps the previous move target. A phase number outside 1–3 changes only phaseNum and
    /// the flip timer.
    /// </summary>
    public void SetPhase(int phase) {
        phaseNum = phase;
        nextFlip = Time.time + flipAvgTime + Random.Range(-flipTimeVariation, flipTimeVariation);
        if (phaseNum == 1) {
            rotationSpeed = phase1RotationSpeed;
            flipSpeed = phase1FlipSpeed;
            forceMultiplier = phase1ForceMultiplier;
            SetNewMoveTarget();
        } else if (phaseNum == 2) {
            rotationSpeed = phase2RotationSpeed;
            flipSpeed = phase2FlipSpeed;
            forceMultiplier = phase2ForceMultiplier;
        } else if (phaseNum == 3) {
            rotationSpeed = phase3RotationSpeed;
            flipSpeed = phase3FlipSpeed;
            forceMultiplier = phase3ForceMultiplier;
            SetNewMoveTarget();
        }
    }

    private float GetSpeedTarget() {
        // Phase 2 uses the near or far distance; other phases use the target's z.
        float speedTarget = phaseNum == 2 ? nearTarget ? nearDistanceTarget : farDistanceTarget : relativeMoveTarget.z;
        // Example with minDistance 20 and a target of 50: forwardDistance 10 returns maxSpeed, 30
        // returns advanceSpeed, and 60 returns minSpeed.
        if (forwardDistance < minDistance) { //Too Close
            return maxSpeed;
        } else if (forwardDistance < speedTarget) { //Too Far
            return advanceSpeed;
        } else { //Just Right
            return minSpeed;
        }
    }

    private Vector3 GetLateralForceDirection() {
        if (phaseNum != 2) {
            heightTarget = relativeMoveTarget.y;
        } else {
            // Uses distance × 0.5 × heightAdjust / 0.866. With heightAdjust 1.35, a distance of 25
            // gives about 19.5 and 50 gives about 39.0.
            heightTarget = (nearTarget ? nearDistanceTarget : farDistanceTarget) * SIN_30 * heightAdjust / SIN_60; //Hypotenuse from distance and angle of 60.
        }

        float yForce    = heightTarget - transform.localPosition.y;
        float xForce    = LaneOffset - transform.localPosition.x;
        // The sideways error is capped to [-1, 1], so the force eases off near the lane.
        if (Mathf.Abs(xForce) > 1) {
            xForce = (xForce > 0f) ? 1 : -1;
        }
        // The vertical error becomes exactly ±1 (an error of 0 gives -1), so the drone bobs around
        // the target height rather than settling on it.
        yForce = yForce > 0 ? 1 : -1;
        return CalculateLateralForce(xForce * forceMultiplier,  yForce * forceMultiplier);
    }

    private void SetNewMoveTarget() {
        // The lane is chosen first so that LaneOffset below already uses it. Phases 1–2 draw from
        // the wide avoid ranges, and phase 3 from the tighter ones.
        trafficLane = Random.Range(0, IncrementalRoadMesh.Lanes) + 1;
        float ahead   = phaseNum < 3 ? Random.Range(avoidNear, avoidFar) : Random.Range(phase3AvoidNear, phase3AvoidFar);
        float vertical  = phaseNum < 3 ? Random.Range(avoidLow, avoidHigh) : Random.Range(phase3AvoidLow, phase3AvoidHigh);
        relativeMoveTarget = new Vector3(LaneOffset, vertical, ahead);
    }
}

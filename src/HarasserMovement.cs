/*
 * Paces a harasser along the path and steers it into a lane. Each frame, follower speed is set to
 * match the player within optimalRange, capped by a ceiling that tread damage lowers. Each physics
 * step pushes it sideways toward a randomly chosen lane. The lane is picked in Initialize and
 * picked again if the harasser becomes a mine layer after that. The harasser destroys itself once
 * it falls far behind.
 */
using UnityEngine;

public class HarasserMovement : EnemyMovement
{
    [Tooltip("Range the drone tries to get within to be most effect.")]
    public float optimalRange = 100f;

    DestroySelfEvent destroyEvent;
    EnemyBehavior behavior;
    int lane = 0;
    float LaneOffset
    {
        get
        {
            // Converts the lane index to an offset centred on the road. Example: with 5 lanes of
            // width 4, lane 2 gives (2 - 3) × 4 = -4. Lanes are drawn from 2 up to Lanes - 1.
            return (lane - (IncrementalRoadMesh.Lanes + 1) / 2f) * IncrementalRoadMesh.LaneWidth;
        }
    }

    float lateralMoveDirection;
    int treadsDestroyed = 0;
    /// <summary>
    /// Speed ceiling, set to maxSpeed in Start and lowered by TreadDestroyed.
    /// </summary>
    float trueMax = 0;
    float facingAngle = 0;

    bool isMineLayer = false;
    public bool IsMineLayer 
    {
        get 
        {
            return isMineLayer;
        }
        set
        {
            isMineLayer = value;
            // The lane is picked again only after Initialize; before that, Initialize's own pick
            // applies.
            if (isMineLayer && initialized)
            {
                lane = Random.Range(2, IncrementalRoadMesh.Lanes);
            }
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void Start()
    {
        base.Start();
        trueMax = maxSpeed;
    }

    protected override void Initialize()
    {
        // A second call does nothing, so the lane and cached components are kept.
        if (!initialized)
        {
            base.Initialize();
            lane = Random.Range(2, IncrementalRoadMesh.Lanes);
            behavior = GetComponent<EnemyBehavior>();
            destroyEvent = follower.GetComponent<DestroySelfEvent>();
        }
    }

    protected override void Update()
    {
        base.Update();

        follower.TargetSpeed = GetSpeedTarget();
        // The harasser destroys itself once more than three optimal ranges behind: below -300 with
        // the default range.
        if (forwardDistance < optimalRange * -3)
        {
            destroyEvent.DestroySelf();
        }
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        rb.AddForce(GetLateralForceDirection());
    }

    public void TreadDestroyed()
    {
        // Reductions are taken from maxSpeed, not stacked: one tread lowers the ceiling by 5, two
        // by 15, three or more by 25.
        treadsDestroyed++;
        if (treadsDestroyed == 1)
        {
            trueMax = maxSpeed - 5;
        }
        else if (treadsDestroyed == 2)
        {
            trueMax = maxSpeed - 15;
        }
        else if (treadsDestroyed > 2)
        {
            trueMax = maxSpeed - 25;
        }
    }

    float GetSpeedTarget()
    {
        // Speed matches the player inside the optimal range, is 15 slower beyond it, and is the
        // ceiling when behind. The ceiling is checked before the floor, so it wins when the two
        // overlap. Example: player speed 40, distance 150 and ceiling 50 give 25.
        float baseTarget = Player.Follower.speed;
        if (forwardDistance > optimalRange)
        {
            baseTarget -= 15;
        }
        else if (forwardDistance < 0)
        {
            baseTarget = trueMax;
        }

        if (baseTarget > trueMax)
        {
            baseTarget = trueMax;
        }
        else if (baseTarget < minSpeed)
        {
            baseTarget = minSpeed;
        }

        return baseTarget;
    }

    Vector3 GetLateralForceDirection()
    {
        // Within 1 unit the offset is used proportionally; beyond that it is clamped to ±1 before
        // being turned into a force.
        var targetOffset = LaneOffset - transform.localPosition.x;
        if (Mathf.Abs(targetOffset) < 1)
        {
            lateralMoveDirection = targetOffset;
        }
        else
        {
            lateralMoveDirection = targetOffset > 0 ? 1 : -1;
        }

        return CalculateLateralForce(lateralMoveDirection, 0f);
    }
}

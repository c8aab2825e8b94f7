/*
 * Base for chain movement controllers, holding the movers, the shared force and chain offset, and
 * the current pattern. Subclasses override the target and speed hooks; the base never asks for a
 * new target and returns zero points. Changing CurrentPattern notifies the behavior of each live
 * mover.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlyerMovementControl : MonoBehaviour
{
    public string patternName;
    public float movementForce;
    [Tooltip("How quickly the drone reacts to player speed adjustments.")]
    public float reactSpeed = 2f;
    [Tooltip("Drones follow the path of the drone in front of them if true, or take their own lead if false.")]
    public bool followTheLeader = true;
    [Tooltip("The offset per unit place from the first.")]
    public Vector3 chainOffset;

    protected List<FlyerDroneMovement> controlledMovers = new List<FlyerDroneMovement>();
    protected MovePattern currentPattern;
    public MovePattern CurrentPattern
    {
        get { return currentPattern; }
        set
        {
            // Only a real change notifies; each non-null active mover's Behavior is called, which
            // requires that mover's Start to have run.
            if (currentPattern != value)
            {
                currentPattern = value;
                foreach (var mover in controlledMovers)
                {
                    if (mover != null && mover.gameObject.activeSelf)
                    {
                        mover.Behavior.MovePatternChanged(currentPattern);
                    }
                }
            }
        }
    }

    public void AddMover(FlyerDroneMovement mover)
    {
        controlledMovers.Add(mover);
    }

    public virtual bool NeedsNextMoveTarget(FlyerDroneMovement mover)
    {
        return false;
    }

    public virtual Vector3 DetermineNextTargetPoint(FlyerDroneMovement mover)
    {
        return Vector3.zero;
    }

    public virtual Vector3 DetermineFirstTargetPoint()
    {
        return Vector3.zero;
    }

    public virtual float GetSpeedTarget(float targetForwardDistance)
    {
        // Player speed minus reactSpeed per unit of error; a unit 5 ahead of its target with
        // reactSpeed 2 aims 10 below the player.
        return Player.Follower.speed - (targetForwardDistance * reactSpeed);
    }
}

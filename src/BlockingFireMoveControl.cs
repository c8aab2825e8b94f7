/*
 * Movement controller for a chain of drones that spreads them across the road at one height and
 * alternates between dropping back and pressing ahead. Update renumbers the active movers into
 * consecutive chain positions, removes null or inactive ones from controlledMovers, and raises
 * needsNextMove once per frame. The first mover that then calls NeedsNextMoveTarget consumes that
 * flag, may switch the pattern, and gets true. Target points center the chain on
 * Player.RoadCenterDistance, shifted by a random amount that is re-rolled on each return to
 * Primary. In Primary the target speed is below the player's; in every other pattern it is above.
 */
using UnityEngine;
using System.Collections.Generic;

public class BlockingFireMoveControl : FlyerMovementControl
{
    [Tooltip("Lowest above the road the drone will get.")]
    public float minHeight = 10f;
    [Tooltip("Highest above the road the drone will get.")]
    public float maxHeight = 10f;
    [Tooltip("How much different the drone's target speed is relative to the player. A higher number approaches faster.")]
    public float relativeSpeedDiff = 20f;
    [Tooltip("How far apart the chain drones are spaced. Needed to block properly.")]
    public float chainSpacing = 3f;
    public float fallBehindResetDistance = 3f;
    public float getAheadRestartDistance = 150f;

    private float changeUpValue;
    private float chosenHeight;
    protected List<FlyerDroneMovement> inactiveMovers = new List<FlyerDroneMovement>();
    private bool needsNextMove;

    void Update()
    {
        // Only active movers are numbered, so chain positions run 0 to n-1 without gaps.
        int chainPos = 0;
        // this assigns their chain position for them to find their target points
        foreach (var mover in controlledMovers)
        {
            if (mover == null || !mover.gameObject.activeSelf)
            {
                inactiveMovers.Add(mover);
                continue;
            }
            mover.ChainPosition = chainPos;
            chainPos++;
        }

        // Removal happens in a second loop because a List cannot be changed while a foreach
        // enumerates it.
        foreach (var mover in inactiveMovers)
        {
            controlledMovers.Remove(mover);
        }

        // One flag per frame, so only the first mover to ask after this Update gets a new target.
        needsNextMove = true;
    }

    public override bool NeedsNextMoveTarget(FlyerDroneMovement mover)
    {
        if (needsNextMove)
        {
            // BetweenSpawn moves straight to Secondary.
            if (CurrentPattern == MovePattern.BetweenSpawn)
            {
                CurrentPattern = MovePattern.Secondary;
            }
            else if (CurrentPattern == MovePattern.Primary &&
                mover.forwardDistance <= -fallBehindResetDistance)
            {
                // Primary ends once the asking mover falls fallBehindResetDistance behind the
                // player, at forwardDistance ≤ -3 with the default.
                CurrentPattern = MovePattern.Secondary;
            }
            else if (mover.forwardDistance >= getAheadRestartDistance)
            {
                // Once a mover gets getAheadRestartDistance ahead (150 by default), Primary
                // resumes with a fresh random shift.
                CurrentPattern = MovePattern.Primary;
                changeUpValue = Random.Range(-chainSpacing, chainSpacing);
            }
            needsNextMove = false;
            return true;
        }
        return false;
    }

    public override Vector3 DetermineNextTargetPoint(FlyerDroneMovement mover)
    {
        // With 4 movers and spacing 3, x is the road center minus 4.5 plus changeUpValue; each
        // mover adds its own chainOffset from there.
        return new Vector3(Player.RoadCenterDistance - (((float)controlledMovers.Count - 1) * chainSpacing/2f) + changeUpValue,
            chosenHeight, 0f);
    }

    public override Vector3 DetermineFirstTargetPoint()
    {
        changeUpValue = Random.Range(-chainSpacing, chainSpacing);
        // The height is picked only here; every later target reuses it.
        chosenHeight = Random.Range(minHeight, maxHeight);
        return new Vector3(Player.RoadCenterDistance - (((float)controlledMovers.Count - 1) * chainSpacing/2f) + changeUpValue, chosenHeight, 0f);
    }

    public override float GetSpeedTarget(float targetForwardDistance)
    {
        // The speed depends only on the pattern, not on the distance passed in; with the default
        // it is 20 below the player in Primary and 20 above otherwise.
        return Player.Follower.speed + (CurrentPattern == MovePattern.Primary ? -relativeSpeedDiff : relativeSpeedDiff);
    }
}

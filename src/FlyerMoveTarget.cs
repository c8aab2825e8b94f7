/*
 * A relative target point linked to the next one, forming the path that chained units follow in
 * turn.
 */
using UnityEngine;

public class FlyerMoveTarget
{
    public Vector3 relativeTargetPoint;
    public FlyerMoveTarget nextTarget;

    public FlyerMoveTarget(Vector3 relativePoint)
    {
        relativeTargetPoint = relativePoint;
    }
}

/*
 * Generates an endless road. NextPoint produces one random waypoint at a time, steering from the
 * last two points, and the waypoint list becomes a Bezier path on the PathCreator.
 * InitialWaypointPlotting builds the first numWaypoints points plus one extra point held in
 * waypointNext. Each IncrementRoad call appends the held point as a new end segment, drops the
 * oldest point once the list is full, and draws a new held point. Heading, straight-run length,
 * net turn and a multi-step boundary-avoid state carry over between calls, so NextPoint must be
 * called in path order. Each anchor is banked by the negated turn leading out of it, scaled by
 * turnToBankRatio.
 */
using System.Collections.Generic;
using UnityEngine;
using PathCreation;

[RequireComponent(typeof(PathCreator))]
public class RoadAsYouGo : MonoBehaviour
{
    /// <summary>
    /// Number of anchors kept on the path at once.
    /// </summary>
    public int numWaypoints = 11;
    public float minWaypointInterval = 400;
    public float maxWaypointInterval = 400;
    public float maxStraightawayDistance = 500;
    /// <summary>
    /// Turn size scales with segment length, so a 400 m segment at 9 per 100 m turns 36 degrees.
    /// </summary>
    public float maxAnglePer100M = 9;
    /// <summary>
    /// Height step per segment scales the same way: 400 m at 2 per 100 m gives a step of 8.
    /// </summary>
    public float maxInclinePer100M = 2;
    public float minHeight = -4;
    public float maxHeight = 4;
    [Range(0, 1)]
    public float chanceOfTurn = 0.5f;
    public float startingHeight = 0;
    [Range(0, 1)]
    public float chanceOfIncline = 0.25f;

    [Tooltip("What percentage of turn angle applies to banking angle.")]
    public float turnToBankRatio;

    [Header("Boundary Avoidance")]
    [Tooltip("A soft cap that tells road when to turn around to avoid floating point issues.")]
    public float maxDistanceFromOrigin = 5000;
    [Tooltip("How many waypoints there are in avoid mode before returning to normal.")]
    public int avoidWaypoints = 5;
    public float avoidTurnAngle = 45;

    /// <summary>
    /// Ordered along the road. NextPoint takes its heading from the last two entries.
    /// </summary>
    private List<Vector3> waypoints = new List<Vector3>();
    /// <summary>
    /// Generated one step ahead so that its turn angle can bank the anchor that currently ends the
    /// path.
    /// </summary>
    private Vector3 waypointNext;
    private float angleNext;

    /// <summary>
    /// Distance driven since the last turn. Reaching maxStraightawayDistance forces a turn.
    /// </summary>
    private float currentStraightawayLength = 0;
    /// <summary>
    /// Net yaw since the last reset. The turn-side rules use it to keep the heading within about 90
    /// degrees either way.
    /// </summary>
    private float totalRotation = 0;

    private PathCreator creator;
    /// <summary>
    /// Countdown of boundary-avoid mode; 0 means normal driving.
    /// </summary>
    private int avoidWaypointsRemaining = 0;
    private bool avoidRight;

    private void Awake()
    {
        creator = GetComponent<PathCreator>();
        InitialWaypointPlotting();
    }

    /// <summary>
    /// Rebuilds the road from scratch. The first point sits at the origin at startingHeight, and
    /// the second lies straight ahead along +z at one random interval.
    /// </summary>
    public void InitialWaypointPlotting()
    {
        waypoints.Clear();
        currentStraightawayLength = 0;
        totalRotation = 0;

        // angles[i] is the turn into waypoint i; the final slot holds the turn into the held
        // point. GenerateRoad never reads slot 0.
        float[] angles = new float[numWaypoints + 1];
        for(int i = 0; i < numWaypoints; ++i)
        {
            waypoints.Add(NextPoint(out angles[i]));
        }

        waypointNext = NextPoint(out angleNext);
        angles[numWaypoints] = angleNext;

        GenerateRoad(angles);
    }

    private void GenerateRoad(float[] angles)
    {
        if (!creator)
        {
            creator = GetComponent<PathCreator>();
        }

        // With no waypoints nothing is built. Otherwise anchor i-1 takes its bank from angles[i],
        // so the last anchor is banked for the turn into waypointNext.
        if (waypoints.Count > 0)
        {
            BezierPath testPath = new BezierPath(waypoints);
            float angle = 0;
            for (int i = 1; i < angles.Length; i++)
            {
                angle = -angles[i] * turnToBankRatio;
                testPath.SetAnchorNormalAngle(i - 1, angle);
            }

            // Assigning a new BezierPath replaces the whole previous path.
            creator.bezierPath = testPath;
        }
    }

    public void IncrementRoad()
    {
        if (!creator)
        {
            creator = GetComponent<PathCreator>();
        }

        //remove earliest point if at limit
        if (waypoints.Count >= numWaypoints)
        {
            // Once the list is full, the oldest point and the first Bezier segment are removed
            // together, so the list and the path stay in step.
            waypoints.Add(waypointNext);
            waypoints.RemoveAt(0);
            creator.bezierPath.DeleteFirstSegment();
        }
        else
        {
            waypoints.Add(waypointNext);
        }

        //add new waypoint
        waypointNext = NextPoint(out angleNext);
        // The new held point is drawn after the append because NextPoint steers from the last two
        // entries. Its turn banks the anchor just added.
        creator.bezierPath.AddSegmentToEnd(waypoints[waypoints.Count - 1], true, -angleNext * turnToBankRatio);
    }

    /// <summary>
    /// Returns the next waypoint, and through rotationAngle the yaw in degrees from the previous
    /// heading (0 when going straight). Every branch flattens the heading onto XZ, so height
    /// changes never tilt it.
    /// </summary>
    private Vector3 NextPoint(out float rotationAngle)
    {
        rotationAngle = 0;
        // The first two points are fixed: the origin, then one random interval straight along +z,
        // which also starts the straight-run count.
        if (waypoints.Count < 1)
        {
            return new Vector3(0, startingHeight, 0);
        }
        if (waypoints.Count == 1)
        {
            float startDistance = Random.Range(minWaypointInterval, maxWaypointInterval);
            currentStraightawayLength = startDistance;
            return new Vector3(0, startingHeight, startDistance);
        }

        Vector3 res = Vector3.zero;
        float distance = Random.Range(minWaypointInterval, maxWaypointInterval);

        // Avoid mode lasts while the count is above 0, and each call lowers the count by one at
        // its end.
        if (avoidWaypointsRemaining > 0)
        {
            Vector3 dir = waypoints[waypoints.Count - 1] - waypoints[waypoints.Count - 2];
            dir = new Vector3(dir.x, 0, dir.z);

            // Fixed turns happen at the first avoid step and at count 2. For example, with
            // avoidWaypoints 5 the road turns at boundary entry, turns again at 5, wanders at 4
            // and 3, turns at 2, and aims home at 1.
            if (avoidWaypointsRemaining == avoidWaypoints || avoidWaypointsRemaining == 2)
            {
                res = dir.normalized * distance;
                rotationAngle = avoidRight ? avoidTurnAngle : -avoidTurnAngle;

                res = Quaternion.Euler(0, rotationAngle, 0) * res;
                res += waypoints[waypoints.Count - 1];
                currentStraightawayLength += distance;
            }
            else if (avoidWaypointsRemaining == 1)
            {
                // Last avoid step. If the heading is more than avoidTurnAngle away from the
                // direction to the origin, the road makes another fixed turn. Otherwise it points
                // straight at the origin and resets the turn and straight-run state. For example,
                // with a 45-degree limit, 120 degrees off gives a turn, then a recheck next call.
                Vector3 toOrigin = new Vector3(-waypoints[waypoints.Count - 1].x, 0, -(waypoints[waypoints.Count - 1].z));
                rotationAngle = Vector3.Angle(dir, toOrigin);

                if (rotationAngle > avoidTurnAngle)
                {
                    res = dir.normalized * distance;
                    rotationAngle = avoidRight ? avoidTurnAngle : -avoidTurnAngle;
                    totalRotation += rotationAngle;

                    res = Quaternion.Euler(0, rotationAngle, 0) * res;
                    res += waypoints[waypoints.Count - 1];
                    // This cancels the end-of-call decrement, so the count stays at 1 until the
                    // heading comes within avoidTurnAngle.
                    avoidWaypointsRemaining += 1;
                }
                else
                {
                    dir = toOrigin;
                    currentStraightawayLength = 0;
                    totalRotation = 0;
                    res = waypoints[waypoints.Count - 1] + dir.normalized * distance;
                }
            }
            else
            {
                // Middle avoid steps wander as in normal driving, but the turn side pushes the net
                // turn toward 0..90 degrees when avoiding right, or toward -90..0 when avoiding
                // left. For example, with 36-degree turns from 0 while avoiding right: 36, then
                // 72, then a left back to 36, since 108 would pass 90.
                if (distance + currentStraightawayLength >= maxStraightawayDistance || Random.Range(0.0f, 1.0f) < chanceOfTurn)
                {
                    rotationAngle = distance / 100 * maxAnglePer100M;
                    currentStraightawayLength = 0;

                    if (avoidRight)
                    {
                        if (rotationAngle + totalRotation > 90 || (Random.Range(0, 2) > 0 && totalRotation - rotationAngle > 0))
                        {
                            rotationAngle = -rotationAngle;
                        }
                    }
                    else
                    {
                        if (rotationAngle + totalRotation > 0 || (Random.Range(0, 2) > 0 && totalRotation - rotationAngle > -90))
                        {
                            rotationAngle = -rotationAngle;
                        }
                    }

                    totalRotation += rotationAngle;
                    res = dir.normalized * distance;

                    res = Quaternion.Euler(0, rotationAngle, 0) * res;
                    res += waypoints[waypoints.Count - 1];
                }
                else
                {
                    currentStraightawayLength += distance;
                    res = waypoints[waypoints.Count - 1] + dir.normalized * distance;
                }
            }


            // A single decrement covers all the avoid branches above.
            --avoidWaypointsRemaining;
        }

        else
        {
            // Avoid mode starts only when the road is heading outward (the last point is farther
            // from the origin than the one before) and the next segment could pass the cap. For
            // example, a point at 4800 m with a 400 m interval and a 5000 cap triggers it.
            float mag = waypoints[waypoints.Count - 1].magnitude;

            //boundary avoidance
            if (mag > waypoints[waypoints.Count - 2].magnitude && mag + distance > maxDistanceFromOrigin)
            {
                // The entering segment follows the outward radial direction turned by
                // avoidTurnAngle, not the current heading.
                avoidWaypointsRemaining = avoidWaypoints;
                // The side is chosen by where earlier road lies; see CheckForRightSideAvoid.
                avoidRight = CheckForRightSideAvoid();

                Vector3 dir = new Vector3(waypoints[waypoints.Count - 1].x, 0, waypoints[waypoints.Count - 1].z);
                res = dir.normalized * distance;
                rotationAngle = avoidRight ? avoidTurnAngle : -avoidTurnAngle;

                res = Quaternion.Euler(0, rotationAngle, 0) * res;
                res += waypoints[waypoints.Count - 1];
                totalRotation = 0;
                currentStraightawayLength = 0;
            }

            //randomly turn
            else if(distance + currentStraightawayLength >= maxStraightawayDistance || Random.Range(0.0f, 1.0f) < chanceOfTurn)
            {
                // Turns happen when the straight run would reach its maximum or by chance.
                rotationAngle = distance / 100 * maxAnglePer100M;

                currentStraightawayLength = 0;

                // The turn goes left when going right would push the net turn past 90, and also on
                // a coin flip if going left keeps it above -90. For example, from -72 with
                // 36-degree turns a left to -108 is never chosen.
                if (rotationAngle + totalRotation > 90 || (Random.Range(0, 2) > 0 && totalRotation - rotationAngle > -90))
                {
                    rotationAngle = -rotationAngle;
                }

                totalRotation += rotationAngle;

                Vector3 dir = waypoints[waypoints.Count - 1] - waypoints[waypoints.Count - 2];
                dir = new Vector3(dir.x, 0, dir.z);
                res = dir.normalized * distance;

                res = Quaternion.Euler(0, rotationAngle, 0) * res;
                res += waypoints[waypoints.Count - 1];
            }

            //continue straight
            else
            {
                // Going straight keeps the last heading and extends the straight-run count.
                currentStraightawayLength += distance;

                Vector3 dir = waypoints[waypoints.Count - 1] - waypoints[waypoints.Count - 2];
                dir = new Vector3(dir.x, 0, dir.z);

                res = waypoints[waypoints.Count - 1] + dir.normalized * distance;
            }
        }

        //randomly change height
        if (Random.Range(0.0f, 1.0f) < chanceOfIncline)
        {
            // res.y still equals the previous point's height here. The height moves one step away
            // from a limit it would cross, otherwise up or down at random, and is then clamped.
            // For example, with a step of 8 from height 0 and limits of ±4, going up would cross
            // 4, so it goes down to -8 and is clamped to -4.
            float height = res.y;
            float heightChange = distance * maxInclinePer100M / 100;

            if (height + heightChange > maxHeight)
            {
                height -= heightChange;
            }
            else if (height - heightChange < minHeight)
            {
                height += heightChange;
            }
            else if (Random.Range(0, 2) > 0)
            {
                height += heightChange;
            }
            else
            {
                height -= heightChange;
            }

            if (height > maxHeight)
            {
                height = maxHeight;
            }
            else if (height < minHeight)
            {
                height = minHeight;
            }

            res = new Vector3(res.x, height, res.z);
        }

        return res;
    }

    /// <summary>
    /// Every earlier waypoint votes by which side of the outward radial line it lies on. Each vote
    /// is weighted by its squared distance from the origin relative to the last point's. Returning
    /// true, a right turn, happens when the left side outweighs the right, so the road turns toward
    /// the side with less road.
    /// </summary>
    private bool CheckForRightSideAvoid()
    {
        float rightSideWeight = 0;
        Vector3 fromOrigin = new Vector3(waypoints[waypoints.Count - 1].x, 0, waypoints[waypoints.Count - 1].z);
        float sqrMag = waypoints[waypoints.Count - 1].sqrMagnitude;
        Vector3 rightDir = Vector3.Cross(Vector3.up, fromOrigin);

        for (int i = 0; i < waypoints.Count - 1; ++i)
        {
            float weight = waypoints[i].sqrMagnitude / sqrMag;
            if (Vector3.Dot(rightDir, waypoints[i]) > 0)
            {
                rightSideWeight += weight;
            }
            else
            {
                rightSideWeight -= weight;
            }
        }

        return rightSideWeight < 0;
    }
}

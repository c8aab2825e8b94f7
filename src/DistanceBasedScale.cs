/*
 * Shrinks an object while it is far from the player's follower and enlarges it as the player
 * approaches. The scale only changes when the distance is a new closest value, so the object never
 * shrinks back until ResetScaling is called. The first captured local scale is the full size, and
 * it is multiplied uniformly by a ratio from minSize to 1.
 */
using UnityEngine;

public class DistanceBasedScale : MonoBehaviour
{
    /// <summary>
    /// MIN_SIZE_DISTANCE is the larger distance: at or beyond it the ratio is minSize, and at or
    /// below MAX_SIZE_DISTANCE the ratio is 1.
    /// </summary>
    private const float MIN_SIZE_DISTANCE = 2500.0f;
    private const float MAX_SIZE_DISTANCE = 1800.0f;

    public float minSize = 0.25f;

    private float closestDist = Mathf.Infinity;
    private Vector3 fullSizeScale = Vector3.zero;

    void Start()
    {
        DetermineScaling();
    }

    void Update()
    {
        DetermineScaling();
    }

    public void ResetScaling()
    {
        // Clearing the recorded minimum lets the next call apply the current distance even if it
        // is farther away.
        closestDist = Mathf.Infinity;
        DetermineScaling();
    }

    private void DetermineScaling()
    {
        // Vector3.zero marks the full-size scale as not yet captured.
        if (fullSizeScale == Vector3.zero)
            fullSizeScale = transform.localScale;

        float distance = (Player.Follower.transform.position - transform.position).magnitude;
        float ratio;

        if (distance < closestDist)
        {
            // Between the two distances the ratio is linear; for example, at distance 2150 with
            // minSize 0.25 it is 1 - 0.75 * 350 / 700 = 0.625.
            if (distance >= MIN_SIZE_DISTANCE)
                ratio = minSize;
            else if (distance <= MAX_SIZE_DISTANCE)
                ratio = 1.0f;
            else
                ratio = 1.0f - ((1.0f - minSize) * (distance - MAX_SIZE_DISTANCE) / (MIN_SIZE_DISTANCE - MAX_SIZE_DISTANCE));

            closestDist = distance;
            transform.localScale = new Vector3(fullSizeScale.x * ratio, fullSizeScale.y * ratio, fullSizeScale.z * ratio);
        }
    }
}

/*
 * Sizes and tilts the tram's light by how far the tram is ahead of the player on the path, and
 * shrinks it to zero while the tram is stopped.
 */
using UnityEngine;

public class TramLight : MonoBehaviour
{
    public float maxScale = 500f;
    public float minScale = 25f;
    public float maxScaleDistance = 500f;
    public float minScaleDistance = 25f;
    public float maxToMinRotation = 375f;
    public Follower tramFollower;

    private float distance;
    private float ratio;
    private float distScale;

    // Update is called once per frame
    private void Update()
    {
        if(tramFollower.speed == 0f)
        {
            transform.localScale = Vector3.zero;
            return;
        }
        distance = tramFollower.DistanceOnPath - Player.DistanceOnPath;

        if (distance >= maxScaleDistance)
        {
            // Beyond the max distance, the ratio falls from 1 back toward 0; with the defaults,
            // 750 gives 0.5 and a scale of 262.5.
            ratio = (2.0f * maxScaleDistance - distance) / maxScaleDistance;
            distScale = (maxScale - minScale) * ratio + minScale;          
        }
        else if (distance <= minScaleDistance)
        {
            // player directly above or passed
            ratio = 1.0f;
            // Ratio stays 1, so rotation is at its full amount while scale is at its minimum.
            distScale = minScale;
        }
        else
        {
            // Linear between the limits; with the defaults, a distance of 262.5 gives 0.5 and a
            // scale of 262.5.
            ratio = (distance - minScaleDistance) / (maxScaleDistance - minScaleDistance);
            distScale = (maxScale - minScale) * ratio + minScale;
        }
        
        // The z angle is maxToMinRotation times the ratio, so 0.5 gives 187.5 degrees.
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, maxToMinRotation * ratio);
        transform.localScale = new Vector3(distScale, distScale, distScale);
    }

}

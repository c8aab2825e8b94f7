/*
 * Drives a glass animator's Speed parameter from the follower's speed each frame and triggers its
 * shine on demand.
 */
using UnityEngine;

public class TrafficWindowSheen : MonoBehaviour
{
    private const float SPEED_BASE = 100.0f;

    public Animator glassAnimator;

    private Follower follower;

    void Start ()
    {
        follower = GetComponent<Follower>();
    }
	
    void Update ()
    {
        // The speed is divided by 100, so a follower speed of 25 sets Speed to 0.25.
        glassAnimator.SetFloat("Speed", follower.speed / SPEED_BASE);
	}

    public void WindshieldFlash()
    {
        glassAnimator.SetTrigger("Shine");
    }
}

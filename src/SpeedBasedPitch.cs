/*
 * Scales an AudioSource's pitch by the slow-motion pitch factor and by the follower's current
 * speed relative to its first nonzero speed. It mutes the source while time is stopped and
 * restores the previous mute state afterwards.
 */
using UnityEngine;

[RequireComponent(typeof(Follower))]
public class SpeedBasedPitch : MonoBehaviour
{
    public AudioSource source;

    private float defaultPitch = 1.0f;
    private Follower follower;
    private float baseSpeed;
    private bool wasMuted = false;
    private bool isPaused = false;

    void Start ()
    {
        follower = GetComponent<Follower>();
        defaultPitch = source.pitch;
    }
    
    void Update ()
    {
        // The base speed is captured on the first frame with a nonzero follower speed; for
        // example, with a base of 20, a speed of 30 gives 1.5 times the pitch.
        if (baseSpeed == 0.0f)
            baseSpeed = follower.speed;
        
        source.pitch = defaultPitch * Slomo.ModifiedPitch * (follower.speed / baseSpeed);

        if (Time.timeScale == 0 && !isPaused)
        {
            wasMuted = source.mute;
            source.mute = true;
            isPaused = true;
        }
        else if (Time.timeScale != 0 && isPaused)
        {
            source.mute = wasMuted;
            isPaused = false;
        }
    }
}

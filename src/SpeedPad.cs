using UnityEngine;
using UnityEngine.Events;

/*
    A stopping point in the level where the emitter animates and the player can go at heightened speed for a certain amount of time.
    Can provide some easy rush gain or points.
*/
public class SpeedPad : MonoBehaviour
{
    public bool PickedUp { get; set; }      // Ensures pick up can only occur once.
    public float heightenedBaseSpeed;       // Base speed increased upon pickup.
    public float heightenedThrottleControl; // Throttle while at heightened speed.
    public float heightenedMinSpeed;        // Minimum throttle when not controlling throttle.
    public float speedLineMultiplier;       // Speed line speed coeffeciant.
    public float speedLineSize;             // Size of speedlines.
    public float duration;                  // Time of speed pad heightened trial.
    public float rushGain;                  // If greater than zero, will grant rush for obtaining a speed pad, throttling the bonus.
    public float pointValue;                // If greater than zero, will award points for obtaining a speed pad.

    // Animations and audio.
    public UnityEvent onPickup; // Provides means of particle and light effects.

    // Assign player base values at the start of the game since they are never written to and won't 
    // change (unless runner expansion adds some more customizable bike stat).
    private static float playerBaseSpeed;
    private static float playerBaseThrottle;
    private static float playerBaseCornering;
    private static bool initialized = false;

    // Record base speed so we can restore it.
    private void Awake()
    {
        // The statics survive scene loads, so base values are read only once, by the first pad
        // that wakes.
        if (!initialized) {
            playerBaseSpeed = Player.Follower.BaseSpeed;
            playerBaseThrottle = Player.Mover.forwardMovementControl;
            playerBaseCornering = Player.Follower.corneringSlowestSpeed;
            initialized = true;
        }
    }

    // Ensure that only the player can trigger this.
    private void OnTriggerEnter(Collider other)
    {
        // Special first since it is our only "false" return.
        if (!PickedUp) {
            // Hands count directly; any other collider counts only if its rigidbody is tagged
            // Player.
            if (other.gameObject.tag == "Hand" || (other.attachedRigidbody != null && other.attachedRigidbody.tag == "Player")) {
                // Set before anything else so a second collider in the same physics step cannot
                // trigger again.
                PickedUp = true;
                StartCoroutine(SpeedBoost());

                if (rushGain > 0) {
                    Slomo.instance.ThrottledInstantRushGain(rushGain);
                }

                if (pointValue > 0) {
                    ScoreEvaluator.RushPadScore(pointValue);
                }

                // Allow callback to handle various effects.
                onPickup?.Invoke();
            }
        }
    }

    // Prevents throttle control and effects player for a length of time.
    private System.Collections.IEnumerator SpeedBoost()
    {
        // Affect player.
        Player.SetPlayerSpeedRange(heightenedBaseSpeed, heightenedThrottleControl, heightenedMinSpeed);

        // Ramp up anims.
        Player.BikeAnimController.RampUp(speedLineMultiplier, speedLineSize, duration);

        // Wait until time is up.
        yield return new WaitForSeconds(duration);

        // Revert player to base.
        Player.SetPlayerSpeedRange(playerBaseSpeed, playerBaseThrottle, playerBaseCornering);
    }
}

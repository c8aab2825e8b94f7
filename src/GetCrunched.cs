using UnityEngine;

/*
 * A class for an obstacle to play a special effect when the player hits it.
 * Used for the police car siren effect.
 */
public class GetCrunched : MonoBehaviour
{
    public Transform crunchEffect;
    public float minimumCrunchInterval;     // the minimum amount of time between each crunch response to collisions
    public float minimumCrunchMass;         // the minimum mass for a colliding object to play the crunch effect
    private float nextCrunch;               // the next time this object will allow a crunch effect to play


    private void OnCollisionEnter(Collision collision)
    {
        // Needs a Rigidbody of at least minimumCrunchMass and the cooldown to have passed, so
        // repeated contacts spawn one effect per interval.
        if (Time.time >= nextCrunch && collision.rigidbody != null && collision.rigidbody.mass >= minimumCrunchMass)
        {
            // The effect is parented to this object so it moves with it.
            Instantiate(crunchEffect, transform);
            nextCrunch = Time.time + minimumCrunchInterval;
        }
    }
}

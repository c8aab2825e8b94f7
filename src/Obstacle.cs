using UnityEngine;

[RequireComponent(typeof(Rigidbody), typeof(AudioSource))]
public class Obstacle : MonoBehaviour
{
    private Rigidbody rb;
    private AudioSource source;
    private Breakable breakable;        // this object's breakable behaviour

    public float hitDamage;             // the amount of damage the player takes for hitting this obstacle directly
    public AudioClip[] hitSounds;       // the sound effects the sound can randomly play when hit
    public Vector2 hitPitchVariance = new Vector2(1.0f, 1.0f);      //  the range of sound pitch variance for hit sounds played
    public int swervePriority = 1;      // as the priority increases the player's swerve AI sensitivity is less
    public bool causesSwerving;         // whether this obstacle is visible and really counts as an obstacle for swerving purposes
    [Tooltip("If false the player will not apply a force to the obstacle when it is struck.")]
    public bool receivesPlayerImpactForce = true;       // whether the player can apply a forward impact force to this object
    [Tooltip("True if a road impact can destroy this obstacle.")]
    public bool hitsRoad;               //whether hitting the road can cause this obstacle to break
    public float roadHitDestructionForceThreshold;
    [Range(0.0f, 1.0f)]
    [Tooltip("Chance the obstacle bounces back from its normal road hit trajectory.")]
    public float roadBounceBackChance;

    void Start()
    {
        source = GetComponent<AudioSource>();
        rb = GetComponent<Rigidbody>();
        breakable = GetComponent<Breakable>();
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Layer 13 is handled as the road here.
        if (collision.gameObject.layer == 13)
        {
            if (hitsRoad)
            {
                // The threshold is compared with the squared speed, so a threshold of 100 means a
                // relative speed of 10.
                if (collision.relativeVelocity.sqrMagnitude > roadHitDestructionForceThreshold)
                {
                    GotHit(Vector3.zero);
                }
            }
            if (Random.Range(0.0f, 1.0f) < roadBounceBackChance)
            {
                // Pushes away from the contact point and against the collision impulse, sending
                // the obstacle back the way it came.
                rb.AddForce((transform.position - collision.GetContact(0).point) 
                    - collision.impulse, ForceMode.Impulse);
            }
        }
    }

    public void GotHit(Vector3 impactForce)
    {
        if (receivesPlayerImpactForce)
        {
            rb.AddForce(impactForce, ForceMode.Impulse);
        }
        // Needs at least one hit sound; an empty array makes the indexing throw.
        source.clip = hitSounds[Random.Range(0, hitSounds.Length)];
        source.pitch = Random.Range(hitPitchVariance.x, hitPitchVariance.y);
        source.Play();
        // Obstacles without a Breakable only get pushed and play a sound.
        if (breakable != null)
        {
            breakable.GotDestroyed();
        }
    }

    public void DestroyObstacle()
    {
        Destroy(gameObject);
    }
}

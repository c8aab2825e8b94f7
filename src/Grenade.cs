/*
 * Handles a grenade pickup whose fuse counts down whenever no hand holds it. While it is held,
 * pressing the thumb "cooks" the fuse down, but never below minCookFuse. When it is loose,
 * FixedUpdate finds the nearest collider on magnetLayers and, after magnetActivationTime, pulls
 * the rigidbody toward it. A later collision with such a layer sticks the grenade to that surface
 * and removes its rigidbody. The Fuse property drives the countdown UI and the tick audio. When
 * the fuse passes below zero it calls Detonate, which spawns the explosion carrying the grenade's
 * velocity and then destroys the grenade.
 */
using UnityEngine;
using UnityEngine.UI;

public class Grenade : Pickupable
{
    /// <summary>
    /// Distance along the contact normal by which a stuck grenade is lifted off the hit point.
    /// </summary>
    const float STICK_OFFSET = 0.0875f;

    [Header("Arming Variables")]
    public Transform explosionPrefab;
    public float explosionDamage = 50f;

    public Image timerRadial;
    public Text fuseTimeText;
    public Gradient fuseRadialGradient;
    public float maxFuse = 3f;
    [Tooltip("The lowest the fuse will go from 'cooking' the grenade with the thumb button.")]
    public float minCookFuse = 1f;

    public AudioClip fuseSecondTick;
    public float pitchUpPerTick = 0.25f;

    private Animator grenadeAnim;
    private AudioSource grenadeAudio;

    public GameObject trail;

    [Tooltip("Amount of time after target detection that the magnet effect kicks in.")]
    [Header("Magnet Pull Variables")]
    public float magnetActivationTime = 0.35f;
    public float magnetForce = 0.05f;
    public float magnetRange = 5f;
    public LayerMask magnetLayers;

    private bool attached = false;
    private bool detonated = false;
    private float targetingDuration = 0f;
    /// <summary>
    /// Computed once in Start from magnetForce and the fixed timestep.
    /// </summary>
    private float magnetForceNormalized;
    /// <summary>
    /// OverlapSphereNonAlloc fills this buffer, so at most 10 colliders are considered per search.
    /// </summary>
    private Collider[] possibleHits = new Collider[10];
    private Collider magnetTarget;
    public AudioClip attachSound;


    private float fuseRemaining;
    private Vector3 lastPos = Vector3.zero;
    private Vector3 posChange = Vector3.zero;

    /// <summary>
    /// The setter plays a tick and raises the pitch whenever the whole-second floor changes, e.g.
    /// 2.01 to 1.99 goes from 2 to 1. It clamps to [0, maxFuse] and detonates once when the value
    /// drops below zero.
    /// </summary>
    private float Fuse
    {
        get => fuseRemaining;
        set
        {
            if (Mathf.FloorToInt(fuseRemaining) != Mathf.FloorToInt(value))
            {
                grenadeAudio.PlayOneShot(fuseSecondTick);
                grenadeAudio.pitch += pitchUpPerTick;
            }

            fuseRemaining = value;
            if (fuseRemaining > maxFuse) { fuseRemaining = maxFuse; }
            if (fuseRemaining < 0f) 
            {
                fuseRemaining = 0f;
                if (!detonated) { Detonate(); }
            }
            // The text shows the ceiling, so 2.3 reads "3". The fill and the gradient use the
            // fraction of maxFuse, e.g. 1.5 / 3 = 0.5.
            fuseTimeText.text = Mathf.CeilToInt(fuseRemaining).ToString();
            timerRadial.fillAmount = fuseRemaining / maxFuse;
            timerRadial.color = fuseRadialGradient.Evaluate(fuseRemaining / maxFuse);
        }
    }

    protected override void Start()
    {
        base.Start();
        grenadeAnim = GetComponent<Animator>();
        grenadeAudio = GetComponent<AudioSource>();
        Fuse = maxFuse;
        // Divides by the squared fixed step, e.g. a 0.02 s step gives 0.05 / 0.0004 = 125.
        magnetForceNormalized = magnetForce / (Time.fixedUnscaledDeltaTime * Time.fixedUnscaledDeltaTime);
        trail.SetActive(false);
    }

    protected void Update()
    {
        if (!Actor)
        {
            Fuse -= Time.deltaTime;
            if (attached) 
            {
                // Per-frame displacement while parented to a stuck surface, which Detonate turns
                // into a velocity.
                posChange = transform.position - lastPos;
                lastPos = transform.position;
            }
        }
        else
        {
            // Mirrors the hand's ThumbDown onto the grenade animator, and that animator bool then
            // gates cooking.
            grenadeAnim.SetBool("ButtonPressed", Actor.handAnimator.GetBool("ThumbDown"));
            if (grenadeAnim.GetBool("ButtonPressed") && Fuse > minCookFuse)
            {
                // Clamps rather than overshoots, e.g. a fuse of 1.01 with a 0.02 s frame is set to
                // exactly 1.0.
                if ((Fuse - Time.deltaTime) < minCookFuse) { Fuse = minCookFuse; }
                else { Fuse -= Time.deltaTime; }
            }
        }
    }

    protected override void FixedUpdate()
    {
        if (!Actor)
        {
            // dropped is set by OnDeactivate and consumed here once: unparent, show the trail,
            // then Release.
            if (dropped)
            {
                dropped = false;
                transform.parent = null;
                trail.SetActive(true);
                Release();
            }

            if (!attached)
            {
                // Find the nearest object with desired layer
                if (magnetTarget == null)
                {
                    int numHits = Physics.OverlapSphereNonAlloc(transform.position, magnetRange, possibleHits, magnetLayers, QueryTriggerInteraction.Ignore);
                    // Distances are squared and measured to transform positions. Starting at twice
                    // the squared range accepts a hit whose transform is up to about 1.41 times
                    // magnetRange away.
                    float closestDist = magnetRange * magnetRange * 2; // times two because we don't square the root for efficiency later
                    for (int i = 0; i < numHits; i++)
                    {
                        float newDist = (possibleHits[i].transform.position - transform.position).sqrMagnitude; // Save cycles by not taking square root
                        if (newDist < closestDist)
                        {
                            // The search only runs while magnetTarget is null, so the first target
                            // found is kept until it is destroyed.
                            magnetTarget = possibleHits[i];
                            closestDist = newDist;
                        }
                    }
                }
                else
                {
                    // Counts only fixed steps after a target exists and is never reset, so the
                    // pull begins magnetActivationTime after detection.
                    targetingDuration += Time.fixedDeltaTime;
                }
                

                // Apply a pull force
                if (targetingDuration >= magnetActivationTime)
                {
                    if (magnetTarget != null && rb != null)
                    {
                        // The force has a constant magnitude toward the target, whatever the
                        // distance.
                        rb.AddForce((magnetTarget.transform.position - transform.position).normalized * magnetForceNormalized);
                    }
                }
            }
        }

        base.FixedUpdate();
    }

    private void Detonate()
    {
        detonated = true;
        Vector3 vel = Vector3.zero;
        // A stuck grenade has no rigidbody, so its velocity comes from the last frame's movement,
        // e.g. 0.1 units in 0.02 s gives 5 units/s.
        if (attached) { vel = posChange / Time.deltaTime; } 
        else if (rb != null) { vel = rb.velocity; }

        // explosionPrefab must carry both a Rigidbody and a BursterExplosion.
        GameObject explosion = Instantiate(explosionPrefab, transform.position, transform.rotation).gameObject;
        explosion.GetComponent<Rigidbody>().velocity = vel;
        explosion.GetComponent<BursterExplosion>().Explode(explosionDamage);
        Destroy(gameObject);
    }

    protected override void OnActivate()
    {
        base.OnActivate();
        Actor.handAnimator.SetBool("Grenade", true);
    }

    /// <summary>
    /// Only flags the drop here; FixedUpdate performs the actual release.
    /// </summary>
    protected override void OnDeactivate()
    {
        if (Actor != null)
        {
            dropped = true;
            AddTrackInfo(Actor.IsTracking());
            Actor.handAnimator.SetBool("Grenade", false);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Sticking needs the magnet to be active and the hit layer to be in the mask, e.g. layer 8
        // tests bit 1 << 8.
        if (!attached && targetingDuration >= magnetActivationTime)
        {
            if ((magnetLayers.value & (1 << collision.gameObject.layer)) != 0)
            {
                attached = true;
                if (rb != null)
                {
                    // Once the rigidbody is gone, FixedUpdate's pull and Detonate's velocity path
                    // skip it through their rb null checks.
                    Destroy(rb);
                }
                grenadeAudio.PlayOneShot(attachSound);
                // Parenting makes the grenade follow the surface, which Update's posChange then
                // tracks.
                transform.SetParent(collision.collider.transform);
                transform.position = collision.GetContact(0).point + collision.GetContact(0).normal * STICK_OFFSET;

                // Points the grenade's up along the surface normal, with forward lying in the
                // surface plane.
                transform.rotation = Quaternion.LookRotation(Vector3.Cross(collision.GetContact(0).normal, transform.forward), collision.GetContact(0).normal);

                // Resets the reference so the first posChange does not include the snap to the
                // contact point.
                lastPos = transform.position;
            }
        }
    }

    /// <summary>
    /// Trigger and hand-proximity events are deliberately no-ops for a grenade.
    /// </summary>
    public override void TriggerDown(float triggerWeight) { }

    public override void TriggerUp() 
    {
    } 


    protected override void OnTouched(Hand actor) { }
    protected override void OnApproachedBy(Hand actor) { }
    protected override void OnRetreatFrom(Hand actor) { }
}

/*
 * Times a flyer's weapon firing and spawns its basic projectile. Init links the movement and
 * staggers the first shots by half a second per chain index, and it must run before Update. While
 * the drone trails more than three units behind the player, fireable timers are pushed back every
 * frame. Once the drone gets ahead, Update sets animator triggers for each ready fireable and for
 * basic fire when it is due. BasicFire and FireFireable carry out the actual shots.
 */
using UnityEngine;

public class FlyerFireControl : MonoBehaviour
{
	private const string BASIC_FIRE_TRIGGER = "BasicFire";
	private const float FORWARD_FIRE_OFFSET = -3f; // allows units to get a little behind
	public float fireRate = 3f;
	public float basicProjectileForce = 5f;
	public bool UsesBasic { get; set; } = true;
	public Fireable[] controlledFireables = new Fireable[0];

	public Rigidbody flyerRb;
	public Transform basicFirePoint;
	public Transform basicProjectile;
	public AudioClip fireClip;

	[HideInInspector] public EnemyMovement droneMovement;
	private Animator fireAnim;
	private AudioSource source;
	private float nextFire;
	private bool initialized;
	private int firingOffset;
	private bool gotAhead;

	public void Init(EnemyMovement mover, int fireOffset)
    {
		this.droneMovement = mover;
        firingOffset = fireOffset;
        // With chain index 2 and fireRate 3, the first basic shot comes no sooner than 4 seconds
        // after Init.
        nextFire = Time.time + fireRate + (fireOffset * 0.5f);
        foreach (var f in controlledFireables)
        {
            f.Init(fireOffset);
        }
        initialized = true;
	}

	void Start()
	{
		source = GetComponent<AudioSource>();
		fireAnim = GetComponent<Animator>();
	}

	void Update()
	{
        if (!gotAhead)
        {
            // The -3 threshold lets units fire slightly behind the player; the frame they first
            // pass it only sets the flag.
            if (droneMovement.forwardDistance > FORWARD_FIRE_OFFSET)
            {
                gotAhead = true;
                return;
            }
            else
            {
                foreach (var f in controlledFireables)
                {
                    // Every fireable's timer gets the same staggered delay on each frame that the
                    // drone trails.
                    f.ResetNextFire(fireRate + (firingOffset * 0.5f));
                }
                return;
            }
        }

		// Any active fireable with overridesBasic blocks basic fire for this frame.
		bool canBasicFire = UsesBasic;
		foreach (var fireable in controlledFireables)
        {
            if (fireable.gameObject.activeInHierarchy)
            {
                if (fireable.overridesBasic)
                {
                    canBasicFire = false;
                }

                if (fireable.ReadyToFire())
                {
                    fireAnim.SetTrigger(fireable.animationTrigger);
                }
            }
        }

        if (Time.time >= nextFire & canBasicFire)
        {
            fireAnim.SetTrigger(BASIC_FIRE_TRIGGER);
            // The next shot is scheduled fireRate after this frame, not after the previous
            // scheduled time.
            nextFire = Time.time + fireRate;
        }
    }

    private void OnDisable()
    {
        // Disabling clears initialized, so BasicFire does nothing until Init runs again.
        initialized = false;
    }

    public void BasicFire()
    {
        if (!initialized) return;
        source.PlayOneShot(fireClip);
		var proj = Instantiate(basicProjectile, basicFirePoint.position, basicFirePoint.rotation).GetComponent<Rigidbody>();
		// The impulse adds the drone's MovementForce, scaled by the projectile's mass, to the push
		// along the fire point's forward axis.
		var impulse = (basicFirePoint.forward * basicProjectileForce) + droneMovement.MovementForce * proj.mass;
		proj.AddForce(impulse, ForceMode.Impulse);
	}

    public void FireFireable(string fireableName)
    {
		var movementForce = droneMovement.MovementForce;
		foreach (var fireable in controlledFireables)
        {
            // Inactive fireables are skipped, and every active one with that name fires.
            if (fireable.fireableName == fireableName && fireable.gameObject.activeInHierarchy)
            {
                fireable.Fire(source, movementForce);
            }
        }
    }

    public void MovePatternChanged(MovePattern newPattern)
    {
        if (newPattern == MovePattern.Secondary)
        {
            // Entering Secondary schedules basic fire after only the chain stagger; index 2 fires
            // 1 second later.
            nextFire = Time.time + (firingOffset * 0.5f);
        }
        foreach (var fireable in controlledFireables)
        {
            fireable.MovePatternChanged(newPattern);
        }
    }
}

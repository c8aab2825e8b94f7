/*
 * Drives the hover bike's Animator parameters and the rider's look direction, and runs the
 * explosion sequence. The bike Animator is fetched in Awake; Grounded reads its InAir flag.
 * Explode spawns the effect at the parent's pose, swaps the seated rider for the ragdoll, then
 * raises onExplode.
 */
using UnityEngine;
using UnityEngine.Events;

public class HoverBikeAnimationController : MonoBehaviour
{
    public bool IsStrafing { get; private set; }
    public bool Grounded => !anim.GetBool("InAir");

    public Animator riderAnim;
    public HoverBikeFireControl fireControl;
    public GameObject riderSeated;
    public GameObject riderRagdoll;
    public Transform explodePrefab;

    public UnityEvent onExplode;

    private Animator anim;

	private void Awake()
	{
		anim = GetComponent<Animator>();
	}

	public void Turning(float turnDir)
	{
		// Skips the update while the rider animator's object is inactive in the hierarchy.
		if (riderAnim.gameObject.activeInHierarchy)
			riderAnim.SetFloat("LookDirection", turnDir);
	}

	public void FireFireable(string fireableName)
	{
		fireControl.FireFireable(fireableName);
	}

	public void StartStrafe()
	{
		anim.SetTrigger("Strafe");
		IsStrafing = true;
	}

	public void EndStrafe()
	{
		IsStrafing = false;
		// Flips TurnsRight on each strafe end, so successive strafes alternate direction.
		anim.SetBool("TurnsRight", !anim.GetBool("TurnsRight"));
	}

	public void Ground()
	{
		anim.SetBool("InAir", false);
	}

	public void BeginDeath()
	{
		anim.SetTrigger("Dying");
	}

	public void Explode()
	{
		Instantiate(explodePrefab, transform.parent.position, transform.parent.rotation);
		riderSeated.SetActive(false);
		riderRagdoll.SetActive(true);
		// Unparenting with world position kept leaves the ragdoll in place, so it stops following
		// the bike.
		riderRagdoll.transform.SetParent(null, true);
		onExplode?.Invoke();
	}
}

using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Drives the assassin bike's lean, weapon deployment and loss of control through Animator
/// parameters, and spawns its wreck on explosion.
/// </summary>
public class AssassinAnimationController : MonoBehaviour
{
	public Animator bikeAnimator;
	[Tooltip("Animator of the weapon container; the part manager sets which weapons are active on it.")]
	public Animator weaponAnimator;
	public Transform destroyedObject;
	public UnityEvent onExplode;

	[Tooltip("Sideways speed that gives a full lean.")]
	public float fullLeanSpeed = 10f;
	[Tooltip("How quickly the actual lean approaches target lean.")]
	public float leanSpeed = 3f;

	private bool exploding;

	public bool InControl
	{
		get { return bikeAnimator.GetBool("InControl"); }
		set { bikeAnimator.SetBool("InControl", value); }
	}

	public void AssignLateralMovement(Vector3 localVelocity)
	{
		float targetLean = Mathf.Clamp(localVelocity.x / fullLeanSpeed, -1f, 1f);
		bikeAnimator.SetFloat("Lean", Mathf.Lerp(bikeAnimator.GetFloat("Lean"), targetLean, Time.deltaTime * leanSpeed));
	}

	public void DeployWeapons()
	{
		weaponAnimator.SetBool("Deployed", true);
	}

	public void Explode()
	{
		// Movement calls this every physics step once the wreck is off the road, so only the first
		// call counts.
		if (!exploding)
		{
			exploding = true;
			Instantiate(destroyedObject, transform.position, transform.rotation);
			onExplode?.Invoke();
		}
	}
}

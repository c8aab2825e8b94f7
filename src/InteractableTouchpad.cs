/*
 * Turns pointer contacts on a box collider into a press position normalised over the box's X and Z
 * extent and reports it through onPadPressed. A marker shows at the contact point and hides about
 * 0.1 s after the last contact.
 */
using UnityEngine;

public class InteractableTouchpad : MonoBehaviour
{
	public LayerMask pressingLayers;

	public GameObject pressMarker;

	public SliderResult onPadPressed;

	public AudioSource source;

	public AudioClip pressClip;

	private Vector3 halfs;

	private Hand pressingHand;

	private float highlightEnds;

	private void Awake()
	{
		BoxCollider boxCollider = GetComponent<BoxCollider>();
		// Half of the collider's size on each axis, added to and subtracted from the transform
		// position to get the pad's edges.
		halfs = new Vector3(boxCollider.size.x / 2f, boxCollider.size.y / 2f, boxCollider.size.z / 2f);
	}

	private void Update()
	{
		if (Time.realtimeSinceStartup > highlightEnds && pressMarker.activeSelf)
		{
			Unpress();
		}
	}

	private void OnCollisionEnter(Collision other)
	{
		if (other.collider.gameObject.tag == "Pointer")
		{
			TouchpadPressed(other.GetContact(0).point);
		}
	}

	private void OnCollisionStay(Collision other)
	{
		if (other.collider.gameObject.tag == "Pointer")
		{
			TouchpadPressed(other.GetContact(0).point);
		}
	}

	public void TouchpadPressed(Vector3 atPos)
	{
		pressMarker.transform.position = atPos;
		pressMarker.SetActive(value: true);
		onPadPressed?.Invoke(NormalizedPressPoint(atPos));
		// Every contact, including each OnCollisionStay, pushes the hide time 0.1 s further ahead,
		// so the marker stays up while contact lasts.
		highlightEnds = Time.realtimeSinceStartup + 0.1f;
	}

	public void Unpress()
	{
		pressMarker.SetActive(value: false);
	}

	private Vector2 NormalizedPressPoint(Vector3 contactPoint)
	{
		float minX = base.transform.position.x - halfs.x;
		float maxX = base.transform.position.x + halfs.x;
		float minZ = base.transform.position.z - halfs.z;
		float maxZ = base.transform.position.z + halfs.z;
		// Gives 0 at the minimum edge and 1 at the maximum. For example, a pad 2 wide centred at
		// x=5 maps a contact at x=5.5 to (5.5-4)/2 = 0.75. Contacts beyond the edges give values
		// outside 0 to 1.
		float x = (contactPoint.x - minX) / (maxX - minX);
		float y = (contactPoint.z - minZ) / (maxZ - minZ);
		return new Vector2(x, y);
	}
}

using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class DistanceUnderneathChange : UnityEvent<float>
{

}

public class FollowUnderneath : MonoBehaviour
{
	public Transform followedObject;
	public LayerMask hitableLayers;
	public bool startsHidden;
	[Tooltip("If true, the raycast will point to local down direction rather than world down.")]
	public bool useLocalDown;
	[Tooltip("If nothing is hit within this distance the following objects will be hidden.")]
	public float maxDistance;

	[Header("Distance Change Variables")]
	[Tooltip("How much the distance must change to register a change call.")]
	public float minDistanceForChange;
	[Tooltip("Shortest time between underneath change calls.")]
	public float minChangeEventInterval;
	public DistanceUnderneathChange onUnderneathChange;

	private Vector3 positionOffset;
	private Vector3 rotationOffset;
	private Vector3 relativeOffset;
	private RaycastHit[] hits = new RaycastHit[1];
	private bool objectsVisible = true;
	private float nextUnderneathChange;
	private float prevUnderneathCallDistance;
	public bool Hidden { get; set; }

	// Caches the offset and starts hidden if appropriate.
	private void Awake()
	{
		// Offsets are taken once, from the placement in the scene; moving either object afterwards
		// changes how it follows.
		positionOffset = transform.position - followedObject.position;
		rotationOffset = transform.eulerAngles - followedObject.eulerAngles;
		Hidden = startsHidden;
		if (Hidden)
		{
			// The setter acts only on a change, and objectsVisible starts true, so this is the
			// only thing that actually hides the children.
			ObjectsVisible = false;
		}
	}

	// Casts ray and if it hits will set the object's position with offset relative to followed object.
	void Update()
	{
		if (!Hidden)
		{
			// When useLocalDown is set, the ray uses this object's own tilted up, which comes from
			// the previous frame's surface alignment.
			Vector3 direction = useLocalDown ? -transform.up : -Vector3.up;
			int count = Physics.RaycastNonAlloc(followedObject.position, direction, hits, maxDistance, hitableLayers, QueryTriggerInteraction.Ignore);
			if (count > 0)
			{
				ObjectsVisible = true;
				// The offset is rotated into the followed object's frame so that it turns along
				// with it.
				relativeOffset = followedObject.right * positionOffset.x + followedObject.up * positionOffset.y + followedObject.forward * positionOffset.z;
				transform.position = hits[0].point + relativeOffset;
				// The object takes the followed object's rotation plus the euler offset that was
				// captured, then is tilted to match the surface normal.
				transform.eulerAngles = followedObject.eulerAngles + rotationOffset;
				transform.rotation = Quaternion.FromToRotation(transform.up, hits[0].normal) * transform.rotation;

				// Check for call of change event.
				if (onUnderneathChange != null && Time.time >= nextUnderneathChange && Mathf.Abs(hits[0].distance - prevUnderneathCallDistance) >= minDistanceForChange)
				{
					onUnderneathChange.Invoke(hits[0].distance);
					nextUnderneathChange = Time.time + minChangeEventInterval;
					prevUnderneathCallDistance = hits[0].distance;
				}
			}
			else
			{
				ObjectsVisible = false;
			}
		}
	}

	// Controls the visibility of the child objects.
	private bool ObjectsVisible
    {
		get
        {
			return objectsVisible;
        }
        set
        {
			// Children are toggled only on a change, so SetActive is not called every frame.
			if (value != objectsVisible)
            {
				objectsVisible = value;
				foreach (Transform child in transform)
				{
					child.gameObject.SetActive(objectsVisible);
				}
			}
            
        }
    }
}

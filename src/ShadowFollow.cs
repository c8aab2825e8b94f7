/*
 * Keeps this object at the position and euler offset it had from followedObject at Awake, in world
 * axes, so the offset does not rotate with it.
 */
using UnityEngine;

public class ShadowFollow : MonoBehaviour
{
	public Transform followedObject;
	private Vector3 positionOffset;
	private Vector3 rotationOffset;

    private void Awake()
    {
		positionOffset = transform.position - followedObject.position;
		rotationOffset = transform.eulerAngles - followedObject.eulerAngles;
    }

    // Update is called once per frame
    void Update()
	{
		transform.position = followedObject.position + positionOffset;
		transform.eulerAngles = followedObject.eulerAngles + rotationOffset;
	}
}

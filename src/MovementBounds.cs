/*
 * Mirrors the right and left bound objects once at start to ±(roadWidth plus half the left bound's
 * box collider width) along local x.
 */
using UnityEngine;

public class MovementBounds : MonoBehaviour
{
    public Transform rightBound;

    public Transform leftBound;

    public float roadWidth = 15f;

    private void Start()
    {
        float pos = roadWidth + leftBound.GetComponent<BoxCollider>().size.x / 2f;
        rightBound.localPosition = new Vector3(pos, rightBound.localPosition.y, rightBound.localPosition.z);
        leftBound.localPosition = new Vector3(-pos, leftBound.localPosition.y, leftBound.localPosition.z);
    }
}

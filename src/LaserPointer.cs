/*
 * Each frame after movement, draws a LineRenderer from this object along its forward axis, ending
 * at the first raycast hit or 5000 units out otherwise.
 */
using UnityEngine;

public class LaserPointer : MonoBehaviour
{
    LineRenderer lr;
    void Start()
    {
        lr = GetComponent<LineRenderer>();
    }

    void LateUpdate()
    {
        lr.SetPosition(0, transform.position);
        RaycastHit hit;
        if (Physics.Raycast(transform.position, transform.forward, out hit))
        {
            if (hit.collider)
                lr.SetPosition(1, hit.point);
        }
        else
        {
            lr.SetPosition(1, transform.position + transform.forward * 5000);
        }

    }
}

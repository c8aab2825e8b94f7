/*
 * Eases this object toward followedObject's position each frame and, depending on rotateMode, also
 * turns it toward the target's full rotation or its yaw alone.
 */
using UnityEngine;

public class FollowATransform : MonoBehaviour
{
    public Transform followedObject;
    public float timeToTarget = 0.1f;
    private Vector3 moveVelocity = Vector3.zero;
    public enum RotateMode { None, Full, HorizonOnly }
    public RotateMode rotateMode;

    private void Update()
    {
        transform.position = Vector3.SmoothDamp(transform.position, followedObject.position, ref moveVelocity, timeToTarget);

        if (rotateMode != RotateMode.None)
        {
            Quaternion rotateTo = followedObject.rotation;
            if (rotateMode == RotateMode.HorizonOnly)
            {
                // HorizonOnly keeps just the yaw, so pitch and roll are driven to zero.
                rotateTo = Quaternion.Euler(0, rotateTo.eulerAngles.y, 0);
            }
            // The factor is deltaTime / timeToTarget: at 60 fps and 0.1 s it is about 0.17 per
            // frame, and Slerp clamps it, so a frame longer than timeToTarget snaps straight to
            // the target rotation.
            transform.rotation = Quaternion.Slerp(transform.rotation, rotateTo, Time.deltaTime / timeToTarget);
        }
    }
}

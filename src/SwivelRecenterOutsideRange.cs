/*
 * Each frame, tells the TurretSwivel to recenter whenever the player's look target lies more than
 * recenterAngle away from the mount's forward axis, or its up axis when yForward is set.
 */
using UnityEngine;

public class SwivelRecenterOutsideRange : MonoBehaviour
{
    [Tooltip("If player is further from mount point forward than this angle then turret returns to center look.")]
    public float recenterAngle;

    public Transform mountPoint;

    public bool yForward;

    TurretSwivel swivel;

    private void Awake()
    {
        swivel = GetComponent<TurretSwivel>();
    }

    Vector3 speedDiffOffset;
    Vector3 lookTarget;
    private void Update()
    {
        // The forward offset is the speed gap times the frame time. For example, player speed 30,
        // swivel speed 25 and a deltaTime of 0.02 give 0.1 units along the camera rig's local z.
        speedDiffOffset = new Vector3(0f, 0f, (Player.Follower.speed - swivel.Speed) * Time.deltaTime);
        lookTarget = Player.CameraRig.transform.TransformPoint(swivel.lookOffset + speedDiffOffset);

        float angle = Vector3.Angle(lookTarget - mountPoint.position, yForward ? mountPoint.up : mountPoint.forward);

        // Vector3.Angle only returns 0 to 180, so a recenterAngle outside (0, 180) turns
        // recentering off.
        if (recenterAngle > 0f && recenterAngle < 180f && angle > recenterAngle)
        {
            swivel.Recenter = true;
        }
        else
        {
            swivel.Recenter = false;
        }
    }
}

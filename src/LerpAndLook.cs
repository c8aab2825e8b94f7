using UnityEngine;

/// <summary>
/// Moves this object toward trackedObject while it keeps facing away from lookObject, as a prompt canvas faces
/// its viewer. It runs on unscaled time, so it also moves while the game is paused.
/// </summary>
public class LerpAndLook : MonoBehaviour
{
    [Tooltip("The object this one moves toward.")]
    public Transform trackedObject;

    [Tooltip("About how many seconds it takes to close the distance: smaller follows faster.")]
    public float interval = 1f;

    [Tooltip("The object this one faces, usually the player's head.")]
    public Transform lookObject;

    private void LateUpdate()
    {
        if (trackedObject != null)
        {
            transform.position = Vector3.Lerp(transform.position, trackedObject.position, Time.unscaledDeltaTime / interval);
        }
        if (lookObject != null && transform.position != lookObject.position)
        {
            transform.rotation = Quaternion.LookRotation(transform.position - lookObject.position);
        }
    }
}

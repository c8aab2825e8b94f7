/*
 * Lets a restart request, stored in a static flag that all instances share, make instances that
 * start afterwards place their RoadsideSinglePlacement objects once.
 */
using UnityEngine;

[RequireComponent(typeof(RoadsideSinglePlacement))]
public class PlaceOnCheckpointRestart : MonoBehaviour
{
    private static bool checkpointRestart = false;
    private bool clearCheckpointRestart = false;

    public void CheckpointRestart()
    {
        checkpointRestart = true;
    }

    private void Start()
    {
        if (checkpointRestart)
        {
            GetComponent<RoadsideSinglePlacement>().PlaceBlind();
            // The flag is cleared in Update rather than here, so every instance whose Start runs
            // in the same frame still sees it.
            clearCheckpointRestart = true;
        }
    }

    private void Update()
    {
        if (clearCheckpointRestart)
        {
            checkpointRestart = false;
            clearCheckpointRestart = false;
        }
    }
}

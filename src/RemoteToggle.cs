/*
 * Broadcasts its toggleId through a static delegate that each enabled RemoteTogglable subscribes
 * to.
 */
using UnityEngine;

public class RemoteToggle : MonoBehaviour
{
    public delegate void OnToggleTriggered(int toggleId);
    public static OnToggleTriggered toggleTriggered;

    public int toggleId;

    public void TriggerToggle()
    {
        toggleTriggered?.Invoke(toggleId);
    }
}

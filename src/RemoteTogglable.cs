/*
 * Listens on RemoteToggle's static delegate while enabled, and fires its events whenever a
 * RemoteToggle with the same ID triggers.
 */
using UnityEngine;
using UnityEngine.Events;

public class RemoteTogglable : MonoBehaviour
{
    [Tooltip("The toggle ID that must trigger for the events below to fire.")]
    public int toggleId;
    public UnityEvent toggledEvents;

    private void OnEnable()
    {
        RemoteToggle.toggleTriggered += ToggleTriggered;
    }

    private void OnDisable()
    {
        // Unsubscribing on disable stops the static delegate from calling into disabled or
        // destroyed instances.
        RemoteToggle.toggleTriggered -= ToggleTriggered;
    }

    private void ToggleTriggered(int triggeredId)
    {
        if (toggleId == triggeredId)
        {
            toggledEvents?.Invoke();
        }
    }
}

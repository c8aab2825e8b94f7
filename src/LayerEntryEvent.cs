/*
 * Invokes the events when a collider on one of the masked layers enters the trigger.
 */
using UnityEngine;
using UnityEngine.Events;

public class LayerEntryEvent : MonoBehaviour
{
    public LayerMask triggeringLayers;
    public UnityEvent triggeringEvents;

    private void OnTriggerEnter(Collider other)
    {
        // The masked bit equals the layer's bit only when the mask includes that layer.
        if (1 << other.gameObject.layer == (triggeringLayers & 1 << other.gameObject.layer))
        {
            triggeringEvents?.Invoke();
        }
    }
}

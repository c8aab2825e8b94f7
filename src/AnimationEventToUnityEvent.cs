/*
 * Exposes a parameterless method that fires an inspector-configured UnityEvent, skipping null.
 */
using UnityEngine;
using UnityEngine.Events;

public class AnimationEventToUnityEvent : MonoBehaviour
{
    public UnityEvent events;

    public void InvokeEvents()
    {
        events?.Invoke();
    }
}

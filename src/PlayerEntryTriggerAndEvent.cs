/*
 * Fires its own event when an object tagged Player or Hand enters the trigger, at most once per
 * minInterval seconds of game time.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerEntryTriggerAndEvent : MonoBehaviour
{
    [Tooltip("How frequently this can trigger events.")]
    public float minInterval;
    public UnityEvent onPlayerEnter;

    private float nextTriggerable;

    private void OnTriggerEnter(Collider other)
    {
        if (Time.time >= nextTriggerable)
        {
            if (other.gameObject.tag == "Player" || other.gameObject.tag == "Hand")
            {
                // Only accepted entries move the cooldown forward. For example, with minInterval
                // 2, an entry at time 10 blocks further entries until time 12.
                nextTriggerable = Time.time + minInterval;
                onPlayerEnter?.Invoke();
            }
        }
    }
}

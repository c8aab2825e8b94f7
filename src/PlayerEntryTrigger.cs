/*
 * Forwards trigger entries by objects tagged Player or Hand to the PlayerEntryEvent on this object
 * or a parent, which is looked up once in Start.
 */
using UnityEngine;

public class PlayerEntryTrigger : MonoBehaviour
{
    private PlayerEntryEvent eventHolder;

    private void Start()
    {
        eventHolder = GetComponentInParent<PlayerEntryEvent>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player" || other.gameObject.tag == "Hand")
        {
            eventHolder.onPlayerEnter?.Invoke();
        }
    }
}

/*
 * Holds an event that PlayerEntryTrigger components on this object or its children fire.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlayerEntryEvent : MonoBehaviour
{
    public UnityEvent onPlayerEnter;
}

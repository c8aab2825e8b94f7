/*
 * Invokes a UnityEvent each time the object is enabled, or only the first time when onlyRunOnce is
 * set.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventOnEnable : MonoBehaviour
{
    public bool onlyRunOnce;
    public UnityEvent doOnEnable;

    private bool ran;

    private void OnEnable()
    {
        if(!ran || !onlyRunOnce)
        {
            ran = true;
            doOnEnable?.Invoke();
        }
    }
}

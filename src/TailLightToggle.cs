using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TailLightToggle : MonoBehaviour
{
	public TrailRenderer[] trails;
	[Tooltip("Flips on tail lights after awakening object. If set to 0 then lights must manually be turned on.")]
	public float flipOnAfterSeconds;
	private Coroutine turningOn;

	private void OnEnable()
    {
		if (flipOnAfterSeconds > 0)
        {
			// A value of zero or less means the lights wait for a manual call.
			turningOn = StartCoroutine(StartAfterSeconds(flipOnAfterSeconds));
		}
    }

    public void OnDisable()
    {
		FlipOffTailLights();
    }

    // Turns on the trails, optionally after a timer.
    public void FlipOnTailLights(bool useTimer = false)
    {
		if (useTimer && flipOnAfterSeconds > 0)
        {
			// Only a call made with the timer restarts the delay; otherwise the lights turn on at
			// once.
			turningOn = StartCoroutine(StartAfterSeconds(flipOnAfterSeconds));
		}
        else
        {
			for (int i = 0; i < trails.Length; i++)
			{
				trails[i].emitting = true;
			}
		}
		
	}

	// Turns off the trails and stops the turning on coroutine.
	public void FlipOffTailLights()
    {
        // The stored handle is never cleared, so StopCoroutine may be given a coroutine that has
        // already finished.
        if (turningOn != null)
        {
			StopCoroutine(turningOn);
        }
        for (int i = 0; i < trails.Length; i++)
        {
			trails[i].emitting = false;
        }
	}

	// Waits for a delay before turning on tail lights.
	IEnumerator StartAfterSeconds(float seconds)
    {
		yield return new WaitForSeconds(seconds);
		// This calls without the timer, so it turns on straight away rather than starting the
		// delay again.
		FlipOnTailLights();
    }
}

/*
 * After BeginDestruction, waits a random time between the two bounds, then spawns destroyedObject
 * at the current position and rotation and raises onExplode. The exploding flag makes every later
 * Explode call, direct or from another countdown, do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class HarasserAnimationController : MonoBehaviour
{
    public Transform destroyedObject;
    public UnityEvent onExplode;

    public float minTimeTilExplode = 0.5f;
    public float maxTimeTilExplode = 1f;

    bool exploding = false;

    public void BeginDestruction()
    {
        StartCoroutine(DestructionCountdown());
    }

    IEnumerator DestructionCountdown()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(minTimeTilExplode, maxTimeTilExplode));
        Explode();
    }

    public void Explode()
    {
        if (!exploding)
        {
            exploding = true;
            Instantiate(destroyedObject, transform.position, transform.rotation);

            onExplode?.Invoke();
        }
    }
}

/*
 * Fires onActivated and plays activateClip when a collider on touchLayers enters the trigger.
 * Entries are then ignored for activateInterval seconds of real time, so time scaling does not
 * stretch the cooldown.
 */
using UnityEngine.Events;
using UnityEngine;

public class TouchActivated : MonoBehaviour
{
    public LayerMask touchLayers;
    public UnityEvent onActivated;
    public float activateInterval = 0.5f;
    public AudioSource source;
    public AudioClip activateClip;

    private Hand pressingHand;
    private float nextActivate;

    private void OnTriggerEnter(Collider other)
    {
        if (Time.realtimeSinceStartup >= nextActivate && ((1 << other.gameObject.layer) & touchLayers) != 0) {
            if (onActivated != null) {
                onActivated.Invoke();
            }
            source.clip = activateClip;
            source.Play();
            nextActivate = Time.realtimeSinceStartup + activateInterval;
        }
    }
}

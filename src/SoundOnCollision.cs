/*
 * Plays a random clip through the attached AudioSource when a collision is fast enough and the
 * other object is on a chosen layer.
 */
using UnityEngine;

public class SoundOnCollision : MonoBehaviour
{
    public LayerMask soundCausingLayers;
    public AudioClip[] sounds;
    public float minSquareForceForSound = 10;

    AudioSource source;

    void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    void OnCollisionEnter(Collision collision)
    {
        // The threshold is a squared speed, so the default 10 means about 3.16 units per second.
        if (collision.relativeVelocity.sqrMagnitude >= minSquareForceForSound
            && (1 << collision.gameObject.layer & soundCausingLayers) != 0)
        {
            source.clip = sounds[Random.Range(0, sounds.Length)];
            source.Play();
        }
    }
}

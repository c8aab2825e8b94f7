/*
 * Plays one randomly chosen hit clip on the attached AudioSource at start. It can spread the pitch
 * at random and scale it for slow motion, and can destroy its GameObject once the clip has
 * finished.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class HitEffects : MonoBehaviour
{
    [Tooltip("Set to true if you want the Slomo values to adjust the pitch.")]
    public bool useSlomoAdjustedPitch = true;
    public bool destroyAfterAudioClip = false;
    public float pitchVariability = 0.0f;
    public AudioClip[] hitClips = null;
    
    private AudioSource source;
    private float destroyAt = 0.0f;
    
    void Start ()
    {
        source = GetComponent<AudioSource>();
        
        // The pitch is drawn uniformly within plus or minus pitchVariability of the source's
        // current pitch.
        if (pitchVariability > 0.0f)
            source.pitch = Random.Range(source.pitch - pitchVariability, source.pitch + pitchVariability);
        
        if (useSlomoAdjustedPitch)
        {
            // This applies only while time is slowed, not while paused or at normal speed.
            if (Time.timeScale > 0.0f && Time.timeScale < 1.0f)
                source.pitch *= Slomo.ModifiedPitch;
		}
		
        AudioClip hitEffect = hitClips[Random.Range(0, hitClips.Length)];
        // Destruction waits 0.1 s past the clip's length.
        destroyAt = Time.time + hitEffect.length + 0.1f;

        source.PlayOneShot(hitEffect);
    }
    
    void Update ()
    {
        if (destroyAfterAudioClip && Time.time > destroyAt)
            Destroy(gameObject);
    }
}

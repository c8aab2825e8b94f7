using UnityEngine;

/// <summary>
/// Plays a clip picked at random from a set, through this object's AudioSource.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundFXRandomizer : MonoBehaviour
{
    [Tooltip("The clips to pick from.")]
    public AudioClip[] clips;

    private AudioSource source;

    private void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    /// <summary>
    /// A one shot plays over whatever the source is playing; otherwise the clip replaces it.
    /// </summary>
    public void PlayRandomClip(bool oneShot)
    {
        AudioClip clip = clips[Random.Range(0, clips.Length)];
        if (oneShot)
        {
            source.PlayOneShot(clip);
        }
        else
        {
            source.clip = clip;
            source.Play();
        }
    }
}

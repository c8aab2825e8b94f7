/*
 * Plays one clip from the list on the required AudioSource, picked by the clip's name, and logs an
 * error when no clip matches. Awake caches the AudioSource before PlayClip uses it.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class PlaySoundAnimationEvents : MonoBehaviour
{
    public List<AudioClip> clips = new List<AudioClip>();

    AudioSource source = null;

    void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    public void PlayClip(string clipName)
    {
        bool found = false;

        foreach(var clip in clips)
        {
            // The first clip with a matching name wins, so a later clip with the same name never
            // plays.
            if(clip.name == clipName)
            {
                if(source.clip != clip)
                {
                    source.clip = clip;
                }

                source.Play();
                found = true;
                break;
            }
        }

        if (!found)
        {
            Debug.LogError("PlaySoundAnimationEvents on " + gameObject.name + " cannot find audio clip: " + clipName);
        }
    }
}

/*
 * In Awake, sets the AudioSource on this object to the English or Japanese clip according to the
 * saved language; any other language leaves its clip unchanged.
 */
using UnityEngine;

public class LoadLocalAudio : MonoBehaviour
{
    [SerializeField]
    private AudioClip englishAudioClip;
    [SerializeField]
    private AudioClip japaneseAudioClip;
    
    private void Awake()
    {
        AudioSource source = GetComponent<AudioSource>();

        if (DataManager.saveData.language == (int)LanguageId.English)
        {
            source.clip = englishAudioClip;
        }
        else if(DataManager.saveData.language == (int)LanguageId.Japanese)
        {
            source.clip = japaneseAudioClip;
        }

    }
}

using System.Collections;
using UnityEngine;

/* 
    Randomly plays from an array of grunts every time the player gets hit.
*/
[RequireComponent(typeof(AudioSource))]
public class VoiceAudioController : MonoBehaviour
{
    [Tooltip("Damage above this threshold will play a high damage clip. Otherwise a low damage clip is played.")]
    public float highDamageThreshold = 10f; // Damge amount that causes the player to grunt or cough more.

    public AudioClip[] highDamageClips;     // Array of audioclip grunts of pain from severe hits.
    public AudioClip[] lowDamageClips;      // Array of audioclip grunts of pain from light hits.
    public AudioClip[] highDamageClipsJP;   // Array of audioclips for Japanese severe hits.
    public AudioClip[] lowDamageClipsJP;    // Array of audioclips for Japanese light hits.

    [Tooltip("How long after hitting armor before audio plays.")]
    public float hitArmoredStartDelay = 0.5f;   // Time after player touching armor plates before audio starts from reaching there.
    public AudioClip hitArmoredTarget;          // Audio of hitting armor plated target.
    public GameObject armorHint;                // Visual hint tied to armor hit.

    // unity objects needed
    private AudioSource voiceSource;

    // next time damage can be played
    private float nextPlayAllowed = 0;
    private bool breathingPlaying = false;

    private bool playedArmorHit = false; // Only play armor target audio once per visit.

    // Start is called before the first frame update
    void Start()
    {
        voiceSource = GetComponent<AudioSource>();
    }

    // check if time is still allowed to play voice lines
    void Update()
    {
        // Play loop if rush meter is activated
        if (Slomo.State == SlowMotionState.Slow && breathingPlaying == false && Time.time >= nextPlayAllowed) {
            voiceSource.Play();
            breathingPlaying = true;
        }

        // Stop loop when slow motion ends
        else if (Slomo.State != SlowMotionState.Slow && breathingPlaying == true) {
            voiceSource.Stop();
            breathingPlaying = false;
        }
    }

    // checks if time is correct then selects appropriate array to play and plays a random audio in the array
    public void PlayDamagedGrunt(float damageTaken)
    {
        AudioClip clipToPlay = null;

        // If a sound hasn't been played for a while yet, and player is alive
        if (Time.time >= nextPlayAllowed && Player.Collision.PlayerHP > 0f) {
            // Damage arrives as a negative number here; only values at or below minus the
            // threshold pick a high clip.
            if (damageTaken <= -highDamageThreshold) {
                if (DataManager.saveData.language == (int)LanguageId.English) {
                    clipToPlay = highDamageClips[Random.Range(0, highDamageClips.Length)];
                }
                if (DataManager.saveData.language == (int)LanguageId.Japanese) {
                    clipToPlay = highDamageClipsJP[Random.Range(0, highDamageClipsJP.Length)];
                }
            } else {
                if (DataManager.saveData.language == (int)LanguageId.English) {
                    clipToPlay = lowDamageClips[Random.Range(0, lowDamageClips.Length)];
                }
                if (DataManager.saveData.language == (int)LanguageId.Japanese) {
                    clipToPlay = lowDamageClipsJP[Random.Range(0, lowDamageClipsJP.Length)];

                }

            }

            // calc next time allowed
            nextPlayAllowed = Time.time + clipToPlay.length;

            // Stop breathing.
            if (breathingPlaying == true) {
                voiceSource.Stop();
                breathingPlaying = false;
            }

            // play audio
            voiceSource.PlayOneShot(clipToPlay);
        }
    }

    // Audio for armored plates.
    public void PlayArmorHitAudio()
    {
        //play only once
        if(playedArmorHit == true) { return; }
        playedArmorHit = true;
        armorHint.SetActive(true);

        // start delayed audio
        StartCoroutine(DelayedHitAudio());
    }

    // Waits estimated time from player to touch armor plates to contact front consol.
    private IEnumerator DelayedHitAudio()
    {
        // Realtime wait keeps the delay at the same real length during slow motion or pause.
        yield return new WaitForSecondsRealtime(hitArmoredStartDelay);

        if (breathingPlaying == true)
        {
            voiceSource.Stop();
            breathingPlaying = false;
        }

        nextPlayAllowed = Time.time + hitArmoredTarget.length;

        voiceSource.PlayOneShot(hitArmoredTarget);
    }
}

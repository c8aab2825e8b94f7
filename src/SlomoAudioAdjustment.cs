/*
 * Adapts an attached AudioSource to time scaling each frame. It can rescale the pitch when the
 * time scale changes, and it pauses and resumes the audio around game pauses except during a
 * tutorial pause. It also swaps to an alternate clip while slow motion is active. The pitch and
 * clip captured in Start are the baseline that the later changes scale from and restore to.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SlomoAudioAdjustment : MonoBehaviour
{
    [Tooltip("Set to true if you want to change the pitch with the slow motion.")]
    public bool useModifiedPitch = false;
    public bool muteOnPause = true;
    public AudioClip slomoAlternateClip;

    private AudioSource source;
    private float basePitch;
    private AudioClip baseClip;
    private bool gotPaused = false;
    private float prevTimeScale = 1.0f;
    
    void Start ()
    {
        source = GetComponent<AudioSource>();
        basePitch = source.pitch;
        baseClip = source.clip;
    }
    
    void Update ()
    {
        if (source == null)
            return;
        
        if (useModifiedPitch)
        {
            // The pitch is recomputed only on frames where the time scale changed to a nonzero
            // value, so a pause keeps the last pitch.
            if (prevTimeScale != Time.timeScale && Time.timeScale > 0.0f)
                source.pitch = basePitch * Slomo.ModifiedPitch;
        }

        prevTimeScale = Time.timeScale;

        if (muteOnPause && !TutorialManager.tutorialPause)
        {
            if (Time.timeScale == 0f && source.isPlaying)
            {
                source.Pause();
                // gotPaused records that this component paused the source, so it only resumes
                // audio that it paused itself.
                gotPaused = true;
            }
            else if (Time.timeScale != 0f && gotPaused)
            {
                source.UnPause();
                gotPaused = false;
            }
        }

        // Clip swapping is skipped while paused, unless pause muting is turned off.
        if (Time.timeScale > 0.0f || !muteOnPause)
        {
            if (slomoAlternateClip != null)
            {
                if (Slomo.State != SlowMotionState.Normal && source.clip != slomoAlternateClip)
                {
                    // If the source was playing, Play restarts it with the swapped clip from its
                    // beginning.
                    bool isplaying = source.isPlaying;
                    
                    source.clip = slomoAlternateClip;
                    
                    if (isplaying)
                        source.Play();
                }
                else if (Slomo.State == SlowMotionState.Normal && source.clip != baseClip)
                {
                    bool isplaying = source.isPlaying;
                    
                    source.clip = baseClip;
                    
                    if (isplaying)
                        source.Play();
                }
            }
        }
	}
}

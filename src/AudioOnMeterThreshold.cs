/*
 * Plays the clip that matches a crossed meter threshold as a one-shot at audioVolume on the shared
 * source.
 */
using UnityEngine;

public class AudioOnMeterThreshold : MonoBehaviour {
	public AudioSource source;
	public AudioClip lowClip;
	public AudioClip veryLowClip;
	public AudioClip criticalClip;
	public AudioClip emptyClip;

	public float audioVolume = 1;

	/// <summary>
	/// Each of the four listed thresholds plays only if its clip is assigned; any other threshold
	/// value, or a missing clip, plays nothing.
	/// </summary>
	public void CrossedThreshold(MeterThreshold threshold) {
		if (threshold == MeterThreshold.Low && lowClip != null) {
			source.PlayOneShot(lowClip, audioVolume);
		} else if (threshold == MeterThreshold.VeryLow && veryLowClip != null) {
			source.PlayOneShot(veryLowClip, audioVolume);
		} else if (threshold == MeterThreshold.Critical && criticalClip != null) {
			source.PlayOneShot(criticalClip, audioVolume);
		} else if (threshold == MeterThreshold.Empty && emptyClip != null) {
			source.PlayOneShot(emptyClip, audioVolume);
		}
	}
}

/*
 * Plays a randomly chosen firing sound for each sidearm shot type on this object's AudioSource.
 * The first Awake of any instance loads clips from Resources folders into static arrays that all
 * instances share. Each play method sets the pitch, assigns a clip and calls Play, so a new shot
 * cuts off the one before it on the same source. Every shot but the basic one scales its pitch by
 * Slomo.ModifiedPitch.
 */
using UnityEngine;

public class SidearmAudio : MonoBehaviour {
	private const string BASIC_PATH = "basic";
	/// <summary>
	/// Appended to the basic path to name the slow-motion folder.
	/// </summary>
	private const string SLOMO_PATH_TAG = "_slomo";

	private const string CHARGE_CHARGED_PATH = "charge_charged";
	private const string CHARGE_UNCHARGED_PATH = "charge_uncharged";

	private const string FLAK_PATH = "flak";
	private const string LASER_PATH = "laser";
	private const string SPREAD_PATH = "spread";

	public float basicPitch = 1.7f;
	public float chargeShotPitch = 0.75f;
	public float flakPitch = 1.5f;
	public float spreadPitch = 1f;

	private static bool audioClipsLoaded;
	private static Object[] basicFireSounds;
	private static Object[] basicSlomoFireSounds;

	private static Object[] chargedFireSounds;
	private static Object[] unchargedFireSounds;

	private static Object[] flakFireSounds;
	private static Object[] spreadFireSounds;

	private AudioSource source;
	private float basePitch;

	private void Awake() {
		source = GetComponent<AudioSource>();
		basePitch = source.pitch;
		// The static flag makes every later instance reuse the arrays loaded by the first.
		if (!audioClipsLoaded) {
			audioClipsLoaded = true;
			basicFireSounds = Resources.LoadAll(BASIC_PATH, typeof(AudioClip));
			basicSlomoFireSounds = Resources.LoadAll(BASIC_PATH + SLOMO_PATH_TAG, typeof(AudioClip));
			chargedFireSounds = Resources.LoadAll(CHARGE_CHARGED_PATH, typeof(AudioClip));
			unchargedFireSounds = Resources.LoadAll(CHARGE_UNCHARGED_PATH, typeof(AudioClip));
			flakFireSounds = Resources.LoadAll(FLAK_PATH, typeof(AudioClip));
			spreadFireSounds = Resources.LoadAll(SPREAD_PATH, typeof(AudioClip));
		}
	}

	public void PlayBasicShot() {
		source.pitch = basicPitch;
		// Outside the Normal state, basic shots switch to separate slow-motion clips instead of
		// scaling the pitch, so basicPitch is used as it is.
		if (Slomo.State == SlowMotionState.Normal) {
			// Integer Random.Range excludes its upper bound, so the index is in range whenever the
			// folder holds at least one clip.
			source.clip = (AudioClip) basicFireSounds[Random.Range(0, basicFireSounds.Length)];
			source.Play();
		} else {
			source.clip = (AudioClip) basicSlomoFireSounds[Random.Range(0, basicSlomoFireSounds.Length)];
			source.Play();
		}
	}

	public void PlaySpreadShot() {
		source.pitch = spreadPitch * Slomo.ModifiedPitch;
		source.clip = (AudioClip) spreadFireSounds[Random.Range(0, spreadFireSounds.Length)];
		source.Play();
	}

	public void PlayFlakShot() {
		source.pitch = flakPitch * Slomo.ModifiedPitch;
		source.clip = (AudioClip) flakFireSounds[Random.Range(0, flakFireSounds.Length)];
		source.Play();
	}

	public void PlayChargeShot(bool charged) {
		source.pitch = chargeShotPitch * Slomo.ModifiedPitch;
		// charged picks between the two charge-shot clip sets, which share the same pitch.
		if (charged) {
			source.clip = (AudioClip) chargedFireSounds[Random.Range(0, chargedFireSounds.Length)];
			source.Play();
		} else {
			source.clip = (AudioClip) unchargedFireSounds[Random.Range(0, unchargedFireSounds.Length)];
			source.Play();
		}
	}
}

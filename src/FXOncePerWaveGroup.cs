/*
 * Plays a random clip on Start only when the wave and group pair has moved past the last pair
 * played, using statics that every instance shares.
 */
using UnityEngine;

[RequireComponent(typeof(SoundFXRandomizer))]
public class FXOncePerWaveGroup : MonoBehaviour
{
    public int firstGroupPlayed;

    private static int lastWavePlayed, lastGroupPlayed;

    private void Start()
    {
        if(WaveHandler.CurrentWave > lastWavePlayed || (WaveHandler.CurrentWave == lastWavePlayed && WaveHandler.CurrentGroup > lastGroupPlayed))
        {
            // E.g. with firstGroupPlayed 3 in wave 0, groups 1 and 2 stay silent and leave the
            // statics untouched.
            if(firstGroupPlayed > 0 && WaveHandler.CurrentWave <= 0 && WaveHandler.CurrentGroup < firstGroupPlayed) { return; }

            GetComponent<SoundFXRandomizer>().PlayRandomClip(false);

            lastWavePlayed = WaveHandler.CurrentWave;
            lastGroupPlayed = WaveHandler.CurrentGroup;
        }
    }
}

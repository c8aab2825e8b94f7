using UnityEngine;

// for RoadsideSinglePlacement components that should not spawn until a certain point
[RequireComponent(typeof(RoadsideSinglePlacement))]
public class SinglePlacerTimedSpawn : MonoBehaviour {
    // the wave number that should pass before this placer spawns, or 0 for indifferent
    public int placeAtWave;

    // how long after the desired wave to place this signage, or 0 to just place it then
    public float placeAfterSeconds;

    /// <summary>
    /// Infinity keeps the Update check false until WaveStarted sets a real start time.
    /// </summary>
    private float startTime = Mathf.Infinity;

    private RoadsideSinglePlacement placer;

    private bool placed = false;

    private void OnEnable() {
        WaveHandler.waveStarted += WaveStarted;
    }

    private void OnDisable() {
        WaveHandler.waveStarted -= WaveStarted;
    }

    private void Start() {
        placer = GetComponent<RoadsideSinglePlacement>();
    }

    private void Update() {
        // when the wait time is over, place this sign
        if (!placed && Time.time >= startTime + placeAfterSeconds) {
            placer.Place();
            placed = true;
        }
    }

    // triggered when a new wave starts
    private void WaveStarted(int waveNum) {
        // if the wave matches and there isn't a wait time, place immediately
        // otherwise, start the wait time
        if (waveNum == placeAtWave) {
            // With no delay the sign is placed straight away, so it does not wait for the next
            // Update.
            if (placeAfterSeconds == 0f) {
                placer.Place();
                placed = true;
                return;
            }

            startTime = Time.time;
        }
    }
}

using UnityEngine;

// describes a single encounter on the road to the castle
// contains a number of enemy groups (each which should spawn when another ends)
// that must appear on this encounter
// and sets a state for a lull at the end of the wave
[System.Serializable]
public class EnemyWaveEndless {
    // the number of groupings of endless enemies this wave will have
    public int WaveGroupCount { get; set; }

    public EnemyGroupEndless[] groups;

    // the state of this wave
    public WaveState CurrentWaveState { get; set; }

    // the wave's current active spawn group
    public EnemyGroupEndless CurrentGroup { get; private set; }
    
    // the time the wave started, in seconds
    private float waveStartTime;
    
    // the number of groups that have completed
    private int groupsCompleted;

    public void StartWave() {
        groupsCompleted = 0;
        CurrentWaveState = WaveState.Started;
    }

    public void ContinueWave() {
        // Each call moves the group on by at most one step, so starting, spawning and counting a
        // finished group each take their own call.
        if (groupsCompleted < WaveGroupCount) {
            CurrentGroup = groups[groupsCompleted];
            switch (CurrentGroup.groupState) {
                case WaveState.NotStarted: CurrentGroup.StartGroupSpawn(); break;
                case WaveState.Started:    CurrentGroup.ContinueSpawn();   break;
                case WaveState.Finished:   groupsCompleted++;              break;
                default:
                    break;
            }
        }
        else {
            // Once every group is counted, the wave moves to Lull.
            CurrentWaveState = WaveState.Lull;
        }
    }
}

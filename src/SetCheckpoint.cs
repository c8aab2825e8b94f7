using UnityEngine;

public class SetCheckpoint : MonoBehaviour
{
    public StageCheckpoint stageCheckpoint;

    // Start is called before the first frame update
    void Start()
    {
        // Records the score and checkpoint when the checkpoint object first becomes active.
        DataManager.SetCheckpoint(ScoreEvaluator.CurrentScore, stageCheckpoint);
    }
}

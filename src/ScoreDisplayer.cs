/*
 * Fills the Text on the same GameObject with one score value chosen by displayType, each time the
 * object is enabled; the value is not refreshed while the object stays enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public enum ScoreDisplayType { Score, HighScore, TimeElapsed, EnemyScore, DamageTaken }

public class ScoreDisplayer : MonoBehaviour
{
    public ScoreDisplayType displayType;
    private Text displayText;

    private void OnEnable() {
        // Cached on the first enable so later enables reuse the component.
        if(displayText == null) {
            displayText = GetComponent<Text>();
        }
        if(displayType == ScoreDisplayType.Score) {
            displayText.text = ScoreEvaluator.CurrentScore.ToString();
        }
        else if(displayType == ScoreDisplayType.HighScore) {
            displayText.text = DataManager.saveData.arcadeHighScore.ToString();
        }
        else if(displayType == ScoreDisplayType.TimeElapsed) {
            displayText.text = ScoreEvaluator.ElapsedTimeString;
        }
        else if(displayType == ScoreDisplayType.EnemyScore) {
            displayText.text = ScoreEvaluator.EnemyScore.ToString();
        }
        else if(displayType == ScoreDisplayType.DamageTaken) {
            displayText.text = ScoreEvaluator.DamageTaken.ToString();
        }
    }
}

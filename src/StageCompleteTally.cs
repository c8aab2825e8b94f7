/*
 * Animates the stage-complete results. The damage, time and enemy scores count up from zero to
 * their final values as the matching elapsed fields run from 0 to 1, and the overall score shows
 * their running sum. Nothing here advances the elapsed fields, so something outside must drive
 * them. The ranks are read from scoreEvaluator once, on the first Update, and AdvanceStage sets
 * the Animator's Advanced flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageCompleteTally : MonoBehaviour
{
    [Tooltip("How frequently the tally updates the text mesh.")]
    [Range(0, 1)]
    public float tallyUpdateInterval = 0.05f;
    public ScoreEvaluator scoreEvaluator;
    public Text damageScoreText;
    public Text damageRankText;
    public Text timeScoreText;
    public Text timeRankText;
    public Text enemyScoreText;
    public Text enemyRankText;
    public Text overallScoreText;
    public Text overallRankText;
    public Text overallRankDescription;

    [HideInInspector]
    public float damageTallyElapsed;
    [HideInInspector]
    public float timeTallyElapsed;
    [HideInInspector]
    public float enemyTallyElapsed;

    /// <summary>
    /// Next elapsed threshold for each tally. It starts at tallyUpdateInterval and is capped at 1,
    /// so the text updates in steps of the interval and the last update lands exactly at 1.
    /// </summary>
    private float nextDamageTally;
    private float nextTimeTally;
    private float nextEnemyTally;
    private int damageTally;
    private int timeTally;
    private int enemyTally;
    private bool damageTallied;
    private bool timeTallied;
    private bool enemiesTallied;
    private bool ranked;

    private bool updateOverall;

    private void Awake() {
        nextDamageTally = tallyUpdateInterval;
        nextTimeTally = tallyUpdateInterval;
        nextEnemyTally = tallyUpdateInterval;
    }

    // Update is called once per frame
    void Update()
    {
        // Always update the rank in case of manual computation.
        if(!ranked) {
            damageRankText.text = scoreEvaluator.DamageRank;
            timeRankText.text = scoreEvaluator.TimeRank;
            enemyRankText.text = scoreEvaluator.EnemyRank;
            overallRankText.text = scoreEvaluator.OverallRank;
            // Checked in the order S, A, B, C, so the first letter found wins; a rank containing
            // none of them leaves the description unchanged.
            if (overallRankText.text.Contains("S")) {
                overallRankDescription.text = "SUPERB";
            }
            else if (overallRankText.text.Contains("A")) {
                overallRankDescription.text = "AWESOME";
            }
            else if (overallRankText.text.Contains("B")) {
                overallRankDescription.text = "BEAUTIFUL";
            }
            else if (overallRankText.text.Contains("C")) {
                overallRankDescription.text = "COOL";
            }
            ranked = true;
        }

        if (damageTallyElapsed >= nextDamageTally && !damageTallied) {
            if(damageTallyElapsed < 1f) {
                // Example: a DamageScore of 481 at elapsed 0.5 gives ceil(240.5) = 241.
                damageTally = Mathf.CeilToInt(scoreEvaluator.DamageScore * damageTallyElapsed);
            } else {
                damageTally = scoreEvaluator.DamageScore;
                damageTallied = true;
            }
            nextDamageTally += tallyUpdateInterval;
            if (nextDamageTally > 1f)
                nextDamageTally = 1f;
            damageScoreText.text = damageTally.ToString();
            updateOverall = true;
        }

        if (timeTallyElapsed >= nextTimeTally && !timeTallied) {
            if(timeTallyElapsed < 1f) {
                timeTally = Mathf.CeilToInt(scoreEvaluator.TimeScore * timeTallyElapsed);
            } else {
                timeTally = scoreEvaluator.TimeScore;
                timeTallied = true;
            }
            nextTimeTally += tallyUpdateInterval;
            if (nextTimeTally > 1f)
                nextTimeTally = 1f;
            timeScoreText.text = timeTally.ToString();
            updateOverall = true;
        }

        if (enemyTallyElapsed >= nextEnemyTally && !enemiesTallied) {
            if (enemyTallyElapsed < 1f) {
                // Same scheme as damage and time, but it reads the static
                // ScoreEvaluator.EnemyScore rather than the scoreEvaluator instance.
                enemyTally = Mathf.CeilToInt(ScoreEvaluator.EnemyScore * enemyTallyElapsed);
            } else {
                enemyTally = ScoreEvaluator.EnemyScore;
                enemiesTallied = true;
            }
            nextEnemyTally += tallyUpdateInterval;
            if (nextEnemyTally > 1f)
                nextEnemyTally = 1f;
            enemyScoreText.text = enemyTally.ToString();
            updateOverall = true;
        }

        if(updateOverall) {
            // Recomputed only in frames where some tally changed, from whatever partial values the
            // three counters hold.
            overallScoreText.text = (damageTally + timeTally + enemyTally).ToString();
            updateOverall = false;
        }
    }

    public void AdvanceStage() {
        GetComponent<Animator>().SetBool("Advanced", true);
    }
}

/*
 * Checks scoring on a freshly built, running stage. The stage-complete tally counts its figures up
 * over elapsed time and ranks them, and the high score is kept. Combo kills raise a multiplier
 * that caps and expires, and a lower total leaves the stored high score unchanged.
 */
using UnityEngine;
using Xunit;

public class ScoreTests : GameTest
{
    readonly Stage stage;

    /// <summary>
    /// xUnit creates a new instance for each test, so the static score and checkpoint stats are
    /// cleared here before every test.
    /// </summary>
    public ScoreTests()
    {
        ScoreEvaluator.ClearCurrentScore();
        ScoreEvaluator.ClearCheckpointStats();
        stage = Stage.Build();
        stage.Activate();
        Run(0.5f);
    }

    static void Kill(int times)
    {
        // Each kill is a combo score of 100 at the origin.
        for (int i = 0; i < times; i++) ScoreEvaluator.ComboScore(100, Vector3.zero);
    }

    [Fact]
    public void StageCompleteTalliesRanksAndKeepsTheHighScore()
    {
        var tally = Stage.Add<StageCompleteTally>(stage.Obj("Tally"));
        tally.scoreEvaluator = stage.Score;
        var high = stage.Obj("HighScore");
        high.SetActive(false);
        high.AddComponent<UnityEngine.UI.Text>();
        high.AddComponent<ScoreDisplayer>().displayType = ScoreDisplayType.HighScore;
        Kill(2);
        // A damage value of -50 is recorded before the stage completes.
        stage.Score.TookDamage(-50f);
        stage.Score.StageComplete();

        // Halfway through each tally, the enemy score shows 125, half of its final 250.
        tally.damageTallyElapsed = tally.timeTallyElapsed = tally.enemyTallyElapsed = 0.5f;
        Run(0.1f);
        Assert.Equal("125", tally.enemyScoreText.text);
        tally.damageTallyElapsed = tally.timeTallyElapsed = tally.enemyTallyElapsed = 1f;
        Run(0.1f);
        Assert.Equal("250", tally.enemyScoreText.text);
        Assert.Equal("4500", tally.damageScoreText.text);
        Assert.Equal("S", tally.damageRankText.text);
        Assert.Equal("COOL", tally.overallRankDescription.text);
        Assert.Equal((250 + 4500 + stage.Score.TimeScore).ToString(), tally.overallScoreText.text);

        // The total is 250 enemy points plus 4500 damage points plus a time score between 4980 and
        // 5000.
        Assert.InRange(ScoreEvaluator.CurrentScore, 250 + 4500 + 4980, 250 + 4500 + 5000);
        // The displayer stays inactive until the high score has been updated, then must show the
        // same total.
        high.SetActive(true);
        Assert.Equal(ScoreEvaluator.CurrentScore.ToString(), high.GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void ComboMultiplierCapsAtThreeAndExpiresAfterSevenSeconds()
    {
        Kill(6);
        // Six kills step the multiplier through 1, 1.5, 2, 2.5 and 3, then hold at 3, giving 1300
        // points.
        Assert.Equal(100 + 150 + 200 + 250 + 300 + 300, ScoreEvaluator.EnemyScore);
        Run(7.1f);
        Kill(1);
        // After 7.1 s the combo has lapsed, so the next kill adds a plain 100, bringing the total
        // to 1400.
        Assert.Equal(1400, ScoreEvaluator.EnemyScore);
    }

    [Fact]
    public void ALowerTotalLeavesTheHighScore()
    {
        DataManager.saveData.arcadeHighScore = 1000000;
        stage.Score.StageComplete();
        Assert.Equal(1000000, DataManager.saveData.arcadeHighScore);
    }
}

/*
 * Keeps the running score, stage time, damage and combo state in static fields, so static scoring
 * calls from anywhere land on the current stage. The instance fields hold the tuning values and
 * rank thresholds. Start either resets the stage or restores checkpoint stats when
 * runFromCheckpoint was set beforehand. Update advances the stage time, expires the combo, drives
 * the combo meter and checks the 30-second chain achievement. StageComplete folds the stage,
 * damage and time terms into currentScore, records the stage, and updates the high score and
 * leaderboard.
 */
using UnityEngine;

public class ScoreEvaluator : MonoBehaviour
{
	const string COMBO_PREFAB_PATH = "combos/ComboModifier";
	/// <summary>
	/// A combo survives 7 seconds after its last scoring hit. Each combo step adds half the base
	/// score, so at the cap of 4 a base of 100 scores 300.
	/// </summary>
	const float COMBO_EXPIRATION_DURATION = 7f;
	const float COMBO_SCORE_MULTIPLIER = 0.5f;
	[Tooltip( "Rush gained for first combo." )]
	const float COMBO_BASE_RUSH = 5f;
	/// <summary>
	/// Because this is zero, every combo hit after the first grants the same 5 rush.
	/// </summary>
	[Tooltip( "Additional rush past first combo." )]
	const float COMBO_BONUS_RUSH = 0f;

	[HeaderAttribute( "Damage Scoring" )]
	public float noDamageScore = 5000f;
	[Tooltip( "How many points are deducted per hit point lost.")]
	public float pointsPerHPLost = 10f;
	public float sRankDamage = 4000f;
	public float aRankDamage = 3500f;
	public float bRankDamage = 3000f;

	[HeaderAttribute( "Stage Time Scoring" )]
	public float fastestTime;
	public float fastestTimeScore = 5000f;
	[Tooltip( "How many points are deducted from fastest score per second over fastest time.")]
	public float pointsPerSecond = 25f;
	public float sRankTime = 5000f;
	public float aRankTime = 3500f;
	public float bRankTime = 2000f;

	[HeaderAttribute( "Enemy Scoring" )]
	public float sRankEnemies = 10000f;
	public float aRankEnemies = 9000f;
	public float bRankEnemies = 8000f;

	[HeaderAttribute( "Total Scoring" )]
	public float sRankTotal = 20000f;
	public float aRankTotal = 16750f;
	public float bRankTotal = 14000f;

	public Transform comboPrefab;
	public MeterUI comboMeter;
	public static bool StageCompleted { get; private set; }
	static int currentCombo;
	/// <summary>
	/// The setter clamps the combo to 0..4 and records comboStartedAt only on a rise from zero,
	/// which is the start time the chain achievement measures from.
	/// </summary>
	static int CurrentCombo
	{
		get
		{
			return currentCombo;
		}

		set
		{
			if( currentCombo <= 0 && value > 0 )
			{
				comboStartedAt = Time.time;
			}

			if( value < 0 )
			{
				currentCombo = 0;
			}
			else if( value > 4 )
			{
				currentCombo = 4;
			}
			else
			{
				currentCombo = value;
			}
		}
	}

	/// <summary>
	/// After StageComplete, stageScore is already included in currentScore, so it is left out to
	/// avoid counting it twice.
	/// </summary>
	public static int CurrentScore
	{
		get
		{
			if( StageCompleted )
			{
				return Mathf.FloorToInt( currentScore );
			}
			else
			{
				return Mathf.FloorToInt( currentScore + stageScore );
			}
		}
	}

	public int DamageScore
	{
		get
		{
			// With 5000 base, 100 damage, 10 points per HP and a modifier of 1, this gives 4000.
			// The result is floored at 0.
			int score = Mathf.FloorToInt( noDamageScore - (damageTaken * pointsPerHPLost / DataManager.saveData.difficultyModifier) );

			if( score < 0 )
			{
				score = 0;
			}

			return score;
		}
	}

	public int TimeScore
	{
		get
		{
			// With a fastest time of 120, a stage time of 150 and 25 points per second, this gives
			// 4250. Finishing faster than fastestTime scores above fastestTimeScore, since only
			// the lower bound is clamped.
			int score = Mathf.FloorToInt( fastestTimeScore - ((stageTime - fastestTime) * pointsPerSecond) );

			if( score < 0 )
			{
				score = 0;
			}

			return score;
		}
	}

	public static int EnemyScore
	{
		get
		{
			return Mathf.FloorToInt( stageScore );
		}
	}

	public string DamageRank
	{
		get
		{
			int score = DamageScore;
			if( score >= sRankDamage )
			{
				return "S";
			}
			else if( score >= aRankDamage )
			{
				return "A";
			}
			else if( score >= bRankDamage )
			{
				return "B";
			}
			else
			{
				return "C";
			}
		}
	}

	public string TimeRank
	{
		get
		{
			int score = TimeScore;
			if( score >= sRankTime )
			{
				return "S";
			}
			else if( score >= aRankTime )
			{
				return "A";
			}
			else if( score >= bRankTime )
			{
				return "B";
			}
			else
			{
				return "C";
			}
		}
	}

	public string EnemyRank
	{
		get
		{
			int score = EnemyScore;
			if( score >= sRankEnemies )
			{
				return "S";
			}
			else if( score >= aRankEnemies )
			{
				return "A";
			}
			else if( score >= bRankEnemies )
			{
				return "B";
			}
			else
			{
				return "C";
			}
		}
	}

	public string OverallRank
	{
		get
		{
			int score = DamageScore + TimeScore + EnemyScore;
			// An S requires that no checkpoint restore was used. Otherwise the same total falls
			// through to A.
			if( (score >= sRankTotal) && !usedCheckpoint )
			{
				return "S";
			}
			else if( score >= aRankTotal )
			{
				return "A";
			}
			else if( score >= bRankTotal )
			{
				return "B";
			}
			else
			{
				return "C";
			}
		}
	}

	public static float ElapsedTime
	{
		get
		{
			return stageTime;
		}
	}

	/// <summary>
	/// A stage time of 125.7 gives "2:05", with seconds zero-padded to two digits.
	/// </summary>
	public static string ElapsedTimeString
	{
		get
		{
			string seconds = "";
			string minutes = Mathf.Floor( stageTime/60 ).ToString();

			int secondsLive = Mathf.FloorToInt( stageTime ) % 60;
			if( secondsLive < 10 )
			{
				seconds = "0" + secondsLive.ToString();
			}
			else
			{
				seconds = secondsLive.ToString();
			}
			
			return minutes + ":" + seconds;
		}
	}

	public static int DamageTaken
	{
		get
		{
			return Mathf.RoundToInt( damageTaken );
		}
	}

	public int stageNumber;

	static float currentScore;
	static float stageScore;
	static float distanceTraveled;
	static float damageTaken;
	static float stageStart;
	static float stageTime;
	static float comboExpiresAt;
	static float comboStartedAt;
	static bool gotComboCheevo = false;
	static Transform comboEffect;
	public static bool runFromCheckpoint;
	static float checkpointScore;
	static float checkpointTime;
	static float checkpointDamage;
	static bool usedCheckpoint;

	/// <summary>
	/// A checkpoint restore back-dates stageStart, so Update's Time.time - stageStart continues
	/// from the saved time.
	/// </summary>
	void Start()
	{
		CurrentCombo = 0;
		comboExpiresAt = 0f;
		stageTime = 0f;

		if( runFromCheckpoint )
		{
			AssignCheckpointStats();
			runFromCheckpoint = false;
		}
		else
		{
			stageScore = 0f;
			damageTaken = 0f;
			stageStart = Time.time;
		}

		StageCompleted = false;
		comboEffect = comboPrefab;
	}

	void Update()
	{
		if( !StageCompleted )
		{
			stageTime = Time.time - stageStart;
		}

		// The achievement needs the combo window to span at least 30 seconds and 30 seconds to
		// have actually passed since the combo began. The flag is static, so once it unlocks the
		// check is skipped.
		if( !gotComboCheevo )
		{
			if( (comboExpiresAt - comboStartedAt) >= 30f )
			{
				if( Time.time >= (comboStartedAt + 30f) )
				{
					AchievementManager.Unlock( "chain30" );
					gotComboCheevo = true;
				}
			}
		}

		// The meter receives the seconds left, between 0 and 7.
		if( Time.time >= comboExpiresAt )
		{
			CurrentCombo = 0;
			comboMeter.SetMeter( 0 );
		}
		else
		{
			comboMeter.SetMeter( comboExpiresAt - Time.time );
		}
	}

	/// <summary>
	/// The multiplier uses the combo count from before this hit. The first kill scores the base
	/// amount, and a second within 7 seconds scores 1.5 times it. Rush and the "x1".."x4" effect
	/// appear only once a combo is already running.
	/// </summary>
	public static void ComboScore( int baseScore, Vector3 location )
	{
		NonComboScore( baseScore * (1f + (CurrentCombo*COMBO_SCORE_MULTIPLIER)) );
		
		if( CurrentCombo > 0 )
		{
			float rushAmount = COMBO_BASE_RUSH + (COMBO_BONUS_RUSH * (CurrentCombo - 1));

			if( (Slomo.State == SlowMotionState.Slow) || (Slomo.State == SlowMotionState.Slowing) )
			{
				rushAmount *= Slomo.instance.slomoComboRushMultiplier;
			}

			Slomo.instance.InstantRushGain( rushAmount, null );

			Transform effects = Instantiate( comboEffect, location, Quaternion.identity );

			foreach( Transform child in effects )
			{
				if( (CurrentCombo == 1) && child.name.Contains( "x1" ) )
				{
					child.gameObject.SetActive( true );
				}
				else if( (CurrentCombo == 2) && child.name.Contains( "x2" ) )
				{
					child.gameObject.SetActive( true );
				}
				else if( (CurrentCombo == 3) && child.name.Contains( "x3" ) )
				{
					child.gameObject.SetActive( true );
				}
				else if( (CurrentCombo >= 4) && child.name.Contains( "x4" ) )
				{
					child.gameObject.SetActive( true );
				}
				else
				{
					child.gameObject.SetActive( false );
				}
			}
		}

		CurrentCombo++;
		comboExpiresAt = Time.time + COMBO_EXPIRATION_DURATION;
	}

	/// <summary>
	/// Uses the same multiplier and increment as ComboScore but grants no rush and spawns no
	/// effect.
	/// </summary>
	public static void RushPadScore( float score )
	{
		NonComboScore( score * (1f + (CurrentCombo*COMBO_SCORE_MULTIPLIER)) );
		CurrentCombo++;
		comboExpiresAt = Time.time + COMBO_EXPIRATION_DURATION;
	}

	/// <summary>
	/// Refreshes the expiry without changing the combo count.
	/// </summary>
	public static void ExtendCombo()
	{
		comboExpiresAt = Time.time + COMBO_EXPIRATION_DURATION;
	}

	/// <summary>
	/// Points arriving after StageComplete are ignored.
	/// </summary>
	public static void NonComboScore( float score )
	{
		if( !StageCompleted )
		{
			stageScore += score;
		}
	}

	public static void NonComboScore( int score )
	{
		ScoreEvaluator.NonComboScore( (float)score );
	}

	public static void SetContinueScore( int score )
	{
		currentScore = score;
	}

	public static void ClearCurrentScore()
	{
		currentScore = 0;
		stageScore = 0;
	}

	public static void SetCheckpointStats()
	{
		checkpointScore = stageScore;
		checkpointTime = stageTime;
	}

	public static void AssignCheckpointStats()
	{
		stageScore = checkpointScore;
		stageTime = checkpointTime;
		stageStart = Time.time - checkpointTime;
		damageTaken = checkpointDamage;
		usedCheckpoint = true;
	}

	public static void ClearCheckpointStats()
	{
		checkpointScore = 0f;
		checkpointTime = 0f;
		checkpointDamage = 0f;
		runFromCheckpoint = false;
		usedCheckpoint = false;
	}

	/// <summary>
	/// A checkpoint saved with a stage score of zero reports as no checkpoint.
	/// </summary>
	public static bool HasCheckpoint()
	{
		return checkpointScore > 0f;
	}

	/// <summary>
	/// The 100-point damage penalty is copied into checkpointDamage, so a restored run keeps it.
	/// </summary>
	public static void CheckpointDeath()
	{
		damageTaken += 100f;
		checkpointDamage = damageTaken;
	} 

	public void TookDamage( float damage )
	{
		if( !StageCompleted )
		{
			damageTaken -= damage;
			checkpointDamage = damageTaken;
		}
	}

	/// <summary>
	/// StageCompleted is set first so later scoring and damage calls are ignored and CurrentScore
	/// reads only currentScore. The damage and time terms are added directly, without the zero
	/// floor or difficulty divisor that DamageScore and TimeScore apply.
	/// </summary>
	public void StageComplete()
	{
		StageCompleted = true;
		currentScore += stageScore;
		currentScore += noDamageScore - (damageTaken * pointsPerHPLost);
		currentScore += fastestTimeScore - ((stageTime - fastestTime) * pointsPerSecond);
		DataManager.CompletedStage( stageNumber, OverallRank == "S" );
		CheckHighScore();
	}

	/// <summary>
	/// The saved high score is written only when beaten, but the leaderboard receives the score
	/// every time.
	/// </summary>
	public void CheckHighScore()
	{
		if( CurrentScore > DataManager.saveData.arcadeHighScore )
		{
			DataManager.saveData.arcadeHighScore = CurrentScore;
			DataManager.Save();
		}
		Leaderboard.UpdateScore( CurrentScore );
	}
}

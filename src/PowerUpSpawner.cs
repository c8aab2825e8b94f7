/*
 * Spawns power-up pickups in road lanes ahead of the player, from two sources. Scripted groups in
 * spawnWaves are released one item at a time during a music wave. WaveStateChange starts the
 * current group when WaveA or LullB begins and moves to the next group when a lull ends. Update
 * spawns each item after its delay, using the upgrade type once the enemy score reaches that
 * item's threshold. Separately, each spawnAtScore entry spawns once, in array order, when the
 * enemy score first reaches its pointsToUpgrade.
 */
using UnityEngine;
using PathCreation;

[System.Serializable]
public class PowerUpSpawn
{
	public PowerUpType defaultType;
	/// <summary>
	/// In spawnWaves, a positive value is the score at which upgradeType replaces defaultType, and
	/// zero disables the upgrade. In spawnAtScore, it is the score at which defaultType spawns.
	/// </summary>
	public int pointsToUpgrade;
	public PowerUpType upgradeType = PowerUpType.None;
	/// <summary>
	/// Delay before this item spawns, counted from the previous item's spawn, or from the group's
	/// start for the first item.
	/// </summary>
	public float spawnDelay = 1f;
}

[System.Serializable]
public class PowerUpSpawnGroup
{
	public PowerUpSpawn[] powerUps;
}


public class PowerUpSpawner : MonoBehaviour
{

	private const float SPAWN_HEIGHT = 1.5f;

	public Transform followerPrefab;


	public PowerUpSpawnGroup[] spawnWaves;
	/// <summary>
	/// Should be in rising pointsToUpgrade order, since only the entry at nextScoreSpawn is
	/// checked.
	/// </summary>
	public PowerUpSpawn[] spawnAtScore;


	[Header("PowerUp Prefabs")]
	public Transform miniHealth;
	public Transform smallHealth;
	public Transform bigHealth;
	public Transform missile;
	public Transform missileCrate;
	public Transform grenade;
	public Transform grenadeCrate;
	public Transform gun;
	public Transform sidearm;


    public float minSpeed = 25;
    public float maxSpeed = 35;
    public float spawnDistance = 300;

    private int currentSpawnGroup = 0;
    private int currentGroupPowerUp = 0;
    private bool spawning;

    private float nextSpawn;

	private int lastLaneUsed = 0;
	private int nextScoreSpawn = 0;

    private void OnEnable()
    {
        FMODMusicManager.onMarkerChanged += WaveStateChange;
    }

    private void OnDisable()
    {
        FMODMusicManager.onMarkerChanged -= WaveStateChange;
    }

	void Start ()
	{
		// Skips thresholds already reached, so starting with a high score does not release a burst
		// of pickups.
		while (spawnAtScore.Length > nextScoreSpawn && ScoreEvaluator.EnemyScore >= spawnAtScore[nextScoreSpawn].pointsToUpgrade)
		{
			nextScoreSpawn++;
		}
	}

	void Update ()
	{
		if (spawning && Time.time >= nextSpawn && currentGroupPowerUp < spawnWaves[currentSpawnGroup].powerUps.Length)
		{
			PowerUpSpawn spawnPower = spawnWaves[currentSpawnGroup].powerUps[currentGroupPowerUp];
			PowerUpType spawnType = spawnPower.defaultType;

			if (spawnPower.pointsToUpgrade <= ScoreEvaluator.EnemyScore && spawnPower.pointsToUpgrade > 0)
			{
				spawnType = spawnPower.upgradeType;
			}

			// None skips the spawn but still uses up the slot and its delay.
			if (spawnType != PowerUpType.None)
			{
				SpawnPowerUp(spawnType);
			}

			currentGroupPowerUp++;

			if (currentGroupPowerUp < spawnWaves[currentSpawnGroup].powerUps.Length)
			{
				nextSpawn = Time.time + spawnWaves[currentSpawnGroup].powerUps[currentGroupPowerUp].spawnDelay;
			}
		}

		// At most one score spawn per frame; thresholds crossed together are released on
		// successive frames.
		if (spawnAtScore.Length > nextScoreSpawn && ScoreEvaluator.EnemyScore >= spawnAtScore[nextScoreSpawn].pointsToUpgrade)
		{
			SpawnPowerUp(spawnAtScore[nextScoreSpawn].defaultType);
			nextScoreSpawn++;
		}
	}

	/// <summary>
	/// The pickup is parented under a new follower, which gets a random speed and starts
	/// spawnDistance ahead of the player. The pickup is then offset sideways into a lane at
	/// SPAWN_HEIGHT.
	/// </summary>
	public void SpawnPowerUp(PowerUpType powerUpType)
	{
		Transform spawn = Instantiate(followerPrefab);
		Transform powerUp = Instantiate(GetPowerUpPrefabByType(powerUpType), spawn);

		Follower followerComponent = spawn.GetComponent<Follower>();
		followerComponent.speed = Random.Range(minSpeed, maxSpeed);
		followerComponent.StartDistance = Player.DistanceOnPath + spawnDistance;

		powerUp.localPosition = new Vector3(GetTargetLaneOffset(), SPAWN_HEIGHT, 0);

		PowerUp powerUpComponent = powerUp.GetComponentInChildren<PowerUp>();
		powerUpComponent.type = powerUpType;
        powerUpComponent.AssignFollower(followerComponent);
	}

	private Transform GetPowerUpPrefabByType(PowerUpType powerUpType)
	{
		switch (powerUpType)
		{
			case PowerUpType.Grenade:
				return grenade;
			case PowerUpType.GrenadeLarge:
				return grenadeCrate;
			case PowerUpType.Missile:
				return missile;
			case PowerUpType.MissileLarge:
				return missileCrate;
			case PowerUpType.BigHealth:
				return bigHealth;
			case PowerUpType.MiniHealth:
				return miniHealth;
			case PowerUpType.SmallHealth:
				return smallHealth;
			case PowerUpType.MSpread:
			case PowerUpType.Twin:
			case PowerUpType.MLaser:
			case PowerUpType.Burster:
			case PowerUpType.MachineGun:
				return gun;
			case PowerUpType.SSpread:
			case PowerUpType.Flak:
			case PowerUpType.Handcannon:
			case PowerUpType.SLaser:
				return sidearm;
			default:
				// Types not listed, None included, fall back to the small health prefab.
				return smallHealth;
		}
	}

	/// <summary>
	/// Picks a random lane from 1 to Lanes. If it repeats the last lane, it shifts one lane up or
	/// down with wraparound. It then converts the lane to an offset from the road's centre: with 4
	/// lanes of width 3, lane 1 gives (1 - 2.5) * 3 = -4.5 and lane 4 gives 4.5.
	/// </summary>
	private float GetTargetLaneOffset()
	{
		bool bOffset = Random.Range(0, 2) < 1;

		int targetLane = Random.Range(0, IncrementalRoadMesh.Lanes) + 1;

		if (targetLane == lastLaneUsed)
		{
			if (bOffset)
			{
				targetLane++;
				if (targetLane > IncrementalRoadMesh.Lanes)
				{
					targetLane = 1;
				}
			}
			else
			{
				targetLane--;
				if (targetLane <= 0)
				{
					targetLane = IncrementalRoadMesh.Lanes;
				}
			}
		}

		lastLaneUsed = targetLane;

		return (targetLane - ((IncrementalRoadMesh.Lanes + 1f) / 2f)) * IncrementalRoadMesh.LaneWidth;
	}

	private void WaveStateChange(FMODMarker marker)
	{

		if (marker == FMODMarker.WaveA || marker == FMODMarker.LullB)
		{
			if (currentSpawnGroup < spawnWaves.Length)
			{
				spawning = true;

				// Reads the first item's delay, so each group needs at least one power-up.
				nextSpawn = Time.time + spawnWaves[currentSpawnGroup].powerUps[0].spawnDelay;
			}
		}
		else if (marker == FMODMarker.LullAEnd || marker == FMODMarker.LullBEnd)
		{
			// Items of the group that have not spawned yet are dropped when the lull ends.
			spawning = false;

			currentSpawnGroup++;
			currentGroupPowerUp = 0;
		}
	}
}

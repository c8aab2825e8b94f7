/*
 * Moves an assassin enemy that first drives as ordinary traffic and then switches into an attack
 * mode that shadows the player. In traffic mode it holds a random lane and speed, periodically
 * looks ahead for slower vehicles and either changes lane or matches their speed; WasAttacked, or
 * the player coming within enterAttackModeDistance, ends that mode once. In attack mode speed and
 * steering follow the same ahead/behind rules as the armed bike, but snap to full directions.
 * Broken wheels make sharp steering changes able to cost control for lostControlDuration, and zero
 * hit points send the vehicle off to one side.
 */
using UnityEngine;

public class AssassinMovement : EnemyMovement
{
	[Header("AI Variables")]
	[Tooltip("Maximum absolute value forwardDistance can have to indicate alongsidedness.")]
	public float maxAlongsidedness = 2f;
	[Tooltip("Minimum absolute value rightDistance can have to indicate we are clear of the player.")]
	public float sideClearance = 2f;
	[Tooltip("How far to lead the player for the purpose of determining alongsidedness.")]
	public float aheadOffset = 2.5f;
	[Tooltip("How far ahead of the player the drone tries to stay.")]
	public float leadDistance = 20f;
	[Tooltip("The closest the drone will get to the player without side clearance.")]
	public float tailgateDistance = 8f;
	[Tooltip("A higher value will cause the drone to ease into matching player speed more gradually.")]
	public float nearTargetEasing = 5f;
	[Tooltip("How far away from directly in front the drone tries to avoid.")]
	public float lateralAvoidMin = 2f;
	[Tooltip("How far towards directly in front the drone tries to stay.")]
	public float lateralAvoidMax = 4f;

	[Tooltip("Average speed when disguised as traffic.")]
	[Header("Traffic Mode Variables")]
	public float trafficAverageSpeed = 30f;
	public float trafficSpeedVariance = 5f;
	[Tooltip("How far ahead to look for other traffic to know whether to change lanes.")]
	public float trafficLookAheadDistance = 50f;
	[Tooltip("Minimum time between traffic look ahead checks.")]
	public float lookAheadInterval = 0.5f;
	public float enterAttackModeDistance = 50f;

	[Header("Tire Variables")]
	public float lostControlDuration = 1f;
	public float loseControlChancePerWheel = 0.25f;

	public TrailRenderer trailEffect;
	public AudioClip skidClip;

	private AudioSource moveAudio;
	private bool isSkidding;

	private AssassinAnimationController animController;
	private AssassinBehavior behavior;

	private float lateralMoveDirection;

	/// <summary>
	/// Count of broken wheels; raises the chance that a sharp turn loses control.
	/// </summary>
	private int wheelsBroken;
	/// <summary>
	/// Time.time until which steering decisions are frozen.
	/// </summary>
	private float controlLostUntil;

	private float trafficSpeed;
	private int trafficLane;
	/// <summary>
	/// Vehicle ahead whose speed is being matched; cleared each look-ahead and when it leaves the
	/// lane.
	/// </summary>
	private TrafficMovement matchingSpeedTarget;
	private float nextLookAhead;

	private bool inTrafficMode = true;
	private const float SIDE_LENGTH_CHECK = 10f;
	private const float MAX_OUTSIDE = 12f;

	private float LaneOffset
	{
		get
		{
			// Lanes are numbered from 1; e.g. with 3 lanes of width 4, lane 1 is at -4, lane 2 at
			// 0 and lane 3 at 4.
			return (trafficLane - (IncrementalRoadMesh.Lanes + 1) / 2f) * IncrementalRoadMesh.LaneWidth;
		}
	}

	private int CurrentLane
	{
		get
		{
			// Inverse of LaneOffset rounded to the nearest lane, e.g. x = -3.5 with the lanes
			// above gives 1.125, so lane 1.
			return Mathf.RoundToInt((transform.localPosition.x / IncrementalRoadMesh.LaneWidth) + (IncrementalRoadMesh.Lanes + 1) / 2f);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
	}

	protected override void Start()
	{
		base.Start();
	}

	protected override void Initialize()
	{
		// The initialized check guards the setup so WasAttacked can call it before Start without
		// repeating it.
		if (!initialized)
		{
			base.Initialize();
			animController = GetComponent<AssassinAnimationController>();
			moveAudio = GetComponent<AudioSource>();
			behavior = GetComponent<AssassinBehavior>();
			trafficSpeed = trafficAverageSpeed + Random.Range(-trafficSpeedVariance, trafficSpeedVariance);
			// The integer Random.Range excludes its upper bound, so this yields 1..Lanes.
			trafficLane = Random.Range(0, IncrementalRoadMesh.Lanes) + 1;
			if (trailEffect != null) { trailEffect.emitting = false; }
		}
	}

	protected override void Update()
	{
		base.Update();

		// Target speed is only updated while alive, so a destroyed assassin keeps its last target.
		if (behavior.HitPoints > 0f)
		{
			follower.TargetSpeed = GetSpeedTarget();
		}

		if (inTrafficMode && forwardDistance <= enterAttackModeDistance) { WasAttacked(); }

		Vector3 localVelocity = transform.InverseTransformDirection(rb.velocity);

		animController.AssignLateralMovement(localVelocity);

		// Skidding means sliding sideways faster than 2 units against the current steering; the
		// clip plays only when skidding starts.
		bool skidding = (localVelocity.x > 2f && lateralMoveDirection < 0f) ||
			(localVelocity.x < -2f && lateralMoveDirection > 0f);
		if (skidding && !isSkidding)
		{
			moveAudio.PlayOneShot(skidClip);
		}
		isSkidding = skidding;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		rb.AddForce(GetLateralForceDirection());
	}

	public void WasAttacked()
	{
		// Only the first call switches modes; later calls do nothing.
		if (inTrafficMode)
		{
			Initialize();
			inTrafficMode = false;
			if (trailEffect != null) { trailEffect.emitting = true; }
			animController.DeployWeapons();
			behavior.onEnterAttackMode?.Invoke();
		}
	}

	public void WheelBroken()
	{
		wheelsBroken++;
		controlLostUntil = Time.time + lostControlDuration;
	}

	private float GetSpeedTarget()
	{
		float target = follower.speed;
		bool hasSideClearance = Mathf.Abs(rightDistance) >= sideClearance;
		if (inTrafficMode)
		{
			if (matchingSpeedTarget != null && matchingSpeedTarget.gameObject.activeInHierarchy)
			{
				if (matchingSpeedTarget.CurrentLane != trafficLane) { matchingSpeedTarget = null; }
				else
				{
					//If it hasn't cleared the vehicle
					float distance = matchingSpeedTarget.DistanceOnPath - follower.DistanceOnPath - (SIDE_LENGTH_CHECK + matchingSpeedTarget.vehicleSideCheckLength) / 2f;
					if (distance < 35f)
					{
						// Below 35 the matched speed scales with the gap, e.g. 20 gives 20/35 ≈
						// 57% of its speed.
						return matchingSpeedTarget.CurrentSpeed * (distance / 35f);
					}
					else
					{
						return matchingSpeedTarget.CurrentSpeed;
					}
				}
			}
			return trafficSpeed;
		}

		if (forwardDistance > leadDistance)
		{
			target = Player.Follower.speed - ((forwardDistance - leadDistance) / nearTargetEasing);
		}
		else if (forwardDistance > 0f | hasSideClearance)
		{
			target = maxSpeed;
		}
		else if (forwardDistance > -tailgateDistance)
		{
			target = Player.Follower.speed + forwardDistance;
		}
		else
		{
			target = Player.Follower.speed - ((forwardDistance + tailgateDistance) / nearTargetEasing);
		}

		if (target > maxSpeed)
		{
			target = maxSpeed;
		}
		else if (target < minSpeed)
		{
			target = minSpeed;
		}

		return target;
	}

	private Vector3 GetLateralForceDirection()
	{
		float previousDir = lateralMoveDirection;

		// While control is lost the previous steering continues unchanged and no other decision is
		// made.
		if (Time.time <= controlLostUntil) { return CalculateLateralForce(lateralMoveDirection); }
		else if (!animController.InControl) { animController.InControl = true; }

		if (behavior.HitPoints <= 0f)
		{
			if (RoadCenterDistance > MAX_OUTSIDE || RoadCenterDistance < -MAX_OUTSIDE) { animController.Explode(); }

			// A dead assassin picks a side from rightDistance once and keeps drifting that way,
			// exploding past MAX_OUTSIDE.
			if (lateralMoveDirection == 0f) { lateralMoveDirection = rightDistance > 0f ? 1f : -1f; }
			return CalculateLateralForce(lateralMoveDirection);
		}

		if (inTrafficMode)
		{
			if (Time.time >= nextLookAhead)
			{
				nextLookAhead = Time.time + lookAheadInterval;
				matchingSpeedTarget = null;
				float current = follower.DistanceOnPath + transform.localPosition.z;
				TrafficInfo info = TrafficHandler.ClosestActiveVehicle(follower.gameObject, CurrentLane, current, current + trafficLookAheadDistance);
				// Only vehicles slower than this one matter; one pulling over or more than 10
				// slower is passed if a lane change works, otherwise followed.
				if (info != null && info.mover.CurrentSpeed < CurrentSpeed)
				{
					if (info.mover.PullingOver || info.mover.CurrentSpeed + SIDE_LENGTH_CHECK < CurrentSpeed)
					{
						if (!ChangeLane()) { matchingSpeedTarget = info.mover; }
					}
					else
					{
						matchingSpeedTarget = info.mover;
					}
				}
			}

			float diff = LaneOffset - transform.localPosition.x;
			// Within one unit of the lane centre steering is proportional, giving a soft stop;
			// farther out it is full.
			if (Mathf.Abs(diff) < 1f) { lateralMoveDirection = diff; }
			else { lateralMoveDirection = diff > 0 ? 1 : -1; }
		}
		else
		{
			if (Mathf.Abs(forwardDistance - aheadOffset) > maxAlongsidedness)
			{
				if (forwardDistance > 0f)
				{
					// Same decision order as the armed bike, but directions are set outright and
					// the road edge limit is the fixed MAX_OUTSIDE.
					if (RoadCenterDistance > MAX_OUTSIDE) { lateralMoveDirection = -1f; }
					else if (RoadCenterDistance < -MAX_OUTSIDE) { lateralMoveDirection = 1f; }
					else if (Mathf.Abs(rightDistance) < lateralAvoidMin)
					{
						lateralMoveDirection = rightDistance > 0f ? 1f : -1f;
					}
					else if (Mathf.Abs(rightDistance) > lateralAvoidMax)
					{
						lateralMoveDirection = rightDistance > 0f ? -1f : 1f;
					}
					else
					{
						lateralMoveDirection = 0f;
					}
				}
				else if (Mathf.Abs(rightDistance) >= sideClearance)
				{
					lateralMoveDirection = 0f;
				}
				else if (Mathf.Abs(Player.RoadCenterDistance) > CENTRAL_PASSING_DEADZONE)
				{
					if (Player.RoadCenterDistance < 0f)
					{
						lateralMoveDirection = 1f;
					}
					else
					{
						lateralMoveDirection = -1f;
					}
				}
				else
				{
					if (lateralMoveDirection == 0f)
					{
						if (Random.Range(-1f, 1f) < 0f) { lateralMoveDirection = -1f; }
						else { lateralMoveDirection = 1f; }
					}
				}
			}
			else
			{
				lateralMoveDirection = 0f;
			}
		}

		// Size of this step's steering change; e.g. 0 to 1 gives 1 and -1 to 1 gives 2.
		float turnResistance = Mathf.Abs(lateralMoveDirection - previousDir);
		// Chance is loseControlChancePerWheel to the power 1/wheelsBroken: 0.25 with one wheel,
		// 0.5 with two, about 0.63 with three.
		if (wheelsBroken > 0 && Time.time > controlLostUntil && turnResistance >= 1f && Random.Range(0f, 1f) <= Mathf.Pow(loseControlChancePerWheel, 1f / wheelsBroken))
		{
			animController.InControl = false;
			moveAudio.PlayOneShot(skidClip);
			behavior.TookDamage(1f);
			controlLostUntil = Time.time + lostControlDuration;
		}

		return CalculateLateralForce(lateralMoveDirection);
	}

	private bool ChangeLane()
	{
		//Check that can actually reach another lane
		float current = follower.DistanceOnPath + transform.localPosition.z;
		// A vehicle marked canBePassedUnder at this exact position blocks lane changes.
		TrafficInfo info = TrafficHandler.ClosestActiveVehicle(follower.gameObject, CurrentLane, current - .1f, current + .1f, false);
		if (info != null && info.mover.canBePassedUnder) { return false; }

		// A coin flip picks which side to try first; lane 1 and the last lane each have only one
		// side.
		if (Random.Range(0f, 1f) < .5f)
		{
			if (CurrentLane != 1 && SideClear())
			{
				trafficLane = CurrentLane - 1;
				return true;
			}
			else if (CurrentLane != IncrementalRoadMesh.Lanes && SideClear(true))
			{
				trafficLane = CurrentLane + 1;
				return true;
			}
		}
		else
		{
			if (CurrentLane != IncrementalRoadMesh.Lanes && SideClear(true))
			{
				trafficLane = CurrentLane + 1;
				return true;
			}
			else if (CurrentLane != 1 && SideClear())
			{
				trafficLane = CurrentLane - 1;
				return true;
			}
		}

		return false;
	}

	private bool SideClear(bool rightSide = false)
	{
		int lane = rightSide ? CurrentLane + 1 : CurrentLane - 1;
		float current = follower.DistanceOnPath + transform.localPosition.z;
		// The adjacent lane counts as clear when no active vehicle lies within 10 units before or
		// after this position.
		return TrafficHandler.ClosestActiveVehicle(follower.gameObject, lane, current - SIDE_LENGTH_CHECK, current + SIDE_LENGTH_CHECK, false) == null;
	}
}

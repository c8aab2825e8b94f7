/*
 * A trigger pad tied to a traffic follower. On the first touch by a hand or the player's
 * rigidbody, it scores through ScoreEvaluator.RushPadScore and grants rush through Slomo, then
 * deactivates itself. The rush is fullRushValue plus any side bonus for which a vehicle is found
 * in the neighbouring lane. Update also deactivates the pad when its vehicle pulls over or the
 * player passes too far beyond it. OnEnable resets the picked-up flag, so a reactivated pad works
 * again.
 */
using UnityEngine;

public class RushZone : MonoBehaviour
{
	/// <summary>
	/// With the follower at 200, the pad turns off once the player's path distance exceeds 210.
	/// </summary>
	const float MAX_BEHIND_DISTANCE = 10f;
	public float fullRushValue = 5f;
	public float pointValue = 10f;
	[Tooltip( "If true the full rush value is modified by player throttle when they pass through the zone.")]
	public bool throttled = true;
	public Follower follower;
	[Tooltip( "Grants this amount of bonus to full rush value if there is adjacent traffic on the left side.")]
	public float leftAdjacentBonus = 0f;
	[Tooltip( "Grants this amount of bonus to full rush value if there is adjacent traffic on the right side.")]
	public float rightAdjacentBonus = 0f;
	TrafficMovement mover;
	bool pickedUp;

	public AudioClip rushGainClip;

	void OnEnable()
	{
		pickedUp = false;
	}

	void Update()
	{
		// The despawn check runs only after AssignFollower has found a TrafficMovement among the
		// follower's children.
		if( mover != null )
		{
			if( mover.PullingOver || (Player.DistanceOnPath > follower.DistanceOnPath + MAX_BEHIND_DISTANCE) )
			{
				gameObject.SetActive( false );
			}
		}
	}

	public void AssignFollower( Follower relativeFollower )
	{
		follower = relativeFollower;
		mover = follower.gameObject.GetComponentInChildren<TrafficMovement>();
	}

	void OnTriggerEnter( Collider other )
	{
		if( !pickedUp )
		{
			if( (other.gameObject.tag == "Hand") || ( (other.attachedRigidbody != null) && (other.attachedRigidbody.tag == "Player") ) )
			{
				pickedUp = true;
				float rushAmount = fullRushValue;

				if( mover != null )
				{
					// Lanes are checked for a neighbour below 1 and above
					// IncrementalRoadMesh.Lanes. The search window is centred on the follower: at
					// distance 100 with a side-check length of 20, it covers 90 to 110.
					if( (leftAdjacentBonus > 0f) && (mover.CurrentLane > 1) &&
						(TrafficHandler.ClosestActiveVehicle( follower.gameObject, mover.CurrentLane - 1, 
							follower.DistanceOnPath - (mover.vehicleSideCheckLength/2), 
							follower.DistanceOnPath + (mover.vehicleSideCheckLength/2), false ) != null) )
					{
						rushAmount += leftAdjacentBonus;
					}

					if( (rightAdjacentBonus > 0f) && (mover.CurrentLane < IncrementalRoadMesh.Lanes) && 
						(TrafficHandler.ClosestActiveVehicle( follower.gameObject, mover.CurrentLane + 1, 
							follower.DistanceOnPath - (mover.vehicleSideCheckLength/2), 
							follower.DistanceOnPath + (mover.vehicleSideCheckLength/2), false ) != null) )
					{
						rushAmount += rightAdjacentBonus;
					}
				}

				if( pointValue > 0f )
				{
					// The score always includes both configured bonuses, whether or not adjacent
					// traffic was found, and RushPadScore also applies the combo multiplier and
					// extends the combo.
					ScoreEvaluator.RushPadScore( pointValue + leftAdjacentBonus + rightAdjacentBonus );
				}

				// With throttled set, the gain goes through Slomo's throttled variant, which the
				// tooltip ties to the player's throttle.
				if( throttled )
				{
					Slomo.instance.ThrottledInstantRushGain( rushAmount, rushGainClip );
				}
				else
				{
					Slomo.instance.InstantRushGain( rushAmount, rushGainClip );
				}

				gameObject.SetActive( false );
			}
		}
	}
}

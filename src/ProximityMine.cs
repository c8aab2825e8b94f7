/*
 * Runs a mine that falls, sticks to the road and then waits for the bike. The first collision with
 * a RoadChunk starts arming. Arming removes the Rigidbody, waits armingDelay, then parents the
 * mine to the hit collider, snaps it to the contact, shows the blinker and plays the attach sound.
 * Once armed, it explodes when the bike is within explodeProximity, or despawns when far away and
 * behind the bike.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;

public class ProximityMine : EnemyBehavior
{
	public float despawnDistance = 200f;

	public float explodeProximity = 3;
	public float explosionDamage = 25;
	public float armingDelay = 1;
	public AudioClip attachSound;

	public Transform explosionPrefab;
	public Transform destroyedPrefab;
	public GameObject blinker;
	[Tooltip("Designed to help keep an explosion visible when hitting the player.")]
	public int explosionAheadOffset = 5;

	private Rigidbody rb;
	private AudioSource mineAudio;
	private bool armed;
	private bool arming;

	public override void Start()
	{
		base.Start();
		rb = GetComponent<Rigidbody>();
		mineAudio = GetComponent<AudioSource>();
	}

	void FixedUpdate()
	{
		if (armed)
		{
			float sqrPDist = (Player.Bike.transform.position - transform.position).sqrMagnitude;
            // A positive value means the bike is ahead of the mine along the bike's heading.
            float zDist = Vector3.Dot(Player.Bike.transform.forward, Player.Bike.transform.position - transform.position);
			if (sqrPDist < (explodeProximity * explodeProximity))
			{
				Instantiate(explosionPrefab, transform.position + PlayerNextMove(explosionAheadOffset), transform.rotation);
				Vector3 impactNormal = transform.position - Player.Bike.transform.position;
				Player.Collision.DamagingHit(explosionDamage, impactNormal);
				Destroy(gameObject);
			} 
            else if (sqrPDist > (despawnDistance * despawnDistance) && zDist > 0) {
                Destroy(gameObject);
            }
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.tag == "RoadChunk" && !armed && !arming) {
			// The arming flag stops a second road collision during the delay from starting another
			// coroutine.
			arming = true;
			StartCoroutine(BeginArming(collision));
		}
	}

	public override void GotHit(HitData hitData)
	{
		base.GotHit(hitData);
	}

	public override void GotDestroyed()
	{
		base.GotDestroyed();
		Instantiate(destroyedPrefab, transform.position, Quaternion.identity);
		Destroy(gameObject);
	}

	private Vector3 PlayerNextMove(int movesAhead = 1)
	{
		return Player.Bike.transform.forward * Player.Follower.speed * Time.fixedDeltaTime * movesAhead;
	}

	private IEnumerator BeginArming(Collision collision)
	{
		if (rb != null)
		{
			// Removing the Rigidbody takes the mine out of physics so it can be fixed to the road.
			Destroy(rb);
		}

		yield return new WaitForSeconds(armingDelay);

		blinker.SetActive(true);

		mineAudio.PlayOneShot(attachSound);
		// Parenting to the hit collider makes the mine move with that road piece.
		transform.SetParent(collision.collider.transform);
		transform.position = collision.GetContact(0).point;
		// The contact normal becomes the mine's up, and the forward is made perpendicular to it by
		// the cross product.
		transform.rotation = Quaternion.LookRotation(Vector3.Cross(collision.GetContact(0).normal, transform.forward), collision.GetContact(0).normal);

		armed = true;
		arming = false;
	}

}

/*
 * Carries the details of one hit in a HitData object and passes it on through serializable
 * UnityEvents that can be wired in the Inspector. Hitable holds settings for each hit location and
 * forwards any HitData it is given to its onHit listeners, so the damage handling lives in those
 * listeners.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class HitData
{
	public float hitDamage;
	public Vector3 hitLocation;
	public Vector3 hitDirection;
	public GameObject hitSource;
	public Transform hitParticles;
	public Vector3 hitNormal;
	public Vector3 hitUp;
	public bool alwaysSticky;
	public bool weakpointHit;
	public bool swordHit;

	/// <summary>
	/// The normal and the up direction both default to world up when the caller has no surface
	/// information.
	/// </summary>
	public HitData(float damage, Vector3 location, Vector3 direction, GameObject source, Transform particles)
	{
		hitDamage = damage;
		hitLocation = location;
		hitDirection = direction;
		hitSource = source;
		hitParticles = particles;
		hitNormal = Vector3.up;
		hitUp = Vector3.up;
	}

	/// <summary>
	/// Only the up direction falls back to world up here.
	/// </summary>
	public HitData(float damage, Vector3 location, Vector3 direction, GameObject source, Transform particles, Vector3 normal)
    {
		hitDamage = damage;
		hitLocation = location;
		hitDirection = direction;
		hitSource = source;
		hitParticles = particles;
		hitNormal = normal;
		hitUp = Vector3.up;
	}

	public HitData(float damage, Vector3 location, Vector3 direction, GameObject source, Transform particles, Vector3 normal, Vector3 upDir)
    {
		hitDamage = damage;
		hitLocation = location;
		hitDirection = direction;
		hitSource = source;
		hitParticles = particles;
		hitNormal = normal;
		hitUp = upDir;
	}
}

[System.Serializable]
public class HitEvent : UnityEvent<HitData>
{

}

[System.Serializable]
public class BeingAimedAt : UnityEvent<bool>
{

}

public class Hitable : MonoBehaviour
{
	[Tooltip("Higher priority values will get hit first in the case of projectiles hitting multiple hitables simultaneously.")]
	public int priority = 1;
	[Tooltip("Modifies how much damage the sidearm does when hitting this location.")]
	public float sidearmDamageMultiplier = 1.0f;
	public bool isWeakpoint;
	public Transform hitParticlesSidearm;
	public Transform hitParticlesMainGun;
	public HitEvent onHit;
	public BeingAimedAt aimedAt;

	/// <summary>
	/// Does nothing when no event is assigned.
	/// </summary>
	public void PassedHit(HitData hitData)
    {
		if (onHit != null)
        {
			onHit.Invoke(hitData);
        }
    }
}

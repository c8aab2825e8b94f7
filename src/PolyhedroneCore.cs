/*
 * Adds two damage-driven reactions to a breakable core. percentileEvents fires once, when
 * HitPoints falls to the set fraction of breakableHitPoints; for example, 0.5 of 100 triggers at
 * 50. Each time the summed hit damage reaches damageToMove, mover.Phase3Move runs and the sum
 * resets.
 */
using UnityEngine;
using UnityEngine.Events;

public class PolyhedroneCore : Breakable
{
	public PolyhedroneMovement mover;
	
	public float damageToMove = 25;
	public UnityEvent percentileEvents;
	private bool eventTriggered;
	private float accumulatedDamage;

	[Range(0,1)]
	public float percentileEventTriggerAmount = 0.5f;
	
	protected override void Start()
	{
		base.Start();
	}

	public override void GotHit(HitData hitData)
	{
		base.GotHit(hitData);
		if (!eventTriggered && HitPoints <= (breakableHitPoints * percentileEventTriggerAmount))
		{
			eventTriggered = true;
			percentileEvents?.Invoke();
		}
		accumulatedDamage += hitData.hitDamage;
		if (accumulatedDamage >= damageToMove)
		{
			mover.Phase3Move();
			// Reset to zero, not reduced, so any excess is lost: hits of 20 and 10 against 25 move
			// once and leave 0, not 5.
			accumulatedDamage = 0;
		}
	}

	public override void GotDestroyed()
	{
		base.GotDestroyed();
	}
}

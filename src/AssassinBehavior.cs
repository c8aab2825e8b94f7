/*
 * Extends EnemyBehavior with one serialized UnityEvent, whose listeners can be bound in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.Events;

public class AssassinBehavior : EnemyBehavior
{
	[Tooltip("The actions that occur when the assassin drops its traffic disguise, such as unlocking its turrets.")]
	public UnityEvent onEnterAttackMode;
}

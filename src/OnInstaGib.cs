/*
 * Holds an Inspector-set event that InstaGibber invokes on collision.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnInstaGib : MonoBehaviour
{
	public UnityEvent onInstaGib;
}

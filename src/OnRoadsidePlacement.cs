/*
 * Exposes an inspector-configurable UnityEvent, onPlaced; this class never raises it itself.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnRoadsidePlacement : MonoBehaviour {
	public UnityEvent onPlaced;
}

/*
 * Reports this object's destruction to its assigned RoadsideRepeatedPlacement, if one is set.
 */
using UnityEngine;
using UnityEngine.Events;

public class NotifyRoadsideRemoval : MonoBehaviour {

	public RoadsideRepeatedPlacement Placer { get; set; }

	void OnDestroy() {
		Placer?.ObjectRemoved(gameObject);
	}

}

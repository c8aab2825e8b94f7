using UnityEngine;

public class StaticRushZoneRequester : MonoBehaviour
{
	public float rushValue = 5;
	public bool throttled = true;
	public GameObject vehicle;
	private RushZone zone;

	private void OnEnable()
	{
		RequestRushZone();
	}

	// Gets a rush zone to be part of the traffic routine, if the zone doesn't already exist;
	public void RequestRushZone()
	{
		// An existing zone is reused; a new one is requested only when none is held, and that
		// request can also return null.
		if (zone == null)
		{
			zone = TrafficRush.Instance.RequestRushZone(vehicle);
		}
		if (zone != null)
		{
			zone.gameObject.SetActive(true);
			zone.fullRushValue = rushValue;
			zone.throttled = throttled;
			// The settings are reapplied on every enable, so the adjacent bonuses are cleared each
			// time.
			zone.rightAdjacentBonus = 0;
			zone.leftAdjacentBonus = 0;
			// The zone is parented here and snapped onto this object.
			zone.gameObject.transform.SetParent(transform);
			zone.gameObject.transform.localPosition = Vector3.zero;
			zone.gameObject.transform.localRotation = Quaternion.identity;
		}
	}
}

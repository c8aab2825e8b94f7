/*
 * Activates this object when the meter reaches threshToEnable; any other threshold deactivates it
 * only when onlyEnabledOnThresh is set, and otherwise leaves it as it is.
 */
using UnityEngine;

public class EnableOnMeterThreshold : MonoBehaviour {
	[Tooltip("Going to this threshold enables the game object.")]
	public MeterThreshold threshToEnable = MeterThreshold.Normal;
	[Tooltip("If true the game object is disabled when leaving the above threshold.")]
	public bool onlyEnabledOnThresh;

	public void ThresholdChanged(MeterThreshold toThresh) {
		if (toThresh == threshToEnable) {
			gameObject.SetActive(true);
		} else {
			if (onlyEnabledOnThresh) {
				gameObject.SetActive(false);
			}
		}
	}
}

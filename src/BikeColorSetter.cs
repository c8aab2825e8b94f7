/*
 * Builds three colours from the saved RGB components in DataManager.saveData and assigns them to
 * every material in BikePropertySelector's primary, secondary and tertiary paint collections. This
 * runs in Awake, so the colours are applied before any Start; the three-component Color
 * constructor sets alpha to 1.
 */
using UnityEngine;

public class BikeColorSetter : MonoBehaviour {
	private void Awake() {
		var primaryCol = new Color(DataManager.saveData.primaryR, DataManager.saveData.primaryG, DataManager.saveData.primaryB);
		var secondaryCol = new Color(DataManager.saveData.secondaryR, DataManager.saveData.secondaryG, DataManager.saveData.secondaryB);
		var tertiaryCol = new Color(DataManager.saveData.tertiaryR, DataManager.saveData.tertiaryG, DataManager.saveData.tertiaryB);

		foreach (var m in BikePropertySelector.primaryPaints) {
			m.color = primaryCol;
		}
		foreach (var m in BikePropertySelector.secondaryPaints) {
			m.color = secondaryCol;
		}
		foreach (var m in BikePropertySelector.tertiaryPaints) {
			m.color = tertiaryCol;
		}
	}
}

/*
 * Shows the indicator only while the saved god mode flag is set.
 */
using UnityEngine;

public class GodModeButton : MonoBehaviour
{
	public GameObject onIndicator;

	private void Start()
	{
		SetOnIndicator();
	}

	public void SetOnIndicator()
	{
		onIndicator.SetActive(DataManager.saveData.godMode);
	}
}

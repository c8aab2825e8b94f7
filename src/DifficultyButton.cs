/*
 * Shows the indicator only while the saved easy mode flag is set.
 */
using UnityEngine;

public class DifficultyButton : MonoBehaviour
{
	public GameObject onIndicator;

	private void Start()
	{
		SetOnIndicator();
	}

	public void SetOnIndicator()
	{
		onIndicator.SetActive(DataManager.saveData.easyMode);
	}
}

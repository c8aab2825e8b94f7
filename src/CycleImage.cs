/*
 * Shows one child of ImageContainer at a time and steps forward or back through the children with
 * wraparound, hiding the current child before showing the new one.
 */
using UnityEngine;

public class CycleImage : MonoBehaviour
{
	private int currentBg;

	public Transform ImageContainer;

	private void Start()
	{
		ImageContainer.GetChild(currentBg).gameObject.SetActive(value: true);
	}

	public void OnNextBG()
	{
		ImageContainer.GetChild(currentBg).gameObject.SetActive(value: false);
		currentBg++;
		// With 3 children, stepping forward from index 2 wraps back to 0.
		if (currentBg >= ImageContainer.childCount)
		{
			currentBg = 0;
		}
		ImageContainer.GetChild(currentBg).gameObject.SetActive(value: true);
	}

	public void OnPrevBG()
	{
		ImageContainer.GetChild(currentBg).gameObject.SetActive(value: false);
		currentBg--;
		if (currentBg < 0)
		{
			currentBg = ImageContainer.childCount - 1;
		}
		ImageContainer.GetChild(currentBg).gameObject.SetActive(value: true);
	}
}

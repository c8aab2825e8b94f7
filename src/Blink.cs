/*
 * Fades the Image from its starting colour to black and back, each half of the cycle taking
 * blinkInterval seconds.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class Blink : MonoBehaviour {
	public float blinkInterval;

	private Image blinkingImage;
	private Color normalColor;

	private void Start() {
		blinkingImage = GetComponent<Image>();
		normalColor = blinkingImage.color;
	}

	private void Update() {
		// PingPong divided by the interval runs 0 to 1 to 0; with an interval of 0.5, time 0.75
		// gives 0.25 / 0.5 = 0.5.
		blinkingImage.color = Color.Lerp(normalColor, Color.black, Mathf.PingPong(Time.time, blinkInterval) / blinkInterval);
	}
}

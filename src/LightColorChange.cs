/*
 * Cycles the attached Light's hue continuously while keeping its saturation and value.
 */
using UnityEngine;

public class LightColorChange : MonoBehaviour
{
    public float rainbowColorSpeed = 0.35f;
    private Light light;

    // Use this for initialization
    void Start ()
    {
        light = GetComponent<Light>();
    }
	
    // Update is called once per frame
    void Update ()
    {
        float hue, saturation, value;
        Color.RGBToHSV(light.color, out hue, out saturation, out value);
        
        // Hue advances by rainbowColorSpeed per second and wraps at 1, so a speed of 0.35
        // completes a cycle in about 2.9 seconds.
        hue = Time.deltaTime * rainbowColorSpeed + hue;
        hue = hue % 1.0f;

        light.color = Color.HSVToRGB(hue, saturation, value);
	}
}

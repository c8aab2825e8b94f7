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
        float x, y, z;
        Color.RGBToHSV(light.color, out x, out y, out z);
        
        // Hue moves forward by rainbowColorSpeed per second and wraps at 1; saturation and value
        // stay the same.
        x = Time.deltaTime * rainbowColorSpeed + x;
        x = x % 1.0f;

        light.color = Color.HSVToRGB(x, y, z);
	}
}

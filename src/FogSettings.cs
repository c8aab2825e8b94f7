/*
 * Public methods that switch scene fog on with a fixed colour, or off with the colour reset to
 * black.
 */
using UnityEngine;

public class FogSettings : MonoBehaviour
{
    public void FogBlue() {
        RenderSettings.fogColor = new Color(0.2f, 0.784f, 0f, 1f);
        RenderSettings.fog = true;
    }

    public void FogOff() {
        RenderSettings.fogColor = Color.black;
        RenderSettings.fog = false;
    }
}

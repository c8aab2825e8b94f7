/*
 * Colours the dashboard material and every menu material from a saved choice, where a dashColor of
 * -1 means a hue that cycles over time. NextColor steps through colorChoices and saves.
 * TriggerWarningLights, whose signature fits MeterThresholdCrossEvent, switches to a blinking
 * warning colour in the Critical band and restores the chosen colour for any other band.
 */
using UnityEngine;
using UnityEngine.UI;

public class OverlayUI : MonoBehaviour
{
    public Color[] colorChoices;
    public Color warningColor;
    public Material[] menuMaterials;
    public float rainbowColorSpeed = 0.1f;
    public float warningBlinkInterval = .5f;

    private bool inWarning;
    private Material uiMat;

    private void Start()
    {
        uiMat = GetComponent<Image>().material;
        if (DataManager.saveData.dashColor >= 0)
        {
            uiMat.color = colorChoices[DataManager.saveData.dashColor];
        }
        else
        {
            uiMat.color = Color.red;
        }
        foreach (Material m in menuMaterials)
        {
            m.color = uiMat.color;
        }
    }

    private void Update()
    {
        if(inWarning)
        {
            uiMat.color = Color.Lerp(warningColor, Color.white, Mathf.PingPong(Time.time, warningBlinkInterval) / warningBlinkInterval);
        }
        else if (DataManager.saveData.dashColor < 0)
        {
            float H, S, V;
            Color.RGBToHSV(uiMat.color, out H, out S, out V);
            // The hue advances by deltaTime times the speed. When timeScale is 0, deltaTime is 0,
            // so unscaled time keeps the cycle moving. H %= 1 wraps the hue back into 0..1.
            H += (Time.deltaTime * rainbowColorSpeed);
            if (Time.timeScale == 0)
            {
                H += (Time.unscaledDeltaTime * rainbowColorSpeed);
            }
            H %= 1;
            uiMat.color = Color.HSVToRGB(H, S, V);
            foreach (Material m in menuMaterials)
            {
                m.color = Color.HSVToRGB(H, S, V);
            }
        }
    }

    public void NextColor()
    {
        // With three choices the index goes 0, 1, 2, then -1 (cycling hue), then back to 0. At -1
        // nothing is assigned here, because Update takes over.
        DataManager.saveData.dashColor++;
        if (DataManager.saveData.dashColor >= colorChoices.Length)
        {
            DataManager.saveData.dashColor = -1;
        }
        if (DataManager.saveData.dashColor >= 0)
        {
            foreach (Material m in menuMaterials)
            {
                m.color = colorChoices[DataManager.saveData.dashColor];
            }
            // During a warning only the menus change colour. The dash keeps blinking until
            // TriggerWarningLights restores the chosen colour.
            if(!inWarning)
            {
                uiMat.color = colorChoices[DataManager.saveData.dashColor];
            }
        }

        DataManager.Save();
    }

    public void TriggerWarningLights(MeterThreshold thresh)
    {
        if(thresh == MeterThreshold.Critical)
        {
            inWarning = true;
            uiMat.color = warningColor;
        }
        else
        {
            inWarning = false;
            if (DataManager.saveData.dashColor >= 0)
            {
                uiMat.color = colorChoices[DataManager.saveData.dashColor];
            }
        }
    }
}

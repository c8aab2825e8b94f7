/*
 * Lets the player pick three bike paint colours with hue, saturation and value sliders, previews
 * them on display and spray materials, and commits them to every loaded bike paint material and to
 * the save data. Awake seeds the three primed colours from DataManager.saveData, loads the shared
 * paint material lists once, moves the sliders to match and applies the colours. Slider handlers
 * change one H, S or V component, rebuild that layer's primed colour and refresh only the
 * previews. EngageSprayer starts the spray animation, and ApplySprayColoring writes the primed
 * colours into the paint lists and saves them.
 */
using System.Collections.Generic;
using UnityEngine;

public class BikePropertySelector : MonoBehaviour
{
    public Animator sprayerAnimator;
    public InteractableSlider primaryHueSlider;
    public InteractableSlider primarySatSlider;
    public InteractableSlider primaryValSlider;

    public InteractableSlider secondaryHueSlider;
    public InteractableSlider secondarySatSlider;
    public InteractableSlider secondaryValSlider;

    public InteractableSlider tertiaryHueSlider;
    public InteractableSlider tertiarySatSlider;
    public InteractableSlider tertiaryValSlider;

    public Material primaryDisplay;
    public Material primarySpray;

    public Material secondaryDisplay;
    public Material secondarySpray;

    public Material tertiaryDisplay;

    public string primaryPaintFolder;
    public string secondaryPaintFolder;
    public string tertiaryPaintFolder;

    /// <summary>
    /// These are chosen but not yet committed colours, and they are the single source that
    /// previews, paint materials and save data are all written from.
    /// </summary>
    private Color primedPrimary;
    private Color primedSecondary;
    private Color primedTertiary;

    /// <summary>
    /// Cached HSV components per layer let one slider change its component while the other two keep
    /// their last values; SetSliderPositions overwrites them from the primed colours.
    /// </summary>
    private float primH = 0.0f;
    private float primS = 0.0f;
    private float primV = 0.0f;

    private float secH = 0.0f;
    private float secS = 0.0f;
    private float secV = 0.0f;

    private float terH = 0.0f;
    private float terS = 0.0f;
    private float terV = 0.0f;

    /// <summary>
    /// Because the flag and lists are static, the first instance fills the lists and every later
    /// instance shares them for the rest of the run; later instances' folder fields are never read.
    /// </summary>
    private static bool loadedMaterials = false;
    public static List<Material> primaryPaints = new List<Material>();
    public static List<Material> secondaryPaints = new List<Material>();
    public static List<Material> tertiaryPaints = new List<Material>();

    /// <summary>
    /// Scratch holder for Resources.LoadAll results, reused for each of the three folders.
    /// </summary>
    private Object[] resourceList;

    void Awake()
    {
        // Rebuilt from the stored RGB floats; the three-argument Color constructor sets alpha to
        // 1.
        primedPrimary = new Color(DataManager.saveData.primaryR, DataManager.saveData.primaryG, DataManager.saveData.primaryB);
        primedSecondary = new Color(DataManager.saveData.secondaryR, DataManager.saveData.secondaryG, DataManager.saveData.secondaryB);
        primedTertiary = new Color(DataManager.saveData.tertiaryR, DataManager.saveData.tertiaryG, DataManager.saveData.tertiaryB);

        // Order matters: the lists must be filled before SetMaterialColors iterates them, and the
        // sliders read the primed colours set just above. The default SetMaterialColors call
        // recolours all layers and saves.
        LoadBikeMaterialsFromFile();
        SetSliderPositions();
        SetMaterialColors();
    }

    /// <summary>
    /// Slider callbacks pass a Vector2 whose y holds the value, matching how SetSliderPositions
    /// feeds positions back as (0, value). Primary handlers rely on the default layer 1.
    /// </summary>
    public void PrimaryHueChanged(Vector2 sliderVal)
    {
        HueSliderChanged(sliderVal.y);
    }

    public void PrimarySatChanged(Vector2 sliderVal)
    {
        SatSliderChanged(sliderVal.y);
    }

    public void PrimaryValChanged(Vector2 sliderVal)
    {
        ValSliderChanged(sliderVal.y);
    }

    public void SecondaryHueChanged(Vector2 sliderVal)
    {
        HueSliderChanged(sliderVal.y, 2);
    }

    public void SecondarySatChanged(Vector2 sliderVal)
    {
        SatSliderChanged(sliderVal.y, 2);
    }

    public void SecondaryValChanged(Vector2 sliderVal)
    {
        ValSliderChanged(sliderVal.y, 2);
    }

    public void TertiaryHueChanged(Vector2 sliderVal)
    {
        HueSliderChanged(sliderVal.y, 3);
    }

    public void TertiarySatChanged(Vector2 sliderVal)
    {
        SatSliderChanged(sliderVal.y, 3);
    }

    public void TertiaryValChanged(Vector2 sliderVal)
    {
        ValSliderChanged(sliderVal.y, 3);
    }

    /// <summary>
    /// Defaults are only previewed (setDisplayOnly true), so paint materials and save data keep the
    /// old colours until a spray commits them. For example, the secondary (0.5377, 0, 0) reaches
    /// the sliders as H 0, S 1, V 0.5377.
    /// </summary>
    public void ResetToDefaultColors()
    {
        primedPrimary = new Color(0.6037f, 0.6037f, 0.6037f);
        primedSecondary = new Color(0.5377f, 0.0f, 0.0f);
        primedTertiary = new Color(1.0f, 0.6023f, 0.0f);

        SetSliderPositions();
        SetMaterialColors(0, true);
    }

    /// <summary>
    /// A layer below 2 updates the primary, 0 updates all three with the same hue, and 2 or 3
    /// update secondary or tertiary. Each branch refreshes previews only, never the paint lists or
    /// save data.
    /// </summary>
    private void HueSliderChanged(float newHue, int paintLayer = 1)
    {
        if(paintLayer < 2)
        {
            primH = newHue;
            primedPrimary = Color.HSVToRGB(newHue, primS, primV);
            SetMaterialColors(1, true);
        }

        if (paintLayer == 2 || paintLayer == 0)
        {
            secH = newHue;
            primedSecondary = Color.HSVToRGB(newHue, secS, secV);
            SetMaterialColors(2, true);
        }

        if (paintLayer == 3 || paintLayer == 0)
        {
            terH = newHue;
            primedTertiary = Color.HSVToRGB(newHue, terS, terV);
            SetMaterialColors(3, true);
        }
    }

    /// <summary>
    /// Uses the same layer selection as HueSliderChanged, replacing saturation while keeping the
    /// cached hue and value of that layer.
    /// </summary>
    private void SatSliderChanged(float newSat, int paintLayer = 1)
    {
        if (paintLayer < 2)
        {
            primS = newSat;
            primedPrimary = Color.HSVToRGB(primH, newSat, primV);
            SetMaterialColors(1, true);
        }

        if (paintLayer == 2 || paintLayer == 0)
        {
            secS = newSat;
            primedSecondary = Color.HSVToRGB(secH, newSat, secV);
            SetMaterialColors(2, true);
        }

        if (paintLayer == 3 || paintLayer == 0)
        {
            terS = newSat;
            primedTertiary = Color.HSVToRGB(terH, newSat, terV);
            SetMaterialColors(3, true);
        }
    }

    /// <summary>
    /// Uses the same layer selection as HueSliderChanged, replacing value while keeping the cached
    /// hue and saturation of that layer.
    /// </summary>
    private void ValSliderChanged(float newVal, int paintLayer = 1)
    {
        if (paintLayer < 2)
        {
            primV = newVal;
            primedPrimary = Color.HSVToRGB(primH, primS, newVal);
            SetMaterialColors(1, true);
        }

        if (paintLayer == 2 || paintLayer == 0)
        {
            secV = newVal;
            primedSecondary = Color.HSVToRGB(secH, secS, newVal);
            SetMaterialColors(2, true);
        }

        if (paintLayer == 3 || paintLayer == 0)
        {
            terV = newVal;
            primedTertiary = Color.HSVToRGB(terH, terS, newVal);
            SetMaterialColors(3, true);
        }
    }

    /// <summary>
    /// Sprays only when at least one primed colour differs from the colour of the first material in
    /// its list, so an unchanged choice triggers nothing and unlocks nothing. Each list must hold
    /// at least one material for the index 0 lookups.
    /// </summary>
    public void EngageSprayer()
    {
        if(primedPrimary != primaryPaints[0].color || primedSecondary != secondaryPaints[0].color || primedTertiary != tertiaryPaints[0].color)
        {
            //Set colors on sprayer material.
            primarySpray.SetColor("_TintColor", primedPrimary);
            // Only primary and secondary have spray materials; the tertiary colour appears on its
            // display material alone.
            secondarySpray.SetColor("_TintColor", primedSecondary);

            //Trigger the animation to spray colors into bike textures.
            //This animation calls functions to actually do that.
            sprayerAnimator.SetTrigger("Spray");
            AchievementManager.Unlock("customized");
        }
    }

    /// <summary>
    /// The default arguments (layer 0, not display-only) commit all three primed colours to the
    /// paint lists and write them to save data.
    /// </summary>
    public void ApplySprayColoring()
    {
        SetMaterialColors();
    }

    /// <summary>
    /// Each primed colour is converted back to HSV into the cached fields, so later slider edits
    /// build from it. A grey such as (0.6037, 0.6037, 0.6037) has no hue, so hue and saturation
    /// come out 0 and only the value slider moves.
    /// </summary>
    private void SetSliderPositions()
    {
        Color.RGBToHSV(primedPrimary, out primH, out primS, out primV);
        primaryHueSlider.SetSliderPositionFromNormal(new Vector2(0.0f, primH));
        primarySatSlider.SetSliderPositionFromNormal(new Vector2(0.0f, primS));
        primaryValSlider.SetSliderPositionFromNormal(new Vector2(0.0f, primV));

        Color.RGBToHSV(primedSecondary, out secH, out secS, out secV);
        secondaryHueSlider.SetSliderPositionFromNormal(new Vector2(0.0f, secH));
        secondarySatSlider.SetSliderPositionFromNormal(new Vector2(0.0f, secS));
        secondaryValSlider.SetSliderPositionFromNormal(new Vector2(0.0f, secV));

        Color.RGBToHSV(primedTertiary, out terH, out terS, out terV);
        tertiaryHueSlider.SetSliderPositionFromNormal(new Vector2(0.0f, terH));
        tertiarySatSlider.SetSliderPositionFromNormal(new Vector2(0.0f, terS));
        tertiaryValSlider.SetSliderPositionFromNormal(new Vector2(0.0f, terV));
    }

    /// <summary>
    /// Layers are picked as in the slider handlers: 0 means all, below 2 includes the primary, 2 is
    /// secondary and 3 is tertiary. Spray materials get both their main colour and _TintColor. With
    /// setDisplayOnly false, the chosen lists are recoloured and then all three primed colours are
    /// saved, even for layers that were not recoloured.
    /// </summary>
    public void SetMaterialColors(int paintLayer = 0, bool setDisplayOnly = false)
    {
        if(paintLayer < 2)
        {
            primaryDisplay.color = primedPrimary;
            primarySpray.color = primedPrimary;
            primarySpray.SetColor("_TintColor", primedPrimary);
        }
        if (paintLayer == 2 || paintLayer == 0)
        {
            secondaryDisplay.color = primedSecondary;
            secondarySpray.color = primedSecondary;
            secondarySpray.SetColor("_TintColor", primedSecondary);
        }
        if (paintLayer == 3 || paintLayer == 0)
        {
            tertiaryDisplay.color = primedTertiary;
        }

        if (!setDisplayOnly)
        {
            //Do the primary color first
            if (paintLayer < 2)
            {
                foreach (Material mat in primaryPaints)
                {
                    mat.color = primedPrimary;
                }
            }
            //Secondary color
            if (paintLayer == 2 || paintLayer == 0)
            {
                foreach (Material mat in secondaryPaints)
                {
                    mat.color = primedSecondary;
                }
            }
            //Tertiary color
            if (paintLayer == 3 || paintLayer == 0)
            {
                foreach (Material mat in tertiaryPaints)
                {
                    mat.color = primedTertiary;
                }
            }

            //Save primary color to save data
            DataManager.saveData.primaryR = primedPrimary.r;
            DataManager.saveData.primaryG = primedPrimary.g;
            DataManager.saveData.primaryB = primedPrimary.b;

            //Save secondary color to save data
            DataManager.saveData.secondaryR = primedSecondary.r;
            DataManager.saveData.secondaryG = primedSecondary.g;
            DataManager.saveData.secondaryB = primedSecondary.b;

            //Save tertiary color to save data
            DataManager.saveData.tertiaryR = primedTertiary.r;
            DataManager.saveData.tertiaryG = primedTertiary.g;
            DataManager.saveData.tertiaryB = primedTertiary.b;

            DataManager.Save();
        }
    }

    /// <summary>
    /// A null or empty folder name leaves that list empty. Otherwise every non-null Material found
    /// under the path is appended in the order Resources.LoadAll returns.
    /// </summary>
    private void LoadBikeMaterialsFromFile()
    {
        if(loadedMaterials)
        {
            return;
        }

        if(!string.IsNullOrEmpty(primaryPaintFolder))
        {
            resourceList = Resources.LoadAll(primaryPaintFolder, typeof(Material));
            foreach (Object mat in resourceList)
            {
                if(mat != null)
                {
                    primaryPaints.Add((Material)mat);
                }
            }
        }
        
        if(!string.IsNullOrEmpty(secondaryPaintFolder))
        {
            resourceList = Resources.LoadAll(secondaryPaintFolder, typeof(Material));
            foreach (Object mat in resourceList)
            {
                if (mat != null)
                {
                    secondaryPaints.Add((Material)mat);
                }
            }
        }

        if(!string.IsNullOrEmpty(tertiaryPaintFolder))
        {
            resourceList = Resources.LoadAll(tertiaryPaintFolder, typeof(Material));           
            foreach (Object mat in resourceList)
            {
                if (mat != null)
                {
                    tertiaryPaints.Add((Material)mat);
                }
            }
        }
       

        // The flag is set even when every folder was empty, so no later instance retries the load.
        loadedMaterials = true;
    }

}

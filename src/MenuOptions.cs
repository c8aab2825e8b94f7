/*
 * Drives an options menu whose buttons step settings up and down and persist every change to
 * DataManager.saveData through DataManager.Save. Height, lean, music, SFX and vignette are each
 * held as an integer display step from 0 to DISPLAY_MAX. GetTrueValueFromDisplay maps a step
 * linearly onto a range set in the inspector, and GetDisplayValueFromTrue maps a real value back
 * to a step. GetInitialValues runs on enable and on start: it turns the saved real values back
 * into steps, applies values to the scene and fills the labels. Hand rotation and offset edits all
 * go through SetHandType, which treats index 0 as the editable custom slot and the other indexes
 * as fixed tables that overwrite the saved values.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuOptions : MonoBehaviour
{
    /// <summary>
    /// Immutable preset holding grip rotations in whole degrees and positional offsets for both
    /// hands, plus the label shown in handTypeDisplay.
    /// </summary>
    private class HandType
    {
        public readonly string Name;
        public readonly Vector3Int LeftHandRotation;
        public readonly Vector3Int RightHandRotation;
        public readonly Vector3 LeftHandOffset;
        public readonly Vector3 RightHandOffset;
        public HandType(string name, Vector3Int lhRot, Vector3Int rhRot, Vector3 lhOffset, Vector3 rhOffset)
        {
            Name = name;
            LeftHandRotation = lhRot;
            RightHandRotation = rhRot;
            LeftHandOffset = lhOffset;
            RightHandOffset = rhOffset;
        }
    }

    /// <summary>
    /// Every stepped setting is shown as an integer 0..DISPLAY_MAX.
    /// </summary>
    private const int DISPLAY_MAX = 10;

    /// <summary>
    /// Each range below gives the real values that the display step is mapped onto: x at step 0 and
    /// y at step DISPLAY_MAX. x and y must differ, because both conversions divide by y - x.
    /// </summary>
    [Header("Height Adjustment Variables")]
    public Vector2 heightRange;
    /// <summary>
    /// Its local Y position is the applied height; GetInitialValues and IncrementHeight overwrite
    /// only Y and keep X and Z.
    /// </summary>
    public Transform trackingSpace;
    public Text heightDisplay;

    [Header("Lean Intensity Variables")]
    public Vector2 leanRange;
    public Text leanDisplay;

    [Header("SFX Volume Variables")]
    public Vector2 sfxVolumeRange;
    public Text sfxVolumeDisplay;

    [Header("Music Volume Variables")]
    public Vector2 musicVolumeRange;
    public Text musicVolumeDisplay;

    [Header("Vignette Opacity Variables")]
    public Vector2 vignetteOpacityRange;
    public Text vignetteOpacityDisplay;

    /// <summary>
    /// highestLanguageId is the top of the inclusive id range 0..highestLanguageId that
    /// ScrollLanguage wraps through.
    /// </summary>
    [Header("Language Variables")]
    public int highestLanguageId;
    public Text languageDisplayCode;

    [Header("Hand Options")]
    public int handTypeValue;
    public Text handTypeDisplay;
    public Text lhxRotationDisplay;
    public Text lhyRotationDisplay;
    public Text lhzRotationDisplay;
    public Text rhxRotationDisplay;
    public Text rhyRotationDisplay;
    public Text rhzRotationDisplay;

    public Text lhxOffsetDisplay;
    public Text lhyOffsetDisplay;
    public Text lhzOffsetDisplay;
    public Text rhxOffsetDisplay;
    public Text rhyOffsetDisplay;
    public Text rhzOffsetDisplay;

    /// <summary>
    /// Entry 0 must stay the custom slot: SetHandType uses index 0 to mean the player's own saved
    /// values and reads only its Name. Entries above 0 are copied over the saved rotations and
    /// offsets when they are selected.
    /// </summary>
    private readonly HandType[] handTypes = new HandType[]
    {
        new HandType(
            "Custom",
            Vector3Int.zero, // Left-Hand Rotation
            Vector3Int.zero, // Right-Hand Rotation
            Vector3.zero, // Left-Hand Offset
            Vector3.zero // Right-Hand Offset
            ),

        new HandType(
            "Preset A",
            new Vector3Int(180, 300, 270), // Left-Hand Rotation
            new Vector3Int(0, 300, 90), // Right-Hand Rotation
            Vector3.zero, // Left-Hand Offset
            Vector3.zero // Right-Hand Offset
            ),

        new HandType(
            "Preset B",
            new Vector3Int(0, 90, 90), // Left-Hand Rotation
            new Vector3Int(0, 270, 90), // Right-Hand Rotation
            Vector3.zero, // Left-Hand Offset
            Vector3.zero // Right-Hand Offset
            ),
    };

    /// <summary>
    /// Current display steps. Each is clamped to 0..DISPLAY_MAX by its Increment method and rebuilt
    /// from the save in GetInitialValues. The Increment methods derive the applied real value from
    /// these, so GetInitialValues must have run before any of them.
    /// </summary>
    private int heightNormalized;
    private int leanNormalized;
    private int sfxVolNormalized;
    private int musicVolNormalized;
    private int vignetteNormalized;

    /// <summary>
    /// Unity calls OnEnable before Start, so on first activation the initial values load twice.
    /// Each later re-enable reloads the labels and scene settings from the save.
    /// </summary>
    private void OnEnable() {
        GetInitialValues();
    }

    private void Start() {
        GetInitialValues();
    }

    /// <summary>
    /// Restores every setting from the save. For each one it converts the stored real value to a
    /// display step, applies a value to the scene, then writes the step to its label. It ends with
    /// SetHandType, which also calls DataManager.Save.
    /// </summary>
    private void GetInitialValues()
    {
        // Example with heightRange (0, 2) and a saved offset of 0.55: 10 * 0.55 / 2 = 2.75 rounds
        // to step 3. The tracking space below still gets the raw 0.55, not the stepped 0.6.
        heightNormalized = GetDisplayValueFromTrue(DataManager.saveData.heightOffset, heightRange.x, heightRange.y);
        // Adjust tracking space height.
        trackingSpace.localPosition = new Vector3(
            trackingSpace.localPosition.x,
            DataManager.saveData.heightOffset,
            trackingSpace.localPosition.z
            );
        heightDisplay.text = heightNormalized.ToString();

        leanNormalized = GetDisplayValueFromTrue(DataManager.saveData.headLeanIntensity, leanRange.x, leanRange.y);
        // Unlike the other settings, lean is applied from the rounded step, so a saved value
        // between steps is snapped. With leanRange (0, 1), a saved 0.37 becomes step 4 and an
        // applied intensity of 0.4.
        Player.Mover.cameraLateralLeanIntensity = GetTrueValueFromDisplay(leanNormalized, leanRange.x, leanRange.y);
        leanDisplay.text = leanNormalized.ToString();

        musicVolNormalized = GetDisplayValueFromTrue(DataManager.saveData.musicVolumeLevel, musicVolumeRange.x, musicVolumeRange.y);
        MasterAudioController.FMODManager.SetMusicVolume(DataManager.saveData.musicVolumeLevel);
        musicVolumeDisplay.text = musicVolNormalized.ToString();

        sfxVolNormalized = GetDisplayValueFromTrue(DataManager.saveData.sfxVolumeLevel, sfxVolumeRange.x, sfxVolumeRange.y);
        // The saved SFX level is applied as it is, including the -80 that IncrementSFXVolume
        // stores at step 0. If -80 lies below sfxVolumeRange.x, its step clamps to 0.
        MasterAudioController.MasterAudioLevel = DataManager.saveData.sfxVolumeLevel;
        sfxVolumeDisplay.text = sfxVolNormalized.ToString();

        vignetteNormalized = GetDisplayValueFromTrue(DataManager.saveData.vignette, vignetteOpacityRange.x, vignetteOpacityRange.y);
        Player.VignetteOpacity = DataManager.saveData.vignette;
        vignetteOpacityDisplay.text = vignetteNormalized.ToString();

        SetLanguageDisplay();
        
        // No reset flag is passed, so a saved type 0 shows the stored custom rotations and offsets
        // untouched, while a saved preset copies its table into the save again.
        SetHandType(DataManager.saveData.handType);
    }

    /// <summary>
    /// Selects a hand preset by index, wrapping out-of-range values, then stores the choice, saves
    /// it and shows the values in effect. For a preset those values are copied from handTypes. For
    /// 0 they are whatever the save holds, zeroed first only when reset is true.
    /// </summary>
    private void SetHandType(int type, bool reset = false) {
        // With 3 presets this wraps one cycle past either end: 3 -> 0 and -1 -> 2. It stays in
        // range only for type >= -handTypes.Length, because a smaller type leaves a negative
        // remainder.
        handTypeValue = (type + handTypes.Length) % handTypes.Length;
        HandType hand = handTypes[handTypeValue];
        handTypeDisplay.text = hand.Name;
        DataManager.saveData.handType = handTypeValue;
        DataManager.Save();
        // Presets overwrite the saved hand values, so a later per-axis edit starts from the
        // preset's numbers and switches the selection to custom.
        if (handTypeValue > 0) {

            DataManager.saveData.leftHandXRotation = hand.LeftHandRotation.x;
            DataManager.saveData.leftHandYRotation = hand.LeftHandRotation.y;
            DataManager.saveData.leftHandZRotation = hand.LeftHandRotation.z;
            DataManager.saveData.rightHandXRotation = hand.RightHandRotation.x;
            DataManager.saveData.rightHandYRotation = hand.RightHandRotation.y;
            DataManager.saveData.rightHandZRotation = hand.RightHandRotation.z;

            DataManager.saveData.leftHandXOffset = hand.LeftHandOffset.x;
            DataManager.saveData.leftHandYOffset = hand.LeftHandOffset.y;
            DataManager.saveData.leftHandZOffset = hand.LeftHandOffset.z;
            DataManager.saveData.rightHandXOffset = hand.RightHandOffset.x;
            DataManager.saveData.rightHandYOffset = hand.RightHandOffset.y;
            DataManager.saveData.rightHandZOffset = hand.RightHandOffset.z;


            // Saved a second time because the first Save ran before these hand values were copied
            // in.
            DataManager.Save();

            lhxRotationDisplay.text = hand.LeftHandRotation.x.ToString();
            lhyRotationDisplay.text = hand.LeftHandRotation.y.ToString();
            lhzRotationDisplay.text = hand.LeftHandRotation.z.ToString();
            rhxRotationDisplay.text = hand.RightHandRotation.x.ToString();
            rhyRotationDisplay.text = hand.RightHandRotation.y.ToString();
            rhzRotationDisplay.text = hand.RightHandRotation.z.ToString();

            // Offsets are shown with three decimals, so 0.1 appears as 0.100; rotations are whole
            // numbers and show without decimals.
            lhxOffsetDisplay.text = hand.LeftHandOffset.x.ToString("0.000");
            lhyOffsetDisplay.text = hand.LeftHandOffset.y.ToString("0.000");
            lhzOffsetDisplay.text = hand.LeftHandOffset.z.ToString("0.000");
            rhxOffsetDisplay.text = hand.RightHandOffset.x.ToString("0.000");
            rhyOffsetDisplay.text = hand.RightHandOffset.y.ToString("0.000");
            rhzOffsetDisplay.text = hand.RightHandOffset.z.ToString("0.000");
        }
        else {
            // Only IncrementHandType passes reset, so cycling onto Custom from the menu clears the
            // custom values. The per-axis edits call SetHandType(0) without it and keep the value
            // they just wrote.
            if (reset) {
                DataManager.saveData.leftHandXRotation = 0;
                DataManager.saveData.leftHandYRotation = 0;
                DataManager.saveData.leftHandZRotation = 0;
                DataManager.saveData.rightHandXRotation = 0;
                DataManager.saveData.rightHandYRotation = 0;
                DataManager.saveData.rightHandZRotation = 0;

                DataManager.saveData.leftHandXOffset = 0f;
                DataManager.saveData.leftHandYOffset = 0f;
                DataManager.saveData.leftHandZOffset = 0f;
                DataManager.saveData.rightHandXOffset = 0f;
                DataManager.saveData.rightHandYOffset = 0f;
                DataManager.saveData.rightHandZOffset = 0f;


                DataManager.Save();
            }
            // The labels read back from the save, so they show the values just edited or just
            // zeroed.
            lhxRotationDisplay.text = DataManager.saveData.leftHandXRotation.ToString();
            lhyRotationDisplay.text = DataManager.saveData.leftHandYRotation.ToString();
            lhzRotationDisplay.text = DataManager.saveData.leftHandZRotation.ToString();
            rhxRotationDisplay.text = DataManager.saveData.rightHandXRotation.ToString();
            rhyRotationDisplay.text = DataManager.saveData.rightHandYRotation.ToString();
            rhzRotationDisplay.text = DataManager.saveData.rightHandZRotation.ToString();

            lhxOffsetDisplay.text = DataManager.saveData.leftHandXOffset.ToString("0.000");
            lhyOffsetDisplay.text = DataManager.saveData.leftHandYOffset.ToString("0.000");
            lhzOffsetDisplay.text = DataManager.saveData.leftHandZOffset.ToString("0.000");
            rhxOffsetDisplay.text = DataManager.saveData.rightHandXOffset.ToString("0.000");
            rhyOffsetDisplay.text = DataManager.saveData.rightHandYOffset.ToString("0.000");
            rhzOffsetDisplay.text = DataManager.saveData.rightHandZOffset.ToString("0.000");
        }
    }

    /// <summary>
    /// Handler for the preset arrows. It wraps like SetHandType, and reset = true means that
    /// landing on index 0 zeroes the saved hand values.
    /// </summary>
    public void IncrementHandType(int increment)
    {
        handTypeValue = (handTypeValue + increment + handTypes.Length) % handTypes.Length;
        SetHandType(handTypeValue, true);
    }

    public void IncrementLHXRotation(int increment)
    {
        // Wraps into 0..359: 350 + 20 + 360 = 730 gives 10, and 0 - 30 + 360 = 330 gives 330. This
        // needs current + increment >= -360, or the remainder is negative. The five other rotation
        // handlers follow the same pattern for their axis.
        int newVal = (DataManager.saveData.leftHandXRotation + increment + 360) % 360;
        DataManager.saveData.leftHandXRotation = newVal;
        SetHandType(0); // Force enable custom mode 
    }

    public void IncrementLHYRotation(int increment)
    {
        int newVal = (DataManager.saveData.leftHandYRotation + increment + 360) % 360;
        DataManager.saveData.leftHandYRotation = newVal;
        SetHandType(0); // Force enable custom mode
    }

    public void IncrementLHZRotation(int increment)
    {
        int newVal = (DataManager.saveData.leftHandZRotation + increment + 360) % 360;
        DataManager.saveData.leftHandZRotation = newVal;
        SetHandType(0); // Force enable custom mode
    }

    public void IncrementRHXRotation(int increment)
    {
        int newVal = (DataManager.saveData.rightHandXRotation + increment + 360) % 360;
        DataManager.saveData.rightHandXRotation = newVal;
        SetHandType(0); // Force enable custom mode
    }

    public void IncrementRHYRotation(int increment)
    {
        int newVal = (DataManager.saveData.rightHandYRotation + increment + 360) % 360;
        DataManager.saveData.rightHandYRotation = newVal;
        SetHandType(0); // Force enable custom mode
    }

    public void IncrementRHZRotation(int increment)
    {
        int newVal = (DataManager.saveData.rightHandZRotation + increment + 360) % 360;
        DataManager.saveData.rightHandZRotation = newVal;
        SetHandType(0); // Force enable custom mode
    }

    /// <summary>
    /// Offsets are neither wrapped nor clamped. The new value survives because SetHandType(0)
    /// without reset only redisplays it and calls DataManager.Save. The other five offset handlers
    /// do the same for their axis.
    /// </summary>
    public void IncrementLHXOffset(float increment) {
        DataManager.saveData.leftHandXOffset += increment;
        SetHandType(0);
    }

    public void IncrementLHYOffset(float increment) {
        DataManager.saveData.leftHandYOffset += increment;
        SetHandType(0);
    }

    public void IncrementLHZOffset(float increment) {
        DataManager.saveData.leftHandZOffset += increment;
        SetHandType(0);
    }

    public void IncrementRHXOffset(float increment) {
        DataManager.saveData.rightHandXOffset += increment;
        SetHandType(0);
    }

    public void IncrementRHYOffset(float increment) {
        DataManager.saveData.rightHandYOffset += increment;
        SetHandType(0);
    }

    public void IncrementRHZOffset(float increment) {
        DataManager.saveData.rightHandZOffset += increment;
        SetHandType(0);
    }


    /// <summary>
    /// Adds increment and clamps the result to 0..DISPLAY_MAX. It then moves the tracking space to
    /// the matching real height and stores that height. Example with heightRange (-0.5, 0.5): step
    /// 7 gives 7 * 1 / 10 - 0.5 = 0.2.
    /// </summary>
    public void IncrementHeight(int increment) {
        heightNormalized += increment;

        // Clamp value.
        if (heightNormalized > DISPLAY_MAX) {
            heightNormalized = DISPLAY_MAX;
        }
        else if (heightNormalized < 0) {
            heightNormalized = 0;
        }

        // Adjust tracking space height.
        trackingSpace.localPosition = new Vector3(
            trackingSpace.localPosition.x,
            GetTrueValueFromDisplay(heightNormalized, heightRange.x, heightRange.y),
            trackingSpace.localPosition.z
            );
        // The saved value is read from the transform after the move, so the save and the scene
        // agree.
        DataManager.saveData.heightOffset = trackingSpace.localPosition.y;
        DataManager.Save();

        heightDisplay.text = heightNormalized.ToString();
    }

    public void IncrementLeanIntensity(int increment) {
        leanNormalized += increment;

        // Clamp value.
        if (leanNormalized > DISPLAY_MAX) {
            leanNormalized = DISPLAY_MAX;
        }
        else if (leanNormalized < 0) {
            leanNormalized = 0;
        }

        // Set lean intensity.
        Player.Mover.cameraLateralLeanIntensity = GetTrueValueFromDisplay(leanNormalized, leanRange.x, leanRange.y);
        // Stored from the intensity just applied, so the next GetInitialValues maps it back to the
        // same step.
        DataManager.saveData.headLeanIntensity = Player.Mover.cameraLateralLeanIntensity;
        DataManager.Save();

        leanDisplay.text = leanNormalized.ToString();
    }

    public void IncrementMusicVolume(int increment) {
        musicVolNormalized += increment;

        // Clamp value.
        if (musicVolNormalized > DISPLAY_MAX) {
            musicVolNormalized = DISPLAY_MAX;
        }
        else if (musicVolNormalized < 0) {
            musicVolNormalized = 0;
        }

        // Set music volume.
        float volume = GetTrueValueFromDisplay(musicVolNormalized, musicVolumeRange.x, musicVolumeRange.y);
        // Unlike SFX, step 0 maps to musicVolumeRange.x with no special case.
        MasterAudioController.FMODManager.SetMusicVolume(volume);
        DataManager.saveData.musicVolumeLevel = volume;
        DataManager.Save();

        musicVolumeDisplay.text = musicVolNormalized.ToString();
    }

    public void IncrementSFXVolume(int increment) {
        sfxVolNormalized += increment;

        // Clamp value.
        if (sfxVolNormalized > DISPLAY_MAX) {
            sfxVolNormalized = DISPLAY_MAX;
        }
        else if (sfxVolNormalized < 0) {
            sfxVolNormalized = 0;
        }

        // Set SFX volume.
        if (sfxVolNormalized > 0) {
            MasterAudioController.MasterAudioLevel = GetTrueValueFromDisplay(sfxVolNormalized, sfxVolumeRange.x, sfxVolumeRange.y);
        }
        else {
            // Step 0 writes a fixed -80 instead of sfxVolumeRange.x. GetInitialValues later
            // applies that -80 directly, and reads it back as step 0 if it lies below the range.
            MasterAudioController.MasterAudioLevel = -80f;
        }
        // Saved from MasterAudioController.MasterAudioLevel after the assignment, so the save
        // holds whatever that property returns.
        DataManager.saveData.sfxVolumeLevel = MasterAudioController.MasterAudioLevel;
        DataManager.Save();

        sfxVolumeDisplay.text = sfxVolNormalized.ToString();
    }

    public void IncrementVignetteOpacity(int increment) {
        vignetteNormalized += increment;

        // Clamp value.
        if (vignetteNormalized > DISPLAY_MAX) {
            vignetteNormalized = DISPLAY_MAX;
        }
        else if (vignetteNormalized < 0) {
            vignetteNormalized = 0;
        }

        // Set vignette opacity.
        Player.VignetteOpacity = GetTrueValueFromDisplay(vignetteNormalized, vignetteOpacityRange.x, vignetteOpacityRange.y);
        DataManager.saveData.vignette = Player.VignetteOpacity;
        DataManager.Save();

        vignetteOpacityDisplay.text = vignetteNormalized.ToString();
    }

    /// <summary>
    /// Steps the saved language id by one and wraps across 0..highestLanguageId in both directions,
    /// then updates the label and saves. With highestLanguageId 1, going next turns 1 into 0 and
    /// going back turns 0 into 1.
    /// </summary>
    public void ScrollLanguage(bool scrollNext) {
        if (scrollNext) {
            DataManager.saveData.language++;

            if (DataManager.saveData.language > highestLanguageId) {
                DataManager.saveData.language = 0;
            }
        }
        else {
            DataManager.saveData.language--;

            if (DataManager.saveData.language < 0) {
                DataManager.saveData.language = highestLanguageId;
            }
        }
        SetLanguageDisplay();
        DataManager.Save();
    }

    public void SetBikeSelection(int type) {
        // The button's int is cast straight to BikeType and saved, and ShowByBikeType picks it up
        // on its next Update.
        DataManager.saveData.bikeType = (BikeType)type;
        DataManager.Save();
    }

    public void ToggleAutoReload() {
        DataManager.saveData.autoReload = !DataManager.saveData.autoReload;
        DataManager.Save();
    }

    public void ToggleGodMode() {
        DataManager.saveData.godMode = !DataManager.saveData.godMode;
        DataManager.Save();
    }

    public void ToggleEasyMode() {
        DataManager.saveData.easyMode = !DataManager.saveData.easyMode;
        // DifficultyLevel runs after the flag is flipped and before the save.
        DataManager.DifficultyLevel();
        DataManager.Save();
    }

    public void ToggleAutoSights() {
        DataManager.saveData.laserPointerAlwaysOn = !DataManager.saveData.laserPointerAlwaysOn;
        DataManager.Save();
    }

    /// <summary>
    /// Shows JP only for LanguageId.Japanese; every other id shows EN.
    /// </summary>
    private void SetLanguageDisplay() {
        if (DataManager.saveData.language == (int)LanguageId.Japanese) {
            languageDisplayCode.text = "JP";
        }
        else {
            languageDisplayCode.text = "EN";
        }
    }

    /// <summary>
    /// Inverse of GetTrueValueFromDisplay: scales trueVal's position within the range to
    /// 0..DISPLAY_MAX, rounds it to the nearest step and clamps. With range (0.5, 1.5), 1.03 gives
    /// 10 * 0.53 / 1 = 5.3, which becomes 5, and 2.0 gives 15, which is clamped to 10.
    /// </summary>
    private int GetDisplayValueFromTrue(float trueVal, float trueMin, float trueMax)
    {
        int value = Mathf.RoundToInt(DISPLAY_MAX * (trueVal - trueMin) / (trueMax - trueMin));
        if (value < 0)
            return 0;
        else if(value > DISPLAY_MAX)
            return DISPLAY_MAX;
        else
            return value;
    }

    /// <summary>
    /// Linear map from step to real value, with step 0 giving trueMin and DISPLAY_MAX giving
    /// trueMax. With range (0.5, 1.5), step 3 gives 3 * 1 / 10 + 0.5 = 0.8. The result is not
    /// clamped, so callers clamp displayVal first.
    /// </summary>
    private float GetTrueValueFromDisplay(int displayVal, float trueMin, float trueMax)
    {
        return displayVal * (trueMax - trueMin) / DISPLAY_MAX + trueMin;

    }
}

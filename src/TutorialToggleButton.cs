/*
 * Shows an indicator that matches the saved tutorial flag at start; ToggleTutorial flips that
 * flag, updates the indicator and saves.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialToggleButton : MonoBehaviour
{
    public GameObject onIndicator;

    private void Start()
    {
        SetOnIndicator();
    }

    private void SetOnIndicator()
    {
        onIndicator.SetActive(DataManager.saveData.tutorialOn);
    }

    public void ToggleTutorial()
    {
        DataManager.saveData.tutorialOn = !DataManager.saveData.tutorialOn;
        SetOnIndicator(); 
        DataManager.Save();
    }
}

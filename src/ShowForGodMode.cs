/*
 * Each frame keeps this object active while god mode is on, or while continue-file god mode is on
 * and showForContinueFileGodMode is set.
 */
using UnityEngine;

public class ShowForGodMode : MonoBehaviour
{
    [Tooltip("True if this object should be enabled when the continue file is in god mode.")]
    public bool showForContinueFileGodMode;

    // Update is called once per frame
    void Update()
    {
        gameObject.SetActive(DataManager.saveData.godMode || (showForContinueFileGodMode && DataManager.saveData.continueGodMode));
    }
}

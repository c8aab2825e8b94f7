using UnityEngine;
using UnityEngine.UI;

public class ReloadModeButtonColor : MonoBehaviour
{
    public GameObject onIndicator;

    // Start is called before the first frame update
    void Start()
    {
        SetOnIndicator();
    }

    public void SetOnIndicator() {
        // Shows the indicator only when reload-empty-only is on; checked once in Start, so other
        // code must call this after toggling.
        if(DataManager.saveData.reloadEmptyOnly) {
            onIndicator.SetActive(true);
        } else {
            onIndicator.SetActive(false);
        }
    }
}

/*
 * Shows onIndicator only while the saved autoReload setting is on, checked at Start and whenever
 * SetOnIndicator is called.
 */
using UnityEngine;

public class AutoReloadButton : MonoBehaviour
{
    public GameObject onIndicator;

    private void Start()
    {
        SetOnIndicator();
    }

    public void SetOnIndicator()
    {
        onIndicator.SetActive(DataManager.saveData.autoReload);
    }
}

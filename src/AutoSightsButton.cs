/*
 * Shows onIndicator only while the saved laserPointerAlwaysOn setting is on, checked at Start and
 * whenever SetOnIndicator is called.
 */
using UnityEngine;

public class AutoSightsButton : MonoBehaviour
{
    public GameObject onIndicator;

    private void Start()
    {
        SetOnIndicator();
    }

    public void SetOnIndicator()
    {
        onIndicator.SetActive(DataManager.saveData.laserPointerAlwaysOn);
    }
}

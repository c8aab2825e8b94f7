/*
 * On Awake, shows the button and hides the lock overlay when the save data marks this component's
 * bike type as unlocked, and does the reverse otherwise.
 */
using UnityEngine;

public class BikeTypeButtonUnlock : MonoBehaviour
{
    public BikeType type;
    public GameObject button;
    public GameObject locked;

    private void Awake()
    {
        // Only CoreAI, Cyborg, Scarab and Spartan are checked, so any other type value takes the
        // locked branch.
        if((type == BikeType.CoreAI && DataManager.saveData.unlockedCoreAI) ||
            (type == BikeType.Cyborg && DataManager.saveData.unlockedCyborg) ||
            (type == BikeType.Scarab && DataManager.saveData.unlockedScarab) ||
            (type == BikeType.Spartan && DataManager.saveData.unlockedSpartan))
        {
            button.SetActive(true);
            locked.SetActive(false);
        }
        else
        {
            button.SetActive(false);
            locked.SetActive(true);
        }
    }
}

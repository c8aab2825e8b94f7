using UnityEngine;

// enables an object only if saveData shows the player has completed the game
public class EnableAfterCompletion : MonoBehaviour
{
    // check if game has been completed previously and if not disable if enabled
    void Awake()
    {
        // Runs in Awake, so an object left enabled in the scene is hidden before it starts if the
        // game has not been won.
        gameObject.SetActive(DataManager.saveData.wonGame);
    }
}

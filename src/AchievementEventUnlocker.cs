/*
 * Passes achievement calls through to the static AchievementManager, and GameCompleteCheck marks
 * the game as won in the save data and saves it at once.
 */
using UnityEngine;

public class AchievementEventUnlocker : MonoBehaviour
{
    public void UnlockAchievement(string name)
    {
        AchievementManager.Unlock(name);
    }

    public void IncrementAchievement(string name)
    {
        AchievementManager.IncrementAchievement(name);
    }

    public void GameCompleteCheck()
    {
        DataManager.saveData.wonGame = true;
        DataManager.Save();
    }
}

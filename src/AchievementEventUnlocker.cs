using UnityEngine;

/// <summary>
/// Public methods taking a single string, like these, can be bound to UnityEvents in the inspector.
/// </summary>
public class AchievementEventUnlocker : MonoBehaviour
{
    public void UnlockAchievement(string name)
    {
    }

    public void IncrementAchievement(string name)
    {
    }

    public void GameCompleteCheck()
    {
    }
}

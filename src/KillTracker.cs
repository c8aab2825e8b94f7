/*
 * Counts kills credited to this object and unlocks the named achievement once the count reaches
 * killsForAchievement. With noLook set, only kills outside the player's view count.
 */
using UnityEngine;

public class KillTracker : MonoBehaviour
{
    /// <summary>
    /// The dot product of the view direction and the direction to this object must be below -0.15,
    /// i.e. the object must lie more than about 99 degrees from where the head faces.
    /// </summary>
    const float BEHIND_THRESHOLD = -0.15f;
    
    public string achievementName;
    public int killsForAchievement;
    [Tooltip("Can't be looking at the kill.")]
    public bool noLook;
    int killsAchieved = 0;

    public void GotKill()
    {
        if (noLook)
        {
            Transform head = Player.Head;
            Vector3 headToMonster = transform.position - head.position;
            if (Vector3.Dot(head.forward, headToMonster.normalized) < BEHIND_THRESHOLD)
                CountKill();
        }
        else
        {
            CountKill();
        }
    }

    void CountKill()
    {
        ++killsAchieved;
        // Because of >=, every later kill calls Unlock again; Unlock ignores achievements that are
        // already unlocked.
        if (killsAchieved >= killsForAchievement)
        {
            AchievementManager.Unlock(achievementName);
        }
    }
}

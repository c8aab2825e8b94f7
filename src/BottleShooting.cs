/*
 * Counts pops reported through PoppedOne and unlocks the "bottles" achievement once the count
 * reaches neededForCheevo.
 */
using UnityEngine;

public class BottleShooting : MonoBehaviour
{
    public int neededForCheevo;

    private int shot = 0;
    
    public void PoppedOne()
    {
        shot++;
        
        // Unlock is called again on every later pop.
        if (shot >= neededForCheevo)
        {
            AchievementManager.Unlock("bottles");
        }
    }
}

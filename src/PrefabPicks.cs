/*
 * Picks prefabs at random in proportion to integer weights, computing the total lazily, and can
 * drop a chosen entry from later draws by setting its weight to zero.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
public class PrefabPick
{
    public Transform prefab;
    public int weight = 1;
}
[System.Serializable]
public class PrefabPicks
{
    public List<PrefabPick> availableChoices;

    private int totalWeight;

    public void GetTotalWeight()
    {
        totalWeight = 0;
        foreach (PrefabPick pick in availableChoices)
        {
            totalWeight += pick.weight;
        }
    }

    public Transform GetRandomPick(bool excludePickFromFutureSelections = false)
    {
        // A zero total triggers a recount; if every weight is zero, number is 0, no entry matches
        // and null is returned.
        if (totalWeight == 0)
        {
            GetTotalWeight();
        }

        // Weights 3 and 1 give numbers 0 to 3; 0 to 2 pick the first entry and 3 the second.
        int number = Random.Range(0, totalWeight);

        int checkNumber = 0;

        foreach (PrefabPick pick in availableChoices)
        {
            checkNumber += pick.weight;

            if (number < checkNumber)
            {
                if (excludePickFromFutureSelections)
                {
                    // This changes the shared PrefabPick object, so the exclusion lasts for every
                    // later draw from this list.
                    pick.weight = 0;
                    GetTotalWeight();
                }
                return pick.prefab;
            }
        }
        return null;
    }
}

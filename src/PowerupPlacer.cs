/*
 * Spawns the powerup prefab as a child when Place is called, unless the last spawned copy still
 * exists and is active.
 */
using UnityEngine;

public class PowerupPlacer : MonoBehaviour
{
    public Transform powerup;

    private Transform placed;

    public void Place()
    {
        if (placed == null || !placed.gameObject.activeSelf)
        {
            placed = Instantiate(powerup, transform);
        }
    }
}

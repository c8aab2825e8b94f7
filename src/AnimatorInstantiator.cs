/*
 * Spawns objectToCreate at this object's x and z with a fixed height of -20 and no rotation,
 * optionally parented here; without a prefab it does nothing.
 */
using UnityEngine;

public class AnimatorInstantiator : MonoBehaviour
{
    public Transform objectToCreate;
    public bool isParented;

    public void SpawnObject()
    {
        if (objectToCreate == null)
            return;

        Vector3 pos = new Vector3(transform.position.x, -20f, transform.position.z);

        if (isParented)
            Instantiate(objectToCreate, pos, Quaternion.identity, transform);
        else
            Instantiate(objectToCreate, pos, Quaternion.identity);
    }
}

/*
 * Each time the object is enabled, activates one random child and deactivates all the others.
 */
using UnityEngine;

public class RandomChild : MonoBehaviour
{
    private void OnEnable()
    {
        ChooseRandomChild();
    }

    public void ChooseRandomChild()
    {
        int children = transform.childCount;
        // The integer Random.Range excludes its maximum, so the index runs from 0 to children
        // minus 1.
        int childToEnable = Random.Range(0, children);
        for (int i = 0; i < children; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(i == childToEnable);
        }
    }
}

/*
 * Once at Start, activates one random child and deactivates all the others.
 */
using UnityEngine;

public class RandomChildStart : MonoBehaviour
{
    public void Start()
    {
        ChooseRandomChild();
    }

    public void ChooseRandomChild()
    {
        int children = transform.childCount;
        // The integer Random.Range excludes its maximum; with no children, the loop does nothing.
        int childToEnable = Random.Range(0, children);
        for (int i = 0; i < children; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(i == childToEnable);
        }
    }

}

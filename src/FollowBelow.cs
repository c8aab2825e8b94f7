/*
 * While the target is above followHeight, enables onWhenAbove and pins this object at the target's
 * x and z on that height; otherwise it disables onWhenAbove and this object stays where it was.
 */
using UnityEngine;

public class FollowBelow : MonoBehaviour
{
    public float followHeight;
    public GameObject onWhenAbove;
    public Transform objectToFollow;

    // Update is called once per frame
    void Update()
    {
        if(objectToFollow.position.y > followHeight)
        {
            onWhenAbove.SetActive(true);
            transform.position = new Vector3(objectToFollow.position.x, followHeight, objectToFollow.position.z);
        }
        else
        {
            if(onWhenAbove.activeSelf) { onWhenAbove.SetActive(false); }
        }
    }
}

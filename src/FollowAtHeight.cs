using UnityEngine;

public class FollowAtHeight : MonoBehaviour
{
    public float followHeight;
    public Transform followObject;

    // Update is called once per frame
    void Update()
    {
        transform.position = new Vector3(followObject.position.x, followHeight, followObject.position.z);
    }
}

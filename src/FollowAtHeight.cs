using UnityEngine;

public class FollowAtHeight : MonoBehaviour
{
    public float followHeight;
    public Transform followObject;

    // Update is called once per frame
    void Update()
    {
        // Only x follows the target. y stays at followHeight and z keeps its own value.
        transform.position = new Vector3(followObject.position.x, followHeight, transform.position.z);
    }
}

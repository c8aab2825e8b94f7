/*
 * Each frame, slides this object along the follower's right axis by thumbstick x.
 */
using UnityEngine;

public class DirectMoveTest : MonoBehaviour
{
    public Hand hand;
    void Update()
    {
        //additive movement
        transform.position += Player.Follower.transform.right * hand.ThumbstickDirection.x * speed * Time.deltaTime;
    }
    /// <summary>
    /// Multiplied by deltaTime, so movement per second doesn't depend on frame rate.
    /// </summary>
    public float speed = 5;
}

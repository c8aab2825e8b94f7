/*
 * Fires an Animator trigger when this object collides with anything whose tag is in the configured
 * tag list.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimateOnCollision : MonoBehaviour
{
    public string triggerName = "collided";
    public string[] tags = new string[] { "Stadium" };

    void OnCollisionEnter(Collision collision)
    {
        List<string> tagList = new List<string>(tags);

        // The tag comparison is exact and case-sensitive.
        if (tagList.Contains(collision.gameObject.tag))
        {
            GetComponent<Animator>().SetTrigger(triggerName);
        }
    }
}

/*
 * Counts fired shots by adding one to the Animator's ShotsFired integer on each ShotFired call.
 */
using UnityEngine;

public class IntroDrone : MonoBehaviour
{
    Animator anim;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    public void ShotFired()
    {
        anim.SetInteger("ShotsFired", anim.GetInteger("ShotsFired") + 1);
    }
}

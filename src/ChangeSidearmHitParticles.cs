/*
 * Swaps the hit effect on each listed Hitable to alternateHitEffect, for the main gun, the sidearm
 * or both, depending on the two flags.
 */
using UnityEngine;

public class ChangeSidearmHitParticles : MonoBehaviour {

    public Hitable[] hitables;
    public bool forMainGun;
    public bool forSidearm;
    public Transform alternateHitEffect;

    public void ChangeHitParticles()
    {
        foreach (Hitable h in hitables)
        {
            if (forMainGun)
            {
                h.hitParticlesMainGun = alternateHitEffect;
            }
            if (forSidearm)
            {
                h.hitParticlesSidearm = alternateHitEffect;
            }
        }
    }
}

/*
 * Drives a fired shell that explodes either on its first collision or one second after Fired is
 * called, and damages the player when the blast lands close enough. Fired must be called first,
 * because it stores the fire point and Update does nothing until that point is set. Before the
 * explosion, Update stretches a ray effect from the shell back toward where the fire point sat,
 * relative to its parent, at the moment of firing. After the explosion the ray thins and lengthens
 * each frame. With an Animator, removal waits for Dissipated to be called after the "Dissipate"
 * trigger; without one, the object is destroyed at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cannon : MonoBehaviour
{
    public Transform explosionPrefab;

    [Header("Ray Effects")]
    public GameObject rayObject;

    public float explodeProximity = 5;
    public float explosionDamage = 25;
    [Tooltip("Designed to help keep an explosion visible when hitting the player.")]
    public int explosionAheadOffset = 3;
    [Tooltip("Percentage the ray effect diameter shrinks over time.")]
    public float rayShrinkPerSecond = 2;
    [Tooltip("Percentage the ray effect stretches over time.")]
    public float rayStretchPerSecond = 2;

    private Transform firePoint;
    private Vector3 firePointOffset; //Ray will point at this given offset, from the fire point's parent.
    private float rayDiameter = 1, rayLength;
    Animator anim;
    
    bool exploded;
    bool dissipated;
    private float firedAt;

    private void Start()
    {
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        if (firePoint != null)
        {
            // firedAt stays zero until Fired runs. Once a second has passed, this calls
            // ExplodeCannon every frame, and ExplodeCannon returns early after its first run.
            if (firedAt > 0 && firedAt + 1 <= Time.time)
            {
                ExplodeCannon(transform.position);
            }

            if (rayObject != null)
            {
                if (exploded)
                {
                    // Scaling is multiplicative per frame: with the default 2 and a 0.016 s frame,
                    // the diameter is multiplied by 0.968 and the length by 1.032.
                    rayDiameter *= 1 - Time.deltaTime * rayShrinkPerSecond;
                    rayLength *= 1 + Time.deltaTime * rayStretchPerSecond;
                    rayObject.transform.localScale = new Vector3(rayDiameter, rayDiameter, rayLength);
                }
                else
                {
                    rayLength = (firePoint.position - transform.position).magnitude;
                    rayObject.transform.LookAt(firePoint.parent.position + firePointOffset);
                    rayObject.transform.localScale = new Vector3(rayDiameter, rayDiameter, rayLength);
                }
            }
        }
    }

    void OnCollisionEnter(Collision other)
    {
        ExplodeCannon(other.GetContact(0).point);
    }

    public void Fired(Transform originPoint)
    {
        firedAt = Time.time;
        firePoint = originPoint;
        firePointOffset = firePoint.position - firePoint.parent.position;
    }

    public void Dissipated()
    {
        dissipated = true;
    }

    void ExplodeCannon(Vector3 explodePoint)
    {
        if (exploded)
            return;

        Instantiate(explosionPrefab, explodePoint + PlayerNextMove(explosionAheadOffset), transform.rotation);
        // Squared distances avoid a square root; with the default proximity of 5, the player is
        // hit when closer than 5 units (25 squared).
        if ((Player.Bike.transform.position - explodePoint).sqrMagnitude < explodeProximity * explodeProximity)
        {
            Vector3 explodeDirection = explodePoint - Player.Bike.transform.position;
            Player.Collision.DamagingHit(explosionDamage, explodeDirection, false);
        }
        exploded = true;
        if (anim != null)
        {
            anim.SetTrigger("Dissipate");
            StartCoroutine(DestroyOnAnimationDone());
        }
        else
            Destroy(gameObject);
    }

    Vector3 PlayerNextMove(int movesAhead = 1)
    {
        // This is the distance the bike covers in movesAhead physics steps at the follower's
        // speed, so the explosion spawns that far ahead of the impact.
        return Player.Bike.transform.forward * Player.Follower.speed * Time.fixedDeltaTime * movesAhead;
    }

    IEnumerator DestroyOnAnimationDone()
    {
        while (!dissipated)
        {
            yield return null;
        }
        Destroy(gameObject);
    }
}

/*
 * A projectile that arms after armingDelay by adding a trigger SphereCollider of triggerRadius. On
 * the first non-trigger collider in triggeringLayers, it spawns explosionPrefab carrying its own
 * velocity, runs the explosion, and destroys itself. Both exploded and projectile.registeredHit
 * guard against a second detonation.
 */
using UnityEngine;

public class Burster : MonoBehaviour {
    [Tooltip("How long after firing before the projectile checks for enemies in range.")]
    public float armingDelay = 0.5f;
    [Tooltip("Range projectile checks for enemies within to trigger the explosion.")]
    public float triggerRadius = 4f;
    public LayerMask triggeringLayers;
    public Transform explosionPrefab;
    float aliveTime;
    SphereCollider triggerSphere;
    bool exploded;
    Projectile projectile;

    // Start is called before the first frame update
    void Start() {
        projectile = GetComponent<Projectile>();
    }

    // Update is called once per frame
    void Update() {
        aliveTime += Time.deltaTime;
        // The null check adds the sphere only once.
        if (aliveTime >= armingDelay && triggerSphere == null) {
            triggerSphere = gameObject.AddComponent<SphereCollider>();
            triggerSphere.center = Vector3.zero;
            triggerSphere.isTrigger = true;
            triggerSphere.radius = triggerRadius;
        }
    }

    void OnTriggerEnter(Collider other) {
        // Layer test: layer 8 gives bit 256, which survives the AND only if the mask includes
        // layer 8.
        if (!exploded && !other.isTrigger && !projectile.registeredHit && (triggeringLayers & (1 << other.gameObject.layer)) == (1 << other.gameObject.layer)) {
            exploded = true;
            projectile.registeredHit = true;
            Transform explosion = Instantiate(explosionPrefab, transform.position, transform.rotation);
            // The explosion prefab needs a Rigidbody and a BursterExplosion, and it starts with
            // this projectile's velocity.
            explosion.gameObject.GetComponent<Rigidbody>().velocity = GetComponent<Rigidbody>().velocity;
            explosion.gameObject.GetComponent<BursterExplosion>().Explode();
            Destroy(gameObject);
        }
    }
}

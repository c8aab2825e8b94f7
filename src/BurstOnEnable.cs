using UnityEngine;

/// <summary>
/// Explodes once on Start, for objects spawned ready to detonate.
/// </summary>
[RequireComponent(typeof(BursterExplosion))]
public class BurstOnEnable : MonoBehaviour {
    // Start is called before the first frame update
    void Start() {
        GetComponent<BursterExplosion>().Explode();
    }
}

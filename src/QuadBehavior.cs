/*
 * Quad enemy behavior that caches its child animation controller in Start; its hit, damage and
 * destruction overrides pass straight to EnemyBehavior.
 */
using UnityEngine;
using PathCreation;
using PathCreation.Examples;

public class QuadBehavior : EnemyBehavior {
    private QuadAnimationController animController;

    public override void Start() {
        base.Start();
        animController = GetComponentInChildren<QuadAnimationController>();
    }

    public override void GotHit(HitData hitData) {
        base.GotHit(hitData);
    }

    public override void TookDamage(float damage) {
        base.TookDamage(damage);
    }

    public override void GotDestroyed() {
        base.GotDestroyed();
    }
}

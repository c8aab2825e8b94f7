/*
 * Fires the boss's weapons. Missile and sword shots come from animation events. Ground rips and
 * carve boulders fire every frame while their enable flag is set, whenever a fireable reports it
 * is ready. Shots get the mover's MovementForce, scaled by boulderForwardForce for boulders. The
 * shield state picks the left rip and the double carve set. ShieldBroken turns both flags off and
 * swaps in the double rip projectile.
 */
using UnityEngine;

public class DreadnaughtFireControl : MonoBehaviour {
    public DreadnaughtBehavior behavior;

    [Header("Missile Barrage Variables")]
    public InfiniteMissileFireable rightMissile;
    public InfiniteMissileFireable leftMissile;

    [Header("Slash Variables")]
    public ProjectileFireable rightSword;
    public ProjectileFireable leftSword;

    [Header("Ground Stab Variables")]
    public RipperFireable rightRip;
    public RipperFireable leftRip;

    public Transform doubleRipProjectile;

    [Header("Carve Variables")]
    public Fireable[] singleCarveFireables;
    public Fireable[] doubleCarveFireables;
    [Range(0f, 1f)]
    [Tooltip("Fraction of boss forward force the boulders receive.")]
    public float boulderForwardForce;

    /// <summary>
    /// AudioSource on this GameObject, passed to every Fire call.
    /// </summary>
    private AudioSource fireSource;
    /// <summary>
    /// Alternates missile sides; the first call fires the right missile.
    /// </summary>
    private bool firedRightMissileLast;

    private bool ripEnabled;

    private bool carveEnabled;

    void Awake() {
        fireSource = GetComponent<AudioSource>();
    }

    void Update() {
        // ReadyToFire sets the pace; this only checks each frame.
        if(ripEnabled) {
            if(rightRip.ReadyToFire()) {
                rightRip.Fire(fireSource, behavior.mover.MovementForce);
            }

            if(behavior.animControl.ShieldBroken && leftRip.ReadyToFire()) {
                leftRip.Fire(fireSource, behavior.mover.MovementForce);
            }
        }

        if(carveEnabled) {
            if(behavior.animControl.ShieldBroken) {
                foreach(Fireable fireable in doubleCarveFireables) {
                    if(fireable.ReadyToFire()) {
                        // Example: with boulderForwardForce 0.25, boulders get a quarter of the
                        // boss's forward force.
                        fireable.Fire(fireSource, behavior.mover.MovementForce * boulderForwardForce);
                    }
                }
            }
            else {
                foreach(Fireable fireable in singleCarveFireables) {
                    if(fireable.ReadyToFire()) {
                        fireable.Fire(fireSource, behavior.mover.MovementForce * boulderForwardForce);
                    }
                }
            }
        }
    }

    //used as animation event
    public void FireMissile() {
        if(firedRightMissileLast) {
            leftMissile.Fire(fireSource, behavior.mover.MovementForce);
        }
        else {
            rightMissile.Fire(fireSource, behavior.mover.MovementForce);
        }

        firedRightMissileLast = !firedRightMissileLast;
    }

    //used as animation event
    public void SwordSlash(int sword) {
        // 1 selects the right sword; any other value fires the left.
        if(sword == 1) {
            rightSword.Fire(fireSource, behavior.mover.MovementForce);
        }
        else {
            leftSword.Fire(fireSource, behavior.mover.MovementForce);
        }
    }

    public void EnableRip() {
        ripEnabled = true;
    }

    public void DisableRip() {
        ripEnabled = false;
    }

    public void EnableCarve() {
        carveEnabled = true;
    }

    public void DisableCarve() {
        carveEnabled = false;
    }

    public void ShieldBroken() {
        // The flags must be enabled again after this. The projectile swap on both rips stays in
        // place.
        DisableCarve();
        DisableRip();

        rightRip.projectile = doubleRipProjectile;
        leftRip.projectile = doubleRipProjectile;
    }
}

/*
 * Fires a set of weapons through an Animator. Each frame it sets the animation trigger of every
 * ready fireable. FireFireable fires each active fireable with the given name, passing the shared
 * AudioSource and the mover's force. Separate calls switch on every laser beam and play the death
 * animation.
 */
using UnityEngine;

public class PolyhedroneFireControl : MonoBehaviour
{
    public EnemyMovement mover;
    public GameObject[] laserBeams;
    public Fireable[] controlledFireables;
	
	private Animator fireAnim;
	private AudioSource source;

    private bool fireHalt;
	
    private void Awake()
    {
        source = GetComponent<AudioSource>();
        fireAnim = GetComponent<Animator>();
    }
	
	// Update is called once per frame
	void Update () {
		foreach (Fireable fireable in controlledFireables)
		{
			// The trigger is set on every frame the fireable reports ready, not just once.
			if (fireable != null && fireable.ReadyToFire())
			{
				fireAnim.SetTrigger(fireable.animationTrigger);
			}
		}
	}

    public void ActivateLasers()
    {
        foreach (GameObject laser in laserBeams) {
            laser.SetActive(true);
        }
    }
    
    public void Death() {
        fireAnim.SetTrigger("Death");
    }

    public void FireFireable(string fireableName)
	{
		foreach (Fireable fireable in controlledFireables)
		{
			// Every match fires, so several fireables may share a name; null entries and inactive
			// objects are skipped.
			if (fireable != null && fireable.fireableName == fireableName && fireable.gameObject.activeInHierarchy)
			{
				fireable.Fire(source, mover.MovementForce);
			}
		}
	}

}

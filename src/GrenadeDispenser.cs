/*
 * Runs a grenade dispenser that a hand can grab: the hand snaps onto it, then TakeGrenade spawns a
 * grenade prefab and frees the hand. The count lives in the Animator integer GrenadeCount and is
 * mirrored into Player.GrenadeCount and the text. Ammo power-ups add to it through
 * PowerUp.gotAmmoPowerUp, subscribed only while enabled. Approaching pops it open, touching
 * attaches a free hand if stock remains and the shared re-attach cooldown has passed, and a sharp
 * controller jolt detaches it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GrenadeDispenser : Interactable
{
	/// <summary>
	/// This is compared against squared acceleration, so it matches a magnitude of about 38.7 (the
	/// square root of 1500).
	/// </summary>
	private const float UNSNAP_THRESHOLD = 1500.0f;
	private const int GRENADES_PER_POWERUP = 2;
	private const int MAX_GRENADES = 8;
	
	public Transform grenadePrefab;
    public Transform rightHandOffset;
    public Transform leftHandOffset;
	public float reAttachDelay = 0.5f;
    public Text grenadeCountText;
	public AudioClip dispenseSound;
	
    private Animator anim;
	private bool isTutorial;
	
	public int GrenadeCount { get { return anim.GetInteger("GrenadeCount"); } }
	/// <summary>
	/// The dispenser is usable only when it is free, closed and stocked; all three must hold.
	/// </summary>
	public bool CanBeUsed { get { return !Actor && !anim.GetBool("Popped") && anim.GetInteger("GrenadeCount") > 0; } }

    private void OnEnable()
    {
        PowerUp.gotAmmoPowerUp += GotGrenadePowerup;
    }

    private void OnDisable()
    {
        PowerUp.gotAmmoPowerUp -= GotGrenadePowerup;
    }

    void Start()
    {
		// This match is case-sensitive, unlike the lower-cased credits check below.
		isTutorial = SceneManager.GetActiveScene().name.Contains("Tutorial");
        anim = GetComponent<Animator>();

        if (SceneManager.GetActiveScene().name.ToLower().Contains("credits"))
        {
            // The credits scene empties the shared count before it is copied into the Animator.
            Player.GrenadeCount = 0;
        }
        
        anim.SetInteger("GrenadeCount", Player.GrenadeCount);
        grenadeCountText.text = anim.GetInteger("GrenadeCount").ToString();
    }

    void FixedUpdate()
    {
        if(Actor)
		{
			if(Actor.ControllerLocalAcceleration().sqrMagnitude > UNSNAP_THRESHOLD)
			{
				Detach();
			}
		}
    }
    
    /// <summary>
    /// Returns null unless a hand is attached and stock remains. Otherwise it spawns at the
    /// dispenser's pose and clears Actor without resetting the hand model or starting the cooldown.
    /// In tutorial scenes the count is not decremented.
    /// </summary>
    public GameObject TakeGrenade()
    {
        if(Actor && GrenadeCount > 0)
        {
			if(!isTutorial)
			{
				anim.SetInteger("GrenadeCount", anim.GetInteger("GrenadeCount") - 1);
            	Player.GrenadeCount = anim.GetInteger("GrenadeCount");
            	grenadeCountText.text = anim.GetInteger("GrenadeCount").ToString();
			}

            anim.SetTrigger("Taken");
            anim.SetBool("Popped", false);
			Transform newGrenade = Instantiate(grenadePrefab, transform.position, transform.rotation);
			Actor = null;
            return newGrenade.gameObject;
        }
        
        return null;
    }

	protected override void OnTouched(Hand actor)
	{
		// Handlegun.nextReAttach is a cooldown shared with the gun, so a hand released by Detach
		// cannot re-grab for reAttachDelay seconds.
		if(!Actor && anim.GetInteger("GrenadeCount") > 0 && Time.time >= Handlegun.nextReAttach)
		{
			Actor = actor;
			anim.SetBool("Popped", true);
            activateAudio.PlayOneShot(dispenseSound);
            Attach();
		}	
	}

	protected override void OnApproachedBy(Hand actor)
	{
		anim.SetBool("Popped", true);
        activateAudio.PlayOneShot(dispenseSound);
    }

    protected override void OnRetreatFrom(Hand actor)
	{
		anim.SetBool("Popped", false);
	}

    public void Attach()
    {
        Actor.transform.SetParent(transform);

        Actor.handAnimator.SetBool("Drive", false);
        Actor.handAnimator.SetBool("Gun", false);
        Actor.handAnimator.SetBool("Grenade", false);
        Actor.handAnimator.SetBool("Open", true);

        // A right hand without rightHandOffset falls through to the left offset; with neither set,
        // the hand is parented but keeps its local pose.
        if (Actor.isRightHand && rightHandOffset)
        {
            Actor.GetComponent<HandToControllerTracking>().OnAttach(rightHandOffset);
            Actor.transform.localPosition = rightHandOffset.localPosition;
            Actor.transform.localRotation = rightHandOffset.localRotation;
        }
        else if(leftHandOffset)
        {
            Actor.GetComponent<HandToControllerTracking>().OnAttach(leftHandOffset);
            Actor.transform.localPosition = leftHandOffset.localPosition;
            Actor.transform.localRotation = leftHandOffset.localRotation;
        }
    }

    public void Detach()
	{
		anim.SetBool("Popped", false);
        Actor.ResetHandModel(true);
        Actor.justReleased = true;
		Actor = null;
		Handlegun.nextReAttach = Time.time + reAttachDelay;
	}

    /// <summary>
    /// Releases the hand without setting justReleased or starting the re-attach cooldown, unlike
    /// Detach.
    /// </summary>
    public void SoftDetach()
	{
		anim.SetBool("Popped", false);
        Actor.ResetHandModel(true);
        Actor = null;
    }

    private void GotGrenadePowerup(PowerUpType type)
    {
        int count = anim.GetInteger("GrenadeCount");

        // The result is then capped at 8; for example, 6 + 4 = 10 becomes 8.
        if(type == PowerUpType.Grenade)
            count += GRENADES_PER_POWERUP;
        else if (type == PowerUpType.GrenadeLarge)
            count += 4;

        if (type == PowerUpType.Grenade || type == PowerUpType.GrenadeLarge)
        {
            if (isTutorial)
            {
                // Tutorial stock is forced to 99 on any grenade power-up and shown as infinite.
                count = 99;
            }
            else
            {
                if (count > MAX_GRENADES)
                {
                    count = MAX_GRENADES;
                }
            }

            anim.SetInteger("GrenadeCount", count);

            if (isTutorial)
            {
                grenadeCountText.text = "∞";
            }
            else
            {
                Player.GrenadeCount = count;
                grenadeCountText.text = anim.GetInteger("GrenadeCount").ToString();
            }
        }
    }

    public void ClearGrenades()
    {
        anim.SetInteger("GrenadeCount", 0);
        Player.GrenadeCount = 0;
        grenadeCountText.text = anim.GetInteger("GrenadeCount").ToString();
    }

	/// <summary>
	/// Trigger and activation input do nothing here; grabbing goes through OnTouched and
	/// TakeGrenade.
	/// </summary>
	public override void TriggerDown(float triggerWeight) { }
	public override void TriggerUp() { }
	protected override void OnActivate() { }
	public override void Activate(Hand actor) { }
	public override void Deactivate() { }
	protected override void OnDeactivate() { }
}

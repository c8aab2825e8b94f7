/*
 * Turns per-frame controller input into hand behaviour: grabbing and releasing interactables,
 * drawing and holstering a sidearm, taking grenades, pressing menu and dash buttons, and driving
 * the hand's animator. Subclasses implement ProcessControllerInput, which Update calls first each
 * frame, so the analog values and pressed/released edge flags must be set there. The hand is free
 * under its tracking-space parent, parented to an object (AttachedTo), or gripping an object
 * (grippedObject) whose Interactable it has activated as Actor. Trigger colliders pick the nearest
 * proximity interactable into ClosestTouched. Static flags for pause, menu, hold lock and swap
 * lock are shared by both hands.
 */
using OVR;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR;

public abstract class Hand : MonoBehaviour
{
    public const float THROW_TIMING = -3.0f;
    public const float THROW_POWER = 3.0f;
    /// <summary>
    /// Seconds after a release or a new highlight during which grip grabs and OnTriggerStay rescans
    /// are skipped; it is compared against Time.time, so it does not count down while
    /// Time.timeScale is zero.
    /// </summary>
    private const float AFTER_RELEASE_INTERACT_COOLDOWN = 0.35f;
    private const float AFTER_GRAB_DASH_PRESS_INTERVAL = 1.0f;
    /// <summary>
    /// Delay after a pressed button is let go before CanPressDashButton allows another press; it is
    /// measured in real time, so it also counts down while time is stopped.
    /// </summary>
    private const float AFTER_PRESS_REPEAT_INTERVAL = 0.35f;
    /// <summary>
    /// Minimum press length in seconds: ContinueButtonPress calls PressButton only once pressUntil
    /// - startedPress reaches this value.
    /// </summary>
    private const float TIME_FOR_BUTTON_PRESS = 0.04f;
    /// <summary>
    /// Seconds button one must be held with nothing gripped before Update tries a sword draw.
    /// </summary>
    private const float SWORD_DRAW_HOLD_DURATION = 0.5f;

    public bool isRightHand;
    public AudioSource highlightSound;
    public Animator handAnimator;
    public GameObject handRig;

    public Handlegun defaultGun;
    public MenuPointer menuPointer;

    public GrenadeDispenser grenadeDispenser;

    public bool PrimaryButtonPressed { get; protected set; }
    public bool PrimaryButtonReleased { get; protected set; }

    public bool SecondaryButtonPressed { get; protected set; }
    public bool SecondaryButtonReleased { get; protected set; }

    public bool ThumbstickPressed { get; protected set; }
    public bool ThumbstickReleased { get; protected set; }

    /// <summary>
    /// Button state from the previous ProcessControllerInput call; subclasses compare it with the
    /// current reading to derive the Pressed/Released flags.
    /// </summary>
    protected bool buttonOneDown;

    protected bool buttonTwoDown;

    protected bool pauseDown;

    protected bool thumbstickDown;

    /// <summary>
    /// Analog trigger value; any value above zero counts as held, both for the animator and in
    /// TriggerStateEvents.
    /// </summary>
    protected float triggerInput;

    protected float gripInput;

    public Vector2 ThumbstickDirection { get; protected set; } = Vector2.zero;

    protected GameObject grippedObject;

    protected Transform trackingSpace;

    protected HandToControllerTracking tracking;

    /// <summary>
    /// Accumulated seconds button one has been down; reset on release and on every frame the menu
    /// is open.
    /// </summary>
    protected float buttonOneHoldDuration;

    /// <summary>
    /// Set for a single frame by the left-hand subclass when its pause input fires; being static,
    /// it can be read without knowing which hand set it.
    /// </summary>
    public static bool pausePressed;

    public static bool menuOpen;

    /// <summary>
    /// Real-time stamp before which CanPressDashButton refuses new presses.
    /// </summary>
    private float nextDashPress;

    private SphereCollider sphereCol;

    private float startedPress;

    /// <summary>
    /// Real time at which Update ends the current press; each ContinueButtonPress call extends it,
    /// so the press lasts only while something keeps calling that method.
    /// </summary>
    private float pressUntil;

    /// <summary>
    /// The button currently being pressed, whether it came from the menu pointer or a dash button;
    /// at most one at a time.
    /// </summary>
    private BikeButton pressingButton;

    /// <summary>
    /// Remembers whether the trigger was above zero, so a menu press fires once per pull and
    /// TriggerUp fires once per release.
    /// </summary>
    private bool triggerHeld;

    /// <summary>
    /// True only when button one went down while a sidearm was already gripped; it keeps the
    /// release that ends a sword-draw hold from holstering the sword just drawn.
    /// </summary>
    private bool pressedWhileHolding;

    /// <summary>
    /// Fixed buffer for OverlapSphereNonAlloc; at most 10 colliders are seen per check and any
    /// extra ones are dropped.
    /// </summary>
    private Collider[] hits = new Collider[10];

    private int hitCount;

    /// <summary>
    /// Mask with only layer 23 set; used by the paused-time dash-button scan in Update.
    /// </summary>
    private LayerMask interactableLayer = 1 << 23;

    private GameObject possibleItem;

    private Interactable possibleInteractable;

    private PointsToInteractable pti;

    /// <summary>
    /// Scratch reference reused by several branches; each branch re-fetches it before use, and
    /// DrawSidearm grabs whatever was last stored here.
    /// </summary>
    private Sidearm sidearm;

    [HideInInspector]
    public bool justReleased;

    [HideInInspector]
    public float nextInteract;

    /// <summary>
    /// Set once in Start from the active scene name; in that case Update skips all weapon handling,
    /// and only the left hand plays a crushing pose on grip or trigger.
    /// </summary>
    private bool isEpilogue;

    public GameObject AttachedTo
    {
        // Anything other than the tracking space recorded in Start counts as attached; null means
        // the hand is still under the tracking space.
        get
        {
            if (trackingSpace == transform.parent)
            {
                return null;
            }

            return transform.parent.gameObject;
        }
    }

    public bool GripDown
    {
        // Any grip value above zero counts as down; there is no threshold.
        get
        {
            return gripInput > 0.0f;
        }
    }

    /// <summary>
    /// Nearest proximity interactable the hand overlaps, chosen in CheckForInteractableCollision
    /// and cleared in OnTriggerExit.
    /// </summary>
    public GameObject ClosestTouched { get; protected set; }

    /// <summary>
    /// Static lock: while true, CloseHand grabs nothing for either hand.
    /// </summary>
    public static bool HoldLock { get; set; }

    /// <summary>
    /// Static lock: while true, thumbstick clicks don't cycle power-ups; Awake clears it whenever a
    /// hand is created.
    /// </summary>
    public static bool SwapLocked { get; set; }

    private void Awake()
    {
        sphereCol = GetComponent<SphereCollider>();
        tracking = GetComponent<HandToControllerTracking>();
        SwapLocked = false;
    }        

    protected virtual void Start()
    {
        // The initial parent is taken as the tracking space, which AttachedTo compares with and
        // ResetHandModel returns to, so the hand must start parented under it.
        trackingSpace = transform.parent;

        isEpilogue = SceneManager.GetActiveScene().name.ToLower().Contains("epilogue");
    }

    /// <summary>
    /// Order matters: input is read first so every branch sees this frame's edges, then the grip is
    /// checked against the Interactable's Actor, trigger events run, and the pending button press
    /// ends once its deadline passes.
    /// </summary>
    void Update()
    {
        // The menu pose is suppressed while something is highlighted.
        if (ClosestTouched != null)
        {
            handAnimator.SetBool("MenuOpen", false);
        }
        else
        {
            handAnimator.SetBool("MenuOpen", menuOpen);
        }
                
        ProcessControllerInput();

        handAnimator.SetBool("Grip", GripDown);
        handAnimator.SetBool("IndexDown", (triggerInput > 0.0f));
        handAnimator.SetBool("ThumbDown", buttonOneDown);
        
        if (menuOpen)
        {
            // Holding button one while the menu is open never counts toward a sword draw.
            buttonOneHoldDuration = 0.0f;

            if (PrimaryButtonPressed)
            {
                pressingButton = menuPointer.PressHighlighted();
                // Menu presses last 0.02 s of real time; the check near the end of Update then
                // unpresses the button.
                pressUntil = Time.realtimeSinceStartup + 0.02f;
            }

            if (SecondaryButtonPressed)
            {
                GameMenu.closeTriggered = true;
            }

            // In the menu, grip grabs the highlighted object only after the interact cooldown and
            // only if the hand is free; letting go detaches whatever the hand is parented to, or
            // releases the gripped object.
            if (GripDown)
            {
                if (!grippedObject &&
                    Time.time >= nextInteract &&
                    AttachedTo == null &&
                    ClosestTouched != null)
                {
                    CloseHand(ClosestTouched);
                }
            }
            else
            {
                if (AttachedTo)
                {
                    AttachedTo.GetComponent<Handlegun>()?.Detach();
                    AttachedTo?.GetComponent<GrenadeDispenser>()?.Detach();
                    AttachedTo?.GetComponent<Interactable>()?.Deactivate();
                }
                else if (grippedObject)
                {
                    Release();
                }
            }
        }
        else
        {
            if (isEpilogue)
            {
                if (!isRightHand)
                {
                    handAnimator.SetBool("Crushing", (GripDown || triggerInput > 0.0f));
                }
            }
            else
            {
                // An empty, unattached hand calls Touch on the default gun every frame.
                if (!AttachedTo && !grippedObject)
                {
                    defaultGun.Touch(this);
                }

                // Marks a button-one press that began with a sidearm already in hand, so only that
                // press's release holsters it.
                if (PrimaryButtonPressed && grippedObject)
                {
                    sidearm = grippedObject.GetComponent<Sidearm>();
                    if (sidearm != null)
                    {
                        pressedWhileHolding = true;
                    }
                }

                // A sword draw fires during the hold once button one has been down for
                // SWORD_DRAW_HOLD_DURATION, the hand is empty and the gun's partner isn't held; at
                // 90 fps that is about the 45th frame of the hold.
                if (buttonOneDown && !grippedObject)
                {
                    sidearm = defaultGun.GetComponent<Sidearm>();
                    if (sidearm != null &&
                        buttonOneHoldDuration >= SWORD_DRAW_HOLD_DURATION &&
                        !sidearm.Handlegun.PartnerBeingHeld &&
                        sidearm.AttemptSwordDraw())
                    {
                        DrawSidearm();
                    }
                }

                // On release, an empty hand tries a normal sidearm draw, and the hold timer resets
                // either way; since CloseHand clears pressedWhileHolding, the release after a
                // sword draw does not holster.
                if (PrimaryButtonReleased)
                {
                    if (grippedObject)
                    {
                        sidearm = grippedObject.GetComponent<Sidearm>();
                        if (sidearm != null &&
                            pressedWhileHolding)
                        {
                            sidearm.Handlegun.defaultHolster.HolsterWeapon(true);
                        }
                    }
                    else
                    {
                        sidearm = defaultGun.GetComponent<Sidearm>();
                        if (sidearm != null && sidearm.AttemptSidearmDraw())
                        {
                            DrawSidearm();
                        }
                    }

                    buttonOneHoldDuration = 0.0f;
                }

                // With a sidearm gripped, button two enters missile mode until it is released;
                // while attached to a sidearm, it swaps to the grenade dispenser if that has
                // grenades and no Actor, otherwise it leaves any dispenser and touches the default
                // gun.
                if (SecondaryButtonPressed)
                {
                    if (grippedObject)
                    {
                        sidearm = grippedObject.GetComponent<Sidearm>();
                        if (sidearm != null)
                        {
                            sidearm.EnterMissileMode();
                        }
                    }
                    else if (AttachedTo != null && Time.timeScale > 0.0f)
                    {
                        sidearm = AttachedTo.GetComponent<Sidearm>();
                        if (sidearm != null &&
                            grenadeDispenser.GrenadeCount > 0 &&
                            grenadeDispenser.Actor == null)
                        {
                            sidearm.Handlegun.SoftDetach();
                            grenadeDispenser.Touch(this);
                        }
                        else
                        {
                            if (AttachedTo.GetComponent<GrenadeDispenser>() != null)
                            {
                                AttachedTo.GetComponent<GrenadeDispenser>().SoftDetach();
                            }
                            defaultGun.Touch(this);
                        }
                    }
                }

                if (SecondaryButtonReleased && grippedObject)
                {
                    sidearm = grippedObject.GetComponent<Sidearm>();
                    if (sidearm != null)
                    {
                        sidearm.ExitMissileMode(false);
                    }
                }

                // A thumbstick click cycles power-ups on an attached sidearm unless SwapLocked is
                // set.
                if (ThumbstickPressed && AttachedTo && !SwapLocked)
                {
                    sidearm = AttachedTo.GetComponent<Sidearm>();
                    if (sidearm != null)
                    {
                        sidearm.CyclePowerUp();
                    }
                }

                // Gripping while attached to the grenade dispenser takes a grenade and grabs it; a
                // gripped gun's laser pointer follows the grip.
                if (GripDown)
                {
                    if (AttachedTo != null &&
                        Time.timeScale > 0.0f &&
                        AttachedTo.GetComponent<GrenadeDispenser>() != null)
                    {
                        GameObject grenade = AttachedTo.GetComponent<GrenadeDispenser>().TakeGrenade();
                        if (grenade != null)
                        {
                            CloseHand(grenade);
                        }
                    }

                    if (grippedObject != null && grippedObject.GetComponent<Handlegun>() != null)
                    {
                        grippedObject.GetComponent<Handlegun>().LaserPointerPower(true);
                    }
                }
                else
                {
                    // Letting go of grip drops a held grenade, but not while time is stopped; a
                    // gun stays held and only its laser is switched off.
                    if (grippedObject != null)
                    {
                        if (grippedObject.GetComponent<Grenade>() != null &&
                            Time.timeScale > 0.0f)
                        {
                            Release();
                        }
                        else if (grippedObject.GetComponent<Handlegun>() != null)
                        {
                            grippedObject.GetComponent<Handlegun>().LaserPointerPower(false);
                        }
                    }
                }
            }
        }

        // If the gripped object's Actor is no longer this hand, the hand lets go; anything gripped
        // must carry an Interactable.
        if (grippedObject != null &&
            grippedObject.GetComponent<Interactable>().Actor != this)
        {
            Release();
        }

        TriggerStateEvents();

        // Ends the current press once real time passes pressUntil and starts the repeat cooldown.
        if (pressingButton != null &&
            Time.realtimeSinceStartup > pressUntil)
        {
            startedPress = 0.0f;
            pressUntil = 0.0f;
            pressingButton.UnpressButton();
            pressingButton = null;
            nextDashPress = Time.realtimeSinceStartup + AFTER_PRESS_REPEAT_INTERVAL;
        }

        // While time is stopped, the point pose comes from polling a 0.3-unit sphere on layer 23
        // for colliders whose tag contains DashButton.
        if (Time.timeScale == 0.0f)
        {
            hitCount = Physics.OverlapSphereNonAlloc(transform.position,
                0.3f, hits, interactableLayer, QueryTriggerInteraction.Collide);
            bool found = false;
            for (int i = 0; i < hitCount; i++)
            {
                if (hits[i].tag.Contains("DashButton"))
                {
                    found = true;
                    break;
                }
            }
            handAnimator.SetBool("Point", found);
        }
    }

    /// <summary>
    /// Reparents the hand to the tracking space and clears every animator pose; with releaseGrip it
    /// also forgets the gripped object without deactivating it, which Release does beforehand.
    /// </summary>
    public void ResetHandModel(bool releaseGrip = false)
    {
        if (releaseGrip)
        {
            grippedObject = null;
        }

        transform.SetParent(trackingSpace);
        handAnimator.SetBool("Open", false);
        handAnimator.SetBool("IndexDown", false);
        handAnimator.SetBool("Drive", false);
        handAnimator.SetBool("Gun", false);
        handAnimator.SetBool("Grip", false);
        handAnimator.SetBool("Grenade", false);
        handAnimator.SetBool("ThumbDown", false);
        handAnimator.SetBool("Point", false);
    }

    public string GrippedObject
    {
        // Name of the gripped object, or an empty string when nothing is held.
        get
        {
            if (grippedObject)
            {
                return grippedObject.name;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Only one button can be pressed at a time, and a new press waits for the repeat interval.
    /// </summary>
    public bool CanPressDashButton(BikeButton button)
    {
        // Uses real time, so presses still work while Time.timeScale is zero.
        return (pressingButton == null || pressingButton == button)
            && Time.realtimeSinceStartup >= nextDashPress;
    }

    /// <summary>
    /// Starts a press only when no button is being pressed; the first deadline is two unscaled
    /// frames ahead, so the press ends unless ContinueButtonPress keeps extending it.
    /// </summary>
    public void StartButtonPress(BikeButton button)
    {
        if (pressingButton == null)
        {
            startedPress = Time.realtimeSinceStartup;
            pressUntil = Time.realtimeSinceStartup + Time.unscaledDeltaTime * 2.0f;
            pressingButton = button;
        }
    }

    public void ContinueButtonPress()
    {
        // Each call adds one frame's unscaled time; at 90 fps (about 0.011 s per frame) with a
        // 0.022 s start window, the span reaches 0.044 s after two calls, and PressButton then
        // runs on that call and every later one.
        pressUntil += Time.unscaledDeltaTime;
        if (pressingButton != null &&
            pressUntil - startedPress >= TIME_FOR_BUTTON_PRESS)
        {
            pressingButton.PressButton();
        }
    }

    /// <summary>
    /// Must set the analog inputs, the button-down fields and every Pressed/Released flag once per
    /// frame; Update reads them right after.
    /// </summary>
    abstract protected void ProcessControllerInput();

    /// <summary>
    /// Forwards trigger down/up to the interactable the hand holds or is attached to; with the menu
    /// open, a fresh pull presses the highlighted menu entry. possibleInteractable is not refreshed
    /// in that branch or when the hand is empty, so it keeps its last value.
    /// </summary>
    private void TriggerStateEvents()
    {
        if (menuOpen &&
            !triggerHeld &&
            triggerInput > 0.0f)
        {
            pressingButton = menuPointer.PressHighlighted();
            pressUntil = Time.realtimeSinceStartup + 0.02f;
            triggerHeld = true;
        }
        else if (grippedObject)
        {
            possibleInteractable = grippedObject.GetComponent<Interactable>();
        }
        else if (AttachedTo)
        {
            possibleInteractable = AttachedTo.GetComponent<Interactable>();
        }

        if (triggerInput > 0.0f)
        {
            triggerHeld = true;
            if (possibleInteractable != null)
            {
                possibleInteractable.TriggerDown(triggerInput);
            }
        }
        else
        {
            // TriggerUp is sent once, on the first frame the trigger drops to zero.
            if (triggerHeld && triggerInput <= 0.0f)
            {
                triggerHeld = false;
                if (possibleInteractable != null)
                {
                    possibleInteractable.TriggerUp();
                }
            }
        }
    }

    private void CloseHand(GameObject target)
    {
        // Grabs are refused while HoldLock is set or time is stopped; the target must have an
        // Interactable, which is activated with this hand.
        if (target != null && !HoldLock && Time.timeScale > 0.0f)
        {
            TouchRumble();
            grippedObject = target;
            grippedObject.GetComponent<Interactable>().Activate(this);
            // Blocks dash-button presses for 1 s after a grab.
            nextDashPress = Time.realtimeSinceStartup + AFTER_GRAB_DASH_PRESS_INTERVAL;
            pressedWhileHolding = false;
        }
    }

    private void Release()
    {
        // Deactivates only if this hand is still the Actor, so another hand's grab is left in
        // place; then it resets the model and starts the interact cooldown.
        if (grippedObject != null && grippedObject.GetComponent<Interactable>().Actor == this)
        {
            grippedObject.GetComponent<Interactable>().Deactivate();
        }
        ResetHandModel(true);
        justReleased = true;
        nextInteract = Time.time + AFTER_RELEASE_INTERACT_COOLDOWN;
    }
    
    private void OnTriggerStay(Collider other)
    {
        // Once the cooldown has passed, overlaps are rescanned every physics step, so a nearer
        // interactable can replace the current highlight.
        if (Time.time >= nextInteract)
        {
            CheckForInteractableCollision(other);
            justReleased = false;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        // Enter checks run without the interact cooldown.
        CheckForInteractableCollision(other);
        if (other.tag == "DashButton")
        {
            handAnimator.SetBool("Point", true);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        // Clears the highlight when the hand leaves either the highlighted object or a
        // PointsToInteractable proxy for it, and tells the interactable the hand retreated.
        if (other.gameObject == ClosestTouched)
        {
            handAnimator.SetBool("Open", false);
            ClosestTouched.GetComponent<Interactable>().RetreatFrom(this);
            ClosestTouched = null;
        }
        else
        {
            pti = other.gameObject.GetComponent<PointsToInteractable>();
            if (pti != null && pti.interactable.gameObject == ClosestTouched)
            {
                ClosestTouched = null;
                handAnimator.SetBool("Open", false);
                pti.interactable.RetreatFrom(this);
            }
        }
        
        if (other.tag == "DashButton")
        {
            handAnimator.SetBool("Point", false);
        }
    }

    /// <summary>
    /// Resolves a collider to an Interactable, directly or through a PointsToInteractable proxy,
    /// and highlights it if nothing is highlighted yet or if it is nearer than the current one.
    /// </summary>
    private void CheckForInteractableCollision(Collider other)
    {
        // avoid scanning for interactable if already carrying something
        if (!grippedObject && AttachedTo == null)
        {
            possibleItem = other.gameObject;
            possibleInteractable = possibleItem.GetComponent<Interactable>();
            if (possibleInteractable == null)
            {
                pti = possibleItem.GetComponent<PointsToInteractable>();
                if (pti != null)
                {
                    possibleInteractable = pti.interactable;
                    possibleItem = possibleInteractable.gameObject;
                }
            }

            if (possibleInteractable != null)
            {
                if (ClosestTouched == null)
                {
                    SetClosest(possibleInteractable);
                }
                else if (possibleItem != ClosestTouched)
                {
                    // calculate proper distance for sphere radius
                    Vector3 localCenter = sphereCol.center;
                    // Rotates the collider's local center into world space without scale; a center
                    // of (0, 0, 0.1) puts the focus point 0.1 units along the hand's forward axis.
                    Vector3 worldOffset = transform.forward * localCenter.z +
                        transform.up * localCenter.y +
                        transform.right * localCenter.x;
                    Vector3 worldFocus = transform.position + worldOffset;
                    
                    // Squared distances are enough to tell which object is nearer.
                    float sqTouching = (ClosestTouched.transform.position - worldFocus).sqrMagnitude;
                    float sqNew = (possibleItem.transform.position - worldFocus).sqrMagnitude;
                    if (sqNew < sqTouching)
                    {
                        ClosestTouched.GetComponent<Interactable>()?.RetreatFrom(this);
                        SetClosest(possibleInteractable);
                    }
                }
            }
        }
    }

    private void SetClosest(Interactable closest)
    {
        // Interactables without proximityInteract are never highlighted, and ClosestTouched keeps
        // its previous value.
        if (!closest.proximityInteract)
        {
            return;
        }

        if (highlightSound != null)
            highlightSound.Play();
        ClosestTouched = closest.gameObject;
        TouchRumble();
        handAnimator.SetBool("Open", true);
        // A new highlight also restarts the interact cooldown, so grip can't grab it within 0.35
        // s.
        nextInteract = Time.time + AFTER_RELEASE_INTERACT_COOLDOWN;
        closest.ApproachedBy(this);
    }

    private void DrawSidearm()
    {
        // Leaves the grenade dispenser first if attached to it, then grabs the sidearm last stored
        // in the sidearm field.
        if (AttachedTo != null && AttachedTo.GetComponent<GrenadeDispenser>() != null)
        {
            AttachedTo.GetComponent<GrenadeDispenser>().SoftDetach();
        }
        CloseHand(sidearm.gameObject);
    }

    /// <summary>
    /// Backend hooks for haptics, tracking state, controller motion in local terms and input focus.
    /// </summary>
    abstract public void TouchRumble();

    abstract public void WeaponFireRumble();

    abstract public bool IsTracking();

    abstract public Vector3 ControllerLocalAcceleration();

    abstract public Vector3 ControllerLocalVelocity();

    abstract public bool HasInputFocus();
}

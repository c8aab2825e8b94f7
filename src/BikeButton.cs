using UnityEngine;
using UnityEngine.Events;

/*
 * Pushbutton monobehaviour for a VR runner panel button.
 */
public class BikeButton : MonoBehaviour
{
    public const float HIGHLIGHT_DURATION = 0.1f;
    private const float MIN_PRESS_INTERVAL = 0.5f;
    /// <summary>
    /// At most five overlapping colliders are checked per frame; any beyond that are missed.
    /// </summary>
    private Collider[] hits = new Collider[5];


    private Animator anim;
    public LayerMask pressingLayers;        // the layers the button detects pressing on
    public UnityEvent onButtonPressed;      // events invoked when the button is successfully pressed
    public AudioSource source;
    public AudioClip pressClip;             // played every time a player successfully presses a button
    public AudioClip highlightClip;         // played when very infrequently to highlight the button
    private Hand pressingHand;              // the hand currently depressing this button
    private float highlightEnds;            // the time the highlight of the button ends
    private int hitCount;                   // the number of hit enviroment pressing colliders
    public bool canPressOnPause;            // whether a button can be pressed while the game is paused
    private BoxCollider pressArea;          // the volume lowering the button gets pressed
    private Hand hand;
    private float nextPressAllowed;         // the realtime after which the button will allow a press again

    void Awake()
    {
        anim = GetComponent<Animator>();
        pressArea = GetComponent<BoxCollider>();
    }

    // Update is called once per frame
    void Update()
    {
        // Real time is used so highlight and press timing keep working while timeScale is 0 during
        // pause.
        if (Time.realtimeSinceStartup > highlightEnds && anim.GetBool("Highlighted"))
        {
            UnhighlightButton(); // no longer highlighted
        }
        // While paused, trigger callbacks do not run, so pointer overlap is polled directly.
        if (Time.timeScale == 0 && canPressOnPause && Time.realtimeSinceStartup >= nextPressAllowed)
        {
            hitCount = Physics.OverlapBoxNonAlloc(transform.TransformPoint(pressArea.center),
                Vector3.Scale(pressArea.size * 0.5f, transform.lossyScale), hits, transform.rotation, pressingLayers,
                QueryTriggerInteraction.Ignore); // checks whether any hit boxes are touching the button volume
            for (int i = 0; i < hitCount; ++i)
            {
                if (hits[i].tag == "Pointer")
                {
                    if (pressingHand != null)
                    {
                        // Stops when a hand is already pressing, so one pointer yields at most one
                        // press per interval.
                        break; // button is already being pressed
                    }
                    PressButton();
                    break; // a hand is already pressing the button
                }
            }
        }
        // enforce a minimum amount of time between button presses
        if (Time.realtimeSinceStartup >= nextPressAllowed) // done separately in case it is changed by the check above
        {
            anim.SetBool("Depressed", false);
        }

    }

    private void OnTriggerEnter(Collider other)
    {
        StartPressing(other);
    }

    private void OnTriggerStay(Collider other)
    {
        ContinuePressing(other);
    }

    private void StartPressing(Collider other)
    {
        if (other.gameObject.tag == "Pointer")
        {
            hand = other.attachedRigidbody.gameObject.GetComponent<Hand>();
            // A new press starts only when no hand holds the button, so a second hand cannot take
            // it over.
            if (hand != null && hand.CanPressDashButton(this) && pressingHand == null)
            {
                hand.StartButtonPress(this);
                pressingHand = hand;
            }
        }
    }

    private void ContinuePressing(Collider other)
    {
        if (other.gameObject.tag == "Pointer")
        {
            hand = other.attachedRigidbody.gameObject.GetComponent<Hand>();
            // Only the hand that started the press may continue it.
            if (hand != null && hand.CanPressDashButton(this) && pressingHand == hand)
            {
                hand.ContinueButtonPress();
            }
        }
    }

    /**
     * The button is highlighted.
     */
    public void HighlightButton()
    {
        if (!anim.GetBool("Highlighted"))
        {
            anim.SetBool("Highlighted", true);
            // Does not interrupt a sound already playing, such as a press click.
            if (!source.isPlaying)
            {
                source.clip = highlightClip;
                source.Play();
            }
        }
        // Refreshed on every call, so the highlight stays while it is called each frame and ends
        // 0.1 s after the last call.
        highlightEnds = Time.realtimeSinceStartup + HIGHLIGHT_DURATION;
    }

    /**
     * Stops highlighting the button.
     */
    public void UnhighlightButton()
    {
        anim.SetBool("Highlighted", false);
        anim.SetBool("Depressed", false);
    }

    /**
     * The button is pressed, with sound and invokation of its event.
     */
    public void PressButton()
    {
        // Further presses are ignored while the button is held down, which with nextPressAllowed
        // keeps presses at least 0.5 s apart.
        if (!anim.GetBool("Depressed"))
        {
            anim.SetBool("Depressed", true);
            source.clip = pressClip;
            source.Play();
            onButtonPressed?.Invoke();
            nextPressAllowed = Time.realtimeSinceStartup + MIN_PRESS_INTERVAL;
        }
    }

    /**
     * The player has finished pressing the button.
     */
    public void UnpressButton()
    {
        anim.SetBool("Depressed", false);
        // Releases the hand so another hand can start a press.
        pressingHand = null;
    }
}

/*
 * Drives one hand's laser pointer for a menu, paired with the other hand's MenuPointer through
 * other so that only one hand points at a time. The Animator bools MenuOpen and MenuPoint gate
 * pointing. SetMenuPoint sets MenuPoint while the hand's ray meets a collider tagged Menu, and
 * StartPointing needs both bools. While pointing, a ray is cast each physics step, or each frame
 * when time is stopped, to draw the beam and find a BikeButton to highlight, which
 * PressHighlighted then presses.
 */
using UnityEngine;

public class MenuPointer : MonoBehaviour {
    public MenuPointer other;
    public GameObject pointer;
    public Transform tip;
    public LayerMask pointerHitLayers;
    public LayerMask beginPointDetectLayer;
    public float duration = 0.05f;
    public float maxPointerDistance = 1f;
    public HandToControllerTracking tracker;

    private LineRenderer lineRenderer;
    private RaycastHit[] hits = new RaycastHit[1];
    private Collider[] sphereHits = new Collider[1];   
    private float hideAt;
    private BikeButton highlightedButton;
    private Animator anim;

    public bool IsPointing { get; private set; }

    void Awake() {
        anim = GetComponent<Animator>();
        lineRenderer = pointer.GetComponent<LineRenderer>();
    }

    /// <summary>
    /// FixedUpdate does not run while Time.timeScale is 0, so the pointer is updated here instead
    /// when time is stopped; the hide timer uses real time for the same reason.
    /// </summary>
    void Update() {
        if (Time.timeScale <= 0f)
            AdjustPointer();
        // Each ShowLine pushes hideAt forward by duration, so the beam and tip vanish about
        // duration seconds after the last frame that drew them.
        if (lineRenderer.enabled && Time.realtimeSinceStartup > hideAt) {
            lineRenderer.enabled = false;
            tip.gameObject.SetActive(false);
        }
    }

    void FixedUpdate() {
        if(Time.timeScale > 0f)
            AdjustPointer();
    }

    private void AdjustPointer() {
        SetMenuPoint();
        if (IsPointing) {
            // Button layers are tried first. Only on a miss does the begin-point layer shorten the
            // beam, without a tip, and if neither layer is hit the beam runs the full
            // maxPointerDistance.
            int points = Physics.RaycastNonAlloc(pointer.transform.position, pointer.transform.right, hits, maxPointerDistance, pointerHitLayers, QueryTriggerInteraction.Ignore);
            if (points > 0) {
                ShowLine(hits[0].distance, true);
                // Read again on every hit, so the highlight follows the latest ray. A collider
                // without a BikeButton leaves it null, and PressHighlighted then does nothing.
                highlightedButton = hits[0].transform.gameObject.GetComponent<BikeButton>();
                if (highlightedButton != null) {
                    highlightedButton.HighlightButton();
                }
            }
            else {
                points = Physics.RaycastNonAlloc(pointer.transform.position, pointer.transform.right, hits, maxPointerDistance, beginPointDetectLayer, QueryTriggerInteraction.Ignore);
                if (points > 0) {
                    ShowLine(hits[0].distance, false);
                    highlightedButton = null;
                    return;
                }
                ShowLine(maxPointerDistance, false);
                highlightedButton = null;
            }
        }
        else {
            highlightedButton = null;
        }
    }

    public void StartPointing() {
        // Refused while the other hand is pointing, or unless the animator has both MenuOpen and
        // MenuPoint set.
        if (!other.IsPointing && anim.GetBool("MenuOpen") && anim.GetBool("MenuPoint")) {
            IsPointing = true;
            tracker.EnablePointerColliders();
        }
    }

    public void StopPointing() {
        IsPointing = false;
        pointer.SetActive(false);
        tracker.DisablePointerColliders();
        // Need to make sure the other hand has correct pointer state after this hand changes.
        if (anim.GetBool("MenuOpen")) {
            other.SetMenuPoint(true);
        }
    }

    public void NonLaserPoint() {
        tracker.EnablePointerColliders();
    }

    public BikeButton PressHighlighted() {
        if(highlightedButton != null) {
            highlightedButton.PressButton();
        }
        return highlightedButton;
    }

    /// <summary>
    /// The beam runs along the x axis because the rays are cast along pointer.transform.right. With
    /// hit true it reads hits[0], so it must follow a raycast that filled the buffer.
    /// </summary>
    public void ShowLine(float distance, bool hit) {
        pointer.SetActive(true);
        lineRenderer.enabled = true;
        lineRenderer.SetPositions(new Vector3[] { Vector3.zero, new Vector3(distance, 0f, 0f) });
        if (hit) {
            tip.position = hits[0].point;
            tip.gameObject.SetActive(true);
            tip.LookAt(hits[0].point - hits[0].transform.forward);
        } else {
            tip.gameObject.SetActive(false);
        }

        hideAt = Time.realtimeSinceStartup + duration;
    }

    public void SetMenuPoint(bool instantActive = false) {
        // Can't point without the menu open!
        if (!anim.GetBool("MenuOpen")) {
            anim.SetBool("MenuPoint", false);
            return;
        }

        // Uses the begin-point layer and the shared hits buffer. With instantActive, which
        // StopPointing on the other hand passes, this hand starts pointing at once when its ray is
        // on the menu.
        int points = Physics.RaycastNonAlloc(pointer.transform.position, pointer.transform.right, hits, maxPointerDistance, beginPointDetectLayer, QueryTriggerInteraction.Ignore);
        if (points > 0) {
            if (hits[0].collider.gameObject.tag == "Menu") {
                anim.SetBool("MenuPoint", true);
                if (instantActive) {
                    StartPointing();
                    return;
                }
            }
            else {
                anim.SetBool("MenuPoint", false);
            }
        }
        else {
            anim.SetBool("MenuPoint", false);
        }
    }
}

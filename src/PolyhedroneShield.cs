/*
 * Tracks lost pods in the Animator's LostPods integer and fires shieldLowered when the count
 * reaches four.
 */
using UnityEngine;
using UnityEngine.Events;

public class PolyhedroneShield : MonoBehaviour {
  public UnityEvent shieldLowered;
  Animator anim;
  public void Awake() {
    anim = GetComponent<Animator>();
  }
  public void LostAPod() {
    anim.SetInteger("LostPods", anim.GetInteger("LostPods") + 1);
    // Exact equality fires the event once, on the fourth loss; later losses push past four
    // silently.
    if (anim.GetInteger("LostPods") == 4) {
      shieldLowered?.Invoke();
    }
  }
}

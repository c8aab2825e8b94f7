using UnityEngine;

/// <summary>
/// A component that starts an animation from a random time point.
///
/// This is primarily for applying to objects that are used in tutorial levels,
/// for aesthetic reasons.
/// </summary>
public class AnimationRandomStart : MonoBehaviour
{
    public string animationName = "";

    // Use this for initialization
    void Start ()
    {
        Animator anim = GetComponent<Animator>();

        if (anim != null)
        {
            // Starts on layer 0 at a random normalised time between 0 and 1 so copies of the same
            // clip play out of step.
            anim.Play(animationName, 0, Random.Range(0.0f, 1.0f));
        }
        else
            Debug.LogError("AnimationRandomStart: Object " + gameObject.name + " does not have an animator.");
    }
}

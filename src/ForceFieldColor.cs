using UnityEngine;

/*
 * Changes the force fields color to green if an enemy enters it, red if the player does.
 */
public class ForceFieldColor : MonoBehaviour
{
    public Animator fieldAnimator;
    public AudioSource fieldPassSource;
    public AudioClip fieldPassGood;      // field shock
    public AudioClip fieldPassBad;      // field pass
    
    private void OnTriggerEnter(Collider other)
    {
        // Traffic and enemies play the good response; the player plays the bad one; other tags are
        // ignored.
        if (other.gameObject.tag == "Traffic" || other.gameObject.tag == "Enemy")
        {
            fieldAnimator.SetTrigger("Good");
            fieldPassSource.clip = fieldPassGood;
            fieldPassSource.Play();
        }
        else if (other.gameObject.tag == "Player")
        {
            fieldAnimator.SetTrigger("Bad");
            fieldPassSource.clip = fieldPassBad;
            fieldPassSource.Play();
        }
        return;
    }

}

/*
 * Each frame, eases the fill of every throttle image toward a target computed from
 * Handlegun.Throttle, reading the current fill from the first image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThrottleUI : MonoBehaviour
{
    public Image[] throttleLevels;
    public float maxThrottleFill = .75f;
    public float neutralThrottleFill = .25f;
    public float throttleLerpSpeed = 1f;

    private void Update()
    {
        float throttleFill = neutralThrottleFill;
        // Positive throttle spans neutral to max, and negative spans neutral to empty: with the
        // defaults, 0.5 gives 0.5 and -1 gives 0.
        if (Handlegun.Throttle > 0)
        {
            throttleFill = neutralThrottleFill + (maxThrottleFill - neutralThrottleFill) * Handlegun.Throttle;
        }
        else
        {
            throttleFill = neutralThrottleFill + (neutralThrottleFill * Handlegun.Throttle);
        }

        throttleFill = Mathf.Lerp(throttleLevels[0].fillAmount, throttleFill, Time.deltaTime * throttleLerpSpeed);
        foreach (Image i in throttleLevels)
        {
            i.fillAmount = throttleFill;
        }
    }
}

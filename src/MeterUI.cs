/*
 * Drives a filled Image as a meter and reports when its fill moves between bands: Empty, Critical,
 * VeryLow, Low, Normal and Full. SetMeter and AdjustMeter each record the band before changing the
 * fill. MeterChanged then recolours the bar and fires onThresholdCross only if the band differs.
 * In the Critical band, Update blinks the colour when criticalBlinkInterval is positive.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Serializable so that a UnityEvent carrying a MeterThreshold can be wired up in the Inspector.
/// </summary>
[System.Serializable]
public class MeterThresholdCrossEvent : UnityEvent<MeterThreshold>
{
}

public class MeterUI : MonoBehaviour
{
    public Image meter;
    public float meterMax = 100f;
    public float meterMaxFill = 1f;
    [Range(0f, 1f)]
    public float lowThreshold = .5f;
    public Color lowColor = Color.yellow;
    [Range(0f, 1f)]
    public float veryLowThreshold = .25f;
    public Color veryLowColor = Color.red;
    [Range(0f, 1f)]
    public float criticalThreshold = .1f;
    public float criticalBlinkInterval;
    public MeterThresholdCrossEvent onThresholdCross;

    Color baseColor;

    public Color BaseColor => baseColor;

    private void Awake()
    {
        // The colour the Image starts with is used for the Normal and Full bands.
        baseColor = meter.color;
    }

    private void Update()
    {
        if (criticalBlinkInterval > 0 && meter.fillAmount <= criticalThreshold)
        {
            // PingPong runs from 0 up to the interval and back, so with an interval of 0.5 the bar
            // goes from veryLowColor to black and back once a second.
            meter.color = Color.Lerp(veryLowColor, Color.black, Mathf.PingPong(Time.time, criticalBlinkInterval) / criticalBlinkInterval);
        }
    }

    public void AdjustMeter(float adjustment)
    {
        MeterThreshold prevThresh = CurrentThreshold();
        // Converts the fill to meter units, adds the adjustment and converts back: a fill of 0.5
        // with meterMax 100 and an adjustment of -20 gives (50 - 20) / 100 = 0.3.
        meter.fillAmount = (((meter.fillAmount * meterMax) + adjustment) / meterMax);
        MeterChanged(prevThresh);
    }

    public void SetMeter(float meterValue)
    {
        MeterThreshold prevThresh = CurrentThreshold();
        // Maps the value onto the fill range: a value of 50 with meterMax 100 and meterMaxFill 0.8
        // gives 0.4.
        meter.fillAmount = (meterValue * meterMaxFill) / meterMax;
        MeterChanged(prevThresh);
    }

    public void SetColor(Color newColor)
    {
        meter.color = newColor;
    }

    void MeterChanged(MeterThreshold prevThresh)
    {
        // Bands are tested from the lowest up, so a fill lands in the first band it satisfies.
        // Empty and Critical set no colour here and leave it to the blink in Update.
        if (meter.fillAmount <= 0f)
        {
            if (prevThresh != MeterThreshold.Empty)
            {
                onThresholdCross.Invoke(MeterThreshold.Empty);
            }
        }
        else if (meter.fillAmount <= criticalThreshold)
        {
            if (prevThresh != MeterThreshold.Critical)
            {
                onThresholdCross.Invoke(MeterThreshold.Critical);
            }
        }
        else if (meter.fillAmount <= veryLowThreshold)
        {
            meter.color = veryLowColor;
            if (prevThresh != MeterThreshold.VeryLow)
            {
                onThresholdCross.Invoke(MeterThreshold.VeryLow);
            }
        }
        else if (meter.fillAmount <= lowThreshold)
        {
            meter.color = lowColor;
            if (prevThresh != MeterThreshold.Low)
            {
                onThresholdCross.Invoke(MeterThreshold.Low);
            }
        }
        else if (meter.fillAmount < meterMaxFill)
        {
            meter.color = baseColor;
            if (prevThresh != MeterThreshold.Normal)
            {
                onThresholdCross.Invoke(MeterThreshold.Normal);
            }
        }
        else
        {
            meter.color = baseColor;
            if (prevThresh != MeterThreshold.Full)
            {
                onThresholdCross.Invoke(MeterThreshold.Full);
            }
        }
    }

    /// <summary>
    /// Uses the same order and limits as MeterChanged, so the band recorded before a change is
    /// compared against the same rule.
    /// </summary>
    MeterThreshold CurrentThreshold()
    {
        if (meter.fillAmount <= 0f)
        {
            return MeterThreshold.Empty;
        }
        else if (meter.fillAmount <= criticalThreshold)
        {
            return MeterThreshold.Critical;
        }
        else if (meter.fillAmount <= veryLowThreshold)
        {
            return MeterThreshold.VeryLow;
        }
        else if (meter.fillAmount <= lowThreshold)
        {
            return MeterThreshold.Low;
        }
        else if (meter.fillAmount < meterMaxFill)
        {
            return MeterThreshold.Normal;
        }
        else
        {
            return MeterThreshold.Full;
        }
    }
}

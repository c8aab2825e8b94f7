/*
 * Drives a filled Image like a meter, but maps meter values to fill piecewise, so each threshold
 * fill sits at its own meter value rather than at a fixed fraction. The CurrentMeterValue setter
 * stores the value and recomputes the fill. AdjustMeter and SetMeter record the band first, then
 * MeterChanged recolours the bar and fires onThresholdCross when the band changes. The only bands
 * here are Critical, VeryLow, Low and Normal.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeightedMeterUI : MonoBehaviour
{
    public Image meter;
    public float meterMax = 100f;
    public float meterMaxFill = 1f;

    [Range(0f, 1f)]
    public float lowThreshold = .5f;
    public float lowThresholdMeterVal = 50f;
    public Color lowColor = Color.yellow;

    [Range(0f, 1f)]
    public float veryLowThreshold = .25f;
    public float veryLowThresholdMeterVal = 25f;
    public Color veryLowColor = Color.red;

    [Range(0f, 1f)]
    public float criticalThreshold = .1f;
    public float criticalThresholdMeterVal = 10f;
    public float criticalBlinkInterval;

    public MeterThresholdCrossEvent onThresholdCross;

    Color baseColor;
    float currentMeterVal;
    float CurrentMeterValue
    {
        get => currentMeterVal;
        set
        {
            currentMeterVal = value;
            // Worked example: with lowThreshold 0.5 at value 30 and meterMax 100 at fill 1, a
            // value of 65 falls in the top segment and gives (65 - 30) * 0.5 / 70 + 0.5 = 0.75.
            float lowerFill, lowerVal, upperFill, upperVal;

            // find which thresholds fall between the current meter value
            if (currentMeterVal > lowThresholdMeterVal)
            {
                lowerFill = lowThreshold;
                lowerVal = lowThresholdMeterVal;
                upperFill = meterMaxFill;
                upperVal = meterMax;
            }
            else if (currentMeterVal > veryLowThresholdMeterVal)
            {
                lowerFill = veryLowThreshold;
                lowerVal = veryLowThresholdMeterVal;
                upperFill = lowThreshold;
                upperVal = lowThresholdMeterVal;
            }
            else if (currentMeterVal > criticalThresholdMeterVal)
            {
                lowerFill = criticalThreshold;
                lowerVal = criticalThresholdMeterVal;
                upperFill = veryLowThreshold;
                upperVal = veryLowThresholdMeterVal;
            }
            else
            {
                lowerFill = 0;
                lowerVal = 0;
                upperFill = criticalThreshold;
                upperVal = criticalThresholdMeterVal;
            }

            // slot current meter value between the two thresholds
            meter.fillAmount = ((currentMeterVal - lowerVal) * (upperFill - lowerFill) / (upperVal - lowerVal)) + lowerFill;
        }
    }

    void Start()
    {
        baseColor = meter.color;
        // Set directly, not through the setter, so the Image keeps its starting fill until the
        // first SetMeter or AdjustMeter call.
        currentMeterVal = meterMax;
    }

    private void Update()
    {
        if (criticalBlinkInterval > 0 && meter.fillAmount <= criticalThreshold)
        {
            meter.color = Color.Lerp(veryLowColor, Color.black, Mathf.PingPong(Time.time, criticalBlinkInterval) / criticalBlinkInterval);
        }
    }

    public void AdjustMeter(float adjustment)
    {
        MeterThreshold prevThresh = CurrentThreshold();
        // Goes through the setter, so the fill is recomputed from the new value before the band is
        // compared.
        CurrentMeterValue += adjustment;
        MeterChanged(prevThresh);
    }

    public void SetMeter(float meterValue)
    {
        MeterThreshold prevThresh = CurrentThreshold();
        CurrentMeterValue = meterValue;
        MeterChanged(prevThresh);
    }

    void MeterChanged(MeterThreshold prevThresh)
    {
        // Critical includes an empty meter. No colour is set here, so the blink in Update supplies
        // it when enabled.
        if (meter.fillAmount <= criticalThreshold)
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
        else
        {
            meter.color = baseColor;
            if (prevThresh != MeterThreshold.Normal)
            {
                onThresholdCross.Invoke(MeterThreshold.Normal);
            }
        }
    }

    /// <summary>
    /// Uses the same order and limits as MeterChanged, so a value that stays in its band raises no
    /// event.
    /// </summary>
    MeterThreshold CurrentThreshold()
    {
        if (meter.fillAmount <= criticalThreshold)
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
        else
        {
            return MeterThreshold.Normal;
        }
    }
}

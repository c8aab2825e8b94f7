/*
 * Reads the player's speed each frame from the Follower on the object tagged MoveArea. It turns a
 * dial toward the matching angle and prints zero-padded KPH and MPH readouts, and either unit can
 * take the large display.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpeedometerUI : MonoBehaviour
{
    public float dial360Speed = 360f;
    public float dialLerpSpeed = 1f;
    public RectTransform dialLine;
    public Text largeDisplay;
    public Text smallDisplay;
    public Text largeLabel;
    public Text smallLabel;
    public bool mphIsLargeDisplay;

    const float SPEED_TO_KPH_RATIO = 3.6f;

    Follower playerFollower;

    private void Start()
    {
        playerFollower = GameObject.FindGameObjectWithTag("MoveArea").GetComponent<Follower>();
    }

    private void Update()
    {
        float rawKph = playerFollower.speed * SPEED_TO_KPH_RATIO;
        float rawMph = rawKph * .621371f;
        // One full turn equals dial360Speed kph, so 180 kph with the default of 360 gives 180
        // degrees. The line then eases toward that angle by deltaTime times dialLerpSpeed.
        float speedAngle = rawKph / dial360Speed * 360;
        float newAngle = Mathf.Lerp(dialLine.eulerAngles.z, speedAngle, Time.deltaTime * dialLerpSpeed);
        dialLine.rotation = Quaternion.Euler(dialLine.eulerAngles.x, dialLine.eulerAngles.y, newAngle); 

        if (mphIsLargeDisplay)
        {
            SetDisplay(largeDisplay, rawMph);
            SetDisplay(smallDisplay, rawKph);
            largeLabel.text = "MPH";
            smallLabel.text = "KPH";
        }
        else
        {
            SetDisplay(largeDisplay, rawKph);
            SetDisplay(smallDisplay, rawMph);
            largeLabel.text = "KPH";
            smallLabel.text = "MPH";
        }
    }

    public void ToggleDigitalDisplayReadout()
    {
        mphIsLargeDisplay = !mphIsLargeDisplay;
    }

    void SetDisplay(Text display, float value)
    {
        // Pads the readout to three digits. The cut-offs are 9.5 and 99.5 because F0 rounds, so
        // 9.6 prints as 010 and 7.2 as 007.
        if(value < 9.5f)
        {
            display.text = "00" + value.ToString("F0");
        }
        else if(value < 99.5f)
        {
            display.text = "0" + value.ToString("F0");
        }
        else
        {
            display.text = value.ToString("F0");
        }
    }
}

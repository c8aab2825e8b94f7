/*
 * Shows a static building count that other code raises: in a frame where it is positive, the
 * number is written in red and the count reset to zero; otherwise the text turns gray but keeps
 * the last number shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildingsCreatedCount : MonoBehaviour
{
    public static int buildingsCreated = 0;

    private Text textField;

    // Use this for initialization
    void Start()
    {
        textField = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        if (buildingsCreated > 0)
        {
            textField.text = buildingsCreated.ToString();
            textField.color = Color.red;
            buildingsCreated = 0;
        }
        else
        {
            textField.color = Color.gray;
        }
    }
}

using UnityEngine;
using UnityEngine.UI;

public class MonitorVersionSet : MonoBehaviour
{
    [SerializeField] private string locTag = "EN";
    // Start is called before the first frame update
    void Start()
    {
        Text txt = GetComponent<Text>();
        // Version comes from the player build settings; locTag is set per object in the Inspector.
        txt.text = "PROJECT_RUNNER\nVer. " + Application.version + " " + locTag;
    }
}

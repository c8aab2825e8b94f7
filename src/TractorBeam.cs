using UnityEngine;

public class TractorBeam : MonoBehaviour
{
    /// <summary>
    /// The opacity the beam should be when it is maxOpacityDist units or more away from the beam origin.
    /// </summary>
    public float maxOpacity = 1.0f;
    /// <summary>
    /// At what distance the maximum opacity is achieved. Before this, the opacity approaches it.
    /// </summary>
    public float maxOpacityDist = 15.0f;
    /// <summary>
    /// The opacity the beam should be when it is minOpacityDist units or less away from the origin.
    /// </summary>
    public float minOpacity = 0.10f;
    /// <summary>
    /// The beam is at minimum opacity when at this distance away from the source.
    /// </summary>
    public float minOpacityDist = 0.2f;

    public Transform sidearm;
    public Animator tractorAnim;
    public Color maxOpacityColor;
    public Color minOpacityColor;
    public Renderer litRenderer;
    public Renderer staticRenderer;

    private GameObject lightning;

	// Use this for initialization
	void Awake ()
    {
        lightning = tractorAnim.gameObject;
	}
	
	// Update is called once per frame
	void Update ()
    {
	    if (sidearm != null)
        {
            if (!lightning.activeSelf)
                lightning.SetActive(true);
            
            Vector3 spokeVector = sidearm.position - transform.position;
            float distance = spokeVector.magnitude;
            
            // Uniform scale equal to the distance, so the beam mesh is expected to be one unit
            // long along its forward axis.
            transform.localScale = new Vector3(distance, distance, distance);
            transform.LookAt(sidearm);

            Color lightningColor;
            float lightningOpacity = 1.0f;

            if (distance > maxOpacityDist)
            {
                lightningOpacity = maxOpacity;
                lightningColor = maxOpacityColor;
            }
            else if (distance < minOpacityDist)
            {
                lightningOpacity = minOpacity;
                lightningColor = minOpacityColor;
            }
            else
            {
                // Linear between the two distances. With the defaults, a distance of 7.6 gives
                // about 0.55.
                lightningOpacity = ((distance - minOpacityDist) / (maxOpacityDist - minOpacityDist)) * (maxOpacity - minOpacity) + minOpacity;
                lightningColor = Color.Lerp(minOpacityColor, maxOpacityColor, (distance - minOpacityDist) / (maxOpacityDist - minOpacityDist));
            }

            lightningColor = new Color(lightningColor.r, lightningColor.g, lightningColor.b, lightningOpacity);

            litRenderer.material.color = lightningColor;
            staticRenderer.material.color = lightningColor;
            // The animation slows as the beam becomes more opaque and stops at an opacity of 1.
            tractorAnim.speed = 1.0f - lightningOpacity;
        }
        else
        {
            lightning.SetActive(false);
        }
	}
}

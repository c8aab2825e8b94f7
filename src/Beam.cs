/*
 * Sizes a visual beam each physics step. It sphere-casts forward and stretches beamObject to the
 * first hit, where it shows a splash particle and enables the splash collider. When nothing is
 * hit, it stretches the beam to full range and shows the end cap instead.
 */
using UnityEngine;

public class Beam : MonoBehaviour
{
	public GameObject beamObject;
	public GameObject endCap;
	public ParticleSystem splash;
	public LayerMask hitLayerMask;
	public float frontOffset = 0.75f;
	public float beamRange = 50f;
	public float beamRadius = 0.5f;
    public float CurrentBeamLength { get; private set; }
    float scaleAdjust = 1f;
	protected Rigidbody rb;
	Collider splashCollider;

	// Start is called before the first frame update
	void Start()
    {
		rb = GetComponent<Rigidbody>();
        splashCollider = splash.gameObject.GetComponent<Collider>();

        // Converts world length into local scale: a lossyScale.x of 2 gives 0.5, so a 10-unit beam
        // gets a local y of 5. It is read once, in Start.
        scaleAdjust = 1f / transform.lossyScale.x;
	}

	void FixedUpdate()
    {
		// The cast covers beamRange plus frontOffset because the visible beam begins frontOffset
		// ahead of this transform.
		if (Physics.SphereCast(transform.position, beamRadius, transform.forward, out RaycastHit hit, beamRange + frontOffset, hitLayerMask, QueryTriggerInteraction.Ignore)) {
			// SphereCast distance runs to the sphere's centre, so the radius is added back: a
			// distance of 10, offset of 0.75 and radius of 0.5 give 9.75.
			CurrentBeamLength = (hit.distance - frontOffset) + beamRadius;
            // Any hit inside frontOffset means zero length, even where the formula would give a
            // small positive value.
            if (hit.distance <= frontOffset) {
                CurrentBeamLength = 0;
            }
            beamObject.transform.localScale = new Vector3(beamObject.transform.localScale.x, CurrentBeamLength*scaleAdjust, beamObject.transform.localScale.z);
			endCap.SetActive(false);
            if (!splash.isPlaying) {
                splash.Play();
            }
            splashCollider.enabled = true;
			splash.transform.localPosition = new Vector3(endCap.transform.localPosition.x, endCap.transform.localPosition.y, (CurrentBeamLength + frontOffset) * scaleAdjust);
		}
		else {
			CurrentBeamLength = beamRange;
			beamObject.transform.localScale = new Vector3(beamObject.transform.localScale.x, CurrentBeamLength*scaleAdjust, beamObject.transform.localScale.z);
			endCap.SetActive(true);
            if (splash.isPlaying) {
                splash.Stop(true, ParticleSystemStopBehavior.StopEmitting);
            }
            splashCollider.enabled = false;
            endCap.transform.localPosition = new Vector3(endCap.transform.localPosition.x, endCap.transform.localPosition.y, beamRange + frontOffset);
		}
	}
}

/*
 * Fades an occlusion mesh in when the head sphere overlaps occlusion-layer geometry or the parent
 * eye moves past per-axis limits, and passes condition-trigger overlaps on to Player.Collision.
 * HeadCheck sets targetAlpha each physics step, and also each frame while time is paused. Update
 * eases the material alpha toward that target using unscaled time and shows or hides the mesh.
 * FixedUpdate reports a condition only while the view is nearly clear. DeathClear forces the fade
 * to zero and clears the condition.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class CollisionOccluder : MonoBehaviour {
	private const float MAX_FADE_INSIDE_DIST = 0.025f;

	public LayerMask occlusionLayers;
	public GameObject occlusionObject;
	public float fadeSpeed = 4;
	public float maxFadeBeyond = 0.25f;
	public Vector3 fadeStartDistances;

	private float headRadius;
	private Transform centerEye;
	private Material occlusionMat;
	private float targetAlpha;

	/// <summary>
	/// A one-element buffer, so only the first overlap found is ever considered.
	/// </summary>
	private Collider[] hit = new Collider[1];
	private float[] distVals = new float[3];
	private Vector3 closest;

	public bool DeathClear { get; set; }

	private void Start() {
		DeathClear = false;
		headRadius = GetComponent<SphereCollider>().radius;
		centerEye = transform.parent;
		occlusionMat = occlusionObject.GetComponent<MeshRenderer>().material;
		// The mesh starts fully transparent so the first fade begins from clear.
		occlusionMat.color = new Color(occlusionMat.color.r, occlusionMat.color.g, occlusionMat.color.b, 0);
	}

	private void Update() {
		if (DeathClear) {
			targetAlpha = 0;
			Player.Collision.SetCondition(false);
		} else if (Time.timeScale == 0) {
			Player.Collision.SetCondition(false);
			HeadCheck();
		}

		if (targetAlpha > occlusionMat.color.a) {
			occlusionObject.SetActive(true);

			// targetAlpha is overwritten with the step value and clamped so it never overshoots,
			// so the fade continues only while HeadCheck keeps setting a new target; at fadeSpeed
			// 4 a full fade takes 0.25 s.
			targetAlpha = Mathf.Clamp(occlusionMat.color.a + Time.unscaledDeltaTime * fadeSpeed, 0, targetAlpha);
			occlusionMat.color = new Color(occlusionMat.color.r, occlusionMat.color.g, occlusionMat.color.b, targetAlpha);
		} else if (targetAlpha < occlusionMat.color.a) {
			occlusionObject.SetActive(true);

			targetAlpha = Mathf.Clamp(occlusionMat.color.a - Time.unscaledDeltaTime * fadeSpeed, targetAlpha, 1);
			occlusionMat.color = new Color(occlusionMat.color.r, occlusionMat.color.g, occlusionMat.color.b, targetAlpha);
		} else if (targetAlpha == 0 && occlusionMat.color.a == 0 && occlusionObject.activeSelf) {
			occlusionObject.SetActive(false);
		}
	}

	private void FixedUpdate() {
		HeadCheck();
		//certain obstacles will send an "unpassable trigger" to the player's controller
		//if this cone is touching that trigger, pass the unpassable flag along
		if (Player.Collision != null && Player.Collision.enabled) {
			// Unlike HeadCheck, this query includes triggers, and it counts only while targetAlpha
			// is below 0.1, so a view that is fading in reports no condition.
			if (!DeathClear && targetAlpha < 0.1f && Physics.OverlapSphereNonAlloc(transform.position, headRadius, hit, occlusionLayers, QueryTriggerInteraction.Collide) > 0) {
				// Only the first overlapping collider's tag is checked.
				if (hit[0].tag == "ConditionTrigger") {
					Player.Collision.SetCondition(true);
					return;
				}
				Player.Collision.SetCondition(false);
			} else {
				Player.Collision.SetCondition(false);
			}
		}
	}

	private void HeadCheck() {
		if (DeathClear) {
			return;
		}

		if (Physics.OverlapSphereNonAlloc(transform.position, headRadius, hit, occlusionLayers, QueryTriggerInteraction.Ignore) > 0) {
			closest = hit[0].ClosestPoint(transform.position);
			var dist = (closest - transform.position).magnitude;

			if (dist <= MAX_FADE_INSIDE_DIST) {
				targetAlpha = 1;
			} else {
				// A linear ramp from 1 at 0.025 m to 0 at the head radius: radius 0.125 and
				// distance 0.075 give 1 - 0.05 / 0.1 = 0.5.
				targetAlpha = Mathf.Clamp01(1 - (dist - MAX_FADE_INSIDE_DIST) / (headRadius - MAX_FADE_INSIDE_DIST));
			}
		} else {
			distVals[0] = Mathf.Abs(centerEye.localPosition.x) - fadeStartDistances.x;
			distVals[1] = Mathf.Abs(centerEye.localPosition.y) - fadeStartDistances.y;
			distVals[2] = Mathf.Abs(centerEye.localPosition.z) - fadeStartDistances.z;
			// The axis furthest past its limit decides: limits of 0.3, an eye x of 0.4 and
			// maxFadeBeyond 0.25 give 0.1 / 0.25 = 0.4.
			var maxVal = Mathf.Max(distVals);

			targetAlpha = Mathf.Clamp(maxVal / maxFadeBeyond, 0, 1);
		}
	}
}

/*
 * Base class for objects a hand can touch, approach and activate. Hands call the public virtual
 * methods, which forward to abstract hooks that each subclass fills, and Actor holds the
 * activating hand from Activate until Deactivate. Highlight puts a color onto a renderer's
 * materials and later restores the originals.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public abstract class Interactable : MonoBehaviour {
    public AudioSource activateAudio;
	public Color highlightColor = new Color(0.6f,0.6f,0.6f);
    public Transform highlight; 
	public string highlightPropertyName;
	[Tooltip("True if object can be interacted from hand proximity.")]
	public bool proximityInteract = true;
	private Dictionary<Transform,Material[]> BaseMaterials = new Dictionary<Transform, Material[]>();
	private bool isHighlighted = false;

	public Hand Actor { get; set; }

	/*-------------
		Abstract
	-------------*/
	public abstract void TriggerDown(float triggerWeight);
	public abstract void TriggerUp();
	
	protected abstract void OnActivate();
	protected abstract void OnDeactivate();

	protected abstract void OnTouched(Hand actor);
	protected abstract void OnApproachedBy(Hand actor);
	protected abstract void OnRetreatFrom(Hand actor);

	/*-------------
		Virtual
	-------------*/
	public virtual void Activate(Hand actor) {
		// Sound plays only when the actor changes, so activating again with the same hand is
		// silent.
		if (activateAudio != null && Actor != actor) {
			activateAudio.Play();
		}
		Actor = actor;
		OnActivate();
	}

	public virtual void Deactivate() {
		// The hook runs before Actor is cleared, so subclasses can still use the hand.
		OnDeactivate();
		Actor = null;
	}

	public virtual void Touch(Hand actor) {
		OnTouched(actor);
	}

	public virtual void ApproachedBy(Hand actor) {
		OnApproachedBy(actor);
	}

	public virtual void RetreatFrom(Hand actor) {
		OnRetreatFrom(actor);
	}

	/*--------------
		General
	--------------*/
	protected void Highlight(bool toggle) {
		if (toggle && !isHighlighted) {
			Highlight(toggle,highlight);
		} else if (!toggle && isHighlighted) {
			Highlight(toggle, highlight);
			// Clearing lets the next highlight add the same transform again, since Dictionary.Add
			// throws on a duplicate key.
			BaseMaterials.Clear();
		}
	}

	protected void Highlight(bool toggle, Transform target) {
		if (target != null) {
			MeshRenderer targetRenderer = target.GetComponent<MeshRenderer>();
			if (targetRenderer != null) {
				if (toggle) {
					BaseMaterials.Add(target, targetRenderer.sharedMaterials);
					// Reading materials gives this renderer its own material copies, so recoloring
					// them leaves the saved shared materials intact for restoring.
					for (int i = 0; i < targetRenderer.materials.Length; i++) {
						targetRenderer.materials[i].SetColor(highlightPropertyName, highlightColor);
					}
				} else {
					targetRenderer.sharedMaterials = BaseMaterials[target];
				}
			}
			isHighlighted = toggle;
		}
	}
}

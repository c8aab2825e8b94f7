using UnityEngine;

// acts as an intermediary between something that can't be touched but is close by and a touchable interactable object
public class PointsToInteractable: MonoBehaviour {
    /// <summary>
    /// A collider that forwards hand contact to this interactable.
    /// </summary>
    public Interactable interactable;
}

using UnityEngine;

// component attached to objects to indicate that a building sign could be placed at its transform
public class SignPoint : MonoBehaviour {
    // the roadside location that this sign could be placed at
    public MountType mountType;

    // if this value doesn't align with the type of sign being placed, then the mount point is ignored
    public SignType signType = SignType.any;
}

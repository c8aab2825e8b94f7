/*
 * Marks an attachment spot, giving which anchor of the attached object is aligned to it and which
 * decor types it accepts.
 */
using UnityEngine;

public class DecorPoint : MonoBehaviour{
    public MountType mountType;
    public DecorType decorType = DecorType.any;
}

/*
 * Groups a set of tier part objects with a single destruction object; it is marked Serializable so
 * it can be edited as a field in the inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class TierObjects
{
    public GameObject[] tierParts;
    public GameObject tierDestructionObject;
}

/*
 * Caps how many rush zones exist at once and hands them out on request, reusing inactive zones
 * before creating new ones. It also reports whether an active zone already belongs to a given
 * follower. The first instance to start registers itself in the static Instance, and later
 * instances do not replace it. Destroyed zones stay in the tracking list until a request made at
 * full capacity purges them.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A coordinator script for ensuring there are only so many RushZones around.
/// </summary>
public class TrafficRush : MonoBehaviour {
    public static TrafficRush Instance;
    public Transform rushZonePrefab;
    public int maxConcurrentRushZones = 6;
    
    private List<RushZone> possibleZones = new List<RushZone>();
    private List<RushZone> toPurge = new List<RushZone>();
    
    private void Start()
    {
        if (Instance == null)
            Instance = this;
    }
    
    public RushZone RequestRushZone(GameObject requestee)
    {
        // Below the cap a new zone is always instantiated, even when an inactive zone could be
        // reused.
        if (possibleZones.Count < maxConcurrentRushZones)
        {
            RushZone toReturn = Instantiate(rushZonePrefab).GetComponent<RushZone>();

            if (requestee != null)
                toReturn.AssignFollower(requestee.GetComponent<Follower>());
            
            possibleZones.Add(toReturn);
            return toReturn;
        }
        else
        {
            toPurge.Clear();
            RushZone rz = null;
            
            foreach (RushZone zone in possibleZones)
            {
                // Destroyed zones compare equal to null under Unity's object equality; they are
                // collected here and removed after the loop, since removing them during
                // enumeration would throw.
                if (zone == null)
                    toPurge.Add(zone);
                else if (!zone.gameObject.activeInHierarchy)
                {
                    // A reused zone is activated before it is handed out.
                    zone.gameObject.SetActive(true);
                    rz = zone;
                    break;
                }
            }
            
            foreach (RushZone zone in toPurge)
                possibleZones.Remove(zone);
            
            // Purging destroyed entries can free a slot for a new zone; if every zone is active
            // and the cap is still reached, null is returned.
            if (rz == null && possibleZones.Count < maxConcurrentRushZones)
            {
                rz = Instantiate(rushZonePrefab).GetComponent<RushZone>();
                possibleZones.Add(rz);
            }
            
            if (rz != null && requestee != null)
                rz.AssignFollower(requestee.GetComponent<Follower>());
            
            return rz;
        }
    }
    
    public bool FollowerHasRushZone(Follower follower)
    {
        foreach (RushZone zone in possibleZones)
        {
            if (zone != null && zone.gameObject.activeInHierarchy)
            {
                // Inactive zones never count, even when their follower matches.
                if (zone.follower == follower)
                    return true;
            }
        }

        return false;
    }
}

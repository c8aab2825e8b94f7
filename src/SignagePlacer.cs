/*
 * Decorates a building with signs and other decor drawn from the shared BuildingDecorPool on the
 * CityContainer-tagged object. TryPlaceSigns finds the building's nearest road point and skips the
 * building when it is too far from it. Otherwise it walks the sign points in order, rolling a
 * chance per point and stopping at the first failed roll or when both sign caps are met.
 * TryPlaceDecor does the same for decor points but reuses the distance values TryPlaceSigns last
 * computed, so it relies on TryPlaceSigns having run first.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Received from a building when it has been instantiated/recycled, and decorates it with signs and other stuff.
/// </summary>
public class SignagePlacer : MonoBehaviour {
    [Header("Signs")]
    [Tooltip("The most standard signs that will be placed on this building.")]
    public int maxSigns = 1;
    [Tooltip("The most small signs that will be placed on this building.")]
    public int maxSmallSigns = 4;
    [Range(0f, 1f)]
    [Tooltip("Chance for any sign. I.e. first sign chance")]
    public float signChance = 1f;
    [Range(0f, 1f)]
    [Tooltip("Chance of each additional sign past the first. Goes until max sign count or it does not hit the chance.")]
    public float additionalSignChance = 0.9f;

    [Header("Other Decor Items")]
    [Tooltip("The most standard decor that will be placed on this building.")]
    public int maxDecor = 5;
    [Range(0f, 1f)]
    [Tooltip("Chance for any decor. I.e. first decor chance")]
    public float decorChance = 1f;
    [Range(0f, 1f)]
    [Tooltip("Chance of each additional decor past the first. Goes until max decor count or it does not hit the chance.")]
    public float additionaDecorChance = 0.9f;

    /// <summary>
    /// Distance allowed beyond the building's larger half extent between building and road before
    /// signs and decor are skipped.
    /// </summary>
    const float MAX_SIGN_BLDG_PROXIMITY = 150f;

    List<SignPoint> signPoints = new List<SignPoint>();
    List<DecorPoint> decorPoints = new List<DecorPoint>();
    bool gotSignPoints;
    bool gotDecorPoints;
    /// <summary>
    /// building and pool are looked up together on the first call to either placement method.
    /// </summary>
    Building building;
    BuildingDecorPool pool;
    Vector3 closestRoad;
    /// <summary>
    /// Both are written only by TryPlaceSigns; while both are still zero, the skip test in
    /// TryPlaceDecor never fires.
    /// </summary>
    float maxDistance;
    float bldgDist;

    /// <summary>
    /// Gets the sign points in this building and places signs on them.
    /// </summary>
    public void TryPlaceSigns() {
        int placed = 0;
        int placedSmall = 0;
        if (pool == null) {
            pool = GameObject.FindGameObjectWithTag("CityContainer").GetComponent<BuildingDecorPool>();
            building = GetComponent<Building>();
        }
        if (!gotSignPoints) {
            GetSignPoints();
        }
        closestRoad = building.ClosestRoadPoint();
        // Example: half extents of 20 and 30 give a limit of 30 + 150 = 180 units.
        maxDistance = Mathf.Max(building.HalfExtents.x, building.HalfExtents.y) + MAX_SIGN_BLDG_PROXIMITY;
        // Height is dropped, so only horizontal distance counts.
        bldgDist = (new Vector3(closestRoad.x, 0f, closestRoad.z) - new Vector3(transform.position.x, 0f, transform.position.z)).magnitude;
        if (bldgDist > maxDistance) { //Points are generated when the building is static, so this check prevents signs from being generated when the building has moved too far from the road
            return;
        }
        // Runs until the points run out, a roll fails, or both the standard and small caps are
        // met.
        for (int pointIndex = 0; signPoints.Count > pointIndex && (placed < maxSigns || placedSmall < maxSmallSigns); pointIndex++) {
            // The first roll uses signChance and every later one additionalSignChance, chosen by
            // how many signs have been placed, not how many points were tried. Example: with 1 and
            // 0.9, a first sign always happens and a third is reached with chance 0.9 × 0.9 = 0.81
            // if every placement succeeds.
            float chance = placed + placedSmall < 1 ? signChance : additionalSignChance;
            // A chance of 1 never breaks here, since the float Random.Range returns at most 1.
            if (Random.Range(0f, 1f) > chance) {
                break;
            }
            // Typed points take only their own sign type; a point whose type is full is passed
            // over but has still used up a roll.
            if (signPoints[pointIndex].signType == SignType.standard) {
                if (placed < maxSigns && PlaceSign(signPoints[pointIndex])) {
                    placed++;
                }          
            }
            else if (signPoints[pointIndex].signType == SignType.small) {
                if (placedSmall < maxSmallSigns && PlaceSign(signPoints[pointIndex], true)) {
                    placedSmall++;
                }
            }
            else if (placedSmall >= maxSmallSigns) { 
                if (placed < maxSigns && PlaceSign(signPoints[pointIndex])) {
                    placed++;
                }
            }
            else if (placed >= maxSigns) {
                if (placedSmall < maxSmallSigns && PlaceSign(signPoints[pointIndex], true)) {
                    placedSmall++;
                }
            }
            else {
                if (Random.Range(0f, 1f) < 0.5f) {
                    if (PlaceSign(signPoints[pointIndex])) {
                        placed++;
                    }
                }
                else if (PlaceSign(signPoints[pointIndex], true)) {                       
                    placedSmall++;
                }
            }
        }
    }

    /// <summary>
    /// Gets the other decor points in this building and places decor on them.
    /// </summary>
    public void TryPlaceDecor() {
        int placed = 0;
        if (pool == null) {
            pool = GameObject.FindGameObjectWithTag("CityContainer").GetComponent<BuildingDecorPool>();
            building = GetComponent<Building>();
        }
        if (!gotDecorPoints) {
            GetDecorPoints();
        }
        if (bldgDist > maxDistance) { //Points are generated when the building is static, so this check prevents decor from being generated when the building has moved too far from the road
            return;
        }
        // Stops at the end of the points, at maxDecor placements, or at the first failed roll; a
        // failed pool fetch is not counted and does not end the loop.
        for (int pointIndex = 0; decorPoints.Count > pointIndex && placed < maxDecor; pointIndex++) {
            float chance = placed < 1 ? decorChance : additionaDecorChance;
            if (Random.Range(0f, 1f) > chance) {
                break;
            }
            if (PlaceDecor(decorPoints[pointIndex])) {
                placed++;
            }           
        }
    }

    /// <summary>
    /// Get's a standard sign from the pool and applies it to the sign point.
    /// </summary>
    /// <param name="signPoint"></param>
    bool PlaceSign(SignPoint signPoint, bool smallSign = false) {
        // The pool returns null when that pool is full and its oldest sign is not both behind the
        // player and far enough away; then nothing is placed and false is returned.
        GameObject signObj = smallSign ? pool.GetSmallSign() : pool.GetSign();
        if (signObj != null) {
            Sign sign = signObj.GetComponent<Sign>();
            sign.ApplySignageVariation();
            // Parenting and then copying the point's position and rotation aligns the sign's
            // origin to the point before the anchor offset is applied.
            signObj.transform.parent = signPoint.transform;
            signObj.transform.position = signPoint.transform.position;
            signObj.transform.rotation = signPoint.transform.rotation;
            Vector3 pointOffset = Vector3.zero;
            switch (signPoint.mountType) {
                case MountType.bottom:
                    pointOffset = sign.bottomPoint.position - signObj.transform.position;
                    break;
                case MountType.side:
                    pointOffset = sign.sidePoint.position - signObj.transform.position;
                    break;
                case MountType.center:
                    pointOffset = sign.centerPoint.position - signObj.transform.position;
                    break;
            }
            // Moves the chosen anchor onto the point; a mount type not in the switch leaves the
            // origin on the point.
            signObj.transform.position -= pointOffset;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Get's a decorative object from the pool and attaches it to the decor point.
    /// </summary>
    /// <param name="decorPoint"></param>
    bool PlaceDecor(DecorPoint decorPoint) {
        // Roof points draw from the roof pool; every other decor type uses the misc pool.
        GameObject decorObj = decorPoint.decorType == DecorType.roof ? pool.GetRoofDecor() : pool.GetMiscDecor();
        if (decorObj != null) {
            Decor decor = decorObj.GetComponent<Decor>();
            decorObj.transform.parent = decorPoint.transform;
            decorObj.transform.position = decorPoint.transform.position;
            decorObj.transform.rotation = decorPoint.transform.rotation;
            Vector3 pointOffset = Vector3.zero;
            switch (decorPoint.mountType) {
                case MountType.bottom:
                    pointOffset = decor.bottomPoint.position - decorObj.transform.position;
                    break;
                case MountType.side:
                    pointOffset = decor.sidePoint.position - decorObj.transform.position;
                    break;
                case MountType.center:
                    pointOffset = decor.centerPoint.position - decorObj.transform.position;
                    break;
            }
            decorObj.transform.position -= pointOffset;
            return true;
        }
        return false;
    }

    private void GetSignPoints() {
        // Includes inactive children; the list is filled once and never refreshed, so points added
        // later are not seen.
        GetComponentsInChildren(true, signPoints);
        gotSignPoints = true;
    }

    private void GetDecorPoints() {
        GetComponentsInChildren(true, decorPoints);
        gotDecorPoints = true;
    }
}

/*
 * Keeps one proximity icon in step with one vehicle. The icon is drawn at the vehicle's offset
 * from the player's bike, scaled by the ProximityUI's current range finder, and is hidden when the
 * vehicle is out of range or inactive. It destroys itself once its vehicle is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class TrackedVehicle : MonoBehaviour
{
    GameObject enemy;
    Transform vehicleMover;
    Image trackedImage;
    ProximityUI proxyUI;
    bool isTraffic;
    RectTransform getRect;

    public void Assign(GameObject _enemy, ProximityUI ui, bool traffic = false)
    {
        enemy = _enemy;
        proxyUI = ui;
        isTraffic = traffic;
        if (isTraffic)
        {
            // Positions are read from the child that moves the vehicle. A non-traffic vehicle
            // without an EnemyMovement falls back to its root.
            vehicleMover = enemy.GetComponentInChildren<TrafficMovement>().transform;
        }
        else
        {
            EnemyMovement mover = enemy.GetComponentInChildren<EnemyMovement>();
            if (mover != null)
            {
                vehicleMover = mover.transform;
            }
            else
            {
                vehicleMover = enemy.transform;
            }
        }
        
        // Assign runs straight after Instantiate, before Start, so the Image is fetched here if it
        // is still unset.
        if (trackedImage == null)
        {
            trackedImage = GetComponent<Image>();
        }
        trackedImage.enabled = false;
    }

    void Start()
    {
        trackedImage = GetComponent<Image>();
        getRect = GetComponent<RectTransform>();
    }

    void Update()
    {
        if (enemy == null)
        {
            Destroy(gameObject);
            return;
        }
        else if (!enemy.activeSelf)
        {
            trackedImage.enabled = false;
            return;
        }

        if (getRect.localScale.x != proxyUI.CurrentRangeFinder.iconScale)
        {
            getRect.localScale = new Vector3(proxyUI.CurrentRangeFinder.iconScale, proxyUI.CurrentRangeFinder.iconScale, proxyUI.CurrentRangeFinder.iconScale);
        }

        // The offset is taken in the bike's local space, and its x and z become the icon's x and
        // y. With range 100 and scale 0.5, an offset of (10, 0, 40) is about 41 away and is drawn
        // at (5, 20).
        Vector3 posDif = Player.Bike.transform.InverseTransformPoint(vehicleMover.position);
        posDif = new Vector3(posDif.x, posDif.z);
        if (posDif.magnitude > proxyUI.CurrentRangeFinder.range)
        {
            trackedImage.enabled = false;
        }
        else
        {
            trackedImage.enabled = true;
            getRect.localPosition = posDif * proxyUI.CurrentRangeFinder.worldToLocalScale;
        }

        
    }
}

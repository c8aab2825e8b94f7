/*
 * Places credit text holders one at a time beside the player's path, as the player comes within
 * spawnAheadDistance of each one's distance. It loads the next stage a fixed delay after the last
 * credit is placed. Distances are cumulative spacings along the path and shift whenever Follower
 * reports a path update. A static counter of destroyed credits unlocks an achievement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PathCreation;

[System.Serializable]
public class CreditPlacement
{
    /// <summary>
    /// Path distance from the previous credit; the first credit's spacing is measured from 0.
    /// </summary>
    public float spacing;
    /// <summary>
    /// Sideways offset along the road normal at the placement point.
    /// </summary>
    public float xOffset;
    public string creditText;
    public int fontSize = 150;
}

public class RoadsideCreditsPlacer : MonoBehaviour
{
    public GameObject creditHolderPrefab;
    public CreditPlacement[] credits;
    public float spawnAheadDistance;
    public float advanceAfterFinalCredit = 4;
    public GameMenu menu;

    private int currentCredit;
    private float nextPlaceDistance;
    private float currentPlacementDistance;
    private Text creditTextField;

    /// <summary>
    /// Static so that DestroyedCredit can count without an instance. Start resets both counters to
    /// the current placer's list.
    /// </summary>
    private static int totalCredits = 36;
    private static int creditsDestroyed = 0;

    private void Start()
    {
        creditsDestroyed = 0;
        totalCredits = credits.Length;

        if (credits.Length > currentCredit)
        {
            nextPlaceDistance = credits[currentCredit].spacing;
        }
    }

    private void OnEnable()
    {
        Follower.pathUpdated += UpdateNextPlaceDistance;
    }

    private void OnDisable()
    {
        Follower.pathUpdated -= UpdateNextPlaceDistance;
    }

    private void Update()
    {
        // At most one credit is placed per frame.
        if (nextPlaceDistance <= Player.DistanceOnPath + spawnAheadDistance)
        {
            if (credits.Length > currentCredit)
            {
                PlaceNextCredit();

                currentPlacementDistance = nextPlaceDistance;
                currentCredit += 1;
                if (credits.Length > currentCredit)
                {
                    nextPlaceDistance += credits[currentCredit].spacing;
                }
                else
                {
                    // Runs once, because currentCredit now equals the array length and the inner
                    // check fails from then on.
                    StartCoroutine(DelayedStageAdvance());
                }
            }
        }
    }

    /// <summary>
    /// Every destruction from the point where the count reaches the total onward calls Unlock
    /// again.
    /// </summary>
    public static void DestroyedCredit()
    {
        ++creditsDestroyed;

        if (creditsDestroyed >= totalCredits)
        {
            AchievementManager.Unlock("credits");
        }
    }

    private void PlaceNextCredit()
    {
        VertexPath path = Player.PlayerPathCreator.path;
        Vector3 normal = path.GetNormalAtDistance(nextPlaceDistance);
        Vector3 spawnPoint = path.GetPointAtDistance(nextPlaceDistance);

        Vector3 parentRotation = Player.PlayerPathCreator.path.GetRotationAtDistance(nextPlaceDistance).eulerAngles;
        Quaternion rot = Quaternion.Euler(parentRotation.x, parentRotation.y, parentRotation.z + 90);

        Vector3 placePoint = spawnPoint + normal * credits[currentCredit].xOffset;
        GameObject newHolder = Instantiate(creditHolderPrefab, placePoint, rot, transform);

        newHolder.GetComponent<OnRoadsidePlacement>()?.onPlaced?.Invoke();

        // The placeholder is overwritten in the array itself, so the score is read at the moment
        // this credit is placed.
        if(credits[currentCredit].creditText == "<SCORE>")
        {
            credits[currentCredit].creditText = ScoreEvaluator.CurrentScore.ToString();
        }

        // The holder prefab needs a Text in its children, or the next line throws a
        // NullReferenceException.
        creditTextField = newHolder.GetComponentInChildren<Text>();
        creditTextField.text = credits[currentCredit].creditText;
        creditTextField.fontSize = credits[currentCredit].fontSize;
    }

    /// <summary>
    /// Shifts the pending distances by the same delta that Follower reports for the path.
    /// </summary>
    private void UpdateNextPlaceDistance(float distanceDiff)
    {
        nextPlaceDistance += distanceDiff;
        currentPlacementDistance += distanceDiff;
    }

    private IEnumerator DelayedStageAdvance()
    {
        yield return new WaitForSeconds(advanceAfterFinalCredit);
        menu.BeginLoadStage(true);
    }
}

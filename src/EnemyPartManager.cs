/*
 * Base for components that configure an enemy's parts by name and award its points.
 * ConfigureByName does nothing here, so pointValue stays 0 unless a subclass sets it.
 */
using UnityEngine;

public class EnemyPartManager : MonoBehaviour
{
    protected const string FRONT_ARMOR_ID = "armor_front";
    protected const string CENTER_ARMOR_ID = "armor_center";
    protected const string REAR_ARMOR_ID = "armor_rear";
    protected const string FRONT_SHELL_ID = "armor_shell_front";
    protected const string REAR_SHELL_ID = "armor_shell_rear";

    public Transform armors;

    protected int pointValue;

    public virtual void ConfigureByName(string name, bool awardsPoints)
    {

    }

    public void AwardPoints(Transform location)
    {
        ScoreEvaluator.ComboScore(pointValue, location.position);
    }

    public void BreakAllArmor()
    {
        // Every direct child of armors must carry a Breakable, whose hit points are set to zero.
        foreach (Transform piece in armors)
        {
            piece.GetComponent<Breakable>().HitPoints = 0;
        }
    }
}

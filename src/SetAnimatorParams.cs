/*
 * Sets Animator parameters from a single string, packed as "name|value" for the typed setters.
 * Each setter splits on '|' and does nothing when there are fewer than two parts or the value does
 * not parse. Awake caches the Animator that every setter uses.
 */
using System.Globalization;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class SetAnimatorParams : MonoBehaviour
{
    Animator anim = null;

    void Awake()
    {
        anim = GetComponent<Animator>();
    }

    public void SetFloat(string ops)
    {
        var split = ops.Split('|');

        // Parts after the second are ignored, so "speed|1.5|x" sets speed to 1.5.
        if(split.Length < 2)
        {
            return;
        }

        float val = 0;

        // A value that fails to parse is dropped silently; parsing uses the invariant culture.
        if (!float.TryParse(split[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out val))
        {
            return;
        }

        anim.SetFloat(split[0], val);
    }

    public void SetInt(string ops)
    {
        var split = ops.Split('|');

        if (split.Length < 2)
        {
            return;
        }

        int val = 0;

        // Unlike SetFloat, this parse uses the current culture and default integer styles.
        if (!int.TryParse(split[1], out val))
        {
            return;
        }

        anim.SetInteger(split[0], val);
    }

    public void SetBool(string ops)
    {
        var split = ops.Split('|');

        if (split.Length < 2)
        {
            return;
        }

        // Only the exact lowercase "true" or "t" gives true; "True", "1" or any other text gives
        // false.
        anim.SetBool(split[0], split[1] == "true" || split[1] == "t");
    }

    /// <summary>
    /// The whole argument is the trigger name and is not split on '|'.
    /// </summary>
    public void SetTrigger(string name)
    {
        anim.SetTrigger(name);
    }
}

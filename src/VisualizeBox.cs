using UnityEngine;

/// <summary>
/// Debug drawing of an oriented box, such as the volume of an OverlapBox check.
/// </summary>
public static class VisualizeBox
{
    public static void DrawBox(Vector3 center, Vector3 halfExtents, Quaternion rotation, Color color, float duration)
    {
        Vector3[] corners = new Vector3[8];
        for (int i = 0; i < 8; i++)
        {
            Vector3 corner = new Vector3((i & 1) == 0 ? -halfExtents.x : halfExtents.x, (i & 2) == 0 ? -halfExtents.y : halfExtents.y, (i & 4) == 0 ? -halfExtents.z : halfExtents.z);
            corners[i] = center + rotation * corner;
        }
        // Each edge joins two corners that differ in one axis bit.
        for (int i = 0; i < 8; i++)
        {
            for (int bit = 1; bit < 8; bit <<= 1)
            {
                if ((i & bit) == 0)
                {
                    Debug.DrawLine(corners[i], corners[i | bit], color, duration);
                }
            }
        }
    }
}

/*
 * Each time the object is enabled, picks one random color between per-channel minimum and maximum
 * values. It applies that color to every listed renderer's _BaseColor through a
 * MaterialPropertyBlock, which leaves the materials themselves unmodified.
 */
using UnityEngine;

public class PerRendererColorRandomizer : MonoBehaviour
{
    public Renderer[] renderers;
    public Color colorMinValues = Color.black;
    public Color colorMaxValues = Color.white;

    private MaterialPropertyBlock propBlock;
    private bool initialized = false;

    void Init()
    {
        // The property block is created once and reused on every later enable.
        propBlock = new MaterialPropertyBlock();
        initialized = true;
    }

    void OnEnable()
    {
        if (!initialized)
            Init();

        Color col = new Color(
            Random.Range(colorMinValues.r, colorMaxValues.r),
            Random.Range(colorMinValues.g, colorMaxValues.g),
            Random.Range(colorMinValues.b, colorMaxValues.b)
        );

        foreach (Renderer rend in renderers)
        {
            // Reading the renderer's existing block first keeps any other per-renderer properties
            // already set on it.
            rend.GetPropertyBlock(propBlock);
            propBlock.SetColor("_BaseColor", col);
            rend.SetPropertyBlock(propBlock);
        }
    }
}

/*
 * Keeps the lamp's sprites, and optionally the beam's _BaseColor, matched to lightColor. The
 * setter pushes the new color only when the value actually changes.
 */
using UnityEngine;

/*
 * A streetlamp's dynamically changeable light.
 */
public class Streetlamp : MonoBehaviour
{
    public Renderer beamRenderer;
    public bool instancedLighting;
    public SpriteRenderer[] sprites;
    private MaterialPropertyBlock propBlock;
    public Color lightColor = Color.white;


    private void Start()
    {
        // Assigning the field's own value does not trigger an update, so the property block can be
        // created afterwards, before the explicit UpdateColor.
        LightColor = lightColor;
        propBlock = new MaterialPropertyBlock();
        UpdateColor();
    }

    void UpdateColor()
    {
        foreach (SpriteRenderer sprite in sprites)
        {
            sprite.color = LightColor;
        }
        if (instancedLighting)
        {
            // Reads the current block first so other properties already set on the renderer are
            // kept.
            beamRenderer.GetPropertyBlock(propBlock);
            propBlock.SetColor("_BaseColor", LightColor);
            beamRenderer.SetPropertyBlock(propBlock);
        }
    }

    public Color LightColor
    {
        get => lightColor;
        set
        {
            if (value != lightColor)
            {
                lightColor = value;
                UpdateColor();
            }
        }
    }

}

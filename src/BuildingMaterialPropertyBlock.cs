/*
 * Gives each building instance its own look by writing per-renderer overrides into a
 * MaterialPropertyBlock. It sets a dimmed random base tint, a window emission colour that is
 * sometimes black, and a random tiling and offset for the base map. Init runs lazily, so
 * ApplyMaterialProperties also works if another script calls it before this object's Awake.
 */
using UnityEngine;

public class BuildingMaterialPropertyBlock : MonoBehaviour
{
    [Range(0f, 1f)]
    public float textureIlluminationMin = 0.2f;
    [Range(0f, 1f)]
    public float textureIlluminationMax = 0.5f;

    public Color textureColorMinValues = Color.white;
    public Color textureColorMaxValues = Color.white;

    public Color windowColorMinValues = new Color(0.5f, 0.7f, 0.7f);
    public Color windowColorMaxValues = Color.white;

    public bool noTextureAlterations;

    [Range(0f, 1f)]
    public float noWindowLightChance = 0.15f;

    public Vector2 minWindowTiling;
    public Vector2 maxWindowTiling;
    public Vector2 minWindowOffset;
    public Vector2 maxWindowOffset;

    /// <summary>
    /// Reused on every call instead of allocating a new block each time.
    /// </summary>
    private MaterialPropertyBlock propBlock;

    private Renderer bldgRenderer;

    /// <summary>
    /// Guards Init, which can be reached from either Awake or ApplyMaterialProperties; whichever
    /// comes first does the setup.
    /// </summary>
    private bool initialized;

    private void Init()
    {
        propBlock = new MaterialPropertyBlock();
        bldgRenderer = GetComponent<Renderer>();

        initialized = true;
    }

    private void Awake()
    {
        if (!initialized)
        {
            Init();
        }
    }

    public void ApplyMaterialProperties()
    {
        if (!initialized)
        {
            Init();
        }

        Color textureColor = Color.white;
        float r = 0;
        float g = 0;
        float b = 0;

        // Loads the renderer's current overrides first, so any property not written below keeps
        // its existing value.
        bldgRenderer.GetPropertyBlock(propBlock);

        if (!noTextureAlterations)
        {
            // The illumination multiplies every channel, so with r 0.8 and illumination 0.3 the
            // red value written is 0.24.
            float textureIllumination = Random.Range(textureIlluminationMin, textureIlluminationMax);

            // Min and Max per channel let the two inspector colours be in either order without
            // reversing a range.
            r = Random.Range(Mathf.Min(textureColorMinValues.r, textureColorMaxValues.r), Mathf.Max(textureColorMinValues.r, textureColorMaxValues.r));
            g = Random.Range(Mathf.Min(textureColorMinValues.g, textureColorMaxValues.g), Mathf.Max(textureColorMinValues.g, textureColorMaxValues.g));
            b = Random.Range(Mathf.Min(textureColorMinValues.b, textureColorMaxValues.b), Mathf.Max(textureColorMinValues.b, textureColorMaxValues.b));

            textureColor = new Color(r * textureIllumination, g * textureIllumination, b * textureIllumination);
        }

        Color windowColor = Color.black;

        float chance = Random.Range(0f, 1f);
        // With noWindowLightChance 0.15, roughly 85% of buildings get a lit window colour; the
        // rest keep black emission.
        if(chance > noWindowLightChance)
        {
            r = Random.Range(Mathf.Min(windowColorMinValues.r, windowColorMaxValues.r), Mathf.Max(windowColorMinValues.r, windowColorMaxValues.r));
            g = Random.Range(Mathf.Min(windowColorMinValues.g, windowColorMaxValues.g), Mathf.Max(windowColorMinValues.g, windowColorMaxValues.g));
            b = Random.Range(Mathf.Min(windowColorMinValues.b, windowColorMaxValues.b), Mathf.Max(windowColorMinValues.b, windowColorMaxValues.b));

            windowColor = new Color(r, g, b);
        }

        Vector2 windowTiling = new Vector2(Random.Range(minWindowTiling.x, maxWindowTiling.x), Random.Range(minWindowTiling.y, maxWindowTiling.y));
        Vector2 windowOffset = new Vector2(Random.Range(minWindowOffset.x, maxWindowOffset.x), Random.Range(minWindowOffset.y, maxWindowOffset.y));

        // Tiling goes in x and y and offset in z and w, the layout Unity uses for a texture's _ST
        // vector.
        Vector4 baseMapST = new Vector4(windowTiling.x, windowTiling.y, windowOffset.x, windowOffset.y);

        // When alterations are off, _BaseColor is not written, so whatever the block already held
        // for it is kept.
        if (!noTextureAlterations)
        {
            propBlock.SetColor("_BaseColor", textureColor);
        }
        propBlock.SetColor("_EmissionColor", windowColor);
        propBlock.SetVector("_BaseMap_ST", baseMapST);

        bldgRenderer.SetPropertyBlock(propBlock);
    }
}

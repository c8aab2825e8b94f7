using UnityEngine;

/// <summary>
/// Runs in edit mode as well, so the effect shows in the scene view. Blits every frame through
/// material.
/// </summary>
[ExecuteInEditMode]
public class CustomImageEffect : MonoBehaviour
{
    public Material material;

    public DepthTextureMode depthTextureMode = DepthTextureMode.None;

    // Called by camera to apply image effect
    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        Graphics.Blit(src, dest, material);
    }
}

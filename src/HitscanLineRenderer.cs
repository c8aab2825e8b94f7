/*
 * Draws short-lived shot tracers from a fixed pool of line renderers created in Start. Each
 * ShowLine call takes the next slot in round-robin order, places four points along the shot, sets
 * a gradient and an expiry time. Update hides any visible line whose time has passed. With more
 * shots in flight than lineCount, the oldest visible line is reused before it expires.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pairs one pooled line renderer with the game time after which Update hides it.
/// </summary>
public class TempLineRenderer
{
    public LineRenderer lineRenderer;
    public float hideAt;

    public TempLineRenderer(LineRenderer rend)
    {
        lineRenderer = rend;
    }
}

public class HitscanLineRenderer : MonoBehaviour
{
    public Transform linePrefab;
    /// <summary>
    /// Pool size; it must be at least one, because ShowLine indexes the list without checking.
    /// </summary>
    public int lineCount;

    public Gradient hitGrad = new Gradient();
    public Gradient missGrad = new Gradient();
    public float lineWidth = 0.05f;
    public float duration = 0.05f;

    List<TempLineRenderer> lines = new List<TempLineRenderer>();
    int nextLineToRender = 0;

    void Start()
    {
        for (int i = 0; i < lineCount; ++i)
        {
            LineRenderer line = Instantiate(linePrefab, transform).GetComponent<LineRenderer>();
            // Each line gets its own material instance built on the built-in sprite shader.
            line.material = new Material(Shader.Find("Sprites/Default"));
            line.widthMultiplier = lineWidth;
            // Two endpoints plus two interior points, which ShowLine places at 55% and 75% of the
            // way.
            line.positionCount = 4;
            line.colorGradient = missGrad;
            line.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            line.receiveShadows = false;
            lines.Add(new TempLineRenderer(line));
        }
    }

    void Update()
    {
        foreach (var line in lines)
        {
            if (line.lineRenderer.enabled && Time.time > line.hideAt)
            {
                line.lineRenderer.enabled = false;
                // A hidden line is also put back under this object as its parent.
                line.lineRenderer.transform.parent = transform;
            }
        }
    }

    public void ShowLine(Vector3 from, Vector3 to, bool hit)
    {
        lines[nextLineToRender].lineRenderer.enabled = true;
        lines[nextLineToRender].lineRenderer.SetPosition(0, from);
        // Example: from (0,0,0) to (10,0,0) gives points at x = 0, 5.5, 7.5 and 10.
        lines[nextLineToRender].lineRenderer.SetPosition(1, Vector3.Lerp(from, to, 0.55f));
        lines[nextLineToRender].lineRenderer.SetPosition(2, Vector3.Lerp(from, to, 0.75f));
        lines[nextLineToRender].lineRenderer.SetPosition(3, to);
        lines[nextLineToRender].lineRenderer.colorGradient = hit ? hitGrad : missGrad;
        lines[nextLineToRender].hideAt = Time.time + duration;
        // Advance and wrap, e.g. with lineCount 3 the slots go 0, 1, 2, 0.
        ++nextLineToRender;
        if (nextLineToRender >= lines.Count)
        {
            nextLineToRender = 0;
        }
    }

    /// <summary>
    /// Same as the hit/miss overload, but the caller supplies the gradient and how long the line
    /// stays visible.
    /// </summary>
    public void ShowLine(Vector3 from, Vector3 to, float lineDuration, Gradient gradient)
    {
        lines[nextLineToRender].lineRenderer.enabled = true;
        lines[nextLineToRender].lineRenderer.SetPosition(0, from);
        lines[nextLineToRender].lineRenderer.SetPosition(1, Vector3.Lerp(from, to, 0.55f));
        lines[nextLineToRender].lineRenderer.SetPosition(2, Vector3.Lerp(from, to, 0.75f));
        lines[nextLineToRender].lineRenderer.SetPosition(3, to);
        lines[nextLineToRender].lineRenderer.colorGradient = gradient;
        lines[nextLineToRender].hideAt = Time.time + lineDuration;
        ++nextLineToRender;
        if (nextLineToRender >= lines.Count)
        {
            nextLineToRender = 0;
        }
    }
}

/*
 * Flashes a reflection sprite to reflectionMaxAlpha when ReflectionFlash is called during slow
 * motion. Update then fades the alpha by deltaTime / reflectionDecay each frame, so a flash at 0.3
 * fades out in about 0.027 s.
 */
using UnityEngine;

public class FiringReflection : MonoBehaviour {
	public float reflectionMaxAlpha = 0.3f;
	public float reflectionDecay = 0.09f;
	public SpriteRenderer reflectionRenderer;

	void Update() {
		if (reflectionRenderer.color.a > 0f) {
			float reflectAlpha = reflectionRenderer.color.a - (Time.deltaTime / reflectionDecay);
			reflectionRenderer.color = new Color(reflectionRenderer.color.r, reflectionRenderer.color.g, reflectionRenderer.color.b, reflectAlpha);
		}
	}

	public void ReflectionFlash() {
        if (Slomo.State == SlowMotionState.Slow) {
            reflectionRenderer.color = new Color(reflectionRenderer.color.r, reflectionRenderer.color.g, reflectionRenderer.color.b, reflectionMaxAlpha);
        }
    }
}

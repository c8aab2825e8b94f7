using UnityEngine;

public class MuzzleFlash : MonoBehaviour 
{

	/// <summary>
	/// Mainspirte to rotate.
	/// </summary>
	public Transform mainSprite;
	/// <summary>
	/// Minor sprite to rotate.
	/// </summary>
	public Transform minorSprite;
	FiringReflection reflectionRenderer;

	// Use this for initialization
	void Start()
	{
		// Looked up once at start; a missing parent renderer makes ReflectionFlash fail.
		reflectionRenderer = GetComponentInParent<FiringReflection>();
	}

	/// <summary>
	/// Spin the sprites.
	/// </summary>
	public void RandomizeRotation()
	{
		// Only the Z roll is randomized, keeping the sprite facing the same way.
		mainSprite.localEulerAngles = new Vector3(mainSprite.localEulerAngles.x, mainSprite.localEulerAngles.y, Random.Range(0f, 359f));
		// The minor sprite is optional.
		if (minorSprite != null)
		{
			minorSprite.localEulerAngles = new Vector3(minorSprite.localEulerAngles.x, minorSprite.localEulerAngles.y, Random.Range(0f, 359f));
		}
	}

	/// <summary>
	/// Trigger a reflection effect.
	/// </summary>
	public void ReflectionFlash()
	{
		reflectionRenderer.ReflectionFlash();
	}
}

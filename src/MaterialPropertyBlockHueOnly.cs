/*
 * Gives a renderer a random, fully saturated emission hue through a MaterialPropertyBlock, leaving
 * its shared material unchanged, unless a single roll at initialisation keeps the default colors.
 */
using UnityEngine;

public class MaterialPropertyBlockHueOnly : MonoBehaviour {
	
	/// <summary>
	/// Chance of getting a random hue: defaultColors is set when a roll exceeds this value, so
	/// 0.889 leaves about 11% of objects on their default colors.
	/// </summary>
	[Range(0,1)] public float randomColorChance = 0.889f;
	
	// Other values for properties can be stored in a material property block class
	MaterialPropertyBlock propBlock;
	Renderer rend;
	bool initialized, defaultColors;

	void Init() {
		propBlock = new MaterialPropertyBlock();
		rend = GetComponent<Renderer>();
		defaultColors = UnityEngine.Random.Range(0f, 1f) > randomColorChance;
		initialized = true;
	}

	void Awake () {
		if (!initialized) Init();
	}

	/// <summary>
	/// Calls Init itself, so it works even before Awake; each call picks a new hue.
	/// </summary>
	public void ApplyMaterialProperties () {

		if (!initialized) Init();
		if (defaultColors) return;
		
		rend.GetPropertyBlock(propBlock);
		float h = UnityEngine.Random.Range(0, 1);
		Color color = Color.HSVToRGB(UnityEngine.Random.Range(0f, 1f), 1f, 1f);
		propBlock.SetColor("_EmissionColor", color);

		rend.SetPropertyBlock(propBlock);
	}
}

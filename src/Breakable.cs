/*
 * Gives an object a hit-point pool that hits drain; at zero, the object spawns its broken prefab
 * once and raises onDestroyed. The HitPoints setter is where clamping and destruction happen, so
 * GotHit, ResetHitPoints and outside writers all go through it. Hits that leave it low can flash
 * the material color through a coroutine, and killing hits can award achievements, kill credit and
 * slow-motion rush kills.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class Breakable : MonoBehaviour {

    [SerializeField]
    protected float breakableHitPoints = 25f;
    public Transform breakablePrefab;

    [Tooltip("Breakable flashes when hit results in health below this percentage.")]
    [Range(0f, 1f)]
    public float hitFlashThreshold;
    [Tooltip("Breakable flashes low health color when hit results in health below this percentage.")]
    [Range(0f, 1f)]
    public float healthLowHitFlashThreshold;

    [Header("Hit Flash Effects")]
    
    public string colorShaderName = "Color";
    public string brightnessShaderName = "Brightness";
    public Color flashColor = Color.yellow;
    public Color lowHealthFlashColor = Color.red;
    public float flashDuration = 0.5f;
    public float flashBrightness = 3f;

    [Tooltip("Whether hit effects should be child objects of this one. Used for moving breakables.")]
    public bool hitEffectsAsChildren = true;

    public bool onlyFlashMainTexture;
    public bool countsAsEnemyKill;

    [SerializeField]
    public UnityEvent onDestroyed;

    protected MeshRenderer meshRenderer;
    protected Color defaultColor;
    protected float defaultBrightness;

    protected bool isFlashing;
    protected bool destroyed;

    protected string colorName;
    protected string brightnessName;

    /// <summary>
    /// Capped at breakableHitPoints; reaching zero or below calls GotDestroyed, whose destroyed
    /// flag stops later writes from breaking it again.
    /// </summary>
    protected float currentHitPoints;
    public float HitPoints
    {
        get
        {
            return currentHitPoints;
        }
        set
        {
            currentHitPoints = value;
            if (currentHitPoints > breakableHitPoints)
            {
                currentHitPoints = breakableHitPoints;
            } else if (currentHitPoints <= 0)
            {
                GotDestroyed();
            }
        }
    }

    protected virtual void Start () {
        meshRenderer = GetComponent<MeshRenderer>();

        // Shader properties are addressed with a leading underscore, so "Color" becomes "_Color".
        colorName = "_" + colorShaderName;
        brightnessName = "_" + brightnessShaderName;
        ResetHitPoints();
        // Defaults are read only when flashing is enabled; Flash fades back to them.
        if (hitFlashThreshold > 0 && meshRenderer != null)
        {
            if (meshRenderer.material.HasProperty(colorName))
            {
                defaultColor = meshRenderer.material.GetColor(colorName);
            }
            else
            {
                Debug.LogWarning("Material " + meshRenderer.material.name + " on object " + gameObject.name + " is attempting to use an invalid Color property " + colorName);
            }

            if (meshRenderer.material.HasProperty(brightnessName))
            {
                defaultBrightness = meshRenderer.material.GetFloat(brightnessName);
            }
            else
            {
                Debug.LogWarning("Material " + meshRenderer.material.name + " on object " + gameObject.name + " is attempting to use an invalid Brightness property " + brightnessName);
            }
        }
    }

    public void ResetHitPoints()
    {
        // The flag is cleared before refilling so the object can be destroyed again; a
        // breakableHitPoints of zero or less makes this call destroy it at once.
        destroyed = false;
        HitPoints = breakableHitPoints;
    }

    public virtual void GotHit(HitData hitData)
    {
        // Captured before damage, so hits on an already broken object deal no damage and give no
        // credit.
        bool wasAlive = HitPoints > 0;
        if (wasAlive)
        {
            HitPoints -= hitData.hitDamage;
        }

        // Kill credit is given only by the hit that takes the hit points to zero or below.
        if (wasAlive && HitPoints <= 0 && countsAsEnemyKill)
        {
            if (hitData.weakpointHit)
            {
                AchievementManager.IncrementAchievement("weakpoint100");
            }
            if (hitData.swordHit)
            {
                AchievementManager.Unlock("saberkill");
            }
            // Credit goes to the KillTracker on the hit source object, if it has one.
            KillTracker kt = hitData.hitSource.GetComponent<KillTracker>();
            if (kt != null)
            {
                kt.GotKill();
            }
            if (Slomo.State == SlowMotionState.Slow || Slomo.State == SlowMotionState.Slowing)
            {
                Slomo.GotRushKill();
            }
        }
        if (hitData.hitParticles)
        {
            // Effects stick to the object only while it survives the hit, unless the hit is marked
            // always sticky; a killing hit leaves its effect in the world.
            if ((hitEffectsAsChildren && HitPoints > 0) || (hitData.alwaysSticky))
            {
                Instantiate(hitData.hitParticles, hitData.hitLocation, Quaternion.LookRotation(hitData.hitDirection, hitData.hitUp), transform);
            }
            else
            {
                Instantiate(hitData.hitParticles, hitData.hitLocation, Quaternion.LookRotation(hitData.hitDirection, hitData.hitUp));
            }
        }
        // With 25 maximum hit points, a hit leaving 10 gives 0.4, which flashes under a 0.5
        // threshold in the normal color if the low threshold is 0.25; leaving 5 gives 0.2 and the
        // low-health color. Only one flash runs at a time.
        if (HitPoints > 0 && !isFlashing && hitFlashThreshold > 0 && hitData.hitDamage > 0 && (HitPoints / breakableHitPoints) <= hitFlashThreshold)
        {
            isFlashing = true;
            if ((HitPoints / breakableHitPoints) <= healthLowHitFlashThreshold)
            {
                StartCoroutine(Flash(true));
            }
            else
            {
                StartCoroutine(Flash(false));
            }
        }
    }

    public virtual void GotDestroyed()
    {
        if (destroyed)
        {
            return;
        }

        destroyed = true;
        // The broken version is spawned unparented at the same pose; this method does not hide or
        // destroy the object itself.
        Instantiate(breakablePrefab, transform.position, transform.rotation);
        if (onDestroyed != null)
        {
            onDestroyed.Invoke();
        }
    }

    /// <summary>
    /// Deactivates on the next frame rather than immediately.
    /// </summary>
    public void SetInactive()
    {
        StartCoroutine(DelayedSetInactive());
    }

    private IEnumerator DelayedSetInactive()
    {
        yield return null;
        gameObject.SetActive(false);
    }

    //the flashing of the object when hit
    IEnumerator Flash(bool lowHealth)
    {
        if (meshRenderer == null || !meshRenderer.material.HasProperty(colorName))
        {
            yield break;
        }

        float duration = 0f;
        // Each half takes flashDuration/2; for example, 0.5 gives 0.25 s to fade to the flash
        // color and 0.25 s to fade back.
        float halfFlash = flashDuration / 2f;
        Color usedFlashColor = (lowHealth) ? lowHealthFlashColor : flashColor;
        Color currentColor;

        while (duration <= halfFlash)
        {
            currentColor = Color.Lerp(defaultColor, usedFlashColor, duration / halfFlash);
            if (onlyFlashMainTexture)
            {
                meshRenderer.material.SetColor(colorName, currentColor);
                if (meshRenderer.material.HasProperty(brightnessName))
                {
                    meshRenderer.material.SetFloat(brightnessName, flashBrightness);
                }
            }
            else
            {
                // Otherwise every material on the renderer is tinted, not only the main one.
                foreach (Material m in meshRenderer.materials)
                {
                    m.SetColor(colorName, currentColor);
                    if (meshRenderer.material.HasProperty(brightnessName))
                    {
                        m.SetFloat(brightnessName, flashBrightness);
                    }
                }
            }
            duration += Time.deltaTime;
            yield return null;
        }
        duration = 0f;
        while (duration <= halfFlash)
        {
            currentColor = Color.Lerp(usedFlashColor, defaultColor, duration / halfFlash);
            if (onlyFlashMainTexture)
            {
                meshRenderer.material.SetColor(colorName, currentColor);
            }
            else
            {
                foreach (Material m in meshRenderer.materials)
                {
                    m.SetColor(colorName, currentColor);
                }
            }
            duration += Time.deltaTime;
            yield return null;
        }

        // The final restore covers every material, even when only the main one flashed, and resets
        // the brightness that the fade-back leaves raised.
        foreach (Material m in meshRenderer.materials)
        {
            m.SetColor(colorName, defaultColor);
            if (meshRenderer.material.HasProperty(brightnessName))
            {
                m.SetFloat(brightnessName, defaultBrightness);
            }
        }

        // Cleared only after restoring, so GotHit never starts a second flash on top of this one.
        isFlashing = false;
    }
}

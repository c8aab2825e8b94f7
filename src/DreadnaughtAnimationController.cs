/*
 * Drives the boss animator and a low-health flashing effect. Its public properties and methods
 * read or write animator parameters, and each property first runs Initialize so it also works
 * before Awake. SetPattern maps an attack pattern to animator triggers and bools and records it as
 * CurrentPattern. Update ends timed patterns when their deadline passes and, below a health
 * fraction, pulses the flashing renderers' color and brightness faster and closer to
 * maxFlashingColor as hit points fall.
 */
using UnityEngine;

public class DreadnaughtAnimationController : MonoBehaviour
{
    public DreadnaughtBehavior behaviorController;

    public float stabDuration = 8f;
    public float rushDuration = 30f;

    [Header("Second Sword Variables")]
    public GameObject sheathedSecondSword;
    
    public GameObject brokenShield;
    public float shieldTossForce;

    public float tossForwardForceMultiplier = 1f;

    public string colorShaderName = "MainColor";
    public string brightnessShaderName = "DirectionalLightIntensity";
    public float flashIntensity = 3f;
    [Header("Low Health Flashing Variables")]
    public MeshRenderer[] flashingRenderers;
    public Color startFlashingColor;
    [Range(0f, 1f)]
    public float startFlashingHealth = .5f;
    [Range(0f, 1f)]
    public float maxFlashingHealth;
    public float startFlashingInterval = 2f;
    public float maxFlashingInterval = .25f;
    public Color maxFlashingColor = Color.red;

    private Animator anim;
    private bool initialized;
    /// <summary>
    /// A Time.time deadline set by SetPattern for timed patterns and checked in Update.
    /// </summary>
    private float endAttackAt;
    
    [HideInInspector]
    public bool Staggered;
    
    private bool canFlash;
    private bool canBeBrighter;
    /// <summary>
    /// Hit points read once in Start; the flash effect divides by this value.
    /// </summary>
    private float maxHitPoints;
    /// <summary>
    /// Time elapsed in the current half of a flash cycle.
    /// </summary>
    private float currentFlashTime;
    private float healthInterval;
    /// <summary>
    /// True while fading from the flash color back to the default, false while fading toward the
    /// flash color.
    /// </summary>
    private bool flashingToNormal;
    private float currentFlashHalfDuration;
    private Color currentFlashColor;
    private Color defaultColor;
    private float defaultBrightness;
    private Color currentLerpedColor;
    private float currentLerpedIntensity;
    
    private string colorName;
    private string brightnessName;
    
    public bool WingsOut
    {
        get
        {
            if (!initialized)
            {
                Initialize();
            }
            
            return anim.GetBool("WingsOut");
        }
        set
        {
            if (!initialized)
            {
                Initialize();
            }
            
            anim.SetBool("WingsOut", value);
        }
    }
    
    public bool Blocking
    {
        get
        {
            if (!initialized)
            {
                Initialize();
            }
            
            return anim.GetBool("Blocking");
        }

        set
        {
            if (!initialized)
            {
                Initialize();
            }
            
            anim.SetBool("Blocking", value);
        }
    }

    public bool ShieldBroken
    {
        get
        {
            if (!initialized)
            {
                Initialize();
            }
            
            return anim.GetBool("ShieldBroken");
        }

        set
        {
            if (!initialized)
            {
                Initialize();
            }
            
            anim.SetBool("ShieldBroken", value);
        }
    }

    public bool GoingLeft
    {
        get
        {
            if (!initialized)
            {
                Initialize();
            }
            
            return anim.GetBool("GoingLeft");
        }
    }
    
    public float HitPoints
    {
        get
        {
            if (!initialized)
            {
                Initialize();
            }
            
            return anim.GetFloat("HitPoints");
        }

        set
        {
            if (!initialized)
            {
                Initialize();
            }
            
            anim.SetFloat("HitPoints", value);
        }
    }
    
    public DreadPattern CurrentPattern { get; private set; }

    void Awake()
    {
        if (!initialized)
        {
            Initialize();
        }
    }

    private void Start()
    {
        // Captured after Awake has initialized the animator, and serves as the full-health
        // reference.
        maxHitPoints = HitPoints;
    }

    /// <summary>
    /// Shader property names get an underscore prefix, so MainColor becomes _MainColor. Support for
    /// color and brightness is checked on the first renderer's material only, and that material's
    /// values become the defaults to fade back to.
    /// </summary>
    private void Initialize()
    {
        initialized = true;
        
        anim = GetComponent<Animator>();
        colorName = "_" + colorShaderName;
        brightnessName = "_" + brightnessShaderName;
        
        if (flashingRenderers.Length > 0)
        {
            if (flashingRenderers[0].material.HasProperty(colorName))
            {
                defaultColor = flashingRenderers[0].material.GetColor(colorName);
                canFlash = true;
            }

            if (flashingRenderers[0].material.HasProperty(brightnessName))
            {
                defaultBrightness = flashingRenderers[0].material.GetFloat(brightnessName);
                canBeBrighter = true;
            }
        }
    }

    void Update()
    {
        // A stab ends on timeout through StopAttack, which moves to Evade.
        if (CurrentPattern == DreadPattern.Stab
            && Time.time >= endAttackAt)
        {
            StopAttack();
        }
        else if (CurrentPattern == DreadPattern.Rush
                 && Time.time >= endAttackAt)
        {
            SetPattern(DreadPattern.Brake);
        }

        // Flashing begins once hit points drop to startFlashingHealth of the maximum, and
        // healthInterval rises as health falls. With the defaults, a ratio of 0.25 gives 1 - 0.25
        // / 0.5 = 0.5, a half cycle of Lerp(2, 0.25, 0.5) / 2 = 0.5625 s, and a color halfway
        // between startFlashingColor and maxFlashingColor.
        if (canFlash && HitPoints / maxHitPoints <= startFlashingHealth)
        {
            currentFlashTime += Time.deltaTime;
            healthInterval = 1f - ((HitPoints / maxHitPoints) / (startFlashingHealth - maxFlashingHealth));
            currentFlashHalfDuration = Mathf.Lerp(startFlashingInterval, maxFlashingInterval, healthInterval) / 2f;
            currentFlashColor = Color.Lerp(startFlashingColor, maxFlashingColor, healthInterval);

            // Subtracting the half duration instead of zeroing the timer keeps the leftover time,
            // so the pulse rate does not drift.
            if (currentFlashTime > currentFlashHalfDuration)
            {
                flashingToNormal = !flashingToNormal;
                currentFlashTime -= currentFlashHalfDuration;
            }

            if (flashingToNormal)
            {
                currentLerpedColor = Color.Lerp(currentFlashColor, defaultColor, currentFlashTime / currentFlashHalfDuration);
                currentLerpedIntensity = Mathf.Lerp(flashIntensity, defaultBrightness, currentFlashTime / currentFlashHalfDuration);
            }
            else
            {
                currentLerpedColor = Color.Lerp(defaultColor, currentFlashColor, currentFlashTime / currentFlashHalfDuration);
                currentLerpedIntensity = Mathf.Lerp(defaultBrightness, flashIntensity, currentFlashTime / currentFlashHalfDuration);
            }

            foreach (var renderer in flashingRenderers)
            {
                // renderer.materials returns this renderer's own material instances, so every
                // material on every flashing renderer gets the same color and, where supported,
                // the same brightness.
                foreach (var material in renderer.materials)
                {
                    material.SetColor(colorName, currentLerpedColor);
                    
                    if (canBeBrighter)
                    {
                        material.SetFloat(brightnessName, currentLerpedIntensity);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses anim directly, so Initialize must already have run. Carve picks a random direction;
    /// Stab and RushStab set a deadline from stabDuration or rushDuration; BrokeShield and Dead
    /// clear stabbing, rushing and blocking.
    /// </summary>
    public void SetPattern(DreadPattern pattern)
    {
        CurrentPattern = pattern;

        switch (CurrentPattern)
        {
            case DreadPattern.Barrage:
                anim.SetTrigger("Barrage");
                break;
            case DreadPattern.Carve:
                anim.SetTrigger("Carve");
                // Random.Range(-1, 1) > 0 sets GoingLeft true about half the time.
                anim.SetBool("GoingLeft", Random.Range(-1f, 1f) > 0f);
                break;
            case DreadPattern.Slash:
                anim.SetTrigger("Slash");
                break;
            case DreadPattern.Stab:
                anim.SetBool("Stabbing", true);
                endAttackAt = Time.time + stabDuration;
                break;
            case DreadPattern.RushStab:
                anim.SetBool("Rushing", true);
                endAttackAt = Time.time + rushDuration;
                break;
            case DreadPattern.Brake:
                anim.SetBool("Rushing", false);
                anim.SetBool("Caught", false);
                break;
            case DreadPattern.Finisher:
                anim.SetBool("Rushing", false);
                anim.SetBool("Caught", true);
                break;
            case DreadPattern.BrokeShield:
                anim.SetBool("Stabbing", false);
                anim.SetBool("Rushing", false);
                Blocking = false;
                break;
            case DreadPattern.Dead:
                anim.SetBool("Stabbing", false);
                anim.SetBool("Rushing", false);
                Blocking = false;
                break;
            case DreadPattern.Evade:
                break;
        }

        // Blocking is kept only for Slash; every other pattern clears it.
        if (CurrentPattern != DreadPattern.Slash)
        {
            Blocking = false;
        }
    }

    public void MovementLean(float rightDir, float upDir)
    {
        anim.SetFloat("UpMovement", upDir);
        anim.SetFloat("RightMovement", rightDir);
    }

    /// <summary>
    /// Clears both attack bools, then switches to Evade, which sets no animator parameters of its
    /// own.
    /// </summary>
    public void StopAttack()
    {
        anim.SetBool("Stabbing", false);
        anim.SetBool("Rushing", false);
        SetPattern(DreadPattern.Evade);
    }

    public void OpenWings()
    {
        WingsOut = true;
    }

    public void CloseWings()
    {
        WingsOut = false;
    }

    public void Stagger()
    {
        anim.SetTrigger("Stagger");
    }

    /// <summary>
    /// Marks the shield broken and fires Break. The BrokeShield pattern then clears the attack
    /// bools and blocking, and finally the wings close.
    /// </summary>
    public void BreakShield()
    {
        ShieldBroken = true;
        anim.SetTrigger("Break");
        SetPattern(DreadPattern.BrokeShield);
        CloseWings();
    }

    public void HideSheathedSword()
    {
        sheathedSecondSword.SetActive(false);
    }

    public void ShowTwoSword()
    {
        anim.SetBool("TwoSwords", true);
    }

    /// <summary>
    /// Detaches the broken shield as a free physics body. Multiplying by mass makes the impulse
    /// produce a velocity change of movement force × multiplier plus shieldTossForce along the
    /// shield's forward, whatever the mass.
    /// </summary>
    public void TossShield()
    {
        var brokenBody = brokenShield.AddComponent<Rigidbody>();
        brokenShield.transform.SetParent(null);
        
        brokenBody.mass = 20f;

        var shieldForce = (behaviorController.mover.MovementForce * tossForwardForceMultiplier + brokenShield.transform.forward * shieldTossForce) * brokenBody.mass;
        
        brokenBody.AddForce(shieldForce, ForceMode.Impulse);
    }

    public void FinaleDone()
    {
        anim.SetTrigger("Finished");
    }

    /// <summary>
    /// Notifies the phase controller before switching to the Dead pattern.
    /// </summary>
    public void Dies()
    {
        behaviorController.phaseController.GotDestroyed();
        SetPattern(DreadPattern.Dead);
    }
}

/*
 * Computes shared animation values each frame, the blink color, scale and flicker from curves
 * sampled at Time.time plus a hover-driven panel alpha, which other UI reads through the static
 * Instance so all elements stay in phase.
 */
using UnityEngine;

/// <summary>
/// Manages a global color, which provides various blinking effects to all
/// game ui components like buttons etc.
/// </summary>
public class GUIGlobalColorManager : MonoBehaviour
{
    public Color normal;

    [HideInInspector]
    public Color BlinkColor;

    public AnimationCurve blinkCurve;
    public Color blinkColor;

    public float BlinkProgress;
    public float PanelAlphaProgress;
    public bool PanelHover;

    public float PanelAlpha = 0.25f;
    
    [SerializeField] private AnimationCurve scaleCurve;
    public float ScaleProgress;

    [SerializeField]
    private AnimationCurve hilightFlickerCurve;
    public float HilightFlickerValue = 1.0f;

    public static GUIGlobalColorManager Instance { get; private set; }

    void Awake()
    {
        Instance = this;        
    }

    void Update()
    {
        BlinkProgress = blinkCurve.Evaluate(Time.time);;
        BlinkColor = Color.Lerp(normal, blinkColor, BlinkProgress);
        
        ScaleProgress = scaleCurve.Evaluate(Time.time);

        // Progress rises at 4 per second and falls at 2, so a full fade-in takes 0.25 s and a
        // fade-out 0.5 s.
        if (PanelHover)
            PanelAlphaProgress = Mathf.Clamp01(PanelAlphaProgress + Time.deltaTime * 4);
        else
            PanelAlphaProgress = Mathf.Clamp01(PanelAlphaProgress - Time.deltaTime * 2);

        // Maps progress 0..1 onto alpha 0.25..1; a progress of 0.5 gives 0.625.
        PanelAlpha = Mathf.Lerp(0.25f, 1.0f, PanelAlphaProgress);
        
        HilightFlickerValue = hilightFlickerCurve.Evaluate(Time.time);
    }

    protected void OnDestroy()
    {
        Instance = null;
    }
}

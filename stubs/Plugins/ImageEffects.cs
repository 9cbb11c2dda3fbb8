// Stands in for the camera image-effect scripts (the Colorful CC_* pack and the engine's standard image effects): value holders, no image is processed.
using UnityEngine;

public class CC_BrightnessContrastGamma : MonoBehaviour
{
	public float gamma = 1f;
}

public class CC_RadialBlur : MonoBehaviour
{
}

public class CC_GradientRamp : MonoBehaviour
{
}

public class ColorCorrectionCurves : MonoBehaviour
{
	public float saturation = 1f;
}

public class ColorCorrectionEffect : MonoBehaviour
{
}

public class Blur : MonoBehaviour
{
}

public class Bloom : MonoBehaviour
{
	public float bloomIntensity = 0.5f;
}

public class Vignetting : MonoBehaviour
{
	public float intensity = 0.375f;
}

public class NoiseAndGrain : MonoBehaviour
{
	public float intensityMultiplier = 0.25f;
}

public class DepthOfFieldScatter : MonoBehaviour
{
}

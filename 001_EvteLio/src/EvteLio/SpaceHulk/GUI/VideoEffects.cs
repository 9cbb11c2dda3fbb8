/*
 * Sets image effects on a camera from option values between 0 and 1. Each setter finds its effect
 * through Get and does nothing when the camera or that effect is missing. Vignette, bloom and
 * noise switch off at 0, while colour correction stays on.
 */
using UnityEngine;

namespace EvteLio.SpaceHulk.GUI
{
    /// <summary>
    /// Applies the 0..1 video options to the image effects on a camera, for the menu and the
    /// mission alike; a missing camera or effect is skipped.
    /// </summary>
    public static class VideoEffects
    {
        public static void SetVignette(Component camera, float value)
        {
            Vignetting effect = Get<Vignetting>(camera);
            if (effect != null)
            {
                effect.intensity = value;
                // A value of 0 disables the effect instead of leaving it on at zero intensity.
                effect.enabled = value > 0f;
            }
        }

        public static void SetColorCorrection(Component camera, float value)
        {
            ColorCorrectionCurves effect = Get<ColorCorrectionCurves>(camera);
            if (effect != null)
            {
                // Maps 0..1 to a saturation of 0..2, so 0.5 gives 1. This effect is never
                // disabled.
                effect.saturation = value * 2f;
            }
        }

        public static void SetBloom(Component camera, float value)
        {
            Bloom effect = Get<Bloom>(camera);
            if (effect != null)
            {
                effect.bloomIntensity = value;
                effect.enabled = value > 0f;
            }
        }

        public static void SetNoiseGrain(Component camera, float value)
        {
            NoiseAndGrain effect = Get<NoiseAndGrain>(camera);
            if (effect != null)
            {
                effect.intensityMultiplier = value;
                effect.enabled = value > 0f;
            }
        }

        public static T Get<T>(Component camera) where T : Component
        {
            // A null camera yields null, which the setters treat as a missing effect.
            return camera != null ? camera.GetComponent<T>() : null;
        }
    }
}

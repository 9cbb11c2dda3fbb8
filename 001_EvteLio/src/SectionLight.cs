using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Container for the light and a bool indicating that the light is done with
/// it's curve execution
/// </summary>
class LightContainer
{
    public Light light;

    public float initialIntensity;

    /// <summary>
    /// Indicates if our section should start the idle coroutine when executing a transition for us
    /// </summary>
    public bool shouldIdle;

    /// <summary>
    /// Indicates if we're currently executing a curve here
    /// </summary>
    public bool running;

    /// <summary>
    /// The idle loop currently running for this light, if any
    /// </summary>
    public Coroutine idleCoroutine;

    /// <summary>
    /// The idle curve currently playing for this light, if any
    /// </summary>
    public Coroutine idleCurveCoroutine;

    public LightContainer(Light light, float initialIntensity, bool shouldIdle)
    {
        this.light = light;
        this.initialIntensity = initialIntensity;
        this.shouldIdle = shouldIdle;
    }
}

/// <summary>
/// Drives all child lights of a section along named curves, in a chosen order and with chosen
/// timing, with optional idle flicker.
/// </summary>
public class SectionLight : SectionAsset
{
    public LightCurve defaultLightCurve;

    /// <summary>
    /// The default sequence of switching lights
    /// </summary>
    public LightSwitchSequence defaultLightSwitchSequence;

    /// <summary>
    /// The default timing settings of the light switch sequence
    /// </summary>
    public LightSwitchSequenceTiming defaultLightSwitchSequenceTiming;

    /// <summary>
    /// Specifies the amount of time that should pass between switching two lights
    /// Application depends on the timing we're currently using 
    /// </summary>
    public float lightSwitchSequenceTimingAmount;

    /// <summary>
    /// Indicates what behavior the idling animations should have where lights
    /// play their default curves in random orders and timings
    /// </summary>
    public IdleBehavior idleBehavior;

    /// <summary>
    /// Specified the amount of offset that should be applied when starting or restarting the idle coroutine
    /// </summary>
    public float idleOffset;

    /// <summary>
    /// When attempting to turn the lights on, override the default turn on sound and use this clip instead
    /// </summary>
    public AudioClip specificLightsOnClip;

    /// <summary>
    /// When attempting to turn the lights off, override the default turn off sound and use this clip instead
    /// </summary>
    public AudioClip specificLightsOffClip;

    /// <summary>
    /// When a light is about to idle again, override the default flickering sound and use this clip instead
    /// </summary>
    public AudioClip specificLightsFlickerClip;

    /// <summary>
    /// The state of the lights when the scene is loaded
    /// </summary>
    public LightState initialState = LightState.Off;

    /// <summary>
    /// The list of default light curves that can be played when idling
    /// </summary>
    public List<LightCurve> defaultIdleLightCurves = new List<LightCurve>();

    public List<Light> idleLights = new List<Light>(); // List of lights that can idle. Only used when TXEditor is running

    /// <summary>
    /// Indicates if a sequence is currently running. When a sequence finishes, the idle animation
    /// will resume if required by the chosen idle behavior
    /// </summary>
    private bool runningSequence = false;

    private List<LightContainer> lights;

    private List<ParticleSystem> effects;

    private LightCurveDirection currentDirection;

    /// <summary>
    /// The current direction - used by the idle to know which way to play the animations
    /// </summary>
    /// <value>The current direction.</value>
    public LightCurveDirection CurrentDirection
    {
        get
        {
            return this.currentDirection;
        }
    }

    void Start()
    {
        this.Init();

        switch (this.initialState)
        {
            default:
                Debug.LogError("Unhandled initial state for light: " + this.name, this.gameObject);
                break;
            case LightState.On:
                // The initial state is applied instantly with no curve. Idle is suppressed when
                // the behavior is IdleAfterActivate, so idling only starts after an explicit
                // activation.
                this.PlayCurve(LightSwitchSequence.Simultaneous, LightSwitchSequenceTiming.None, LightCurve.None, LightCurveDirection.Forward, this.idleBehavior == IdleBehavior.IdleAfterActivate);
                this.currentDirection = LightCurveDirection.Forward;
                break;
            case LightState.Off:
                this.PlayCurve(LightSwitchSequence.Simultaneous, LightSwitchSequenceTiming.None, LightCurve.None, LightCurveDirection.Backward,  this.idleBehavior == IdleBehavior.IdleAfterActivate);
                this.currentDirection = LightCurveDirection.Backward;
                break;
        }
    }

    private void Init()
    {
        // Initialize light list
        this.lights = new List<LightContainer>();
        foreach (Light l in this.gameObject.GetComponentsInChildren<Light>())
        {
            // Intensity is captured here, so later curve factors are relative to the value set in
            // the scene.
            this.lights.Add(new LightContainer(l, l.intensity, this.idleLights.Contains(l)));
        }

        this.effects = new List<ParticleSystem>();
        foreach (ParticleSystem p in this.gameObject.GetComponentsInChildren<ParticleSystem>())
        {
            this.effects.Add(p);
        }

        if (this.lights.Count == 0)
        {
            Debug.LogError("SectionLight has no lights, ID = " + this.name);
        }
    }

    private void SetLightIntensity(int index, float factor)
    {
        LightContainer light = this.lights[index];
        // A factor of 1 restores the original intensity and 0 turns the light off.
        light.light.intensity = light.initialIntensity * factor;
    }

    private IEnumerator PlayCurveCoroutine(AnimationCurve curve, LightCurveDirection direction, LightContainer light, bool isIdle = false)
    {
        light.running = true;

        // Sanity check
        if (curve.length > 0)
        {
            // Assumes time dependent animation
            float duration = curve.keys[curve.length -1].time;
            float startTime = Time.time;
            if (direction == LightCurveDirection.Forward)
            {
                float time = 0;
                // Forward playback steps by frame deltas and then snaps to the final key, so the
                // last value is exact whatever the frame rate.
                while (Time.time <= startTime + duration)
                {
                    light.light.intensity = light.initialIntensity * curve.Evaluate(time);
                    time += Time.deltaTime;

                    yield return 0;
                }

                light.light.intensity = light.initialIntensity * curve.Evaluate(duration);

                if (!isIdle)
                {
                    if (LightsAudioManager.Instance != null)
                    {
                        if (this.specificLightsOnClip == null)
                        {
                            LightsAudioManager.Instance.PlayRandomLightsOn(this);
                        }
                        else
                        {
                            LightsAudioManager.Instance.PlayClip(this.specificLightsOnClip, this);
                        }
                    }
                }


            }
            else
            {
                // The turn-off sound plays before the fade, while the turn-on sound plays after
                // the fade-in finishes. Idle flickers use neither sound.
                if (!isIdle)
                {
                    if (LightsAudioManager.Instance != null)
                    {
                        if (this.specificLightsOffClip == null)
                        {
                            LightsAudioManager.Instance.PlayRandomLightsOff(this);
                        }
                        else
                        {
                            LightsAudioManager.Instance.PlayClip(this.specificLightsOffClip, this);
                        }
                    }
                }

                float time = duration;
                // Because startTime cancels out, this loops while time is at least zero.
                while (time + startTime >= startTime)
                {
                    light.light.intensity = light.initialIntensity * curve.Evaluate(time);
                    time -= Time.deltaTime;

                    yield return 0;
                }

                // Snap to the value at time zero so reverse playback ends exactly on the curve's
                // start.
                light.light.intensity = light.initialIntensity * curve.Evaluate(0);
            }
        }

        light.running = false;
    }

    private void PlayEffect()
    {
        if (this.effects == null)
        {
            Debug.LogError("SectionLight effects are null. The sectionlight component is probably not enabled in the scene file. " + this.name);
            return;
        }

        foreach (ParticleSystem p in this.effects)
        {
            p.Play();
        }
    }

    #region Idling

    /// <summary>
    /// Checks if we should idle, depends on the idle behavior and other settings we might have set
    /// </summary>
    /// <returns><c>true</c>, if play idle was shoulded, <c>false</c> otherwise.</returns>
    private bool ShoulPlayIdle()
    {
        // A None entry is removed from the list, because GetCurve would otherwise be asked for it
        // during idle.
        if (this.defaultIdleLightCurves.Contains(LightCurve.None))
        {
            this.defaultIdleLightCurves.Remove(LightCurve.None);
            Debug.LogError(gameObject.name + " has None as idle curve. Shouldn't", gameObject);
        }

        // Idle needs at least one idle curve and at least one light marked as able to idle.
        return this.defaultIdleLightCurves.Count > 0 && this.idleLights.Count > 0;
    }

    private void StartIdle()
    {
        if (this.ShoulPlayIdle())
        {
            if (this.lights == null)
            {
                return;
            }

            this.StopIdle();
                
            foreach (LightContainer light in this.lights)
            {
                if (!light.shouldIdle)
                {
                    continue;
                }

                // Each idle light gets its own loop, so the lights flicker independently.
                light.idleCoroutine = this.StartCoroutine(this.PlayIdleCoroutine(light));
            }
        }
    }
    private void StopIdle()
    {
        if (this.lights == null)
        {
            return;
        }

        foreach (LightContainer light in this.lights)
        {
            if (!light.shouldIdle)
            {
                continue;
            }
            if (light.idleCoroutine != null)
            {
                this.StopCoroutine(light.idleCoroutine);
                light.idleCoroutine = null;
            }
            if (light.idleCurveCoroutine != null)
            {
                this.StopCoroutine(light.idleCurveCoroutine);
                light.idleCurveCoroutine = null;
                light.running = false;
            }
        }
    }

    /// <summary>
    /// One idle cycle: wait a random offset, play a random idle curve, then start a new cycle
    /// unless a sequence has begun.
    /// </summary>
    private IEnumerator PlayIdleCoroutine(LightContainer light)
    {
        if (LightCurveManager.Instance == null)
        {
            yield break;
        }

        // Curve and wait times may vary per iteration
        AnimationCurve curve = LightCurveManager.Instance.GetCurve(this.defaultIdleLightCurves[UnityEngine.Random.Range(0, this.defaultIdleLightCurves.Count)]);
        // A random delay in the range from 0 to idleOffset spreads out the lights' flickers.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0, this.idleOffset));

        // Still not running another sequence?
        if (!this.runningSequence)
        {
            if (LightsAudioManager.Instance != null)
            {
                if (this.specificLightsFlickerClip == null)
                {
                    LightsAudioManager.Instance.PlayRandomLightsFlicker(this);
                }
                else
                {
                    LightsAudioManager.Instance.PlayClip(this.specificLightsFlickerClip, this);
                }
            }

            light.idleCurveCoroutine = this.StartCoroutine(this.PlayCurveCoroutine(curve, this.currentDirection, light, true));

            // Wait for light to finish playing the curve
            while (light.running)
            {
                yield return 0;
            }
            light.idleCurveCoroutine = null;
        }

        // Still not running another sequence?
        if (!this.runningSequence)
        {
            // Play again
            light.idleCoroutine = this.StartCoroutine(this.PlayIdleCoroutine(light));
        }
    }
    #endregion

    #region Public interface
    public void Activate()
    {
        // Default animation
        this.PlayCurve(
            this.defaultLightSwitchSequence,
            this.defaultLightSwitchSequenceTiming,
            this.defaultLightCurve,
            LightCurveDirection.Forward);
    }

    public void DeActivate()
    {
        // Default animation
        this.PlayCurve(
            this.defaultLightSwitchSequence,
            this.defaultLightSwitchSequenceTiming,
            this.defaultLightCurve,
            LightCurveDirection.Backward);
    }

    /// <summary>
    /// Plays a switch sequence over all lights. Passing noIdle as true, or having no idle behavior,
    /// keeps idle from restarting afterward.
    /// </summary>
    public void PlayCurve(LightSwitchSequence sequence, LightSwitchSequenceTiming timing, LightCurve lightCurve, LightCurveDirection direction, bool noIdle = false)
    {
        if (LightCurveManager.Instance == null)
        {
            Debug.LogError("LightCurveManager is missing");
            return;
        }

        this.currentDirection = direction;

        // Idle is stopped before the new curve starts, so the idle and switch animations do not
        // fight over intensity.
        this.StopIdle();

        bool shouldIdle = noIdle ? false : (this.idleBehavior == IdleBehavior.None ? false : true);

        // Play effect immediatly also if playing curve
        if (direction == LightCurveDirection.Forward)
        {
            this.PlayEffect();
        }

        // Curve none - set the correct intensity for all lights
        if (lightCurve == LightCurve.None)
        {
            if (direction == LightCurveDirection.Forward)
            {
                for (int i = 0; i < this.lights.Count; i++)
                {
                    this.SetLightIntensity(i, 1);
                }
            }
            else
            {
                for (int i = 0; i < this.lights.Count; i++)
                {
                    this.SetLightIntensity(i, 0);
                }
            }

            if (shouldIdle)
            {
                this.StartIdle();
            }
            return;
        }

        AnimationCurve curve = LightCurveManager.Instance.GetCurve(lightCurve);
        if (curve == null)
        {
            return;
        }

        switch (sequence)
        {
            default:
                Debug.LogError("Invalid sequence: " + sequence.ToString(), this.gameObject);
                break;
            case LightSwitchSequence.Simultaneous:
                for (int i = 0; i < this.lights.Count; i++)
                {
                    // Simultaneous playback starts idle at once, while the ordered sequences start
                    // it only after every light finishes.
                    this.StartCoroutine(this.PlayCurveCoroutine(curve, direction, this.lights[i]));
                }

                if (shouldIdle)
                {
                    this.StartIdle();
                }
                break;
            case LightSwitchSequence.Ordered:
                List<int> orderedLightsIndices = new List<int>();
                // The order is set by child GameObject name, so renaming lights changes the switch
                // order.
                foreach (LightContainer l in this.lights.OrderBy(l => l.light.gameObject.name))
                {
                    orderedLightsIndices.Add(this.lights.IndexOf(l));
                }

                this.StartCoroutine(this.PlayCurveSequenceCoroutine(timing, curve, lightCurve, direction, orderedLightsIndices, shouldIdle));
                break;
            case LightSwitchSequence.OrderedReversed:
                List<int> revesedOrderedLightsIndices = new List<int>();
                foreach (LightContainer l in this.lights.OrderByDescending(l => l.light.gameObject.name))
                {
                    revesedOrderedLightsIndices.Add(this.lights.IndexOf(l));
                }

                this.StartCoroutine(this.PlayCurveSequenceCoroutine(timing, curve, lightCurve, direction, revesedOrderedLightsIndices, shouldIdle));
                break;
            case LightSwitchSequence.Random:
                List<int> randomLightsIndices = new List<int>();
                List<int> remainingLightsIndices = Enumerable.Range(0, this.lights.Count).ToList();
                // Each draw picks from the indices not yet taken, so every light is included once.
                // The guard caps the random draws at the light count.
                int loopGuard = 0;
                while (randomLightsIndices.Count != this.lights.Count)
                {
                    int rand = remainingLightsIndices[UnityEngine.Random.Range(0, remainingLightsIndices.Count)];
                    if (randomLightsIndices.IndexOf(rand) == -1)
                    {
                        randomLightsIndices.Add(rand);
                    }
                    remainingLightsIndices.Remove(rand);
                    if (loopGuard++ > this.lights.Count)
                    {
                        break;
                    }
                }

                this.StartCoroutine(this.PlayCurveSequenceCoroutine(timing, curve, lightCurve, direction, randomLightsIndices, shouldIdle));
                break;
        }
    }

    /// <summary>
    /// Switches the lights one by one. The first light starts at once and each later light starts
    /// after the wait that follows the previous one.
    /// </summary>
    private IEnumerator PlayCurveSequenceCoroutine(LightSwitchSequenceTiming timing, AnimationCurve curve, LightCurve lightCurve, LightCurveDirection direction, List<int> indexOrder, bool shouldIdle)
    {
        this.runningSequence = true;

        // Run the sequence
        bool first = true;
        foreach (int i in indexOrder)
        {
            LightContainer light = this.lights[i];

            // Run curve immedetly for the first iteration
            if (first)
            {
                this.StartCoroutine(this.PlayCurveCoroutine(curve, direction, light));
            }

            // Wait before processing next
            if (timing != LightSwitchSequenceTiming.None)
            {
                switch (timing)
                {
                    default:
                        Debug.LogError("Undhandled lightSwitchSequenceTiming: " + timing.ToString(), this.gameObject);
                        break;
                    case LightSwitchSequenceTiming.Fixed:
                        if (this.lightSwitchSequenceTimingAmount > 0)
                        {
                            yield return new WaitForSeconds(this.lightSwitchSequenceTimingAmount);
                        }
                        break;
                    case LightSwitchSequenceTiming.Random:
                        if (lightSwitchSequenceTimingAmount > 0)
                        {
                            yield return new WaitForSeconds(UnityEngine.Random.Range(0, lightSwitchSequenceTimingAmount));
                        }
                        break;
                }
            }

            // Not running the first light?
            if (!first)
            {
                this.StartCoroutine(this.PlayCurveCoroutine(curve, direction, light));
            }

            first = false;
        }

        // The flag clears once every light has started rather than finished, which lets idle loops
        // that are waiting start again.
        this.runningSequence = false;

        // Play idle?
        if (shouldIdle)
        {
            // Wait for all lights to finish playing their curve
            foreach (LightContainer light in this.lights)
            {
                // Waiting on every light, not just the ordered ones, keeps idle from starting over
                // a light that is still fading.
                while (light.running)
                {
                    yield return 0;
                }
            }

            this.StartIdle();
        }
    }
    #endregion
}

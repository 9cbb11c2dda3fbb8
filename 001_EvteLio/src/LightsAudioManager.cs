/*
 * Plays a randomly picked on, off or flicker sound at a SectionLight by passing it to
 * AudioHandler, attached to the light's game object at lowest priority with the shared min/max
 * distance. A lazily found scene instance is the access point and is released on destroy.
 */
using UnityEngine;
using System.Collections.Generic;
using EvteLio.SpaceHulk.Audio;

public class LightsAudioManager : MonoBehaviour
{
    public List<AudioClip> lightsOnBank = new List<AudioClip>();
    public List<AudioClip> lightsOffBank = new List<AudioClip>();
    public List<AudioClip> lightsFlickerBank = new List<AudioClip>();

    public Vector2 minMaxDistance = new Vector2(5f, 10f);

    private static LightsAudioManager _instance = null;
    public static LightsAudioManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // The scene is searched only while the cache is empty, so after OnDestroy clears
                // it the next access searches again.
                _instance = GameObject.FindObjectOfType<LightsAudioManager>() as LightsAudioManager;
            }
            return _instance;
        }
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public void PlayRandomLightsOn(SectionLight light)
    {
        // Integer Random.Range excludes the upper bound, so three clips give index 0, 1 or 2; an
        // empty bank yields index 0, which the list indexer rejects with an exception.
        PlayClip(
            lightsOnBank[Random.Range(0, lightsOnBank.Count)],
            light);
    }

    public void PlayRandomLightsOff(SectionLight light)
    {
        PlayClip(
            lightsOffBank[Random.Range(0, lightsOffBank.Count)],
            light);
    }

    public void PlayRandomLightsFlicker(SectionLight light)
    {
        PlayClip(
            lightsFlickerBank[Random.Range(0, lightsFlickerBank.Count)],
            light);
    }

    public void PlayClip(AudioClip clip, SectionLight light)
    {
        AudioProperties ap = new AudioProperties();
        ap.AttachAudioToObject = light.gameObject;
        ap.Priority = AudioPriority.Lowest;
        ap.ClipType = AudioClipType.Regular;
        ap.MinMaxDistance = minMaxDistance;
        AudioHandler.Instance.PlayAudio(
            clip,
            Vector2.zero,
            false,
            ap);
    }
}

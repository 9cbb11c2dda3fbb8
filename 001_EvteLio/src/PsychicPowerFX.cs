/*
 * Plays a sound effect attached to its own object as soon as it wakes, if an audio handler exists,
 * and loops it when the settings say so. Destroy stops that clip, but only when it loops.
 */
using EvteLio.SpaceHulk.Audio;
using UnityEngine;

public class PsychicPowerFX : MonoBehaviour {
    [SerializeField]
    private AudioClip sfx;
    
    [SerializeField]
    private AudioProperties setting = new AudioProperties
                                        {
                                            MinMaxPitch = new Vector2(0.8f, 1.2f),
                                            Volume = 1.0f
                                        };

    private void Awake()
    {
        setting.AttachAudioToObject = gameObject;
        if (AudioHandler.Instance != null)
            AudioHandler.Instance.PlayAudio(sfx, gameObject.transform.position, setting.IsLoop, setting);
    }

    private void Destroy()
    {
        if (setting.IsLoop && AudioHandler.Instance != null)
            AudioHandler.Instance.Stop(sfx, setting.AttachAudioToObject);
    }
}

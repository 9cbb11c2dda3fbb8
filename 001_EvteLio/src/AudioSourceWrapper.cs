/*
 * Wraps one pooled channel: an AudioSource child built from AudioHandler's prefab, plus a type tag
 * where None means free. Play starts only on a free channel, sets the tag, configures and places
 * the source, and starts it. Stop clears the clip and resets the tag, which lets
 * AudioHandler.GetFreeAudioChannel hand the channel out again. One-shot clips stop themselves
 * through TimerCoroutine, while looping clips keep the channel busy until Stop is called.
 */
using System.Collections;
using UnityEngine;

public class AudioSourceWrapper : MonoBehaviour
{
    AudioSource source;
    public AudioSource Source
    {
        get
        {
            // Rebuilt on demand: a source parented to an attached object is destroyed along with
            // that object, Unity then reports it as null, and CheckRecreateSource makes a fresh
            // one.
            CheckRecreateSource();
            return source;
        }
    }

    AudioClipType type = AudioClipType.None;
    public AudioClipType Type
    {
        get
        {
            return type;
        }
    }

    public void Play(AudioClip clip, Vector3 pos, bool loop, GameObject attachObj, AudioPriority prio, AudioClipType requestedType, Vector2 minMaxPitch, Vector2 minMaxDistance, float volume)
    {
        if (clip == null)
        {
            Debug.LogError("Trying to play a null-clip");
            return;
        }
        if (requestedType == AudioClipType.None)
        {
            Debug.LogError("Trying to play with a non-specified type clip");
            return;
        }

        // Only a channel whose type is None may start a clip, so a caller that skipped
        // GetFreeAudioChannel cannot cut off another sound.
        if (type != AudioClipType.None)
        {
            Debug.LogError("Trying to play clip " + clip.name + " on a non free channel " + name + " " + type);
            return;
        }
        if (clip.length == 0)
        {
            Debug.LogError("Audio clip length is 0: " + clip.name);
            return;
        }
        try
        {
            CheckRecreateSource();
            if (type != AudioClipType.None)
            {
                Debug.LogError("Attempt to play a clip " + clip.name + " on a busy channel: " + name + "; Busy by type: " + type);
                if (source.clip != null)
                {
                    Debug.LW("Channel: " + name + " already playing clip: " + source.clip.name);
                }
                return;
            }
            type = requestedType;

            // Set all audio component properties.
            source.clip = clip;
            // Unity treats a lower priority number as more important, so a larger AudioPriority
            // value wins; for example, a value of 28 gives 128 - 28 = 100.
            source.priority = 128 - (int)prio;
            source.loop = loop;
            source.volume = GetVolume(type, volume);
            if (minMaxDistance != Vector2.zero)
            {
                source.minDistance = minMaxDistance.x;
                source.maxDistance = minMaxDistance.y;
            }
            else
            {
                source.minDistance = EvteLio.SpaceHulk.Audio.AudioProperties.defaultMinDistance;
                source.maxDistance = EvteLio.SpaceHulk.Audio.AudioProperties.defaultMaxDistance;
            }
            // Pitch is drawn between x and y, so (0.9, 1.1) might give 1.03; a zero vector keeps
            // the normal pitch of 1.0.
            source.pitch = minMaxPitch != Vector2.zero ? Random.Range(minMaxPitch.x, minMaxPitch.y) : 1.0f;

            // Without an object, the source sits under this channel at the world position pos;
            // with one, it becomes that object's child at its origin and so follows it.
            if (attachObj == null) // Use position to set position.
            {
                source.transform.parent = transform;
                source.transform.position = pos;
                source.transform.localRotation = Quaternion.identity;
                source.transform.localScale = Vector3.one;
            }
            else // Attach sound object to the gameobject
            {
                source.transform.parent = attachObj.transform;
                source.transform.localPosition = Vector3.zero;
                source.transform.localRotation = Quaternion.identity;
                source.transform.localScale = Vector3.one;
            }
            // Only one-shot clips get the timer, which calls Stop after clip.length seconds and so
            // frees the channel.
            if (!source.loop)
                StartCoroutine("TimerCoroutine", source.clip.length);
            source.Play();
        }
        catch (System.Exception err)
        {
            Debug.LogError("Exception playing sound: " + err.Message + " " + err.StackTrace);
        }
    }

    public void Stop()
    {
        if (source != null)
        {
            source.Stop();
            source.clip = null;
        }
        else
        {
            Debug.LW("Called AudioSourceWrapper:Stop but the source is null");
        }
        // Resetting the type is what returns the channel to the free pool. The coroutine is
        // stopped by the same string name it was started with, so a pending timer cannot stop a
        // later clip.
        type = AudioClipType.None;
        StopCoroutine("TimerCoroutine");
    }

    public void SetVolume(float volume)
    {
        CheckRecreateSource();
        source.volume = volume;
    }

    public float GetVolume()
    {
        CheckRecreateSource();
        return source.volume;
    }

    /// <summary>
    /// Scales the caller's volume by the matching settings volume: 0.5 for a Regular clip with
    /// SfxVolume 0.8 gives 0.4. Any other type logs a warning and yields silence.
    /// </summary>
    float GetVolume(AudioClipType type, float volume)
    {
        switch (type)
        {
            case AudioClipType.Regular:
                return ConvertLinearVolumeScaleToExponential(volume * SystemSettings.Instance.SfxVolume);
            case AudioClipType.Music:
                return ConvertLinearVolumeScaleToExponential(volume * SystemSettings.Instance.MusicVolume);
            case AudioClipType.Ambient:
                return ConvertLinearVolumeScaleToExponential(volume * SystemSettings.Instance.AmbientVolume);
            case AudioClipType.Voiceover:
                return ConvertLinearVolumeScaleToExponential(volume * SystemSettings.Instance.VoiceoverVolume);
            default:
                Debug.LW("Sound does not have a valid type: " + type);
                return 0.0f;
        }
    }

    float ConvertLinearVolumeScaleToExponential(float linearVolumeScale)
    {
        return linearVolumeScale;
    }

    public bool IsPlaying()
    {
        // Reads the field rather than Source, so a destroyed source reports false instead of being
        // rebuilt.
        return type != AudioClipType.None && source != null && source.clip != null;
    }

    void CheckRecreateSource()
    {
        if (source == null)
        {
            var inst = Instantiate(AudioHandler.Instance.audioSourcePrefab) as GameObject;
            inst.name = "source_" + name;
            source = inst.GetComponent<AudioSource>();
            source.transform.parent = transform;
            source.transform.localPosition = Vector3.zero;
            source.transform.localRotation = Quaternion.identity;
        }
    }

    IEnumerator TimerCoroutine(float time)
    {
        yield return new WaitForSeconds(time);

        Stop();
    }
}

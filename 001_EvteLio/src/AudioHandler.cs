using System.Collections.Generic;
using UnityEngine;
using EvteLio.SpaceHulk.Audio;

// Script functions:
// Holds all audio sources.
// Used for all playing of sounds and music in the game.

public class AudioHandler : MonoBehaviour
{
    // Object prefabs
    public GameObject audioSourcePrefab;
    /// <summary>
    /// Fixed pool size, read once in Awake; when every channel is busy, PlayAudio logs an error and
    /// returns null.
    /// </summary>
    public int numberOfChannels = 32;
    public bool MusicEnabled = true;

    Transform sourceContainer;

    List<AudioSourceWrapper> audioChannels;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy; AudioSourceWrapper.CheckRecreateSource reads
    /// audioSourcePrefab through it, so the handler must exist before any channel rebuilds its
    /// source.
    /// </summary>
    public static AudioHandler Instance { get; private set; }
    public List<AudioSourceWrapper> AudioChannels
    {
        get
        {
            return audioChannels;
        }
    }


    void Awake()
    {
        // A second handler destroys itself at once, so the first one keeps its pool and Instance.
        if (Instance != null)
        {
            Debug.LogError("There are multiple instances of Audiohandler!");
            // DestroyImmediate runs before the return, so this duplicate never builds a second
            // pool.
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
        //Create a container to contain all audio sources in the scene
        sourceContainer = new GameObject("AudioSourceContainer").transform;
        sourceContainer.position = Vector3.zero;

        //Instantiate all audio channels
        audioChannels = new List<AudioSourceWrapper>();
        // Each channel object sits at the container origin; a source moves only when it plays or
        // is attached elsewhere.
        for (int i = 0; i < numberOfChannels; i++)
        {
            AudioSourceWrapper newChannel = InstantiateNewChannel(i);
            newChannel.transform.parent = sourceContainer;
            newChannel.transform.localPosition = Vector3.zero;
            newChannel.transform.localRotation = Quaternion.identity;
            audioChannels.Add(newChannel);
        }
    }

    protected void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /* Audio play with lottsa possible paramaters to specify ***/
    /// <summary>
    /// Plays an AudioClip at the world origin.
    /// </summary>
    /// <param name="clipToPlay">Clip to play.</param>
    public AudioSourceWrapper PlayAudio(AudioClip clipToPlay)
    {
        // Uses the SFX volume and no attach object; a zero pitch or distance vector means defaults
        // in AudioSourceWrapper.Play.
        return PlayAudio(clipToPlay, Vector3.zero, false, null, AudioPriority.Standard, AudioClipType.Regular, Vector2.zero, Vector2.zero, SystemSettings.Instance.SfxVolume);
    }

    public AudioSourceWrapper PlayAudio(AudioClip clipToPlay, AudioClipType clipType)
    {
        // The volume comes from the clip type, so Music or Ambient clips follow their own setting
        // instead of the SFX one.
        return PlayAudio(clipToPlay, Vector3.zero, false, null, AudioPriority.Standard, clipType, Vector2.zero, Vector2.zero, GetVolumeForType(clipType));
    }
    /// <summary>
    /// Plays an AudioClip at the world origin.
    /// </summary>
    /// <param name="clipToPlay">Clip to play.</param>
    /// <param name="loopSound">Should clip loop?</param>
    public AudioSourceWrapper PlayAudio(AudioClip clipToPlay, bool loopSound)
    {
        return PlayAudio(clipToPlay, Vector3.zero, loopSound, null, AudioPriority.Standard, AudioClipType.Regular, Vector2.zero, Vector2.zero, SystemSettings.Instance.SfxVolume);
    }

    /// <summary>
    /// Plays an audioClip at the specified position.
    /// </summary>
    /// <param name="clipToPlay">Clip to play.</param>
    /// <param name="position">Position to play sound at.</param>
    public AudioSourceWrapper PlayAudio(AudioClip clipToPlay, Vector3 position)
    {
        return PlayAudio(clipToPlay, position, false, null, AudioPriority.Standard, AudioClipType.Regular, Vector2.zero, Vector2.zero, SystemSettings.Instance.SfxVolume);
    }

    public AudioSourceWrapper PlayAudio(AudioClip clipToPlay, Transform trans)
    {
        // Plays at the transform's position once; the sound does not follow the transform
        // afterwards.
        return PlayAudio(clipToPlay, trans.position, false, null, AudioPriority.Standard, AudioClipType.Regular, Vector2.zero, Vector2.zero, SystemSettings.Instance.SfxVolume);
    }

    /// <summary>
    /// Plays an audioClip at the specified position.
    /// </summary>
    /// <param name="clipToPlay">Clip to play.</param>
    /// <param name="position">Position to play sound at.</param>
    /// <param name="loopSound">Should the clip loop?</param>
    public AudioSourceWrapper PlayAudio(AudioClip clipToPlay, Vector3 position, bool loopSound)
    {
        return PlayAudio(clipToPlay, position, loopSound, null, AudioPriority.Standard, AudioClipType.Regular, Vector2.zero, Vector2.zero, SystemSettings.Instance.SfxVolume);
    }


    public AudioSourceWrapper PlayAudio(AudioClip clipToPlay, Vector3 position, bool loopSound, AudioProperties settings)
    {
        // Settings take over attach object, priority, type, pitch, distance and volume, but the
        // loop flag comes from the argument, not settings.IsLoop.
        return PlayAudio(clipToPlay, position, loopSound, settings.AttachAudioToObject, settings.Priority, settings.ClipType, settings.MinMaxPitch, settings.MinMaxDistance, settings.Volume);
    }


    /// <summary>
    /// Plays an AudioClip. Core function of AudioHandler. Used by all the other overloaded functions of PlayAudio.
    /// </summary>
    AudioSourceWrapper PlayAudio(AudioClip clipToPlay, Vector3 pos, bool loop, GameObject attachObj, AudioPriority prio, AudioClipType type, Vector2 minMaxPitch, Vector2 minMaxDistance, float volume)
    {
        // A null clip is refused before a channel is taken, so no slot is marked busy.
        if (clipToPlay == null)
        {
            Debug.LogError("PlayAudio: Passed null audio clip !");
            return null;
        }
        // Try to find a free channel
        AudioSourceWrapper channelToUse = GetFreeAudioChannel();

        // Channels are never added after Awake, so the pool size caps how many sounds play at
        // once.
        if (channelToUse == null)
        {
            Debug.LogError("Cannot find free audio channel from the pool for the clip: " + clipToPlay.name);
            return null;
        }

        // Let the channel play the requested clip.
        channelToUse.Play(clipToPlay, pos, loop, attachObj, prio, type, minMaxPitch, minMaxDistance, volume);
        // The channel is returned even if Play rejected the clip, for example a zero-length one;
        // the caller then holds a channel whose Type is still None.
        return channelToUse;
    }

    /// <summary>
    /// Stops all the currently playing sounds, on all audio channels.
    /// </summary>
    public void StopAll()
    {
        for (int i = 0; i < audioChannels.Count; i++)
        {
            AudioSourceWrapper channel = audioChannels[i];
            // Idle channels are skipped, so Stop's warning about a null source shows up only for
            // channels that are playing.
            if (!channel.IsPlaying())
            {
                continue;
            }
            channel.Stop();
        }
    }

    /// <summary>
    /// Stops the clip on every channel playing it, optionally only where it is attached to the given object.
    /// </summary>
    public void Stop(AudioClip clip, GameObject fromObject)
    {
        if (clip == null)
        {
            Debug.LW("Audio clip you are trying to stop is null !");
            return;
        }
        for (int i = 0; i < audioChannels.Count; i++)
        {
            AudioSourceWrapper channel = audioChannels[i];
            AudioSource source = channel.Source;
            if (!channel.IsPlaying())
            {
                continue;
            }
            if (source.clip == clip)
            {
                // A null fromObject matches every channel playing the clip; otherwise the source
                // must be parented directly to that object, as Play does when given an attach
                // object.
                if (fromObject == null || (source.transform.parent != null && source.transform.parent.gameObject == fromObject))
                {
                    channel.Stop();
                }
            }
        }
    }

    public bool IsPlaying(AudioClip clip, GameObject fromObject)
    {
        if (clip == null)
        {
            return false;
        }
        for (int i = 0; i < audioChannels.Count; i++)
        {
            AudioSourceWrapper channel = audioChannels[i];
            AudioSource source = channel.Source;
            if (!channel.IsPlaying())
            {
                continue;
            }
            if (source.clip == clip)
            {
                // Same matching rule as Stop: null fromObject means any owner.
                if (fromObject == null || (source.transform.parent != null && source.transform.parent.gameObject == fromObject))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public void StopAllMusic()
    {
        for (int i = 0; i < audioChannels.Count; i++)
        {
            AudioSourceWrapper channel = audioChannels[i];
            if (channel.Type != AudioClipType.Music)
            {
                continue;
            }
            if (channel.IsPlaying())
            {
                channel.Stop();
            }
        }
    }

    /// <summary>
    /// Gets the first, unoccupied, channel in the channel list.
    /// </summary>
    /// <returns>Unoccupied channel.</returns>
    public AudioSourceWrapper GetFreeAudioChannel()
    {
        foreach (AudioSourceWrapper channel in audioChannels)
        {
            // A channel counts as free only when its Type is None, which Stop or the timer
            // coroutine resets; a looping channel stays busy until stopped.
            if (channel.Type != AudioClipType.None)
            {
                continue;
            }
            return channel;
        }
        return null;
    }

    /// <summary>
    /// Returns a channel that is playing the specified clip.
    /// </summary>
    /// <param name="clip">Clip to search for.</param>
    public AudioSourceWrapper GetChannelForClip(AudioClip clip)
    {
        for (int i = 0; i < audioChannels.Count; i++)
        {
            AudioSourceWrapper channel = audioChannels[i];
            AudioSource source = channel.Source;
            // Returns the first match only; other channels playing the same clip are ignored.
            if (channel.IsPlaying() && source.clip == clip)
                return channel;
        }
        return null;
    }

    public void SetSFXVolume()
    {
        foreach (AudioSourceWrapper channel in audioChannels)
        {
            if (channel.Type != AudioClipType.Regular)
            {
                continue;
            }
            else
            {
                // This sets the raw setting, while Play scales it by the clip's own volume, so
                // per-clip volume is lost here. Example: clip 0.5 and SFX 0.8 play at 0.4, and
                // after this call at 0.8.
                channel.SetVolume(SystemSettings.Instance.SfxVolume);
            }
        }
    }

    public void SetAmbientVolume()
    {
        foreach (AudioSourceWrapper channel in audioChannels)
        {
            if (channel.Type != AudioClipType.Ambient)
            {
                continue;
            }
            else
            {
                channel.SetVolume(SystemSettings.Instance.AmbientVolume);
            }
        }
    }

    public void SetVoiceoverVolume()
    {
        foreach (AudioSourceWrapper channel in audioChannels)
        {
            if (channel.Type != AudioClipType.Voiceover)
            {
                continue;
            }
            else
            {
                channel.SetVolume(SystemSettings.Instance.VoiceoverVolume);
            }
        }
    }

    public void SetMusicVolume()
    {
        foreach (AudioSourceWrapper channel in audioChannels)
        {
            if (channel.Type != AudioClipType.Music)
            {
                continue;
            }
            else
            {
                channel.SetVolume(SystemSettings.Instance.MusicVolume);
            }
        }
    }

    /// <summary>
    /// Returns the first channel of the given type that is currently playing.
    /// </summary>
    /// <param name="channelType">Audio type to search for.</param>
    /// <returns>The playing channel, or null if there is none.</returns>
    public AudioSourceWrapper FindActiveChannel(AudioClipType channelType)
    {
        foreach (AudioSourceWrapper channel in audioChannels)
        {
            if (channel.Type != channelType)
            {
                continue;
            }
            else
            {
                // A channel with a type but no clip counts as idle here.
                if (!channel.IsPlaying())
                {
                    continue;
                }
                return channel;
            }
        }
        return null;
    }

    /// <summary>
    /// Determines if there is a sound of the particular type that is playing and is looping.
    /// Used for ambient sounds, as they need to check and then keep playing between loading levels.
    /// </summary>
    /// <returns>True if the clip is currently playing as a loop of the specified type, otherwise false.</returns>
    /// <param name="clip">Clip to search for.</param>
    /// <param name="type">Audio type.</param>
    public bool IsPlayingLoop(AudioClip clip, AudioClipType type)
    {
        foreach (AudioSourceWrapper channel in audioChannels)
        {
            if (channel.Type != type)
            {
                continue;
            }
            else
            {
                if (!channel.IsPlaying())
                {
                    continue;
                }

                // Only looping channels count, so a one-shot of the same clip returns false.
                if (!channel.Source.loop)
                {
                    continue;
                }

                if (channel.Source.clip != clip)
                {
                    continue;
                }

                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Instantiates a new audio channel.
    /// </summary>
    /// <param name="id">The id of the new channel.</param>
    /// <returns>The new audio source wrapper component</returns>
    AudioSourceWrapper InstantiateNewChannel(int id)
    {
        GameObject newChannelObject = new GameObject("AudioChannel" + id.ToString());
        AudioSourceWrapper newChannel = newChannelObject.AddComponent<AudioSourceWrapper>();
        return newChannel;
    }

    /// <summary>
    /// Unknown types, including None, give zero volume.
    /// </summary>
    private float GetVolumeForType(AudioClipType clipType)
    {
        if (clipType == AudioClipType.Regular)
        {
            return SystemSettings.Instance.SfxVolume;
        }
        else if (clipType == AudioClipType.Ambient)
        {
            return SystemSettings.Instance.AmbientVolume;
        }
        else if (clipType == AudioClipType.Voiceover)
        {
            return SystemSettings.Instance.VoiceoverVolume;
        }
        else if (clipType == AudioClipType.Music)
        {
            return SystemSettings.Instance.MusicVolume;
        }
        // None and any other type fall through to silent.
        return 0.0f;
    }
}

/*
 * Singleton that starts background music through AudioHandler and fades out the previous music
 * channel over musicFadeDuration seconds. PlayMusic drops a request when music is disabled or the
 * same clip is already looping. Otherwise it fades the active channel if that channel holds a
 * different clip, or stops music outright if it holds the same clip, then plays the new clip at
 * Untouchable priority. Update steps the fade each frame and stops the clip when time runs out.
 */
using UnityEngine;
using GarroTix.Core;
using EvteLio.SpaceHulk.Audio;

public class MusicHandler : MonoBehaviour {
    private enum FadeState {
        FADE_IN,
        FADE_OUT,
        NONE
    }

    public static MusicHandler Instance { get; private set; }

    private FadeState fadeState = FadeState.NONE;
    private AudioSourceWrapper fadingChannel;
    private float startFadeVolume;
    private float elapsedTime;
    public float musicFadeDuration = 3.5f;

    /// <summary>
    /// Plays without looping.
    /// </summary>
    public void PlayMusic(AudioClip clipToPlay) {
        PlayMusic(clipToPlay, false);
    }

    /**
     * Plays BGM, fading out the BGM that is currently playing
     */
    public void PlayMusic(AudioClip clipToPlay, bool loop) {
        if (!AudioHandler.Instance.MusicEnabled) {
            return;
        }
        if (loop && AudioHandler.Instance.IsPlayingLoop(clipToPlay, AudioClipType.Music)) {
            return;
        }

        AudioSourceWrapper fadeChannel = AudioHandler.Instance.FindActiveChannel(AudioClipType.Music);
        if (fadeChannel != null) {
            if (fadeChannel.Source.clip != clipToPlay) {
                StartFadeOut(fadeChannel);
            } else {
                // The same clip is stopped and started again from the beginning rather than faded.
                StopMusic();
            }
        }

        AudioProperties audioProperties = new AudioProperties();
        audioProperties.Priority = AudioPriority.Untouchable;
        audioProperties.ClipType = AudioClipType.Music;
        AudioHandler.Instance.PlayAudio(clipToPlay, Vector2.zero, loop, audioProperties);
    }

    public void StopMusic() {
        StopFadeMusic();
        AudioHandler.Instance.StopAllMusic();
    }

    /**
     * This function changes the BGM volume.
     */
    public void SetMusicVolume() {
        AudioHandler.Instance.SetMusicVolume();
    }

    void Awake() {
        // A second instance only logs and still takes over Instance.
        if ( Instance != null ) {
            Debug.LogError("Multiple instances of MusicHandler");
        }
        Instance = this;
    }

    /// <summary>
    /// Cleanup
    /// </summary>
    protected void OnDestroy() {
        Instance = null;
    }

    void Update() {
        if (fadeState == FadeState.FADE_OUT) {
            // The fade ends early, without stopping anything, if the channel has gone, stopped, or
            // now holds another clip type.
            if (fadingChannel == null || fadingChannel.IsPlaying() == false || fadingChannel.Type != AudioClipType.Music) {
                StopFadeMusic();
            } else {
                // Lerp clamps t to 1. With a start of 0.8 and 1.75 of 3.5 seconds elapsed, this
                // gives 0.4, which is then scaled by the music volume setting.
                float value = Mathf.Lerp(startFadeVolume, 0.0f, elapsedTime / musicFadeDuration);
                fadingChannel.SetVolume(value * SystemSettings.Instance.MusicVolume);
                // Time advances after the volume is set, so the first frame uses the full start
                // volume.
                elapsedTime += Time.deltaTime;
                if ( elapsedTime >= musicFadeDuration ) {
                    AudioHandler.Instance.Stop(fadingChannel.Source.clip, null);
                    StopFadeMusic();
                }
            }
        }
    }

    private void StartFadeOut(AudioSourceWrapper channel) {
        fadeState = FadeState.FADE_OUT;
        // Replaces any fade in progress, and the earlier channel is no longer updated.
        fadingChannel = channel;
        startFadeVolume = channel.GetVolume();
        elapsedTime = 0.0f;
    }

    /// <summary>
    /// Clears the fade state only; volume and playback are left untouched.
    /// </summary>
    private void StopFadeMusic() {
        fadeState = FadeState.NONE;
        fadingChannel = null;
    }
}

/*
 * Plays one random voice clip per event kind through AudioHandler, ignoring requests while the
 * last clip it started still plays. Each kind's clips load from Resources on first request and
 * stay cached, an empty array included, so a kind without clips is never reloaded. Instance is the
 * last component to wake, cleared on destroy only if still this one.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The marines' voice lines. Each kind has its clips under Resources "Audio/VoiceOver/&lt;kind&gt;";
/// PlayRandomVoiceOver plays one of them at random, unless a voice line still plays.
/// </summary>
public class VoiceOverAudioManager : MonoBehaviour
{
	public enum VoiceOverType
	{
		Move,
		Deploy,
		Overwatch,
		Guard,
		BolterJam,
		BolterUnjam,
		DoorDestroyed,
		GenestealerSpotted,
		GenestealerKilled,
		TerminatorDeath
	}

	public static readonly string VoiceOverPath = "Audio/VoiceOver/";

	private readonly Dictionary<VoiceOverType, AudioClip[]> clips = new Dictionary<VoiceOverType, AudioClip[]>();
	private AudioSourceWrapper playing;

	public static VoiceOverAudioManager Instance { get; private set; }

	private void Awake()
	{
		Instance = this;
	}

	protected void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}

	public AudioClip[] GetClips(VoiceOverType type)
	{
		AudioClip[] list;
		if (!clips.TryGetValue(type, out list))
		{
			List<AudioClip> found = new List<AudioClip>();
			foreach (Object o in Resources.LoadAll(VoiceOverPath + type, typeof(AudioClip)))
			{
				if (o is AudioClip)
					found.Add((AudioClip)o);
			}
			list = found.ToArray();
			clips[type] = list;
		}
		return list;
	}

	public void PlayRandomVoiceOver(VoiceOverType type)
	{
		if (playing != null && playing.IsPlaying())
			return;
		AudioClip[] list = GetClips(type);
		if (list.Length == 0)
			return;
		// The int overload of Random.Range excludes its maximum, so with three clips the index is
		// 0, 1 or 2.
		AudioClip clip = list[Random.Range(0, list.Length)];
		playing = AudioHandler.Instance.PlayAudio(clip, AudioClipType.Voiceover);
	}
}

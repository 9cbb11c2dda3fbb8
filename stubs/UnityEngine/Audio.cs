// Part of the engine stand-in: sound as plain holders; a clip has a length and "plays" on the stand-in clock.
using System;
using System.IO;

namespace UnityEngine
{

	public sealed class AudioClip : Object
	{
		float m_length;
		public int samples { get; private set; }
		public int channels { get; private set; } = 1;
		public int frequency { get; private set; } = 44100;
		public float length { get { return m_length; } }

		/// <summary>Default length of a clip whose file gives none (seconds).</summary>
		public static float placeholderLength = 1f;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, m_length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
		}
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return Create(name, lengthSamples, channels, frequency, false, stream);
		}
		public bool SetData(float[] data, int offsetSamples) { return true; }
		public bool GetData(float[] data, int offsetSamples) { Array.Clear(data, 0, data.Length); return true; }

		/// <summary>Reads the length of a .wav from its header; other formats get placeholderLength.</summary>
		internal static AudioClip FromFile(string file, string name)
		{
			AudioClip c = new AudioClip { name = name, m_length = placeholderLength };
			try
			{
				byte[] h = new byte[44];
				long size;
				using (FileStream s = File.OpenRead(file)) { s.Read(h, 0, 44); size = s.Length; }
				if (h[0] == 'R' && h[1] == 'I' && h[2] == 'F' && h[3] == 'F')
				{
					int ch = BitConverter.ToInt16(h, 22), rate = BitConverter.ToInt32(h, 24), byteRate = BitConverter.ToInt32(h, 28);
					if (byteRate > 0) { c.m_length = (size - 44) / (float)byteRate; c.channels = ch; c.frequency = rate; c.samples = (int)(c.m_length * rate); }
				}
			}
			catch (IOException) { }
			return c;
		}
	}

	/// <summary>Plays a clip on the stand-in clock: isPlaying is true until the clip's length (over pitch) has passed, or forever when looping.</summary>
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, minDistance = 1f, maxDistance = 500f, pan;
		public bool loop;
		public int priority = 128;
		float startedAt = -1f, pausedAt = -1f, delay;
		static float Now { get { return Time.realtimeSinceStartup; } }

		float Elapsed { get { return (pausedAt >= 0f ? pausedAt : Now) - startedAt - delay; } }
		public bool isPlaying
		{
			get
			{
				if (startedAt < 0f || pausedAt >= 0f || clip == null) return false;
				if (loop) return true;
				return Elapsed * Mathf.Abs(pitch) < clip.length;
			}
		}
		public float time
		{
			get { if (startedAt < 0f || clip == null) return 0f; float t = Mathf.Max(0f, Elapsed * Mathf.Abs(pitch)); return loop && clip.length > 0f ? t % clip.length : Mathf.Min(t, clip.length); }
			set { if (startedAt >= 0f) startedAt = (pausedAt >= 0f ? pausedAt : Now) - value / Mathf.Max(Mathf.Abs(pitch), 1e-6f) - delay; }
		}

		public void Play() { delay = 0f; startedAt = Now; pausedAt = -1f; if (clip != null) Played.Add(clip.name); }
		public void Play(ulong delaySamples) { Play(); delay = clip != null && clip.frequency > 0 ? delaySamples / (float)clip.frequency : 0f; }
		public void Stop() { startedAt = -1f; pausedAt = -1f; }
		public void Pause() { if (startedAt >= 0f && pausedAt < 0f) pausedAt = Now; }
		/// <summary>One-shots are recorded in lastOneShot; they do not change isPlaying.</summary>
		public void PlayOneShot(AudioClip c) { lastOneShot = c; if (c != null) Played.Add(c.name); }
		public void PlayOneShot(AudioClip c, float volumeScale) { PlayOneShot(c); }
		public AudioClip lastOneShot { get; private set; }
		/// <summary>The names of the clips asked to play (Play and PlayOneShot), in order, for the host to print.</summary>
		public static readonly System.Collections.Generic.List<string> Played = new System.Collections.Generic.List<string>();

	}
}

// Part of the engine stand-in: particles (plain holders stepped on the clock), WWW (local files only, never the network), asset bundles.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{

	/// <summary>Holds its settings; "plays" for its duration (or forever when looping) on the stand-in clock.</summary>
	public sealed class ParticleSystem : Component, ITicking
	{
		public float duration = 5f, startDelay, startLifetime = 5f, emissionRate = 10f, playbackSpeed = 1f, time;
		public Color startColor = Color.white;
		public bool loop = true, enableEmission = true;
		public int maxParticles = 1000, randomSeed;
		bool playing, paused;
		int emitted;
		public bool isPlaying { get { return playing && !paused; } }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { return playing || emitted > 0; }
		IEnumerable<ParticleSystem> Systems(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this }; }
		public void Play() { Play(true); }
		public void Play(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { if (!p.playing) p.time = 0f; p.playing = true; p.paused = false; } }
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) { p.playing = false; p.paused = false; } }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) if (p.playing) p.paused = true; }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { foreach (ParticleSystem p in Systems(withChildren)) p.emitted = 0; }
		void ITicking.Tick(float dt)
		{
			if (!playing || paused) return;
			time += dt * playbackSpeed;
			if (enableEmission) emitted = Mathf.Min(maxParticles, Mathf.CeilToInt(Mathf.Min(time, startLifetime) * emissionRate));
			if (time >= duration + startDelay)
			{
				if (loop) time -= duration;
				else { playing = false; emitted = 0; }
			}
		}
	}

	public sealed class AssetBundle : Object
	{
		/// <summary>
		/// Every query answers as for an empty bundle in this stub: Contains is always false, both
		/// Load overloads give null and LoadAll an empty array, and Unload does nothing. Unity
		/// looks the named asset up in the bundle.
		/// </summary>
		public bool Contains(string name) { return false; }
		public Object Load(string name) { return null; }
		public Object Load(string name, Type type) { return null; }
		public Object[] LoadAll() { return new Object[0]; }
		public void Unload(bool unloadAllLoadedObjects) { }
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public byte[] data
		{
			get
			{
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> f in fields) { if (sb.Length > 0) sb.Append('&'); sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value ?? "")); }
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	/// <summary>Reads file:// addresses; anything else ends with an error (the stand-in never goes on the network).</summary>
	public sealed class WWW : IDisposable
	{
		readonly int readyFrame;
		readonly byte[] m_bytes;
		readonly bool bundle;
		public string url { get; private set; }
		public string error { get; private set; }
		public WWW(string url) : this(url, false) { }
		/// <summary>
		/// The form, the post data and the headers are all ignored, so no request is posted as
		/// Unity's WWW would post one; only the URL is read.
		/// </summary>
		public WWW(string url, WWWForm form) : this(url, false) { }
		public WWW(string url, byte[] postData) : this(url, false) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, false) { }
		WWW(string url, bool isBundle)
		{
			this.url = url;
			bundle = isBundle;
			readyFrame = Time.frameCount + 1;
			if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				string path = url.Substring(7);
				if (File.Exists(path)) m_bytes = File.ReadAllBytes(path);
				else error = "Couldn't open file " + path;
			}
			else error = "Cannot connect to destination host";
		}
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url, true); }
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url, true); }
		public bool isDone { get { return Time.frameCount >= readyFrame; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public byte[] bytes { get { return m_bytes ?? new byte[0]; } }
		public string text { get { return Encoding.UTF8.GetString(bytes); } }
		public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(bytes); return t; } }
		/// <summary>
		/// Builds a new clip from fixed parameters and the file name, whatever bytes were read;
		/// Unity decodes the downloaded audio instead.
		/// </summary>
		public AudioClip audioClip { get { return AudioClip.Create(Path.GetFileNameWithoutExtension(url ?? ""), 44100, 1, 44100, false, false); } }
		public AssetBundle assetBundle { get { return error == null ? new AssetBundle { name = Path.GetFileNameWithoutExtension(url) } : null; } }
		public void Dispose() { }
	}
}

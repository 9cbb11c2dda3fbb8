// Part of the engine stand-in: Resources.Load/LoadAll reading the game's data files from 001_EvteLio/Resources, TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Resolves asset paths against a Resources folder on disk. Load first checks assets the host
	/// registered, then files in the named folder whose name matches, and maps each file by its
	/// extension to an asset kind, caching it per file and type. LoadAll walks the whole folder
	/// tree the same way. TextAsset keeps the raw bytes and decodes them as UTF-8 on the first read
	/// of text.
	/// </summary>
	public class TextAsset : Object
	{
		byte[] m_bytes;
		string m_text;
		public TextAsset() { m_bytes = new byte[0]; }
		public TextAsset(string text) { m_text = text ?? ""; m_bytes = Encoding.UTF8.GetBytes(m_text); }
		internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes; }
		public byte[] bytes { get { return m_bytes; } }
		/// <summary>The file as UTF-8 text (a byte-order mark is dropped).</summary>
		public string text
		{
			get
			{
				if (m_text == null)
				{
					using (StreamReader r = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true)) m_text = r.ReadToEnd();
				}
				return m_text;
			}
		}
		public override string ToString() { return text; }
	}

	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}

	/// <summary>Loads assets by path (no extension) below the Resources folder. Text-like files (.xml, .txt, .bytes ...)
	/// become TextAssets; images, sounds, prefabs and other art become blank placeholders of their kind.
	/// A path with no file gives null, except a typed load of an art type, which gives a blank placeholder.</summary>
	public static class Resources
	{
		static string root;
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		static readonly string[] textExt = { ".xml", ".txt", ".bytes", ".json", ".csv", ".htm", ".html", ".yaml", ".fnt" };
		static readonly string[] imageExt = { ".png", ".jpg", ".jpeg", ".tga", ".psd", ".bmp", ".tif", ".tiff", ".gif", ".exr", ".dds" };
		static readonly string[] audioExt = { ".wav", ".ogg", ".mp3", ".aif", ".aiff" };
		static readonly string[] movieExt = { ".ogv", ".mov", ".mp4" };
		static readonly string[] modelExt = { ".prefab", ".fbx", ".obj" };

		/// <summary>The Resources folder: ENGINE_RESOURCES_PATH, else the first "001_EvteLio/Resources" found upward from the
		/// program's folder or the current directory. The host may set it.</summary>
		public static string RootPath
		{
			get
			{
				if (root != null) return root;
				string env = Environment.GetEnvironmentVariable("ENGINE_RESOURCES_PATH");
				if (!string.IsNullOrEmpty(env) && Directory.Exists(env)) return root = Path.GetFullPath(env);
				foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
					for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
					{
						string candidate = Path.Combine(d.FullName, "001_EvteLio", "Resources");
						if (Directory.Exists(candidate)) return root = candidate;
						if (d.Name == "Resources" && d.Parent != null && d.Parent.Name == "001_EvteLio") return root = d.FullName;
					}
				Debug.LogWarning("Resources: no 001_EvteLio/Resources folder found; using ./Resources");
				return root = Path.Combine(Directory.GetCurrentDirectory(), "Resources");
			}
			set { root = value; cache.Clear(); }
		}

		/// <summary>Host/test hook: makes Load(path) return this asset (e.g. a prefab built in code).</summary>
		public static void Register(string path, Object asset) { registered[Norm(path)] = asset; }

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			string key = Norm(path);
			if (registered.TryGetValue(key, out Object reg) && systemTypeInstance.IsInstanceOfType(reg)) return reg;
			foreach (string file in Matching(key))
			{
				Object a = AssetFor(file, systemTypeInstance);
				if (a != null) return a;
			}
			// Unity returns null for a path with no asset, whatever type is asked for. This stub
			// instead returns a blank placeholder, cached per path and type.
			if (systemTypeInstance != typeof(Object) && IsArtType(systemTypeInstance))
			{
				string ck = "placeholder:" + key + ":" + systemTypeInstance.FullName;
				if (!cache.TryGetValue(ck, out Object ph)) cache[ck] = ph = Placeholder(systemTypeInstance, Path.GetFileName(key));
				return ph;
			}
			return null;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }
		/// <summary>Every asset of the type in the folder and its subfolders (or the file the path names).</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string key = Norm(path ?? "");
			List<Object> result = new List<Object>();
			string dir = ResolveDir(key);
			IEnumerable<string> files = dir != null
				? Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
				: Matching(key);
			foreach (string f in files)
			{
				if (f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
				Object a = AssetFor(f, systemTypeInstance);
				if (a != null) result.Add(a);
			}
			foreach (KeyValuePair<string, Object> kv in registered)
				if ((kv.Key.StartsWith(key + "/", StringComparison.OrdinalIgnoreCase) || kv.Key.Equals(key, StringComparison.OrdinalIgnoreCase)) && systemTypeInstance.IsInstanceOfType(kv.Value) && !result.Contains(kv.Value))
					result.Add(kv.Value);
			return result.ToArray();
		}

		/// <summary>
		/// Unloads nothing here and returns an operation already marked done. Unity frees
		/// unreferenced assets in the background.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_done = true }; }

		// ---- files
		static string Norm(string p) { return p.Replace('\\', '/').Trim('/'); }

		static string ResolveDir(string rel)
		{
			string cur = RootPath;
			if (!Directory.Exists(cur)) return null;
			foreach (string part in rel.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string exact = Path.Combine(cur, part);
				if (Directory.Exists(exact)) { cur = exact; continue; }
				string found = Directory.GetDirectories(cur).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
				if (found == null) return null;
				cur = found;
			}
			return cur;
		}

		static IEnumerable<string> Matching(string key)
		{
			int slash = key.LastIndexOf('/');
			string dir = ResolveDir(slash < 0 ? "" : key.Substring(0, slash));
			string name = slash < 0 ? key : key.Substring(slash + 1);
			if (dir == null || name.Length == 0) return Enumerable.Empty<string>();
			return Directory.GetFiles(dir)
				.Where(f => !f.EndsWith(".meta", StringComparison.OrdinalIgnoreCase) && string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase))
				.OrderBy(f => Path.GetFileNameWithoutExtension(f) == name ? 0 : 1).ThenBy(f => f, StringComparer.Ordinal);
		}

		static bool Is(string ext, string[] list) { return list.Contains(ext); }

		static Type NaturalType(string file)
		{
			string ext = Path.GetExtension(file).ToLowerInvariant();
			if (Is(ext, textExt)) return typeof(TextAsset);
			if (Is(ext, imageExt)) return typeof(Texture2D);
			if (Is(ext, audioExt)) return typeof(AudioClip);
			if (Is(ext, movieExt)) return typeof(MovieTexture);
			if (Is(ext, modelExt)) return typeof(GameObject);
			if (ext == ".mat") return typeof(Material);
			if (ext == ".anim") return typeof(AnimationClip);
			if (ext == ".shader") return typeof(Shader);
			if (ext == ".ttf" || ext == ".otf") return typeof(Font);
			return null;
		}

		static Object AssetFor(string file, Type wanted)
		{
			Type natural = NaturalType(file);
			if (natural == null) return null;
			Type make = natural;
			if (!wanted.IsAssignableFrom(natural))
			{
				// a picture asked for as a Sprite, a model asked for as a Mesh ...
				if (natural == typeof(Texture2D) && wanted == typeof(Sprite)) make = typeof(Sprite);
				else if (natural == typeof(GameObject) && wanted == typeof(Mesh)) make = typeof(Mesh);
				else return null;
			}
			string ck = file + "|" + make.FullName;
			if (cache.TryGetValue(ck, out Object cached)) return cached;
			string name = Path.GetFileNameWithoutExtension(file);
			Object asset;
			// Only text files keep their full content here. Images keep just a PNG's size, and
			// prefabs, materials, shaders and the rest come back blank, where Unity would load the
			// real asset.
			if (make == typeof(TextAsset)) asset = new TextAsset(name, File.ReadAllBytes(file));
			else if (make == typeof(Texture2D)) asset = ImageFile(file, name);
			else if (make == typeof(AudioClip)) asset = AudioClip.FromFile(file, name);
			else asset = Placeholder(make, name);
			cache[ck] = asset;
			return asset;
		}

		static Texture2D ImageFile(string file, string name)
		{
			int w = 2, h = 2;
			try
			{
				byte[] head = new byte[24];
				using (FileStream s = File.OpenRead(file)) s.Read(head, 0, 24);
				if (head[1] == 'P' && head[2] == 'N' && head[3] == 'G')
				{
					w = head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19];
					h = head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23];
				}
			}
			catch (IOException) { }
			return new Texture2D(w, h) { name = name };
		}

		static bool IsArtType(Type t)
		{
			return typeof(Texture).IsAssignableFrom(t) || typeof(AudioClip).IsAssignableFrom(t) || t == typeof(GameObject) || t == typeof(Material)
				|| t == typeof(Mesh) || t == typeof(AnimationClip) || t == typeof(Sprite) || t == typeof(Shader) || t == typeof(Font);
		}

		/// <summary>A blank asset of the kind: prefabs are GameObjects outside every scene.</summary>
		internal static Object Placeholder(Type t, string name)
		{
			Object o;
			if (t == typeof(GameObject)) o = new GameObject(name, true);
			else if (t == typeof(Texture) || t == typeof(Texture2D)) o = new Texture2D(2, 2);
			else if (t == typeof(Material)) o = new Material((Shader)null);
			else if (t == typeof(Sprite)) o = new Sprite { texture = new Texture2D(2, 2) { name = name } };
			else if (t == typeof(AudioClip)) o = AudioClip.Create(name, 44100, 1, 44100, false, false);
			else o = (Object)Activator.CreateInstance(t, true);
			o.name = name;
			return o;
		}
	}
}

// Part of the engine stand-in: Debug, Application (paths, platform, level loading), PlayerPrefs, Screen, script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace UnityEngine
{
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	/// <summary>The engine's log, written to the console (standard error).</summary>
	public static class Debug
	{
		/// <summary>A release player: false.</summary>
		public static bool isDebugBuild { get { return false; } }
		/// <summary>Set false to silence Log (warnings and errors still print).</summary>
		public static bool logEnabled = true;
		public static event Action<string, string, LogType> messageLogged;

		static void Write(LogType type, object message)
		{
			string text = message == null ? "Null" : message.ToString();
			if (type != LogType.Log || logEnabled)
				Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
			messageLogged?.Invoke(text, type == LogType.Exception ? Environment.StackTrace : "", type);
		}
		public static void Log(object message) { Write(LogType.Log, message); }
		/// <summary>
		/// The context object is ignored; Unity uses it to point at that object in the editor.
		/// </summary>
		public static void Log(object message, Object context) { Write(LogType.Log, message); }
		public static void LogWarning(object message) { Write(LogType.Warning, message); }
		public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
		public static void LogError(object message) { Write(LogType.Error, message); }
		public static void LogError(object message, Object context) { Write(LogType.Error, message); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception); }
		public static void LogException(Exception exception, Object context) { Write(LogType.Exception, exception); }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, LinuxPlayer = 13
	}

	public static class Application
	{
		static string dataDir, persistentDir;

		/// <summary>The game's data folder (001_EvteLio, which holds Resources).</summary>
		public static string dataPath { get { return dataDir ?? (dataDir = Path.GetDirectoryName(Resources.RootPath.TrimEnd('/', '\\')).Replace('\\', '/')); } set { dataDir = value; } }
		/// <summary>Where saves and PlayerPrefs go; the host or a test may point it elsewhere.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (persistentDir == null)
				{
					string env = Environment.GetEnvironmentVariable("ENGINE_PERSISTENT_DATA_PATH");
					// Without the environment variable the folder is LocalApplicationData/EvteLio,
					// created on first read, unlike Unity, which builds the path from the company
					// and product names.
					persistentDir = !string.IsNullOrEmpty(env) ? env : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "EvteLio");
					Directory.CreateDirectory(persistentDir);
				}
				return persistentDir;
			}
			// Settable here, and setting it makes PlayerPrefs reread its file from the new folder;
			// in Unity this property is read-only.
			set { persistentDir = value; if (value != null) Directory.CreateDirectory(value); PlayerPrefs.Reload(); }
		}
		public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }
		public static RuntimePlatform platform
		{
			get
			{
				// Always a player platform picked from the host OS, never an editor one.
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// A fixed string, unlike Unity, which returns the version from the player settings.
		/// </summary>
		public static string version { get { return "1.0"; } }
		public static List<string> openedURLs = new List<string>();
		/// <summary>Records the address; nothing is opened.</summary>
		public static void OpenURL(string url) { openedURLs.Add(url); Debug.Log("OpenURL: " + url); }
		/// <summary>
		/// Only sets EngineLoop.QuitRequested and returns, unlike Unity's player, which closes.
		/// </summary>
		public static void Quit() { EngineLoop.QuitRequested = true; }

		public static string loadedLevelName { get; internal set; } = "";
		public static int loadedLevel { get; internal set; } = -1;
		/// <summary>Loads a scene the host registered; it happens at the end of the current frame.</summary>
		public static void LoadLevel(string name) { Engine.QueueLoad(name, false); }
		public static void LoadLevel(int index) { Engine.QueueLoad(index, false); }
		public static void LoadLevelAdditive(string name) { Engine.QueueLoad(name, true); }
		public static void LoadLevelAdditive(int index) { Engine.QueueLoad(index, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name) { return Engine.QueueLoad(name, true); }
		public static AsyncOperation LoadLevelAdditiveAsync(int index) { return Engine.QueueLoad(index, true); }
	}

	/// <summary>Preferences kept in an XML file (PlayerPrefs.xml) under persistentDataPath.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.xml"); } }

		internal static void Reload() { values = null; }
		static Dictionary<string, object> Values
		{
			get
			{
				if (values != null) return values;
				values = new Dictionary<string, object>();
				try
				{
					if (File.Exists(FilePath))
						foreach (XElement e in XDocument.Load(FilePath).Root.Elements("pref"))
						{
							string k = (string)e.Attribute("key"), t = (string)e.Attribute("type"), v = e.Value;
							values[k] = t == "int" ? int.Parse(v, CultureInfo.InvariantCulture) : t == "float" ? (object)float.Parse(v, CultureInfo.InvariantCulture) : v;
						}
				}
				catch (Exception e) { Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message); }
				return values;
			}
		}

		public static void Save()
		{
			XElement root = new XElement("prefs", Values.Select(kv => new XElement("pref",
				new XAttribute("key", kv.Key), new XAttribute("type", kv.Value is int ? "int" : kv.Value is float ? "float" : "string"),
				kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			new XDocument(root).Save(FilePath);
		}
		/// <summary>
		/// Every set writes the whole file at once, unlike Unity, which keeps changes in memory
		/// until Save or quit.
		/// </summary>
		static void Set(string key, object v) { Values[key] = v; Save(); }

		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
	}

	// ---- attributes the scripts carry
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute { public string componentMenu; public AddComponentMenu(string menuName) { componentMenu = menuName; } }
	public abstract class PropertyAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8f; } public SpaceAttribute(float height) { this.height = height; } }
}

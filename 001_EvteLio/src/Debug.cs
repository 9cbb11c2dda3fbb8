using System;
using System.Collections.Generic;
using GarroTix.Core;

/// <summary>
/// The game's logging front. Declared in the global namespace, it hides UnityEngine.Debug for the
/// game's scripts: plain messages go on to the engine console, and channel messages (any channel
/// enum value, a channel number or a named group) are shown only when their level reaches the
/// channel's log level. Channels are matched by name, so DebugChannels.Load and
/// GetGroup("LOAD") are the same channel.
/// </summary>
public static class Debug
{
	public enum Category
	{
		Multiplayer
	}

	public enum Type
	{
		Steam,
		MultiplayerSystem
	}

	/// <summary>
	/// A channel known only by its name, as returned by GetGroup.
	/// </summary>
	public sealed class Group
	{
		private readonly string name;

		internal Group(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}

		public override string ToString()
		{
			return name;
		}
	}

	/// <summary>
	/// Channels without a level of their own show everything.
	/// </summary>
	private const LogLevel DefaultLevel = LogLevel.DEBUG;

	private static readonly Dictionary<string, LogLevel> levels = new Dictionary<string, LogLevel>();
	private static readonly Dictionary<string, Group> groups = new Dictionary<string, Group>();

	public static bool isDebugBuild
	{
		get { return UnityEngine.Debug.isDebugBuild; }
	}

	// -------- plain messages, as the engine's Debug --------

	public static void Log(object message)
	{
		UnityEngine.Debug.Log(message);
	}

	public static void Log(object message, UnityEngine.Object context)
	{
		UnityEngine.Debug.Log(message, context);
	}

	public static void LogWarning(object message)
	{
		UnityEngine.Debug.LogWarning(message);
	}

	public static void LogWarning(object message, UnityEngine.Object context)
	{
		UnityEngine.Debug.LogWarning(message, context);
	}

	public static void LogError(object message)
	{
		UnityEngine.Debug.LogError(message);
	}

	public static void LogError(object message, UnityEngine.Object context)
	{
		UnityEngine.Debug.LogError(message, context);
	}

	/// <summary>
	/// Short form of Log.
	/// </summary>
	public static void L(object message)
	{
		Log(message);
	}

	/// <summary>
	/// Short form of LogWarning.
	/// </summary>
	public static void LW(object message)
	{
		LogWarning(message);
	}

	// -------- channel messages --------

	public static void Log(Enum channel, object message)
	{
		Write(KeyOf(channel), LogLevel.DEBUG, message);
	}

	public static void Log(int channel, object message)
	{
		Write(KeyOf(channel), LogLevel.DEBUG, message);
	}

	public static void Log(Group group, object message)
	{
		Write(group.Name, LogLevel.DEBUG, message);
	}

	public static void LogInfo(Enum channel, object message)
	{
		Write(KeyOf(channel), LogLevel.INFO, message);
	}

	public static void LogInfo(int channel, object message)
	{
		Write(KeyOf(channel), LogLevel.INFO, message);
	}

	public static void LogWarning(int channel, object message)
	{
		Write(KeyOf(channel), LogLevel.WARN, message);
	}

	public static void LogWarning(Group group, object message)
	{
		Write(group.Name, LogLevel.WARN, message);
	}

	public static void LogError(Enum channel, object message)
	{
		Write(KeyOf(channel), LogLevel.ERROR, message);
	}

	public static void LogError(int channel, object message)
	{
		Write(KeyOf(channel), LogLevel.ERROR, message);
	}

	/// <summary>
	/// The same name always gives the same group; names are not case sensitive.
	/// </summary>
	public static Group GetGroup(string name)
	{
		string key = name.ToUpperInvariant();
		Group group;
		if (!groups.TryGetValue(key, out group))
		{
			group = new Group(key);
			groups[key] = group;
		}
		return group;
	}

	public static LogLevel GetCategoryLogLevel(Enum category)
	{
		return LevelOf(KeyOf(category));
	}

	/// <summary>
	/// Messages of the channel below this level are dropped; NONE silences it.
	/// </summary>
	public static void SetCategoryLogLevel(Enum category, LogLevel level)
	{
		levels[KeyOf(category)] = level;
	}

	private static string KeyOf(Enum channel)
	{
		return channel.ToString().ToUpperInvariant();
	}

	private static string KeyOf(int channel)
	{
		return "CHANNEL" + channel;
	}

	private static LogLevel LevelOf(string key)
	{
		LogLevel level;
		return levels.TryGetValue(key, out level) ? level : DefaultLevel;
	}

	private static void Write(string key, LogLevel level, object message)
	{
		if (level < LevelOf(key) || level == LogLevel.NONE)
		{
			return;
		}

		string text = "[" + key + "] " + message;
		if (level == LogLevel.ERROR)
		{
			UnityEngine.Debug.LogError(text);
		}
		else if (level == LogLevel.WARN)
		{
			UnityEngine.Debug.LogWarning(text);
		}
		else
		{
			UnityEngine.Debug.Log(text);
		}
	}
}

// Stands in for the cInput plug-in: named actions bound to up to two keys each, read through UnityEngine.Input, rebindable by scanning for the next key, kept in PlayerPrefs.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class cInput
{
	const string None = "None";
	const string WheelUp = "Mouse Wheel Up";
	const string WheelDown = "Mouse Wheel Down";
	const string PrefsPrefix = "cInput_";

	class Action
	{
		public string name;
		public string[] defaults = new string[3];
		public string[] keys = new string[3];
	}

	static readonly List<Action> actions = new List<Action>();
	static readonly Dictionary<string, Action> byName = new Dictionary<string, Action>();
	static readonly KeyCode[] allKeys = (KeyCode[])Enum.GetValues(typeof(KeyCode));

	static Action scanAction;
	static int scanSlot;

	/// <summary>While true no action reads as pressed.</summary>
	public static bool DISABLE_KEYS = false;

	/// <summary>When false, binding a key to an action takes it away from any other action.</summary>
	public static bool allowDuplicates = false;

	/// <summary>Number of defined actions.</summary>
	public static int length
	{
		get { return actions.Count; }
	}

	/// <summary>Defines an action with its default keys (key names as KeyCode names, or "Mouse Wheel Up"/"Mouse Wheel Down").
	/// Keys the player bound earlier (saved in PlayerPrefs) take the place of the defaults.</summary>
	public static void SetKey(string action, string primary, string secondary = None)
	{
		Action a;
		if (!byName.TryGetValue(action, out a))
		{
			a = new Action { name = action };
			actions.Add(a);
			byName[action] = a;
		}
		a.defaults[1] = string.IsNullOrEmpty(primary) ? None : primary;
		a.defaults[2] = string.IsNullOrEmpty(secondary) ? None : secondary;
		a.keys[1] = a.defaults[1];
		a.keys[2] = a.defaults[2];
		string saved = PlayerPrefs.GetString(PrefsPrefix + action, string.Empty);
		if (saved.Length > 0)
		{
			string[] parts = saved.Split('|');
			if (parts.Length == 2)
			{
				a.keys[1] = parts[0];
				a.keys[2] = parts[1];
			}
		}
	}

	/// <summary>part 0 is the action's name, 1 its primary key, 2 its secondary key ("None" when unbound).</summary>
	public static string GetText(int index, int part)
	{
		if (index < 0 || index >= actions.Count) return string.Empty;
		Action a = actions[index];
		return part == 0 ? a.name : a.keys[part == 1 ? 1 : 2];
	}

	/// <summary>Starts waiting for a key for slot 1 (primary) or 2 (secondary) of the action; scanning stays true until one is pressed (Escape gives up and keeps the old key).</summary>
	public static void ChangeKey(string action, int slot)
	{
		Action a;
		if (!byName.TryGetValue(action, out a) || slot < 1 || slot > 2) return;
		scanAction = a;
		scanSlot = slot;
	}

	/// <summary>True while ChangeKey is waiting for a key.</summary>
	public static bool scanning
	{
		get
		{
			if (scanAction != null) Scan();
			return scanAction != null;
		}
	}

	/// <summary>Puts every action back to its default keys and forgets the saved ones.</summary>
	public static void ResetInputs()
	{
		scanAction = null;
		foreach (Action a in actions)
		{
			a.keys[1] = a.defaults[1];
			a.keys[2] = a.defaults[2];
			PlayerPrefs.DeleteKey(PrefsPrefix + a.name);
		}
		PlayerPrefs.Save();
	}

	public static bool GetKey(string action)
	{
		return Read(action, 0);
	}

	public static bool GetKeyDown(string action)
	{
		return Read(action, 1);
	}

	public static bool GetKeyUp(string action)
	{
		return Read(action, 2);
	}

	// mode 0 held, 1 went down this frame, 2 went up this frame
	static bool Read(string action, int mode)
	{
		if (scanAction != null) Scan();
		if (DISABLE_KEYS || scanAction != null) return false;
		Action a;
		if (!byName.TryGetValue(action, out a)) return false;
		return ReadKey(a.keys[1], mode) || ReadKey(a.keys[2], mode);
	}

	static bool ReadKey(string key, int mode)
	{
		if (string.IsNullOrEmpty(key) || key == None) return false;
		if (key == WheelUp) return mode != 2 && Input.GetAxis("Mouse ScrollWheel") > 0f;
		if (key == WheelDown) return mode != 2 && Input.GetAxis("Mouse ScrollWheel") < 0f;
		KeyCode code;
		if (!Enum.TryParse(key, out code)) return false;
		if (mode == 1) return Input.GetKeyDown(code);
		if (mode == 2) return Input.GetKeyUp(code);
		return Input.GetKey(code);
	}

	static void Scan()
	{
		string found = null;
		float wheel = Input.GetAxis("Mouse ScrollWheel");
		if (wheel > 0f) found = WheelUp;
		else if (wheel < 0f) found = WheelDown;
		else
		{
			foreach (KeyCode code in allKeys)
			{
				if (code == KeyCode.None || !Input.GetKeyDown(code)) continue;
				if (code == KeyCode.Escape)
				{
					scanAction = null;
					return;
				}
				found = code.ToString();
				break;
			}
		}
		if (found == null) return;

		Action a = scanAction;
		scanAction = null;
		if (!allowDuplicates)
		{
			foreach (Action other in actions)
				for (int slot = 1; slot <= 2; slot++)
					if (other.keys[slot] == found && (other != a || slot != scanSlot))
					{
						other.keys[slot] = None;
						Save(other);
					}
		}
		a.keys[scanSlot] = found;
		Save(a);
		PlayerPrefs.Save();
	}

	static void Save(Action a)
	{
		PlayerPrefs.SetString(PrefsPrefix + a.name, a.keys[1] + "|" + a.keys[2]);
	}
}

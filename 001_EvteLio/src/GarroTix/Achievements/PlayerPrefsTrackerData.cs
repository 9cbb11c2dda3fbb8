using UnityEngine;

namespace GarroTix.Achievements
{
	/// <summary>
	/// Keeps a tracker's progress in the player preferences under "ACH_" + achievement code.
	/// </summary>
	public class PlayerPrefsTrackerData : ITrackerData
	{
		private readonly string key;

		public PlayerPrefsTrackerData(string code)
		{
			key = "ACH_" + code;
			Value = PlayerPrefs.GetInt(key, 0);
		}

		public int Value { get; set; }

		public void Save()
		{
			PlayerPrefs.SetInt(key, Value);
			PlayerPrefs.Save();
		}
	}
}

using System.Xml;
using GarroTix.Core;

/// <summary>
/// The level's &lt;Info&gt; node: the key of the objectives list and the debriefing texts and
/// voice files for a won and a lost mission.
/// <Info objectivesList="KEY">
/// 	<Debriefing won="KEY" wonAudio="file" lost="KEY" lostAudio="file"/>
/// </Info>
/// </summary>
public class SceneInfo
{
	public class DebriefingInfo
	{
		public string WonTextKey = string.Empty;
		public string WonAudioPath = string.Empty;
		public string LostTextKey = string.Empty;
		public string LostAudioPath = string.Empty;

		/// <summary>
		/// The localized text, or an empty string when the level has none.
		/// </summary>
		public string GetWonText()
		{
			return GetText(WonTextKey);
		}

		public string GetWonAudioPath()
		{
			return WonAudioPath;
		}

		public string GetLostText()
		{
			return GetText(LostTextKey);
		}

		public string GetLostAudioPath()
		{
			return LostAudioPath;
		}

		private static string GetText(string key)
		{
			return string.IsNullOrEmpty(key) ? string.Empty : Localizer.GetText(key);
		}
	}

	/// <summary>
	/// Localisation key of the objectives list shown in game.
	/// </summary>
	public string ObjectivesListKey = string.Empty;

	public DebriefingInfo Debriefing = new DebriefingInfo();

	/// <summary>
	/// Reads the Info node; a missing node or attribute leaves an empty value.
	/// </summary>
	public void FromXml(XmlNode node)
	{
		ObjectivesListKey = string.Empty;
		Debriefing = new DebriefingInfo();
		if (node == null)
		{
			return;
		}

		ObjectivesListKey = node.GetAttribute("objectivesList", string.Empty);
		XmlNode debriefing = node.SelectSingleNode("Debriefing");
		if (debriefing != null)
		{
			Debriefing.WonTextKey = debriefing.GetAttribute("won", string.Empty);
			Debriefing.WonAudioPath = debriefing.GetAttribute("wonAudio", string.Empty);
			Debriefing.LostTextKey = debriefing.GetAttribute("lost", string.Empty);
			Debriefing.LostAudioPath = debriefing.GetAttribute("lostAudio", string.Empty);
		}
	}

	public XmlNode ToXml(XmlDocument doc)
	{
		XmlNode node = doc.CreateElement("Info");
		node.SetAttribute("objectivesList", ObjectivesListKey);

		XmlNode debriefing = node.AppendChild(doc.CreateElement("Debriefing"));
		debriefing.SetAttribute("won", Debriefing.WonTextKey);
		debriefing.SetAttribute("wonAudio", Debriefing.WonAudioPath);
		debriefing.SetAttribute("lost", Debriefing.LostTextKey);
		debriefing.SetAttribute("lostAudio", Debriefing.LostAudioPath);
		return node;
	}
}

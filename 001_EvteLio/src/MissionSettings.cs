using System.Xml;

/// <summary>
/// The level's &lt;Settings&gt; node as the editor keeps it. It holds the squad setup, a
/// &lt;Squads&gt; node with one &lt;Squad&gt; per space marine squad and its &lt;Unit&gt;
/// children, which the game reads when it loads the squads of the mission.
/// </summary>
public class MissionSettings
{
	private static MissionSettings instance;

	public static MissionSettings Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new MissionSettings();
			}
			return instance;
		}
	}

	/// <summary>
	/// The squad setup in a document of its own; never null.
	/// </summary>
	private XmlNode squads;

	private MissionSettings()
	{
		Reset();
	}

	/// <summary>
	/// Back to a setup without squads.
	/// </summary>
	public void Reset()
	{
		squads = new XmlDocument().CreateElement("Squads");
	}

	public XmlNode ToXml(XmlDocument doc)
	{
		XmlNode node = doc.CreateElement("Settings");
		node.AppendChild(SquadsToXml(doc));
		return node;
	}

	/// <summary>
	/// Reads the Settings node; a missing node or one without squads gives an empty setup.
	/// </summary>
	public void FromXml(XmlNode node)
	{
		Reset();
		if (node == null)
		{
			return;
		}
		XmlNode squadsNode = node.SelectSingleNode("Squads");
		if (squadsNode != null)
		{
			SquadsFromXml(squadsNode);
		}
	}

	/// <summary>
	/// A copy of the squad setup owned by doc, not yet appended anywhere.
	/// </summary>
	public XmlNode SquadsToXml(XmlDocument doc)
	{
		return doc.ImportNode(squads, true);
	}

	/// <summary>
	/// Takes a copy of the given Squads node as the squad setup.
	/// </summary>
	public void SquadsFromXml(XmlNode squadsNode)
	{
		squads = new XmlDocument().ImportNode(squadsNode, true);
	}
}

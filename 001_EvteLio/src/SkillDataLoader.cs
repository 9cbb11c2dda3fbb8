using System.Collections.Generic;
using System.Xml;
using GarroTix.Core;

/// <summary>
/// Skills, psychic powers, apothecary drugs and status descriptions, read from the files in
/// Data/Skills when the loader is first used:
/// &lt;Skills&gt;&lt;Skill id=".." type="Skill|Psi|Apothecary|Status" nameKey=".." desc=".." icon=".."
/// viewClass=".." actionType=".." (stats as attributes)&gt;&lt;ModifiedStats (unit stat changes)/&gt;&lt;/Skill&gt;...
/// </summary>
public class SkillDataLoader
{
	public static readonly string PsiSkillType = "Psi";
	public static readonly string ApothecarySkillType = "Apothecary";

	private static SkillDataLoader instance;

	private readonly string folder = "Data/Skills";

	private Dictionary<string, SkillData> skills = new Dictionary<string, SkillData>();

	private SkillDataLoader()
	{
		foreach (XmlDocument file in Storage.LoadXmlResources(folder))
		{
			foreach (XmlNode node in file.DocumentElement.SelectNodes("./Skill"))
			{
				SkillData skill = new SkillData();
				ItemBaseData.ParseItemDataXml(node, skill);
				skill.ViewClass = XmlHelper.GetAttribute(node, "viewClass", string.Empty);
				skill.ActionType = XmlHelper.GetAttribute(node, "actionType", string.Empty);
				skill.Stats = SkillDataStatsBase.FromXml(node);
				if (node["ModifiedStats"] != null)
				{
					skill.ModifiedStats = UnitStatsBase.FromXml(node["ModifiedStats"], false);
				}
				// A later skill with the same id replaces the earlier one.
				skills[skill.Id] = skill;
			}
		}
	}

	public static SkillDataLoader Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new SkillDataLoader();
			}
			return instance;
		}
	}

	public bool ContainsSkill(string id)
	{
		return !string.IsNullOrEmpty(id) && skills.ContainsKey(id);
	}

	/// <summary>
	/// Null for an empty id; an unknown id is logged and gives null.
	/// </summary>
	public SkillData GetSkill(string id)
	{
		if (string.IsNullOrEmpty(id))
		{
			return null;
		}
		SkillData skill;
		if (!skills.TryGetValue(id, out skill))
		{
			Debug.LogError("Skill not found in the skills data: " + id);
			return null;
		}
		return skill;
	}
}

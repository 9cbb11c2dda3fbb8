/*
 * Holds one unit definition read from an XML node and offers static helpers that pick sprite
 * names, localized labels and level numbers for terminator units. CreateFromXml fills the
 * properties, including stats from the Stats child and the two weapon kit ids taken from those
 * stats; all setters are private. Lookups such as WeaponKit1, GetPrefab and the stat getters read
 * those stored values on every call, while WeaponKitIds is built on first use and cached. The
 * static helpers read the chapter from WorldModel.Instance or SystemSettings.Instance and use no
 * instance state.
 */
using System;
using System.Xml;

using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.NetworkedCombatSystem;
using GarroTix.Core;
using System.Collections.Generic;




/// <summary>
/// Represents an XmlDocumentType that was loaded from units.xml
/// </summary>
public class PlayerUnit 
{
	/// <summary>
	/// Parsed from the Stats child node; it is the source of the weapon kit ids and of every stat
	/// value.
	/// </summary>
	private UnitStatsBase stats;
	/// <summary>
	/// Default prefab, read without a default value. The chapter-specific prefab fields default to
	/// an empty string and fall back to this one in GetPrefab.
	/// </summary>
	private string prefab;
	private string prefabBA;
	private string prefabSW;
	private string prefabUM;
	private string prefabIF;
	private string prefabSA;
	private string prefabDA;
	private string prefabCF;
	private string prefabNM;
	private string prefabFT;
	private string prefabAOR;
	
	/// <summary>
	/// Cache filled on the first WeaponKitIds access.
	/// </summary>
	private List<String> weaponKitIds;
	
	private PlayerUnit()
	{
	}
	
	
	
	
	/// <summary>
	/// Creates a new instance from an Xml Definition node.
	/// </summary>
	/// <returns>
	/// The from xml.
	/// </returns>
	/// <param name='node'>
	/// Node.
	/// </param>
	public static PlayerUnit CreateFromXml(XmlNode node)
	{
		PlayerUnit ret = new PlayerUnit();
		
		// READ VALUES /////////////////
		try
		{
			// A unitID that cannot become a UnitSHID is logged together with the raw attribute and
			// rethrown, so CreateFromXml fails.
			ret.SHID = XmlHelper.GetAttribute<UnitSHID>(node, "unitID");
		}
		catch(Exception e)
		{
			Debug.LogError("Error eighter in units.xml, the attribute is wrong unitID: " + XmlHelper.GetAttribute<string>(node, "unitID") + 
				"\nOr missing field in enum in file UnitSHID.cs");
				
			throw e;
		}
		ret.NameKey = XmlHelper.GetAttribute<string>(node, "nameKey");
		ret.DescriptionKey = XmlHelper.GetAttribute<string>(node, "desc", string.Empty);
		ret.prefab = XmlHelper.GetAttribute<string>(node, "prefab");
		ret.prefabBA = XmlHelper.GetAttribute<string>(node, "prefabBA", string.Empty);
		
		ret.prefabSW = XmlHelper.GetAttribute<string>(node, "prefabSW", string.Empty);
		ret.prefabUM = XmlHelper.GetAttribute<string>(node, "prefabUM", string.Empty);
		ret.prefabIF = XmlHelper.GetAttribute<string>(node, "prefabIF", string.Empty);
		// The Salamanders prefab is read from the prefabSAL attribute.
		ret.prefabSA = XmlHelper.GetAttribute<string>(node, "prefabSAL", string.Empty);
		ret.prefabDA = XmlHelper.GetAttribute<string>(node, "prefabDA", string.Empty);
		
		ret.prefabCF = XmlHelper.GetAttribute<string>(node, "prefabCF", string.Empty);
		ret.prefabNM = XmlHelper.GetAttribute<string>(node, "prefabNM", string.Empty);
		ret.prefabFT = XmlHelper.GetAttribute<string>(node, "prefabFT", string.Empty);
		ret.prefabAOR = XmlHelper.GetAttribute<string>(node, "prefabAOR", string.Empty);
		
		
		ret.Icon = XmlHelper.GetAttribute<string>(node, "icon", string.Empty);
		ret.ClassID = XmlHelper.GetAttribute<UnitClassID>(node, "class");
		ret.UnitSize = XmlHelper.GetAttribute<UnitSize>(node, "unitSize", UnitSize.Standard);
		
		// Stats must be parsed before the two lines below, because the weapon kit ids are read
		// from them.
		ret.stats = UnitStatsBase.FromXml(node["Stats"], true);
		ret.WeaponKitId1 = ret.stats.GetWeaponKit1();
		ret.WeaponKitId2 = ret.stats.GetWeaponKit2();
		// Gender is set to Male for every unit.
		ret.Gender = Gender.Male;
		
		// Genestealer classes and the Broodlord get TYRANID as their country; every other class
		// gets US.
		if(GenestealerHelper.IsGenestealer(ret.ClassID) || ret.ClassID == UnitClassID.Broodlord)
		{
			ret.Country = "TYRANID";	
		}
		else
		{
			ret.Country = "US";	
		}
		
		return ret;
	}
	
	public UnitSHID SHID { get; private set; }
	public UnitClassID ClassID { get; private set; }
	public UnitSize UnitSize { get; private set; }
	public string NameKey { get; private set; }
	public string DescriptionKey { get; private set; }
	public string Icon { get; private set; }
	
	public Gender Gender { get; private set; }
	public string Country { get; private set; }
	public string WeaponKitId1 { get; private set; }
	public string WeaponKitId2 { get; private set; }
	public string ArmorId { get; private set; }
	
	/// <summary>
	/// Resolved through Localizer on every read, not cached.
	/// </summary>
	public string LocalizedName
	{
		get { return Localizer.GetText(NameKey); }
	}
	
	public string LocalizedDescription
	{
		get { return Localizer.GetText(DescriptionKey); }
	}

	/// <summary>
	/// Looked up by id on every access rather than stored.
	/// </summary>
	public WeaponKit WeaponKit1
	{
		get
		{
			return WeaponKitsLoader.Instance.GetWeaponKit(WeaponKitId1);
		}
	}
	public WeaponKit WeaponKit2
	{
		get
		{
			return WeaponKitsLoader.Instance.GetWeaponKit(WeaponKitId2);
		}
	}

	public UnitStatsBase Stats
	{
		get{ return stats; }
	}
	
	/// <summary>
	/// Built once and then the same list is returned. The ids cannot change afterwards, because
	/// their setters are private and only CreateFromXml assigns them.
	/// </summary>
	public List<String> WeaponKitIds
	{
		get
		{
			if(weaponKitIds == null)
				BuildWeaponKitIds();
			return weaponKitIds;
		}
	}
	
	/// <summary>
	/// Skips null or empty ids and keeps the first kit before the second, so a unit with only a
	/// first kit yields a one-element list.
	/// </summary>
	private void BuildWeaponKitIds()
	{
		List<String> weaponKitIds = new List<String>();
		if(WeaponKitId1 != null && WeaponKitId1 != string.Empty)
			weaponKitIds.Add(WeaponKitId1);
		if(WeaponKitId2 != null && WeaponKitId2 != string.Empty)
			weaponKitIds.Add(WeaponKitId2);
		
		this.weaponKitIds = weaponKitIds;
	}
	
	/// <summary>
	/// Hand 0 maps to the first kit and hand 1 to the second; any other number throws
	/// ArgumentException.
	/// </summary>
	public string GetWeaponKitId(int handNum)
	{
		if(handNum == 0)
		{
			return this.WeaponKitId1;
		}
		else if(handNum == 1)
		{
			return this.WeaponKitId2;
		}
		else
		{
			throw new ArgumentException("Wrong hand number passed: " + handNum + ". But if you are adding that cool 4-handed GS just now, then remove this exception :)");
		}
	}
	
	
	public override string ToString ()
	{
		var str = string.Format("[PlayerUnit: SHID={0}, Name={1}, Class={2}, WeaponKitId1={3}, WeaponKitId2={4}",
				SHID, NameKey, ClassID, WeaponKitId1, WeaponKitId2);
				
				
		
		return str;
	}
	
	
	public int GetBaseStatValue(string statName)
	{
		return Stats.GetIntValue(statName);
	}
	
	/// <summary>
	/// With no modifier, the modified value equals the base value.
	/// </summary>
	public int GetModifiedStatValue(string statName)
	{
		return GetBaseStatValue(statName);
	}
	
	/// <summary>
	/// The cast to int truncates any fractional part of the modifier's result.
	/// </summary>
	public int GetModifiedStatValue(string statName, UnitStatsModifier modifier)
	{
		int baseVal = GetBaseStatValue(statName);
		return (int)modifier.ApplyModifier(statName, baseVal);
	}
	
	/// <summary>
	/// Falls back to the base value when the unit or its StatsModifier is null.
	/// </summary>
	public int GetModifiedStatValue(string statName, GeneratedUnit unit)
	{
		int baseVal = GetBaseStatValue(statName);
		if(unit == null || unit.StatsModifier == null)
			return baseVal;
			
		return (int)unit.StatsModifier.ApplyModifier(statName, baseVal);
	}

	/// <summary>
	/// Chapters without a branch, and chapters whose prefab attribute read as empty, use the
	/// default prefab. Example: Ultramarines with an empty prefabUM returns prefab.
	/// </summary>
	public string GetPrefab(UnitChapter chapter)
	{	
		string curPrefabString = string.Empty;
		
		if(chapter == UnitChapter.BloodAngels)
			curPrefabString = prefabBA;
		else if(chapter == UnitChapter.SpaceWolves)
			curPrefabString = prefabSW;
		else if(chapter == UnitChapter.Ultramarines)
			curPrefabString = prefabUM;
		else if(chapter == UnitChapter.ImperialFists)
			curPrefabString = prefabIF;
		else if(chapter == UnitChapter.Salamanders)
			curPrefabString = prefabSA;
		else if(chapter == UnitChapter.DarkAngels)
			curPrefabString = prefabDA;
		else if(chapter == UnitChapter.CrimsonFists)
			curPrefabString = prefabCF;
		else if(chapter == UnitChapter.NovaMarines)
			curPrefabString = prefabNM;
		else if(chapter == UnitChapter.FleshTearers)
			curPrefabString = prefabFT;
		else if(chapter == UnitChapter.AngelsOfRedemption)
			curPrefabString = prefabAOR;
		
		if(curPrefabString == string.Empty)
			curPrefabString = prefab;
					
		return curPrefabString;
	}
	
	
	
	
	/// <summary>
	/// Starts from the ranged icon and overrides it per class, so classes without a branch keep the
	/// ranged icon. alternative adds a roster_ prefix; for example, Librarian with alternative true
	/// gives roster_psyker_classIcon.
	/// </summary>
	public static string GetTerminatorClassSprite(UnitClassID classID, bool alternative)
	{         
        string sprite = "ranged_classIcon";
           
       	if(classID == UnitClassID.Sergeant)        
         	sprite = "commander_classIcon";
            
    	if(classID == UnitClassID.Librarian)
           	sprite = "psyker_classIcon";
            
    	if(classID == UnitClassID.Apothecary)
           	sprite = "apothecary_classIcon";  
            
      	if(classID == UnitClassID.HeavyMarine)
          	sprite = "heavy_classIcon";
            
      	if(classID == UnitClassID.MeleeMarine)
           	sprite = "melee_classIcon";
           
		if(alternative)
           	sprite = "roster_" + sprite;
           
		return sprite;
	}
	
	/// <summary>
	/// Librarians read the chapter from WorldModel.Instance and use the rune priest key under
	/// SpaceWolves. Classes without a branch get the brother key.
	/// </summary>
	public static string GetTerminatorPrefixLocalizedText(UnitClassID classID)
	{
		string curLocalizedPrefix = "GAME_TEXT_RANKNAME_BROTHER";
		if(classID == UnitClassID.Sergeant)
			curLocalizedPrefix = "GAME_TEXT_RANKNAME_SERGEANT";
		else if(classID == UnitClassID.Apothecary)
			curLocalizedPrefix = "GAME_TEXT_RANKNAME_APOTHECARY";
		else if(classID == UnitClassID.Librarian)
		{
			if(WorldModel.Instance.Chapter == UnitChapter.SpaceWolves)
				curLocalizedPrefix = "GAME_TEXT_RANKNAME_RUNEPRIEST";
			else
				curLocalizedPrefix = "GAME_TEXT_RANKNAME_LIBRARIAN";
		}
		
		return Localizer.GetText(curLocalizedPrefix);
	}
	/// <summary>
	/// Formats a localized layout with the rank name in {0}, an empty {1} and the class name in
	/// {2}. Only ranged, heavy and melee marines have class text, and only they switch to the
	/// terminator layout. For example, HeavyMarine formats the terminator name and heavy class text
	/// with GAME_TEXT_RANK_LAYOUT_TERMINATOR, while Sergeant formats the sergeant name with the
	/// plain layout and an empty class.
	/// </summary>
	public static string GetTerminatorClassLocalizedText(UnitClassID classID)
	{
		string curLocalizedString = "GAME_TEXT_RANKNAME_TERMINATOR";
		if(classID == UnitClassID.Librarian)
		{
			if(WorldModel.Instance.Chapter == UnitChapter.SpaceWolves)
				curLocalizedString = "GAME_TEXT_RANKNAME_RUNEPRIEST";
			else
				curLocalizedString = "GAME_TEXT_RANKNAME_LIBRARIAN";
		}
		
		if(classID == UnitClassID.Sergeant)
			curLocalizedString = "GAME_TEXT_RANKNAME_SERGEANT";
		if(classID == UnitClassID.Apothecary)
			curLocalizedString = "GAME_TEXT_RANKNAME_APOTHECARY";
		
		string classLocalizedString = string.Empty;
		if(classID == UnitClassID.RangedMarine)
			classLocalizedString = "GAME_TEXT_TERMINATOR_CLASS_RANGED";
		if(classID == UnitClassID.HeavyMarine)
			classLocalizedString = "GAME_TEXT_TERMINATOR_CLASS_HEAVY";
		if(classID == UnitClassID.MeleeMarine)
			classLocalizedString = "GAME_TEXT_TERMINATOR_CLASS_MELEE";
		
		string layoutString = Localizer.GetText("GAME_TEXT_RANK_LAYOUT");
		curLocalizedString = Localizer.GetText(curLocalizedString);
		if(classLocalizedString != string.Empty)
		{
			classLocalizedString = Localizer.GetText(classLocalizedString);
			layoutString = Localizer.GetText("GAME_TEXT_RANK_LAYOUT_TERMINATOR");
		}
		
		return string.Format(layoutString, curLocalizedString, string.Empty, classLocalizedString);
	}
	/// <summary>
	/// No range check is made on rank; any integer is turned into a key.
	/// </summary>
	public static string GetTerminatorRankLocalizedText(int rank)
	{
		// GAME_TEXT_RANK_3
		string curLocalizedString = "GAME_TEXT_RANK_" + rank;
		curLocalizedString = Localizer.GetText(curLocalizedString);
		return curLocalizedString;
	}
	
	/// <summary>
	/// Levels 1 to 3 map to rank sprites; any other level returns remove_icon.
	/// </summary>
	public static string GetTerminatorRankSprite(int currentLevel)
	{
		switch(currentLevel)
		{
		case 1:
			return "rank_1";
		case 2:
			return "rank_2";
			
		case 3:
			return "rank_3";
		}
		
		return "remove_icon";
	}
	
	/// <summary>
	/// The chapter comes from SystemSettings.Instance, not WorldModel as in the text helpers. head
	/// is zero-based and is incremented before use, so an Ultramarines Sergeant with head 0 gives
	/// UM_H1_S_portrait. Sergeants get _S_, Librarians _L_ and every other class _N_. BloodAngels,
	/// ImperialFists and NovaMarines Librarians use UM_ portraits, and ImperialFists Sergeants use
	/// _N_.
	/// </summary>
	public static string GetTerminatorPortraitSprite(UnitClassID classID, int head)
	{		
		UnitChapter curChapter = SystemSettings.Instance.Chapter;
		
		head++;
		if(curChapter == UnitChapter.BloodAngels)
		{
			if(classID == UnitClassID.Sergeant)
				return "BA_H" + head + "_S_portrait";
			
			if(classID == UnitClassID.Librarian)
				return "UM_H" + head + "_L_portrait";
			
			return "BA_H" + head + "_N_portrait";
		}
		else if(curChapter == UnitChapter.SpaceWolves)
		{
			if(classID == UnitClassID.Sergeant)
				return "SW_H" + head + "_S_portrait";
			
			if(classID == UnitClassID.Librarian)
				return "SW_H" + head + "_L_portrait";
			
			return "SW_H" + head + "_N_portrait";
		}
		else if(curChapter == UnitChapter.Ultramarines)
		{
			if(classID == UnitClassID.Sergeant)
				return "UM_H" + head + "_S_portrait";
			
			if(classID == UnitClassID.Librarian)
				return "UM_H" + head + "_L_portrait";
			
			return "UM_H" + head + "_N_portrait";
		}
		else if(curChapter == UnitChapter.ImperialFists)
		{
			if(classID == UnitClassID.Sergeant)
				return "IF_H" + head + "_N_portrait";
			
			if(classID == UnitClassID.Librarian)
			{
				Debug.LW("Implement correct IF portraits once they're done!");
				return "UM_H" + head + "_L_portrait";
			}
			
			
			return "IF_H" + head + "_N_portrait";
			
		}
		else if(curChapter == UnitChapter.Salamanders)
		{
			if(classID == UnitClassID.Sergeant)
				return "SA_H" + head + "_S_portrait";
			
			if(classID == UnitClassID.Librarian)
				return "SA_H" + head + "_L_portrait";
			
			return "SA_H" + head + "_N_portrait";
		}
		else if(curChapter == UnitChapter.DarkAngels)
		{
			if(classID == UnitClassID.Sergeant)
				return "DA_H" + head + "_S_portrait";
			
			if(classID == UnitClassID.Librarian)
				return "DA_H" + head + "_L_portrait";
			
			if(classID == UnitClassID.Apothecary)
				return "DA_H" + head + "_N_portrait";
			
			return "DA_H" + head + "_N_portrait";
		}
		else if(curChapter == UnitChapter.CrimsonFists)
		{
			if(classID == UnitClassID.Sergeant)
				return "CF_H" + head + "_S_portrait";
			
			if(classID == UnitClassID.Librarian)
				return "CF_H" + head + "_L_portrait";
			
			if(classID == UnitClassID.Apothecary)
				return "CF_H" + head + "_N_portrait";
			
			return "CF_H" + head + "_N_portrait";
		}
		else if(curChapter == UnitChapter.NovaMarines)
		{
			if(classID == UnitClassID.Sergeant)
				return "NM_H" + head + "_S_portrait";
			
			if(classID == UnitClassID.Librarian)
				return "UM_H" + head + "_L_portrait";
			
			if(classID == UnitClassID.Apothecary)
				return "NM_H" + head + "_N_portrait";
			
			return "NM_H" + head + "_N_portrait";
		}
		else if(curChapter == UnitChapter.FleshTearers)
		{
			if(classID == UnitClassID.Sergeant)
				return "FT_H" + head + "_S_portrait";
			
			if(classID == UnitClassID.Librarian)
				return "FT_H" + head + "_L_portrait";
			
			if(classID == UnitClassID.Apothecary)
				return "FT_H" + head + "_N_portrait";
			
			return "FT_H" + head + "_N_portrait";
		}
		else if(curChapter == UnitChapter.AngelsOfRedemption)
		{
			if(classID == UnitClassID.Sergeant)
				return "AR_H" + head + "_S_portrait";
			
			if(classID == UnitClassID.Librarian)
				return "AR_H" + head + "_L_portrait";
			
			if(classID == UnitClassID.Apothecary)
				return "AR_H" + head + "_N_portrait";
			
			return "AR_H" + head + "_N_portrait";
		}
		
		
		// Chapters without a branch, such as None, end here and get an empty string.
		Debug.LW("Chapter not implemented");
		return string.Empty;
	}
	
	

	/// <summary>
	/// The index equals the level, so the table covers levels 0 to 10.
	/// </summary>
	private static string[] romanNumerals = new string[]
	{
		"0", "I", "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X"
	};
	/// <summary>
	/// Indexes the table directly, so a level below 0 or above 10 throws IndexOutOfRangeException;
	/// level 4 returns IV.
	/// </summary>
	public static string GetTerminatorLevelText(int currentLevel)
	{
		return romanNumerals[currentLevel];
	}
	
	/// <summary>
	/// Linear in level: level 3 needs 750.
	/// </summary>
	public static int GetMaxXpAmount(int currentLevel)
	{
		return (((currentLevel)) * 250);
	}
	
	/// <summary>
	/// Doubles with each level: level 1 gives 1 and level 3 gives 4. Level 0 gives 0.5 from Pow,
	/// which the cast truncates to 0.
	/// </summary>
	public static int GetSkillPointAmount(int currentSkillLevel)
	{
		return (int)UnityEngine.Mathf.Pow(2, currentSkillLevel-1);
	}
	
	/// <summary>
	/// Chapters not listed, including SpaceWolves and None, fall through to the spacewolves banner.
	/// </summary>
	public static string GetChapterSprite(UnitChapter chapter)
	{
		if(chapter == UnitChapter.Ultramarines)
			return "character_banner_ultramarines";
		else if(chapter == UnitChapter.BloodAngels)
			return "character_banner_bloodangels";
		else if(chapter == UnitChapter.ImperialFists)
			return "character_banner_imperialfists";
		else if(chapter == UnitChapter.Salamanders)
			return "character_banner_salamander";	
		else if(chapter == UnitChapter.DarkAngels)
			return "character_banner_darkangels";	
		else if(chapter == UnitChapter.CrimsonFists)
			return "character_banner_crimsonfists";
		else if(chapter == UnitChapter.NovaMarines)
			return "character_banner_novamarines";
		else if(chapter == UnitChapter.FleshTearers)
			return "character_banner_fleshtearers";	
		else if(chapter == UnitChapter.AngelsOfRedemption)
			return "character_banner_angelsofredemption";		
		
		
		return "character_banner_spacewolves";
	}
}

/*
 * Reads an XML config for country codes, a name-thesaurus prefix and male and female icon folders,
 * then serves unit names and portrait textures from them. The constructor reads the config once
 * and passes the prefix and countries to the name generator, and Instance creates one shared
 * object on first access. Name requests go straight to the name generator. Both icon methods build
 * a path from the gender folder plus the country code and load every texture in it through
 * Resources.
 */
using System.Collections.Generic;
using System.Xml;
using GarroTix.Core;
using UnityEngine;

namespace GarroTix.NetworkedCombatSystem
{
	public class UnitGenerator
	{
		private static UnitGenerator instance;

		private NameGenerator nameGenerator;

		// holds the countries known to generator: country id, country code
		private Dictionary<string,string> countries;

		private string maleIconFolder;

		private string femaleIconFolder;

		public UnitGenerator() 
		{
			nameGenerator = new NameGenerator();
			countries = new Dictionary<string,string>();
			Initialize();
		}

		public static UnitGenerator Instance 
		{		
			get {
				// The object is created on first access with no locking, so the config is read
				// when Instance is first used rather than at startup.
				if (instance == null) 
				{
					instance = new UnitGenerator();
				}
				return instance;
			}
		}

		private void Initialize()
		{
			// load unit generator config
			XmlDocument config = Storage.LoadXmlResource(Configuration.RESOURCE_BASE_PATH + Configuration.UNITGENERATOR_CONFIG_FILE);
			if (config == null)
			{
				Debug.LogError("Unit Generator: Cannot load config data xml");
				// Returning here leaves countries empty, both icon folders null and the name
				// generator uninitialized.
				return;
			}
			
			// load supported countries
			XmlNodeList countryNodes = config.DocumentElement.SelectNodes("//Country");
			Logging.Log(LogLevel.INFO, "Unit Generator: Loading country count:" + countryNodes.Count);
			foreach (XmlNode countryNode in countryNodes)
			{
				string id = countryNode.Attributes["id"].InnerText;
				string code = countryNode.InnerText;
				Logging.Log(LogLevel.INFO, "Unit Generator: found " + id + code);

				// Dictionary.Add throws on a repeated key, so every Country id in the config must
				// be unique.
				countries.Add(id, code);
			}

			string nameThesaurusPrefix = config.DocumentElement.SelectSingleNode("//NameFilenamePrefix").InnerText;
			maleIconFolder = config.DocumentElement.SelectSingleNode("//MaleCharacterIconFolder").InnerText;
			femaleIconFolder = config.DocumentElement.SelectSingleNode("//FemaleCharacterIconFolder").InnerText;

			// init name generator
			nameGenerator.Initialize(nameThesaurusPrefix, countries);
		}

		// generate new unit
		// input: country code GB|DE, gender, list of already created unit names (currently used in scene)
		// output: unit name
		public string GenerateUnit(string countryCode, Gender gender, List<string> usedNames)
		{
			return nameGenerator.GetRandomNameByCountryCodeAndGender(countryCode, gender, usedNames);
		}

		public Texture2D GetRandomUnitIcon(string countryCode, Gender gender)
		{
			string iconFolder = "";
			// Any gender other than Female uses the male folder, so Female with GB gives
			// femaleIconFolder/GB.
			if (gender == Gender.Female)
			{
				iconFolder = femaleIconFolder + "/" + countryCode;
			}
			else
			{
				iconFolder = maleIconFolder + "/" + countryCode;
			}

			// Load icon by random name
			Object[] icons = Resources.LoadAll(iconFolder, typeof(Texture2D));
			if (icons == null || icons.Length == 0)
			{
				Logging.Log(LogLevel.ERROR, "UnitGenerator: Icon folder empty trying to load random icon: " + iconFolder);
				return null;
			}

			// Random.Range with int arguments excludes the upper bound, so with 3 icons the index
			// is 0, 1 or 2.
			return (Texture2D)icons[UnityEngine.Random.Range(0, icons.Length)];
		}

		public Texture2D GetUnitIcon(string countryCode, Gender gender, string iconName)
		{
			string iconFolder = "";
			if (gender == Gender.Female)
			{
				iconFolder = femaleIconFolder + "/" + countryCode;
			}
			else
			{
				iconFolder = maleIconFolder + "/" + countryCode;
			}

			// Load icons from folder
			Object[] icons = Resources.LoadAll(iconFolder, typeof(Texture2D));
			if (icons == null || icons.Length == 0)
			{
				Logging.Log(LogLevel.ERROR, "UnitGenerator: Icon folder empty trying to load icon: " + iconFolder);
				return null;
			}

			// Returns the first texture whose name matches iconName exactly, case included. With
			// no match it returns null, the same as for an empty folder.
			foreach(Object icon in icons)
			{
				if (icon.name.Equals(iconName))
				{
					return (Texture2D)icon;
				}
			}
			return null;
		}
	}
}

using System;
using System.Xml;

using GarroTix.Core;

namespace GarroTix.NetworkedCombatSystem.Model
{
	/// <summary>
	/// The level (mission) file being played, Data/Levels/&lt;level name&gt;.xml as the editor
	/// saves it: &lt;level&gt; with the Scene, the tiles (&lt;t id pos b w0..w3&gt; with MetaObjects),
	/// the Model objects (zones, triggers, ladders, objects, bridges), SpecialEntityValues, Info and
	/// Settings/Squads/Squad with the marine units.
	/// </summary>
	public class LevelStorage
	{
		public static readonly string LevelsPath = "Data/Levels/";

		private static LevelStorage instance;

		private XmlDocument document;
		private string levelName = string.Empty;

		public static LevelStorage Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new LevelStorage();
				}
				return instance;
			}
		}

		public string LevelName
		{
			get { return levelName; }
		}

		/// <summary>
		/// Reads the level file; false when there is none.
		/// </summary>
		public bool LoadData(string levelName)
		{
			this.levelName = levelName;
			document = Storage.LoadXmlResource(LevelsPath + levelName);
			return document != null;
		}

		/// <summary>
		/// Builds the model's grid from the tiles: a listed tile is playable unless its "b" (blocked)
		/// flag is set, takes its walls (w0 North, w1 East, w2 South, w3 West, as "Type_Direction")
		/// and its meta objects. Unlisted tiles stay blocked.
		/// </summary>
		public void UpdateModel(SHModel model)
		{
			XmlNode tilesNode = document.SelectSingleNode("level/tiles");
			int m = XmlHelper.GetAttribute<int>(tilesNode, "m");
			int n = XmlHelper.GetAttribute<int>(tilesNode, "n");
			model.Grid = new GridModel();
			model.Grid.Init(m, n, typeof(SHTileModel));
			bool blockedByDefault = XmlHelper.GetAttribute(tilesNode, "blockedByDefault", false);
			foreach (SHTileModel tile in model.Grid.Tiles)
			{
				tile.IsGame = !blockedByDefault;
			}

			foreach (XmlNode tileNode in tilesNode.SelectNodes("t"))
			{
				SHTileModel tile = model.GetTile(XmlHelper.GetAttribute<int>(tileNode, "id"));
				if (tile == null)
				{
					continue;
				}
				tile.IsGame = !XmlHelper.GetAttribute(tileNode, "b", false);
				tile.IsAirDuct = XmlHelper.GetAttribute(tileNode, "airDuct", false);
				tile.Floor = XmlHelper.GetAttribute(tileNode, "floorIndex", 0);
				for (int i = 0; i < 4; i++)
				{
					string wall = XmlHelper.GetAttribute(tileNode, "w" + i, string.Empty);
					if (wall != string.Empty)
					{
						tile.Walls[i].FromSerializedString(wall);
					}
				}

				XmlNode metaObjects = tileNode[MetaObjectsContainer.MetaObjectsNodeName];
				if (metaObjects != null && metaObjects.SelectNodes("./Meta").Count > 0)
				{
					tile.Meta.MetaObjectsFromXml(metaObjects);
				}
			}
		}

		/// <summary>
		/// The zones, triggers, ladders and objects of the mission control system.
		/// </summary>
		public void CreateSceneModelData(SHModel model)
		{
			SceneLoader.InitSceneModelData(model, document);
		}

		/// <summary>
		/// The state objects (bridges); run once the grid and its obstructions exist.
		/// </summary>
		public void CreateLevelObjectsData(SHModel model)
		{
			SceneLoader.LoadModelObjectsData(model, document);
		}

		/// <summary>
		/// The level's marine squads, each with its Unit nodes.
		/// </summary>
		public XmlNodeList GetSquads()
		{
			return document.SelectNodes("level/Settings/Squads/Squad");
		}

		/// <summary>
		/// How many marine squads the mission fields, read from its level file; 0 when the file is
		/// missing. Every chapter fields the same squads.
		/// </summary>
		public static int GetSquadCount(string missionKey, UnitChapter chapter)
		{
			XmlDocument doc = Storage.LoadXmlResource(LevelsPath + missionKey);
			if (doc == null)
			{
				Debug.LogError("Level not found for the mission " + missionKey + " (chapter " + chapter + ")");
				return 0;
			}
			return doc.SelectNodes("level/Settings/Squads/Squad").Count;
		}
	}
}

/*
 * Wraps one slot's game payload as a GameData XML element stamped with last-loaded and last-saved
 * times. Writing pulls the payload from the controller, and reading keeps the element's markup for
 * the controller's Load.
 */
using System;
using System.Xml;
using GarroTix.Core;
using System.Globalization;

namespace GarroTix.SaveGameSystem {
	public class GameDataWrapper {

		private DateTime lastLoadedDate;

		private DateTime lastSavedDate;

		private string data;
	
		public GameDataWrapper() {}

		public XmlElement ToXml(XmlDocument doc) {
			XmlElement gameData = doc.CreateElement("GameData");
			gameData.SetAttribute("lastLoaded", lastLoadedDate.ToString(CultureInfo.InvariantCulture));
			gameData.SetAttribute("lastSaved", lastSavedDate.ToString(CultureInfo.InvariantCulture));
			return gameData;			
		}
		/// <summary>
		/// isCreate picks controller.New over Save. The returned string becomes InnerXml, so it
		/// must parse as XML content.
		/// </summary>
		public XmlElement ToXml(XmlDocument doc, ISaveGameController controller, bool isCreate) {
			lastSavedDate = DateTime.Now;
			
			XmlElement gameData = doc.CreateElement("GameData");
			gameData.SetAttribute("lastLoaded", lastLoadedDate.ToString(CultureInfo.InvariantCulture));
			gameData.SetAttribute("lastSaved", lastSavedDate.ToString(CultureInfo.InvariantCulture));

			// game data
			if(isCreate) {
				data = controller.New();
				gameData.InnerXml = data;
			} else {
				data = controller.Save();
				gameData.InnerXml = data;
			}

			return gameData;			
		}
 
		public static GameDataWrapper FromXml(XmlElement xml) {
			GameDataWrapper wrapper = new GameDataWrapper();
			
			// The load time is the moment of reading; the file's lastLoaded attribute is not read
			// back.
			wrapper.lastLoadedDate = DateTime.Now;
			wrapper.lastSavedDate = DataHelper.ParseDate(xml.Attributes["lastSaved"].InnerText);
			// OuterXml keeps the GameData element itself, attributes included.
			wrapper.data = xml.OuterXml;

			return wrapper;
		}

		public string Data
		{
			get{ return data; }
		}
	}
	
}

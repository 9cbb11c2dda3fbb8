/*
 * Holds one save slot's bookkeeping: its number, whether it is empty, its created and
 * last-accessed times, and the GameDataWrapper for its payload. ToXml writes these as a MetaData
 * element with invariant-culture text. FromXml reads them back and pairs them with a
 * GameDataWrapper parsed separately. GameDataUpdated and Reset move the slot between empty and
 * filled.
 */
using System;
using System.Xml;
using System.Globalization;
using GarroTix.Core;

namespace GarroTix.SaveGameSystem {
	public class MetaDataWrapper {

		private int slotNumber;
		private DateTime createdDate;
		private DateTime lastAccessedDate;
		
		private bool isEmpty = false;
		
		private GameDataWrapper gameData;

		/// <summary>
		/// Only FromXml uses this, and it fills every field itself.
		/// </summary>
		private MetaDataWrapper() {}
		
		/// <summary>
		/// A new slot starts empty with default dates, which CreateEmptySaveFile writes out as they
		/// are.
		/// </summary>
		public MetaDataWrapper(int slotNumber) {
			this.slotNumber = slotNumber;
			gameData = new GameDataWrapper();
			
			isEmpty = true;
		}

		public XmlElement ToXml(XmlDocument doc) {
			XmlElement metaData = doc.CreateElement("MetaData");
			
			XmlElement numNode = doc.CreateElement("Num");
			numNode.InnerText = slotNumber.ToString(CultureInfo.InvariantCulture);
			metaData.AppendChild(numNode);
			
			XmlElement isEmptyNode = doc.CreateElement("IsEmpty");
			// The text is True or False, which Boolean.Parse in FromXml reads back.
			isEmptyNode.InnerText = isEmpty.ToString(CultureInfo.InvariantCulture);
			metaData.AppendChild(isEmptyNode);
			
			XmlElement createdDateNode = doc.CreateElement("CreatedDate");
			createdDateNode.InnerText = createdDate.ToString(CultureInfo.InvariantCulture);
			metaData.AppendChild(createdDateNode);
			
			XmlElement lastAccessDateNode = doc.CreateElement("LastAccessedDate");
			lastAccessDateNode.InnerText = lastAccessedDate.ToString(CultureInfo.InvariantCulture);
			metaData.AppendChild(lastAccessDateNode);
			

			return metaData;
		}

		public static MetaDataWrapper FromXml(XmlElement xml, GameDataWrapper gameData) {
			MetaDataWrapper wrapper = new MetaDataWrapper();
			wrapper.slotNumber = DataHelper.ParseInt(xml["Num"].InnerText);
			wrapper.isEmpty = Boolean.Parse(xml["IsEmpty"].InnerText);
			wrapper.createdDate = DataHelper.ParseDate(xml["CreatedDate"].InnerText);
			wrapper.lastAccessedDate = DataHelper.ParseDate(xml["LastAccessedDate"].InnerText);
			
			wrapper.gameData = gameData;
			return wrapper;
		}
		
		public int SlotNumber {
			get { return slotNumber; }
		}
		
		public bool IsEmpty {
			get { return isEmpty; }
		}
		
		public GameDataWrapper GameData {
			get{ return gameData; }
			set	{ gameData = value; }
		}
		
		/// <summary>
		/// The first update after empty sets createdDate and lastAccessedDate to the same instant;
		/// later updates move only lastAccessedDate.
		/// </summary>
		public void GameDataUpdated() {
			if(IsEmpty) {
				isEmpty = false;
				createdDate = lastAccessedDate = DateTime.Now;
			} else {
				lastAccessedDate = DateTime.Now;
			}
		}

		/// <summary>
		/// Only the flag changes; the dates and game data stay until the next write.
		/// </summary>
		public void Reset() {
			isEmpty = true;
		}
		
		public DateTime LastAccess { get{ return lastAccessedDate; } }
	}

}

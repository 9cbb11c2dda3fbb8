/*
 * Keeps three save slots in one file under a folder chosen by platform and acronym, mirrored in
 * memory as MetaDataWrapper objects keyed by slot number. Init must run first: it gives the slot
 * count to the controller, creates an empty file if none exists and reads it. CreateNew, Delete,
 * Load and Save each update the in-memory slot, rewrite that slot's element, back up the existing
 * .ft file, write, and reread the whole file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using System.Globalization;
using GarroTix.Core;


namespace GarroTix.SaveGameSystem {
	public class SaveGameSystem {

		private ISaveGameController saveGameController;		
	
		private Dictionary<int, MetaDataWrapper> saveSlots;		
		
		/// <summary>
		/// Written to totalSlots and passed to the controller; slots are numbered 1 to NUMSLOTS.
		/// </summary>
		private readonly int NUMSLOTS = 3;
		

		/// <summary>
		/// -1 means nothing is selected. Load() and Save() index saveSlots with it, so calling them
		/// before SelectForLoad or Load(int) throws KeyNotFoundException.
		/// </summary>
		private int selectedSlotForLoad = -1;
		
		private string gameAcronym = "TOBECHANGED";
		
		public string GameAcronym {
			get{ return gameAcronym; }
			set{ gameAcronym = value; }
		}

		public SaveGameSystem() {}
		private static SaveGameSystem instance = new SaveGameSystem();
		public static SaveGameSystem Instance
		{
			get{ return instance; }
		}
		
		/// <summary>
		/// Removes both forms of the main file, while the backup and in-memory slots stay.
		/// File.Delete does not throw for a missing file.
		/// </summary>
		public void ClearSaveState() {
			string mainPathName = GetSaveFilePath();
			File.Delete(mainPathName + ".xml");
			File.Delete(mainPathName + ".ft");
		}
		
		public DirectoryInfo GetSaveDirectory()
		{
			string path = "";
			// Desktop platforms use the application-data folder, iOS uses persistentDataPath, and
			// any other platform throws. The acronym is read from Instance, not from this object.
			if(Application.platform == RuntimePlatform.WindowsEditor ||
					Application.platform == RuntimePlatform.WindowsPlayer ||
					Application.platform == RuntimePlatform.WindowsWebPlayer ||
					Application.platform == RuntimePlatform.OSXEditor ||
					Application.platform == RuntimePlatform.OSXPlayer ||
					Application.platform == RuntimePlatform.OSXWebPlayer ||
					Application.platform == RuntimePlatform.OSXDashboardPlayer ||
					Application.platform == RuntimePlatform.LinuxPlayer) {
				path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)+"/Example Studio/" + Instance.gameAcronym;
				
				
			} else if(Application.platform == RuntimePlatform.IPhonePlayer) {
				path = Application.persistentDataPath + "/ExampleStudio/" + Instance.gameAcronym;
			} else {
				throw new Exception("The platform is not supported: " + Application.platform);
			}
			if (!Directory.Exists(path)) {
				Directory.CreateDirectory(path);
			}
		
			DirectoryInfo dirInfo = new DirectoryInfo(path);
			
			return dirInfo;
		}
		
		private string GetSaveFilePath()
		{
			DirectoryInfo info = GetSaveDirectory();
			string path = info.FullName + "/Slots";
			return path;
		}
		
		private string GetBackupFilePath()
		{
			DirectoryInfo info = GetSaveDirectory();
			string path = info.FullName + "/Slots.bk";
			return path;

		}
		
		private bool isInitialized = false;
	
		/// <summary>
		/// A second call returns at once, so a later controller or acronym is ignored. The acronym
		/// is set before any path is built because every path includes it.
		/// </summary>
		public void Init(ISaveGameController controller, String gameAcronym) {
		
			if (isInitialized) { return; }
			isInitialized = true;
			GameAcronym = gameAcronym;
		
			this.saveGameController = controller;
			saveGameController.Init(NUMSLOTS);
				
			// create the initial empty file if it doesnt exist
			if(Configuration.USE_ENCRYPTED_SAVE) {
				if(!File.Exists(GetSaveFilePath() + ".xml") && !File.Exists(GetSaveFilePath() + ".ft")) {
					CreateEmptySaveFile();
				}
			} else {
				if(!File.Exists(GetSaveFilePath() + ".xml")) {
					CreateEmptySaveFile();
				}
			}
			ReadSaveFile();
		}
		
		private void CreateEmptySaveFile() {
			
			XmlDocument doc = new XmlDocument();
			XmlNode docNode = doc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
			doc.AppendChild(docNode);
			
			// create the root node
			XmlElement rootNode = doc.CreateElement("SaveSlots");
			rootNode.SetAttribute("totalSlots", NUMSLOTS.ToString(CultureInfo.InvariantCulture));
			doc.AppendChild(rootNode);

			// create the slot entries
			for (int i = 1; i <= NUMSLOTS; i++) {
				
				XmlElement slotNode = doc.CreateElement("Slot");

				MetaDataWrapper slot = new MetaDataWrapper(i);
				slotNode.AppendChild(slot.ToXml(doc));
				GameDataWrapper gameData = new GameDataWrapper();
				slotNode.AppendChild(gameData.ToXml(doc));
				
				rootNode.AppendChild(slotNode);
			}
			
			CryptoHelper.Instance.Save(doc, GetSaveFilePath());
		}
		
		
		/// <summary>
		/// If the main file cannot be read, it is kept as .err, the backup is copied over it and
		/// read again. A second failure is only logged, so saveSlots may be left empty or partly
		/// filled.
		/// </summary>
		private void ReadSaveFile() {
			
			bool needToRestoreFromBackup = false;
			
			try {
				ReadSaveFileOriginal();
				
			} catch(Exception ex) {
				Debug.LogError("Error loading Slots file ! " + ex.Message+" "+ex.StackTrace);
				Logging.Log(LogLevel.WARN ,"Trying to load backup file");
				
				needToRestoreFromBackup = true;
			}
			
			if(needToRestoreFromBackup) {
				try {
					RestoreFromBackup();
					ReadSaveFileOriginal();
					
				} catch (Exception ex2){
					Debug.LogError("FATAL ERROR: cannot load backup file. " + ex2.Message+" "+ex2.StackTrace);
				}
			}
		}
		
		private void ReadSaveFileOriginal() {
			// Rebuilt from scratch on each read, so an exception partway through leaves only the
			// slots read so far.
			saveSlots = new Dictionary<int, MetaDataWrapper>();

			XmlDocument doc = CryptoHelper.Instance.Load(GetSaveFilePath());
			
			XmlElement rootNode = doc.DocumentElement;
			
			int totalslots = DataHelper.ParseInt(rootNode.Attributes["totalSlots"].InnerText);
			if (NUMSLOTS != totalslots) {
				Debug.LogError("Save slot file contains different num of slots than defined in save game system:" + totalslots + "!=" + NUMSLOTS);
			}
			
			XmlNodeList nodeList = rootNode.SelectNodes("Slot");
			foreach (XmlNode slot in nodeList) {
				// game data
				XmlElement gameDataXml = slot["GameData"];
				GameDataWrapper saveState = GameDataWrapper.FromXml(gameDataXml);

				// meta data
				XmlElement metaDataXml = slot["MetaData"];
				MetaDataWrapper slotdata = MetaDataWrapper.FromXml(metaDataXml, saveState);
				// Add throws on a duplicate slot number, and ReadSaveFile then treats the read as
				// failed.
				saveSlots.Add(slotdata.SlotNumber, slotdata);
			}
		}
		
		private void Save(int changedSlotNum, bool onlyUpdateMetaData, bool isCreate) {
			XmlDocument doc = CryptoHelper.Instance.Load(GetSaveFilePath());
			
			XmlElement rootNode = doc.DocumentElement; 
			
			// loop over all of the children to find the specific one that needs to get updated and then replace it with the current on
			XmlNodeList nodeList = rootNode.SelectNodes("Slot");
			foreach (XmlNode slotNode in nodeList) {
				
				XmlElement metaData = slotNode["MetaData"];
				// The match is by text, e.g. slot 2 matches a Num of "2".
				if (metaData["Num"].InnerText == changedSlotNum.ToString(CultureInfo.InvariantCulture)) {
					
					XmlElement newnode = doc.CreateElement("Slot");
					newnode.AppendChild(saveSlots[changedSlotNum].ToXml(doc));
					if (onlyUpdateMetaData) { // special case for when game controller is loading, then we keep the existing game data
						newnode.AppendChild(slotNode["GameData"]);
					}
					else {
						newnode.AppendChild(saveSlots[changedSlotNum].GameData.ToXml(doc, saveGameController, isCreate));
					}
					rootNode.ReplaceChild(newnode, slotNode);
				}
			}
						
			// A failed backup skips the write, and the reread below then replaces the in-memory
			// change with the file's contents.
			bool okToSave = MakeBackup();
			
			if(okToSave) {
				try {
					CryptoHelper.Instance.Save(doc, GetSaveFilePath());
				} catch (Exception ex) {
					Debug.LogError("Exception saving the Slots file!: " + ex.Message+" "+ex.StackTrace);
				}
			}
			// Every MetaDataWrapper is replaced here, so objects returned earlier by GetSlot no
			// longer reflect the file.
			ReadSaveFile();
		}
		
		// We always want to have the last valid save in our backup
		// therefore we will make a new copy of the save file as a backup, before we save the actual file.

		private bool MakeBackup() {
			// Only the .ft form is copied. With no .ft file, saving goes ahead without a backup.
			string saveFile = GetSaveFilePath() + ".ft";
			if(!File.Exists(saveFile)) {
				// no need to backup a non existing file
				Logging.Log(LogLevel.WARN ,"Original Slots file does not exist yet. Not making any backup.");
				return true;
			}
			try {
				File.Copy(saveFile, GetBackupFilePath(), true);
				
			} catch (Exception ex) {
				Debug.LogError("Exception making backup Slots file ! " + ex.Message+" "+ex.StackTrace);
				return false;
			}
			return true;
		}
		
		private void RestoreFromBackup() {
			
			string mainFile = GetSaveFilePath() + ".ft";
			string errorFile = GetSaveFilePath() + ".err";
			string backupFile = GetBackupFilePath();
			
			// A missing backup throws, which ReadSaveFile logs as fatal. The .err copy may fail
			// without stopping the restore, but a failed copy over the main file reaches the same
			// catch.
			if(!File.Exists(backupFile)) {
				throw new Exception("Backup file does not exist !");
			}
			try {
				File.Copy(mainFile, errorFile, true);
			} catch (Exception ex) {
				Debug.LogError("Cannot make a rserve copy of the corrupted slots file. " + ex.Message+" "+ex.StackTrace);
			}
			File.Copy(backupFile, mainFile, true);
		}

		public MetaDataWrapper GetSlot(int slotNum)	{
			return saveSlots[slotNum]; 
		}

		/// <summary>
		/// Marks the slot as filled and asks the controller's New for its initial data.
		/// </summary>
		public void CreateNew(int slotNum) {
			saveSlots[slotNum].GameDataUpdated();
			Save(slotNum, false, true);
		}

		public void Delete(int slotNum) {
			MetaDataWrapper slot = saveSlots[slotNum];
			slot.Reset();
			// Reset only changes isEmpty, so the controller's Save still supplies data for this
			// slot.
			Save(slotNum, false, false);
		}

		public void SelectForLoad(int slotNum) {
			selectedSlotForLoad = slotNum;
		}
		
		/// <summary>
		/// The controller receives the stored GameData markup. Only metadata is then rewritten, and
		/// lastAccessedDate is not updated here.
		/// </summary>
		public void Load() {
			MetaDataWrapper slot = saveSlots[selectedSlotForLoad];
			saveGameController.Load(slot.GameData.Data);
			Save(selectedSlotForLoad, true, false);
		}
		
		public void Load(int slotNum) {
			selectedSlotForLoad = slotNum;
			Load();
		}


		/// <summary>
		/// Stamps the access time and stores the controller's current data in the selected slot.
		/// </summary>
		public void Save() {
			saveSlots[selectedSlotForLoad].GameDataUpdated();
			Save(selectedSlotForLoad, false, false);
		}
	}
}

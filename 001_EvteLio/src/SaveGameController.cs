using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;
using GarroTix.NetworkedCombatSystem.Model;
using EvteLio.SpaceHulk.GUI;
using EvteLio.SpaceHulk.Serialization;

/// <summary>
/// Campaign saves. Each slot is two files in the Saves folder of the player's data: the world
/// model (slot_&lt;id&gt;.sav) and a small XML file with what the save lists show
/// (slot_&lt;id&gt;.xml). Manual saves use ids from 1 up, hotseat games one slot per hotseat
/// button from P2PSlotIdBase on, and the autosave and quicksave have fixed negative ids.
/// </summary>
public class SaveGameController
{
    private const int AutoSaveSlotId = -100;
    private const int QuickSaveSlotId = -200;
    private const int P2PSlotIdBase = 1000;

    private static SaveGameController instance;

    public static SaveGameController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new SaveGameController();
            }
            return instance;
        }
    }

    /// <summary>
    /// Slot id of the hotseat game shown on the given button (1-based).
    /// </summary>
    public static int GetP2PSlotId(int buttonId)
    {
        return P2PSlotIdBase + buttonId;
    }

    public static int GetP2PButtonId(int slotId)
    {
        return slotId - P2PSlotIdBase;
    }

    private static string SaveFolder
    {
        get
        {
            string path = Path.Combine(Application.persistentDataPath, "Saves");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }
    }

    private static string ModelPath(int slotId)
    {
        return Path.Combine(SaveFolder, "slot_" + slotId.ToString(CultureInfo.InvariantCulture) + ".sav");
    }

    private static string InfoPath(int slotId)
    {
        return Path.Combine(SaveFolder, "slot_" + slotId.ToString(CultureInfo.InvariantCulture) + ".xml");
    }

    /// <summary>
    /// Every save of the game type, the autosave and quicksave included, latest first.
    /// </summary>
    public List<SaveSlot> GetSlotsAll(GameType gameType)
    {
        List<SaveSlot> slots = new List<SaveSlot>();
        foreach (string file in Directory.GetFiles(SaveFolder, "slot_*.xml"))
        {
            SaveSlot slot = ReadSlot(file);
            if (slot != null && slot.GameType == gameType && File.Exists(ModelPath(slot.SlotId)))
            {
                slots.Add(slot);
            }
        }
        slots.Sort((a, b) => b.Timestamp.CompareTo(a.Timestamp));
        return slots;
    }

    /// <summary>
    /// The saves of the game type that the player made, without autosave and quicksave, latest
    /// first.
    /// </summary>
    public List<SaveSlot> GetSlots(GameType gameType)
    {
        List<SaveSlot> slots = GetSlotsAll(gameType);
        slots.RemoveAll(slot => slot.SlotId == AutoSaveSlotId || slot.SlotId == QuickSaveSlotId);
        return slots;
    }

    /// <summary>
    /// The save in the slot, or null when the slot is empty.
    /// </summary>
    public SaveSlot GetSlot(int slotId)
    {
        if (!File.Exists(InfoPath(slotId)) || !File.Exists(ModelPath(slotId)))
        {
            return null;
        }
        return ReadSlot(InfoPath(slotId));
    }

    public SaveSlot GetAutoSaveSlot()
    {
        return GetSlot(AutoSaveSlotId);
    }

    public SaveSlot GetQuickSaveSlot()
    {
        return GetSlot(QuickSaveSlotId);
    }

    /// <summary>
    /// Saves the world model into the slot. A slot id of -1 takes the next free manual slot.
    /// </summary>
    public void SaveGame(int slotId, string slotName)
    {
        if (slotId == -1)
        {
            slotId = 1;
            foreach (SaveSlot existing in GetSlots(CurrentGameType()))
            {
                slotId = Math.Max(slotId, existing.SlotId + 1);
            }
        }

        WorldModel world = WorldModel.Instance;
        SHSerializer.SaveModelToFile(world, ModelPath(slotId));

        SaveSlot slot = new SaveSlot();
        slot.SlotId = slotId;
        slot.SlotName = slotName;
        slot.Timestamp = DateTime.Now;
        slot.GameType = CurrentGameType();
        slot.GameDifficulty = world.GameDifficulty;
        slot.Chapter = world.Chapter;
        if (world.CurrentCampaignHasBeenSelected() && world.CurrentCampaign.InGameMission != null)
        {
            slot.InMission = true;
            slot.MissionKey = world.CurrentCampaign.InGameMission.Data.MissionKey;
        }
        else if (world.SHModel != null)
        {
            // a game started without a campaign (hotseat): the mission is the running model's level
            slot.InMission = true;
            slot.MissionKey = world.SHModel.LevelName;
        }
        else
        {
            slot.MissionKey = string.Empty;
        }
        slot.SodProgress = CampaignProgress(world, WorldModel.CampaignKeySOD);
        slot.FojProgress = CampaignProgress(world, WorldModel.CampaignKeyFOJ);
        slot.OmahProgress = CampaignProgress(world, WorldModel.CampaignKeyOMAH);
        slot.BSProgress = CampaignProgress(world, WorldModel.CampaignKeyBS);
        slot.ATAProgress = CampaignProgress(world, WorldModel.CampaignKeyATA);
        slot.BOSProgress = CampaignProgress(world, WorldModel.CampaignKeyBOS);
        WriteSlot(slot);
    }

    /// <summary>
    /// Autosave of the running game; a hotseat game saves into its own slot.
    /// </summary>
    public void AutoSave()
    {
        if (CurrentGameType() == GameType.P2P)
        {
            SaveGame(GetP2PSlotId(WorldModel.Instance.SHModel.SlotNum), "Hotseat");
        }
        else
        {
            SaveGame(AutoSaveSlotId, "Autosave");
        }
    }

    public void QuickSave()
    {
        SaveGame(QuickSaveSlotId, "Quicksave");
    }

    public void DeleteSlot(int slotId)
    {
        File.Delete(ModelPath(slotId));
        File.Delete(InfoPath(slotId));
    }

    /// <summary>
    /// Reads a saved world model without making it the current one.
    /// </summary>
    public WorldModel LoadWorldModel(int slotId)
    {
        return SHSerializer.LoadWorldModelFromFileAndReturn(ModelPath(slotId));
    }

    /// <summary>
    /// Makes the saved world model the current one. A game saved in a mission continues in the
    /// game scene; any other save opens the campaign screen of the main menu, in a main menu scene
    /// loaded afresh when it comes from a mission or from the campaign screen's Escape menu.
    /// </summary>
    public void LoadGame(int slotId)
    {
        SHSerializer.LoadWorldModelFromFile(ModelPath(slotId));

        if (WorldModel.Instance.SHModel != null)
        {
            GameStartData.StartGameType = WorldModel.Instance.SHModel.CurrentGameType;
            GameStartData.LevelName = WorldModel.Instance.SHModel.LevelName;
            Scenes.LoadLevelWithEmpty(Scenes.Game);
        }
        else if (MainMenuController.Instance != null && (GameScreen.Instance == null || GameScreen.Instance.State == ScreenStates.Out))
        {
            MainMenuController.Instance.GoToGameScreen();
        }
        else
        {
            MainMenuController.StartGameScreen = true;
            Scenes.LoadLevelWithEmpty(Scenes.MainMenu);
        }
    }

    private static GameType CurrentGameType()
    {
        SHModel model = WorldModel.Instance.SHModel;
        return model != null ? model.CurrentGameType : GameType.Single;
    }

    private static int CampaignProgress(WorldModel world, string campaignKey)
    {
        CampaignModel campaign = world.GetCampaign(campaignKey);
        return campaign != null ? Mathf.RoundToInt(campaign.CampaignProgress() * 100f) : 0;
    }

    private static void WriteSlot(SaveSlot slot)
    {
        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("SaveSlot");
        root.SetAttribute("id", slot.SlotId.ToString(CultureInfo.InvariantCulture));
        root.SetAttribute("name", slot.SlotName);
        root.SetAttribute("timestamp", slot.Timestamp.ToString("o", CultureInfo.InvariantCulture));
        root.SetAttribute("gameType", slot.GameType.ToString());
        root.SetAttribute("difficulty", slot.GameDifficulty.ToString());
        root.SetAttribute("chapter", slot.Chapter.ToString());
        root.SetAttribute("inMission", slot.InMission.ToString());
        root.SetAttribute("mission", slot.MissionKey);
        root.SetAttribute("sod", slot.SodProgress.ToString(CultureInfo.InvariantCulture));
        root.SetAttribute("foj", slot.FojProgress.ToString(CultureInfo.InvariantCulture));
        root.SetAttribute("omah", slot.OmahProgress.ToString(CultureInfo.InvariantCulture));
        root.SetAttribute("bs", slot.BSProgress.ToString(CultureInfo.InvariantCulture));
        root.SetAttribute("ata", slot.ATAProgress.ToString(CultureInfo.InvariantCulture));
        root.SetAttribute("bos", slot.BOSProgress.ToString(CultureInfo.InvariantCulture));
        doc.AppendChild(root);
        doc.Save(InfoPath(slot.SlotId));
    }

    private static SaveSlot ReadSlot(string path)
    {
        try
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            SaveSlot slot = new SaveSlot();
            slot.SlotId = int.Parse(root.GetAttribute("id"), CultureInfo.InvariantCulture);
            slot.SlotName = root.GetAttribute("name");
            slot.Timestamp = DateTime.Parse(root.GetAttribute("timestamp"), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            slot.GameType = (GameType)Enum.Parse(typeof(GameType), root.GetAttribute("gameType"));
            slot.GameDifficulty = (GameDifficulty)Enum.Parse(typeof(GameDifficulty), root.GetAttribute("difficulty"));
            slot.Chapter = (UnitChapter)Enum.Parse(typeof(UnitChapter), root.GetAttribute("chapter"));
            slot.InMission = bool.Parse(root.GetAttribute("inMission"));
            slot.MissionKey = root.GetAttribute("mission");
            slot.SodProgress = int.Parse(root.GetAttribute("sod"), CultureInfo.InvariantCulture);
            slot.FojProgress = int.Parse(root.GetAttribute("foj"), CultureInfo.InvariantCulture);
            slot.OmahProgress = int.Parse(root.GetAttribute("omah"), CultureInfo.InvariantCulture);
            slot.BSProgress = int.Parse(root.GetAttribute("bs"), CultureInfo.InvariantCulture);
            slot.ATAProgress = int.Parse(root.GetAttribute("ata"), CultureInfo.InvariantCulture);
            slot.BOSProgress = int.Parse(root.GetAttribute("bos"), CultureInfo.InvariantCulture);
            return slot;
        }
        catch (Exception ex)
        {
            Debug.LogError("Cannot read save slot " + path + ": " + ex.Message);
            return null;
        }
    }
}

/*
 * Exercises achievements, campaign unlocks, save slots, the stored profile, multiplayer slot
 * replies and unit experience, all through the game's shared singletons, on a mission started by
 * Mission.Start. The static home folder is set as XDG_CONFIG_HOME before each test. The save
 * system is initialised only when its save directory has no Slots file yet. Dispose restores the
 * captured world instance, both chapters and Normal difficulty so that each test starts from the
 * same world. Tests that change unlocks, pack ownership or message subscribers undo those changes
 * in finally blocks, because the singletons outlive a single test.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using dk.evtelio.sh.data;
using EvteLio.SpaceHulk.Multiplayer;
using Game.Model.DLC;
using GarroTix.Achievements;
using GarroTix.NetworkedCombatSystem;
using GarroTix.NetworkedCombatSystem.Model;
using GarroTix.SaveGameSystem;
using Sfs2X.Entities.Data;
using Sfs2X.Protocol.Serialization;
using Xunit;

/// <summary>The meta-game jobs (achievements, campaigns, saves, multiplayer slots, unit XP) on a mission started as the
/// program starts it; the profile goes to a temp folder.</summary>
public class MetaJobsTests : IDisposable
{
    // one profile folder for these tests: the profile system is started once per process
    static readonly string home = Directory.CreateTempSubdirectory("meta-home").FullName;

    /// <summary>
    /// Both chapters are captured when the instance is built, before the test changes them, so
    /// Dispose can put them back.
    /// </summary>
    readonly UnitChapter chapter = SystemSettings.Instance.Chapter, worldChapter = WorldModel.Instance.Chapter;
    readonly WorldModel world = WorldModel.Instance;

    /// <summary>
    /// xUnit creates a new instance for each test, so this setup runs before every test.
    /// </summary>
    public MetaJobsTests()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
        Mission.Start();
        // Init runs only while no Slots.* file exists, so the first test in the process creates
        // the save files and later tests reuse them.
        if (!SaveGameSystem.Instance.GetSaveDirectory().GetFiles("Slots.*").Any())
            new SaveGameSystem().Init(new SHSaveGameController(), "SH");
    }

    public void Dispose()
    {
        // The save round trip and other tests replace WorldModel.Instance; restoring the captured
        // world keeps later tests on the same units.
        WorldModel.SetInstanceAfterLoad(world);
        world.Chapter = worldChapter;
        world.GameDifficulty = GameDifficulty.Normal;
        SystemSettings.Instance.Chapter = chapter;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
    }

    /// <summary>
    /// Returns the last unit of the given class. Last throws if the world has no such unit.
    /// </summary>
    static GeneratedUnit Marine(UnitClassID cls) { return WorldModel.Instance.Units.Last(u => u.PlayerUnit.ClassID == cls); }

    // neither a sergeant nor a heavy marine: their rank achievements are asserted below
    static GeneratedUnit Trooper() { return WorldModel.Instance.Units.Last(u => u.PlayerUnit.ClassID != UnitClassID.Sergeant && u.PlayerUnit.ClassID != UnitClassID.HeavyMarine); }

    static IAchievementTracker Tracker(string code) { return AchievementRepository.Instance.Achievements[code].Tracker; }

    /// <summary>
    /// Fails the test with the stat's name when the stat has no stored value; otherwise returns
    /// that value.
    /// </summary>
    static int StoredStat(string name)
    {
        int value;
        Assert.True(Steamworks.SteamInterface.Stats.GetStoredStat(name, out value), name + " not stored");
        return value;
    }

    [Fact]
    public void SergeantReachingRank2UnlocksItsAchievementAndTheStoreStat()
    {
        // Rank 2 comes at level 4, as the experience test shows, so this single call is expected
        // to complete the achievement at Gold.
        Marine(UnitClassID.Sergeant).SetLevel(4);

        IAchievementTracker tracker = Tracker("SergeantRank2");
        Assert.Equal(AchievementLevel.Gold, tracker.CalculateCurrentLevel());
        Assert.Equal(1f, tracker.GetPercentageComplete());
        Assert.Equal(1, StoredStat("SergeantRank2_STAT"));
        Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("ACH_SergeantRank2", 0));
    }

    [Fact]
    public void NoAchievementProgressOnCustomOrEasyDifficultyOrEasyOutsideAMission()
    {
        // every level-up from level 7 on is a rank 3 sergeant's
        GeneratedUnit sergeant = Marine(UnitClassID.Sergeant);
        // Each difficulty starts a single game first, so the level-up happens inside a mission.
        // Math.Max keeps the level rising: a sergeant below 7 goes to 7, then to 8.
        foreach (GameDifficulty difficulty in new[] { GameDifficulty.Custom, GameDifficulty.Easy })
        {
            WorldModel.Instance.GameDifficulty = difficulty;
            GameController.StartSingleGame("SinOfDamnation_SE/Mission 1");
            sergeant.SetLevel(Math.Max(7, sergeant.Level + 1));
        }
        // Clearing Combat.Model puts the last level-up outside any mission, with the difficulty
        // still Easy from the loop.
        Combat.Model = null;
        sergeant.ForceLvlUp();
        Assert.Equal(3, sergeant.Rank);

        // None of the three level-ups counts: the tracker stays at 0 and the stat is never
        // written.
        Assert.Equal(0, Tracker("SergeantRank3").CurrentValue);
        int value;
        Assert.False(Steamworks.SteamInterface.Stats.GetStat("SergeantRank3_STAT", out value));
    }

    [Fact]
    public void CampaignsLoadInOrderWithNextMissionsAndDefaultUnlocks()
    {
        MissionController missions = MissionController.Instance;

        Assert.Equal("Tutorial", missions.Campaigns[0].CampaignKey);
        Assert.Equal("SinOfDamnation_SE/Mission 2", missions.GetNextMission("SinOfDamnation_SE/Mission 1").MissionKey);
        Assert.Null(missions.GetNextMission("SinOfDamnation_SE/Mission 15"));
        Assert.True(missions.IsCampaignUnlocked("SinOfDamnation"));
        Assert.False(missions.IsCampaignUnlocked("BorrowedShield"));
        Assert.False(missions.IsCampaignUnlocked("NoSuchCampaign"));
        Assert.Equal(15, missions.GetMultiplayerMissions().Count);
        Assert.All(missions.GetMultiplayerMissions(), m => Assert.Equal("SinOfDamnation", m.Campaign.CampaignKey));
    }

    [Fact]
    public void DLCCampaignStaysLockedUntilTheStoreReportsThePackOwned()
    {
        // While the pack is not owned, the purchase check neither marks it used nor unlocks its
        // campaign.
        DLCSystem.Instance.HandleOuterDLCPurchase();
        Assert.False(DLCSystem.Instance.IsUsed(ATAPack.ID));
        Assert.False(MissionController.Instance.IsCampaignUnlocked("AshesToAshes"));

        // Ownership is shared state, so the finally block clears it, the DLC system and the unlock
        // entry.
        ManagedSteam.Apps.SetOwnedForTest(ATAPack.ID, true);
        try
        {
            DLCSystem.Instance.HandleOuterDLCPurchase();
            Assert.True(DLCSystem.Instance.IsUsed(ATAPack.ID));
            Assert.True(MissionController.Instance.IsCampaignUnlocked("AshesToAshes"));
            // Owning this pack unlocks AshesToAshes but not BringerOfSorrow.
            Assert.False(MissionController.Instance.IsCampaignUnlocked("BringerOfSorrow"));
        }
        finally
        {
            ManagedSteam.Apps.SetOwnedForTest(ATAPack.ID, false);
            DLCSystem.Instance.Clear();
            MissionController.Instance.CampaignUnlocks.Remove("AshesToAshes");
        }
    }

    [Fact]
    public void CampaignSaveSlotRoundTripsTheWorldModelAfterAFreshStart()
    {
        WorldModel saved = WorldModel.Instance;
        saved.Chapter = UnitChapter.SpaceWolves;
        // Trooper picks the last matching unit, so calling it again after the load compares the
        // same list position before and after.
        Trooper().Experience += 100;
        int xp = Trooper().Experience, units = saved.Units.Count;
        SaveGameController.Instance.SaveGame(-1, "Before the hulk");
        // The saved slot is found by its name among the single-player slots.
        SaveSlot slot = SaveGameController.Instance.GetSlots(GameType.Single).First(s => s.SlotName == "Before the hulk");

        // Installing an empty WorldModel first shows that the chapter, units and XP come from the
        // load and not from the old instance.
        WorldModel.SetInstanceAfterLoad(new WorldModel());
        SaveGameController.Instance.LoadGame(slot.SlotId);

        Assert.NotSame(saved, WorldModel.Instance);
        Assert.Equal(UnitChapter.SpaceWolves, WorldModel.Instance.Chapter);
        Assert.Equal(units, WorldModel.Instance.Units.Count);
        Assert.Equal(xp, Trooper().Experience);
        Assert.Equal(UnitChapter.SpaceWolves, slot.Chapter);
        // The slot is deleted so the shared save folder does not keep it for other tests; GetSlot
        // then returns null.
        SaveGameController.Instance.DeleteSlot(slot.SlotId);
        Assert.Null(SaveGameController.Instance.GetSlot(slot.SlotId));
    }

    [Fact]
    public void ProfileKeepsUnlockedCampaignsAcrossARestart()
    {
        MissionController.Instance.UnlockCampaign("BorrowedShield", true);
        // The in-memory unlock map is cleared after the unlock, so the assert passes only if a
        // fresh SaveGameSystem that loads 1 restores the unlock from the profile.
        MissionController.Instance.CampaignUnlocks.Clear();
        try
        {
            var restarted = new SaveGameSystem();
            restarted.Init(new SHSaveGameController(), "SH");
            restarted.Load(1);
            Assert.True(MissionController.Instance.IsCampaignUnlocked("BorrowedShield"));
        }
        finally
        {
            MissionController.Instance.CampaignUnlocks.Remove("BorrowedShield");
            // Saving again after the unlock is removed writes the profile without it, for the
            // tests that follow.
            SaveGameSystem.Instance.Save();
        }
    }

    /// <summary>
    /// Builds a T and sets its non-public instance fields from name and value pairs: ("id", 7,
    /// "userName", "brother") sets id to 7 and userName to "brother". The arguments must come in
    /// pairs and must name existing fields.
    /// </summary>
    static T Server<T>(params object[] fieldValues) where T : new()
    {
        T item = new T();
        for (int i = 0; i < fieldValues.Length; i += 2)
            typeof(T).GetField((string)fieldValues[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(item, fieldValues[i + 1]);
        return item;
    }

    [Fact]
    public void SlotsReplyIsReadIntoGamesInvitesAndBuddies()
    {
        ISFSArray games = SFSArray.NewInstance(), invites = SFSArray.NewInstance(), buddies = SFSArray.NewInstance();
        // Game ids 1 to 5 each carry the mission with the same number, so game 3 must report
        // Mission 3.
        for (int id = 1; id <= 5; id++) games.AddClass(Server<GameData>("id", id, "mission", "SinOfDamnation_SE/Mission " + id));
        invites.AddClass(Server<GameRequest>("id", 9));
        buddies.AddClass(Server<PlayerData>("id", 7, "userName", "brother"));
        ISFSObject reply = SFSObject.NewInstance();
        reply.PutSFSArray("games", games);
        reply.PutSFSArray("invites", invites);
        reply.PutSFSArray("buddies", buddies);
        // as it comes over the wire
        reply = DefaultSFSDataSerializer.Instance.Binary2Object(DefaultSFSDataSerializer.Instance.Object2Binary(reply));

        var data = new MultiplayerData(reply);

        Assert.Equal("SinOfDamnation_SE/Mission 3", data.GetGame(3).Mission);
        // Requests stays empty because the reply has no array for it; the single invite is found
        // by its id 9.
        Assert.Empty(data.Requests);
        Assert.NotNull(data.GetInvite(9));
        Assert.Equal("brother", data.GetFriend(7).UserName);
        // Five games reach the slot limit while an empty reply does not; the exact limit is not
        // pinned here.
        Assert.True(data.HasMaxSlots());
        Assert.False(new MultiplayerData(SFSObject.NewInstance()).HasMaxSlots());
    }

    [Fact]
    public void XPOverALevelRaisesLevelAndSkillPointsAndRankComesAtLevel4()
    {
        GeneratedUnit marine = Trooper();
        marine.SetLevel(1);
        int points = marine.SkillPoints;

        marine.Experience += marine.MaxExperience + 30;
        Assert.Equal(2, marine.Level);
        Assert.True(marine.HasLevelUp);
        Assert.Equal(40, marine.Experience);
        Assert.Equal(points + GameConstants.StatPointsPerLevelUp, marine.SkillPoints);
        Assert.Equal(1, marine.Rank);

        // Setting level 4 raises the rank to 2 and clears the pending level-up flag set by the XP
        // gain above.
        marine.SetLevel(4);
        Assert.Equal(2, marine.Rank);
        Assert.False(marine.HasLevelUp);

        // XP stays frozen at the top level
        marine.SetLevel(marine.MaxLevel);
        int xp = marine.Experience;
        marine.Experience += 5 * marine.MaxExperience;
        Assert.Equal(marine.MaxLevel, marine.Level);
        Assert.Equal(xp, marine.Experience);
    }

    /// <summary>
    /// Records the "code" entry of each message it receives. The message object must be a Hashtable
    /// holding a string under "code", or the casts throw.
    /// </summary>
    class Announcements : GarroTix.Core.IMessageSubscriber
    {
        public readonly System.Collections.Generic.List<string> Codes = new System.Collections.Generic.List<string>();
        public void OnMessage(string queueName, GarroTix.Core.Message message) { Codes.Add((string)((System.Collections.Hashtable)message.MessageObject)["code"]); }
    }

    [Fact]
    public void Rules_AReachedLevelIsAnnouncedOnceAndLaterRankUpsChangeNothing()
    {
        var heard = new Announcements();
        // Subscribed only to level-increase messages on the results queue. The finally block
        // removes the subscriber so later tests do not feed it.
        GarroTix.Core.MessageBroker.Instance.AddSubscriber(AchievementQueues.Results, heard, new System.Collections.Generic.List<int> { (int)AchievementMessages.ACHIEVEMENT_LEVEL_INCREASED });
        try
        {
            GeneratedUnit heavy = Marine(UnitClassID.HeavyMarine);
            // Level 4 brings rank 2 and one announcement; level 6 adds none, so one code is heard
            // and the tracker stays at 1.
            heavy.SetLevel(4);
            heavy.SetLevel(6);
            Assert.Equal(new[] { "HeavyRank2" }, heard.Codes);
            Assert.Equal(1, Tracker("HeavyRank2").CurrentValue);
        }
        finally { GarroTix.Core.MessageBroker.Instance.RemoveSubscriber(heard); }
    }

    [Fact]
    public void Rules_CampaignBannerOnlyMovesForwardAndKeepsItsFirstField()
    {
        MissionController missions = MissionController.Instance;
        // Unlocking Mission 7 changes the last two fields from 0_6 to 1_7. The earlier Mission 2
        // and a mission of another campaign then return false and leave the string as it is.
        PlayerProfile.Instance.CampaignBannerConfig = "3_2_1_1_2_0_6";

        Assert.True(missions.UnlockCampaignBanner(missions.GetMission("SinOfDamnation_SE/Mission 7")));
        Assert.Equal("3_2_1_1_2_1_7", PlayerProfile.Instance.CampaignBannerConfig);
        Assert.False(missions.UnlockCampaignBanner(missions.GetMission("SinOfDamnation_SE/Mission 2")));
        Assert.False(missions.UnlockCampaignBanner(missions.GetMission("FallOfJotunheim_SE/Mission 1")));
        Assert.Equal("3_2_1_1_2_1_7", PlayerProfile.Instance.CampaignBannerConfig);
    }

    [Fact]
    public void Rules_CloudDataOnlyAddsUnlocksAndASavedPackCountsOnlyIfOwned()
    {
        try
        {
            // First round trip: the unlock is read into cloud data, the map is cleared, and
            // applying the cloud data restores the unlock.
            MissionController.Instance.UnlockCampaign("BorrowedShield", false);
            CloudData cloud = SHSaveGameController.GetCloudData();
            MissionController.Instance.CampaignUnlocks.Clear();
            SHSaveGameController.SetCloudData(cloud);
            Assert.True(MissionController.Instance.IsCampaignUnlocked("BorrowedShield"));

            // Second round trip: cloud data taken while the unlock was false does not relock it
            // once the map says true again, so applying cloud data only adds unlocks.
            MissionController.Instance.CampaignUnlocks["BorrowedShield"] = false;
            cloud = SHSaveGameController.GetCloudData();
            MissionController.Instance.CampaignUnlocks["BorrowedShield"] = true;
            SHSaveGameController.SetCloudData(cloud);
            Assert.True(MissionController.Instance.IsCampaignUnlocked("BorrowedShield"));

            // A save document that lists the pack by id does not mark it used, because ownership
            // is not set in this test.
            new SHSaveGameController().Load("<Document><DLC><Item id=\"" + ATAPack.ID + "\"/></DLC></Document>");
            Assert.False(DLCSystem.Instance.IsUsed(ATAPack.ID));
        }
        finally { MissionController.Instance.CampaignUnlocks.Remove("BorrowedShield"); }
    }
}

/*
 * Drives the save system with a stub controller in a temporary config folder: each test sets the
 * encryption flag, starts a system with Start and saves through it, then starts a second system on
 * the same folder to check what survives a restart. The constructor points XDG_CONFIG_HOME at a
 * fresh folder and Dispose puts the flag back and deletes the folder, so one test's slot files are
 * not seen by another.
 */
using System;
using System.IO;
using GarroTix.Core;
using GarroTix.SaveGameSystem;
using Xunit;

public class SaveGameTests : IDisposable
{
    /// <summary>
    /// Init records the slot count it is handed, Save returns whatever Data holds at that moment
    /// and Load keeps the string it was given, so a test can change Data between saves and read
    /// back what a restarted system loaded.
    /// </summary>
    class Controller : ISaveGameController
    {
        public int Slots;
        public string Data = "<Profile />";
        public string Loaded;
        public void Init(int maxSlotNums) { Slots = maxSlotNums; }
        public string New() { return "<Profile new=\"true\" />"; }
        public string Save() { return Data; }
        public void Load(string gameData) { Loaded = gameData; }
        public void Delete(int slotNum) { }
    }

    readonly string home = Path.Combine(Path.GetTempPath(), "lib-save-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Configuration.USE_ENCRYPTED_SAVE is static and every test overwrites it, so the value found
    /// at construction is kept here and restored in Dispose.
    /// </summary>
    readonly bool encrypted = Configuration.USE_ENCRYPTED_SAVE;

    public SaveGameTests()
    {
        // the save folder is below the user's application data folder
        Directory.CreateDirectory(home);
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
    }

    public void Dispose()
    {
        Configuration.USE_ENCRYPTED_SAVE = encrypted;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        Directory.Delete(home, true);
    }

    /// <summary>
    /// A throwaway system is built only to ask for the save directory, which lies under
    /// XDG_CONFIG_HOME; ext chooses the ".ft", ".xml" or ".err" file.
    /// </summary>
    static string SlotsFile(string ext) { return new SaveGameSystem().GetSaveDirectory().FullName + "/Slots" + ext; }

    static SaveGameSystem Start(Controller controller)
    {
        var system = new SaveGameSystem();
        system.Init(controller, "TEST");
        return system;
    }

    [Theory]
    [InlineData(true, ".ft")]
    [InlineData(false, ".xml")]
    public void SlotIsCreatedSavedReadBackAfterRestartAndDeleted(bool encrypt, string ext)
    {
        Configuration.USE_ENCRYPTED_SAVE = encrypt;
        var controller = new Controller();
        var system = Start(controller);

        Assert.Equal(3, controller.Slots);
        Assert.True(File.Exists(SlotsFile(ext)));
        // Only the unencrypted file holds readable slot markup.
        Assert.Equal(!encrypt, File.ReadAllText(SlotsFile(ext)).Contains("<SaveSlots"));
        for (int i = 1; i <= 3; i++) Assert.True(system.GetSlot(i).IsEmpty);

        controller.Data = "<Profile name=\"Hero\" />";
        // Save writes to the slot chosen with SelectForLoad, here slot 2, so slots 1 and 3 are
        // still empty after the restart.
        system.SelectForLoad(2);
        system.Save();

        var controller2 = new Controller();
        var restarted = Start(controller2);
        Assert.True(restarted.GetSlot(1).IsEmpty);
        Assert.False(restarted.GetSlot(2).IsEmpty);
        restarted.Load(2);
        Assert.Contains("name=\"Hero\"", controller2.Loaded);

        restarted.Delete(2);
        Assert.True(Start(new Controller()).GetSlot(2).IsEmpty);
    }

    [Fact]
    public void BrokenSlotFileIsRestoredFromTheBackup()
    {
        Configuration.USE_ENCRYPTED_SAVE = true;
        var controller = new Controller { Data = "<Profile turn=\"1\" />" };
        var system = Start(controller);
        system.CreateNew(1);
        system.SelectForLoad(1);
        system.Save();
        controller.Data = "<Profile turn=\"2\" />";
        system.Save();
        // The slot file is overwritten with bytes that are not a save, so the next system started
        // must load from the backup and leave a ".err" file.
        File.WriteAllBytes(SlotsFile(".ft"), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17 });

        var controller2 = new Controller();
        Start(controller2).Load(1);

        // the backup is the file as it was before the last save
        Assert.Contains("turn=\"1\"", controller2.Loaded);
        Assert.True(File.Exists(SlotsFile(".err")));
    }

    [Fact]
    public void PlainSaveIsTakenOverWhenEncryptionIsOn()
    {
        Configuration.USE_ENCRYPTED_SAVE = false;
        var controller = new Controller { Data = "<Profile plain=\"yes\" />" };
        var system = Start(controller);
        system.SelectForLoad(3);
        system.Save();

        // Encryption is switched on only after the plain save was written; the load must still
        // read the ".xml" data, and a ".ft" file exists afterwards.
        Configuration.USE_ENCRYPTED_SAVE = true;
        var controller2 = new Controller();
        Start(controller2).Load(3);

        Assert.Contains("plain=\"yes\"", controller2.Loaded);
        Assert.True(File.Exists(SlotsFile(".ft")));
    }
}

/*
 * Drives the plug-in through the simulated engine in EngineHost with xUnit tests that press keys,
 * type into, click or slide controls found by their label, advance frames, and then check config
 * values, game state and drawn text. A static constructor writes a config file into a per-process
 * temp folder and starts the plug-in once, beside a second plug-in for the compatibility checks.
 * The collection turns off parallel runs, so every test shares that one patched state. Most tests
 * set the ModConfig values they change back at the end. Restart stands in for a fresh game start,
 * so tests can check what survives one.
 */
using System.IO;
using System.Linq;
using BepInEx;
using BepInEx.Logging;
using CloverPitAllInOne;
using CloverPitAllInOne.Config;
using CloverPitAllInOne.Features;
using CloverPitAllInOne.Patches;
using UnityEngine;
using Xunit;

// The plug-in is patched once per process, as the loader does at game start.
[CollectionDefinition("plugin", DisableParallelization = true)]
public class PluginCollection { }

/// <summary>
/// Its name and GUID come back as the detector's report text, "Auto Buy (test.autobuy)", in the
/// keyword test below.
/// </summary>
[BepInPlugin("test.autobuy", "Auto Buy", "1.0.0")]
public class AutoBuyPlugin : BaseUnityPlugin { }

[Collection("plugin")]
public class PluginJobsTests
{
    /// <summary>
    /// The process id in the folder name keeps two test processes from sharing one config file; the
    /// tests read, overwrite and restore this file, so its name must be the one the plug-in's
    /// config writes to.
    /// </summary>
    private static readonly string ConfigDir = Path.Combine(Path.GetTempPath(), "cloverpit-tests-" + System.Environment.ProcessId);
    private static readonly string ConfigFilePath = Path.Combine(ConfigDir, "com.cloverpit.sandbox.cfg");

    /// <summary>
    /// Runs once, before the first test. The order matters: the config path and file must exist
    /// before Plugin is added, so the start-only options are read as true. AutoBuyPlugin is added
    /// before Plugin, so it is already present when Plugin starts.
    /// </summary>
    static PluginJobsTests()
    {
        Directory.CreateDirectory(ConfigDir);
        Paths.ConfigPath = ConfigDir;
        // Options whose patches are installed only at start.
        File.WriteAllText(ConfigFilePath, "[Fun]\nDisableGameOver = true\nDualMemoryCards = true\nLockSeedEnabled = false\nShortenPostDoorEnding = true\n" +
            "FirstShopOneItemFree = true\nEnableLuckMultiplierPatch = true\n[Safety]\nUnlockCurrencyCaps = true\n");
        // The loader starts every plug-in it finds; this one's GUID names an auto-buy tool.
        var manager = new GameObject("BepInEx_Manager");
        manager.AddComponent<AutoBuyPlugin>();
        manager.AddComponent<Plugin>();
    }

    /// <summary>A new game start: the scene, the cached language and presets are gone, and the plug-in reads its config file again.</summary>
    private static void Restart()
    {
        // The host is reset before the new plug-in is added, so the old scene's objects and
        // controls don't remain beside the new ones.
        EngineHost.Reset();
        CloverPitAllInOne.UI.Localization.InvalidateCache();
        // Nulls the private static preset cache, so the next preset call reads the presets file
        // again; the damaged-file check relies on this. If the field were renamed, GetField would
        // give null and this line would throw.
        typeof(BuildPresetManager).GetField("_presets", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.SetValue(null, null);
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
        // One frame lets the new plug-in instance run before the caller opens tabs or reads
        // config.
        EngineHost.Frame();
    }

    private static void SlideAndFrame(string label, float value)
    {
        EngineHost.Slide(label, value);
        EngineHost.Frame();
    }

    private static void ClickAndFrame(string text, int occurrence = 0)
    {
        EngineHost.Click(text, occurrence);
        EngineHost.Frame();
    }

    private static void OpenMenu()
    {
        // F1 toggles the menu, as OpenMenuKeepsGameKeysFromTheGame shows by closing it with F1, so
        // it is pressed only while the menu is closed.
        if (!CloverPitAllInOne.UI.ModMenuUI.IsOpen) { EngineHost.PressKey(KeyCode.F1); EngineHost.Frame(); }
    }

    private static void OpenTab(string tab, int subTab = 0)
    {
        OpenMenu();
        // Tabs are picked by writing the config entries the menu reads, not by clicking, and the
        // frame below redraws. Sub-tab indices, as these tests use them: 0 warp, walk speed and
        // currency repair; 1 charm lists with Delete and Remove; 3 coins; 4 shop and run options;
        // 5 builds.
        ModConfig.SelectedSidebarTab.Value = tab;
        ModConfig.SelectedSubTabSandbox.Value = subTab;
        EngineHost.Frame();
    }

    /// <summary>
    /// A substring match against the text of any drawn control, so a short label also matches
    /// longer text that contains it.
    /// </summary>
    private static bool Drawn(string text) => EngineHost.Controls.Any(c => c.Text.Contains(text));

    [Fact]
    public void PluginLoadsWritesConfigAndMenuOpensWithF1()
    {
        // The log line and the default MenuToggleKey in the file show that the plug-in started and
        // wrote its config.
        Assert.Contains(ManualLogSource.Lines, l => l.Contains("CloverPit Sandbox 2.0.0 loaded"));
        string cfg = File.ReadAllText(ConfigFilePath);
        Assert.Contains("MenuToggleKey = F1", cfg);
        OpenMenu();
        Assert.True(Drawn("CloverPit Sandbox v2.0.0"));
        Assert.DoesNotContain(EngineHost.Controls, c => c.Text.StartsWith("t1.") || c.Text.StartsWith("t3.") || c.Text.StartsWith("nav."));
    }

    [Fact]
    public void GlobalSpeedKeyCyclesSpeedAndShowsToastThatExpires()
    {
        // Starting at level 1 makes one F4 press give level 2; the level is set back at the end
        // because config values carry into later tests.
        ModConfig.GlobalSpeedLevel.Value = 1;
        EngineHost.PressKey(KeyCode.F4);
        EngineHost.Frame();
        Assert.Equal(2, ModConfig.GlobalSpeedLevel.Value);
        Assert.True(Drawn("Game speed: 2x"));
        // After 2.5 simulated seconds the toast text is no longer drawn.
        EngineHost.Wait(2.5f);
        Assert.False(Drawn("Game speed: 2x"));
        ModConfig.GlobalSpeedLevel.Value = 1;
    }

    [Fact]
    public void LeaderboardUploadsAreBlockedAndCounted()
    {
        // The count is compared with its value before the calls, since other tests may already
        // have raised it; each of the two blocked calls adds one.
        int before = LeaderboardBlockPatches.BlockedUploadAttempts;
        PlatformMaster.PlayerHighscoreSet(500);
        LeaderboardsSync.Upload(500);
        Assert.Equal(0, PlatformMaster.Highscore);
        Assert.Empty(Steamworks.SteamUserStats.Uploaded);
        Assert.Equal(before + 2, LeaderboardBlockPatches.BlockedUploadAttempts);
    }

    [Fact]
    public void OpenMenuKeepsGameKeysFromTheGame()
    {
        GameplayMaster.StartRun();
        OpenMenu();
        // With the menu open, Return leaves the spin count as it was. After F1 closes the menu,
        // the same key spends one spin.
        int spins = GameplayData.SpinsLeftGet();
        EngineHost.PressKey(KeyCode.Return);
        EngineHost.Frame();
        Assert.Equal(spins, GameplayData.SpinsLeftGet());
        EngineHost.PressKey(KeyCode.F1);
        EngineHost.Frame();
        EngineHost.PressKey(KeyCode.Return);
        EngineHost.Frame();
        Assert.Equal(spins - 1, GameplayData.SpinsLeftGet());
    }

    [Fact]
    public void SandboxMenuGivesCharmsAndAddsCoinsRefusingBadText()
    {
        GameplayMaster.StartRun();
        OpenTab("Sandbox", 3);
        // Each Type is followed by a frame so the field holds the text before Add coins is
        // clicked; "abc" shows the refusal text, and "500" then adds exactly 500.
        EngineHost.Type("Coins to add", "abc");
        EngineHost.Frame();
        ClickAndFrame("Add coins");
        Assert.True(Drawn("Not a whole number"));
        EngineHost.Type("Coins to add", "500");
        EngineHost.Frame();
        var coins = GameplayData.CoinsGet();
        ClickAndFrame("Add coins");
        Assert.Equal(coins + 500, GameplayData.CoinsGet());

        // GiveCharmDirect returns a message containing "Gave". Delete on sub-tab 1 then takes the
        // Magnet off, whether it was equipped or in the drawer.
        Assert.Contains("Gave", HeavyCheatHelper.GiveCharmDirect(PowerupScript.Identifier.Magnet, true));
        Assert.True(HeavyCheatHelper.IsCharmEquippedOrInDrawer(PowerupScript.Identifier.Magnet));
        OpenTab("Sandbox", 1);
        ClickAndFrame("Delete");
        Assert.False(HeavyCheatHelper.IsCharmEquippedOrInDrawer(PowerupScript.Identifier.Magnet));
    }

    [Fact]
    public void ReservedCharmsAppearInTheNextRestockInOrder()
    {
        GameplayMaster.StartRun();
        HeavyCheatHelper.ReserveCharmForShop(PowerupScript.Identifier.BoneCharm);
        HeavyCheatHelper.ReserveCharmForShop(PowerupScript.Identifier.TicketPrinter);
        HeavyCheatHelper.ReserveCharmForShop(PowerupScript.Identifier.Magnet);
        OpenTab("Sandbox", 1);
        // Occurrence 2 is the third Remove button, so Magnet is dropped and two reservations stay.
        // Capsules are emptied first, so the restock fills slots 0 and 1 in reservation order and
        // drains the list.
        ClickAndFrame("Remove", 2);
        Assert.Equal(2, HeavyCheatHelper.ReservedShopCharms.Count);
        foreach (var c in StoreCapsuleScript.list) c.powerup = null;
        HeavyCheatHelper.ForceRestockShopNow();
        Assert.Equal(PowerupScript.Identifier.BoneCharm, StoreCapsuleScript.list[0].powerup.identifier);
        Assert.Equal(PowerupScript.Identifier.TicketPrinter, StoreCapsuleScript.list[1].powerup.identifier);
        Assert.Empty(HeavyCheatHelper.ReservedShopCharms);
    }

    [Fact]
    public void ForcedSymbolsDecideTheSpinAndForced666TakesTheCoins()
    {
        GameplayMaster.StartRun();
        // Setting Seven to a hundred makes 15 of the space-separated words of the spin string
        // Seven. After the chances are reset, the forced 666 leaves zero coins and clears its
        // flag, so it lasts for one spin.
        GameplayData.SeedInitSpecific(1); // a seed whose first spin rolls no natural 666
        HeavyCheatHelper.SetSymbolHundred(SymbolScript.Kind.Seven, "Seven");
        string spin = GameplayMaster.instance.Spin();
        Assert.Equal(15, spin.Split(' ').Count(s => s == "Seven"));
        HeavyCheatHelper.ResetAllSymbolChances();
        HeavyCheatHelper.Force666NextSpin = true;
        Assert.StartsWith("666", GameplayMaster.instance.Spin());
        Assert.Equal(0, GameplayData.CoinsGet());
        Assert.False(HeavyCheatHelper.Force666NextSpin);
    }

    [Fact]
    public void DisabledGameOverKeepsALostRunGoing()
    {
        GameplayMaster.StartRun();
        // DisableGameOver is true from the start-up file, so a lost run returns this message
        // instead of ending. After the slot machine turns on, one round is left to the deadline.
        Assert.Equal("debt unpaid, the run goes on", GameplayMaster.instance.LoseRun());
        GameplayMaster.instance.FCall_SlotMachineTurnOnTry();
        Assert.Equal(1, GameplayData.RoundsLeftToDeadline());
    }

    [Fact]
    public void SecondMemoryCardIsHeldBesideTheFirstAndPersists()
    {
        GameplayMaster.StartRun();
        // Picking ENGAGER returns false both times, and a different card returns true. ENGAGER
        // stays the current modifier while STORE_DISCOUNT adds a discount of 1 and is written to
        // the config file.
        Assert.False(DeckBoxUI.ChooseCard(RunModifierScript.Identifier.ENGAGER));
        Assert.False(DeckBoxUI.ChooseCard(RunModifierScript.Identifier.ENGAGER));
        Assert.True(DeckBoxUI.ChooseCard(RunModifierScript.Identifier.STORE_DISCOUNT));
        Assert.Equal(RunModifierScript.Identifier.ENGAGER, GameplayData.RunModifier_GetCurrent());
        Assert.Equal(1, StoreCapsuleScript.PowerupDiscountGet());
        Assert.Contains("SecondaryMemoryCardId = STORE_DISCOUNT", File.ReadAllText(ConfigFilePath));
        MildCheatHelper.ClearSecondaryMemoryCard();
        Assert.False(MildCheatHelper.HasActiveSecondaryCard);
    }

    [Fact]
    public void ShortenedEndingTakesThreeFramesAndWarpStopsBeforeTheControlPoint()
    {
        GameplayMaster.StartRun();
        OpenTab("Sandbox", 0);
        // Outside the ending area, the warp is refused with this message.
        ClickAndFrame("Warp to the ending control point");
        Assert.True(Drawn("Only in the ending area."));

        // The game resumes the ending coroutine once a frame; unshortened it takes 21.
        System.Collections.IEnumerator ending = GameplayMaster.instance.EndingCoroutine_Main();
        // Counting starts at 1 because the first MoveNext runs before any frame. With
        // ShortenPostDoorEnding on, MoveNext returns true twice (frames 2, then 3) and false on
        // the third call, so the count is 3.
        int frames = 1;
        for (; ending.MoveNext(); frames++) EngineHost.Frame();
        Assert.Equal(3, frames);
        Assert.True(GameplayMaster.EndingFreeRoaming);

        ClickAndFrame("Warp to the ending control point");
        Vector3 gap = PlayerScript.instanceP1.transform.position - EndingAreaScript.instance.planciaObj.transform.position;
        // Inside the ending area, the warp leaves the player 4.5 units from planciaObj, within
        // three decimals.
        Assert.Equal(4.5f, gap.magnitude, 3);
    }

    [Fact]
    public void UnlockedInterestCapLetsARateAboveAHundredStand()
    {
        GameplayMaster.StartRun();
        // With UnlockCurrencyCaps on from the file, 250 stands; with it off, the same call gives
        // 100.
        GameplayData.InterestRateSet(250f);
        Assert.Equal(250f, GameplayData.InterestRateGet());
        ModConfig.UnlockCurrencyCaps.Value = false;
        GameplayData.InterestRateSet(250f);
        Assert.Equal(100f, GameplayData.InterestRateGet());
        ModConfig.UnlockCurrencyCaps.Value = true;
    }

    [Fact]
    public void LanguageButtonsSwitchTheMenuAndTheChoiceSurvivesARestart()
    {
        OpenTab("Home");
        // JA switches the menu to Japanese. The choice is still shown after Restart, because it
        // was saved in the config. EN then switches back and writes Language = English.
        ClickAndFrame("JA");
        Assert.True(Drawn("概要"));
        Restart();
        OpenTab("Home");
        Assert.True(Drawn("概要"));
        ClickAndFrame("EN");
        Assert.True(Drawn("Overview"));
        Assert.Contains("Language = English", File.ReadAllText(ConfigFilePath));
    }

    [Fact]
    public void LayoutSurvivesARestartAndResetWindowRestoresTheDefaultSize()
    {
        OpenTab("Home");
        // Compact window turns MenuFullScreenMode off. After Restart, the scale, font size and
        // width come back from the file. The size line then reads 900 x 640, and Reset window
        // gives 740 x 660. The final four lines put the defaults back.
        ClickAndFrame("Compact window");
        SlideAndFrame("UI scale", 1.2f);
        SlideAndFrame("Font size (default font)", 18f);
        ModConfig.WindowWidth.Value = 900f;
        Restart();
        Assert.False(ModConfig.MenuFullScreenMode.Value);
        Assert.Equal(1.2f, ModConfig.UiScale.Value, 3);
        Assert.Equal(18, ModConfig.FontSize.Value);
        OpenTab("Home");
        Assert.True(Drawn("900 x 640"));
        ClickAndFrame("Reset window");
        Assert.Equal(740f, ModConfig.WindowWidth.Value);
        Assert.Equal(660f, ModConfig.WindowHeight.Value);
        ModConfig.MenuFullScreenMode.Value = true;
        ModConfig.UiScale.Value = 1f;
        ModConfig.FontSize.Value = 14;
    }

    [Fact]
    public void ALoadedPluginMatchingAKeywordHasItsModulesSkippedUnlessAutoSkipIsOff()
    {
        // The AutoCharmPicker module is skipped because the Auto Buy plug-in is loaded. Clicking
        // the toggle turns AutoDetectConflictingMods off, so a rescan skips nothing. Turning it
        // back on and rescanning restores the state for later tests.
        Assert.True(ModCompatibilityDetector.IsModuleSkipped("AutoCharmPicker", out string mods));
        Assert.Equal("Auto Buy (test.autobuy)", mods);
        OpenTab("Home");
        Assert.True(Drawn("Other plugins: 1 / Skipped: 1"));
        ClickAndFrame("Auto-skip patches that overlap other mods");
        ModCompatibilityDetector.ScanInstalledMods(); // as the next start does
        Assert.Empty(ModCompatibilityDetector.GetAllSkippedModules());
        ModConfig.AutoDetectConflictingMods.Value = true;
        ModCompatibilityDetector.ScanInstalledMods();
    }

    [Fact]
    public void ComfortPresetMakesOptionsNeutralAndTestingTurnsOnItsThree()
    {
        // The file text is saved first, then written back and followed by Restart, because the
        // presets change many options that other tests rely on.
        string saved = File.ReadAllText(ConfigFilePath);
        ModConfig.MaxCharmsOffset.Value = 3;
        ModConfig.BaseLuckMultiplier.Value = 2f;
        ModConfig.FunJumpEnabled.Value = true;
        ModConfig.CurrencyOverflowGuard.Value = false;
        OpenTab("Home");
        ClickAndFrame("Comfort");
        // Comfort resets the offset, luck multiplier and the three flags to neutral. Testing then
        // turns on free reroll, no game over and the overflow guard.
        Assert.Equal(0, ModConfig.MaxCharmsOffset.Value);
        Assert.Equal(1f, ModConfig.BaseLuckMultiplier.Value);
        Assert.False(ModConfig.FunJumpEnabled.Value || ModConfig.DisableGameOver.Value || ModConfig.UnlockCurrencyCaps.Value);
        ClickAndFrame("Testing");
        Assert.True(ModConfig.FreeShopReroll.Value && ModConfig.DisableGameOver.Value && ModConfig.CurrencyOverflowGuard.Value);
        File.WriteAllText(ConfigFilePath, saved);
        Restart();
    }

    [Fact]
    public void ShopAndRunOptionsChangeWhatTheGameChargesAndCounts()
    {
        ModConfig.FreeShopReroll.Value = false;
        GameplayMaster.StartRun();
        var restock = StoreCapsuleScript.list.First(c => c.isRefreshButton);
        // With FirstShopOneItemFree on from the file, slot 0 costs 0 and can be bought, while slot
        // 1 and the restock button still cost coins.
        Assert.Equal(0, StoreCapsuleScript.list[0].GetCapsuleCost());
        Assert.Equal(StoreCapsuleScript.BuyResult.Yes, StoreCapsuleScript.BuyTry(0));
        Assert.True(StoreCapsuleScript.list[1].GetCapsuleCost() > 0);
        Assert.True(restock.GetCapsuleCost() > 0);

        int max = GameplayData.MaxEquippablePowerupsGet(true);
        var debt = GameplayData.DebtGet();
        OpenTab("Sandbox", 4);
        ClickAndFrame("Free shop restock");
        ClickAndFrame("+1");
        SlideAndFrame("Base luck", 2f);
        SlideAndFrame("Debt multiplier", 2f);
        // Each control is followed by a frame before the checks. The free restock brings the
        // restock cost to 0, +1 raises the charm limit by one, base luck 2 gives luck 2, and debt
        // multiplier 2 doubles the debt.
        Assert.Equal(0, restock.GetCapsuleCost());
        Assert.Equal(max + 1, GameplayData.MaxEquippablePowerupsGet(true));
        Assert.Equal(2f, GameplayData.LuckGet());
        Assert.Equal(debt * 2, GameplayData.DebtGet());
        ModConfig.FreeShopReroll.Value = false;
        ModConfig.MaxCharmsOffset.Value = 0;
        ModConfig.BaseLuckMultiplier.Value = 1f;
        ModConfig.DebtMultiplier.Value = 1f;
    }

    [Fact]
    public void WalkSpeedMovesThePlayerFartherAndRepairFixesBrokenCurrency()
    {
        GameplayMaster.StartRun();
        OpenTab("Sandbox", 0);
        SlideAndFrame("Walk speed", 2f);
        // F1 closes the menu so W reaches the game. One frame at speed 2 moves the player 2 ×
        // WalkSpeed × FrameSeconds along z, within four decimals.
        EngineHost.PressKey(KeyCode.F1);
        EngineHost.Frame();
        float z = PlayerScript.instanceP1.transform.position.z;
        EngineHost.PressKey(KeyCode.W);
        EngineHost.Frame();
        Assert.Equal(2f * PlayerScript.WalkSpeed * EngineHost.FrameSeconds, PlayerScript.instanceP1.transform.position.z - z, 4);
        ModConfig.MoveSpeedMultiplier.Value = 1f;

        // A jump cut short by leaving the roaming state doesn't leave the camera lifted.
        ModConfig.FunJumpEnabled.Value = true;
        DeckBoxUI.instance = null;
        EngineHost.PressKey(KeyCode.Space);
        EngineHost.Frame(3);
        // Three frames into the jump, the camera is above 1.7. Switching to Hand and back to
        // Roaming mid-jump, then running 100 frames, must bring it back to 1.6.
        Assert.True(CameraController.instance.freeCamTransform.position.y > 1.7f);
        GameplayMaster.SetGamePhase(GameplayMaster.GamePhase.Hand);
        EngineHost.Frame();
        GameplayMaster.SetGamePhase(GameplayMaster.GamePhase.Roaming);
        EngineHost.Frame(100);
        Assert.Equal(1.6f, CameraController.instance.freeCamTransform.position.y, 4);
        ModConfig.FunJumpEnabled.Value = false;

        // The guard is off while the negative values are set, then on again. The repair reports
        // two fixed values and sets both to 0.
        ModConfig.CurrencyOverflowGuard.Value = false;
        GameplayData.CoinsSet(-5);
        GameplayData.CloverTicketsSet(-5);
        ModConfig.CurrencyOverflowGuard.Value = true;
        OpenTab("Sandbox", 0);
        ClickAndFrame("Check & repair currency");
        Assert.True(Drawn("Repaired 2 currency value(s)."));
        Assert.Equal(0, GameplayData.CoinsGet());
        Assert.Equal(0, GameplayData.CloverTicketsGet());
    }

    [Fact]
    public void BuildsSaveUnderAnAutoNameLoadInANewRunAndDelete()
    {
        GameplayMaster.StartRun();
        HeavyCheatHelper.GiveCharmDirect(PowerupScript.Identifier.Magnet, true);
        OpenTab("Sandbox", 5);
        // Saving without a name gives an auto name starting with ビルド_, and that name is written to
        // the presets file. Load in a new run equips the Magnet again, and Delete removes the
        // build from the list and the file.
        ClickAndFrame("Save build");
        var build = Assert.Single(BuildPresetManager.GetPresets());
        Assert.StartsWith("ビルド_", build.Name);
        Assert.Contains(build.Name, File.ReadAllText(BuildPresetManager.PresetFilePath));

        GameplayMaster.StartRun();
        EngineHost.Frame();
        ClickAndFrame("Load");
        Assert.Contains(PowerupScript.list_EquippedNormal, p => p.identifier == PowerupScript.Identifier.Magnet);
        ClickAndFrame("Delete");
        Assert.Empty(BuildPresetManager.GetPresets());
        Assert.DoesNotContain(build.Name, File.ReadAllText(BuildPresetManager.PresetFilePath));

        // A presets file that can't be read is kept when a build is saved.
        string damaged = "{ \"presets\": [ { \"name\": \"Old\"";
        File.WriteAllText(BuildPresetManager.PresetFilePath, damaged);
        Restart();
        GameplayMaster.StartRun();
        HeavyCheatHelper.GiveCharmDirect(PowerupScript.Identifier.Magnet, true);
        BuildPresetManager.SaveCurrentBuild("New");
        Assert.Equal(damaged, File.ReadAllText(BuildPresetManager.PresetFilePath));
    }

    [Theory]
    [InlineData("1234", true, 1234)]
    [InlineData("  ", false, 0)]
    public void SeedTextParsesNumbersAndRefusesBlank(string text, bool ok, int seed)
    {
        // Digits parse as their number, and blank text is refused with 0. The word "clover" is
        // accepted and gives the same seed on both calls.
        Assert.Equal(ok, MildCheatHelper.TryParseSeedText(text, out int parsed));
        Assert.Equal(seed, parsed);
        Assert.True(MildCheatHelper.TryParseSeedText("clover", out int a) && MildCheatHelper.TryParseSeedText("clover", out int b) && a == b);
    }
}

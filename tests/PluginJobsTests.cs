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

[Collection("plugin")]
public class PluginJobsTests
{
    private static readonly string ConfigDir = Path.Combine(Path.GetTempPath(), "cloverpit-tests-" + System.Environment.ProcessId);

    static PluginJobsTests()
    {
        Directory.CreateDirectory(ConfigDir);
        Paths.ConfigPath = ConfigDir;
        // Options whose patches are installed only at start.
        File.WriteAllText(Path.Combine(ConfigDir, "com.cloverpit.sandbox.cfg"),
            "[Fun]\nDisableGameOver = true\nDualMemoryCards = true\nLockSeedEnabled = false\nShortenPostDoorEnding = true\n[Safety]\nUnlockCurrencyCaps = true\n");
        new GameObject("BepInEx_Manager").AddComponent<Plugin>();
    }

    private static void OpenMenu()
    {
        if (!CloverPitAllInOne.UI.ModMenuUI.IsOpen) { EngineHost.PressKey(KeyCode.F1); EngineHost.Frame(); }
    }

    private static void OpenSandbox(int subTab)
    {
        OpenMenu();
        ModConfig.SelectedSidebarTab.Value = "Sandbox";
        ModConfig.SelectedSubTabSandbox.Value = subTab;
        EngineHost.Frame();
    }

    private static bool Drawn(string text) => EngineHost.Controls.Any(c => c.Text.Contains(text));

    [Fact]
    public void PluginLoadsWritesConfigAndMenuOpensWithF1()
    {
        Assert.Contains(ManualLogSource.Lines, l => l.Contains("CloverPit Sandbox 2.0.0 loaded"));
        string cfg = File.ReadAllText(Path.Combine(ConfigDir, "com.cloverpit.sandbox.cfg"));
        Assert.Contains("MenuToggleKey = F1", cfg);
        OpenMenu();
        Assert.True(Drawn("CloverPit Sandbox v2.0.0"));
        Assert.DoesNotContain(EngineHost.Controls, c => c.Text.StartsWith("t1.") || c.Text.StartsWith("t3.") || c.Text.StartsWith("nav."));
    }

    [Fact]
    public void GlobalSpeedKeyCyclesSpeedAndShowsToastThatExpires()
    {
        ModConfig.GlobalSpeedLevel.Value = 1;
        EngineHost.PressKey(KeyCode.F4);
        EngineHost.Frame();
        Assert.Equal(2, ModConfig.GlobalSpeedLevel.Value);
        Assert.True(Drawn("Game speed: 2x"));
        EngineHost.Wait(2.5f);
        Assert.False(Drawn("Game speed: 2x"));
        ModConfig.GlobalSpeedLevel.Value = 1;
    }

    [Fact]
    public void LeaderboardUploadsAreBlockedAndCounted()
    {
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
        OpenSandbox(3);
        EngineHost.Type("Coins to add", "abc");
        EngineHost.Frame();
        EngineHost.Click("Add coins");
        EngineHost.Frame();
        Assert.True(Drawn("Not a whole number"));
        EngineHost.Type("Coins to add", "500");
        EngineHost.Frame();
        var coins = GameplayData.CoinsGet();
        EngineHost.Click("Add coins");
        EngineHost.Frame();
        Assert.Equal(coins + 500, GameplayData.CoinsGet());

        Assert.Contains("Gave", Tab3HeavyCheatHelper.GiveCharmDirect(PowerupScript.Identifier.Magnet, true));
        Assert.True(Tab3HeavyCheatHelper.IsCharmEquippedOrInDrawer(PowerupScript.Identifier.Magnet));
    }

    [Fact]
    public void ReservedCharmsAppearInTheNextRestockInOrder()
    {
        GameplayMaster.StartRun();
        Tab3HeavyCheatHelper.ReserveCharmForShop(PowerupScript.Identifier.BoneCharm);
        Tab3HeavyCheatHelper.ReserveCharmForShop(PowerupScript.Identifier.TicketPrinter);
        foreach (var c in StoreCapsuleScript.list) c.powerup = null;
        Tab3HeavyCheatHelper.ForceRestockShopNow();
        Assert.Equal(PowerupScript.Identifier.BoneCharm, StoreCapsuleScript.list[0].powerup.identifier);
        Assert.Equal(PowerupScript.Identifier.TicketPrinter, StoreCapsuleScript.list[1].powerup.identifier);
        Assert.Empty(Tab3HeavyCheatHelper.ReservedShopCharms);
    }

    [Fact]
    public void ForcedSymbolsDecideTheSpinAndForced666TakesTheCoins()
    {
        GameplayMaster.StartRun();
        Tab3HeavyCheatHelper.SetSymbolHundred(SymbolScript.Kind.Seven, "Seven");
        string spin = GameplayMaster.instance.Spin();
        Assert.Equal(15, spin.Split(' ').Count(s => s == "Seven"));
        Tab3HeavyCheatHelper.ResetAllSymbolChances();
        Tab3HeavyCheatHelper.Force666NextSpin = true;
        Assert.StartsWith("666", GameplayMaster.instance.Spin());
        Assert.Equal(0, GameplayData.CoinsGet());
        Assert.False(Tab3HeavyCheatHelper.Force666NextSpin);
    }

    [Fact]
    public void DisabledGameOverKeepsALostRunGoing()
    {
        GameplayMaster.StartRun();
        Assert.Equal("debt unpaid, the run goes on", GameplayMaster.instance.LoseRun());
        GameplayMaster.instance.FCall_SlotMachineTurnOnTry();
        Assert.Equal(1, GameplayData.RoundsLeftToDeadline());
    }

    [Fact]
    public void SecondMemoryCardIsHeldBesideTheFirstAndPersists()
    {
        GameplayMaster.StartRun();
        Assert.False(DeckBoxUI.ChooseCard(RunModifierScript.Identifier.ENGAGER));
        Assert.False(DeckBoxUI.ChooseCard(RunModifierScript.Identifier.ENGAGER));
        Assert.True(DeckBoxUI.ChooseCard(RunModifierScript.Identifier.STORE_DISCOUNT));
        Assert.Equal(RunModifierScript.Identifier.ENGAGER, GameplayData.RunModifier_GetCurrent());
        Assert.Equal(1, StoreCapsuleScript.PowerupDiscountGet());
        Assert.Contains("SecondaryMemoryCardId = STORE_DISCOUNT", File.ReadAllText(Path.Combine(ConfigDir, "com.cloverpit.sandbox.cfg")));
        Tab2MildCheatHelper.ClearSecondaryMemoryCard();
        Assert.False(Tab2MildCheatHelper.HasActiveSecondaryCard);
    }

    [Fact]
    public void ShortenedEndingTakesThreeFramesAndWarpStopsBeforeTheControlPoint()
    {
        GameplayMaster.StartRun();
        OpenSandbox(0);
        EngineHost.Click("Warp to the ending control point");
        EngineHost.Frame();
        Assert.True(Drawn("Only in the ending area."));

        // The game resumes the ending coroutine once a frame; unshortened it takes 21.
        System.Collections.IEnumerator ending = GameplayMaster.instance.EndingCoroutine_Main();
        int frames = 1;
        for (; ending.MoveNext(); frames++) EngineHost.Frame();
        Assert.Equal(3, frames);
        Assert.True(GameplayMaster.EndingFreeRoaming);

        EngineHost.Click("Warp to the ending control point");
        EngineHost.Frame();
        Vector3 gap = PlayerScript.instanceP1.transform.position - EndingAreaScript.instance.planciaObj.transform.position;
        Assert.Equal(4.5f, gap.magnitude, 3);
    }

    [Fact]
    public void UnlockedInterestCapLetsARateAboveAHundredStand()
    {
        GameplayMaster.StartRun();
        GameplayData.InterestRateSet(250f);
        Assert.Equal(250f, GameplayData.InterestRateGet());
        ModConfig.UnlockCurrencyCaps.Value = false;
        GameplayData.InterestRateSet(250f);
        Assert.Equal(100f, GameplayData.InterestRateGet());
        ModConfig.UnlockCurrencyCaps.Value = true;
    }

    [Theory]
    [InlineData("1234", true, 1234)]
    [InlineData("  ", false, 0)]
    public void SeedTextParsesNumbersAndRefusesBlank(string text, bool ok, int seed)
    {
        Assert.Equal(ok, Tab2MildCheatHelper.TryParseSeedText(text, out int parsed));
        Assert.Equal(seed, parsed);
        Assert.True(Tab2MildCheatHelper.TryParseSeedText("clover", out int a) && Tab2MildCheatHelper.TryParseSeedText("clover", out int b) && a == b);
    }
}

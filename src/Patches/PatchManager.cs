/*
 * Applies Harmony patches in two stages and tracks which modules took effect.
 * ApplyCoreSafetyPatches installs leaderboard upload blocking and, unless its config entry is
 * false, menu input blocking. ApplyConditionalFeaturePatches scans installed mods, then passes
 * each optional module through TryPatchModule, which drops the module when its enable condition is
 * false or a conflicting mod is found. Both stages end in PatchTypesUnconditional, which patches
 * each type and adds the module id to a shared set when at least one type succeeds. Each stage has
 * its own flag, so repeat calls do nothing.
 */
using System;
using System.Collections.Generic;
using CloverPitAllInOne.Config;
using CloverPitAllInOne.Features;
using HarmonyLib;
using UnityEngine;

namespace CloverPitAllInOne.Patches;

internal static class PatchManager
{
    /// <summary>
    /// Ids of modules where at least one patch type was applied. Because it is a set, re-adding an
    /// id leaves the count unchanged. PatchedModuleCount and IsModulePatched read it, and it holds
    /// core and conditional modules alike.
    /// </summary>
    private static readonly HashSet<string> _patchedModules = new(StringComparer.Ordinal);

    private static bool _coreSafetyPatched;
    private static bool _featurePatchesApplied;

    public static int PatchedModuleCount => _patchedModules.Count;

    public static bool IsModulePatched(string moduleId)
    {
        return _patchedModules.Contains(moduleId);
    }

    public static void ApplyCoreSafetyPatches(Harmony harmony)
    {
        // A null Harmony instance returns before the flag is set, so a later call with a real
        // instance still patches.
        if (_coreSafetyPatched || harmony == null)
        {
            return;
        }

        // The flag is set before any patching, so a second call returns at once even when some
        // patch types failed to apply.
        _coreSafetyPatched = true;

        // コアモジュールを一括適用
        PatchTypesUnconditional(harmony, "LeaderboardBlock",
            typeof(LeaderboardBlockPatches.BlockPlayerHighscoreSetPatch),
            typeof(LeaderboardBlockPatches.BlockLeaderboardsSyncUploadPatch),
            typeof(LeaderboardBlockPatches.BlockSteamUploadCoroutinePatch));
            
        // Steamworks ラッパー層でアップロードを直接ブロック
        LeaderboardBlockPatches.ApplySteamworksLayerPatches(harmony);

        // A missing config entry counts as enabled, so input blocking is on by default.
        if (ModConfig.BlockGameInputWhenOpen == null || ModConfig.BlockGameInputWhenOpen.Value)
        {
            PatchTypesUnconditional(harmony, "InputBlock",
                typeof(InputBlockPatches.PanikControlsBlockPatch),
                typeof(InputBlockPatches.ConsolePromptInputBlockPatch),
                typeof(InputBlockPatches.SeedMenuInputBlockPatch));
        }
    }

    public static void ApplyConditionalFeaturePatches(Harmony harmony)
    {
        if (_featurePatchesApplied || harmony == null)
        {
            return;
        }

        _featurePatchesApplied = true;
        // Runs before the first TryPatchModule call so that each conflict check below sees the
        // scanned mod list.
        ModCompatibilityDetector.ScanInstalledMods();

        // A nonzero MaxCharmsOffset enables the module on its own, even with the flag off.
        TryPatchModule(harmony, "MaxCharmsLimit", "チャーム最大保有数変更", "Max Charms Limit",
            ModConfig.EnableMaxCharmsPatch.Value || ModConfig.MaxCharmsOffset.Value != 0,
            ModCompatibilityDetector.ConflictCategory.None,
            typeof(MaxCharmsLimitPatches.MaxEquippablePowerupsPatch));

        TryPatchModule(harmony, "ShopRelief", "ショップ緩和（無料リロール/開始時1個無料）", "Shop Relief",
            ModConfig.FreeShopReroll.Value || ModConfig.FirstShopOneItemFree.Value,
            ModCompatibilityDetector.ConflictCategory.None,
            typeof(ShopReliefPatches.FreeShopRerollPatch),
            typeof(ShopReliefPatches.FirstShopInitPatch),
            typeof(ShopReliefPatches.FirstShopFreeItemCostPatch),
            typeof(ShopReliefPatches.FirstShopFreeItemConsumePatch),
            typeof(ShopReliefPatches.FirstShopExpireOnManualRestockPatch));

        // A multiplier counts as changed only when it differs from 1 by at least 0.005: 1.004
        // leaves the module off, and 1.01 turns it on. The debt multiplier below uses the same
        // test.
        bool luckActive = 
            ModConfig.EnableLuckMultiplierPatch.Value ||
            Mathf.Abs(ModConfig.BaseLuckMultiplier.Value - 1f) >= 0.005f ||
            Mathf.Abs(ModConfig.StoreLuckMultiplier.Value - 1f) >= 0.005f ||
            Mathf.Abs(ModConfig.ActivationLuckMultiplier.Value - 1f) >= 0.005f;

        TryPatchModule(harmony, "LuckMultiplier", "運気倍率調整", "Luck Multipliers",
            luckActive,
            ModCompatibilityDetector.ConflictCategory.None,
            typeof(LuckMultiplierPatches.BaseLuckMultiplierPatch),
            typeof(LuckMultiplierPatches.StoreLuckMultiplierPatch),
            typeof(LuckMultiplierPatches.ActivationLuckMultiplierPatch));

        // Dual memory cards also switches this module on, so enabling that option applies both
        // DebtMultiplier and DualMemoryCards.
        bool debtActive = 
            ModConfig.EnableDebtMultiplierPatch.Value ||
            Mathf.Abs(ModConfig.DebtMultiplier.Value - 1f) >= 0.005f ||
            ModConfig.DualMemoryCards.Value;

        TryPatchModule(harmony, "DebtMultiplier", "ノルマ倍率カスタム", "Debt Multiplier",
            debtActive,
            ModCompatibilityDetector.ConflictCategory.None,
            typeof(DebtMultiplierPatches.DebtMultiplierAndSecondCardPatch));

        TryPatchModule(harmony, "DualMemoryCards", "メモリーカード2枚持ち", "Dual Memory Cards",
            ModConfig.DualMemoryCards.Value,
            ModCompatibilityDetector.ConflictCategory.None,
            typeof(DualMemoryCardsPatches.DualMemoryCardOpenResetPatch),
            typeof(DualMemoryCardsPatches.DualMemoryCardPickPatch),
            typeof(DualMemoryCardsPatches.SecondaryCardInterestPatch),
            typeof(DualMemoryCardsPatches.SecondaryCard666Patch),
            typeof(DualMemoryCardsPatches.SecondaryCardPhoneEnhancerPatch),
            typeof(DualMemoryCardsPatches.SecondaryCardStoreDiscountPatch),
            typeof(DualMemoryCardsPatches.SecondaryCardSmallPoolBanPatch));

        TryPatchModule(harmony, "SeedLock", "シード値固定", "Seed Lock",
            ModConfig.LockSeedEnabled.Value,
            ModCompatibilityDetector.ConflictCategory.None,
            typeof(SeedLockPatches.LockSeedOnNewRunPatch));

        TryPatchModule(harmony, "ShopReservation", "ショップ出現チャーム予約", "Shop Charm Reservation",
            ModConfig.EnableShopReservationPatch.Value,
            ModCompatibilityDetector.ConflictCategory.None,
            typeof(ShopReservationPatches.StoreRestockReserveCharmsPatch));

        TryPatchModule(harmony, "SymbolOverride", "シンボル出現率直接編集", "Symbol Probability Override",
            ModConfig.EnableSymbolOverridePatch.Value,
            ModCompatibilityDetector.ConflictCategory.None,
            typeof(SymbolOverridePatches.SymbolChanceOverridePatch),
            typeof(SymbolOverridePatches.SymbolChancePercentGuardPatch));

        TryPatchModule(harmony, "RedButtonNoCooldown", "赤ボタンクールダウン撤廃", "Red Button No Cooldown",
            ModConfig.NoRedButtonCooldown.Value,
            ModCompatibilityDetector.ConflictCategory.None,
            typeof(RedButtonNoCooldownPatches.NoRedButtonChargeConsumePatch),
            typeof(RedButtonNoCooldownPatches.RedButtonAlwaysTriggerablePatch),
            typeof(RedButtonNoCooldownPatches.RedButtonPostPressCooldownClearPatch));

        // Either disabling 666 or forcing it applies the same three patches.
        TryPatchModule(harmony, "SixSixSixControl", "666完全制御", "666 Control",
            ModConfig.Disable666.Value || ModConfig.EnableForce666Patch.Value,
            ModCompatibilityDetector.ConflictCategory.None,
            typeof(SixSixSixControlPatches.SixSixSixSpinCountControlPatch),
            typeof(SixSixSixControlPatches.SixSixSixBookedSpinDisablePatch),
            typeof(SixSixSixControlPatches.SixSixSixChanceDisablePatch));

        TryPatchModule(harmony, "DisableGameOver", "ゲームオーバー無効化", "Disable Game Over",
            ModConfig.DisableGameOver.Value,
            ModCompatibilityDetector.ConflictCategory.None,
            typeof(DisableGameOverPatches.DisableGameOverConditionPatch),
            typeof(DisableGameOverPatches.DisableGameOverDieTryPatch),
            typeof(DisableGameOverPatches.DisableGameOverAutoExtraRoundPatch));

        // Speed level 1 is treated as normal speed; only levels above 1 enable the module without
        // its flag.
        bool globalSpeedActive = ModConfig.EnableGlobalSpeedPatch.Value || ModConfig.GlobalSpeedLevel.Value > 1;
        TryPatchModule(harmony, "GlobalSpeed", "ゲーム全体安全倍速", "Global Game Speed",
            globalSpeedActive,
            ModCompatibilityDetector.ConflictCategory.QoLSpeedAndAnim,
            typeof(GlobalSpeedPatches.SafeGlobalSpeedPatch));

        // The 1.01 threshold matches the one the movement patch uses before scaling velocity.
        // ShortenPostDoorEnding enables both this module and PostDoorEndingSpeed, which sit in
        // different conflict categories, so either can be skipped while the other is applied.
        bool isMoveEnabled = ModConfig.EnableMoveAndFunPatch.Value || 
                             ModConfig.MoveSpeedMultiplier.Value > 1.01f ||
                             ModConfig.FunJumpEnabled.Value ||
                             ModConfig.LowGravityEnabled.Value ||
                             ModConfig.ShortenPostDoorEnding.Value;
        TryPatchModule(harmony, "PlayerMoveAndFun", "移動速度・ジャンプ・低重力", "Movement, Jump & Low Gravity",
            isMoveEnabled,
            ModCompatibilityDetector.ConflictCategory.CameraAndFov,
            typeof(PlayerMoveAndFunPatches.PlayerMovementAndFunPatch),
            typeof(PlayerMoveAndFunPatches.CameraFunJumpHeightPatch));

        TryPatchModule(harmony, "PostDoorEndingSpeed", "ドア後移動・演出短縮", "Post-Door Ending Speedup",
            ModConfig.ShortenPostDoorEnding.Value,
            ModCompatibilityDetector.ConflictCategory.QoLSpeedAndAnim,
            typeof(PostDoorEndingSpeedPatches.PostDoorEndingSpeedupPatch));

        // Either the overflow guard or the cap unlock applies all nine patch types together; the
        // module cannot install one set without the other.
        TryPatchModule(harmony, "CurrencyGuardAndCap", "通貨オーバーフロー防止・上限開放", "Currency Overflow Guard & Cap Unlock",
            ModConfig.CurrencyOverflowGuard.Value || ModConfig.UnlockCurrencyCaps.Value,
            ModCompatibilityDetector.ConflictCategory.OverflowAndNumberFormat,
            typeof(CurrencyGuardAndCapPatches.CoinsSafeClampPatch),
            typeof(CurrencyGuardAndCapPatches.DepositSafeClampPatch),
            typeof(CurrencyGuardAndCapPatches.RoundEarnedCoinsSafeClampPatch),
            typeof(CurrencyGuardAndCapPatches.TicketsSafeClampPatch),
            typeof(CurrencyGuardAndCapPatches.TicketsOverflowSafeAddPatch),
            typeof(CurrencyGuardAndCapPatches.InterestRateSafeUnlockPatch),
            typeof(CurrencyGuardAndCapPatches.InterestRateGetSafeUnlockPatch),
            typeof(CurrencyGuardAndCapPatches.DoubleToStringSmartNanGuardPatch),
            typeof(CurrencyGuardAndCapPatches.HugeTicketUiSafeFormatPatch));

        Plugin.Log?.LogInfo($"[PatchManager] Applied {_patchedModules.Count} conditional patch module(s) safely [Sandbox].");
    }

    /// <summary>
    /// Gate for optional modules. A disabled module returns before the conflict check and leaves no
    /// skip record. A conflict records the module with the conflicting mod names and patches
    /// nothing. Otherwise the types go to PatchTypesUnconditional.
    /// </summary>
    private static void TryPatchModule(Harmony harmony, string moduleId, string jpName, string enName, bool enabled, ModCompatibilityDetector.ConflictCategory conflictCategory, params Type[] patchTypes)
    {
        if (!enabled)
        {
            return;
        }

        if (ModCompatibilityDetector.TryGetConflictingMods(conflictCategory, out string conflictingMods))
        {
            ModCompatibilityDetector.RecordModuleSkipped(moduleId, jpName, enName, conflictingMods);
            return;
        }

        PatchTypesUnconditional(harmony, moduleId, patchTypes);
    }

    /// <summary>
    /// Patches each type on its own, so one failure doesn't stop the rest. Null or empty arrays and
    /// null entries are ignored, and exceptions from PatchAll are logged while the loop continues.
    /// The module id is recorded only if at least one type patched: three types with one failure
    /// still count, but three failures don't.
    /// </summary>
    private static void PatchTypesUnconditional(Harmony harmony, string moduleId, params Type[] patchTypes)
    {
        if (patchTypes == null || patchTypes.Length == 0)
        {
            return;
        }

        bool applied = false;
        for (int i = 0; i < patchTypes.Length; i++)
        {
            Type patchType = patchTypes[i];
            if (patchType == null)
            {
                continue;
            }

            try
            {
                harmony.PatchAll(patchType);
                applied = true;
            }
            catch (Exception ex)
            {
                Plugin.Log?.LogError($"[PatchManager] Failed to patch {patchType.FullName}: {ex}");
            }
        }

        if (applied)
        {
            _patchedModules.Add(moduleId);
        }
    }
}

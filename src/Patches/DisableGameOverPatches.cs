/*
 * Keeps a run alive when the disable-game-over option is on. The death check reports false, and
 * DieTry is skipped except during a quick-death restart. Before each slot machine turn-on attempt,
 * a round is added when none remain before the deadline. With the option off or unset, all three
 * patches leave the game unchanged.
 */
using HarmonyLib;
using CloverPitAllInOne.Config;
using CloverPitAllInOne.Features;

namespace CloverPitAllInOne.Patches
{
    internal static class DisableGameOverPatches
    {
        [HarmonyPatch(typeof(GameplayMaster), "IsDeathCondition")]
        internal static class DisableGameOverConditionPatch
        {
            private static void Postfix(ref bool __result)
            {
                try
                {
                    if (ModConfig.DisableGameOver != null && ModConfig.DisableGameOver.Value)
                    {
                        __result = false;
                    }
                }
                catch (System.Exception e)
                {
                    Plugin.Log?.LogError($"[DisableGameOver] Condition: {e}");
                }
            }
        }

        [HarmonyPatch(typeof(GameplayMaster), "DieTry")]
        internal static class DisableGameOverDieTryPatch
        {
            /// <summary>
            /// Returning false skips the original DieTry and hands its caller false through
            /// __result. The original still runs when the option is off, during a quick-death
            /// restart, or after a thrown exception.
            /// </summary>
            private static bool Prefix(ref bool __result)
            {
                try
                {
                    if (ModConfig.DisableGameOver != null && ModConfig.DisableGameOver.Value)
                    {
                        if (!GameplayMaster.restartQuickDeath)
                        {
                            __result = false;
                            RuntimeController.ShowToast("Game Over prevented (Survival Mode)", 2.5f);
                            return false;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Plugin.Log?.LogError($"[DisableGameOver] DieTry: {e}");
                }

                return true;
            }
        }

        [HarmonyPatch(typeof(GameplayMaster), "FCall_SlotMachineTurnOnTry")]
        internal static class DisableGameOverAutoExtraRoundPatch
        {
            private static void Prefix()
            {
                try
                {
                    if (ModConfig.DisableGameOver == null || !ModConfig.DisableGameOver.Value)
                    {
                        return;
                    }

                    // When RoundsLeftToDeadline is 0 or less, one deadline round is added per
                    // turn-on attempt. The Instance check skips this while no gameplay data
                    // exists.
                    if (GameplayData.Instance != null && GameplayData.RoundsLeftToDeadline() <= 0)
                    {
                        GameplayData.DeadlineRoundsIncrement_Manual(1);
                        if (ATMScript.instance != null)
                        {
                            // The ATM strings are refreshed so its display reflects the added
                            // round.
                            ATMScript.instance.UpdateStrings(true);
                        }
                        RuntimeController.ShowToast("Sandbox Survival: +1 Round added automatically", 2.5f);
                    }
                }
                catch (System.Exception e)
                {
                    Plugin.Log?.LogError($"[DisableGameOver] AutoExtraRound: {e}");
                }
            }
        }
    }
}

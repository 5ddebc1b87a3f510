/*
 * Harmony patches that change game results in place: they extend the ending coroutine, adjust the
 * charm limit, shop costs, luck and debt values, and read ModConfig on every call so live edits
 * apply at once. Each patch body is wrapped in try/catch and logs the error, so a failure leaves
 * the game's own result unchanged. The first-shop free item works through one shared flag on
 * MildCheatHelper. The flag is set when a new game initializes the shop, read when capsule
 * costs are computed, and cleared by the first real purchase or by a manual restock.
 */
using HarmonyLib;
using System;
using System.Collections;
using System.Numerics;
using UnityEngine;
using CloverPitAllInOne.Config;

namespace CloverPitAllInOne.Patches
{
    internal static class PostDoorEndingSpeedPatches
    {
        [HarmonyPatch(typeof(GameplayMaster), "EndingCoroutine_Main")]
        internal static class PostDoorEndingSpeedupPatch
        {
            /// <summary>
            /// Coroutine methods return an iterator without running it, so replacing __result here
            /// means the game later starts the wrapper, which drives the original iterator.
            /// </summary>
            private static void Postfix(ref IEnumerator __result)
            {
                try
                {
                    if (ModConfig.ShortenPostDoorEnding != null && ModConfig.ShortenPostDoorEnding.Value)
                    {
                        if (__result != null)
                        {
                            __result = WrapEndingCoroutine(__result);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Plugin.Log?.LogError($"[PostDoorEndingSpeed] {ex}");
                }
            }

            /// <summary>
            /// Each pass of the outer loop is one resumption by Unity; within it the wrapper may
            /// advance the inner iterator several times before yielding.
            /// </summary>
            private static IEnumerator WrapEndingCoroutine(IEnumerator inner)
            {
                while (true)
                {
                    // Re-read on every pass, so turning the option off during the ending drops
                    // back to one inner step per frame. Example: 20 consecutive null yields finish
                    // in 3 frames (8, 8, then 4 plus the end) instead of 20.
                    int steps = (ModConfig.ShortenPostDoorEnding != null && ModConfig.ShortenPostDoorEnding.Value) ? 8 : 1;
                    object yieldedValue = null;
                    for (int i = 0; i < steps; i++)
                    {
                        bool hasNext;
                        try
                        {
                            hasNext = inner.MoveNext();
                        }
                        catch (Exception ex)
                        {
                            Plugin.Log?.LogError($"[PostDoorEndingSpeed] Coroutine: {ex}");
                            // An exception from the game's coroutine ends the wrapper after
                            // logging instead of reaching Unity's coroutine runner.
                            yield break;
                        }
                        if (!hasNext)
                        {
                            yield break;
                        }
                        yieldedValue = inner.Current;
                        // A non-null yield such as a wait object must reach Unity to be honored,
                        // and free roaming, stats, dialogue, credits or the main menu need real
                        // frames for input, so batching stops there and the current value is
                        // yielded.
                        if (yieldedValue != null || GameplayMaster.EndingFreeRoaming || StatsScript.IsEnabled() || DialogueScript.IsEnabled() || EndingCreditsScript.IsEnabled() || MainMenuScript.IsEnabled())
                        {
                            break;
                        }
                    }
                    yield return yieldedValue;
                }
            }
        }
    }

    internal static class MaxCharmsLimitPatches
    {
        [HarmonyPatch(typeof(GameplayData), "MaxEquippablePowerupsGet")]
        internal static class MaxEquippablePowerupsPatch
        {
            private static void Postfix(ref int __result)
            {
                try
                {
                    if (ModConfig.MaxCharmsOffset == null || ModConfig.MaxCharmsOffset.Value == 0)
                        return;

                    // The upper clamp is the inventory's current slot count. Example: game value
                    // 4, offset +3, 6 slots gives 7, clamped to 6. With offset -6 the sum -2 is
                    // raised to 1.
                    int unlockedInventorySize = ItemOrganizerScript.CharmsSlotN();
                    __result = Mathf.Clamp(__result + ModConfig.MaxCharmsOffset.Value, 1, unlockedInventorySize);
                }
                catch (Exception ex)
                {
                    Plugin.Log?.LogError($"[MaxCharmsLimit] {ex}");
                }
            }
        }
    }

    internal static class ShopReliefPatches
    {
        [HarmonyPatch(typeof(StoreCapsuleScript), "RestockCost_Get")]
        internal static class FreeShopRerollPatch
        {
            private static void Postfix(ref BigInteger __result)
            {
                try
                {
                    if (ModConfig.FreeShopReroll != null && ModConfig.FreeShopReroll.Value)
                    {
                        // Applies to every restock cost request while enabled, so the shown price
                        // and the charged price both become zero.
                        __result = BigInteger.Zero;
                    }
                }
                catch (Exception ex)
                {
                    Plugin.Log?.LogError($"[ShopRelief] FreeReroll: {ex}");
                }
            }
        }

        [HarmonyPatch(typeof(StoreCapsuleScript), "InitializeAll")]
        internal static class FirstShopInitPatch
        {
            private static void Postfix(bool isNewGame)
            {
                try
                {
                    // Only a new game sets the flag; loading a save clears it, so an offer left
                    // unused in an earlier game doesn't carry over.
                    if (isNewGame)
                    {
                        Features.MildCheatHelper.ClearSecondaryMemoryCard();
                        Features.MildCheatHelper.FirstShopFreeItemAvailable = ModConfig.FirstShopOneItemFree != null && ModConfig.FirstShopOneItemFree.Value;
                        if (Features.MildCheatHelper.FirstShopFreeItemAvailable)
                        {
                            // Cost texts were already built before this postfix, so they are
                            // refreshed to show the free price.
                            StoreCapsuleScript.RefreshCostTextAll();
                        }
                    }
                    else
                    {
                        Features.MildCheatHelper.FirstShopFreeItemAvailable = false;
                    }
                }
                catch (Exception ex)
                {
                    Plugin.Log?.LogError($"[ShopRelief] FirstShopInit: {ex}");
                }
            }
        }

        [HarmonyPatch(typeof(StoreCapsuleScript), "GetCapsuleCost")]
        internal static class FirstShopFreeItemCostPatch
        {
            private static void Postfix(StoreCapsuleScript __instance, ref BigInteger __result)
            {
                try
                {
                    // The reroll capsule and items already free or negative are excluded, so the
                    // offer applies only to real paid items.
                    if (__instance == null || __instance.isRefreshButton || __result <= BigInteger.Zero) return;

                    if (Features.MildCheatHelper.FirstShopFreeItemAvailable && ModConfig.FirstShopOneItemFree != null && ModConfig.FirstShopOneItemFree.Value)
                    {
                        // Debt index 0 limits the free price to the first deadline's shop even if
                        // the flag was never cleared.
                        if (GameplayData.DebtIndexGet() == 0)
                        {
                            __result = BigInteger.Zero;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Plugin.Log?.LogError($"[ShopRelief] FirstShopCost: {ex}");
                }
            }
        }

        [HarmonyPatch(typeof(StoreCapsuleScript), "BuyTry")]
        internal static class FirstShopFreeItemConsumePatch
        {
            private static void Postfix(int id, StoreCapsuleScript.BuyResult __result)
            {
                try
                {
                    // Only a successful purchase of a non-reroll capsule uses up the offer; the
                    // refresh then restores normal prices on the remaining capsules.
                    if (__result != StoreCapsuleScript.BuyResult.Yes || !Features.MildCheatHelper.FirstShopFreeItemAvailable) return;

                    StoreCapsuleScript sc = StoreCapsuleScript.GetStoreCapsuleById(id);
                    if (sc != null && !sc.isRefreshButton)
                    {
                        Features.MildCheatHelper.FirstShopFreeItemAvailable = false;
                        StoreCapsuleScript.RefreshCostTextAll();
                        Features.RuntimeController.ShowToast("First Shop 1 Free Item used", 2.0f);
                    }
                }
                catch (Exception ex)
                {
                    Plugin.Log?.LogError($"[ShopRelief] FirstShopConsume: {ex}");
                }
            }
        }

        [HarmonyPatch(typeof(StoreCapsuleScript), "Restock")]
        internal static class FirstShopExpireOnManualRestockPatch
        {
            private static void Prefix(bool isFirstRestockOfDeadline, bool isLoadingFromFile)
            {
                try
                {
                    // Runs before the restock, so a player-triggered reroll (neither the
                    // deadline's first restock nor a load from file) forfeits an unused free item.
                    if (!isFirstRestockOfDeadline && !isLoadingFromFile && Features.MildCheatHelper.FirstShopFreeItemAvailable)
                    {
                        Features.MildCheatHelper.FirstShopFreeItemAvailable = false;
                    }
                }
                catch (Exception ex)
                {
                    Plugin.Log?.LogError($"[ShopRelief] FirstShopExpire: {ex}");
                }
            }
        }
    }

    internal static class LuckMultiplierPatches
    {
        [HarmonyPatch(typeof(GameplayData), "LuckGet")]
        internal static class BaseLuckMultiplierPatch
        {
            private static void Postfix(ref float __result)
            {
                try
                {
                    if (ModConfig.BaseLuckMultiplier == null) return;
                    float mult = ModConfig.BaseLuckMultiplier.Value;
                    // Multiplying zero or negative luck would leave it at zero or push it lower,
                    // so those cases instead get a flat bonus when mult is above 1. Example: luck
                    // 0 at 3.0x becomes 3.0; luck 2 at 3.0x becomes 6. Below 1.0x, non-positive
                    // luck is left as is.
                    if (Mathf.Abs(mult - 1.0f) < 0.001f) return;

                    if (__result > 0)
                    {
                        __result *= mult;
                    }
                    else if (mult > 1.0f)
                    {
                        __result += (mult - 1.0f) * 1.5f;
                    }
                }
                catch (Exception ex)
                {
                    Plugin.Log?.LogError($"[LuckMultiplier] Base: {ex}");
                }
            }
        }

        [HarmonyPatch(typeof(GameplayData), "StoreLuckGet")]
        internal static class StoreLuckMultiplierPatch
        {
            private static void Postfix(ref float __result)
            {
                try
                {
                    if (ModConfig.StoreLuckMultiplier == null) return;
                    float mult = ModConfig.StoreLuckMultiplier.Value;
                    // Unlike base luck, store and activation luck are multiplied whatever their
                    // sign.
                    if (Mathf.Abs(mult - 1.0f) >= 0.001f)
                    {
                        __result *= mult;
                    }
                }
                catch (Exception ex)
                {
                    Plugin.Log?.LogError($"[LuckMultiplier] Store: {ex}");
                }
            }
        }

        [HarmonyPatch(typeof(GameplayData), "ActivationLuckGet")]
        internal static class ActivationLuckMultiplierPatch
        {
            private static void Postfix(ref float __result)
            {
                try
                {
                    if (ModConfig.ActivationLuckMultiplier == null) return;
                    float mult = ModConfig.ActivationLuckMultiplier.Value;
                    if (Mathf.Abs(mult - 1.0f) >= 0.001f)
                    {
                        __result *= mult;
                    }
                }
                catch (Exception ex)
                {
                    Plugin.Log?.LogError($"[LuckMultiplier] Activation: {ex}");
                }
            }
        }
    }

    internal static class DebtMultiplierPatches
    {
        [HarmonyPatch(typeof(GameplayData), "DebtGetExt")]
        internal static class DebtMultiplierAndSecondCardPatch
        {
            private static void Postfix(ref BigInteger __result)
            {
                try
                {
                    // The else-if lets only one secondary card apply; BigInteger division
                    // truncates, so a debt of 7 becomes 3.
                    if (Features.MildCheatHelper.IsSecondaryCard(RunModifierScript.Identifier.InterestCharm))
                    {
                        __result *= 2;
                    }
                    else if (Features.MildCheatHelper.IsSecondaryCard(RunModifierScript.Identifier.BlueCharm))
                    {
                        __result /= 2;
                    }

                    if (ModConfig.DebtMultiplier != null && Mathf.Abs(ModConfig.DebtMultiplier.Value - 1.0f) >= 0.005f)
                    {
                        // Works in whole percent so the arithmetic stays in BigInteger. Example:
                        // 1.25 becomes 125, and 1000 * 125 / 100 = 1250; multiplying before
                        // dividing avoids losing the fraction.
                        int pctAdj = Mathf.Clamp(Mathf.RoundToInt(ModConfig.DebtMultiplier.Value * 100f), 10, 500);
                        __result = __result * pctAdj / 100;
                    }

                    // Halving or scaling down can truncate a small debt to 0, so the result is
                    // floored at 1; for example, a debt of 1 halved becomes 0 and is raised back
                    // to 1.
                    if (__result < 1) __result = BigInteger.One;
                }
                catch (Exception ex)
                {
                    Plugin.Log?.LogError($"[DebtMultiplier] {ex}");
                }
            }
        }
    }
}

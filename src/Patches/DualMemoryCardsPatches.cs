/*
 * Lets the player pick two run-modifier cards in the subscription deck box, then applies the
 * second card's bonuses. The static pick stage is the shared state. Opening a deck box resets it
 * to 0, and a subscription box also clears any stored secondary card. The PickCard prefix uses the
 * stage: the first eligible pick sets the current run modifier and keeps the box open, and a
 * different second pick stores the secondary card and closes it. The remaining postfixes each
 * check whether a given identifier is the secondary card and adjust one getter: interest rate, 666
 * chance, phone picks, store discount or banned powerups.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using CloverPitAllInOne.Features;
using CloverPitAllInOne.Config;

namespace CloverPitAllInOne.Patches
{
    /// <summary>
    /// Dual memory cards patches.
    /// Intercepts PickCard in subscription deck boxes to queue a second card,
    /// and patches secondary card effect checks into gameplay logic.
    /// </summary>
    internal static class DualMemoryCardsPatches
    {
        // pick stage, reset on UI open
        private static int _dualCardPickStage;

        // Cached field refs to avoid reflection per-call in hot gameplay paths
        private static readonly AccessTools.FieldRef<DeckBoxUI, List<CardScript>> DeckCardsListRef =
            AccessTools.FieldRefAccess<DeckBoxUI, List<CardScript>>("_cardsList");
        /// <summary>
        /// Reads the box's current card index, used to find which card the player is confirming.
        /// </summary>
        private static readonly AccessTools.FieldRef<DeckBoxUI, int> DeckNavIndexRef =
            AccessTools.FieldRefAccess<DeckBoxUI, int>("cardNavigationIndex");

        [HarmonyPatch(typeof(DeckBoxUI), nameof(DeckBoxUI.Open))]
        internal static class DualMemoryCardOpenResetPatch
        {
            private static void Prefix(DeckBoxUI.UiKind uiKind)
            {
                try
                {
                    // Reset on every open, so a pair left unfinished at stage 1 never carries over
                    // into the next box.
                    _dualCardPickStage = 0;
                    if (uiKind == DeckBoxUI.UiKind.SubscriptionChoice)
                    {
                        // Only the subscription choice starts a fresh pair, so the old secondary
                        // card is cleared there and kept for other box kinds.
                        MildCheatHelper.ClearSecondaryMemoryCard();
                    }
                }
                catch (Exception ex) { Plugin.Log?.LogError("[DualMemoryCards] OpenReset: " + ex); }
            }
        }

        [HarmonyPatch(typeof(DeckBoxUI), nameof(DeckBoxUI.PickCard))]
        internal static class DualMemoryCardPickPatch
        {
            /// <summary>
            /// Returning true lets the original PickCard run. Returning false skips it and hands
            /// __result back to the caller instead.
            /// </summary>
            private static bool Prefix(DeckBoxUI __instance, ref bool __result)
            {
                try
                {
                    if (__instance == null || ModConfig.DualMemoryCards == null || !ModConfig.DualMemoryCards.Value)
                        return true;

                    if (!DeckBoxUI.IsPickingCard(true)) return true;

                    List<CardScript> cards = DeckCardsListRef.Invoke(__instance);
                    int navIdx = DeckNavIndexRef.Invoke(__instance);
                    // An empty list or an out-of-range index falls back to the game's own
                    // handling.
                    if (cards == null || navIdx < 0 || navIdx >= cards.Count) return true;

                    CardScript card = cards[navIdx];
                    if (card == null || card.IsFaceDown()) return true;
                    // A card qualifies if either foil level is 2 or more, its identifier is zero,
                    // or it is owned. Any other card goes to the original PickCard.
                    if (!(Panik.Data.game.DesiredFoilLevelGet(card.identifier) >= 2
                        || Panik.Data.game.RunModifier_FoilLevel_Get(card.identifier) >= 2
                        || card.identifier == (RunModifierScript.Identifier)0
                        || Panik.Data.game.RunModifier_OwnedCount_Get(card.identifier) > 0))
                        return true;

                    // --- Stage 0: Primary pick ---
                    if (_dualCardPickStage == 0)
                    {
                        // The first pick becomes the game's current run modifier immediately, so
                        // the duplicate check below can compare against it.
                        GameplayData.RunModifier_SetCurrent(card.identifier, true);
                        Panik.Sound.Play("SoundCardSelectSummon", 1f, 1f);
                        _dualCardPickStage = 1;
                        string cardName = MildCheatHelper.GetRunModifierDisplayName(card.identifier);
                        RuntimeController.ShowToast("Card 1: " + cardName + " -> Pick 2nd card!", 4f);
                        // False, with the original skipped, keeps the box open for the second
                        // pick.
                        __result = false;
                        return false;
                    }

                    // --- Stage 1: Secondary pick ---
                    if (card.identifier == GameplayData.RunModifier_GetCurrent() && card.identifier != (RunModifierScript.Identifier)0)
                    {
                        // Rejects the primary card again, unless its identifier is zero. The stage
                        // stays at 1, so the player can pick once more.
                        Panik.Sound.Play("SoundMenuError", 1f, 1f);
                        Panik.CameraGame.Shake(1f);
                        RuntimeController.ShowToast("Pick a different 2nd card!", 2.5f);
                        __result = false;
                        return false;
                    }

                    MildCheatHelper.SetSecondaryMemoryCard(card.identifier, true);
                    Panik.Sound.Play("SoundCardSelectSummon", 1f, 1f);
                    // Back to stage 0, so a later box starts with a primary pick again.
                    _dualCardPickStage = 0;
                    string secondaryName = MildCheatHelper.GetRunModifierDisplayName(card.identifier);
                    RuntimeController.ShowToast("Card 2: " + secondaryName, 3.2f);
                    // True reports a completed pick, letting the caller close the box as for a
                    // normal selection.
                    __result = true;
                    return false;
                }
                catch (Exception ex) { Plugin.Log?.LogError("[DualMemoryCards] PickCard: " + ex); return true; }
            }
        }

        // Secondary card effect: interest rate bonus from debt index
        [HarmonyPatch(typeof(GameplayData), nameof(GameplayData.InterestRateGet))]
        internal static class SecondaryCardInterestPatch
        {
            private static void Postfix(ref float __result)
            {
                try
                {
                    if (MildCheatHelper.IsSecondaryCard(RunModifierScript.Identifier.ENGAGER))
                    {
                        // Example: debt index 5 adds 10 points, while index 10 adds min(20, 16) =
                        // 16. A base of 90 plus 16 is clamped to 100.
                        int debtIdx = GameplayData.DebtIndexGet().CastToInt();
                        __result = UnityEngine.Mathf.Clamp(__result + UnityEngine.Mathf.Min((2 * debtIdx), 16), 0f, 100f);
                    }
                }
                catch (Exception ex) { Plugin.Log?.LogError("[DualMemoryCards] Interest: " + ex); }
            }
        }

        // Secondary card effect: 666 chance
        [HarmonyPatch(typeof(GameplayData), nameof(GameplayData.SixSixSix_ChanceGet))]
        internal static class SecondaryCard666Patch
        {
            private static void Postfix(ref float __result)
            {
                try
                {
                    // MOTORMOUTH is tested first and doubles the chance. WAGER applies only in the
                    // Hand phase, halving after a small last bet and doubling otherwise.
                    if (MildCheatHelper.IsSecondaryCard(RunModifierScript.Identifier.MOTORMOUTH))
                        __result = __result * 2f;
                    else if (MildCheatHelper.IsSecondaryCard(RunModifierScript.Identifier.WAGER)
                        && GameplayMaster.GetGamePhase() == GameplayMaster.GamePhase.Hand)
                        __result = __result * (GameplayData.LastBet_IsSmallGet() ? 0.5f : 2f);
                }
                catch (Exception ex) { Plugin.Log?.LogError("[DualMemoryCards] 666: " + ex); }
            }
        }

        // Secondary card effect: phone pick count
        [HarmonyPatch(typeof(GameplayData), nameof(GameplayData.PhonePickMultiplierGet))]
        internal static class SecondaryCardPhoneEnhancerPatch
        {
            private static void Postfix(ref int __result)
            {
                try
                {
                    // One extra phone pick on top of the multiplier the game computed.
                    if (MildCheatHelper.IsSecondaryCard(RunModifierScript.Identifier.PHONE_ENHANCER))
                        __result = __result + 1;
                }
                catch (Exception ex) { Plugin.Log?.LogError("[DualMemoryCards] PhoneEnhancer: " + ex); }
            }
        }

        // Secondary card effect: store discount
        [HarmonyPatch(typeof(StoreCapsuleScript), nameof(StoreCapsuleScript.PowerupDiscountGet))]
        internal static class SecondaryCardStoreDiscountPatch
        {
            private static void Postfix(ref long __result)
            {
                try
                {
                    // Adds 1 to the discount value the store already computed.
                    if (MildCheatHelper.IsSecondaryCard(RunModifierScript.Identifier.STORE_DISCOUNT))
                        __result = __result + 1;
                }
                catch (Exception ex) { Plugin.Log?.LogError("[DualMemoryCards] StoreDiscount: " + ex); }
            }
        }

        // Secondary card effect: smaller powerup pools
        [HarmonyPatch(typeof(PowerupScript), nameof(PowerupScript.IsBanned))]
        internal static class SecondaryCardSmallPoolBanPatch
        {
            private static void Postfix(PowerupScript.Archetype archetype, ref bool __result)
            {
                try
                {
                    // Only turns an unbanned result into banned, for these four archetypes. It
                    // never lifts a ban the game set.
                    if (!__result && MildCheatHelper.IsSecondaryCard(RunModifierScript.Identifier.SMALL_POOLS))
                    {
                        if (archetype == PowerupScript.Archetype.NoHands
                            || archetype == PowerupScript.Archetype.DoubleHand
                            || archetype == PowerupScript.Archetype.HandSize
                            || archetype == PowerupScript.Archetype.HandLevel)
                            __result = true;
                    }
                }
                catch (Exception ex) { Plugin.Log?.LogError("[DualMemoryCards] SmallPool: " + ex); }
            }
        }
    }
}

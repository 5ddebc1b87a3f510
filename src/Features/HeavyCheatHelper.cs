/*
 * Actions and state for Sandbox sub-tabs 1-3 and the patches that read them: the charm list and
 * direct give/remove, the shop reservation queue, forced symbol chances and the forced 666, and
 * currency, spins, rounds, debt and red button changes. Every action returns a localized status
 * message and refuses outside a run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Numerics;
using CloverPitAllInOne.Patches;
using CloverPitAllInOne.UI;

namespace CloverPitAllInOne.Features
{
    /// <summary>
    /// All state is held in static fields shared by the menu and the patches. The reservation
    /// queue, the forced symbols and the saved weights outlast a run unless ClearReservations or
    /// ResetAllSymbolChances empties them.
    /// </summary>
    public static class HeavyCheatHelper
    {
        /// <summary>
        /// A snapshot of one charm, built by GetAllCharms for the menu's list.
        /// </summary>
        public sealed class CharmInfo
        {
            public PowerupScript.Identifier Id;
            public string DisplayName;
            /// <summary>
            /// The tag is "SK" for skeleton, "IN" for instant and "N" otherwise. Skeleton wins when
            /// a charm is both skeleton and instant.
            /// </summary>
            public string CategoryTag;
            public bool IsInstant;
            public bool IsSkeleton;
            /// <summary>Lower-case name and identifier, matched by the menu's search.</summary>
            public string SearchKey;
        }

        /// <summary>Placed into the shop, in order, by the next restock (ShopReservationPatches).</summary>
        public static readonly List<PowerupScript.Identifier> ReservedShopCharms = new List<PowerupScript.Identifier>();

        /// <summary>Same order as the menu's symbol label keys.</summary>
        public static readonly SymbolScript.Kind[] EditableSymbols =
        {
            SymbolScript.Kind.Lemon, SymbolScript.Kind.Cherry, SymbolScript.Kind.Clover, SymbolScript.Kind.Bell,
            SymbolScript.Kind.Diamond, SymbolScript.Kind.Coins, SymbolScript.Kind.Seven
        };

        public static readonly HashSet<SymbolScript.Kind> ForcedZeroSymbols = new HashSet<SymbolScript.Kind>();
        /// <summary>
        /// Null means no symbol is forced to 100%. Only one kind can hold it at a time.
        /// </summary>
        public static SymbolScript.Kind? ForcedHundredSymbol { get; set; }
        /// <summary>
        /// This property is only declared here. Nothing in this class sets or clears it.
        /// </summary>
        public static bool Force666NextSpin { get; set; }

        /// <summary>Weights the editor changed, as the run had them, so a reset can put them back.</summary>
        private static readonly Dictionary<SymbolScript.Kind, float> OriginalWeights = new Dictionary<SymbolScript.Kind, float>();

        /// <summary>
        /// Every action below checks this first and returns the common.not_in_run message when it
        /// is false.
        /// </summary>
        public static bool IsInRun()
        {
            return GameplayData.Instance != null && GameplayMaster.instance != null;
        }

        // -------- Charms --------
        public static List<CharmInfo> GetAllCharms()
        {
            var charms = new List<CharmInfo>();
            // Outside a run the list is empty, not null.
            if (!IsInRun())
            {
                return charms;
            }
            foreach (PowerupScript.Identifier id in Enum.GetValues(typeof(PowerupScript.Identifier)))
            {
                // Default_NONE and Card are skipped without a lookup. Any other id that
                // GetPowerup_Quick cannot resolve is skipped too.
                PowerupScript p = id == PowerupScript.Identifier.Default_NONE || id == PowerupScript.Identifier.Card ? null : PowerupScript.GetPowerup_Quick(id);
                if (p == null)
                {
                    continue;
                }
                // The name is fetched once and used both for display and for the search key.
                string name = SafeGetPowerupDisplayName(p);
                // A name "Foo Bar" with id FooBar gives the SearchKey "foo bar foobar".
                charms.Add(new CharmInfo
                {
                    Id = id,
                    DisplayName = name,
                    CategoryTag = p.isSkeleton ? "SK" : (p.IsInstantPowerup() ? "IN" : "N"),
                    IsInstant = p.IsInstantPowerup(),
                    IsSkeleton = p.isSkeleton,
                    SearchKey = (name + " " + id).ToLowerInvariant()
                });
            }
            return charms;
        }

        public static string GetCharmDisplayName(PowerupScript.Identifier id)
        {
            PowerupScript p = PowerupScript.GetPowerup_Quick(id);
            // An id with no charm falls back to the enum name.
            return p != null ? SafeGetPowerupDisplayName(p) : id.ToString();
        }

        /// <summary>Falls back to the identifier when the game has no name for the charm.</summary>
        public static string SafeGetPowerupDisplayName(PowerupScript powerup)
        {
            if (powerup == null)
            {
                return "?";
            }
            // If NameGet throws or returns an empty name, the identifier's name is used instead.
            try
            {
                string name = powerup.NameGet();
                return string.IsNullOrEmpty(name) ? powerup.identifier.ToString() : name;
            }
            catch (Exception)
            {
                return powerup.identifier.ToString();
            }
        }

        public static bool IsCharmEquippedOrInDrawer(PowerupScript.Identifier id)
        {
            // The check is true if the id is in either equipped list or in the drawer. Owned
            // tolerates null lists and null slots.
            return Owned(PowerupScript.list_EquippedNormal, id) || Owned(PowerupScript.list_EquippedSkeleton, id) || Owned(PowerupScript.array_InDrawer, id);
        }

        private static bool Owned(IEnumerable<PowerupScript> charms, PowerupScript.Identifier id)
        {
            return charms != null && charms.Any(p => p != null && p.identifier == id);
        }

        /// <summary>
        /// Unlocks the charm and equips it (an instant one takes effect at once). With ignoreSpace a
        /// normal charm is equipped past the slot limit; otherwise it goes to the drawer when full.
        /// </summary>
        public static string GiveCharmDirect(PowerupScript.Identifier id, bool ignoreSpace)
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            PowerupScript p = PowerupScript.GetPowerup_Quick(id);
            // The name is taken before the null check. GetCharmDisplayName copes with an unknown
            // id.
            string name = GetCharmDisplayName(id);
            if (p == null)
            {
                return Localization.F("t3.msg.unknown_charm", id);
            }
            // Instant charms skip the ownership check, so they can be given again while one is
            // held.
            if (!p.IsInstantPowerup() && IsCharmEquippedOrInDrawer(id))
            {
                return Localization.F("t3.msg.already_owned", name);
            }
            // The charm is unlocked before Equip is tried.
            if (!PowerupScript.IsUnlocked(id))
            {
                PowerupScript.UnlockExt(id, false, false);
            }
            if (ignoreSpace)
            {
                // The flag is set just before Equip, so it applies to this give only if Equip is
                // the next call to read it.
                PowerupScript.EquipFlag_IgnoreSpaceCondition();
            }
            // PutInDrawer is tried only when Equip returns false. The give fails only if both
            // return false.
            bool given = PowerupScript.Equip(id, false, false) || PowerupScript.PutInDrawer(id);
            // Placement and the red button are refreshed even when the give failed.
            PowerupScript.RefreshPlacementAll();
            RedButtonScript.ButtonVisualsRefresh();
            if (!given)
            {
                return Localization.F("t3.msg.give_failed", name);
            }
            return Localization.F(p.IsInstantPowerup() ? "t3.msg.triggered" : "t3.msg.given", name);
        }

        public static string RemoveCharmDirect(PowerupScript.Identifier id)
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            // When Unequip returns false, nothing is refreshed and the charm is reported as not
            // owned.
            if (!PowerupScript.Unequip(id))
            {
                return Localization.F("t3.msg.not_owned", GetCharmDisplayName(id));
            }
            PowerupScript.RefreshPlacementAll();
            PowerupScript.ModifiedPowerups_EquippedCounter_Refresh();
            RedButtonScript.ButtonVisualsRefresh();
            return Localization.F("t3.msg.removed", GetCharmDisplayName(id));
        }

        public static string RemoveAllEquippedNormalCharms()
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            int removed = 0;
            // A copy of the list is walked, so Unequip can change list_EquippedNormal without
            // breaking the loop. Skeleton charms are left alone.
            foreach (PowerupScript p in PowerupScript.list_EquippedNormal.ToList())
            {
                if (p != null && PowerupScript.Unequip(p.identifier))
                {
                    // The count covers only successful unequips, and null entries are skipped.
                    removed++;
                }
            }
            PowerupScript.RefreshPlacementAll();
            PowerupScript.ModifiedPowerups_EquippedCounter_Refresh();
            RedButtonScript.ButtonVisualsRefresh();
            return Localization.F("t3.msg.removed_all", removed);
        }

        // -------- Shop reservation --------
        public static string ReserveCharmForShop(PowerupScript.Identifier id)
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            string name = GetCharmDisplayName(id);
            // Duplicates are refused. The queue keeps insertion order, which
            // ShopReservationPatches uses when filling the shop.
            if (ReservedShopCharms.Contains(id))
            {
                return Localization.F("t3.msg.already_reserved", name);
            }
            ReservedShopCharms.Add(id);
            // The count given is the new item's place in the queue: with two reserved, the third
            // reservation reports 3.
            return Localization.F("t3.msg.reserved", name, ReservedShopCharms.Count);
        }

        public static void RemoveReservationAt(int index)
        {
            // An index out of range is ignored without a message.
            if (index >= 0 && index < ReservedShopCharms.Count)
            {
                ReservedShopCharms.RemoveAt(index);
            }
        }

        public static void ClearReservations()
        {
            ReservedShopCharms.Clear();
        }

        /// <summary>A manual restock, so the reservation patch fills the shop from the queue.</summary>
        public static string ForceRestockShopNow()
        {
            // A missing shop list gives the same not-in-run message as having no run.
            if (!IsInRun() || StoreCapsuleScript.list == null)
            {
                return Localization.T("common.not_in_run");
            }
            StoreCapsuleScript.Restock(false, false, null);
            return Localization.T("t3.msg.restocked");
        }

        // -------- Symbols & 666 --------
        public static float GetSymbolBaseWeight(SymbolScript.Kind kind)
        {
            // Both getters return 0 outside a run.
            return IsInRun() ? GameplayData.Symbol_Chance_GetBase(kind) : 0f;
        }

        public static float GetSymbolEffectivePercent(SymbolScript.Kind kind)
        {
            return IsInRun() ? GameplayData.Symbol_Chance_GetAsPercentage(kind) : 0f;
        }

        public static string SetSymbolWeight(SymbolScript.Kind kind, float weight)
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            // Only the first edit of a kind saves the run's weight. If the base is 3 and it is set
            // to 5 and then 8, a reset restores 3.
            if (!OriginalWeights.ContainsKey(kind))
            {
                OriginalWeights[kind] = GameplayData.Symbol_Chance_GetBase(kind);
            }
            GameplayData.Symbol_Chance_Set(kind, weight);
            // The weight is shown with one decimal in invariant culture, so 7 shows as "7.0".
            return Localization.F("t3.msg.sym_weight", kind, weight.ToString("0.0", CultureInfo.InvariantCulture));
        }

        /// <summary>Toggles the symbol's forced 0%; forcing it to 0% ends its forced 100%.</summary>
        public static string SetSymbolZero(SymbolScript.Kind kind, string label)
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            // This runs before the toggle, so the 100% is cleared both when the 0% is turned on
            // and when it is turned off.
            if (ForcedHundredSymbol == kind)
            {
                ForcedHundredSymbol = null;
            }
            // Remove returns true only if the kind was already forced, which makes this call turn
            // the 0% off.
            if (ForcedZeroSymbols.Remove(kind))
            {
                return Localization.F("t3.msg.sym_zero_off", label);
            }
            ForcedZeroSymbols.Add(kind);
            return Localization.F("t3.msg.sym_zero_on", label);
        }

        /// <summary>Toggles the one symbol forced to 100%; every other symbol then shows 0%.</summary>
        public static string SetSymbolHundred(SymbolScript.Kind kind, string label)
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            // Choosing the forced kind again clears it. Choosing another kind replaces it.
            if (ForcedHundredSymbol == kind)
            {
                ForcedHundredSymbol = null;
                return Localization.F("t3.msg.sym_hundred_off", label);
            }
            ForcedHundredSymbol = kind;
            return Localization.F("t3.msg.sym_hundred_on", label);
        }

        public static string ResetAllSymbolChances()
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            // Both forced states are cleared, then only the edited weights are restored.
            // Forgetting them afterwards lets the next edit save the current weight again.
            ForcedZeroSymbols.Clear();
            ForcedHundredSymbol = null;
            foreach (var kv in OriginalWeights)
            {
                GameplayData.Symbol_Chance_Set(kv.Key, kv.Value);
            }
            OriginalWeights.Clear();
            return Localization.T("t3.msg.sym_reset");
        }

        // -------- Currency & progress --------
        public static string AddCoins(BigInteger amount)
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            // A negative amount lowers the coins. The text overload accepts a leading sign, so
            // "-50" subtracts 50.
            GameplayData.CoinsSet(GameplayData.CoinsGet() + amount);
            GeneralUiScript.CoinsTextInstantUpdate();
            // The ATM strings are refreshed only when an ATM instance exists.
            ATMScript.instance?.UpdateStrings(true);
            return Localization.F("t3.msg.coins_added", amount.ToStringSmart(), GameplayData.CoinsGet().ToStringSmart());
        }

        public static string AddCoins(string amountText)
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            // Null text is treated as empty, fails to parse, and the bad-number message shows the
            // original text.
            if (!BigInteger.TryParse((amountText ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out BigInteger amount))
            {
                return Localization.F("t3.msg.bad_number", amountText);
            }
            return AddCoins(amount);
        }

        public static string AddTickets(long amount)
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            GameplayData.CloverTicketsAdd(amount);
            return Localization.F("t3.msg.tickets_added", amount, GameplayData.CloverTicketsGet());
        }

        public static string AddTickets(string amountText)
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            // Text outside the range of long fails to parse, as does any text that is not a whole
            // number.
            if (!long.TryParse((amountText ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out long amount))
            {
                return Localization.F("t3.msg.bad_number", amountText);
            }
            return AddTickets(amount);
        }

        public static string AddSpinsLeft(int count)
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            // No range check is made, so a negative count reduces the spins left.
            GameplayData.SpinsLeftSet(GameplayData.SpinsLeftGet() + count);
            return Localization.F("t3.msg.spins_added", count, GameplayData.SpinsLeftGet());
        }

        public static string AddRoundsLeft(int count)
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            GameplayData.DeadlineRoundsIncrement_Manual(count);
            ATMScript.instance?.UpdateStrings(true);
            return Localization.F("t3.msg.rounds_added", count, GameplayData.RoundsLeftToDeadline());
        }

        /// <summary>Deposits the missing amount for free, so the current deadline's debt is met.</summary>
        public static string InstantClearCurrentDebt()
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            BigInteger missing = GameplayData.DebtMissingGet();
            // A missing amount of zero or less means the debt is already met, and nothing changes.
            if (missing <= BigInteger.Zero)
            {
                return Localization.T("t3.msg.no_debt");
            }
            // Only the deposit rises, and coins are not touched. If DebtMissingGet returns 400 and
            // the deposit is 600, the deposit becomes 1000.
            GameplayData.DepositSet(GameplayData.DepositGet() + missing);
            ATMScript.instance?.UpdateStrings(true);
            return Localization.F("t3.msg.debt_cleared", missing.ToStringSmart());
        }

        public static string ResetAllRedButtonChargesNow()
        {
            if (!IsInRun())
            {
                return Localization.T("common.not_in_run");
            }
            GameplayData.Powerup_ButtonChargesUsed_ResetAll(false);
            RedButtonScript.ButtonVisualsRefresh();
            return Localization.T("t3.msg.recharged");
        }

        /// <summary>
        /// The survival patches are installed only at start, so turning the option on when they were
        /// not says a restart is needed.
        /// </summary>
        public static void OnDisableGameOverToggled(bool enabled)
        {
            // Every toggle is logged. The restart toast appears only when turning the option on
            // while the module is not patched, and turning it off shows nothing.
            Plugin.Log?.LogInfo("[DisableGameOver] " + (enabled ? "ON" : "OFF"));
            if (enabled && !PatchManager.IsModulePatched("DisableGameOver"))
            {
                RuntimeController.ShowToast(Localization.T("t3.msg.god_restart"), 3f);
            }
        }
    }
}

/*
 * Harmony patches that, when the overflow-guard setting is on, clamp the arguments passed to the
 * game's coin, deposit, round-earnings and ticket setters, and limit ticket additions so the total
 * stays between zero and a fixed ceiling. A second setting raises the interest-rate ceiling from
 * 100 to 10000: the value is written straight into the private rate field after the setter runs
 * and read back from it in the getter. Each patch checks its config entries for null before
 * reading them, and catches and logs any exception so the game's own call goes on. Two display
 * patches adjust text: a non-finite double prints as "0", and large ticket counts are drawn
 * through the BigInteger formatter.
 */
using System;
using System.Numerics;
using HarmonyLib;
using TMPro;
using CloverPitAllInOne.Features;
using CloverPitAllInOne.Config;

namespace CloverPitAllInOne.Patches
{
    /// <summary>
    /// Currency overflow guard + optional cap raising.
    /// Safe BigInteger clamping with optional high cap expansion.
    /// </summary>
    internal static class CurrencyGuardAndCapPatches
    {
        // Cached field refs to avoid repeated reflection per frame in UI updates
        private static readonly AccessTools.FieldRef<GameplayData, float> InterestRateFieldRef =
            AccessTools.FieldRefAccess<GameplayData, float>("interestRate");
        /// <summary>
        /// By-ref accessor to the UI's private ticketsOld counter, so the UI postfix can both read
        /// it and overwrite it in place.
        /// </summary>
        private static readonly AccessTools.FieldRef<GeneralUiScript, long> TicketsOldRef =
            AccessTools.FieldRefAccess<GeneralUiScript, long>("ticketsOld");
        /// <summary>
        /// Accessor to the UI's ticket label, whose text the UI postfix replaces for large counts.
        /// </summary>
        private static readonly AccessTools.FieldRef<GeneralUiScript, TextMeshProUGUI> TextTicketsRef =
            AccessTools.FieldRefAccess<GeneralUiScript, TextMeshProUGUI>("textTickets");

        /// <summary>
        /// Priority.Last makes this prefix run after other prefixes on CoinsSet, so the clamp
        /// applies to the argument the setter finally receives.
        /// </summary>
        [HarmonyPatch(typeof(GameplayData), nameof(GameplayData.CoinsSet))]
        [HarmonyPriority(Priority.Last)]
        internal static class CoinsSafeClampPatch
        {
            private static void Prefix(ref BigInteger value)
            {
                try
                {
                    if (ModConfig.CurrencyOverflowGuard != null && ModConfig.CurrencyOverflowGuard.Value)
                    {
                        // The setter then stores whatever ClampSafeCoins returns in place of the
                        // caller's value.
                        value = FunAndCapHelper.ClampSafeCoins(value);
                    }
                }
                catch (Exception ex) { Plugin.Log?.LogError("[CurrencyGuard] CoinsSet: " + ex); }
            }
        }

        /// <summary>
        /// Deposits use the same clamp as coins, so both stay within the range ClampSafeCoins
        /// enforces.
        /// </summary>
        [HarmonyPatch(typeof(GameplayData), nameof(GameplayData.DepositSet))]
        [HarmonyPriority(Priority.Last)]
        internal static class DepositSafeClampPatch
        {
            private static void Prefix(ref BigInteger value)
            {
                try
                {
                    if (ModConfig.CurrencyOverflowGuard != null && ModConfig.CurrencyOverflowGuard.Value)
                    {
                        value = FunAndCapHelper.ClampSafeCoins(value);
                    }
                }
                catch (Exception ex) { Plugin.Log?.LogError("[CurrencyGuard] DepositSet: " + ex); }
            }
        }

        /// <summary>
        /// Round earnings go through the same clamp as coins and deposits.
        /// </summary>
        [HarmonyPatch(typeof(GameplayData), nameof(GameplayData.RoundEarnedCoinsSet))]
        [HarmonyPriority(Priority.Last)]
        internal static class RoundEarnedCoinsSafeClampPatch
        {
            private static void Prefix(ref BigInteger value)
            {
                try
                {
                    if (ModConfig.CurrencyOverflowGuard != null && ModConfig.CurrencyOverflowGuard.Value)
                    {
                        value = FunAndCapHelper.ClampSafeCoins(value);
                    }
                }
                catch (Exception ex) { Plugin.Log?.LogError("[CurrencyGuard] RoundEarnedCoinsSet: " + ex); }
            }
        }

        /// <summary>
        /// Tickets are a long rather than a BigInteger, so they get an explicit range here instead
        /// of ClampSafeCoins.
        /// </summary>
        [HarmonyPatch(typeof(GameplayData), nameof(GameplayData.CloverTicketsSet))]
        [HarmonyPriority(Priority.Last)]
        internal static class TicketsSafeClampPatch
        {
            private static void Prefix(ref long value)
            {
                try
                {
                    if (ModConfig.CurrencyOverflowGuard != null && ModConfig.CurrencyOverflowGuard.Value)
                    {
                        // Tickets are long; cap at a sane maximum
                        if (value < 0) value = 0;
                        // The ceiling sits just below long.MaxValue (about 9.22e18); for example
                        // -5 becomes 0 and long.MaxValue becomes 9_000_000_000_000_000_000.
                        if (value > FunAndCapHelper.SafeMaxTickets) value = FunAndCapHelper.SafeMaxTickets;
                    }
                }
                catch (Exception ex) { Plugin.Log?.LogError("[CurrencyGuard] TicketsSet: " + ex); }
            }
        }

        /// <summary>
        /// Rewrites the amount to add rather than the total, so the sum that CloverTicketsAdd
        /// computes lands inside 0 to the ceiling.
        /// </summary>
        [HarmonyPatch(typeof(GameplayData), nameof(GameplayData.CloverTicketsAdd))]
        [HarmonyPriority(Priority.Last)]
        internal static class TicketsOverflowSafeAddPatch
        {
            private static void Prefix(ref long value)
            {
                try
                {
                    if (ModConfig.CurrencyOverflowGuard == null || !ModConfig.CurrencyOverflowGuard.Value) return;
                    // Without a GameplayData instance the current count cannot be read, so the
                    // amount passes through unchanged.
                    if (GameplayData.Instance == null) return;

                    long current = GameplayData.CloverTicketsGet();
                    // Summing as BigInteger keeps current + value from wrapping around when both
                    // are near the long limits.
                    BigInteger projected = (BigInteger)current + value;
                    if (projected > FunAndCapHelper.SafeMaxTickets)
                    {
                        // Example: current 8_999_999_999_999_999_000 plus 5000 projects past the
                        // ceiling, so value becomes 1000; if current already exceeds the ceiling,
                        // Max makes the amount 0.
                        value = System.Math.Max(0L, FunAndCapHelper.SafeMaxTickets - current);
                    }
                    else if (projected < 0L)
                    {
                        // Example: current 50 plus -80 projects to -30, so value becomes -50 and
                        // the total ends at exactly 0.
                        value = -current;
                    }
                }
                catch (Exception ex) { Plugin.Log?.LogError("[CurrencyGuard] TicketsAdd: " + ex); }
            }
        }

        [HarmonyPatch(typeof(GameplayData), nameof(GameplayData.InterestRateSet))]
        [HarmonyPriority(Priority.Last)]
        internal static class InterestRateSafeUnlockPatch
        {
            /// <summary>
            /// A postfix works on the original argument, so the field ends up holding
            /// SanitizeFloat's result for that argument, whatever the setter itself stored.
            /// </summary>
            private static void Postfix(float value)
            {
                try
                {
                    bool overflowGuard = ModConfig.CurrencyOverflowGuard != null && ModConfig.CurrencyOverflowGuard.Value;
                    bool unlockCaps = ModConfig.UnlockCurrencyCaps != null && ModConfig.UnlockCurrencyCaps.Value;
                    if (!overflowGuard && !unlockCaps) return;
                    if (GameplayData.Instance == null) return;

                    // If unlockCaps is enabled, allow values above 100 up to 10000
                    float maxAllowed = unlockCaps ? FunAndCapHelper.SafeMaxUnlockedInterestRate : 100f;
                    // Bounds are 0 and maxAllowed, so with caps unlocked a requested rate such as
                    // 250 can stand.
                    float clamped = FunAndCapHelper.SanitizeFloat(value, 7f, 0f, maxAllowed, "InterestRate");
                    // Writing through the field ref bypasses the setter. This is how rates above
                    // 100 reach the field at all.
                    InterestRateFieldRef.Invoke(GameplayData.Instance) = clamped;
                }
                catch (Exception ex) { Plugin.Log?.LogError("[CurrencyGuard] InterestRateSet: " + ex); }
            }
        }

        // Getter cap raising for InterestRateGet: reads the raw field when caps are unlocked
        [HarmonyPatch(typeof(GameplayData), nameof(GameplayData.InterestRateGet))]
        [HarmonyPriority(Priority.Last)]
        internal static class InterestRateGetSafeUnlockPatch
        {
            /// <summary>
            /// Priority.Last places this after default-priority postfixes on InterestRateGet,
            /// including the secondary-card interest bonus. When the raw field is above 100, that
            /// earlier result is replaced.
            /// </summary>
            private static void Postfix(ref float __result)
            {
                try
                {
                    bool overflowGuard = ModConfig.CurrencyOverflowGuard != null && ModConfig.CurrencyOverflowGuard.Value;
                    bool unlockCaps = ModConfig.UnlockCurrencyCaps != null && ModConfig.UnlockCurrencyCaps.Value;
                    if (unlockCaps && GameplayData.Instance != null)
                    {
                        // Example: the field holds 350 and the getter returned 100. With caps
                        // unlocked the result becomes 350; a raw value of 100 or less leaves the
                        // getter's result alone.
                        float raw = InterestRateFieldRef.Invoke(GameplayData.Instance);
                        if (raw > 100f && !float.IsNaN(raw) && !float.IsInfinity(raw))
                            __result = UnityEngine.Mathf.Clamp(raw, 0f, FunAndCapHelper.SafeMaxUnlockedInterestRate);
                    }
                    if (overflowGuard)
                    {
                        // Only NaN, infinite or negative results are sanitized. A finite value
                        // above the ceiling is not touched here.
                        if (float.IsNaN(__result) || float.IsInfinity(__result) || __result < 0f)
                        {
                            __result = FunAndCapHelper.SanitizeFloat(__result, 7f, 0f, unlockCaps ? FunAndCapHelper.SafeMaxUnlockedInterestRate : 100f, "InterestRate");
                        }
                    }
                }
                catch (Exception ex) { Plugin.Log?.LogError("[CurrencyGuard] InterestRateGet: " + ex); }
            }
        }

        // ToStringSmart guard for double: NaN or infinity is shown as "0"
        [HarmonyPatch(typeof(ClassExtensions), nameof(ClassExtensions.ToStringSmart),
            new Type[] { typeof(double), typeof(string), typeof(IFormatProvider) })]
        [HarmonyPriority(Priority.Last)]
        internal static class DoubleToStringSmartNanGuardPatch
        {
            // The check uses the input number, so "0" replaces whatever string the original
            // produced for NaN or either infinity.
            private static void Postfix(double n, ref string __result)
            {
                try
                {
                    if (double.IsNaN(n) || double.IsInfinity(n))
                    {
                        __result = "0";
                    }
                }
                catch (Exception ex) { Plugin.Log?.LogError("[CurrencyGuard] DoubleNanGuard: " + ex); }
            }
        }

        // GeneralUiScript ticket display guard for large values
        [HarmonyPatch(typeof(GeneralUiScript), "Update")]
        [HarmonyPriority(Priority.Last)]
        internal static class HugeTicketUiSafeFormatPatch
        {
            private static void Postfix(GeneralUiScript __instance)
            {
                try
                {
                    if (__instance == null || GameplayData.Instance == null) return;
                    bool guardEnabled = ModConfig.CurrencyOverflowGuard != null && ModConfig.CurrencyOverflowGuard.Value;
                    if (!guardEnabled) return;

                    long val = GameplayData.CloverTicketsGet();
                    // A ref into the UI's field, so an assignment below changes the counter the
                    // game's Update animates from.
                    ref long ticketsOld = ref TicketsOldRef.Invoke(__instance);
                    // The decimal cast keeps the difference from overflowing long. A gap over a
                    // million snaps the counter straight to the real value, so a huge change is
                    // not stepped through frame by frame.
                    if (Math.Abs((decimal)val - ticketsOld) > 1000000m) ticketsOld = val;

                    // Runs after the game's Update, so for counts of a million or more this text
                    // replaces what Update just wrote, using the BigInteger overload of
                    // ToStringSmart.
                    if (ticketsOld >= 1000000L)
                    {
                        TextMeshProUGUI txt = TextTicketsRef.Invoke(__instance);
                        if (txt != null) txt.text = ClassExtensions.ToStringSmart((BigInteger)ticketsOld) + " <sprite name=\"CloverTicket\">";
                    }
                }
                catch (Exception ex) { Plugin.Log?.LogError("[CurrencyGuard] HugeTicketUi: " + ex); }
            }
        }
    }
}

/*
 * Rewrites symbol chances after the game computes them. One forced symbol gets 100 and every other
 * kind 0, or else the listed symbols are zeroed. A final guard turns a negative, NaN or infinite
 * percentage into 0.
 */
using HarmonyLib;
using CloverPitAllInOne.Features;

namespace CloverPitAllInOne.Patches
{
    internal static class SymbolOverridePatches
    {
        [HarmonyPatch(typeof(GameplayData), "Symbol_Chance_Get")]
        internal static class SymbolChanceOverridePatch
        {
            private static void Postfix(SymbolScript.Kind kind, ref float __result)
            {
                try
                {
                    // The two blank kinds keep their original chance under both the forced and the
                    // zeroed overrides.
                    if (kind == SymbolScript.Kind.Blank7Sided || kind == SymbolScript.Kind.Blank8Sided)
                        return;

                    if (HeavyCheatHelper.ForcedHundredSymbol.HasValue)
                    {
                        // The forced symbol takes precedence over the zero list. Forcing one kind
                        // makes every other non-blank kind report 0, even kinds not in the zero
                        // list.
                        __result = HeavyCheatHelper.ForcedHundredSymbol.Value == kind ? 100f : 0f;
                        return;
                    }

                    if (HeavyCheatHelper.ForcedZeroSymbols.Contains(kind))
                    {
                        __result = 0f;
                    }
                }
                catch (System.Exception e)
                {
                    Plugin.Log?.LogError($"[SymbolOverride] ChanceGet: {e}");
                }
            }
        }

        [HarmonyPatch(typeof(GameplayData), "Symbol_Chance_GetAsPercentage")]
        internal static class SymbolChancePercentGuardPatch
        {
            /// <summary>
            /// Priority.Last places this after other postfixes, so any NaN, infinite or negative
            /// value they leave becomes 0.
            /// </summary>
            [HarmonyPriority(Priority.Last)]
            private static void Postfix(ref float __result)
            {
                try
                {
                    if (float.IsNaN(__result) || float.IsInfinity(__result) || __result < 0f)
                    {
                        __result = 0f;
                    }
                }
                catch (System.Exception e)
                {
                    Plugin.Log?.LogError($"[SymbolOverride] PercentGuard: {e}");
                }
            }
        }
    }
}

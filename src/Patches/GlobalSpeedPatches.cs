/*
 * Speeds up the game's tick clock by scaling Panik.Tick's private static _time after each Routine
 * call.
 */
using System;
using HarmonyLib;
using UnityEngine;
using CloverPitAllInOne.Features;

namespace CloverPitAllInOne.Patches;

internal static class GlobalSpeedPatches
{
    /// <summary>
    /// Reference to the static field, resolved once when the class initialises.
    /// </summary>
    private static readonly AccessTools.FieldRef<float> TickTimeRef =
        AccessTools.StaticFieldRefAccess<float>(
            AccessTools.Field(typeof(Panik.Tick), "_time"));

    [HarmonyPatch(typeof(Panik.Tick), "Routine")]
    internal static class SafeGlobalSpeedPatch
    {
        private static void Postfix()
        {
            try
            {
                int mult = FunAndCapHelper.GetGlobalSpeedMultiplier();
                if (mult <= 1 || TickTimeRef == null)
                {
                    return;
                }

                ref float _time = ref TickTimeRef();
                // Zero, negative, NaN and infinite values are left alone. Others are multiplied
                // and capped at 0.085: at multiplier 3, 0.02 becomes 0.06, while 0.05 becomes
                // 0.085 rather than 0.15.
                if (_time > 0f && !float.IsNaN(_time) && !float.IsInfinity(_time))
                {
                    _time = Mathf.Min(_time * mult, 0.085f);
                }
            }
            catch (Exception ex)
            {
                Plugin.Log?.LogError($"[GlobalSpeed] {ex}");
            }
        }
    }
}

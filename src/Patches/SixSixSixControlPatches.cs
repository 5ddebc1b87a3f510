/*
 * Controls the 666 event by rewriting three game queries after they run: spin count, booked spin
 * and chance. A one-shot force flag makes the spin count report 3. The flag is cleared only when
 * the game asks with updateValues set. The disable option zeroes the spin count and chance, and
 * reports -1 for the booked spin unless a force is pending.
 */
using HarmonyLib;
using CloverPitAllInOne.Config;
using CloverPitAllInOne.Features;

namespace CloverPitAllInOne.Patches
{
    internal static class SixSixSixControlPatches
    {
        [HarmonyPatch(typeof(GameplayData), "SixSixSix_GetSpinCount")]
        internal static class SixSixSixSpinCountControlPatch
        {
            private static void Postfix(bool updateValues, ref int __result)
            {
                try
                {
                    if (HeavyCheatHelper.Force666NextSpin)
                    {
                        // Only an updating query consumes the flag and shows the toast. A
                        // non-updating query still gets 3 but leaves the force armed.
                        if (updateValues)
                        {
                            HeavyCheatHelper.Force666NextSpin = false;
                            RuntimeController.ShowToast("Forced 666 triggered!", 2.5f);
                        }
                        __result = 3;
                        return;
                    }

                    // The force check comes first, so a pending force beats the disable option for
                    // the spin count.
                    if (ModConfig.Disable666 != null && ModConfig.Disable666.Value)
                    {
                        __result = 0;
                    }
                }
                catch (System.Exception e)
                {
                    Plugin.Log?.LogError($"[SixSixSixControl] GetSpinCount: {e}");
                }
            }
        }

        [HarmonyPatch(typeof(GameplayData), "SixSixSix_BookedSpinGet")]
        internal static class SixSixSixBookedSpinDisablePatch
        {
            private static void Postfix(ref int __result)
            {
                try
                {
                    // A pending force is excluded so the disable option doesn't override the
                    // booked spin while a forced 666 is waiting.
                    if (ModConfig.Disable666 != null && ModConfig.Disable666.Value && !HeavyCheatHelper.Force666NextSpin)
                    {
                        __result = -1;
                    }
                }
                catch (System.Exception e)
                {
                    Plugin.Log?.LogError($"[SixSixSixControl] BookedSpin: {e}");
                }
            }
        }

        [HarmonyPatch(typeof(GameplayData), "SixSixSix_ChanceGet")]
        internal static class SixSixSixChanceDisablePatch
        {
            private static void Postfix(ref float __result)
            {
                try
                {
                    if (ModConfig.Disable666 != null && ModConfig.Disable666.Value)
                    {
                        __result = 0f;
                    }
                }
                catch (System.Exception e)
                {
                    Plugin.Log?.LogError($"[SixSixSixControl] ChanceGet: {e}");
                }
            }
        }
    }
}

/*
 * With the no-cooldown option on, three postfixes keep the red button usable. Charges consumed for
 * a charm are reset right after consumption, and the triggerable check always reports true. After
 * every press, all charm charges are reset and the button visuals refreshed. With the option off
 * or unset, each postfix leaves the game's behaviour unchanged.
 */
using HarmonyLib;
using CloverPitAllInOne.Config;

namespace CloverPitAllInOne.Patches
{
    internal static class RedButtonNoCooldownPatches
    {
        [HarmonyPatch(typeof(GameplayData), "Powerup_ButtonChargesUsed_ConsumeAllCharges")]
        internal static class NoRedButtonChargeConsumePatch
        {
            /// <summary>
            /// Runs after the game consumes all charges for this charm and undoes that at once by
            /// resetting the same charm's used-charge count.
            /// </summary>
            private static void Postfix(PowerupScript.Identifier identifier)
            {
                try
                {
                    if (ModConfig.NoRedButtonCooldown != null && ModConfig.NoRedButtonCooldown.Value)
                    {
                        GameplayData.Powerup_ButtonChargesUsed_Reset(identifier, false);
                    }
                }
                catch (System.Exception e)
                {
                    Plugin.Log?.LogError($"[RedButtonNoCooldown] Consume: {e}");
                }
            }
        }

        [HarmonyPatch(typeof(RedButtonScript), "IsCharmTriggerableNow")]
        internal static class RedButtonAlwaysTriggerablePatch
        {
            /// <summary>
            /// Forcing true lets a press through even when the game's own check would refuse it.
            /// </summary>
            private static void Postfix(ref bool __result)
            {
                try
                {
                    if (ModConfig.NoRedButtonCooldown != null && ModConfig.NoRedButtonCooldown.Value)
                    {
                        __result = true;
                    }
                }
                catch (System.Exception e)
                {
                    Plugin.Log?.LogError($"[RedButtonNoCooldown] Triggerable: {e}");
                }
            }
        }

        [HarmonyPatch(typeof(RedButtonScript), "Press")]
        internal static class RedButtonPostPressCooldownClearPatch
        {
            private static void Postfix()
            {
                try
                {
                    if (ModConfig.NoRedButtonCooldown == null || !ModConfig.NoRedButtonCooldown.Value)
                    {
                        return;
                    }

                    GameplayData.Powerup_ButtonChargesUsed_ResetAll(false);
                    // The refresh follows the reset so the button's look matches the cleared
                    // charges.
                    RedButtonScript.ButtonVisualsRefresh();
                }
                catch (System.Exception e)
                {
                    Plugin.Log?.LogError($"[RedButtonNoCooldown] PostPress: {e}");
                }
            }
        }
    }
}

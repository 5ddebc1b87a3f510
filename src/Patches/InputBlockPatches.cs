/*
 * While the menu is open and set to block game input, the game's controls report no press, and
 * its console prompt and seed menu skip their input reading.
 */
using CloverPitAllInOne.UI;
using HarmonyLib;
using Panik;

namespace CloverPitAllInOne.Patches
{
    internal static class InputBlockPatches
    {
        [HarmonyPatch(typeof(Controls), nameof(Controls.ActionButton_PressedGet))]
        internal static class PanikControlsBlockPatch
        {
            private static bool Prefix(ref bool __result)
            {
                if (!ModMenuUI.IsBlockingGameInput)
                {
                    return true;
                }
                __result = false;
                return false;
            }
        }

        [HarmonyPatch(typeof(ConsolePrompt), "Update")]
        internal static class ConsolePromptInputBlockPatch
        {
            private static bool Prefix() => !ModMenuUI.IsBlockingGameInput;
        }

        [HarmonyPatch(typeof(MainMenuScript), nameof(MainMenuScript.SeedMenu_InputUpdate))]
        internal static class SeedMenuInputBlockPatch
        {
            private static bool Prefix() => !ModMenuUI.IsBlockingGameInput;
        }
    }
}

/*
 * Shim for Harmony.PatchAll(Type), which the plug-in calls and Lib.Harmony 2.4.3 does not have:
 * it patches the methods that one annotated class names.
 */
namespace HarmonyLib
{
    public static class HarmonyPatchTypeExtensions
    {
        public static void PatchAll(this Harmony harmony, System.Type type) => harmony.CreateClassProcessor(type).Patch();
    }
}

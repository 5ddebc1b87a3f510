/*
 * The plug-in's start. BepInEx creates it and calls Awake, which binds the config, applies the
 * Harmony patches in their two stages and adds the menu and the runtime controller beside it.
 */
using BepInEx;
using BepInEx.Logging;
using CloverPitAllInOne.Config;
using CloverPitAllInOne.Features;
using CloverPitAllInOne.Patches;
using CloverPitAllInOne.UI;
using HarmonyLib;

namespace CloverPitAllInOne
{
    [BepInPlugin("com.cloverpit.sandbox", "CloverPit Sandbox", "2.0.0")]
    public class Plugin : BaseUnityPlugin
    {
        public static ManualLogSource Log { get; private set; }

        private void Awake()
        {
            Log = Logger;
            ModConfig.Init(Config);

            var harmony = new Harmony("com.cloverpit.sandbox");
            PatchManager.ApplyCoreSafetyPatches(harmony);
            PatchManager.ApplyConditionalFeaturePatches(harmony);

            gameObject.AddComponent<ModMenuUI>();
            gameObject.AddComponent<RuntimeController>();
            Log.LogInfo("CloverPit Sandbox 2.0.0 loaded.");
        }
    }
}

/*
 * Replaces the game's random seeding at the start of a run with a fixed seed from the config. This
 * happens when seed locking is on and the seed text parses. Otherwise the game's own random
 * seeding runs as usual.
 */
using HarmonyLib;
using CloverPitAllInOne.Config;
using CloverPitAllInOne.Features;

namespace CloverPitAllInOne.Patches
{
    internal static class SeedLockPatches
    {
        [HarmonyPatch(typeof(GameplayData), "SeedInitRandom")]
        internal static class LockSeedOnNewRunPatch
        {
            /// <summary>
            /// Harmony runs this before SeedInitRandom, and returning false skips that method. A
            /// thrown exception or an unparsable seed falls through to true, so the run still gets
            /// a random seed.
            /// </summary>
            private static bool Prefix()
            {
                try
                {
                    if (ModConfig.LockSeedEnabled != null && ModConfig.LockSeedEnabled.Value)
                    {
                        int seed;
                        if (MildCheatHelper.TryParseSeedText(ModConfig.LockedSeedText?.Value, out seed))
                        {
                            GameplayData.SeedInitSpecific(seed);
                            Plugin.Log?.LogInfo($"[SeedLock] New run started with locked seed: {seed} ({GameplayData.SeedGetAsString()})");
                            return false; // Skip original SeedInitRandom
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Plugin.Log?.LogError($"[SeedLock] {e}");
                }

                return true; // Run original method
            }
        }
    }
}

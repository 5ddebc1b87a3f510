/*
 * Keeps sandbox runs off the leaderboard: the game's highscore set, its leaderboard sync upload
 * and the platform upload coroutine are skipped, and so are the platform stats layer's upload
 * methods where that layer is loaded. Each skipped call counts as one blocked attempt.
 */
using System;
using System.Collections;
using System.Reflection;
using HarmonyLib;

namespace CloverPitAllInOne.Patches
{
    internal static class LeaderboardBlockPatches
    {
        public static int BlockedUploadAttempts { get; private set; }

        private static bool Block(string what)
        {
            BlockedUploadAttempts++;
            Plugin.Log?.LogInfo($"[LeaderboardBlock] Blocked {what} (#{BlockedUploadAttempts}).");
            return false;
        }

        [HarmonyPatch(typeof(PlatformMaster), nameof(PlatformMaster.PlayerHighscoreSet))]
        internal static class BlockPlayerHighscoreSetPatch
        {
            private static bool Prefix() => Block("highscore set");
        }

        [HarmonyPatch(typeof(LeaderboardsSync), nameof(LeaderboardsSync.Upload))]
        internal static class BlockLeaderboardsSyncUploadPatch
        {
            private static bool Prefix() => Block("leaderboard sync upload");
        }

        [HarmonyPatch(typeof(SteamLeaderboards), nameof(SteamLeaderboards.UploadCoroutine))]
        internal static class BlockSteamUploadCoroutinePatch
        {
            /// <summary>The caller gets a coroutine that ends at once.</summary>
            private static bool Prefix(ref IEnumerator __result)
            {
                __result = Array.Empty<object>().GetEnumerator();
                return Block("upload coroutine");
            }
        }

        /// <summary>Patches every upload method of the stats layer, found by type name, when that layer is loaded.</summary>
        public static void ApplySteamworksLayerPatches(Harmony harmony)
        {
            Type stats = AccessTools.TypeByName("Steamworks.SteamUserStats");
            if (stats == null)
            {
                Plugin.Log?.LogInfo("[LeaderboardBlock] Steamworks.SteamUserStats is not loaded; platform layer left unpatched.");
                return;
            }

            var prefix = new HarmonyMethod(typeof(LeaderboardBlockPatches), nameof(SteamworksUploadPrefix));
            foreach (MethodInfo method in stats.GetMethods(BindingFlags.Public | BindingFlags.Static))
            {
                if (method.Name.StartsWith("UploadLeaderboardScore", StringComparison.Ordinal))
                {
                    try
                    {
                        harmony.Patch(method, prefix: prefix);
                    }
                    catch (Exception ex)
                    {
                        Plugin.Log?.LogError($"[LeaderboardBlock] Failed to patch {method.Name}: {ex}");
                    }
                }
            }
        }

        private static bool SteamworksUploadPrefix() => Block("platform leaderboard upload");
    }
}

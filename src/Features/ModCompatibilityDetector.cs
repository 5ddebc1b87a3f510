/*
 * Scans BepInEx's table of loaded plugins and matches each plugin's lowercased GUID and display
 * name against four keyword lists, recording a "name (GUID)" label under each category that
 * matches. ScanInstalledMods clears all state on every call, so the results describe only the
 * latest scan. When the config switch is off, the scan stops after the reset with nothing
 * recorded. A match in the auto-pick category sets the auto-pick flags and records that module as
 * skipped with a warning log. Other features can record their own skips with RecordModuleSkipped
 * and check them with IsModuleSkipped.
 */
using System;
using System.Collections.Generic;
using BepInEx;
using BepInEx.Bootstrap;

namespace CloverPitAllInOne.Features
{
    /// <summary>
    /// 追加Mod競合検知。
    /// 導入済みの他BepInExプラグインをGUIDと名前のキーワード照合で検知し、カテゴリごとに記録する。
    ///  ・導入確認は BepInEx.Bootstrap.Chainloader.PluginInfos の読み取りのみ
    ///  ・他Modを沈黙破壊しない：無効化した機能と検知したModの名前・GUIDをログに明記する
    /// </summary>
    public static class ModCompatibilityDetector
    {
        /// <summary>
        /// None is never recorded, and TryGetConflictingMods returns false for it.
        /// </summary>
        public enum ConflictCategory
        {
            None = 0,
            QoLSpeedAndAnim = 1,
            OverflowAndNumberFormat = 2,
            CameraAndFov = 3,
            AutoPickAndShop = 4
        }

        /// <summary>
        /// Matching is a plain substring test, so short entries such as "qol" or "animation" match
        /// any GUID or name that contains them. Keywords must stay lowercase because they are
        /// compared ordinally against lowercased text.
        /// </summary>
        private static readonly string[] KeywordsQoLSpeed = new string[]
        {
            "qol", "qualityoflife", "fastslot", "speedup", "turboslot", "timescale",
            "fastspin", "instantspin", "cloverqol", "cloverpitqol", "betterclover",
            "skipanim", "animation", "fastpack", "memorypack", "qolverpit",
            "cloverplusplus", "addictive", "clovermod", "sandpit"
        };

        private static readonly string[] KeywordsOverflow = new string[]
        {
            "overflow", "uncap", "biginteger", "bignumber", "numberformat", "infinity",
            "currencyfix", "ticketfix", "coinfix", "capfix", "maxcoins", "maxtickets",
            "scientific", "nanfix", "cloverplusplus", "addictive", "clovermod", "sandpit"
        };

        private static readonly string[] KeywordsCamera = new string[]
        {
            "fov", "camera", "noshake", "screenshake", "freecam", "viewbob", "firstperson"
        };

        private static readonly string[] KeywordsAutoPick = new string[]
        {
            "autopick", "autobuy", "autocharm", "autoshop", "shopbot", "orderacharm",
            "order_a_charm", "charmamount", "clovermod", "sandpit"
        };

        /// <summary>
        /// Set true at the start of every scan, even if the scan is then switched off or throws.
        /// </summary>
        public static bool HasScanned { get; private set; } = false;
        public static int OtherPluginCount { get; private set; } = 0;
        public static bool AutoPickDisabledByConflict { get; private set; } = false;
        public static string AutoPickConflictModName { get; private set; } = "";

        // カテゴリごとに検知したMod（「表示名 (GUID)」形式）の一覧
        private static readonly Dictionary<ConflictCategory, List<string>> DetectedByCategory =
            new Dictionary<ConflictCategory, List<string>>();

        // 無効化された本体機能と、その原因となったMod名
        private static readonly Dictionary<string, string> SkippedModules =
            new Dictionary<string, string>(StringComparer.Ordinal);

        // -------------------------
        // 導入済みプラグインのスキャン
        // -------------------------
        public static void ScanInstalledMods()
        {
            DetectedByCategory.Clear();
            SkippedModules.Clear();
            OtherPluginCount = 0;
            AutoPickDisabledByConflict = false;
            AutoPickConflictModName = "";
            HasScanned = true;

            // 「他Mod競合時の自動無効化」設定がOFFなら走査しない。
            if (Config.ModConfig.AutoDetectConflictingMods != null
                && !Config.ModConfig.AutoDetectConflictingMods.Value)
            {
                Plugin.Log?.LogInfo("[Compat] AutoDetectConflictingMods is OFF; skipping plugin conflict scan.");
                return;
            }

            try
            {
                Dictionary<string, PluginInfo> infos = Chainloader.PluginInfos;
                if (infos == null)
                {
                    return;
                }

                foreach (KeyValuePair<string, PluginInfo> kv in infos)
                {
                    string guid = kv.Key ?? "";

                    // 本MODのGUIDを除外（誤検知防止）
                    if (string.Equals(guid, "com.cloverpit.sandbox", StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    OtherPluginCount++;

                    // Falls back to the GUID when the plugin has no metadata name.
                    string name = kv.Value?.Metadata?.Name ?? guid;
                    string modLabel = name + " (" + guid + ")";
                    // Example: GUID "x.FastSpin" with name "Tool" gives "x.fastspin tool", which
                    // matches "fastspin" in the speed list.
                    string combinedLower = (guid + " " + name).ToLowerInvariant();

                    // Each category is checked on its own, so one plugin can appear in all four.
                    CheckAndRecord(ConflictCategory.QoLSpeedAndAnim, KeywordsQoLSpeed, combinedLower, modLabel);
                    CheckAndRecord(ConflictCategory.OverflowAndNumberFormat, KeywordsOverflow, combinedLower, modLabel);
                    CheckAndRecord(ConflictCategory.CameraAndFov, KeywordsCamera, combinedLower, modLabel);
                    CheckAndRecord(ConflictCategory.AutoPickAndShop, KeywordsAutoPick, combinedLower, modLabel);
                }

                // AutoPick用の状態変数を設定
                string autoPickMods;
                if (TryGetConflictingMods(ConflictCategory.AutoPickAndShop, out autoPickMods))
                {
                    AutoPickDisabledByConflict = true;
                    AutoPickConflictModName = autoPickMods;
                    RecordModuleSkipped("AutoCharmPicker", "チャーム自動取得", "Auto-Charm Picker", autoPickMods);
                }

                Plugin.Log?.LogInfo(
                    string.Format("[Compat] Scanned {0} other BepInEx plugin(s).", OtherPluginCount));
            }
            catch (Exception ex)
            {
                // If an exception happens partway, the categories recorded so far are kept.
                Plugin.Log?.LogWarning("[Compat] Plugin conflict scan failed safely: " + ex.Message);
            }
        }

        /// <summary>
        /// Stops at the first matching keyword. A label is added to a category only once, even
        /// across repeated plugins with the same label.
        /// </summary>
        private static void CheckAndRecord(
            ConflictCategory category, string[] keywords, string combinedLower, string modLabel)
        {
            for (int k = 0; k < keywords.Length; k++)
            {
                if (combinedLower.IndexOf(keywords[k], StringComparison.Ordinal) >= 0)
                {
                    List<string> list;
                    if (!DetectedByCategory.TryGetValue(category, out list))
                    {
                        list = new List<string>();
                        DetectedByCategory[category] = list;
                    }
                    if (!list.Contains(modLabel))
                    {
                        list.Add(modLabel);
                    }
                    return;
                }
            }
        }

        // カテゴリに紐づいて検知したModがあるか取得する
        public static bool TryGetConflictingMods(ConflictCategory category, out string joinedModNames)
        {
            joinedModNames = "";
            if (category == ConflictCategory.None)
            {
                return false;
            }

            List<string> list;
            if (DetectedByCategory.TryGetValue(category, out list) && list.Count > 0)
            {
                // Returns the labels in scan order, joined with ", ".
                joinedModNames = string.Join(", ", list);
                return true;
            }

            return false;
        }

        // 本体機能側から「他Mod検知により無効化された」事実を記録する
        public static void RecordModuleSkipped(string moduleId, string jpName, string enName, string modNames)
        {
            // A second call for the same moduleId replaces the earlier mod names. The warning is
            // logged on every call.
            SkippedModules[moduleId] = modNames;
            Plugin.Log?.LogWarning(
                "[Compat] 他MODを検知したため「" + jpName + "」機能を自動無効化しました"
                + " (検知MOD: " + modNames + ") / Auto-disabled '" + enName + "' due to detected mod(s): " + modNames);
        }

        public static bool IsModuleSkipped(string moduleId, out string modNames)
        {
            return SkippedModules.TryGetValue(moduleId, out modNames);
        }

        /// <summary>
        /// Returns the live dictionary, so callers see later changes and the next scan clears it.
        /// </summary>
        public static Dictionary<string, string> GetAllSkippedModules()
        {
            return SkippedModules;
        }
    }
}

/*
 * Keeps named sets of equipped normal charms and their modifiers in a JSON file in the BepInEx
 * config folder, and can put one back on during a run. The preset list is read from disk on the
 * first GetPresets call and then held in one static list that save and delete change in place
 * before rewriting the whole file. Loading a build first removes every equipped normal charm, then
 * unlocks and equips each saved identifier, reapplies its modifier, and refreshes placement and UI
 * once at the end. Serialization is hand-written, and the parser only needs to read back the shape
 * the writer emits: nested objects, arrays and quoted strings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace CloverPitAllInOne.Features
{
    /// <summary>
    /// ビルド・プリセット保存/読込。
    /// 保存先は BepInEx/config/CloverPitAllInOne_Builds.json。
    /// 装備中の通常チャームとその修飾子を保存し、ラン開始後に再現する。
    /// 追加依存ゼロの自前JSON（読み書き対称・このスキーマ専用の読取）。
    /// </summary>
    public static class BuildPresetManager
    {
        /// <summary>
        /// Null until the first GetPresets call. LoadFromDisk then replaces it with a new list,
        /// which is empty when the file is missing or unreadable.
        /// </summary>
        private static List<BuildPreset> _presets = null;

        /// <summary>True when the file exists but LoadFromDisk could not read it to the end.</summary>
        private static bool _fileUnreadable = false;

        public static string PresetFilePath
        {
            // Built again on every access from BepInEx's config path, so it always points inside
            // that folder.
            get { return Path.Combine(BepInEx.Paths.ConfigPath, "CloverPitAllInOne_Builds.json"); }
        }

        /// <summary>
        /// Returns the shared list itself, so changes a caller makes to it are written out by the
        /// next SaveToDisk.
        /// </summary>
        public static List<BuildPreset> GetPresets()
        {
            if (_presets == null)
            {
                LoadFromDisk();
            }
            return _presets;
        }

        // --------- 保存（現在の装備を記録） ---------
        public static string SaveCurrentBuild(string presetName)
        {
            // Like the other public methods, it reports every outcome as a message string for
            // display instead of throwing.
            if (!HeavyCheatHelper.IsInRun())
            {
                return "ラン開始後に保存できます";
            }

            // A null or blank name gets a generated one with month, day, hour and minute. Two
            // unnamed saves within the same minute get the same name, so the second overwrites the
            // first.
            string cleanName = (presetName ?? "").Trim();
            if (string.IsNullOrEmpty(cleanName))
            {
                cleanName = "ビルド_" + DateTime.Now.ToString("MMdd_HHmm", CultureInfo.InvariantCulture);
            }

            List<PowerupScript> equipped = PowerupScript.list_EquippedNormal;
            if (equipped == null || equipped.Count == 0)
            {
                return "現在装備中の通常チャームがありません";
            }

            List<SavedCharm> savedCharms = new List<SavedCharm>();
            for (int i = 0; i < equipped.Count; i++)
            {
                PowerupScript charm = equipped[i];
                // Rejects the same two identifiers that LoadBuild refuses, so this path never
                // writes an entry that loading would skip for its kind.
                if (charm == null || charm.identifier == PowerupScript.Identifier.Default_NONE || charm.identifier == PowerupScript.Identifier.Card)
                {
                    continue;
                }
                PowerupScript.Modifier mod = PowerupScript.Modifier.Normal;
                // If the modifier lookup throws, the charm is still saved with Normal.
                try { mod = GameplayData.Powerup_Modifier_Get(charm.identifier); } catch { }
                savedCharms.Add(new SavedCharm { Id = charm.identifier.ToString(), Modifier = mod.ToString() });
            }

            // If every equipped entry was filtered out, nothing is written and the stored presets
            // stay as they were.
            if (savedCharms.Count == 0)
            {
                return "保存できる有効なチャームがありません";
            }

            List<BuildPreset> list = GetPresets();
            // Names match ordinally and case-insensitively, so "Combo" replaces "combo". The
            // existing entry keeps its old spelling and its place in the list, and only its time
            // and charms change.
            BuildPreset existing = list.Find(x => string.Equals(x.Name, cleanName, StringComparison.OrdinalIgnoreCase));
            string savedAt = DateTime.Now.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            if (existing != null)
            {
                existing.SavedAt = savedAt;
                existing.Charms = savedCharms;
            }
            else
            {
                list.Add(new BuildPreset { Name = cleanName, SavedAt = savedAt, Charms = savedCharms });
            }
            // A failed write is only logged. The success message is still returned and the
            // in-memory list keeps the change.
            SaveToDisk();
            return string.Format("ビルド「{0}」（{1}個）を保存しました", cleanName, savedCharms.Count);
        }

        // --------- 読込（装備一旦全解除 → 記録を再装備） ---------
        public static string LoadBuild(string presetName)
        {
            if (!HeavyCheatHelper.IsInRun())
            {
                return "ラン開始後に読み込みできます";
            }

            List<BuildPreset> list = GetPresets();
            BuildPreset preset = list.Find(x => string.Equals(x.Name, presetName, StringComparison.OrdinalIgnoreCase));
            if (preset == null)
            {
                return "ビルド「" + presetName + "」が見つかりません";
            }

            // All charms are removed before any saved entry is checked, so a preset whose entries
            // are all skipped leaves no normal charms equipped.
            HeavyCheatHelper.RemoveAllEquippedNormalCharms();

            int restored = 0;
            int skipped = 0;
            for (int i = 0; i < preset.Charms.Count; i++)
            {
                SavedCharm sc = preset.Charms[i];
                if (sc == null || string.IsNullOrEmpty(sc.Id))
                {
                    skipped++;
                    continue;
                }

                PowerupScript.Identifier id;
                // Enum.TryParse here is case-sensitive and also accepts numeric text, so an id
                // must be a member name spelled exactly as SaveCurrentBuild wrote it, or a number.
                if (!Enum.TryParse<PowerupScript.Identifier>(sc.Id, out id) || id == PowerupScript.Identifier.Default_NONE || id == PowerupScript.Identifier.Card)
                {
                    skipped++; // 未知/無効な種別はスキップ
                    continue;
                }

                try
                {
                    // An identifier that parses but has no powerup behind it is counted as skipped
                    // instead of being equipped.
                    if (PowerupScript.GetPowerup_Quick(id) == null)
                    {
                        skipped++;
                        continue;
                    }
                    if (!PowerupScript.IsUnlocked(id))
                    {
                        // Locked charms are unlocked first so the Equip call below can take them.
                        PowerupScript.UnlockExt(id, false, false);
                    }
                    // Called again before every Equip, not once before the loop.
                    PowerupScript.EquipFlag_IgnoreSpaceCondition();
                    if (PowerupScript.Equip(id, false, false))
                    {
                        restored++;
                        // The modifier is applied only after a successful equip. Empty text, text
                        // that doesn't parse, or _Incorrect leaves the charm with whatever
                        // modifier Equip gave it.
                        if (!string.IsNullOrEmpty(sc.Modifier))
                        {
                            PowerupScript.Modifier mod;
                            if (Enum.TryParse<PowerupScript.Modifier>(sc.Modifier, out mod) && mod != PowerupScript.Modifier._Incorrect)
                            {
                                GameplayData.Powerup_Modifier_Set(id, mod, true);
                            }
                        }
                    }
                    else
                    {
                        skipped++;
                    }
                }
                catch (Exception ex)
                {
                    // A failure on one charm is logged and counted, and the loop goes on with the
                    // rest.
                    Plugin.Log?.LogWarning("LoadBuild charm error (" + sc.Id + "): " + ex.Message);
                    skipped++;
                }
            }

            // These refreshes run once after the loop, even when nothing was restored.
            PowerupScript.RefreshPlacementAll();
            PowerupScript.ModifiedPowerups_EquippedCounter_Refresh();
            RedButtonScript.ButtonVisualsRefresh();

            // Example: a preset with 5 entries, one of them an unknown id, gives restored 4 and
            // skipped 1, so the second message with both counts is returned.
            if (skipped <= 0)
            {
                return string.Format("ビルド「{0}」を再現しました（{1}個装備）", preset.Name, restored);
            }
            return string.Format("ビルド「{0}」を再現しました（装備: {1}個 / スキップ: {2}個）", preset.Name, restored, skipped);
        }

        // --------- 削除 ---------
        public static string DeleteBuild(string presetName)
        {
            List<BuildPreset> list = GetPresets();
            // Removes every case-insensitive match and needs no run. The file is rewritten only
            // when at least one preset was removed.
            int removed = list.RemoveAll(x => string.Equals(x.Name, presetName, StringComparison.OrdinalIgnoreCase));
            if (removed > 0)
            {
                SaveToDisk();
                return "ビルド「" + presetName + "」を削除しました";
            }
            return "ビルド「" + presetName + "」が見つかりません";
        }

        // --------- 自前JSON シリアライズ/デシリアライズ ---------
        // スキーマ:
        // { "presets": [ { "name": "...", "savedAt": "...", "charms": [ { "id": "CloverHat", "modifier": "Golden" } ] } ] }
        private static void SaveToDisk()
        {
            // Any I/O or formatting error is logged and swallowed, so callers can't tell whether
            // the write succeeded. A file that could not be read is left as it is, so the presets
            // it holds are not replaced by the list read from it.
            if (_fileUnreadable)
            {
                Plugin.Log?.LogWarning("BuildPresetManager: " + PresetFilePath + " could not be read and is not overwritten");
                return;
            }
            try
            {
                string dir = Path.GetDirectoryName(PresetFilePath);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                StringBuilder sb = new StringBuilder(1024);
                sb.AppendLine("{");
                sb.AppendLine("  \"presets\": [");
                for (int i = 0; i < _presets.Count; i++)
                {
                    BuildPreset p = _presets[i];
                    sb.AppendLine("    {");
                    sb.AppendLine("      \"name\": \"" + Escape(p.Name) + "\",");
                    sb.AppendLine("      \"savedAt\": \"" + Escape(p.SavedAt) + "\",");
                    sb.AppendLine("      \"charms\": [");
                    for (int c = 0; c < p.Charms.Count; c++)
                    {
                        SavedCharm ch = p.Charms[c];
                        // Commas go only between items. With 3 charms the first two lines end in
                        // "," and the last has none, which keeps the output valid for ParseArray.
                        string cEnd = (c < p.Charms.Count - 1) ? "," : "";
                        // Id and modifier go through Escape like the name, so a quote inside them
                        // can't end the string early.
                        sb.AppendLine("        { \"id\": \"" + Escape(ch.Id) + "\", \"modifier\": \"" + Escape(ch.Modifier) + "\" }" + cEnd);
                    }
                    sb.AppendLine("      ]");
                    string pEnd = (i < _presets.Count - 1) ? "," : "";
                    sb.AppendLine("    }" + pEnd);
                }
                sb.AppendLine("  ]");
                sb.AppendLine("}");

                // Written as UTF-8 without a byte-order mark. LoadFromDisk reads it back with
                // Encoding.UTF8.
                File.WriteAllText(PresetFilePath, sb.ToString(), new UTF8Encoding(false));
            }
            catch (Exception ex)
            {
                Plugin.Log?.LogWarning("BuildPresetManager SaveToDisk error: " + ex.Message);
            }
        }

        private static void LoadFromDisk()
        {
            // The list is replaced before anything is read. A missing file, a bad parse or an
            // exception leaves it empty, or holding only the presets read before the failure, and
            // the last two mark the file unreadable.
            _presets = new List<BuildPreset>();
            try
            {
                if (!File.Exists(PresetFilePath))
                {
                    return;
                }
                _fileUnreadable = true;
                string content = File.ReadAllText(PresetFilePath, Encoding.UTF8);

                int pos = 0;
                Dictionary<string, object> root;
                // The root must be an object. Text after its closing brace is ignored.
                if (!ParseObject(content, ref pos, out root) || root == null)
                {
                    return;
                }
                object presetsObj;
                if (!root.TryGetValue("presets", out presetsObj))
                {
                    return;
                }
                // "presets" must hold an array. Any other value type gives an empty list.
                List<object> presetList = presetsObj as List<object>;
                if (presetList == null)
                {
                    return;
                }

                for (int i = 0; i < presetList.Count; i++)
                {
                    Dictionary<string, object> pDict = presetList[i] as Dictionary<string, object>;
                    if (pDict == null)
                    {
                        continue;
                    }
                    BuildPreset p = new BuildPreset();
                    // A missing or non-string name becomes "Unnamed", and a missing savedAt
                    // becomes empty text.
                    object nameObj; p.Name = pDict.TryGetValue("name", out nameObj) ? (nameObj as string ?? "Unnamed") : "Unnamed";
                    object saveObj; p.SavedAt = pDict.TryGetValue("savedAt", out saveObj) ? (saveObj as string ?? "") : "";

                    object chArrObj;
                    if (pDict.TryGetValue("charms", out chArrObj))
                    {
                        List<object> chArr = chArrObj as List<object>;
                        if (chArr != null)
                        {
                            for (int j = 0; j < chArr.Count; j++)
                            {
                                Dictionary<string, object> cDict = chArr[j] as Dictionary<string, object>;
                                if (cDict != null)
                                {
                                    object idObj; string cId = cDict.TryGetValue("id", out idObj) ? (idObj as string ?? "") : "";
                                    // A missing modifier becomes the text "none". Entries with an
                                    // empty id are dropped, but a preset is kept even when none of
                                    // its charms survive.
                                    object mObj; string cMod = cDict.TryGetValue("modifier", out mObj) ? (mObj as string ?? "none") : "none";
                                    if (!string.IsNullOrEmpty(cId))
                                    {
                                        p.Charms.Add(new SavedCharm { Id = cId, Modifier = cMod });
                                    }
                                }
                            }
                        }
                    }
                    _presets.Add(p);
                }
                _fileUnreadable = false;
            }
            catch (Exception ex)
            {
                Plugin.Log?.LogWarning("BuildPresetManager LoadFromDisk error: " + ex.Message);
            }
        }

        private static string Escape(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            // Backslashes are doubled first so the backslashes added for quotes aren't doubled
            // again. CR is dropped and LF becomes \n. Example: a"b is written as a\"b. Tabs and
            // other control characters pass through unchanged.
            return s.Replace("\\", "\\\\").Replace("\"", "\\\"").Replace("\r", "").Replace("\n", "\\n");
        }

        // このスキーマ専用の再帰下降パーサ。
        private static void SkipWs(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
        }

        /// <summary>
        /// Chooses the parser by the first non-space character. Anything else is read as a raw
        /// token up to a comma, closing bracket or whitespace and kept as a string, so 42 or true
        /// come back as the text "42" or "true".
        /// </summary>
        private static bool ParseValue(string s, ref int i, out object val)
        {
            SkipWs(s, ref i);
            val = null;
            if (i >= s.Length) return false;
            char c = s[i];
            if (c == '{')
            {
                Dictionary<string, object> o;
                bool ok = ParseObject(s, ref i, out o);
                val = o;
                return ok;
            }
            if (c == '[')
            {
                List<object> arr;
                bool ok = ParseArray(s, ref i, out arr);
                val = arr;
                return ok;
            }
            if (c == '"')
            {
                string str;
                bool ok = ParseString(s, ref i, out str);
                val = str;
                return ok;
            }
            int start = i;
            while (i < s.Length && s[i] != ',' && s[i] != '}' && s[i] != ']' && !char.IsWhiteSpace(s[i])) i++;
            val = s.Substring(start, i - start);
            return true;
        }

        /// <summary>
        /// Keys must be quoted strings. A repeated key keeps its last value. A comma before the
        /// closing brace is accepted, because the loop checks for the brace before it reads a key.
        /// </summary>
        private static bool ParseObject(string s, ref int i, out Dictionary<string, object> obj)
        {
            obj = new Dictionary<string, object>();
            SkipWs(s, ref i);
            if (i >= s.Length || s[i] != '{') return false;
            i++;
            while (i < s.Length)
            {
                SkipWs(s, ref i);
                if (i < s.Length && s[i] == '}') { i++; return true; }
                string key;
                if (!ParseString(s, ref i, out key)) return false;
                SkipWs(s, ref i);
                // A key with no colon after it, or input that ends before the closing brace, makes
                // the whole parse return false.
                if (i >= s.Length || s[i] != ':') return false;
                i++;
                object val;
                if (!ParseValue(s, ref i, out val)) return false;
                obj[key] = val;
                SkipWs(s, ref i);
                if (i < s.Length && s[i] == ',') { i++; continue; }
                if (i < s.Length && s[i] == '}') { i++; return true; }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Follows the same rules as ParseObject: elements are separated by commas, a trailing
        /// comma is allowed, and input that ends early returns false.
        /// </summary>
        private static bool ParseArray(string s, ref int i, out List<object> arr)
        {
            arr = new List<object>();
            SkipWs(s, ref i);
            if (i >= s.Length || s[i] != '[') return false;
            i++;
            while (i < s.Length)
            {
                SkipWs(s, ref i);
                if (i < s.Length && s[i] == ']') { i++; return true; }
                object val;
                if (!ParseValue(s, ref i, out val)) return false;
                arr.Add(val);
                SkipWs(s, ref i);
                if (i < s.Length && s[i] == ',') { i++; continue; }
                if (i < s.Length && s[i] == ']') { i++; return true; }
                return false;
            }
            return false;
        }

        /// <summary>
        /// On success the index is left just past the closing quote. An unterminated string returns
        /// false.
        /// </summary>
        private static bool ParseString(string s, ref int i, out string result)
        {
            result = "";
            SkipWs(s, ref i);
            if (i >= s.Length || s[i] != '"') return false;
            i++;
            StringBuilder sb = new StringBuilder();
            while (i < s.Length)
            {
                char ch = s[i++];
                if (ch == '"') { result = sb.ToString(); return true; }
                // Handles the escapes Escape produces, plus \r and \t. Any other escaped character
                // is kept as is, so \/ becomes /.
                if (ch == '\\' && i < s.Length)
                {
                    char e = s[i++];
                    switch (e)
                    {
                        case '"': sb.Append('"'); break;
                        case '\\': sb.Append('\\'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        default: sb.Append(e); break;
                    }
                    continue;
                }
                sb.Append(ch);
            }
            return false;
        }

        /// <summary>
        /// One saved charm. Both fields hold enum member names as text.
        /// </summary>
        public class SavedCharm
        {
            public string Id;
            public string Modifier;
        }

        /// <summary>
        /// Charms starts as an empty list, so presets made by the loader or by code that doesn't
        /// assign it never have null charms.
        /// </summary>
        public class BuildPreset
        {
            public string Name;
            public string SavedAt;
            public List<SavedCharm> Charms = new List<SavedCharm>();
        }
    }
}

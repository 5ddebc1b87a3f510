/*
 * Loads, once, an OS font that can draw Japanese for the menu in Japanese mode. When no such font
 * is installed it returns null, and the menu keeps the skin's default font.
 */
using System;
using System.Linq;
using BepInEx.Logging;
using UnityEngine;

namespace CloverPitAllInOne.UI
{
    /// <summary>
    /// Finds an installed OS font whose name contains one of the listed hints and caches it, so the
    /// menu can show Japanese text. EnsureFont searches at most once until Dispose runs.
    /// LoadedFontSummary reports what that search found. Dispose destroys the font and clears the
    /// attempt flag, so the next EnsureFont searches again.
    /// </summary>
    public static class JapaneseFontHelper
    {
        /// <summary>Parts of the names of fonts that carry Japanese glyphs, in order of preference.</summary>
        private static readonly string[] JapaneseFontHints =
        {
            "yu gothic", "yugoth", "meiryo", "ms gothic", "msgothic", "hiragino", "noto sans cjk", "notosanscjk", "noto sans jp", "notosansjp", "ipag", "takao", "vl-gothic"
        };

        private static bool _loadAttempted;

        public static Font LoadedFont { get; private set; }

        public static string LoadedFontSummary
        {
            get
            {
                if (LoadedFont != null) return LoadedFont.name;
                return _loadAttempted ? "default font (no Japanese font found)" : "default font";
            }
        }

        /// <summary>
        /// The size counts only on the first search; later calls return the cached font at whatever
        /// size it was made. A call with jaMode false returns null and leaves the attempt flag
        /// unset.
        /// </summary>
        public static Font EnsureFont(int size, bool jaMode, ManualLogSource log)
        {
            if (!jaMode)
            {
                return null;
            }
            if (_loadAttempted)
            {
                return LoadedFont;
            }

            // The flag is set before the search, so a search that throws or finds nothing is not
            // repeated on later calls.
            _loadAttempted = true;
            try
            {
                string[] installed = Font.GetOSInstalledFontNames();
                foreach (string hint in JapaneseFontHints)
                {
                    // Hints drive the outer loop, so if both Meiryo and MS Gothic are installed,
                    // Meiryo is used whatever order the OS lists them in.
                    string name = installed.FirstOrDefault(n => n.ToLowerInvariant().Contains(hint));
                    if (name != null)
                    {
                        LoadedFont = Font.CreateDynamicFontFromOSFont(name, size);
                        if (LoadedFont != null)
                        {
                            log?.LogInfo("[Font] Japanese font loaded: " + name);
                            return LoadedFont;
                        }
                    }
                }
                log?.LogWarning("[Font] No Japanese OS font found; the default font is kept.");
            }
            catch (Exception ex)
            {
                log?.LogWarning("[Font] Japanese font load failed: " + ex.Message);
            }
            return null;
        }

        public static void Dispose()
        {
            if (LoadedFont != null)
            {
                UnityEngine.Object.Destroy(LoadedFont);
                LoadedFont = null;
            }
            _loadAttempted = false;
        }
    }
}

/*
 * State and helpers for Sandbox sub-tab 4 and the patches beside it: the first-shop free item
 * flag, the secondary memory card kept in ModConfig.SecondaryMemoryCardId ("undefined" = none),
 * and the reading of a seed typed as a number or as text.
 */
using System;
using CloverPitAllInOne.Config;

namespace CloverPitAllInOne.Features
{
    public static class MildCheatHelper
    {
        /// <summary>Set when a new game opens its first shop with the option on; cleared by the first purchase or a manual restock.</summary>
        public static bool FirstShopFreeItemAvailable { get; set; }

        public static RunModifierScript.Identifier SecondaryMemoryCard
        {
            get
            {
                string id = ModConfig.SecondaryMemoryCardId?.Value;
                return Enum.TryParse(id, out RunModifierScript.Identifier card) && Enum.IsDefined(typeof(RunModifierScript.Identifier), card)
                    ? card
                    : RunModifierScript.Identifier.undefined;
            }
        }

        public static bool HasActiveSecondaryCard => SecondaryMemoryCard != RunModifierScript.Identifier.undefined;

        public static void SetSecondaryMemoryCard(RunModifierScript.Identifier id, bool log)
        {
            ModConfig.SecondaryMemoryCardId.Value = id.ToString();
            if (log)
            {
                Plugin.Log?.LogInfo("[DualMemoryCards] Secondary memory card: " + id);
            }
        }

        public static void ClearSecondaryMemoryCard()
        {
            if (ModConfig.SecondaryMemoryCardId != null)
            {
                ModConfig.SecondaryMemoryCardId.Value = RunModifierScript.Identifier.undefined.ToString();
            }
        }

        /// <summary>The secondary card's effects apply only while dual memory cards are on.</summary>
        public static bool IsSecondaryCard(RunModifierScript.Identifier id)
        {
            return ModConfig.DualMemoryCards != null && ModConfig.DualMemoryCards.Value && HasActiveSecondaryCard && SecondaryMemoryCard == id;
        }

        public static string GetRunModifierDisplayName(RunModifierScript.Identifier id)
        {
            return id == RunModifierScript.Identifier.undefined ? "-" : id.ToString();
        }

        /// <summary>
        /// A whole number is taken as it is; other text gives a stable FNV-1a hash of its characters,
        /// the same on every start; empty or blank text fails.
        /// </summary>
        public static bool TryParseSeedText(string text, out int seed)
        {
            seed = 0;
            string trimmed = (text ?? "").Trim();
            if (trimmed.Length == 0)
            {
                return false;
            }
            if (int.TryParse(trimmed, out seed))
            {
                return true;
            }

            uint hash = 2166136261;
            foreach (char c in trimmed)
            {
                hash = (hash ^ c) * 16777619;
            }
            seed = (int)(hash & 0x7FFFFFFF);
            return true;
        }
    }
}

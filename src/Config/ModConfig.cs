/*
 * Declares every user setting of the mod as a static BepInEx config entry and binds them all in
 * Init, grouped under the UI, QoL, Fun and Safety section names. Every property stays null until
 * Init has run with the plugin's ConfigFile, which is why the patches test each entry for null
 * before reading it. Readers, both the menu and the Harmony patches, fetch Value at the moment
 * they need it, so they see the current value. The two preset methods write to Value, so range
 * limits and change events on the entries apply to them as they would to a menu edit.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace CloverPitAllInOne.Config
{
    public static class ModConfig
    {
        /// <summary>
        /// Section names become the bracketed group headers in the config file; they are public so
        /// other code can bind or look up entries under the same names.
        /// </summary>
        public const string SectionUI = "UI";
        public const string SectionQoL = "QoL";
        public const string SectionFun = "Fun";
        public const string SectionSafety = "Safety";

        // Display tags/hints for the config manager UI
        private const string TagLive = " (Live / 即時反映)";
        /// <summary>
        /// Both tags are only text appended to descriptions to tell the user when a change takes
        /// effect; nothing in this class enforces a restart.
        /// </summary>
        private const string TagRestart = " (Requires Restart / 再起動が必要)";

        // --- [UI Section] ---
        public static ConfigEntry<string> LanguageMode { get; private set; } = null!;
        /// <summary>
        /// Private setters with a null! initializer: the compiler is told these are non-null, but
        /// they really hold null until Init assigns them, so any read before Init throws.
        /// </summary>
        public static ConfigEntry<KeyboardShortcut> MenuToggleKey { get; private set; } = null!;
        public static ConfigEntry<bool> BlockGameInputWhenOpen { get; private set; } = null!;
        public static ConfigEntry<bool> MenuFullScreenMode { get; private set; } = null!;
        public static ConfigEntry<string> SelectedSidebarTab { get; private set; } = null!;
        public static ConfigEntry<int> SelectedSubTabQoL { get; private set; } = null!;
        public static ConfigEntry<int> SelectedSubTabSandbox { get; private set; } = null!;
        public static ConfigEntry<int> FontSize { get; private set; } = null!;
        public static ConfigEntry<float> UiScale { get; private set; } = null!;
        public static ConfigEntry<float> WindowX { get; private set; } = null!;
        public static ConfigEntry<float> WindowY { get; private set; } = null!;
        public static ConfigEntry<float> WindowWidth { get; private set; } = null!;
        public static ConfigEntry<float> WindowHeight { get; private set; } = null!;

        // --- [Safety Section] ---
        public static ConfigEntry<bool> AutoDetectConflictingMods { get; private set; } = null!;

        // --- [Fun Section] ---
        public static ConfigEntry<bool> EnableMaxCharmsPatch { get; private set; } = null!;
        /// <summary>
        /// AcceptableValueRange keeps the stored offset between -6 and 43; an offset of 0 makes the
        /// max-charms patch return early and leave the game's value untouched.
        /// </summary>
        public static ConfigEntry<int> MaxCharmsOffset { get; private set; } = null!;
        public static ConfigEntry<bool> FreeShopReroll { get; private set; } = null!;
        public static ConfigEntry<bool> FirstShopOneItemFree { get; private set; } = null!;
        public static ConfigEntry<bool> EnableLuckMultiplierPatch { get; private set; } = null!;
        public static ConfigEntry<float> BaseLuckMultiplier { get; private set; } = null!;
        public static ConfigEntry<float> StoreLuckMultiplier { get; private set; } = null!;
        public static ConfigEntry<float> ActivationLuckMultiplier { get; private set; } = null!;
        public static ConfigEntry<bool> EnableDebtMultiplierPatch { get; private set; } = null!;
        public static ConfigEntry<float> DebtMultiplier { get; private set; } = null!;
        public static ConfigEntry<bool> DualMemoryCards { get; private set; } = null!;
        public static ConfigEntry<string> SecondaryMemoryCardId { get; private set; } = null!;
        public static ConfigEntry<bool> LockSeedEnabled { get; private set; } = null!;
        public static ConfigEntry<string> LockedSeedText { get; private set; } = null!;
        public static ConfigEntry<bool> EnableShopReservationPatch { get; private set; } = null!;
        public static ConfigEntry<bool> EnableSymbolOverridePatch { get; private set; } = null!;
        public static ConfigEntry<bool> NoRedButtonCooldown { get; private set; } = null!;
        public static ConfigEntry<bool> Disable666 { get; private set; } = null!;
        public static ConfigEntry<bool> EnableForce666Patch { get; private set; } = null!;
        public static ConfigEntry<bool> DisableGameOver { get; private set; } = null!;
        public static ConfigEntry<string> CoinAddAmountText { get; private set; } = null!;
        public static ConfigEntry<string> TicketAddAmountText { get; private set; } = null!;

        // Fun: Movement & Gravity settings
        public static ConfigEntry<bool> EnableMoveAndFunPatch { get; private set; } = null!;
        public static ConfigEntry<float> MoveSpeedMultiplier { get; private set; } = null!;
        public static ConfigEntry<bool> EnableGlobalSpeedPatch { get; private set; } = null!;
        public static ConfigEntry<int> GlobalSpeedLevel { get; private set; } = null!;
        public static ConfigEntry<KeyboardShortcut> GlobalSpeedKey { get; private set; } = null!;
        public static ConfigEntry<bool> ShortenPostDoorEnding { get; private set; } = null!;
        public static ConfigEntry<bool> FunJumpEnabled { get; private set; } = null!;
        public static ConfigEntry<float> FunJumpMultiplier { get; private set; } = null!;
        public static ConfigEntry<bool> LowGravityEnabled { get; private set; } = null!;

        // --- [Safety Section - Overflow] ---
        public static ConfigEntry<bool> CurrencyOverflowGuard { get; private set; } = null!;
        public static ConfigEntry<bool> UnlockCurrencyCaps { get; private set; } = null!;

        /// <summary>
        /// Must run once at plugin startup before any patch or menu code reads an entry; each Bind
        /// loads the saved value for the section and key, or writes the given default when the key
        /// is absent, so renaming a key or section silently resets that setting.
        /// </summary>
        public static void Init(ConfigFile config)
        {
            // --- [UI Section] ---
            LanguageMode = config.Bind(SectionUI, "Language", "Auto",
                new ConfigDescription("UI language: Auto / English / Japanese" + TagLive, new AcceptableValueList<string>("Auto", "English", "Japanese")));

            // KeyboardShortcut entries are saved as text in the config file; F1 is only the
            // default and the user may rebind it.
            MenuToggleKey = config.Bind(SectionUI, "MenuToggleKey", new KeyboardShortcut(KeyCode.F1),
                "Hotkey to toggle the Mod Menu" + TagLive);

            // Read from this entry's saved value; the description marks it as needing a restart to
            // take effect.
            BlockGameInputWhenOpen = config.Bind(SectionUI, "BlockGameInputWhenOpen", true,
                "Block all mouse/keyboard/gamepad inputs to the game while F1 menu is open" + TagRestart);

            MenuFullScreenMode = config.Bind(SectionUI, "MenuFullScreenMode", true,
                "Display menu as wide full-screen overlay (~88%) with dark backdrop (false = compact window)" + TagLive);

            SelectedSidebarTab = config.Bind(SectionUI, "SelectedSidebarTab", "Home",
                "Last opened sidebar category tab" + TagLive);

            // Stores the sub-tab index the menu last showed; a hand-edited value outside 0 to 3 is
            // clamped back into range by the acceptable-value range.
            SelectedSubTabQoL = config.Bind(SectionUI, "SelectedSubTabQoL", 0,
                new ConfigDescription("Last opened QoL sub-tab" + TagLive, new AcceptableValueRange<int>(0, 3)));

            SelectedSubTabSandbox = config.Bind(SectionUI, "SelectedSubTabSandbox", 0,
                new ConfigDescription("Last opened Sandbox sub-tab" + TagLive, new AcceptableValueRange<int>(0, 5)));

            FontSize = config.Bind(SectionUI, "FontSize", 14,
                new ConfigDescription("Menu font size in pixels" + TagLive, new AcceptableValueRange<int>(11, 22)));

            UiScale = config.Bind(SectionUI, "UiScale", 1.0f,
                new ConfigDescription("Global UI scale multiplier (0.8x-1.5x)" + TagLive, new AcceptableValueRange<float>(0.8f, 1.5f)));

            // WindowX and WindowY have no range, so -1 acts as a sentinel meaning centered rather
            // than a real coordinate, and any other float, even off-screen, is kept.
            WindowX = config.Bind(SectionUI, "WindowX", -1f,
                "Saved compact window X position (-1 = center)" + TagLive);

            WindowY = config.Bind(SectionUI, "WindowY", -1f,
                "Saved compact window Y position (-1 = center)" + TagLive);

            // Width and height are clamped into their ranges, so a saved 2000 for width is stored
            // as 1300 and a saved 300 for height becomes 420.
            WindowWidth = config.Bind(SectionUI, "WindowWidth", 760f,
                new ConfigDescription("Saved compact window width" + TagLive, new AcceptableValueRange<float>(560f, 1300f)));

            WindowHeight = config.Bind(SectionUI, "WindowHeight", 640f,
                new ConfigDescription("Saved compact window height" + TagLive, new AcceptableValueRange<float>(420f, 1000f)));

            // --- [Safety Section] ---
            AutoDetectConflictingMods = config.Bind(SectionSafety, "AutoDetectConflictingMods", true,
                "Scan BepInEx plugins at startup and auto-skip overlapping patches when other QoL/Overflow/Camera mods are detected" + TagRestart);

            // --- [Fun Section] ---
            EnableMaxCharmsPatch = config.Bind(SectionFun, "EnableMaxCharmsPatch", true,
                "Enable max equipped charm slot offset patch" + TagRestart);

            // The description's 1-50 total and the -6 to 43 range give the intended total; the
            // patch itself clamps the sum between 1 and the number of unlocked charm slots.
            MaxCharmsOffset = config.Bind(SectionFun, "MaxCharmsOffset", 0,
                new ConfigDescription("Offset added to max equipped charms (total clamped 1-50)" + TagLive, new AcceptableValueRange<int>(-6, 43)));

            FreeShopReroll = config.Bind(SectionFun, "FreeShopReroll", false,
                "Set shop restock (reroll) coin cost to 0" + TagRestart);

            FirstShopOneItemFree = config.Bind(SectionFun, "FirstShopOneItemFree", false,
                "Make 1 item free in the very first shop of each run" + TagRestart);

            EnableLuckMultiplierPatch = config.Bind(SectionFun, "EnableLuckMultiplierPatch", false,
                "Enable base/store/activation luck multiplier patches" + TagRestart);

            // The luck patches treat any value within 0.001 of 1.0 as no change and skip their
            // work, so the default 1.0 costs nothing at runtime.
            BaseLuckMultiplier = config.Bind(SectionFun, "BaseLuckMultiplier", 1.0f,
                new ConfigDescription("Base luck multiplier (0.5x-5.0x)" + TagLive, new AcceptableValueRange<float>(0.5f, 5.0f)));

            StoreLuckMultiplier = config.Bind(SectionFun, "StoreLuckMultiplier", 1.0f,
                new ConfigDescription("Store luck multiplier (0.5x-5.0x)" + TagLive, new AcceptableValueRange<float>(0.5f, 5.0f)));

            ActivationLuckMultiplier = config.Bind(SectionFun, "ActivationLuckMultiplier", 1.0f,
                new ConfigDescription("Charm activation luck multiplier (0.5x-5.0x)" + TagLive, new AcceptableValueRange<float>(0.5f, 5.0f)));

            EnableDebtMultiplierPatch = config.Bind(SectionFun, "EnableDebtMultiplierPatch", false,
                "Enable custom debt quota multiplier patch" + TagRestart);

            // The debt patch converts this to a whole percentage before applying it, so 1.234
            // becomes 123 percent; the entry's own 0.5 to 2.0 range sits inside the patch's 10 to
            // 500 percent clamp.
            DebtMultiplier = config.Bind(SectionFun, "DebtMultiplier", 1.0f,
                new ConfigDescription("Debt quota multiplier (0.5x-2.0x)" + TagLive, new AcceptableValueRange<float>(0.5f, 2.0f)));

            DualMemoryCards = config.Bind(SectionFun, "DualMemoryCards", false,
                "Allow picking and combining 2 memory cards at run start" + TagRestart);

            // The default is the literal text undefined, not an empty string; it is saved per
            // config file rather than per run, so it persists across sessions until changed.
            SecondaryMemoryCardId = config.Bind(SectionFun, "SecondaryMemoryCardId", "undefined",
                "Active secondary memory card ID for current run" + TagLive);

            LockSeedEnabled = config.Bind(SectionFun, "LockSeedEnabled", false,
                "Lock new runs to the specified seed" + TagRestart);

            // Defaults to empty text; the description says integer or hashed text is accepted, so
            // the stored value is not validated here.
            LockedSeedText = config.Bind(SectionFun, "LockedSeedText", "",
                "Seed value (integer or hashed string) used when LockSeedEnabled is ON" + TagLive);

            EnableShopReservationPatch = config.Bind(SectionFun, "EnableShopReservationPatch", true,
                "Enable guaranteed shop charm reservation queue patch" + TagRestart);

            EnableSymbolOverridePatch = config.Bind(SectionFun, "EnableSymbolOverridePatch", true,
                "Enable direct 0%/100% symbol probability override patch" + TagRestart);

            NoRedButtonCooldown = config.Bind(SectionFun, "NoRedButtonCooldown", false,
                "Remove red button charge consumption (infinite activations)" + TagRestart);

            Disable666 = config.Bind(SectionFun, "Disable666", false,
                "Completely disable 666 triggers and set chance to 0%" + TagRestart);

            EnableForce666Patch = config.Bind(SectionFun, "EnableForce666Patch", true,
                "Enable next-spin forced 666 trigger patch" + TagRestart);

            DisableGameOver = config.Bind(SectionFun, "DisableGameOver", false,
                "Disable game over (sandbox survival mode on unmet debt)" + TagRestart);

            // Kept as text so the menu can hold amounts larger than any fixed-size integer;
            // nothing here checks that the text parses.
            CoinAddAmountText = config.Bind(SectionFun, "CoinAddAmountText", "10000",
                "Saved coin add input (BigInteger)" + TagLive);

            TicketAddAmountText = config.Bind(SectionFun, "TicketAddAmountText", "10",
                "Saved ticket add input" + TagLive);

            // Movement & Fun settings
            EnableMoveAndFunPatch = config.Bind(SectionFun, "EnableMoveAndFunPatch", false,
                "Enable player movement speed, fun jump, and low gravity patches" + TagRestart);

            MoveSpeedMultiplier = config.Bind(SectionFun, "MoveSpeedMultiplier", 1.0f,
                new ConfigDescription("Player walk speed multiplier (1.0x-5.0x)" + TagLive, new AcceptableValueRange<float>(1.0f, 5.0f)));

            EnableGlobalSpeedPatch = config.Bind(SectionFun, "EnableGlobalSpeedPatch", false,
                "Enable safe global game speed (1x/2x/4x) Panik.Tick patch" + TagRestart);

            // AcceptableValueList allows only 1, 2 or 4; any other stored number is not kept as
            // is.
            GlobalSpeedLevel = config.Bind(SectionFun, "GlobalSpeedLevel", 1,
                new ConfigDescription("Global game speed level (1 / 2 / 4)" + TagLive, new AcceptableValueList<int>(1, 2, 4)));

            // Default is F4; cycling through the speed levels is done by code outside this class,
            // which this entry only stores the key for.
            GlobalSpeedKey = config.Bind(SectionFun, "GlobalSpeedKey", new KeyboardShortcut(KeyCode.F4),
                "Hotkey to cycle global game speed (1x -> 2x -> 4x)" + TagLive);

            ShortenPostDoorEnding = config.Bind(SectionFun, "ShortenPostDoorEnding", false,
                "Shorten post-door ending timers and boost hallway speed" + TagRestart);

            FunJumpEnabled = config.Bind(SectionFun, "FunJumpEnabled", false,
                "Fun: Allow jumping with Space key" + TagLive);

            FunJumpMultiplier = config.Bind(SectionFun, "FunJumpMultiplier", 1.5f,
                new ConfigDescription("Fun jump power multiplier (1.0x-3.0x)" + TagLive, new AcceptableValueRange<float>(1.0f, 3.0f)));

            LowGravityEnabled = config.Bind(SectionFun, "LowGravityEnabled", false,
                "Fun: Low gravity floaty descent" + TagLive);

            // --- [Safety Section - Overflow] ---
            CurrencyOverflowGuard = config.Bind(SectionSafety, "CurrencyOverflowGuard", true,
                "Priority.Last overflow & NaN/Infinity crash-prevention clamp (Coins<=1e300, Tickets<=9e18) and huge ticket UI formatting" + TagRestart);

            // Default false, and the Comfort preset resets it to false.
            UnlockCurrencyCaps = config.Bind(SectionSafety, "UnlockCurrencyCaps", false,
                "Unlock vanilla 100% interest rate cap up to safe 10,000% and enable high-cap sandbox tests" + TagRestart);
        }

        /// <summary>
        /// Applies safety chill comfortable guide preset (resetting cheaty and disruptive options).
        /// </summary>
        public static void ApplyPresetComfortOnly()
        {
            // Resets run-altering values to their Init defaults but leaves every Enable toggle,
            // the UI layout and the overflow guard unchanged, so patches stay installed and simply
            // act as no-ops with neutral values such as offset 0 and multiplier 1.0.
            MaxCharmsOffset.Value = 0;
            FreeShopReroll.Value = false;
            BaseLuckMultiplier.Value = 1.0f;
            StoreLuckMultiplier.Value = 1.0f;
            ActivationLuckMultiplier.Value = 1.0f;
            FirstShopOneItemFree.Value = false;
            DualMemoryCards.Value = false;
            LockSeedEnabled.Value = false;
            DebtMultiplier.Value = 1.0f;
            NoRedButtonCooldown.Value = false;
            Disable666.Value = false;
            DisableGameOver.Value = false;
            MoveSpeedMultiplier.Value = 1.0f;
            // Level 1 is the first value in the allowed list, so this also resets the hotkey cycle
            // to normal speed.
            GlobalSpeedLevel.Value = 1;
            FunJumpEnabled.Value = false;
            LowGravityEnabled.Value = false;
            UnlockCurrencyCaps.Value = false;
        }

        /// <summary>
        /// Applies premium overpowered testing preset.
        /// </summary>
        public static void ApplyPresetTesting()
        {
            // Turns on only these three options and leaves every other setting as it was, so it
            // can be combined with earlier manual choices or the Comfort preset.
            FreeShopReroll.Value = true;
            DisableGameOver.Value = true;
            CurrencyOverflowGuard.Value = true;
        }
    }
}

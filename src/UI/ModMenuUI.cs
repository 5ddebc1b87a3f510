/*
 * Draws the mod's in-game menu with Unity IMGUI and turns clicks into writes to BepInEx config
 * entries or calls into feature helpers. Update polls the toggle hotkey. SetMenuOpen saves and
 * restores the cursor and may disable the current EventSystem while the menu is open. OnGUI sets a
 * scaling matrix, builds styles lazily, handles rebind and resize events, then draws a single
 * window filled by DrawWindowContents, which routes by the sidebar tab and Sandbox sub-tab stored
 * in config. Window position and size go back to config only when they move by at least one unit.
 */
using System.Collections.Generic;
using System.Globalization;
using BepInEx.Configuration;
using CloverPitAllInOne.Config;
using CloverPitAllInOne.Features;
using CloverPitAllInOne.Patches;
using UnityEngine;
using UnityEngine.EventSystems;
using BigInteger = System.Numerics.BigInteger;

namespace CloverPitAllInOne.UI
{
    /// <summary>
    /// 左サイドバー + 右サブタブ UI
    /// [Sandbox] サイドバー / 表示言語切替（Auto・English・日本語） / フォントサイズ＋ウィンドウ位置の保存
    /// </summary>
    public class ModMenuUI : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake and cleared in OnDestroy only while it still points at this component.
        /// ToggleFromExternal reads it so static callers can open or close the menu without holding
        /// a reference.
        /// </summary>
        private static ModMenuUI _instance;

        /// <summary>
        /// Kept in unscaled GUI units. Every screen measure is divided by the UI scale before it is
        /// compared with this rect, because OnGUI draws through a scaling matrix.
        /// </summary>
        private Rect _windowRect;
        /// <summary>
        /// The last rect written to config. SaveWindowRectIfChanged compares the live rect against
        /// these four values. They start at -1 and are seeded by InitializeWindowRect with the
        /// loaded rect, so an unchanged window is not written back.
        /// </summary>
        private float _lastSavedWindowX = -1f;
        private float _lastSavedWindowY = -1f;
        private float _lastSavedWindowW = -1f;
        private float _lastSavedWindowH = -1f;
        /// <summary>
        /// Lets ClampWindowToScreen initialize lazily and stops SaveWindowRectIfChanged from
        /// storing a rect that was never loaded from config.
        /// </summary>
        private bool _windowInitialized;
        private Vector2 _scrollPosition;
        /// <summary>
        /// The status text shows while Time.unscaledTime is before _statusExpireTime. Unscaled time
        /// keeps the countdown running even if the game's time scale is changed or set to zero.
        /// </summary>
        private string _statusMessage = "";
        private float _statusExpireTime = -1f;

        /// <summary>
        /// Resize state. The mouse position and window size are captured at mouse-down, so each
        /// drag event computes the size from the total offset since the press rather than adding up
        /// per-event deltas.
        /// </summary>
        private bool _isResizing;
        private Vector2 _resizeStartMouse;
        private Vector2 _resizeStartSize;
        /// <summary>
        /// Refreshed from GUI.tooltip on each Repaint inside DrawWindowContents and shown by
        /// DrawTooltipDetailBar. An empty value falls back to the default hint text.
        /// </summary>
        private string _hoverTooltip = "";

        /// <summary>
        /// DrawCharms checks only the values 1, 2 and 3. Any other value, including 0, applies
        /// no category filter.
        /// </summary>
        private int _charmCategoryFilter; // 0=All,1=Normal,2=Instant,3=Skeleton
        /// <summary>
        /// Stored exactly as typed. It is trimmed and lower-cased only when matching, so the field
        /// keeps the player's capitalization.
        /// </summary>
        private string _charmSearchQuery = "";
        /// <summary>
        /// Scroll position of the nested charm list. It is separate from _scrollPosition, which
        /// scrolls the whole page.
        /// </summary>
        private Vector2 _charmListScroll;

        // Build Presets
        private string _buildPresetNameInput = "";

        /// <summary>
        /// Overwritten each time the menu opens and written back to Cursor when it closes.
        /// SetMenuOpen returns early on a repeated open, so a second open cannot replace the saved
        /// state with the already-unlocked one.
        /// </summary>
        private CursorLockMode _savedCursorLockMode = CursorLockMode.Locked;
        private bool _savedCursorVisible;
        /// <summary>
        /// The EventSystem this component disabled, if any. Keeping the reference lets
        /// RestoreEventSystem re-enable exactly that instance rather than whatever is current at
        /// close time.
        /// </summary>
        private EventSystem _disabledEventSystem;

        /// <summary>
        /// Together with _styledIsJapanese and _styledFontSize this records what the current styles
        /// were built for. Clearing it, as a language change does, forces EnsureStyles to rebuild
        /// on the next OnGUI.
        /// </summary>
        private bool _stylesInitialized;
        private bool _styledIsJapanese;

        /// <summary>左サイドバーのタブ定義</summary>
        private readonly struct SidebarTabDef
        {
            /// <summary>
            /// Matched ordinally against the SelectedSidebarTab config value and against the
            /// literal cases in DrawWindowContents and DrawRightSubTabBar, so these ids and those
            /// literals must stay in step.
            /// </summary>
            public readonly string Id;
            /// <summary>
            /// Localization keys. DescKey is used twice: as the sidebar button's tooltip and as the
            /// text after the dash in the category banner.
            /// </summary>
            public readonly string LabelKey;
            public readonly string DescKey;
            /// <summary>0/1 = 緑帯(QOL) / 2 = 橙帯(Mild) / 3 = 赤帯(Sandbox)</summary>
            public readonly int BannerKind;
            public SidebarTabDef(string id, string labelKey, string descKey, int bannerKind)
            {
                Id = id;
                LabelKey = labelKey;
                DescKey = descKey;
                BannerKind = bannerKind;
            }
        }

        // Home + Sandbox の 2 タブ構造
        private static readonly SidebarTabDef[] AvailableTabs =
        {
            new SidebarTabDef("Home",    "nav.home",    "nav.home_desc",    0), // QOL
            new SidebarTabDef("Sandbox", "nav.sandbox", "nav.sandbox_desc", 3)  // Sandbox（6 区分）
        };
        /// <summary>
        /// Sub-tab label keys. The index of a key is the SelectedSubTabSandbox value that
        /// DrawSandboxTab switches on, and DrawSubTabRow clamps the stored value to 0..Length-1,
        /// which is 0..5 here.
        /// </summary>
        private static readonly string[] SubTabKeysSandbox =
        {
            "sub.sbx.0", "sub.sbx.1", "sub.sbx.2",
            "sub.sbx.3", "sub.sbx.4", "sub.sbx.5"
        };

        /// <summary>
        /// None means no key capture is pending. Any other value makes OnGUI pass the next KeyDown
        /// to HandleHotkeyRebindEvent, and it makes Update skip the menu hotkey so the captured key
        /// does not also toggle the menu.
        /// </summary>
        private enum RebindTarget
        {
            None,
            MenuToggle,
            SpeedToggle,
            DebtBulkRepay,
            GlobalSpeed
        }

        /// <summary>
        /// Static so IsRebindingAnyKey can be read without an instance. SetMenuOpen resets it to
        /// None on every open and close.
        /// </summary>
        private static RebindTarget _rebindTarget = RebindTarget.None;

        // ──────────────────────────────────────────────
        // テクスチャ
        // ──────────────────────────────────────────────
        private int _styledFontSize = -1;
        /// <summary>
        /// Each texture here is a 1x1 solid color made by EnsureTextures and destroyed by
        /// DisposeTextures. _texWindowBg doubles as the marker for whether the whole set currently
        /// exists.
        /// </summary>
        private Texture2D _texWindowBg;       // フルスクリーン時の最背面窓
        private Texture2D _texBackdrop;       // フルスクリーン時の半透明黒バックドロップ
        private Texture2D _texSidebarBg;      // 左サイドバー
        private Texture2D _texWhite;          // 無塗りテクスチャの代替
        private Texture2D _texCardBg;
        private Texture2D _texHeaderBg;
        private Texture2D _texSafeBarBg;
        private Texture2D _texQolBannerBg;    // カテゴリ識別帯(QOL)
        private Texture2D _texMildBannerBg;   // カテゴリ識別帯(橙)
        private Texture2D _texHeavyBannerBg;  // カテゴリ識別帯(赤)
        private Texture2D _texTooltipBg;      // ツールチップ詳細欄(常時表示)
        private Texture2D _texTabNormal;
        private Texture2D _texTabHover;
        private Texture2D _texTabActive;
        private Texture2D _texTabAccentBar;   // サイドバーの有効タブの左アクセントバー
        private Texture2D _texSubTabBarBg;    // 右ペインのサブタブ行の土台
        private Texture2D _texSubTabNormal;   // サブタブ(未選択)
        private Texture2D _texSubTabActive;   // サブタブ(選択中)
        private Texture2D _texButtonNormal;
        private Texture2D _texButtonHover;
        private Texture2D _texButtonActive;
        private Texture2D _texPrimaryBtnNormal;
        private Texture2D _texPrimaryBtnHover;
        private Texture2D _texPresetTestNormal; // テスト用プリセット(紫)
        private Texture2D _texPresetTestHover;
        private Texture2D _texDangerNormal;
        private Texture2D _texDangerHover;
        private Texture2D _texCloseNormal;    // ×ボタン(赤)
        private Texture2D _texCloseHover;     // ×ボタン(赤)ホバー
        private Texture2D _texSeparator;      // 内容領域内の区切り線
        private Texture2D _texSubSeparator;   // カード内の区切り線
        private Texture2D _texStatusBg;
        private Texture2D _texInputBg;        // TextField の土台
        /// <summary>
        /// Rebuilt together by EnsureStyles when the font size or language changes. Many of them
        /// point at the textures above, so EnsureTextures must run before any style is built.
        /// </summary>
        private GUIStyle _windowStyle;
        private GUIStyle _titleStyle;
        private GUIStyle _subtitleStyle;
        private GUIStyle _safeBarStyle;
        private GUIStyle _qolBannerStyle;
        private GUIStyle _mildBannerStyle;
        private GUIStyle _heavyBannerStyle;
        private GUIStyle _tooltipBoxStyle;
        private GUIStyle _categoryHeaderStyle;
        private GUIStyle _cardStyle;
        private GUIStyle _subTabBarStyle;
        private GUIStyle _subTabNormalStyle;
        private GUIStyle _subTabActiveStyle;
        private GUIStyle _labelStyle;
        private GUIStyle _valueLabelStyle;
        private GUIStyle _mutedLabelStyle;
        private GUIStyle _badgeStyle;         // 右上のホットキー表示用
        private GUIStyle _tabNormalStyle;
        private GUIStyle _tabActiveStyle;
        private GUIStyle _sidebarStyle;
        private GUIStyle _sidebarTitleStyle;
        private GUIStyle _sidebarBtnNormalStyle;
        private GUIStyle _sidebarBtnActiveStyle;
        private GUIStyle _buttonStyle;
        private GUIStyle _primaryButtonStyle;
        private GUIStyle _presetTestButtonStyle;
        private GUIStyle _dangerButtonStyle;
        private GUIStyle _selectedOptionStyle;
        private GUIStyle _closeButtonStyle;
        private GUIStyle _toggleStyle;
        private GUIStyle _statusBoxStyle;
        private GUIStyle _resizeGripStyle;
        private GUIStyle _textFieldStyle;

        /// <summary>
        /// Read in parallel with HeavyCheatHelper.EditableSymbols: entry i is the label of
        /// symbol i. The order must match, and this array needs at least as many entries as that
        /// one.
        /// </summary>
        private static readonly string[] SymbolLocKeys =
        {
            "sym.lemon", "sym.cherry", "sym.clover", "sym.bell", "sym.diamond", "sym.coins", "sym.seven"
        };

        /// <summary>UI が開いている間か</summary>
        public static bool IsOpen { get; private set; }

        /// <summary>
        /// UI が開いており、かつゲーム入力をブロックする設定のとき true
        /// </summary>
        public static bool IsBlockingGameInput => IsOpen && (ModConfig.BlockGameInputWhenOpen == null || ModConfig.BlockGameInputWhenOpen.Value);

        /// <summary>
        /// Stays true from a click on a change-key button until a non-modifier key, Escape or an
        /// open/close transition ends the capture.
        /// </summary>
        public static bool IsRebindingAnyKey => _rebindTarget != RebindTarget.None;

        /// <summary>ホットキー無しでの開閉要求</summary>
        public static void ToggleFromExternal()
        {
            // Does nothing when no instance has woken yet or the instance has been destroyed.
            if (_instance != null)
            {
                _instance.SetMenuOpen(!IsOpen);
            }
        }

        /// <summary>
        /// Registers the instance and loads the window rect from config at once, so the first open
        /// already has a position and size.
        /// </summary>
        private void Awake()
        {
            _instance = this;
            InitializeWindowRect();
        }

        /// <summary>
        /// The hotkey is ignored while a rebind waits, so the key being captured cannot also toggle
        /// the menu. While open, the cursor is forced unlocked here and again in LateUpdate, so a
        /// lock set by other Update code in the same frame is undone before rendering.
        /// </summary>
        private void Update()
        {
            if (_rebindTarget == RebindTarget.None && ModConfig.MenuToggleKey != null)
            {
                KeyboardShortcut shortcut = ModConfig.MenuToggleKey.Value;
                if (shortcut.IsDown())
                {
                    SetMenuOpen(!IsOpen);
                }
            }

            if (IsOpen)
            {
                EnforceUnlockedCursor();
            }
        }

        /// <summary>
        /// The second pass of the per-frame cursor enforcement. It runs after every Update of the
        /// frame.
        /// </summary>
        private void LateUpdate()
        {
            if (IsOpen)
            {
                EnforceUnlockedCursor();
            }
        }

        /// <summary>
        /// Closing here restores the cursor and the EventSystem, because Update and OnGUI stop
        /// running while the component is disabled and could not do it later.
        /// </summary>
        private void OnDisable()
        {
            if (IsOpen)
            {
                SetMenuOpen(false);
            }
        }

        /// <summary>
        /// Clears the static reference only if it is still this instance, closes the menu so cursor
        /// and input are handed back, then frees the textures and the font helper's resources.
        /// </summary>
        private void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }

            if (IsOpen)
            {
                SetMenuOpen(false);
            }

            DisposeTextures();
            JapaneseFontHelper.Dispose();
        }

        /// <summary>
        /// The expiry is an absolute unscaled time. A call at unscaled time 100 with the default
        /// shows the text until 103.5, and a newer call replaces both the text and the deadline.
        /// </summary>
        private void SetStatus(string message, float seconds = 3.5f)
        {
            _statusMessage = message;
            _statusExpireTime = Time.unscaledTime + seconds;
        }

        /// <summary>
        /// Returns at once when the state does not change, so the cursor is saved once per open.
        /// Opening records cursor lock and visibility, forces them unlocked, disables an enabled
        /// EventSystem if blocking is on, and clamps the window. Closing saves the rect, re-enables
        /// the EventSystem and restores the cursor.
        /// </summary>
        private void SetMenuOpen(bool open)
        {
            if (IsOpen == open)
            {
                return;
            }

            IsOpen = open;
            // A pending key capture and a drag in progress are dropped on both transitions, so
            // neither carries into the next session.
            _rebindTarget = RebindTarget.None;
            _isResizing = false;

            if (open)
            {
                _savedCursorLockMode = Cursor.lockState;
                _savedCursorVisible = Cursor.visible;
                EnforceUnlockedCursor();

                // Only an enabled EventSystem is taken, so one that was already disabled by other
                // code is left alone and will not be re-enabled on close.
                if (ModConfig.BlockGameInputWhenOpen.Value &&
                    EventSystem.current != null &&
                    EventSystem.current.enabled)
                {
                    _disabledEventSystem = EventSystem.current;
                    _disabledEventSystem.enabled = false;
                }

                // Clamped at open because the screen size or UI scale may have changed since the
                // window was last shown.
                ClampWindowToScreen(GetUiScale());
            }
            else
            {
                // Saving first stores any move or resize from this session even if no MouseUp was
                // seen before closing.
                SaveWindowRectIfChanged();
                RestoreEventSystem();
                // Puts back the lock mode and visibility captured at open.
                Cursor.lockState = _savedCursorLockMode;
                Cursor.visible = _savedCursorVisible;
            }
        }

        /// <summary>
        /// Writes cursor properties only when they differ from the wanted values. It also takes an
        /// EventSystem that became current or was re-enabled after the menu opened, provided none
        /// is held yet, so blocking keeps working through such changes.
        /// </summary>
        private void EnforceUnlockedCursor()
        {
            if (Cursor.lockState != CursorLockMode.None)
            {
                Cursor.lockState = CursorLockMode.None;
            }

            if (!Cursor.visible)
            {
                Cursor.visible = true;
            }

            if (ModConfig.BlockGameInputWhenOpen.Value &&
                _disabledEventSystem == null &&
                EventSystem.current != null &&
                EventSystem.current.enabled)
            {
                _disabledEventSystem = EventSystem.current;
                _disabledEventSystem.enabled = false;
            }
        }

        /// <summary>
        /// Does nothing when nothing was disabled. Clearing the field lets EnforceUnlockedCursor
        /// take a new EventSystem later if blocking is switched on again.
        /// </summary>
        private void RestoreEventSystem()
        {
            if (_disabledEventSystem != null)
            {
                _disabledEventSystem.enabled = true;
                _disabledEventSystem = null;
            }
        }

        /// <summary>
        /// Returns 1 while config is not bound yet. Otherwise the value is clamped to 0.8..1.5, so
        /// a config value of 3 draws at 1.5x and one of 0.5 at 0.8x.
        /// </summary>
        private static float GetUiScale()
        {
            if (ModConfig.UiScale == null)
            {
                return 1f;
            }

            return Mathf.Clamp(ModConfig.UiScale.Value, 0.8f, 1.5f);
        }

        /// <summary>
        /// Converts the screen to GUI units by dividing by the scale: 1920x1080 at scale 1.5 gives
        /// 1280x720. With no saved position, the default 740x660 window centers to x = (1280-740)/2
        /// = 270 and y = (720-660)/2 = 30, and each is held at 20 or more.
        /// </summary>
        private void InitializeWindowRect()
        {
            float scale = GetUiScale();
            float screenWidth = Screen.width / scale;
            float screenHeight = Screen.height / scale;

            // Size falls back to 740x660 only while the config entries are unbound. Otherwise the
            // stored size is used as-is, and OnGUI clamps it later.
            float width = ModConfig.WindowWidth != null ? ModConfig.WindowWidth.Value : 740f;
            float height = ModConfig.WindowHeight != null ? ModConfig.WindowHeight.Value : 660f;

            float x = ModConfig.WindowX != null ? ModConfig.WindowX.Value : -1f;
            float y = ModConfig.WindowY != null ? ModConfig.WindowY.Value : -1f;

            // A negative X or Y means no saved position. Both are then recomputed, so a half-saved
            // position is never used.
            if (x < 0f || y < 0f)
            {
                x = Mathf.Max(20f, (screenWidth - width) * 0.5f);
                y = Mathf.Max(20f, (screenHeight - height) * 0.5f);
            }

            _windowRect = new Rect(x, y, width, height);
            // Seeding the last-saved values with the loaded rect stops the first close or MouseUp
            // from writing identical values back to config.
            _lastSavedWindowX = x; _lastSavedWindowY = y;
            _lastSavedWindowW = width; _lastSavedWindowH = height;
            _windowInitialized = true;
        }

        /// <summary>
        /// Width must be at least 540 and at most the screen width less 20, and height at least 420
        /// and at most the screen height less 20. Position keeps a 10-unit margin. On an
        /// 800-unit-wide screen a width of 900 becomes 780 and x is pinned to max(10, 800-780-10) =
        /// 10. On screens narrower than the minimum, the window overflows instead of shrinking
        /// further.
        /// </summary>
        private void ClampWindowToScreen(float scale)
        {
            if (!_windowInitialized)
            {
                InitializeWindowRect();
            }

            float screenWidth = Screen.width / scale;
            float screenHeight = Screen.height / scale;

            float maxWidth = Mathf.Max(540f, screenWidth - 20f);
            float maxHeight = Mathf.Max(420f, screenHeight - 20f);

            _windowRect.width = Mathf.Clamp(_windowRect.width, 540f, maxWidth);
            _windowRect.height = Mathf.Clamp(_windowRect.height, 420f, maxHeight);
            _windowRect.x = Mathf.Clamp(_windowRect.x, 10f, Mathf.Max(10f, screenWidth - _windowRect.width - 10f));
            _windowRect.y = Mathf.Clamp(_windowRect.y, 10f, Mathf.Max(10f, screenHeight - _windowRect.height - 10f));
        }

        /// <summary>
        /// Writes only when some side of the rect moved by a pixel or more, so repeated MouseUp
        /// events do not rewrite the config file. Stored values are rounded, and width and height
        /// are also clamped to 520..1300 and 400..1000, while the last-saved fields keep the live
        /// rect for the next comparison.
        /// </summary>
        private void SaveWindowRectIfChanged()
        {
            if (!_windowInitialized ||
                ModConfig.WindowX == null ||
                ModConfig.WindowY == null)
            {
                return;
            }

            // For example, x at 300.4 against a saved 300 differs by less than 1, so with the
            // other sides unchanged nothing is written.
            if (Mathf.Abs(_windowRect.x - _lastSavedWindowX) < 1f &&
                Mathf.Abs(_windowRect.y - _lastSavedWindowY) < 1f &&
                Mathf.Abs(_windowRect.width - _lastSavedWindowW) < 1f &&
                Mathf.Abs(_windowRect.height - _lastSavedWindowH) < 1f)
            {
                return;
            }

            ModConfig.WindowX.Value = Mathf.Round(_windowRect.x);
            ModConfig.WindowY.Value = Mathf.Round(_windowRect.y);
            ModConfig.WindowWidth.Value = Mathf.Clamp(Mathf.Round(_windowRect.width), 520f, 1300f);
            ModConfig.WindowHeight.Value = Mathf.Clamp(Mathf.Round(_windowRect.height), 400f, 1000f);

            _lastSavedWindowX = _windowRect.x;
            _lastSavedWindowY = _windowRect.y;
            _lastSavedWindowW = _windowRect.width;
            _lastSavedWindowH = _windowRect.height;
        }

        // フルスクリーンモード
        private bool IsFullScreenMode => ModConfig.MenuFullScreenMode != null && ModConfig.MenuFullScreenMode.Value;

        // ──────────────────────────────────────────────
        // OnGUI
        // ──────────────────────────────────────────────
        private void OnGUI()
        {
            // While closed, OnGUI returns before drawing or using any event, so the game's own
            // IMGUI and input see everything.
            if (!IsOpen)
            {
                return;
            }

            // Styles are built here because GUI.skin can only be used inside OnGUI.
            EnsureStyles();

            // Everything drawn after the matrix is set is scaled, so rects below are in unscaled
            // units. The old matrix is restored at the end so other OnGUI code is unaffected.
            float scale = GetUiScale();
            Matrix4x4 oldMatrix = GUI.matrix;
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scale, scale, 1f));

            float screenW = Screen.width / scale;
            float screenH = Screen.height / scale;

            bool fullScreen = IsFullScreenMode;

            // The compact window is clamped every frame, so a window resize or scale change cannot
            // leave it off-screen. Full-screen mode computes its own rect each frame instead.
            if (!fullScreen)
            {
                ClampWindowToScreen(scale);
            }

            // Rebind and resize run before GUI.Window so they can use the event first. A key
            // captured for a rebind therefore never reaches a text field inside the window.
            if (_rebindTarget != RebindTarget.None)
            {
                HandleHotkeyRebindEvent();
            }

            if (!fullScreen)
            {
                HandleWindowResizeEvent(scale);
            }

            // The skin font is swapped only for this draw and put back at the end, because
            // GUI.skin is shared with all other IMGUI code.
            Font oldFont = GUI.skin.font;
            if (Localization.IsJapanese && JapaneseFontHelper.LoadedFont != null)
            {
                GUI.skin.font = JapaneseFontHelper.LoadedFont;
            }

            // A lower depth places this GUI above IMGUI drawn at a greater depth. The previous
            // depth is restored at the end.
            int oldDepth = GUI.depth;
            GUI.depth = -1000;

            // フルスクリーン時はバックドロップで CloverPit を隠す
            if (fullScreen && _texBackdrop != null)
            {
                GUI.DrawTexture(new Rect(0f, 0f, screenW, screenH), _texBackdrop);
            }

            if (fullScreen)
            {
                // 画面中央に置いた窓
                float windowW = Mathf.Clamp(screenW * 0.88f, Mathf.Min(640f, screenW - 20f), screenW - 24f);
                // The window covers 88% of each screen axis, with a lower bound of 640x460, or the
                // screen less 20 if that is smaller, and an upper bound of the screen less 24. On
                // 1280x720 units this gives 1126.4x633.6, placed at 76.8, 43.2.
                float windowH = Mathf.Clamp(screenH * 0.88f, Mathf.Min(460f, screenH - 20f), screenH - 24f);
                Rect fullRect = new Rect((screenW - windowW) * 0.5f, (screenH - windowH) * 0.5f, windowW, windowH);
                // The returned rect is discarded, so the full-screen window cannot be dragged and
                // the saved compact rect stays untouched. Both branches pass the same window id,
                // so IMGUI treats them as one window.
                GUI.Window(472913, fullRect, DrawWindowContents, GUIContent.none, _windowStyle);
            }
            else
            {
                // Assigning the result of GUI.Window is what applies moves made by GUI.DragWindow
                // inside DrawWindowContents.
                _windowRect = GUI.Window(472913, _windowRect, DrawWindowContents, GUIContent.none, _windowStyle);
            }

            // Saves a window move made by GUI.DragWindow, which never calls
            // SaveWindowRectIfChanged itself. A resize release has already been used by
            // HandleWindowResizeEvent, so its save happens there.
            if (!fullScreen && Event.current != null && Event.current.type == EventType.MouseUp)
            {
                _isResizing = false;
                SaveWindowRectIfChanged();
            }

            // ゲーム操作ブロック
            if (ModConfig.BlockGameInputWhenOpen.Value || fullScreen)
            {
                // Full-screen mode swallows input whatever the setting. Mouse, scroll and key
                // events the window did not use are marked used, so IMGUI code that sees the event
                // later in the frame ignores it.
                if (Event.current != null)
                {
                    EventType evType = Event.current.type;
                    if (evType == EventType.MouseDown || evType == EventType.MouseUp || evType == EventType.MouseDrag ||
                        evType == EventType.ScrollWheel || evType == EventType.KeyDown || evType == EventType.KeyUp)
                    {
                        Event.current.Use();
                    }
                }
            }

            // Depth, font and matrix are restored in reverse order of setting, so the menu leaves
            // no GUI state behind.
            GUI.depth = oldDepth;
            GUI.skin.font = oldFont;
            GUI.matrix = oldMatrix;
        }

        /// <summary>
        /// The grip is the 22-unit square at the window's bottom-right, in the same unscaled
        /// coordinates as _windowRect. The new size is the start size plus the total mouse offset,
        /// clamped to 540..1300 by 420..1000 and to the room left before the screen edge less 10.
        /// Example: start width 740, drag +100, x 200 on 1280 units gives max min(1300, 1070) =
        /// 1070, so width 840.
        /// </summary>
        private void HandleWindowResizeEvent(float scale)
        {
            Event e = Event.current;
            if (e == null)
            {
                return;
            }

            Rect gripRect = new Rect(_windowRect.xMax - 22f, _windowRect.yMax - 22f, 22f, 22f);

            // Only a left-button press inside the grip starts a resize. Using the event stops the
            // same press from also starting a window drag.
            if (e.type == EventType.MouseDown && e.button == 0 && gripRect.Contains(e.mousePosition))
            {
                _isResizing = true;
                _resizeStartMouse = e.mousePosition;
                _resizeStartSize = new Vector2(_windowRect.width, _windowRect.height);
                e.Use();
                return;
            }

            // Each drag recomputes the size from the start values, so dragging back past the start
            // point shrinks the window again.
            if (_isResizing && e.type == EventType.MouseDrag)
            {
                Vector2 delta = e.mousePosition - _resizeStartMouse;
                float screenW = Screen.width / scale;
                float screenH = Screen.height / scale;
                _windowRect.width = Mathf.Clamp(_resizeStartSize.x + delta.x, 540f, Mathf.Min(1300f, screenW - _windowRect.x - 10f));
                _windowRect.height = Mathf.Clamp(_resizeStartSize.y + delta.y, 420f, Mathf.Min(1000f, screenH - _windowRect.y - 10f));
                e.Use();
                return;
            }

            // On release the resize ends and the new size is persisted at once.
            if (_isResizing && e.type == EventType.MouseUp)
            {
                _isResizing = false;
                SaveWindowRectIfChanged();
                e.Use();
            }
        }

        /// <summary>
        /// Only a KeyDown with a real key code counts. IMGUI also sends KeyDown events that carry
        /// only a character and KeyCode.None, and those are skipped.
        /// </summary>
        private void HandleHotkeyRebindEvent()
        {
            Event e = Event.current;
            if (e == null || e.type != EventType.KeyDown || e.keyCode == KeyCode.None)
            {
                return;
            }

            KeyCode key = e.keyCode;

            // Escape cancels without changing the binding, so Escape itself cannot be bound from
            // this menu.
            if (key == KeyCode.Escape)
            {
                _rebindTarget = RebindTarget.None;
                e.Use();
                return;
            }

            // A modifier key alone is left unused and keeps the capture waiting, so pressing Ctrl
            // before a letter binds the letter. The new shortcut is built from the main key only,
            // without modifiers.
            if (key == KeyCode.LeftControl || key == KeyCode.RightControl ||
                key == KeyCode.LeftShift || key == KeyCode.RightShift ||
                key == KeyCode.LeftAlt || key == KeyCode.RightAlt ||
                key == KeyCode.LeftCommand || key == KeyCode.RightCommand)
            {
                return;
            }

            // Backspace or Delete clears the binding to Empty for every target except the menu
            // key. For the menu key these two keys are bound like any other.
            bool clearAllowed = (key == KeyCode.Backspace || key == KeyCode.Delete) && _rebindTarget != RebindTarget.MenuToggle;
            KeyboardShortcut newShortcut = clearAllowed ? KeyboardShortcut.Empty : new KeyboardShortcut(key);

            // Only MenuToggle and GlobalSpeed write a config entry here. The status text uses the
            // shortcut's ToString form.
            switch (_rebindTarget)
            {
                case RebindTarget.MenuToggle:
                    ModConfig.MenuToggleKey.Value = newShortcut;
                    SetStatus($"Menu key -> [{newShortcut}]");
                    break;
                case RebindTarget.GlobalSpeed:
                    ModConfig.GlobalSpeedKey.Value = newShortcut;
                    SetStatus(clearAllowed ? "Global speed hotkey cleared" : $"Global speed hotkey -> [{newShortcut}]");
                    break;
                default:
                    break;
            }

            // Ending the capture after any non-modifier key makes a single press finish the
            // rebind.
            _rebindTarget = RebindTarget.None;
            e.Use();
        }

        /// <summary>サイドバーの選択タブ（不正値なら Home にフォールバック）</summary>
        private SidebarTabDef GetActiveSidebarTab()
        {
            // Defaults to Home while config is unbound. An id not found in AvailableTabs is
            // written back as the first tab, so the correction persists and the lookup succeeds
            // from then on.
            string id = ModConfig.SelectedSidebarTab != null ? ModConfig.SelectedSidebarTab.Value : "Home";
            for (int i = 0; i < AvailableTabs.Length; i++)
            {
                if (string.Equals(AvailableTabs[i].Id, id, System.StringComparison.Ordinal))
                {
                    return AvailableTabs[i];
                }
            }
            if (ModConfig.SelectedSidebarTab != null)
            {
                ModConfig.SelectedSidebarTab.Value = AvailableTabs[0].Id;
            }
            return AvailableTabs[0];
        }

        // ──────────────────────────────────────────────
        // レイアウト（ヘッダー + サイドバー + サブタブ）
        // ──────────────────────────────────────────────
        private void DrawWindowContents(int id)
        {
            // Layout runs top to bottom: header, leaderboard and language bar, then a row of
            // sidebar and right column (banner, sub-tabs, status, scrolling page), then the
            // tooltip bar and footer. Every Begin call must be paired with its End on every path,
            // or IMGUI layout fails.
            bool fullScreen = IsFullScreenMode;
            SidebarTabDef tab = GetActiveSidebarTab();

            DrawHeader(fullScreen);
            DrawSafeAndLanguageBar();

            GUILayout.BeginHorizontal(GUILayout.ExpandHeight(true));
            DrawLeftSidebar(tab, fullScreen);
            GUILayout.Space(8f);

            GUILayout.BeginVertical(GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
            DrawSidebarCategoryBanner(tab);
            DrawRightSubTabBar(tab.Id);

            // Expiry is checked on each draw rather than by clearing the string, so the text
            // simply stops showing once its time passes.
            if (!string.IsNullOrEmpty(_statusMessage) && Time.unscaledTime < _statusExpireTime)
            {
                GUILayout.Space(3f);
                GUILayout.Label(_statusMessage, _statusBoxStyle);
            }

            GUILayout.Space(4f);
            // The vertical scrollbar is always shown, so content width stays the same when a page
            // grows taller than the view.
            _scrollPosition = GUILayout.BeginScrollView(_scrollPosition, false, true, GUILayout.ExpandHeight(true));
            GUILayout.BeginVertical();

            switch (tab.Id)
            {
                case "Home":
                    DrawHomeTab();
                    break;
                case "Sandbox":
                    // Read after DrawRightSubTabBar has already clamped the stored value into 0..5
                    // this frame.
                    DrawSandboxTab(ModConfig.SelectedSubTabSandbox.Value);
                    break;
                default:
                    DrawHomeTab();
                    break;
            }

            GUILayout.EndVertical();
            GUILayout.EndScrollView();
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();

            // Captured on Repaint, where GUI.tooltip reflects the control under the mouse. The
            // tooltip bar then draws the captured text on the following events and frames.
            if (Event.current.type == EventType.Repaint)
            {
                _hoverTooltip = GUI.tooltip;
            }
            DrawTooltipDetailBar();

            DrawFooter();

            if (!fullScreen)
            {
                // Grip and drag rects are in window-local coordinates. The drag strip is the top
                // 44 units, less the rightmost 220, where the header's buttons sit, so those stay
                // clickable.
                GUI.Label(new Rect(_windowRect.width - 20f, _windowRect.height - 20f, 18f, 18f), "◢", _resizeGripStyle);
                // Dragging is switched off during a resize, so one mouse movement does not both
                // move and resize the window.
                if (!_isResizing)
                {
                    GUI.DragWindow(new Rect(0f, 0f, _windowRect.width - 220f, 44f));
                }
            }
        }

        /// <summary>
        /// Header row: title and subtitle on the left, then the mode switch, the hotkey badge and
        /// the close button on the right, with a separator below.
        /// </summary>
        private void DrawHeader(bool fullScreen)
        {
            GUILayout.BeginHorizontal(GUILayout.Height(36f));
            GUILayout.BeginVertical();
            GUILayout.Label("CloverPit Sandbox v2.0.0", _titleStyle);
            GUILayout.Label(Localization.F("win.edition_badge", "Sandbox") + "  —  " + Localization.T("win.subtitle"), _subtitleStyle);
            GUILayout.EndVertical();

            GUILayout.FlexibleSpace();

            if (GUILayout.Button(Localization.C(fullScreen ? "win.mode_compact" : "win.mode_full", "win.mode_tip"),
                _primaryButtonStyle, GUILayout.Width(134f), GUILayout.Height(28f)))
            {
                // Flips full-screen mode. Switching back to compact clamps the stored rect at
                // once, so the first compact frame fits the screen.
                ModConfig.MenuFullScreenMode.Value = !fullScreen;
                if (!ModConfig.MenuFullScreenMode.Value)
                {
                    ClampWindowToScreen(GetUiScale());
                }
            }
            GUILayout.Space(6f);
            // While the menu key is being rebound, the badge shows the waiting text instead of the
            // current binding.
            GUILayout.Label(_rebindTarget == RebindTarget.MenuToggle
                ? Localization.T("win.hotkey_wait")
                : Localization.F("win.hotkey_badge", ModConfig.MenuToggleKey.Value),
                _badgeStyle, GUILayout.Height(26f));
            GUILayout.Space(6f);
            if (GUILayout.Button("×", _closeButtonStyle, GUILayout.Width(30f), GUILayout.Height(28f)))
            {
                // Closing through SetMenuOpen restores cursor and input exactly as the hotkey path
                // does.
                SetMenuOpen(false);
            }
            GUILayout.EndHorizontal();
            DrawSeparator();
        }

        /// <summary>
        /// The sidebar is 206 units wide in full-screen mode and 160 in the compact window.
        /// Clicking the active tab does nothing. Switching tabs stores the id and resets the page
        /// scroll, so the new tab starts at the top.
        /// </summary>
        private void DrawLeftSidebar(SidebarTabDef activeTab, bool fullScreen)
        {
            float sidebarWidth = fullScreen ? 206f : 160f;

            GUILayout.BeginVertical(_sidebarStyle, GUILayout.Width(sidebarWidth), GUILayout.ExpandHeight(true));
            GUILayout.Label(Localization.T("nav.title"), _sidebarTitleStyle);
            DrawSubSeparator();

            for (int i = 0; i < AvailableTabs.Length; i++)
            {
                SidebarTabDef tab = AvailableTabs[i];
                bool active = string.Equals(activeTab.Id, tab.Id, System.StringComparison.Ordinal);

                GUIStyle btnStyle = active ? _sidebarBtnActiveStyle : _sidebarBtnNormalStyle;
                string prefix = active ? "▶  " : "    ";

                // The description key doubles as the tooltip, and that tooltip feeds the bottom
                // detail bar.
                if (GUILayout.Button(new GUIContent(prefix + Localization.T(tab.LabelKey), Localization.T(tab.DescKey)),
                    btnStyle, GUILayout.Height(36f), GUILayout.ExpandWidth(true)))
                {
                    if (!active)
                    {
                        ModConfig.SelectedSidebarTab.Value = tab.Id;
                        _scrollPosition = Vector2.zero;
                    }
                }

                // 有効タブの左側にアクセントバー
                if (active && Event.current.type == EventType.Repaint && _texTabAccentBar != null)
                {
                    // GetLastRect only holds the real button position after layout, so the accent
                    // is drawn on Repaint only. It is a 4-unit strip on the button's left edge,
                    // inset 3 units at top and bottom.
                    Rect lastRect = GUILayoutUtility.GetLastRect();
                    GUI.DrawTexture(new Rect(lastRect.x, lastRect.y + 3f, 4f, lastRect.height - 6f), _texTabAccentBar);
                }

                GUILayout.Space(4f);
            }

            GUILayout.FlexibleSpace();
            DrawSubSeparator();

            // Sandbox 用の状態表示
            GUILayout.Label("[Sandbox]", _sidebarTitleStyle);
            // The god-mode line shows only when the DisableGameOver entry is bound and on.
            if (ModConfig.DisableGameOver != null && ModConfig.DisableGameOver.Value)
            {
                GUILayout.Label("God Mode: ON", _mutedLabelStyle);
            }

            GUILayout.EndVertical();
        }

        /// <summary>
        /// BannerKind 0 or 1 selects the QOL style, 2 the mild style, and every other value the
        /// heavy style. The Sandbox tab uses 3.
        /// </summary>
        private void DrawSidebarCategoryBanner(SidebarTabDef tab)
        {
            GUIStyle style = (tab.BannerKind == 0 || tab.BannerKind == 1) ? _qolBannerStyle
                : tab.BannerKind == 2 ? _mildBannerStyle : _heavyBannerStyle;
            GUILayout.Label(Localization.T(tab.LabelKey) + "  —  " + Localization.T(tab.DescKey), style);
        }

        /// <summary>
        /// Only the Sandbox tab has sub-tabs. Home draws no row here.
        /// </summary>
        private void DrawRightSubTabBar(string tabId)
        {
            if (string.Equals(tabId, "Sandbox", System.StringComparison.Ordinal))
            {
                DrawSubTabRow(SubTabKeysSandbox, ModConfig.SelectedSubTabSandbox);
            }
        }

        /// <summary>
        /// Clamps the stored index to the key range and writes the clamped value back, so a config
        /// value of 9 becomes 5 and stays 5. A click on the selected button is ignored. A new
        /// selection also resets the page scroll.
        /// </summary>
        private void DrawSubTabRow(string[] keys, ConfigEntry<int> entry)
        {
            int current = Mathf.Clamp(entry.Value, 0, keys.Length - 1);
            if (current != entry.Value)
            {
                entry.Value = current;
            }

            GUILayout.Space(3f);
            GUILayout.BeginHorizontal(_subTabBarStyle, GUILayout.Height(28f));

            for (int i = 0; i < keys.Length; i++)
            {
                GUIStyle btnStyle = (current == i) ? _subTabActiveStyle : _subTabNormalStyle;
                if (GUILayout.Button(Localization.T(keys[i]), btnStyle, GUILayout.Height(23f), GUILayout.ExpandWidth(true)) && current != i)
                {
                    entry.Value = i;
                    _scrollPosition = Vector2.zero;
                }
                if (i < keys.Length - 1)
                {
                    GUILayout.Space(4f);
                }
            }

            GUILayout.EndHorizontal();
        }

        // ──────────────────────────────────────────────
        // Home タブ（概要 + プリセット + 互換性情報 + メニュー設定）
        // ──────────────────────────────────────────────
        private void DrawHomeTab()
        {
            // Home draws, in order: package info and display mode, the two preset buttons, the
            // compatibility report and the menu settings card.
            DrawCategoryCard(Localization.T("home.overview.card"), () =>
            {
                GUILayout.Label(Localization.F("home.overview.pkg", "CloverPit Sandbox", "2.0.0", "com.cloverpit.sandbox"), _labelStyle);
                GUILayout.Label(Localization.T("home.overview.safe"), _mutedLabelStyle);

                string modeName = Localization.T(IsFullScreenMode ? "win.mode_full" : "win.mode_compact");
                GUILayout.Label(Localization.F("home.overview.mode", modeName), _mutedLabelStyle);
            });

            DrawCategoryCard(Localization.T("home.presets.card"), () =>
            {
                DrawPresetBar();
            });

            DrawCompatibilityCard();

            DrawMenuSettingsCard();
        }

        /// <summary>互換性情報カード（他MODとの競合でスキップされたモジュールを表示）</summary>
        private void DrawCompatibilityCard()
        {
            // The toggle result is assigned every frame. GUILayout.Toggle returns the old value
            // when it is not clicked, so the config changes only on a click. The summary joins the
            // patched-module count, the other-plugin count and the number of skipped modules.
            DrawCategoryCard(Localization.T("compat.card"), () =>
            {
                ModConfig.AutoDetectConflictingMods.Value = GUILayout.Toggle(
                    ModConfig.AutoDetectConflictingMods.Value,
                    Localization.C("compat.autodetect", "compat.autodetect_tip"),
                    _toggleStyle);

                // スキップ済みモジュールの集計
                var skipped = Features.ModCompatibilityDetector.GetAllSkippedModules();

                GUILayout.Space(2f);
                GUILayout.Label(Localization.F("compat.summary",
                    Patches.PatchManager.PatchedModuleCount,
                    Features.ModCompatibilityDetector.OtherPluginCount,
                    skipped.Count), _labelStyle);

                // With nothing skipped, a single line says so instead of an empty list. Otherwise
                // each skipped entry shows its key and value.
                if (skipped.Count == 0)
                {
                    GUILayout.Label(Localization.T("compat.none_skipped"), _mutedLabelStyle);
                }
                else
                {
                    foreach (var kv in skipped)
                    {
                        GUILayout.Label(Localization.F("compat.skipped_item", kv.Key, kv.Value), _mutedLabelStyle);
                    }
                }

                GUILayout.Label(Localization.T("compat.restart_note"), _mutedLabelStyle);
            });
        }

        // ──────────────────────────────────────────────
        // Safe バナー + 表示言語切替
        // ──────────────────────────────────────────────
        private void DrawSafeAndLanguageBar()
        {
            // The leaderboard label adds the blocked-upload count only once at least one upload
            // has been blocked. The label's tooltip feeds the bottom detail bar.
            GUILayout.BeginHorizontal(GUILayout.Height(26f));
            GUILayout.Label(
                new GUIContent(
                    LeaderboardBlockPatches.BlockedUploadAttempts > 0
                        ? $"Leaderboard: Disabled (Safe Mode)  [Blocked: {LeaderboardBlockPatches.BlockedUploadAttempts}]"
                        : "Leaderboard: Disabled (Safe Mode)",
                    Localization.T("safe.leaderboard_badge")),
                _safeBarStyle, GUILayout.Height(24f), GUILayout.ExpandWidth(true));

            GUILayout.Space(6f);

            GUILayout.Label(Localization.T("lang.label"), _mutedLabelStyle, GUILayout.Width(42f), GUILayout.Height(24f));
            // A null entry or a null value both read as Auto, so exactly one button is highlighted
            // even before config loads.
            string currentMode = ModConfig.LanguageMode != null ? (ModConfig.LanguageMode.Value ?? "Auto") : "Auto";
            DrawCompactLangButton("Auto", Localization.T("lang.auto"), currentMode);
            GUILayout.Space(2f);
            DrawCompactLangButton("English", Localization.T("lang.en"), currentMode);
            GUILayout.Space(2f);
            DrawCompactLangButton("Japanese", Localization.T("lang.ja"), currentMode);

            GUILayout.EndHorizontal();
            GUILayout.Space(4f);
        }

        /// <summary>
        /// The comparison ignores case, so a stored "english" still highlights English. Clicking an
        /// unselected mode stores it, drops cached translations and clears _stylesInitialized, so
        /// EnsureStyles rebuilds with the right font on the next frame.
        /// </summary>
        private void DrawCompactLangButton(string modeValue, string label, string currentMode)
        {
            bool selected = string.Equals(currentMode, modeValue, System.StringComparison.OrdinalIgnoreCase);
            GUIStyle style = selected ? _selectedOptionStyle : _buttonStyle;

            if (GUILayout.Button(new GUIContent(label, Localization.T("t1.ui.lang_tip")), style, GUILayout.Width(58f), GUILayout.Height(24f)) && !selected)
            {
                ModConfig.LanguageMode.Value = modeValue;
                Localization.InvalidateCache();
                _stylesInitialized = false;
            }
        }

        // プリセット 2 ボタン（快適設定 / テスト用）
        private void DrawPresetBar()
        {
            // Comfort calls only ApplyPresetComfortOnly. Testing also tells HeavyCheatHelper
            // that game over is now disabled, because the helper keeps its own state apart from
            // the config flag. Each preset shows a 3.5 s status and a 2.6 s toast.
            GUILayout.BeginHorizontal(GUILayout.Height(26f));
            GUILayout.Label(Localization.T("preset.label"), _mutedLabelStyle, GUILayout.Width(90f));

            if (GUILayout.Button(Localization.C("preset.comfort", "preset.comfort_tip"),
                _primaryButtonStyle, GUILayout.Height(25f), GUILayout.ExpandWidth(true)))
            {
                ModConfig.ApplyPresetComfortOnly();
                SetStatus(Localization.T("preset.comfort_applied"), 3.5f);
                Features.RuntimeController.ShowToast(Localization.T("preset.comfort"), 2.6f);
            }

            GUILayout.Space(6f);

            if (GUILayout.Button(Localization.C("preset.testing", "preset.testing_tip"),
                _presetTestButtonStyle, GUILayout.Height(25f), GUILayout.ExpandWidth(true)))
            {
                ModConfig.ApplyPresetTesting();
                // テスト用プリセットはゲームオーバー無効化も ON に同期
                Features.HeavyCheatHelper.OnDisableGameOverToggled(true);
                SetStatus(Localization.T("preset.testing_applied"), 3.5f);
                Features.RuntimeController.ShowToast(Localization.T("preset.testing"), 2.6f);
            }

            GUILayout.EndHorizontal();
        }

        /// <summary>下部の詳細説明欄（常時表示・ホバー時のみ内容更新）</summary>
        private void DrawTooltipDetailBar()
        {
            // Drawn with a minimum height of 34 units whether or not anything is hovered, so the
            // layout below does not shift as tooltips appear and disappear.
            GUILayout.Space(3f);
            GUILayout.Label(!string.IsNullOrEmpty(_hoverTooltip) ? _hoverTooltip : Localization.T("tooltip.default"),
                _tooltipBoxStyle, GUILayout.MinHeight(34f));
        }

        // ──────────────────────────────────────────────
        // Sandbox タブ（サブタブ別の描画）
        // ──────────────────────────────────────────────
        private void DrawSandboxTab(int subTab)
        {
            // Sub-tab mapping: 0 movement and currency caps, 1 charms, 2 symbols and 666, 3
            // currency, progress and survival, 4 shop, slots, debt, luck, memory cards and seed.
            // Every other value, including 5, shows build presets.
            switch (subTab)
            {
                case 0:
                    DrawMoveAndFun();
                    DrawCurrencyCapsCard();
                    break;
                case 1:
                    DrawCharms();
                    break;
                case 2:
                    DrawSymbolsAnd666();
                    break;
                case 3:
                    DrawCurrencyProgressSurvival();
                    break;
                case 4:
                    DrawShopSlotsDebt();
                    DrawLuckCard();
                    DrawCardsAndSeed();
                    break;
                default:
                    DrawBuildPresets();
                    break;
            }
        }

#region Sandbox sub-tabs

        /// <summary>
        /// Three cards: charm slot offset, shop pricing toggles and debt multiplier.
        /// </summary>
        private void DrawShopSlotsDebt()
        {
            DrawCategoryCard(Localization.T("t2.slots.card"), () =>
            {
                // With run data, the effective maximum comes from the game. Without it, the
                // preview is 7 plus the offset clamped to 1..50, so an offset of -3 shows 4.
                int offset = ModConfig.MaxCharmsOffset.Value;
                int effectiveMax = GameplayData.Instance != null
                    ? GameplayData.MaxEquippablePowerupsGet(true)
                    : Mathf.Clamp(7 + offset, 1, 50);
                int equipped = PowerupScript.list_EquippedNormal != null ? PowerupScript.list_EquippedNormal.Count : 0;
                string offsetText = (offset >= 0 ? "+" : "") + offset;

                GUILayout.BeginHorizontal();
                GUILayout.Label(Localization.CText(Localization.F("t2.slots.info", effectiveMax, equipped, offsetText), "t2.slots.tip"), _labelStyle, GUILayout.ExpandWidth(true));
                // Each step clamps the new offset to -6..43: +5 at 41 stores 43, and -5 at -4
                // stores -6. With the preview base of 7, that range maps to 1..50 slots.
                if (GUILayout.Button("-5", _buttonStyle, GUILayout.Width(38f), GUILayout.Height(25f))) { ModConfig.MaxCharmsOffset.Value = Mathf.Clamp(offset - 5, -6, 43); }
                if (GUILayout.Button("-1", _buttonStyle, GUILayout.Width(38f), GUILayout.Height(25f))) { ModConfig.MaxCharmsOffset.Value = Mathf.Clamp(offset - 1, -6, 43); }
                if (GUILayout.Button("+1", _buttonStyle, GUILayout.Width(38f), GUILayout.Height(25f))) { ModConfig.MaxCharmsOffset.Value = Mathf.Clamp(offset + 1, -6, 43); }
                if (GUILayout.Button("+5", _buttonStyle, GUILayout.Width(38f), GUILayout.Height(25f))) { ModConfig.MaxCharmsOffset.Value = Mathf.Clamp(offset + 5, -6, 43); }
                GUILayout.Space(4f);
                if (GUILayout.Button(Localization.T("btn.reset"), _buttonStyle, GUILayout.Width(68f), GUILayout.Height(25f))) { ModConfig.MaxCharmsOffset.Value = 0; }
                GUILayout.EndHorizontal();
            });

            DrawCategoryCard(Localization.T("t2.shop.card"), () =>
            {
                // The toggle is written only when it changes, so the price refresh below runs once
                // per click rather than every frame.
                bool free = ModConfig.FreeShopReroll.Value;
                bool newFree = GUILayout.Toggle(free, Localization.C("t2.shop.free_reroll", "t2.shop.free_reroll_tip"), _toggleStyle);
                if (newFree != free)
                {
                    ModConfig.FreeShopReroll.Value = newFree;
                    // Refreshes the price text of the shop capsules already on display, so the
                    // change shows without waiting for a restock.
                    if (StoreCapsuleScript.list != null && StoreCapsuleScript.list.Count > 0) { StoreCapsuleScript.RefreshCostTextAll(); }
                }
                bool first = ModConfig.FirstShopOneItemFree.Value;
                bool newFirst = GUILayout.Toggle(first, Localization.C("t2.shop.first_free", "t2.shop.first_free_tip"), _toggleStyle);
                if (newFirst != first)
                {
                    ModConfig.FirstShopOneItemFree.Value = newFirst;
                    // Turning the option on grants the free item only when run data exists with
                    // debt index 0, no charms bought and no restocks done; otherwise the flag
                    // keeps its current value. Turning the option off always clears the flag.
                    if (newFirst && GameplayData.Instance != null && GameplayData.DebtIndexGet() == 0 && GameplayData.Stats_CharmsBought_Get() == 0 && GameplayData.Stats_RestocksPerformedGet() == 0)
                    { MildCheatHelper.FirstShopFreeItemAvailable = true; }
                    else if (!newFirst) { MildCheatHelper.FirstShopFreeItemAvailable = false; }
                    if (StoreCapsuleScript.list != null && StoreCapsuleScript.list.Count > 0) { StoreCapsuleScript.RefreshCostTextAll(); }
                }
                // The availability line shows only while the option is on.
                if (ModConfig.FirstShopOneItemFree.Value)
                {
                    GUILayout.Label(Localization.T(MildCheatHelper.FirstShopFreeItemAvailable ? "t2.shop.first_state_on" : "t2.shop.first_state_off"), _mutedLabelStyle);
                }
            });

            DrawCategoryCard(Localization.T("t2.debt.card"), () =>
            {
                // The slider spans 0.5..2.0, and values snap to 0.05 steps by rounding v*20 and
                // dividing by 20, so 1.234 becomes 1.25. Reset stores 1.0.
                DrawSliderRow(Localization.T("t2.debt.mult"), "t2.debt.tip", ModConfig.DebtMultiplier.Value, 0.5f, 2.0f, 1.0f, (v) => $"{v.ToString("0.00", CultureInfo.InvariantCulture)}x", (v) => { ModConfig.DebtMultiplier.Value = Mathf.Round(v * 20f) / 20f; });
                if (GameplayData.Instance != null)
                {
                    // Current debt and the missing amount show only while run data exists.
                    GUILayout.Label(Localization.F("t2.debt.now", GameplayData.DebtGet().ToStringSmart(), GameplayData.DebtMissingGet().ToStringSmart()), _mutedLabelStyle);
                }
            });
        }

        private void DrawLuckCard()
        {
            // Base, store and activation luck share the 0.5..5.0 range, the same 0.05 snapping and
            // a reset value of 1.0.
            DrawCategoryCard(Localization.T("t2.luck.card"), () =>
            {
                DrawSliderRow(Localization.T("t2.luck.base"), "t2.luck.base_tip", ModConfig.BaseLuckMultiplier.Value, 0.5f, 5.0f, 1.0f, (v) => $"{v.ToString("0.00", CultureInfo.InvariantCulture)}x", (v) => { ModConfig.BaseLuckMultiplier.Value = Mathf.Round(v * 20f) / 20f; });
                GUILayout.Space(2f);
                DrawSliderRow(Localization.T("t2.luck.store"), "t2.luck.store_tip", ModConfig.StoreLuckMultiplier.Value, 0.5f, 5.0f, 1.0f, (v) => $"{v.ToString("0.00", CultureInfo.InvariantCulture)}x", (v) => { ModConfig.StoreLuckMultiplier.Value = Mathf.Round(v * 20f) / 20f; });
                GUILayout.Space(2f);
                DrawSliderRow(Localization.T("t2.luck.act"), "t2.luck.act_tip", ModConfig.ActivationLuckMultiplier.Value, 0.5f, 5.0f, 1.0f, (v) => $"{v.ToString("0.00", CultureInfo.InvariantCulture)}x", (v) => { ModConfig.ActivationLuckMultiplier.Value = Mathf.Round(v * 20f) / 20f; });
            });
        }

        private void DrawCardsAndSeed()
        {
            DrawCategoryCard(Localization.T("t2.cards.card"), () =>
            {
                // Assigned every frame, but it changes only on a click, because Toggle returns the
                // old value otherwise.
                ModConfig.DualMemoryCards.Value = GUILayout.Toggle(ModConfig.DualMemoryCards.Value, Localization.C("t2.cards.enable", "t2.cards.enable_tip"), _toggleStyle);
                GUILayout.Space(3f);

                // The main card's name comes from the game only when run data exists. The
                // secondary name is always taken from the helper's stored card.
                string mainName = GameplayData.Instance != null ? MildCheatHelper.GetRunModifierDisplayName(GameplayData.RunModifier_GetCurrent()) : "-";
                string secondaryName = MildCheatHelper.GetRunModifierDisplayName(MildCheatHelper.SecondaryMemoryCard);

                GUILayout.BeginHorizontal();
                GUILayout.Label(Localization.F("t2.cards.info", mainName, secondaryName), _labelStyle, GUILayout.ExpandWidth(true));
                // Clear is disabled unless a secondary card is active. GUI.enabled goes back to
                // true right after, so later controls are not greyed out.
                GUI.enabled = MildCheatHelper.HasActiveSecondaryCard;
                if (GUILayout.Button(Localization.T("t2.cards.clear2"), _buttonStyle, GUILayout.Width(100f), GUILayout.Height(24f)))
                {
                    MildCheatHelper.ClearSecondaryMemoryCard();
                    SetStatus("Cleared 2nd memory card");
                }
                GUI.enabled = true;
                GUILayout.EndHorizontal();
            });

            DrawCategoryCard(Localization.T("t2.seed.card"), () =>
            {
                // "-" is shown without run data. The copy and lock buttons are disabled in that
                // case, so the placeholder is never copied or locked.
                string seedText = GameplayData.Instance != null ? GameplayData.SeedGetAsString() : "-";

                GUILayout.BeginHorizontal();
                GUILayout.Label(Localization.F("t2.seed.now", seedText), _labelStyle, GUILayout.ExpandWidth(true));
                GUI.enabled = GameplayData.Instance != null;
                if (GUILayout.Button(Localization.T("btn.copy"), _buttonStyle, GUILayout.Width(68f), GUILayout.Height(24f)))
                {
                    GUIUtility.systemCopyBuffer = seedText;
                    SetStatus("Seed copied: " + seedText);
                }
                GUILayout.Space(4f);
                if (GUILayout.Button(Localization.T("t2.seed.set_cur"), _buttonStyle, GUILayout.Width(110f), GUILayout.Height(24f)))
                {
                    // One click stores the current seed and switches the lock on.
                    ModConfig.LockedSeedText.Value = seedText;
                    ModConfig.LockSeedEnabled.Value = true;
                    SetStatus("Locked seed -> " + seedText);
                }
                GUI.enabled = true;
                GUILayout.EndHorizontal();

                GUILayout.Space(3f);
                ModConfig.LockSeedEnabled.Value = GUILayout.Toggle(ModConfig.LockSeedEnabled.Value, Localization.C("t2.seed.lock", "t2.seed.lock_tip"), _toggleStyle);
                GUILayout.Space(3f);

                GUILayout.BeginHorizontal();
                GUILayout.Label(Localization.T("t2.seed.input"), _mutedLabelStyle, GUILayout.Width(96f));
                // A null stored seed is shown as empty text. Config is written only when the text
                // actually changes.
                string current = ModConfig.LockedSeedText.Value ?? "";
                string edited = GUILayout.TextField(current, _textFieldStyle, GUILayout.ExpandWidth(true), GUILayout.Height(24f));
                if (edited != current) { ModConfig.LockedSeedText.Value = edited; }
                GUILayout.Space(4f);
                // Clearing empties the text and switches the lock off together, so an empty seed
                // is never left locked.
                if (GUILayout.Button(Localization.T("btn.clear"), _buttonStyle, GUILayout.Width(60f), GUILayout.Height(24f)))
                {
                    ModConfig.LockedSeedText.Value = "";
                    ModConfig.LockSeedEnabled.Value = false;
                }
                GUILayout.EndHorizontal();

                // The parsed value appears only when the lock is on and the helper can parse the
                // text. Unparseable text shows nothing here.
                int parsed;
                if (ModConfig.LockSeedEnabled.Value && MildCheatHelper.TryParseSeedText(ModConfig.LockedSeedText.Value, out parsed))
                {
                    GUILayout.Label(Localization.F("t2.seed.parsed", parsed), _mutedLabelStyle);
                }
            });
        }

        private void DrawCharms()
        {
            // Read once per draw and captured by the card lambdas below, so all three cards agree
            // on whether a run is active.
            bool inRun = HeavyCheatHelper.IsInRun();

            DrawCategoryCard(Localization.T("t3.charm.card"), () =>
            {
                GUILayout.BeginHorizontal();
                GUILayout.Label(Localization.T("t2.phone.search"), _labelStyle, GUILayout.Width(54f));
                _charmSearchQuery = GUILayout.TextField(_charmSearchQuery ?? "", _textFieldStyle, GUILayout.ExpandWidth(true), GUILayout.Height(24f));
                GUILayout.Space(4f);
                if (GUILayout.Button(Localization.T("btn.clear"), _buttonStyle, GUILayout.Width(60f), GUILayout.Height(24f))) { _charmSearchQuery = ""; }
                GUILayout.EndHorizontal();
                GUILayout.Space(3f);

                GUILayout.BeginHorizontal();
                // The four filter buttons set _charmCategoryFilter to 0, 1, 2 or 3. The
                // highlighted one is the current value.
                DrawOptionButton(new GUIContent(Localization.T("cat.all")), _charmCategoryFilter == 0, () => { _charmCategoryFilter = 0; });
                GUILayout.Space(4f);
                DrawOptionButton(new GUIContent(Localization.T("cat.normal")), _charmCategoryFilter == 1, () => { _charmCategoryFilter = 1; });
                GUILayout.Space(4f);
                DrawOptionButton(new GUIContent(Localization.T("cat.instant")), _charmCategoryFilter == 2, () => { _charmCategoryFilter = 2; });
                GUILayout.Space(4f);
                DrawOptionButton(new GUIContent(Localization.T("cat.skeleton")), _charmCategoryFilter == 3, () => { _charmCategoryFilter = 3; });
                GUILayout.EndHorizontal();
                GUILayout.Space(4f);

                var charms = HeavyCheatHelper.GetAllCharms();
                // An empty charm list is treated the same as being outside a run.
                if (!inRun || charms.Count == 0)
                {
                    GUILayout.Label(Localization.T("common.not_in_run"), _mutedLabelStyle);
                }
                else
                {
                    // The query is trimmed and lower-cased, then matched ordinally as a substring
                    // of SearchKey, so "  Clover " searches for "clover". An empty query matches
                    // everything.
                    string q = (_charmSearchQuery ?? "").Trim().ToLowerInvariant();

                    int showCount = 0;
                    // A nested 185-unit scroll view, so a long charm list does not push the other
                    // cards down.
                    _charmListScroll = GUILayout.BeginScrollView(_charmListScroll, GUILayout.Height(185f));
                    for (int i = 0; i < charms.Count; i++)
                    {
                        var info = charms[i];

                        // Filter 1 hides instant and skeleton charms, 2 keeps only instant ones,
                        // and 3 keeps only skeleton ones.
                        if (_charmCategoryFilter == 1 && (info.IsInstant || info.IsSkeleton)) { continue; }
                        if (_charmCategoryFilter == 2 && !info.IsInstant) { continue; }
                        if (_charmCategoryFilter == 3 && !info.IsSkeleton) { continue; }
                        if (!string.IsNullOrEmpty(q) && info.SearchKey.IndexOf(q, System.StringComparison.Ordinal) < 0) { continue; }

                        showCount++;
                        // In the name suffix, the owned tag wins over the reserved tag.
                        bool owned = HeavyCheatHelper.IsCharmEquippedOrInDrawer(info.Id);
                        bool reserved = HeavyCheatHelper.ReservedShopCharms.Contains(info.Id);

                        GUILayout.BeginHorizontal();
                        string tag = owned ? Localization.T("t3.charm.owned_tag") : (reserved ? Localization.T("t3.charm.reserved_tag") : "");
                        GUILayout.Label("[" + info.CategoryTag + "] " + info.DisplayName + tag, _labelStyle, GUILayout.ExpandWidth(true));

                        if (GUILayout.Button(Localization.C("t3.charm.reserve", "t3.charm.reserve_tip"), _buttonStyle, GUILayout.Width(94f), GUILayout.Height(22f)))
                        {
                            string msg = HeavyCheatHelper.ReserveCharmForShop(info.Id);
                            SetStatus(msg);
                            RuntimeController.ShowToast(msg, 2.2f);
                        }
                        GUILayout.Space(4f);
                        // Instant charms get the trigger label and the rest get the give label.
                        // Both call GiveCharmDirect with the same arguments.
                        if (GUILayout.Button(Localization.C(info.IsInstant ? "t3.charm.trigger" : "t3.charm.give", "t3.charm.give_tip"),
                            _primaryButtonStyle, GUILayout.Width(82f), GUILayout.Height(22f)))
                        {
                            string msg = HeavyCheatHelper.GiveCharmDirect(info.Id, true);
                            SetStatus(msg);
                            RuntimeController.ShowToast(msg, 2.2f);
                        }
                        GUILayout.EndHorizontal();
                    }

                    // The no-match line is drawn inside the scroll view when the filter and search
                    // hide every charm.
                    if (showCount == 0)
                    {
                        GUILayout.Label(Localization.T("t3.charm.no_match"), _mutedLabelStyle);
                    }
                    GUILayout.EndScrollView();
                }
            });

            // The card header includes the current number of reserved charms.
            DrawCategoryCard(Localization.F("t3.queue.card", HeavyCheatHelper.ReservedShopCharms.Count), () =>
            {
                if (HeavyCheatHelper.ReservedShopCharms.Count == 0)
                {
                    GUILayout.Label(Localization.T("t3.queue.empty"), _mutedLabelStyle);
                }
                else
                {
                    for (int i = 0; i < HeavyCheatHelper.ReservedShopCharms.Count; i++)
                    {
                        var id = HeavyCheatHelper.ReservedShopCharms[i];
                        GUILayout.BeginHorizontal();
                        GUILayout.Label($"{i + 1}. {HeavyCheatHelper.GetCharmDisplayName(id)} ({id})", _labelStyle, GUILayout.ExpandWidth(true));
                        if (GUILayout.Button(Localization.T("btn.remove"), _buttonStyle, GUILayout.Width(64f), GUILayout.Height(22f)))
                        {
                            // Removing an entry shifts the later ones, so the loop closes the row and
                            // stops at once instead of reading shifted indices. The queue is redrawn
                            // in full on the next frame.
                            HeavyCheatHelper.RemoveReservationAt(i);
                            GUILayout.EndHorizontal();
                            break;
                        }
                        GUILayout.EndHorizontal();
                    }
                }
                GUILayout.Space(4f);
                GUILayout.BeginHorizontal();
                // Restock needs a run, and Clear needs at least one reservation. GUI.enabled is
                // reset to true after both buttons.
                GUI.enabled = inRun;
                if (GUILayout.Button(Localization.C("t3.queue.restock", "t3.queue.restock_tip"), _primaryButtonStyle, GUILayout.Height(26f), GUILayout.ExpandWidth(true)))
                {
                    string msg = HeavyCheatHelper.ForceRestockShopNow();
                    SetStatus(msg);
                    RuntimeController.ShowToast(msg, 2.6f);
                }
                GUI.enabled = HeavyCheatHelper.ReservedShopCharms.Count > 0;
                GUILayout.Space(6f);
                if (GUILayout.Button(Localization.T("t3.queue.clear"), _buttonStyle, GUILayout.Width(120f), GUILayout.Height(26f)))
                {
                    HeavyCheatHelper.ClearReservations();
                    SetStatus("Queue cleared");
                }
                GUI.enabled = true;
                GUILayout.EndHorizontal();
            });

            DrawCategoryCard(Localization.T("t3.owned.card"), () =>
            {
                if (!inRun)
                {
                    GUILayout.Label(Localization.T("common.not_in_run"), _mutedLabelStyle);
                    return;
                }

                // Gathers equipped normal charms tagged EQ, skeleton charms tagged SK, and drawer
                // slots tagged D plus index + 1. Empty drawer slots are skipped but still count
                // toward the numbering, so a charm in index 2 shows as D3 even when D1 and D2 are
                // empty.
                var entries = new List<(PowerupScript script, string tag)>();
                if (PowerupScript.list_EquippedNormal != null)
                {
                    foreach (var p in PowerupScript.list_EquippedNormal) if (p != null) entries.Add((p, "EQ"));
                }
                if (PowerupScript.list_EquippedSkeleton != null)
                {
                    foreach (var p in PowerupScript.list_EquippedSkeleton) if (p != null) entries.Add((p, "SK"));
                }
                if (PowerupScript.array_InDrawer != null)
                {
                    for (int i = 0; i < PowerupScript.array_InDrawer.Length; i++)
                    {
                        if (PowerupScript.array_InDrawer[i] != null) entries.Add((PowerupScript.array_InDrawer[i], $"D{i + 1}"));
                    }
                }

                if (entries.Count == 0)
                {
                    GUILayout.Label(Localization.T("t3.owned.empty"), _mutedLabelStyle);
                    return;
                }

                for (int i = 0; i < entries.Count; i++)
                {
                    var entry = entries[i];
                    GUILayout.BeginHorizontal();
                    GUILayout.Label($"[{entry.tag}] {HeavyCheatHelper.SafeGetPowerupDisplayName(entry.script)}", _labelStyle, GUILayout.ExpandWidth(true));
                    if (GUILayout.Button(Localization.T("btn.delete"), _dangerButtonStyle, GUILayout.Width(64f), GUILayout.Height(22f)))
                    {
                        // Deleting changes the lists read above, so the loop closes the row and
                        // stops after one deletion. The next frame rebuilds the entries.
                        string msg = HeavyCheatHelper.RemoveCharmDirect(entry.script.identifier);
                        SetStatus(msg);
                        RuntimeController.ShowToast(msg, 2.0f);
                        GUILayout.EndHorizontal();
                        break;
                    }
                    GUILayout.EndHorizontal();
                }

                GUILayout.Space(4f);
                if (GUILayout.Button(Localization.C("t3.owned.remove_all", "t3.owned.remove_all_tip"),
                    _dangerButtonStyle, GUILayout.Height(25f)))
                {
                    // Removes only the equipped normal charms. The result text goes to both the
                    // status line and a toast.
                    string msg = HeavyCheatHelper.RemoveAllEquippedNormalCharms();
                    SetStatus(msg);
                    RuntimeController.ShowToast(msg, 2.6f);
                }
            });
        }

        private void DrawSymbolsAnd666()
        {
            bool inRun = HeavyCheatHelper.IsInRun();

            DrawCategoryCard(Localization.T("t3.sym.card"), () =>
            {
                if (!inRun)
                {
                    GUILayout.Label(Localization.T("common.not_in_run"), _mutedLabelStyle);
                }
                else
                {
                    // Each row reads the base weight and the effective percent from the helper.
                    // The 0% button is highlighted only when the symbol is forced to zero and is
                    // not also the forced-100% symbol.
                    for (int i = 0; i < HeavyCheatHelper.EditableSymbols.Length; i++)
                    {
                        SymbolScript.Kind kind = HeavyCheatHelper.EditableSymbols[i];
                        string label = Localization.T(SymbolLocKeys[i]);
                        float weight = HeavyCheatHelper.GetSymbolBaseWeight(kind);
                        float percent = HeavyCheatHelper.GetSymbolEffectivePercent(kind);

                        bool isZero = HeavyCheatHelper.ForcedZeroSymbols.Contains(kind) && HeavyCheatHelper.ForcedHundredSymbol != kind;
                        bool isHundred = HeavyCheatHelper.ForcedHundredSymbol.HasValue && HeavyCheatHelper.ForcedHundredSymbol.Value == kind;

                        GUILayout.BeginHorizontal();
                        GUILayout.Label(label, _labelStyle, GUILayout.Width(86f));
                        GUILayout.Label(percent.ToString("0.0", CultureInfo.InvariantCulture) + "%", _valueLabelStyle, GUILayout.Width(54f));
                        GUILayout.Space(6f);

                        // The slider spans 0..15 and is drawn at the clamped weight. A move of
                        // more than 0.02 stores the value rounded to 0.1, so 3.47 becomes 3.5.
                        // Because the comparison uses the clamped weight, a stored weight of 20 is
                        // not overwritten just by drawing.
                        float next = GUILayout.HorizontalSlider(Mathf.Clamp(weight, 0f, 15.0f), 0f, 15.0f, GUILayout.ExpandWidth(true), GUILayout.Height(22f));
                        if (Mathf.Abs(next - Mathf.Clamp(weight, 0f, 15.0f)) > 0.02f)
                        {
                            HeavyCheatHelper.SetSymbolWeight(kind, Mathf.Round(next * 10f) / 10f);
                        }

                        GUILayout.Space(6f);
                        // Both buttons hand the symbol and its label to the helper and show the
                        // text it returns as the status.
                        if (GUILayout.Button(Localization.CText("0%", "t3.sym.zero_tip"), isZero ? _selectedOptionStyle : _buttonStyle, GUILayout.Width(46f), GUILayout.Height(23f)))
                        {
                            SetStatus(HeavyCheatHelper.SetSymbolZero(kind, label));
                        }
                        GUILayout.Space(3f);
                        if (GUILayout.Button(Localization.CText("100%", "t3.sym.hundred_tip"), isHundred ? _selectedOptionStyle : _primaryButtonStyle, GUILayout.Width(56f), GUILayout.Height(23f)))
                        {
                            SetStatus(HeavyCheatHelper.SetSymbolHundred(kind, label));
                        }
                        GUILayout.EndHorizontal();
                    }

                    GUILayout.Space(5f);
                    // Resets every symbol's chances through the helper. The result goes to both
                    // status and toast.
                    if (GUILayout.Button(Localization.T("t3.sym.reset"), _buttonStyle, GUILayout.Height(26f)))
                    {
                        string msg = HeavyCheatHelper.ResetAllSymbolChances();
                        SetStatus(msg);
                        RuntimeController.ShowToast(msg, 2.6f);
                    }
                }
            });

            DrawCategoryCard(Localization.T("t3.666.card"), () =>
            {
                // Like other toggles here, it is assigned every frame but changes only on a click.
                ModConfig.Disable666.Value = GUILayout.Toggle(ModConfig.Disable666.Value, Localization.C("t3.666.disable", "t3.666.disable_tip"), _toggleStyle);
                DrawSubSeparator();

                GUILayout.BeginHorizontal();
                string stateText = Localization.T(HeavyCheatHelper.Force666NextSpin ? "t3.666.armed" : "t3.666.idle");
                GUILayout.Label(Localization.F("t3.666.next_label", stateText), _labelStyle, GUILayout.ExpandWidth(true));
                GUIStyle forceStyle = HeavyCheatHelper.Force666NextSpin ? _dangerButtonStyle : _primaryButtonStyle;
                // Flips the force flag. When armed, the button shows the cancel label in the
                // danger style; when idle, the force label in the primary style. The status text
                // reports the new state.
                if (GUILayout.Button(Localization.C(HeavyCheatHelper.Force666NextSpin ? "t3.666.cancel_btn" : "t3.666.force_btn", "t3.666.force_tip"), forceStyle, GUILayout.Width(165f), GUILayout.Height(26f)))
                {
                    HeavyCheatHelper.Force666NextSpin = !HeavyCheatHelper.Force666NextSpin;
                    string msg = HeavyCheatHelper.Force666NextSpin ? "Forced 666 armed for next spin" : "Forced 666 cancelled";
                    SetStatus(msg);
                    RuntimeController.ShowToast(msg, 2.6f);
                }
                GUILayout.EndHorizontal();
            });
        }

        private void DrawCurrencyProgressSurvival()
        {
            bool inRun = HeavyCheatHelper.IsInRun();

            DrawCategoryCard(Localization.T("t3.cur.card"), () =>
            {
                // Current coins and clover tickets show only during a run.
                if (inRun)
                {
                    GUILayout.Label(Localization.F("t3.cur.now", GameplayData.CoinsGet().ToStringSmart(), GameplayData.CloverTicketsGet()), _valueLabelStyle);
                }
                else
                {
                    GUILayout.Label(Localization.T("common.not_in_run"), _mutedLabelStyle);
                }

                GUILayout.Space(3f);
                GUILayout.BeginHorizontal();
                GUILayout.Label(Localization.T("t3.cur.coin_lbl"), _labelStyle, GUILayout.Width(105f));
                // The amount field defaults to "10000" when the stored text is null. It stays
                // editable outside a run while the add button is disabled.
                string coinAmount = ModConfig.CoinAddAmountText.Value ?? "10000";
                string coinEdited = GUILayout.TextField(coinAmount, _textFieldStyle, GUILayout.ExpandWidth(true), GUILayout.Height(24f));
                if (coinEdited != coinAmount) { ModConfig.CoinAddAmountText.Value = coinEdited; }
                GUILayout.Space(4f);
                GUI.enabled = inRun;
                if (GUILayout.Button(Localization.C("t3.cur.coin_add", "t3.cur.coin_tip"), _primaryButtonStyle, GUILayout.Width(110f), GUILayout.Height(24f)))
                {
                    // AddCoins receives the stored text as it is. The quick buttons below pass
                    // fixed BigInteger amounts of 1,000, 100,000, 100,000,000 and
                    // 1,000,000,000,000, the last as a long literal because it does not fit in an
                    // int.
                    string msg = HeavyCheatHelper.AddCoins(ModConfig.CoinAddAmountText.Value);
                    SetStatus(msg);
                    RuntimeController.ShowToast(msg, 2f);
                }
                GUILayout.EndHorizontal();

                GUILayout.Space(2f);
                GUILayout.BeginHorizontal();
                if (GUILayout.Button("+1K", _buttonStyle, GUILayout.Height(23f))) { SetStatus(HeavyCheatHelper.AddCoins(new BigInteger(1000))); }
                if (GUILayout.Button("+100K", _buttonStyle, GUILayout.Height(23f))) { SetStatus(HeavyCheatHelper.AddCoins(new BigInteger(100000))); }
                if (GUILayout.Button("+100M", _buttonStyle, GUILayout.Height(23f))) { SetStatus(HeavyCheatHelper.AddCoins(new BigInteger(100000000))); }
                if (GUILayout.Button("+1T", _buttonStyle, GUILayout.Height(23f))) { SetStatus(HeavyCheatHelper.AddCoins(new BigInteger(1000000000000L))); }
                GUILayout.EndHorizontal();
                DrawSubSeparator();

                // GUI.enabled is reset here so the ticket text field stays editable outside a run.
                GUI.enabled = true;
                GUILayout.BeginHorizontal();
                GUILayout.Label(Localization.T("t3.cur.ticket_lbl"), _labelStyle, GUILayout.Width(105f));
                // The ticket amount defaults to "10" when the stored text is null.
                string ticketAmount = ModConfig.TicketAddAmountText.Value ?? "10";
                string ticketEdited = GUILayout.TextField(ticketAmount, _textFieldStyle, GUILayout.ExpandWidth(true), GUILayout.Height(24f));
                if (ticketEdited != ticketAmount) { ModConfig.TicketAddAmountText.Value = ticketEdited; }
                GUILayout.Space(4f);
                GUI.enabled = inRun;
                if (GUILayout.Button(Localization.C("t3.cur.ticket_add", "t3.cur.ticket_tip"), _primaryButtonStyle, GUILayout.Width(110f), GUILayout.Height(24f)))
                {
                    string msg = HeavyCheatHelper.AddTickets(ModConfig.TicketAddAmountText.Value);
                    SetStatus(msg);
                    RuntimeController.ShowToast(msg, 2f);
                }
                GUILayout.EndHorizontal();

                GUILayout.Space(2f);
                GUILayout.BeginHorizontal();
                // Quick ticket amounts are passed as long values.
                if (GUILayout.Button("+1", _buttonStyle, GUILayout.Height(23f))) { SetStatus(HeavyCheatHelper.AddTickets(1L)); }
                if (GUILayout.Button("+5", _buttonStyle, GUILayout.Height(23f))) { SetStatus(HeavyCheatHelper.AddTickets(5L)); }
                if (GUILayout.Button("+20", _buttonStyle, GUILayout.Height(23f))) { SetStatus(HeavyCheatHelper.AddTickets(20L)); }
                if (GUILayout.Button("+100", _buttonStyle, GUILayout.Height(23f))) { SetStatus(HeavyCheatHelper.AddTickets(100L)); }
                GUILayout.EndHorizontal();
                GUI.enabled = true;
            });

            DrawCategoryCard(Localization.T("t3.prog.card"), () =>
            {
                GUILayout.BeginHorizontal();
                // Turning the no-cooldown option on during a run also recharges every red button
                // immediately. Turning it off leaves the current charges as they are.
                bool noCd = ModConfig.NoRedButtonCooldown.Value;
                bool newNoCd = GUILayout.Toggle(noCd, Localization.C("t3.prog.nocd", "t3.prog.nocd_tip"), _toggleStyle, GUILayout.ExpandWidth(true));
                if (newNoCd != noCd)
                {
                    ModConfig.NoRedButtonCooldown.Value = newNoCd;
                    if (newNoCd && inRun)
                    {
                        HeavyCheatHelper.ResetAllRedButtonChargesNow();
                    }
                }
                // From here, GUI.enabled stays tied to inRun through the recharge, spin, round and
                // debt controls until it is reset at the end of the card.
                GUI.enabled = inRun;
                if (GUILayout.Button(Localization.T("t3.prog.recharge"), _buttonStyle, GUILayout.Width(105f), GUILayout.Height(24f)))
                {
                    string msg = HeavyCheatHelper.ResetAllRedButtonChargesNow();
                    SetStatus(msg);
                    RuntimeController.ShowToast(msg, 2f);
                }
                GUILayout.EndHorizontal();
                DrawSubSeparator();

                GUILayout.BeginHorizontal();
                // Spins and rounds show "-" outside a run.
                GUILayout.Label(Localization.F("t3.prog.spins", inRun ? GameplayData.SpinsLeftGet().ToString() : "-"), _labelStyle, GUILayout.Width(140f));
                if (GUILayout.Button("+1", _buttonStyle, GUILayout.Height(24f))) { SetStatus(HeavyCheatHelper.AddSpinsLeft(1)); }
                if (GUILayout.Button("+5", _buttonStyle, GUILayout.Height(24f))) { SetStatus(HeavyCheatHelper.AddSpinsLeft(5)); }
                if (GUILayout.Button("+10", _buttonStyle, GUILayout.Height(24f))) { SetStatus(HeavyCheatHelper.AddSpinsLeft(10)); }
                if (GUILayout.Button("+50", _buttonStyle, GUILayout.Height(24f))) { SetStatus(HeavyCheatHelper.AddSpinsLeft(50)); }
                GUILayout.EndHorizontal();

                GUILayout.Space(3f);
                GUILayout.BeginHorizontal();
                GUILayout.Label(Localization.F("t3.prog.rounds", inRun ? GameplayData.RoundsLeftToDeadline().ToString() : "-"), _labelStyle, GUILayout.Width(140f));
                if (GUILayout.Button("+1", _buttonStyle, GUILayout.Height(24f))) { SetStatus(HeavyCheatHelper.AddRoundsLeft(1)); }
                if (GUILayout.Button("+3", _buttonStyle, GUILayout.Height(24f))) { SetStatus(HeavyCheatHelper.AddRoundsLeft(3)); }
                if (GUILayout.Button("+10", _buttonStyle, GUILayout.Height(24f))) { SetStatus(HeavyCheatHelper.AddRoundsLeft(10)); }
                GUILayout.EndHorizontal();
                DrawSubSeparator();

                // Outside a run, the button shows idle text instead of the outstanding debt.
                string repayText = inRun ? Localization.F("t3.prog.clear_debt", GameplayData.DebtMissingGet().ToStringSmart()) : Localization.T("t3.prog.clear_debt_idle");
                if (GUILayout.Button(Localization.CText(repayText, "t3.prog.clear_debt_tip"),
                    _dangerButtonStyle, GUILayout.Height(32f)))
                {
                    string msg = HeavyCheatHelper.InstantClearCurrentDebt();
                    SetStatus(msg);
                    RuntimeController.ShowToast(msg, 2.6f);
                }
                GUI.enabled = true;
            });

            DrawCategoryCard(Localization.T("t3.god.card"), () =>
            {
                // Config and helper are both updated only when the toggle changes, the same helper
                // call the Testing preset makes.
                bool enabled = ModConfig.DisableGameOver.Value;
                bool next = GUILayout.Toggle(enabled, Localization.C("t3.god.enable", "t3.god.enable_tip"), _toggleStyle);
                if (next != enabled)
                {
                    ModConfig.DisableGameOver.Value = next;
                    HeavyCheatHelper.OnDisableGameOverToggled(next);
                    SetStatus("Disable Game Over: " + (next ? "ON" : "OFF"));
                }
            });
        }

        // 通貨上限カード
        private void DrawCurrencyCapsCard()
        {
            bool inRun = HeavyCheatHelper.IsInRun();

            DrawCategoryCard(Localization.T("p3.cap.card"), () =>
            {
                GUILayout.Label(Localization.T("p3.cap.types"), _mutedLabelStyle);
                GUILayout.Space(2f);

                // Both cap options are written straight from the toggles and change only on a
                // click.
                ModConfig.CurrencyOverflowGuard.Value = GUILayout.Toggle(ModConfig.CurrencyOverflowGuard.Value, Localization.C("p3.cap.guard", "p3.cap.guard_tip"), _toggleStyle);
                ModConfig.UnlockCurrencyCaps.Value = GUILayout.Toggle(ModConfig.UnlockCurrencyCaps.Value, Localization.C("p3.cap.unlock", "p3.cap.unlock_tip"), _toggleStyle);

                GUILayout.Space(4f);
                GUI.enabled = inRun;
                GUILayout.BeginHorizontal();
                // Coins are set through SetMaxSafeCoins with 100 or 300. Tickets are set to 10^14
                // or 9×10^18, the second just under long.MaxValue (about 9.22×10^18). All four
                // buttons need a run.
                if (GUILayout.Button(Localization.T("p3.cap.btn_c100"), _buttonStyle, GUILayout.Height(24f))) { SetStatus(FunAndCapHelper.SetMaxSafeCoins(100), 3.5f); }
                if (GUILayout.Button(Localization.T("p3.cap.btn_c300"), _primaryButtonStyle, GUILayout.Height(24f))) { SetStatus(FunAndCapHelper.SetMaxSafeCoins(300), 3.5f); }
                if (GUILayout.Button(Localization.T("p3.cap.btn_t14"), _buttonStyle, GUILayout.Height(24f))) { SetStatus(FunAndCapHelper.SetMaxSafeTickets(100000000000000L), 3.5f); }
                if (GUILayout.Button(Localization.T("p3.cap.btn_tmax"), _primaryButtonStyle, GUILayout.Height(24f))) { SetStatus(FunAndCapHelper.SetMaxSafeTickets(FunAndCapHelper.SafeMaxTickets), 3.5f); }
                GUILayout.EndHorizontal();

                GUILayout.Space(3f);
                // Runs the helper's currency check and repair and shows its result as status and
                // toast.
                if (GUILayout.Button(Localization.T("p3.cap.btn_repair"), _buttonStyle, GUILayout.Height(24f)))
                {
                    string msg = FunAndCapHelper.RunCurrencySanityCheckAndRepair();
                    SetStatus(msg, 3.5f);
                    RuntimeController.ShowToast(msg, 2.6f);
                }
                GUI.enabled = true;
            });
        }
        private void DrawBuildPresets()
        {
            // Read once per draw. Saving needs a run and at least one equipped normal charm.
            bool inRun = HeavyCheatHelper.IsInRun();
            int equippedCount = PowerupScript.list_EquippedNormal != null ? PowerupScript.list_EquippedNormal.Count : 0;

            DrawCategoryCard(Localization.T("t3.build.save_card"), () =>
            {
                GUILayout.Label(Localization.F("t3.build.equipped", equippedCount), _mutedLabelStyle);
                GUILayout.Space(3f);

                GUILayout.BeginHorizontal();
                GUILayout.Label(Localization.T("t3.build.name"), _labelStyle, GUILayout.Width(96f));
                _buildPresetNameInput = GUILayout.TextField(_buildPresetNameInput ?? "", _textFieldStyle, GUILayout.ExpandWidth(true), GUILayout.Height(25f));
                GUILayout.Space(6f);
                GUI.enabled = inRun && equippedCount > 0;
                if (GUILayout.Button(Localization.C("t3.build.save_btn", "t3.build.save_tip"), _primaryButtonStyle, GUILayout.Width(140f), GUILayout.Height(25f)))
                {
                    // The raw name field, possibly empty, goes to
                    // BuildPresetManager.SaveCurrentBuild. That method's return text becomes the
                    // status and the toast.
                    string msg = BuildPresetManager.SaveCurrentBuild(_buildPresetNameInput);
                    SetStatus(msg);
                    RuntimeController.ShowToast(msg, 2.6f);
                }
                GUI.enabled = true;
                GUILayout.EndHorizontal();
            });

            // Fetched once before the list card, so the header count and the rows agree within a
            // frame.
            var presets = BuildPresetManager.GetPresets();
            DrawCategoryCard(Localization.F("t3.build.list_card", presets.Count), () =>
            {
                if (presets.Count == 0)
                {
                    GUILayout.Label(Localization.T("t3.build.empty"), _mutedLabelStyle);
                }
                else
                {
                    for (int i = 0; i < presets.Count; i++)
                    {
                        var preset = presets[i];
                        GUILayout.BeginHorizontal();
                        GUILayout.BeginVertical(GUILayout.ExpandWidth(true));
                        // The row header shows the preset name, its charm count and its SavedAt
                        // value.
                        GUILayout.Label($"* {preset.Name}  ({preset.Charms.Count} / {preset.SavedAt})", _labelStyle);
                        // Lists up to five charm names, then " +N" for the rest: eight charms show
                        // five names and " +3". An id that does not parse as
                        // PowerupScript.Identifier is shown as the raw string.
                        int shown = Mathf.Min(preset.Charms.Count, 5);
                        string names = "";
                        for (int c = 0; c < shown; c++)
                        {
                            if (c > 0) names += ", ";
                            PowerupScript.Identifier ident;
                            names += System.Enum.TryParse<PowerupScript.Identifier>(preset.Charms[c].Id, out ident) ? HeavyCheatHelper.GetCharmDisplayName(ident) : preset.Charms[c].Id;
                        }
                        if (preset.Charms.Count > shown) names += $" +{preset.Charms.Count - shown}";
                        GUILayout.Label(names, _mutedLabelStyle);
                        GUILayout.EndVertical();

                        // Loading needs a run. Deleting works at any time.
                        GUI.enabled = inRun;
                        if (GUILayout.Button(Localization.C("t3.build.load_btn", "t3.build.load_tip"), _primaryButtonStyle, GUILayout.Width(64f), GUILayout.Height(26f)))
                        {
                            string msg = BuildPresetManager.LoadBuild(preset.Name);
                            SetStatus(msg);
                            RuntimeController.ShowToast(msg, 2.6f);
                        }
                        GUI.enabled = true;
                        GUILayout.Space(4f);
                        if (GUILayout.Button(Localization.T("btn.delete"), _dangerButtonStyle, GUILayout.Width(58f), GUILayout.Height(26f)))
                        {
                            // Deleting changes the list being iterated, so the loop closes the row
                            // and stops. The list is redrawn on the next frame.
                            SetStatus(BuildPresetManager.DeleteBuild(preset.Name));
                            GUILayout.EndHorizontal();
                            break;
                        }
                        GUILayout.EndHorizontal();
                        // Separators go only between rows, not after the last one.
                        if (i < presets.Count - 1)
                        {
                            DrawSubSeparator();
                        }
                    }
                }
            });
        }
#endregion

#region Move & Fun — move / speed / post-door / warp / jump / low gravity

        private void DrawMoveAndFun()
        {
            DrawCategoryCard(Localization.T("p3.move.card"), () =>
            {
                // Movement speed spans 1..5 and snaps to quarter steps by rounding v*4 and
                // dividing by 4, so 2.6 becomes 2.5. Reset stores 1.
                DrawSliderRow(Localization.T("p3.move.speed"), "p3.move.speed_tip", ModConfig.MoveSpeedMultiplier.Value, 1f, 5f, 1f,
                    v => $"{v.ToString("0.0", CultureInfo.InvariantCulture)}x", v => { ModConfig.MoveSpeedMultiplier.Value = Mathf.Round(v * 4f) / 4f; });

                DrawSubSeparator();

                // The highlight uses the helper's current multiplier rather than the config level.
                // The buttons store 1, 2 or 4 in GlobalSpeedLevel.
                int currentGlobal = FunAndCapHelper.GetGlobalSpeedMultiplier();
                GUILayout.BeginHorizontal();
                GUILayout.Label(Localization.C("p3.global.label", "p3.global.tip"), _labelStyle, GUILayout.Width(115f));
                DrawOptionButton(new GUIContent("1x", Localization.T("p3.global.tip")), currentGlobal == 1, () => { ModConfig.GlobalSpeedLevel.Value = 1; });
                GUILayout.Space(4f);
                DrawOptionButton(new GUIContent("2x", Localization.T("p3.global.tip")), currentGlobal == 2, () => { ModConfig.GlobalSpeedLevel.Value = 2; });
                GUILayout.Space(4f);
                DrawOptionButton(new GUIContent("4x", Localization.T("p3.global.tip")), currentGlobal == 4, () => { ModConfig.GlobalSpeedLevel.Value = 4; });
                GUILayout.EndHorizontal();

                GUILayout.Space(3f);
                GUILayout.BeginHorizontal();
                // A binding whose main key is None shows the unset text instead of the shortcut.
                string hotkeyText = ModConfig.GlobalSpeedKey.Value.MainKey == KeyCode.None ? Localization.T("common.unset") : ModConfig.GlobalSpeedKey.Value.ToString();
                GUILayout.Label(Localization.F("p3.global.hotkey", hotkeyText), _mutedLabelStyle, GUILayout.ExpandWidth(true));
                if (GUILayout.Button(
                    _rebindTarget == RebindTarget.GlobalSpeed ? Localization.T("btn.wait_key_del") : Localization.T("btn.change_key"),
                    _buttonStyle, GUILayout.Width(140f), GUILayout.Height(24f)))
                {
                    // A second click while waiting cancels the capture. While waiting, Backspace
                    // or Delete clears this binding in HandleHotkeyRebindEvent.
                    _rebindTarget = (_rebindTarget == RebindTarget.GlobalSpeed) ? RebindTarget.None : RebindTarget.GlobalSpeed;
                }
                GUILayout.EndHorizontal();

                DrawSubSeparator();
                ModConfig.ShortenPostDoorEnding.Value = GUILayout.Toggle(ModConfig.ShortenPostDoorEnding.Value, Localization.C("p3.door.shorten", "p3.door.shorten_tip"), _toggleStyle);
                GUILayout.Space(4f);
                // The helper's returned text goes to both status and toast.
                if (GUILayout.Button(Localization.C("p3.warp.btn", "p3.warp.tip"), _primaryButtonStyle, GUILayout.Height(28f)))
                {
                    string msg = FunAndCapHelper.WarpToPostDoorControlPoint();
                    SetStatus(msg);
                    RuntimeController.ShowToast(msg, 2.6f);
                }
            });

            DrawCategoryCard(Localization.T("p3.fun.card"), () =>
            {
                ModConfig.FunJumpEnabled.Value = GUILayout.Toggle(ModConfig.FunJumpEnabled.Value, Localization.C("p3.fun.jump", "p3.fun.jump_tip"), _toggleStyle);
                // The jump power slider appears only while jumping is enabled. It spans 1..3 in
                // 0.1 steps and resets to 1.5.
                if (ModConfig.FunJumpEnabled.Value)
                {
                    GUILayout.Space(2f);
                    DrawSliderRow(Localization.T("p3.fun.jump_pow"), "p3.fun.jump_tip", ModConfig.FunJumpMultiplier.Value, 1f, 3f, 1.5f,
                        v => $"{v.ToString("0.0", CultureInfo.InvariantCulture)}x", v => { ModConfig.FunJumpMultiplier.Value = Mathf.Round(v * 10f) / 10f; });
                }

                GUILayout.Space(3f);
                ModConfig.LowGravityEnabled.Value = GUILayout.Toggle(ModConfig.LowGravityEnabled.Value, Localization.C("p3.fun.lowgrav", "p3.fun.lowgrav_tip"), _toggleStyle);
            });
        }
#endregion

        // ──────────────────────────────────────────────
        // メニュー設定カード（言語・ホットキー・入力ブロック・UI サイズ・ウィンドウ）
        // ──────────────────────────────────────────────
        private void DrawMenuSettingsCard()
        {
            DrawCategoryCard(Localization.T("t1.ui.card"), () =>
            {
                // A null entry or a null value is treated as Auto when choosing which language
                // button to highlight.
                string langMode = ModConfig.LanguageMode != null ? (ModConfig.LanguageMode.Value ?? "Auto") : "Auto";
                GUILayout.BeginHorizontal();
                GUILayout.Label(Localization.CText(Localization.F("t1.ui.lang_row", Localization.CurrentLanguage), "t1.ui.lang_tip"), _labelStyle, GUILayout.ExpandWidth(true));
                // These buttons go through SetLanguageMode, which also shows a status line, unlike
                // the compact buttons in the top bar.
                DrawOptionButton(new GUIContent(Localization.T("lang.auto"), Localization.T("t1.ui.lang_tip")), string.Equals(langMode, "Auto", System.StringComparison.OrdinalIgnoreCase), () => { SetLanguageMode("Auto"); });
                GUILayout.Space(4f);
                DrawOptionButton(new GUIContent("English", Localization.T("t1.ui.lang_tip")), string.Equals(langMode, "English", System.StringComparison.OrdinalIgnoreCase), () => { SetLanguageMode("English"); });
                GUILayout.Space(4f);
                DrawOptionButton(new GUIContent("日本語", Localization.T("t1.ui.lang_tip")), string.Equals(langMode, "Japanese", System.StringComparison.OrdinalIgnoreCase), () => { SetLanguageMode("Japanese"); });
                GUILayout.EndHorizontal();
                DrawSubSeparator();

                GUILayout.BeginHorizontal();
                GUILayout.Label(Localization.F("t1.ui.menukey", ModConfig.MenuToggleKey.Value), _labelStyle, GUILayout.ExpandWidth(true));
                // For the menu key, Escape cancels the capture, and Backspace or Delete are bound
                // as ordinary keys rather than clearing it.
                if (GUILayout.Button(_rebindTarget == RebindTarget.MenuToggle ? Localization.T("btn.wait_key_esc") : Localization.T("btn.change_key"), _buttonStyle, GUILayout.Width(175f), GUILayout.Height(25f)))
                {
                    _rebindTarget = (_rebindTarget == RebindTarget.MenuToggle) ? RebindTarget.None : RebindTarget.MenuToggle;
                }
                GUILayout.EndHorizontal();

                GUILayout.Space(3f);
                // Turning blocking off re-enables the held EventSystem at once. Turning it on
                // takes effect through EnforceUnlockedCursor on the next Update or LateUpdate.
                bool blockInput = ModConfig.BlockGameInputWhenOpen.Value;
                bool newBlockInput = GUILayout.Toggle(blockInput, Localization.C("t1.ui.block", "t1.ui.block_tip"), _toggleStyle);
                if (newBlockInput != blockInput)
                {
                    ModConfig.BlockGameInputWhenOpen.Value = newBlockInput;
                    if (!newBlockInput) { RestoreEventSystem(); }
                }
                DrawSubSeparator();

                // UI scale snaps to 0.05 steps within 0.8..1.5. The new value is read by
                // GetUiScale on the next OnGUI, since this frame's matrix is already set.
                DrawSliderRow(Localization.T("t1.ui.scale"), null, ModConfig.UiScale.Value, 0.8f, 1.5f, 1f, (v) => $"{v.ToString("0.00", CultureInfo.InvariantCulture)}x", (v) => { ModConfig.UiScale.Value = Mathf.Round(v * 20f) / 20f; });
                GUILayout.Space(2f);
                // Font size is rounded to whole pixels within 11..22, with a reset of 14. A new
                // size differs from _styledFontSize, which makes EnsureStyles rebuild on the next
                // frame.
                DrawSliderRow(Localization.F("t1.ui.fontsize", JapaneseFontHelper.LoadedFontSummary), null,
                    ModConfig.FontSize.Value, 11f, 22f, 14f, (v) => $"{Mathf.RoundToInt(v)}px", (v) => { ModConfig.FontSize.Value = Mathf.Clamp(Mathf.RoundToInt(v), 11, 22); });

                GUILayout.Space(3f);
                GUILayout.BeginHorizontal();
                GUILayout.Label(Localization.F("t1.ui.wininfo", Mathf.RoundToInt(_windowRect.x), Mathf.RoundToInt(_windowRect.y), Mathf.RoundToInt(_windowRect.width), Mathf.RoundToInt(_windowRect.height)), _mutedLabelStyle, GUILayout.ExpandWidth(true));
                // Reset sets 740x660, centered with at least 20 units of margin, and saves it at
                // once. OnGUI's clamp then fits it to screens too small for that size.
                if (GUILayout.Button(Localization.T("t1.ui.winreset"), _buttonStyle, GUILayout.Width(145f), GUILayout.Height(24f)))
                {
                    float scale = GetUiScale();
                    float screenW = Screen.width / scale;
                    float screenH = Screen.height / scale;
                    _windowRect.width = 740f; _windowRect.height = 660f;
                    _windowRect.x = Mathf.Max(20f, (screenW - _windowRect.width) * 0.5f);
                    _windowRect.y = Mathf.Max(20f, (screenH - _windowRect.height) * 0.5f);
                    SaveWindowRectIfChanged();
                    SetStatus("Window position & size reset");
                }
                GUILayout.EndHorizontal();
            });
        }

        /// <summary>
        /// Same effect as the compact buttons, plus a status line showing the chosen mode and the
        /// language it resolved to.
        /// </summary>
        private void SetLanguageMode(string mode)
        {
            ModConfig.LanguageMode.Value = mode;
            Localization.InvalidateCache();
            _stylesInitialized = false;
            SetStatus($"Language: {mode} ({Localization.CurrentLanguage})");
        }

        // ──────────────────────────────────────────────
        // フッター
        // ──────────────────────────────────────────────
        private void DrawFooter()
        {
            DrawSeparator();
            GUILayout.BeginHorizontal(GUILayout.Height(20f));

            // Reports IsBlockingGameInput, which means the menu is open and the blocking option is
            // on. The god-mode marker is added only while DisableGameOver is on.
            string blockStatus = Localization.T(IsBlockingGameInput ? "footer.block_on" : "footer.block_off");
            string godStatus = "";
            if (ModConfig.DisableGameOver != null && ModConfig.DisableGameOver.Value)
            {
                godStatus = "  |  " + Localization.T("footer.god");
            }
            GUILayout.Label(blockStatus + godStatus, _mutedLabelStyle);
            GUILayout.FlexibleSpace();
            GUILayout.Label("com.cloverpit.sandbox.cfg   ", _mutedLabelStyle);

            GUILayout.EndHorizontal();
        }

        // ──────────────────────────────────────────────
        // カード・行ヘルパ
        // ──────────────────────────────────────────────
        private void DrawCategoryCard(string header, System.Action drawContent)
        {
            // Every card is a boxed vertical group with a header and a thin separator. The content
            // delegate runs inside that group, so its layout stays within the card.
            GUILayout.BeginVertical(_cardStyle);
            GUILayout.Label("■ " + header, _categoryHeaderStyle);
            DrawSubSeparator();
            if (drawContent != null)
            {
                drawContent();
            }
            GUILayout.EndVertical();
        }

        /// <summary>
        /// onChanged gets the raw slider value when it moves by more than 0.001, or defaultValue
        /// when Reset is clicked. Snapping and range limits are up to the callback. The value label
        /// shows currentValue from before this frame's change, so a drag shows there on the next
        /// frame. A null tooltip key gives a plain label.
        /// </summary>
        private void DrawSliderRow(string label, string tooltipKey, float currentValue, float min, float max, float defaultValue,
            System.Func<float, string> valueFormatter, System.Action<float> onChanged)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(string.IsNullOrEmpty(tooltipKey) ? new GUIContent(label) : Localization.CText(label, tooltipKey), _labelStyle, GUILayout.Width(175f));
            float next = GUILayout.HorizontalSlider(currentValue, min, max, GUILayout.ExpandWidth(true), GUILayout.Height(22f));
            if (Mathf.Abs(next - currentValue) > 0.001f && onChanged != null)
            {
                onChanged(next);
            }
            GUILayout.Space(8f);
            GUILayout.Label(valueFormatter(currentValue), _valueLabelStyle, GUILayout.Width(60f));
            GUILayout.Space(4f);
            if (GUILayout.Button(Localization.T("btn.reset"), _buttonStyle, GUILayout.Width(68f), GUILayout.Height(23f)) && onChanged != null)
            {
                onChanged(defaultValue);
            }
            GUILayout.EndHorizontal();
        }

        private void DrawOptionButton(GUIContent content, bool selected, System.Action onClick)
        {
            // Used for mutually exclusive choices. The caller passes whether this option is the
            // current one, and onClick runs on a click even if it already is.
            GUIStyle style = selected ? _selectedOptionStyle : _buttonStyle;
            if (GUILayout.Button(content, style, GUILayout.Height(25f), GUILayout.ExpandWidth(true)) && onClick != null)
            {
                onClick();
            }
        }

        private void DrawSeparator()
        {
            GUILayout.Space(3f);
            // GetRect reserves a full-width line one unit tall. DrawTexture is called on every
            // event, but IMGUI paints it only during Repaint.
            Rect r = GUILayoutUtility.GetRect(1f, 1f, GUILayout.ExpandWidth(true));
            if (_texSeparator != null)
            {
                GUI.DrawTexture(r, _texSeparator);
            }
            GUILayout.Space(3f);
        }

        /// <summary>カード内部で使う区切り線</summary>
        private void DrawSubSeparator()
        {
            GUILayout.Space(2f);
            // Same as DrawSeparator, but with a fainter texture and uneven spacing of 2 units
            // above and 4 below.
            Rect r = GUILayoutUtility.GetRect(1f, 1f, GUILayout.ExpandWidth(true));
            if (_texSubSeparator != null)
            {
                GUI.DrawTexture(r, _texSubSeparator);
            }
            GUILayout.Space(4f);
        }

        // ──────────────────────────────────────────────
        // スタイル・テクスチャの初期化
        // ──────────────────────────────────────────────
        private void EnsureStyles()
        {
            // Rebuilds only when the styles are not built, the font size or language changed, or
            // the textures were destroyed. Otherwise it returns at once, since it runs on every
            // OnGUI event.
            int uiFontSize = ModConfig.FontSize != null ? ModConfig.FontSize.Value : 14;
            bool jaMode = Localization.IsJapanese;

            if (_stylesInitialized && _styledFontSize == uiFontSize && _styledIsJapanese == jaMode && _texWindowBg != null)
            {
                return;
            }

            // Styles are copied from GUI.skin, so each rebuild picks up the current skin plus the
            // font returned here.
            Font uiFont = JapaneseFontHelper.EnsureFont(uiFontSize, jaMode, Plugin.Log);
            EnsureTextures();

            // ── ウィンドウ枠 ──
            _windowStyle = new GUIStyle(GUI.skin.window)
            {
                font = uiFont,
                fontSize = uiFontSize,
                padding = new RectOffset(14, 14, 10, 10),
                border = new RectOffset(4, 4, 4, 4)
            };
            SetAllStateBackgrounds(_windowStyle, _texWindowBg, new Color(0.95f, 0.97f, 1f));

            // ── 見出し・補助テキスト ──
            _titleStyle = new GUIStyle(GUI.skin.label)
            {
                font = uiFont,
                fontSize = uiFontSize + 3,
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleLeft,
                margin = new RectOffset(0, 0, 0, 0),
                padding = new RectOffset(0, 0, 0, 0)
            };
            _titleStyle.normal.textColor = new Color(0.96f, 0.98f, 1f);

            _subtitleStyle = new GUIStyle(GUI.skin.label)
            {
                font = uiFont,
                fontSize = Mathf.Max(10, uiFontSize - 2),
                alignment = TextAnchor.MiddleLeft,
                margin = new RectOffset(0, 0, 0, 0),
                padding = new RectOffset(0, 0, 0, 0)
            };
            _subtitleStyle.normal.textColor = new Color(0.66f, 0.74f, 0.86f);

            // ── 安全バー（薄緑）──
            _safeBarStyle = new GUIStyle(GUI.skin.box)
            {
                font = uiFont,
                fontSize = Mathf.Max(11, uiFontSize - 1),
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleLeft,
                padding = new RectOffset(8, 8, 2, 2),
                margin = new RectOffset(0, 0, 0, 0)
            };
            SetAllStateBackgrounds(_safeBarStyle, _texSafeBarBg, new Color(0.55f, 0.98f, 0.72f));

            // ── カテゴリ識別帯（QOL / Mild=橙 / Heavy=赤）──
            _qolBannerStyle   = CreateBannerStyle(uiFont, uiFontSize, _texQolBannerBg, new Color(0.62f, 0.92f, 1.00f));
            _mildBannerStyle  = CreateBannerStyle(uiFont, uiFontSize, _texMildBannerBg, new Color(1.00f, 0.88f, 0.56f));
            _heavyBannerStyle = CreateBannerStyle(uiFont, uiFontSize, _texHeavyBannerBg, new Color(1.00f, 0.66f, 0.68f));

            _tooltipBoxStyle = new GUIStyle(GUI.skin.box)
            {
                font = uiFont,
                fontSize = Mathf.Max(11, uiFontSize - 2),
                wordWrap = true,
                alignment = TextAnchor.MiddleLeft,
                padding = new RectOffset(8, 8, 4, 4),
                margin = new RectOffset(0, 0, 2, 2)
            };
            SetAllStateBackgrounds(_tooltipBoxStyle, _texTooltipBg, new Color(0.84f, 0.90f, 0.98f));

            _categoryHeaderStyle = new GUIStyle(GUI.skin.label)
            {
                font = uiFont,
                fontSize = uiFontSize,
                fontStyle = FontStyle.Bold,
                wordWrap = true,
                margin = new RectOffset(0, 0, 0, 0),
                padding = new RectOffset(0, 0, 0, 0)
            };
            _categoryHeaderStyle.normal.textColor = new Color(0.54f, 0.82f, 1.00f); // 見出しが明瞭に見える水色寄り

            // ── カード ──
            _cardStyle = new GUIStyle(GUI.skin.box)
            {
                font = uiFont,
                fontSize = uiFontSize,
                padding = new RectOffset(11, 11, 8, 9),
                margin = new RectOffset(0, 0, 2, 5)
            };
            SetAllStateBackgrounds(_cardStyle, _texCardBg, Color.white);

            // サブタブ行
            _subTabBarStyle = new GUIStyle(GUI.skin.box)
            {
                padding = new RectOffset(5, 5, 3, 3),
                margin = new RectOffset(0, 0, 0, 2)
            };
            SetAllStateBackgrounds(_subTabBarStyle, _texSubTabBarBg, Color.white);

            // SubTabNormal: 落ち着いた灰青 / SubTabActive: 落ち着いたアクセント青
            _subTabNormalStyle = new GUIStyle(GUI.skin.button)
            {
                font = uiFont,
                fontSize = Mathf.Max(11, uiFontSize - 1),
                fontStyle = FontStyle.Normal,
                alignment = TextAnchor.MiddleCenter,
                padding = new RectOffset(6, 6, 2, 2)
            };
            _subTabNormalStyle.normal.background = _texSubTabNormal;
            _subTabNormalStyle.normal.textColor = new Color(0.76f, 0.82f, 0.90f);
            _subTabNormalStyle.hover.background = _texTabHover;
            _subTabNormalStyle.hover.textColor = Color.white;
            _subTabNormalStyle.active.background = _texSubTabActive;
            _subTabNormalStyle.active.textColor = Color.white;

            // The copy constructor clones the normal sub-tab style. The active one adds bold and a
            // fixed background on every state, so hovering a selected tab does not change its
            // look.
            _subTabActiveStyle = new GUIStyle(_subTabNormalStyle)
            {
                fontStyle = FontStyle.Bold
            };
            SetAllStateBackgrounds(_subTabActiveStyle, _texSubTabActive, new Color(0.95f, 0.99f, 1f));

            // ── ラベル・値表示 ──
            _labelStyle = new GUIStyle(GUI.skin.label)
            {
                font = uiFont,
                fontSize = uiFontSize,
                wordWrap = true,
                alignment = TextAnchor.MiddleLeft
            };
            _labelStyle.normal.textColor = new Color(0.93f, 0.95f, 0.98f);

            // Based on _labelStyle, so it shares font and wrapping but is bold, right-aligned and
            // in the accent color.
            _valueLabelStyle = new GUIStyle(_labelStyle)
            {
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleRight
            };
            _valueLabelStyle.normal.textColor = new Color(0.55f, 0.9f, 1f);

            _mutedLabelStyle = new GUIStyle(GUI.skin.label)
            {
                font = uiFont,
                fontSize = Mathf.Max(10, uiFontSize - 1),
                wordWrap = true,
                alignment = TextAnchor.MiddleLeft
            };
            _mutedLabelStyle.normal.textColor = new Color(0.7f, 0.76f, 0.85f);

            // ── 右上の案内バッジ ──
            _badgeStyle = new GUIStyle(GUI.skin.box)
            {
                font = uiFont,
                fontSize = Mathf.Max(10, uiFontSize - 1),
                alignment = TextAnchor.MiddleCenter,
                padding = new RectOffset(10, 10, 3, 3)
            };
            SetAllStateBackgrounds(_badgeStyle, _texHeaderBg, new Color(0.84f, 0.92f, 1f));

            // ── タブボタン ──
            _tabNormalStyle = new GUIStyle(GUI.skin.button)
            {
                font = uiFont,
                fontSize = uiFontSize,
                fontStyle = FontStyle.Normal,
                alignment = TextAnchor.MiddleCenter
            };
            _tabNormalStyle.normal.background = _texTabNormal;
            _tabNormalStyle.normal.textColor = new Color(0.78f, 0.83f, 0.91f);
            _tabNormalStyle.hover.background = _texTabHover;
            _tabNormalStyle.hover.textColor = Color.white;
            _tabNormalStyle.active.background = _texTabActive;
            _tabNormalStyle.active.textColor = Color.white;

            _tabActiveStyle = new GUIStyle(_tabNormalStyle)
            {
                fontStyle = FontStyle.Bold
            };
            SetAllStateBackgrounds(_tabActiveStyle, _texTabActive, Color.white);

            // 左サイドバー: タイトル + アクセントバー付きボタン
            _sidebarStyle = new GUIStyle(GUI.skin.box)
            {
                padding = new RectOffset(8, 8, 8, 8),
                margin = new RectOffset(0, 0, 0, 0)
            };
            SetAllStateBackgrounds(_sidebarStyle, _texSidebarBg, Color.white);

            _sidebarTitleStyle = new GUIStyle(GUI.skin.label)
            {
                font = uiFont,
                fontSize = Mathf.Max(10, uiFontSize - 2),
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleLeft,
                padding = new RectOffset(4, 4, 2, 2)
            };
            _sidebarTitleStyle.normal.textColor = new Color(0.56f, 0.72f, 0.92f);

            _sidebarBtnNormalStyle = new GUIStyle(GUI.skin.button)
            {
                font = uiFont,
                fontSize = uiFontSize,
                fontStyle = FontStyle.Normal,
                alignment = TextAnchor.MiddleLeft,
                padding = new RectOffset(10, 8, 4, 4),
                margin = new RectOffset(0, 0, 0, 0)
            };
            _sidebarBtnNormalStyle.normal.background = _texTabNormal;
            _sidebarBtnNormalStyle.normal.textColor = new Color(0.8f, 0.85f, 0.93f);
            _sidebarBtnNormalStyle.hover.background = _texTabHover;
            _sidebarBtnNormalStyle.hover.textColor = Color.white;
            _sidebarBtnNormalStyle.active.background = _texTabActive;
            _sidebarBtnNormalStyle.active.textColor = Color.white;

            _sidebarBtnActiveStyle = new GUIStyle(_sidebarBtnNormalStyle)
            {
                fontStyle = FontStyle.Bold
            };
            SetAllStateBackgrounds(_sidebarBtnActiveStyle, _texTabActive, Color.white);

            // ── 通常ボタン ──
            _buttonStyle = new GUIStyle(GUI.skin.button)
            {
                font = uiFont,
                fontSize = Mathf.Max(11, uiFontSize - 1),
                alignment = TextAnchor.MiddleCenter,
                padding = new RectOffset(7, 7, 2, 2)
            };
            _buttonStyle.normal.background = _texButtonNormal;
            _buttonStyle.normal.textColor = new Color(0.94f, 0.96f, 0.99f);
            _buttonStyle.hover.background = _texButtonHover;
            _buttonStyle.hover.textColor = Color.white;
            _buttonStyle.active.background = _texButtonActive;
            _buttonStyle.active.textColor = Color.white;

            // Cloned from _buttonStyle, then given full-size bold text and blue backgrounds. Its
            // pressed state reuses the active-tab texture.
            _primaryButtonStyle = new GUIStyle(_buttonStyle)
            {
                fontSize = uiFontSize,
                fontStyle = FontStyle.Bold
            };
            _primaryButtonStyle.normal.background = _texPrimaryBtnNormal;
            _primaryButtonStyle.normal.textColor = Color.white;
            _primaryButtonStyle.hover.background = _texPrimaryBtnHover;
            _primaryButtonStyle.hover.textColor = Color.white;
            _primaryButtonStyle.active.background = _texTabActive;
            _primaryButtonStyle.active.textColor = Color.white;

            // 「テスト用プリセット」(紫系)
            _presetTestButtonStyle = new GUIStyle(_primaryButtonStyle);
            // Copied from the primary style, so font and text colors carry over and only the
            // backgrounds change.
            _presetTestButtonStyle.normal.background = _texPresetTestNormal;
            _presetTestButtonStyle.hover.background = _texPresetTestHover;
            _presetTestButtonStyle.active.background = _texPresetTestHover;

            _dangerButtonStyle = new GUIStyle(_buttonStyle)
            {
                fontStyle = FontStyle.Bold
            };
            _dangerButtonStyle.normal.background = _texDangerNormal;
            _dangerButtonStyle.normal.textColor = Color.white;
            _dangerButtonStyle.hover.background = _texDangerHover;
            _dangerButtonStyle.hover.textColor = Color.white;
            _dangerButtonStyle.active.background = _texDangerHover;
            _dangerButtonStyle.active.textColor = Color.white;

            // Used for highlighted option buttons across the menu. The same background on every
            // state keeps the selection visible while hovered.
            _selectedOptionStyle = new GUIStyle(_buttonStyle)
            {
                fontStyle = FontStyle.Bold
            };
            SetAllStateBackgrounds(_selectedOptionStyle, _texTabActive, Color.white);

            // ×ボタン（赤テクスチャ）
            _closeButtonStyle = new GUIStyle(_buttonStyle)
            {
                fontSize = uiFontSize + 2,
                fontStyle = FontStyle.Bold
            };
            _closeButtonStyle.normal.background = _texCloseNormal;
            _closeButtonStyle.hover.background = _texCloseHover;
            _closeButtonStyle.active.background = _texCloseHover;

            _toggleStyle = new GUIStyle(GUI.skin.toggle)
            {
                font = uiFont,
                fontSize = uiFontSize,
                wordWrap = true,
                alignment = TextAnchor.MiddleLeft
            };
            _toggleStyle.normal.textColor = new Color(0.92f, 0.95f, 0.98f);
            // On-state text colors keep a checked toggle's label in the accent color.
            _toggleStyle.onNormal.textColor = new Color(0.55f, 0.9f, 1f);
            _toggleStyle.hover.textColor = Color.white;
            _toggleStyle.onHover.textColor = Color.white;

            // ── ステータスバー ──
            _statusBoxStyle = new GUIStyle(GUI.skin.box)
            {
                font = uiFont,
                fontSize = Mathf.Max(11, uiFontSize - 1),
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleLeft,
                padding = new RectOffset(10, 10, 4, 4),
                wordWrap = true
            };
            SetAllStateBackgrounds(_statusBoxStyle, _texStatusBg, new Color(0.68f, 0.96f, 0.78f));

            _resizeGripStyle = new GUIStyle(GUI.skin.label)
            {
                font = uiFont,
                fontSize = 12,
                alignment = TextAnchor.LowerRight,
                padding = new RectOffset(0, 2, 0, 1)
            };
            _resizeGripStyle.normal.textColor = new Color(0.62f, 0.76f, 0.96f, 0.85f);

            _textFieldStyle = new GUIStyle(GUI.skin.textField)
            {
                font = uiFont,
                fontSize = Mathf.Max(11, uiFontSize - 1),
                alignment = TextAnchor.MiddleLeft,
                padding = new RectOffset(6, 6, 3, 3)
            };
            SetAllStateBackgrounds(_textFieldStyle, _texInputBg, new Color(0.95f, 0.97f, 1f));

            // What the styles were built with is recorded last, so a failure partway through
            // leaves them marked stale and the build is retried next frame.
            _styledFontSize = uiFontSize;
            _styledIsJapanese = jaMode;
            _stylesInitialized = true;
        }

        /// <summary>カテゴリ識別帯用の GUIStyle（bg を全状態に同じテクスチャとして適用）</summary>
        private static GUIStyle CreateBannerStyle(Font uiFont, int fontSize, Texture2D bg, Color textColor)
        {
            // Text is two sizes smaller than body text but never below 10, and word wrap lets long
            // descriptions wrap inside the banner.
            GUIStyle style = new GUIStyle(GUI.skin.box)
            {
                font = uiFont,
                fontSize = Mathf.Max(10, fontSize - 2),
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleLeft,
                padding = new RectOffset(8, 8, 3, 3),
                margin = new RectOffset(0, 0, 0, 1),
                wordWrap = true
            };
            SetAllStateBackgrounds(style, bg, textColor);
            return style;
        }

        private void EnsureTextures()
        {
            // _texWindowBg stands for the whole set, because all textures are created together in
            // this method and destroyed together by DisposeTextures.
            if (_texWindowBg != null)
            {
                return;
            }

            _texWindowBg     = CreateSolidTexture(new Color(0.070f, 0.090f, 0.130f, 0.95f));
            _texBackdrop     = CreateSolidTexture(new Color(0.00f,  0.00f,  0.00f,  0.72f)); // フルスクリーン時の半透明黒
            _texSidebarBg    = CreateSolidTexture(new Color(0.050f, 0.070f, 0.100f, 0.96f));
            _texWhite        = CreateSolidTexture(new Color(1.00f,  1.00f,  1.00f,  1.00f));
            _texCardBg       = CreateSolidTexture(new Color(0.120f, 0.150f, 0.210f, 0.88f));
            _texHeaderBg     = CreateSolidTexture(new Color(0.160f, 0.210f, 0.290f, 0.90f));
            _texSafeBarBg    = CreateSolidTexture(new Color(0.080f, 0.260f, 0.170f, 0.94f));
            _texQolBannerBg  = CreateSolidTexture(new Color(0.090f, 0.210f, 0.300f, 0.86f)); // QOL 帯
            _texMildBannerBg = CreateSolidTexture(new Color(0.280f, 0.220f, 0.090f, 0.86f)); // Mild(橙系)帯
            _texHeavyBannerBg= CreateSolidTexture(new Color(0.300f, 0.110f, 0.140f, 0.86f)); // Heavy(赤系)帯
            _texTooltipBg    = CreateSolidTexture(new Color(0.090f, 0.120f, 0.180f, 0.94f));
            _texTabNormal    = CreateSolidTexture(new Color(0.150f, 0.180f, 0.250f, 0.88f));
            _texTabHover     = CreateSolidTexture(new Color(0.220f, 0.280f, 0.390f, 0.94f));
            _texTabActive    = CreateSolidTexture(new Color(0.160f, 0.440f, 0.840f, 0.96f));       // 落ち着いた標準青
            _texTabAccentBar = CreateSolidTexture(new Color(0.450f, 0.840f, 1.000f, 1.0f));             // サイドバーの有効タブの左バー
            _texSubTabBarBg  = CreateSolidTexture(new Color(0.090f, 0.110f, 0.160f, 0.90f));
            _texSubTabNormal = CreateSolidTexture(new Color(0.150f, 0.190f, 0.270f, 0.80f));
            _texSubTabActive = CreateSolidTexture(new Color(0.200f, 0.500f, 0.780f, 0.96f));             // より明るい落ち着いた青
            _texButtonNormal = CreateSolidTexture(new Color(0.210f, 0.250f, 0.340f, 0.92f));
            _texButtonHover  = CreateSolidTexture(new Color(0.280f, 0.350f, 0.480f, 0.96f));
            _texButtonActive = CreateSolidTexture(new Color(0.160f, 0.380f, 0.700f, 0.98f));
            _texPrimaryBtnNormal = CreateSolidTexture(new Color(0.160f, 0.450f, 0.760f, 0.94f));
            _texPrimaryBtnHover  = CreateSolidTexture(new Color(0.220f, 0.540f, 0.880f, 0.98f));
            _texPresetTestNormal = CreateSolidTexture(new Color(0.420f, 0.260f, 0.640f, 0.94f));
            _texPresetTestHover  = CreateSolidTexture(new Color(0.520f, 0.340f, 0.780f, 0.98f));
            _texDangerNormal = CreateSolidTexture(new Color(0.620f, 0.200f, 0.240f, 0.94f));
            _texDangerHover  = CreateSolidTexture(new Color(0.780f, 0.260f, 0.300f, 0.98f));
            _texCloseNormal  = CreateSolidTexture(new Color(0.550f, 0.180f, 0.220f, 0.92f));  // ×ボタン（赤）
            _texCloseHover   = CreateSolidTexture(new Color(0.760f, 0.240f, 0.280f, 0.98f));  // ×ボタン（赤）ホバー
            _texSeparator    = CreateSolidTexture(new Color(0.360f, 0.440f, 0.580f, 0.70f));
            _texSubSeparator = CreateSolidTexture(new Color(0.320f, 0.400f, 0.540f, 0.48f)); // カード内区切り線
            _texStatusBg     = CreateSolidTexture(new Color(0.100f, 0.280f, 0.200f, 0.90f));
            _texInputBg      = CreateSolidTexture(new Color(0.060f, 0.080f, 0.120f, 0.96f));
        }

        private static Texture2D CreateSolidTexture(Color color)
        {
            // A 1x1 RGBA32 texture without mipmaps stretches to any rect as a flat color.
            // HideAndDontSave keeps it out of the hierarchy and out of scene unloads, so it lives
            // until DestroyTex releases it. Apply uploads the pixel.
            Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false);
            texture.hideFlags = HideFlags.HideAndDontSave;
            texture.SetPixel(0, 0, color);
            texture.Apply();
            return texture;
        }

        private static void SetAllStateBackgrounds(GUIStyle style, Texture2D tex, Color textColor)
        {
            // Sets the background on all eight states, so hover, press, focus and on-states never
            // fall back to the skin's default look. Text color is set only for the four
            // off-states; on-state text keeps the source style's colors.
            style.normal.background = tex;
            style.hover.background = tex;
            style.active.background = tex;
            style.focused.background = tex;
            style.onNormal.background = tex;
            style.onHover.background = tex;
            style.onActive.background = tex;
            style.onFocused.background = tex;

            style.normal.textColor = textColor;
            style.hover.textColor = textColor;
            style.active.textColor = textColor;
            style.focused.textColor = textColor;
        }

        private void DisposeTextures()
        {
            // Destroys every texture and nulls its field. With _texWindowBg null again, a later
            // EnsureTextures call would recreate the whole set.
            DestroyTex(ref _texWindowBg);
            DestroyTex(ref _texBackdrop);
            DestroyTex(ref _texSidebarBg);
            DestroyTex(ref _texWhite);
            DestroyTex(ref _texCardBg);
            DestroyTex(ref _texHeaderBg);
            DestroyTex(ref _texSafeBarBg);
            DestroyTex(ref _texQolBannerBg);
            DestroyTex(ref _texMildBannerBg);
            DestroyTex(ref _texHeavyBannerBg);
            DestroyTex(ref _texTooltipBg);
            DestroyTex(ref _texTabNormal);
            DestroyTex(ref _texTabHover);
            DestroyTex(ref _texTabActive);
            DestroyTex(ref _texTabAccentBar);
            DestroyTex(ref _texSubTabBarBg);
            DestroyTex(ref _texSubTabNormal);
            DestroyTex(ref _texSubTabActive);
            DestroyTex(ref _texButtonNormal);
            DestroyTex(ref _texButtonHover);
            DestroyTex(ref _texButtonActive);
            DestroyTex(ref _texPrimaryBtnNormal);
            DestroyTex(ref _texPrimaryBtnHover);
            DestroyTex(ref _texPresetTestNormal);
            DestroyTex(ref _texPresetTestHover);
            DestroyTex(ref _texDangerNormal);
            DestroyTex(ref _texDangerHover);
            DestroyTex(ref _texCloseNormal);
            DestroyTex(ref _texCloseHover);
            DestroyTex(ref _texSeparator);
            DestroyTex(ref _texSubSeparator);
            DestroyTex(ref _texStatusBg);
            DestroyTex(ref _texInputBg);
        }

        private static void DestroyTex(ref Texture2D tex)
        {
            // Taking the field by ref lets the method null the caller's field, so a destroyed
            // texture is never drawn again.
            if (tex != null)
            {
                UnityEngine.Object.Destroy(tex);
                tex = null;
            }
        }
    }
}

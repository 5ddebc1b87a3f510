/*
 * The menu's texts in English and Japanese. The language follows ModConfig's Language setting
 * (Auto / English / Japanese; Auto follows the system language) and is resolved once until
 * InvalidateCache is called. A key missing from the table shows as the key itself.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using CloverPitAllInOne.Config;
using UnityEngine;

namespace CloverPitAllInOne.UI
{
    /// <summary>
    /// Turns a text key into the menu string for the resolved language by looking it up in Table,
    /// whose entries hold the English text at index 0 and the Japanese text at index 1. T is the
    /// base lookup. F runs T's result through string.Format. C and CText wrap texts in a GUIContent
    /// whose tooltip also comes from a key. CurrentLanguage is computed on its first read and kept
    /// in a static cache that every caller shares, so a change to the Language setting shows only
    /// after InvalidateCache clears that cache.
    /// </summary>
    public static class Localization
    {
        /// <summary>
        /// Null means not yet resolved. Once set, the value holds until InvalidateCache, even if
        /// ModConfig.LanguageMode changes in the meantime. It is a plain static field with no
        /// locking.
        /// </summary>
        private static ModLanguage? _cachedLanguage;

        /// <summary>
        /// Example: a LanguageMode of "Auto" on a system set to Japanese gives
        /// ModLanguage.Japanese, while "English" gives English whatever the system language is.
        /// </summary>
        public static ModLanguage CurrentLanguage
        {
            get
            {
                // Resolution runs only when a read finds the cache empty, so the config and
                // Application.systemLanguage are read at most once per invalidation.
                if (_cachedLanguage == null)
                {
                    // If ModConfig.LanguageMode is not bound yet, or holds null, the mode counts
                    // as Auto. A read that early caches the system-based answer until the next
                    // InvalidateCache.
                    string mode = ModConfig.LanguageMode != null ? (ModConfig.LanguageMode.Value ?? "Auto") : "Auto";
                    // Matching ignores case, so "japanese" or "ENGLISH" also work. Any other text,
                    // including "Auto" or a misspelling such as "Jp", falls through to the system
                    // language, where only SystemLanguage.Japanese gives Japanese.
                    if (string.Equals(mode, "Japanese", StringComparison.OrdinalIgnoreCase)) _cachedLanguage = ModLanguage.Japanese;
                    else if (string.Equals(mode, "English", StringComparison.OrdinalIgnoreCase)) _cachedLanguage = ModLanguage.English;
                    else _cachedLanguage = Application.systemLanguage == SystemLanguage.Japanese ? ModLanguage.Japanese : ModLanguage.English;
                }
                // Every branch above sets the cache, so Value never finds it null here.
                return _cachedLanguage.Value;
            }
        }

        /// <summary>
        /// Reads CurrentLanguage, so it also resolves and caches the language on first use.
        /// </summary>
        public static bool IsJapanese => CurrentLanguage == ModLanguage.Japanese;

        /// <summary>Makes the next read resolve the language again from the config.</summary>
        public static void InvalidateCache()
        {
            // Calling this does no work by itself. The config is read again on the next read of
            // CurrentLanguage, or of anything built on it, such as IsJapanese or T.
            _cachedLanguage = null;
        }

        /// <summary>
        /// Lookups are ordinal and case-sensitive. T("btn.clear") gives "Clear" or "クリア", while
        /// T("BTN.Clear") finds nothing and comes back unchanged. A null key gives an empty string,
        /// so the result is never null.
        /// </summary>
        public static string T(string key)
        {
            // Every call that finds its key reads IsJapanese, which after the first resolve only
            // returns the cached language.
            if (key != null && Table.TryGetValue(key, out string[] texts))
            {
                // Index 1 is the Japanese text and index 0 the English text. Every entry in Table
                // holds exactly two texts, so both indexes exist.
                return texts[IsJapanese ? 1 : 0];
            }
            return key ?? "";
        }

        /// <summary>
        /// Example: F("t3.msg.given", "X") gives "Gave X." in English and "Xを付与しました。" in Japanese.
        /// The invariant culture keeps number formatting fixed, so a value such as 1.5 prints with
        /// a dot in either language.
        /// </summary>
        public static string F(string key, params object[] args)
        {
            // A key missing from Table becomes the template itself, so F on an unknown key with no
            // braces returns that key unchanged.
            string template = T(key);
            try
            {
                // string.Format ignores extra arguments, so F("t3.msg.given", "X", 5) still gives
                // "Gave X.".
                return string.Format(CultureInfo.InvariantCulture, template, args);
            }
            catch (FormatException)
            {
                // Reached when the template refers to an argument index the call did not supply,
                // or has unbalanced braces. For example, F("compat.summary", 3) lacks values for
                // {1} and {2}, so it returns the raw template, braces included, instead of
                // throwing to the caller.
                return template;
            }
        }

        /// <summary>
        /// Both the label and the tooltip are looked up. A tipKey missing from Table appears as the
        /// key text in the tooltip, and a null tipKey gives an empty tooltip.
        /// </summary>
        public static GUIContent C(string key, string tipKey) => new GUIContent(T(key), T(tipKey));

        /// <summary>
        /// For labels that are not table keys, such as text built at runtime; only the tooltip is
        /// looked up.
        /// </summary>
        public static GUIContent CText(string text, string tipKey) => new GUIContent(text, T(tipKey));

        /// <summary>
        /// Texts that contain {0}-style placeholders need F to fill them. Read through T, they come
        /// out with the braces, so T("t3.prog.rounds") gives "Rounds left: {0}". The initializer
        /// uses indexer assignment, so a key written twice keeps its last texts instead of throwing
        /// when the type loads. T only ever picks index 0 or 1, so a third text in an entry would
        /// never be shown.
        /// </summary>
        private static readonly Dictionary<string, string[]> Table = new Dictionary<string, string[]>(StringComparer.Ordinal)
        {
            ["btn.change_key"] = new[] { "Change key", "キー変更" },
            ["btn.clear"] = new[] { "Clear", "クリア" },
            ["btn.copy"] = new[] { "Copy", "コピー" },
            ["btn.delete"] = new[] { "Delete", "削除" },
            ["btn.remove"] = new[] { "Remove", "外す" },
            ["btn.reset"] = new[] { "Reset", "リセット" },
            ["btn.wait_key_del"] = new[] { "Press a key (Del = clear)", "キーを入力（Delで解除）" },
            ["btn.wait_key_esc"] = new[] { "Press a key (Esc = cancel)", "キーを入力（Escで取消）" },
            ["cat.all"] = new[] { "All", "すべて" },
            ["cat.instant"] = new[] { "Instant", "即時" },
            ["cat.normal"] = new[] { "Normal", "通常" },
            ["cat.skeleton"] = new[] { "Skeleton", "スケルトン" },
            ["common.not_in_run"] = new[] { "Available after a run has started.", "ラン開始後に使用できます。" },
            ["common.unset"] = new[] { "(unset)", "（未設定）" },
            ["compat.autodetect"] = new[] { "Auto-skip patches that overlap other mods", "他MODと重なるパッチを自動で無効化" },
            ["compat.autodetect_tip"] = new[] { "Scans installed BepInEx plugins at startup and skips overlapping modules. Takes effect after restart.", "起動時に導入済みBepInExプラグインを走査し、重なるモジュールを無効化します。再起動後に反映。" },
            ["compat.card"] = new[] { "Compatibility", "互換性" },
            ["compat.none_skipped"] = new[] { "No module was skipped.", "無効化されたモジュールはありません。" },
            ["compat.restart_note"] = new[] { "Changes apply after restarting the game.", "変更はゲーム再起動後に反映されます。" },
            ["compat.skipped_item"] = new[] { "Skipped {0}: {1}", "無効化 {0}: {1}" },
            ["compat.summary"] = new[] { "Patched modules: {0} / Other plugins: {1} / Skipped: {2}", "適用モジュール: {0} / 他プラグイン: {1} / 無効化: {2}" },
            ["footer.block_off"] = new[] { "Game input: passing through", "ゲーム入力: 通過" },
            ["footer.block_on"] = new[] { "Game input: blocked", "ゲーム入力: ブロック中" },
            ["footer.god"] = new[] { "Game over disabled", "ゲームオーバー無効" },
            ["home.overview.card"] = new[] { "Overview", "概要" },
            ["home.overview.mode"] = new[] { "Display mode: {0}", "表示モード: {0}" },
            ["home.overview.pkg"] = new[] { "{0} v{1} ({2})", "{0} v{1}（{2}）" },
            ["home.overview.safe"] = new[] { "Leaderboard uploads are blocked while this mod is loaded.", "このMOD導入中はリーダーボードへの送信をブロックします。" },
            ["home.presets.card"] = new[] { "Presets", "プリセット" },
            ["lang.auto"] = new[] { "Auto", "自動" },
            ["lang.en"] = new[] { "EN", "EN" },
            ["lang.ja"] = new[] { "JA", "日本語" },
            ["lang.label"] = new[] { "Lang", "言語" },
            ["nav.home"] = new[] { "Home", "ホーム" },
            ["nav.home_desc"] = new[] { "Overview, presets, compatibility and menu settings", "概要・プリセット・互換性・メニュー設定" },
            ["nav.sandbox"] = new[] { "Sandbox", "サンドボックス" },
            ["nav.sandbox_desc"] = new[] { "Run-altering tools: charms, symbols, currency, shop and builds", "ランを変えるツール: チャーム・シンボル・通貨・ショップ・ビルド" },
            ["nav.title"] = new[] { "MENU", "メニュー" },
            ["p3.cap.btn_c100"] = new[] { "Coins 1e100", "コイン 1e100" },
            ["p3.cap.btn_c300"] = new[] { "Coins 1e300", "コイン 1e300" },
            ["p3.cap.btn_repair"] = new[] { "Check & repair currency", "通貨の点検・修復" },
            ["p3.cap.btn_t14"] = new[] { "Tickets 1e14", "チケット 1e14" },
            ["p3.cap.btn_tmax"] = new[] { "Tickets max", "チケット 最大" },
            ["p3.cap.card"] = new[] { "Currency caps", "通貨上限" },
            ["p3.cap.guard"] = new[] { "Overflow guard", "オーバーフロー防止" },
            ["p3.cap.guard_tip"] = new[] { "Clamps coins to 1e300 and tickets to 9e18 and resets NaN/Infinity. Takes effect after restart.", "コインを1e300、チケットを9e18に制限し、NaN/Infinityを戻します。再起動後に反映。" },
            ["p3.cap.repair_clean"] = new[] { "Currency is healthy; nothing to repair.", "通貨は正常です。修復不要。" },
            ["p3.cap.repair_fixed"] = new[] { "Repaired {0} currency value(s).", "{0}件の通貨値を修復しました。" },
            ["p3.cap.reset_toast"] = new[] { "Abnormal {0} reset to a safe value", "異常な{0}を安全な値に戻しました" },
            ["p3.cap.set_coins_ok"] = new[] { "Coins set to {0}", "コインを{0}に設定しました" },
            ["p3.cap.set_tickets_ok"] = new[] { "Tickets set to {0}", "チケットを{0}に設定しました" },
            ["p3.cap.types"] = new[] { "Coins: BigInteger up to 1e300 / Tickets: long up to 9e18", "コイン: 1e300までのBigInteger / チケット: 9e18までのlong" },
            ["p3.cap.unlock"] = new[] { "Unlock interest cap (up to 10,000%)", "金利上限を解放（最大10,000%）" },
            ["p3.cap.unlock_tip"] = new[] { "Raises the 100% interest cap to 10,000%. Takes effect after restart.", "金利上限100%を10,000%まで引き上げます。再起動後に反映。" },
            ["p3.door.shorten"] = new[] { "Shorten the post-door ending", "ドア後の演出を短縮" },
            ["p3.door.shorten_tip"] = new[] { "Runs the ending faster and raises walking speed in the ending area. Takes effect after restart.", "エンディングを早送りし、エンディングエリアの移動を速くします。再起動後に反映。" },
            ["p3.fun.card"] = new[] { "Fun", "おもしろ機能" },
            ["p3.fun.jump"] = new[] { "Jump with Space", "Spaceでジャンプ" },
            ["p3.fun.jump_pow"] = new[] { "Jump power", "ジャンプ力" },
            ["p3.fun.jump_tip"] = new[] { "A camera-only jump while roaming.", "移動中にカメラだけでジャンプします。" },
            ["p3.fun.lowgrav"] = new[] { "Low gravity", "低重力" },
            ["p3.fun.lowgrav_tip"] = new[] { "Slow, floaty fall; jumps can start in mid-air.", "ゆっくり落下し、空中でもジャンプできます。" },
            ["p3.global.hotkey"] = new[] { "Speed hotkey: {0}", "倍速ホットキー: {0}" },
            ["p3.global.label"] = new[] { "Game speed", "ゲーム速度" },
            ["p3.global.tip"] = new[] { "Speeds up the whole game clock (1x / 2x / 4x).", "ゲーム全体の時間を速めます（1x / 2x / 4x）。" },
            ["p3.global_speed_toast"] = new[] { "Game speed: {0}x", "ゲーム速度: {0}倍" },
            ["p3.move.card"] = new[] { "Movement", "移動" },
            ["p3.move.speed"] = new[] { "Walk speed", "歩行速度" },
            ["p3.move.speed_tip"] = new[] { "Multiplies the player's walking speed.", "プレイヤーの歩行速度を倍にします。" },
            ["p3.warp.btn"] = new[] { "Warp to the ending control point", "エンディング地点へワープ" },
            ["p3.warp.done"] = new[] { "Warped next to the control point.", "制御地点の手前へワープしました。" },
            ["p3.warp.not_ending"] = new[] { "Only in the ending area.", "エンディングエリアでのみ使用できます。" },
            ["p3.warp.not_found"] = new[] { "No control point found.", "制御地点が見つかりません。" },
            ["p3.warp.tip"] = new[] { "Moves the player 4.5 units in front of the ending's control point.", "エンディングの制御地点の4.5手前へ移動します。" },
            ["preset.comfort"] = new[] { "Comfort", "快適設定" },
            ["preset.comfort_applied"] = new[] { "Comfort preset applied: run-altering values reset.", "快適設定を適用: ランを変える値を初期化しました。" },
            ["preset.comfort_tip"] = new[] { "Resets cheats and fun options to their neutral values.", "チート・おもしろ設定を標準値に戻します。" },
            ["preset.label"] = new[] { "Preset:", "プリセット:" },
            ["preset.testing"] = new[] { "Testing", "テスト用" },
            ["preset.testing_applied"] = new[] { "Testing preset applied: free reroll, no game over, overflow guard.", "テスト用を適用: 無料リロール・ゲームオーバー無効・オーバーフロー防止。" },
            ["preset.testing_tip"] = new[] { "Turns on free reroll, no game over and the overflow guard.", "無料リロール・ゲームオーバー無効・オーバーフロー防止をONにします。" },
            ["safe.leaderboard_badge"] = new[] { "Highscore saves and leaderboard uploads are blocked, so sandbox runs never reach the rankings.", "ハイスコア保存とリーダーボード送信をブロックし、サンドボックスのランをランキングに載せません。" },
            ["sub.sbx.0"] = new[] { "Move & Caps", "移動・上限" },
            ["sub.sbx.1"] = new[] { "Charms", "チャーム" },
            ["sub.sbx.2"] = new[] { "Symbols & 666", "シンボル・666" },
            ["sub.sbx.3"] = new[] { "Currency", "通貨・進行" },
            ["sub.sbx.4"] = new[] { "Shop & Run", "ショップ・ラン" },
            ["sub.sbx.5"] = new[] { "Builds", "ビルド" },
            ["sym.bell"] = new[] { "Bell", "ベル" },
            ["sym.cherry"] = new[] { "Cherry", "チェリー" },
            ["sym.clover"] = new[] { "Clover", "クローバー" },
            ["sym.coins"] = new[] { "Coins", "コイン" },
            ["sym.diamond"] = new[] { "Diamond", "ダイヤ" },
            ["sym.lemon"] = new[] { "Lemon", "レモン" },
            ["sym.seven"] = new[] { "Seven", "セブン" },
            ["t1.ui.block"] = new[] { "Block game input while the menu is open", "メニュー表示中はゲーム入力をブロック" },
            ["t1.ui.block_tip"] = new[] { "Keeps clicks and keys from reaching the game while the menu is open.", "メニュー表示中のクリックやキーをゲームに渡しません。" },
            ["t1.ui.card"] = new[] { "Menu settings", "メニュー設定" },
            ["t1.ui.fontsize"] = new[] { "Font size ({0})", "文字サイズ（{0}）" },
            ["t1.ui.lang_row"] = new[] { "Language: {0}", "言語: {0}" },
            ["t1.ui.lang_tip"] = new[] { "Menu language. Auto follows the system language.", "メニューの言語。自動はシステム言語に従います。" },
            ["t1.ui.menukey"] = new[] { "Menu key: {0}", "メニューキー: {0}" },
            ["t1.ui.scale"] = new[] { "UI scale", "UI倍率" },
            ["t1.ui.wininfo"] = new[] { "Window: {0}, {1}  {2} x {3}", "ウィンドウ: {0}, {1}  {2} x {3}" },
            ["t1.ui.winreset"] = new[] { "Reset window", "ウィンドウを初期化" },
            ["t2.cards.card"] = new[] { "Memory cards", "メモリーカード" },
            ["t2.cards.clear2"] = new[] { "Clear 2nd", "2枚目を解除" },
            ["t2.cards.enable"] = new[] { "Pick two memory cards at run start", "ラン開始時にメモリーカードを2枚選ぶ" },
            ["t2.cards.enable_tip"] = new[] { "The second card adds its bonus to the first. Takes effect after restart.", "2枚目の効果を1枚目に加えます。再起動後に反映。" },
            ["t2.cards.info"] = new[] { "Main: {0} / 2nd: {1}", "メイン: {0} / 2枚目: {1}" },
            ["t2.debt.card"] = new[] { "Debt", "ノルマ" },
            ["t2.debt.mult"] = new[] { "Debt multiplier", "ノルマ倍率" },
            ["t2.debt.now"] = new[] { "Debt: {0} / Missing: {1}", "ノルマ: {0} / 不足: {1}" },
            ["t2.debt.tip"] = new[] { "Scales every deadline's debt (0.5x-2.0x).", "各期限のノルマを倍率で変えます（0.5x-2.0x）。" },
            ["t2.luck.act"] = new[] { "Activation luck", "発動運" },
            ["t2.luck.act_tip"] = new[] { "Multiplies the luck used for charm activations.", "チャーム発動の運を倍にします。" },
            ["t2.luck.base"] = new[] { "Base luck", "基本運" },
            ["t2.luck.base_tip"] = new[] { "Multiplies the run's base luck.", "ランの基本運を倍にします。" },
            ["t2.luck.card"] = new[] { "Luck", "運" },
            ["t2.luck.store"] = new[] { "Store luck", "ショップ運" },
            ["t2.luck.store_tip"] = new[] { "Multiplies the luck used for shop offers.", "ショップ品揃えの運を倍にします。" },
            ["t2.phone.search"] = new[] { "Search", "検索" },
            ["t2.seed.card"] = new[] { "Seed", "シード値" },
            ["t2.seed.input"] = new[] { "Locked seed", "固定シード" },
            ["t2.seed.lock"] = new[] { "Lock new runs to this seed", "新しいランをこのシードに固定" },
            ["t2.seed.lock_tip"] = new[] { "A number is used as it is; other text is hashed to a number.", "数値はそのまま、文字列は数値に変換して使います。" },
            ["t2.seed.now"] = new[] { "Current seed: {0}", "現在のシード: {0}" },
            ["t2.seed.parsed"] = new[] { "Next run's seed: {0}", "次のランのシード: {0}" },
            ["t2.seed.set_cur"] = new[] { "Lock current", "現在値で固定" },
            ["t2.shop.card"] = new[] { "Shop", "ショップ" },
            ["t2.shop.first_free"] = new[] { "One free item in the first shop", "最初のショップで1個無料" },
            ["t2.shop.first_free_tip"] = new[] { "The first item bought in each run's first shop costs nothing. Takes effect after restart.", "各ランの最初のショップで最初に買う1個が無料。再起動後に反映。" },
            ["t2.shop.first_state_off"] = new[] { "Free item: used or not available", "無料枠: 使用済み・対象外" },
            ["t2.shop.first_state_on"] = new[] { "Free item: available", "無料枠: 利用可能" },
            ["t2.shop.free_reroll"] = new[] { "Free shop restock", "ショップのリロール無料" },
            ["t2.shop.free_reroll_tip"] = new[] { "Restocking the shop costs 0 coins. Takes effect after restart.", "ショップのリロールが0コインに。再起動後に反映。" },
            ["t2.slots.card"] = new[] { "Charm slots", "チャーム枠" },
            ["t2.slots.info"] = new[] { "Max: {0} / Equipped: {1} / Offset: {2}", "最大: {0} / 装備中: {1} / 補正: {2}" },
            ["t2.slots.tip"] = new[] { "Adds to the number of charms you can equip (total 1-50).", "装備できるチャーム数を増減します（合計1-50）。" },
            ["t3.666.armed"] = new[] { "ARMED", "予約中" },
            ["t3.666.cancel_btn"] = new[] { "Cancel forced 666", "666予約を取消" },
            ["t3.666.card"] = new[] { "666", "666" },
            ["t3.666.disable"] = new[] { "Disable 666", "666を無効化" },
            ["t3.666.disable_tip"] = new[] { "Sets the 666 chance to 0%. Takes effect after restart.", "666の確率を0%にします。再起動後に反映。" },
            ["t3.666.force_btn"] = new[] { "Force 666 next spin", "次のスピンで666" },
            ["t3.666.force_tip"] = new[] { "The next spin shows 666 once.", "次のスピンで一度だけ666を出します。" },
            ["t3.666.idle"] = new[] { "idle", "なし" },
            ["t3.666.next_label"] = new[] { "Forced 666: {0}", "666予約: {0}" },
            ["t3.build.empty"] = new[] { "No saved builds.", "保存済みビルドはありません。" },
            ["t3.build.equipped"] = new[] { "Equipped normal charms: {0}", "装備中の通常チャーム: {0}" },
            ["t3.build.list_card"] = new[] { "Saved builds ({0})", "保存済みビルド（{0}）" },
            ["t3.build.load_btn"] = new[] { "Load", "読込" },
            ["t3.build.load_tip"] = new[] { "Unequips every normal charm, then equips the saved ones.", "通常チャームを全て外してから保存内容を装備します。" },
            ["t3.build.name"] = new[] { "Build name", "ビルド名" },
            ["t3.build.save_btn"] = new[] { "Save build", "ビルド保存" },
            ["t3.build.save_card"] = new[] { "Save build", "ビルド保存" },
            ["t3.build.save_tip"] = new[] { "Saves the equipped normal charms and their modifiers.", "装備中の通常チャームと修飾子を保存します。" },
            ["t3.charm.card"] = new[] { "Charms", "チャーム" },
            ["t3.charm.give"] = new[] { "Give", "付与" },
            ["t3.charm.give_tip"] = new[] { "Gives the charm now, past the slot limit.", "枠の上限を超えて今すぐ付与します。" },
            ["t3.charm.no_match"] = new[] { "No charm matches.", "該当するチャームはありません。" },
            ["t3.charm.owned_tag"] = new[] { " (owned)", "（所持）" },
            ["t3.charm.reserve"] = new[] { "Reserve", "予約" },
            ["t3.charm.reserve_tip"] = new[] { "Puts the charm in the shop at the next restock.", "次の入荷でショップに並べます。" },
            ["t3.charm.reserved_tag"] = new[] { " (reserved)", "（予約中）" },
            ["t3.charm.trigger"] = new[] { "Trigger", "発動" },
            ["t3.cur.card"] = new[] { "Coins & tickets", "コイン・チケット" },
            ["t3.cur.coin_add"] = new[] { "Add coins", "コイン追加" },
            ["t3.cur.coin_lbl"] = new[] { "Coins to add", "追加コイン" },
            ["t3.cur.coin_tip"] = new[] { "Adds the typed whole number of coins.", "入力した整数のコインを追加します。" },
            ["t3.cur.now"] = new[] { "Coins: {0} / Tickets: {1}", "コイン: {0} / チケット: {1}" },
            ["t3.cur.ticket_add"] = new[] { "Add tickets", "チケット追加" },
            ["t3.cur.ticket_lbl"] = new[] { "Tickets to add", "追加チケット" },
            ["t3.cur.ticket_tip"] = new[] { "Adds the typed whole number of tickets.", "入力した整数のチケットを追加します。" },
            ["t3.god.card"] = new[] { "Survival", "サバイバル" },
            ["t3.god.enable"] = new[] { "Disable game over", "ゲームオーバー無効化" },
            ["t3.god.enable_tip"] = new[] { "An unpaid debt does not end the run; a round is added when none is left. Takes effect after restart.", "ノルマ未達でもランが続き、残りラウンドが無ければ追加します。再起動後に反映。" },
            ["t3.owned.card"] = new[] { "Owned charms", "所持チャーム" },
            ["t3.owned.empty"] = new[] { "No charms owned.", "所持チャームはありません。" },
            ["t3.owned.remove_all"] = new[] { "Remove all equipped", "装備を全て外す" },
            ["t3.owned.remove_all_tip"] = new[] { "Removes every equipped normal charm.", "装備中の通常チャームを全て外します。" },
            ["t3.prog.card"] = new[] { "Progress", "進行" },
            ["t3.prog.clear_debt"] = new[] { "Clear debt now ({0})", "ノルマを即時達成（{0}）" },
            ["t3.prog.clear_debt_idle"] = new[] { "Clear debt now", "ノルマを即時達成" },
            ["t3.prog.clear_debt_tip"] = new[] { "Deposits the missing amount for free.", "不足額を無料で入金します。" },
            ["t3.prog.nocd"] = new[] { "Red button without cooldown", "赤ボタンのクールダウン撤廃" },
            ["t3.prog.nocd_tip"] = new[] { "Charges are never used up. Takes effect after restart.", "チャージを消費しません。再起動後に反映。" },
            ["t3.prog.recharge"] = new[] { "Recharge", "再チャージ" },
            ["t3.prog.rounds"] = new[] { "Rounds left: {0}", "残りラウンド: {0}" },
            ["t3.prog.spins"] = new[] { "Spins left: {0}", "残りスピン: {0}" },
            ["t3.queue.card"] = new[] { "Shop reservations ({0})", "ショップ予約（{0}）" },
            ["t3.queue.clear"] = new[] { "Clear queue", "予約をクリア" },
            ["t3.queue.empty"] = new[] { "No reservations.", "予約はありません。" },
            ["t3.queue.restock"] = new[] { "Restock shop now", "今すぐ入荷" },
            ["t3.queue.restock_tip"] = new[] { "Restocks the shop at once; reserved charms come first.", "ショップを即時入荷し、予約チャームを優先します。" },
            ["t3.sym.card"] = new[] { "Symbol chances", "シンボル出現率" },
            ["t3.sym.hundred_tip"] = new[] { "Only this symbol appears.", "このシンボルだけを出します。" },
            ["t3.sym.reset"] = new[] { "Reset all symbol chances", "全シンボルの出現率を戻す" },
            ["t3.sym.zero_tip"] = new[] { "This symbol never appears.", "このシンボルを出しません。" },
            ["t3.msg.unknown_charm"] = new[] { "Unknown charm: {0}", "不明なチャーム: {0}" },
            ["t3.msg.already_owned"] = new[] { "{0} is already owned.", "{0}は所持済みです。" },
            ["t3.msg.give_failed"] = new[] { "{0} could not be given (no free slot).", "{0}を付与できません（空きなし）。" },
            ["t3.msg.given"] = new[] { "Gave {0}.", "{0}を付与しました。" },
            ["t3.msg.triggered"] = new[] { "Triggered {0}.", "{0}を発動しました。" },
            ["t3.msg.not_owned"] = new[] { "{0} is not owned.", "{0}は所持していません。" },
            ["t3.msg.removed"] = new[] { "Removed {0}.", "{0}を外しました。" },
            ["t3.msg.removed_all"] = new[] { "Removed {0} equipped charm(s).", "装備チャームを{0}個外しました。" },
            ["t3.msg.already_reserved"] = new[] { "{0} is already reserved.", "{0}は予約済みです。" },
            ["t3.msg.reserved"] = new[] { "Reserved {0} ({1} in queue).", "{0}を予約しました（{1}件）。" },
            ["t3.msg.restocked"] = new[] { "Shop restocked.", "ショップを入荷しました。" },
            ["t3.msg.sym_weight"] = new[] { "{0} weight: {1}", "{0}の重み: {1}" },
            ["t3.msg.sym_zero_on"] = new[] { "{0}: forced to 0%", "{0}: 0%に固定" },
            ["t3.msg.sym_zero_off"] = new[] { "{0}: 0% released", "{0}: 0%固定を解除" },
            ["t3.msg.sym_hundred_on"] = new[] { "{0}: forced to 100%", "{0}: 100%に固定" },
            ["t3.msg.sym_hundred_off"] = new[] { "{0}: 100% released", "{0}: 100%固定を解除" },
            ["t3.msg.sym_reset"] = new[] { "All symbol chances reset.", "全シンボルの出現率を戻しました。" },
            ["t3.msg.coins_added"] = new[] { "Added {0} coins (now {1}).", "コインを{0}追加しました（現在{1}）。" },
            ["t3.msg.tickets_added"] = new[] { "Added {0} tickets (now {1}).", "チケットを{0}追加しました（現在{1}）。" },
            ["t3.msg.bad_number"] = new[] { "Not a whole number: \"{0}\"", "整数ではありません: 「{0}」" },
            ["t3.msg.spins_added"] = new[] { "Added {0} spin(s) (now {1}).", "スピンを{0}追加しました（現在{1}）。" },
            ["t3.msg.rounds_added"] = new[] { "Added {0} round(s) (now {1}).", "ラウンドを{0}追加しました（現在{1}）。" },
            ["t3.msg.no_debt"] = new[] { "The debt is already met.", "ノルマは達成済みです。" },
            ["t3.msg.debt_cleared"] = new[] { "Deposited {0}: debt met.", "{0}を入金し、ノルマを達成しました。" },
            ["t3.msg.recharged"] = new[] { "Red button charges recharged.", "赤ボタンを再チャージしました。" },
            ["t3.msg.god_restart"] = new[] { "Disable game over takes effect after restart.", "ゲームオーバー無効化は再起動後に反映されます。" },
            ["tooltip.default"] = new[] { "Point at a control to see what it does.", "項目にカーソルを合わせると説明が表示されます。" },
            ["win.edition_badge"] = new[] { "{0} edition", "{0}版" },
            ["win.hotkey_badge"] = new[] { "Toggle: {0}", "開閉: {0}" },
            ["win.hotkey_wait"] = new[] { "Press a key...", "キーを入力..." },
            ["win.mode_compact"] = new[] { "Compact window", "コンパクト表示" },
            ["win.mode_full"] = new[] { "Full screen", "全画面表示" },
            ["win.mode_tip"] = new[] { "Switches between the full-screen overlay and a compact window.", "全画面表示とコンパクト表示を切り替えます。" },
            ["win.subtitle"] = new[] { "All-in-one sandbox tools", "オールインワン・サンドボックス" },
        };
    }
}

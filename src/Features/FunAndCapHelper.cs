/*
 * Static helpers for debug actions. They cycle a speed level stored in config through 1, 2 and 4,
 * set coins and tickets to bounded values, check the currency fields and repair out-of-range ones,
 * and move the player near an ending-area object. Coins are bounded with BigInteger up to 10^300
 * and tickets by a long cap, and float values are checked for NaN and Infinity. Actions that
 * change run data check that a run is active first, return localized messages, and refresh the
 * coin text and the ATM strings after writing.
 */
using System;
using System.Numerics;
using CloverPitAllInOne.UI;
using UnityEngine;

namespace CloverPitAllInOne.Features
{
    /// <summary>
    /// 共通ヘルパー。進行不能・データ破損を防ぐため
    /// 通貨の数値境界防御（CurrencyGuard）を敷く。
    /// 値は BigInteger、表示は ToStringSmart、浮動小数点は NaN/Infinity を除去。
    /// </summary>
    public static class FunAndCapHelper
    {
        /// <summary>
        /// Counts SanitizeFloat resets since load. Nothing shown resets it.
        /// </summary>
        public static int AbnormalResetsTriggered { get; private set; } = 0;

        // -------------------------
        // ゲーム速度フリップ倍率（1x / 2x / 4x）
        // -------------------------
        public static int GetGlobalSpeedMultiplier()
        {
            // Maps the stored level to a multiplier: null gives 1, 4 or more gives 4, 2 or 3 gives
            // 2, and anything lower gives 1.
            if (Config.ModConfig.GlobalSpeedLevel == null) { return 1; }
            int lvl = Config.ModConfig.GlobalSpeedLevel.Value;
            if (lvl >= 4) { return 4; }
            if (lvl >= 2) { return 2; }
            return 1;
        }

        public static void CycleGlobalSpeed()
        {
            if (Config.ModConfig.GlobalSpeedLevel == null) { return; }

            // Cycles from the mapped multiplier, not the raw value. A stored 3 maps to 2, so the
            // next value is 4.
            int current = GetGlobalSpeedMultiplier();
            int next = 1;
            if (current == 1) { next = 2; }
            else if (current == 2) { next = 4; }
            else { next = 1; }

            Config.ModConfig.GlobalSpeedLevel.Value = next;
            // The toast shows the new multiplier.
            RuntimeController.ShowToast(Localization.F("p3.global_speed_toast", next), 2f);
        }

        // -------------------------
        // 入力バリデーション用の安全値定数・クランプ
        // -------------------------
        // 10^300
        public static readonly BigInteger SafeMaxCoins = BigInteger.Pow(10, 300);
        /// <summary>
        /// Kept under long.MaxValue, which is about 9.22e18, so ClampSafeTickets can always cast
        /// its result to long.
        /// </summary>
        public const long SafeMaxTickets = 9000000000000000000L;
        public const float SafeMaxUnlockedInterestRate = 10000f;

        public static BigInteger ClampSafeCoins(BigInteger value)
        {
            // Negative values become zero and values above 10^300 become exactly 10^300.
            if (value < BigInteger.Zero) { return BigInteger.Zero; }
            if (value > SafeMaxCoins) { return SafeMaxCoins; }
            return value;
        }

        public static long ClampSafeTickets(BigInteger value)
        {
            if (value < BigInteger.Zero) { return 0L; }
            if (value > SafeMaxTickets) { return SafeMaxTickets; }
            // The cast can't overflow because the value was already bounded to the range 0 to
            // SafeMaxTickets.
            return (long)value;
        }

        // NaN・Infinity は安全なデフォルトに戻しトーストを出し、それ以外は範囲内にクランプする
        public static float SanitizeFloat(float val, float fallback, float min, float max, string label)
        {
            // NaN or Infinity returns the fallback unclamped, after a log entry, a toast and a
            // count. Finite values are clamped, for example 15 with bounds 0 to 10 gives 10.
            if (float.IsNaN(val) || float.IsInfinity(val))
            {
                AbnormalResetsTriggered++;
                Plugin.Log?.LogWarning(string.Format(
                    "[CurrencyGuard] Abnormal float detected on {0} ({1}); auto-reset to {2}.", label, val, fallback));
                RuntimeController.ShowToast(Localization.F("p3.cap.reset_toast", label), 3f);
                return fallback;
            }
            return Mathf.Clamp(val, min, max);
        }

        // -------------------------
        // アクション
        // -------------------------
        public static string SetMaxSafeCoins(int exponent)
        {
            if (!HeavyCheatHelper.IsInRun())
            {
                return Localization.T("common.not_in_run");
            }

            // The exponent is clamped, so 0 gives 10^1 and 500 gives 10^300. Coins are always set
            // to an exact power of ten.
            int safeExp = Mathf.Clamp(exponent, 1, 300);
            BigInteger target = BigInteger.Pow(10, safeExp);
            if (target > SafeMaxCoins) { target = SafeMaxCoins; }

            GameplayData.CoinsSet(target);
            GeneralUiScript.CoinsTextInstantUpdate();
            if (ATMScript.instance != null)
            {
                ATMScript.instance.UpdateStrings(true);
            }

            return Localization.F("p3.cap.set_coins_ok", string.Format("1e+{0}", safeExp));
        }

        public static string SetMaxSafeTickets(long amount)
        {
            if (!HeavyCheatHelper.IsInRun())
            {
                return Localization.T("common.not_in_run");
            }

            // Clamped to the range 0 to SafeMaxTickets, for example -5 gives 0.
            long safe = Math.Max(0L, Math.Min(amount, SafeMaxTickets));
            GameplayData.CloverTicketsSet(safe);
            return Localization.F("p3.cap.set_tickets_ok", ((BigInteger)safe).ToStringSmart());
        }

        public static string RunCurrencySanityCheckAndRepair()
        {
            if (!HeavyCheatHelper.IsInRun())
            {
                return Localization.T("common.not_in_run");
            }

            // Counts the fields that were rewritten, at most 4.
            int repaired = 0;

            // 所持金
            BigInteger coins = GameplayData.CoinsGet();
            if (coins < BigInteger.Zero || coins > SafeMaxCoins)
            {
                GameplayData.CoinsSet(ClampSafeCoins(coins));
                repaired++;
            }

            // ATM貯金
            BigInteger deposit = GameplayData.DepositGet();
            if (deposit < BigInteger.Zero || deposit > SafeMaxCoins)
            {
                GameplayData.DepositSet(ClampSafeCoins(deposit));
                repaired++;
            }

            // クローバーチケット
            long ticketsLong = GameplayData.CloverTicketsGet();
            // The tickets are already a long, so the upper check catches values between the cap
            // and long.MaxValue. The long is widened to BigInteger for ClampSafeTickets.
            if (ticketsLong < 0L || ticketsLong > SafeMaxTickets)
            {
                GameplayData.CloverTicketsSet(ClampSafeTickets(ticketsLong));
                repaired++;
            }

            // 金利
            float interest = GameplayData.InterestRateGet();
            // Only NaN, infinite or negative rates are reset to 7. Large finite rates are left
            // unchanged, unlike the clamping done by SanitizeFloat.
            if (float.IsNaN(interest) || float.IsInfinity(interest) || interest < 0f)
            {
                GameplayData.InterestRateSet(7f);
                repaired++;
            }

            // UI同期
            GeneralUiScript.CoinsTextInstantUpdate();
            if (ATMScript.instance != null)
            {
                ATMScript.instance.UpdateStrings(true);
            }

            if (repaired <= 0)
            {
                return Localization.T("p3.cap.repair_clean");
            }
            return Localization.F("p3.cap.repair_fixed", repaired);
        }

        // -------------------------
        // エンディングエリアの制御地点へのデバッグ用ワープ
        // -------------------------
        public static string WarpToPostDoorControlPoint()
        {
            // Uses the player instance as its run check instead of IsInRun.
            if (PlayerScript.instanceP1 == null)
            {
                return Localization.T("common.not_in_run");
            }

            if (!GameplayMaster.EndingFreeRoaming || EndingAreaScript.instance == null)
            {
                return Localization.T("p3.warp.not_ending");
            }

            EndingAreaScript ea = EndingAreaScript.instance;
            Transform target = null;
            // Target order: the plancia object if active, otherwise the slot object if active,
            // otherwise the lift transform whether or not it is active.
            if (ea.planciaObj != null && ea.planciaObj.activeSelf)
            {
                target = ea.planciaObj.transform;
            }
            else if (ea.slotObj != null && ea.slotObj.activeSelf)
            {
                target = ea.slotObj.transform;
            }
            else if (ea.liftTr != null)
            {
                target = ea.liftTr;
            }

            if (target == null)
            {
                return Localization.T("p3.warp.not_found");
            }

            // The reference point is the spawn point if there is one, otherwise the player's
            // current position.
            Vector3 currentPos = ea.spawnPoint != null ? ea.spawnPoint.position : PlayerScript.instanceP1.transform.position;
            Vector3 dirToPlayer = currentPos - target.position;
            dirToPlayer.y = 0f;

            // The horizontal direction from the target toward the reference point. If that is near
            // zero (squared length 0.01 or less), the target's backward direction is used, and
            // Vector3.back if that is also vertical.
            Vector3 dir = (dirToPlayer.sqrMagnitude > 0.01f) ? dirToPlayer.normalized : -target.forward;
            dir.y = 0f;
            if (dir.sqrMagnitude < 0.01f)
            {
                dir = Vector3.back;
            }
            dir.Normalize();

            // The player is placed 4.5 units from the target along that direction, at the
            // reference point's height rather than the target's.
            Vector3 safePos = target.position + dir * 4.5f; // 目標の手前に安全距離を取る
            safePos.y = currentPos.y;

            PlayerScript.instanceP1.transform.position = safePos;
            Rigidbody rb = PlayerScript.instanceP1.GetComponent<Rigidbody>();
            if (rb != null)
            {
                // Clearing the velocity stops any movement from before the warp carrying over.
                rb.linearVelocity = Vector3.zero;
            }

            if (CameraController.instance != null && CameraController.instance.freeCamTransform != null)
            {
                // The free camera is placed 6 units above the new position and turned only in yaw
                // to face the target. The check skips turning when the target is directly above or
                // below.
                CameraController.instance.freeCamTransform.position = safePos + new Vector3(0f, 6f, 0f);

                Vector3 lookDir = target.position - safePos;
                lookDir.y = 0f;
                if (lookDir.sqrMagnitude > 0.01f)
                {
                    float yaw = Quaternion.LookRotation(lookDir.normalized, Vector3.up).eulerAngles.y;
                    CameraController.SetFreeCameraRotation(new Vector3(0f, yaw, 0f));
                }
            }

            return Localization.T("p3.warp.done");
        }
    }
}

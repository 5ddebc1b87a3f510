/*
 * Adds faster walking and a camera-only jump for the first player. The PlayerScript.Update postfix
 * scales the rigidbody's horizontal velocity and steps a virtual jump height and velocity held in
 * static fields. The CameraController.Update prefix lifts the free camera by that height above a
 * captured base Y. The jump never changes the rigidbody's vertical velocity, which is written back
 * unchanged, and leaving the roaming state clears the jump and makes the camera recapture its
 * base.
 */
using System;
using CloverPitAllInOne.Config;
using CloverPitAllInOne.UI;
using HarmonyLib;
using Panik;
using UnityEngine;

namespace CloverPitAllInOne.Patches;

internal static class PlayerMoveAndFunPatches
{
    private static readonly AccessTools.FieldRef<PlayerScript, Rigidbody> PlayerRbRef = AccessTools.FieldRefAccess<PlayerScript, Rigidbody>("rb");
    
    /// <summary>
    /// Shared between the two patches: the postfix writes jump height and velocity, the camera
    /// prefix reads the height and owns the base Y, and either side can force a recapture by
    /// clearing _hasBaseCamY.
    /// </summary>
    private static float _baseCamY = 0f;
    private static bool _hasBaseCamY = false;
    private static float _virtualJumpHeight = 0f;
    private static float _virtualJumpVel = 0f;
    private static float _jumpCooldown = 0f;

    /// <summary>
    /// Forces a recapture of the base Y. A camera still lifted by a jump is first put back on its
    /// base, so the lift doesn't become part of the next base.
    /// </summary>
    private static void DropCameraBase()
    {
        if (_hasBaseCamY && _virtualJumpHeight > 0f && CameraController.instance != null && CameraController.instance.freeCamTransform != null)
        {
            Vector3 pos = CameraController.instance.freeCamTransform.position;
            pos.y = _baseCamY;
            CameraController.instance.freeCamTransform.position = pos;
        }
        _hasBaseCamY = false;
    }

    [HarmonyPatch(typeof(PlayerScript), "Update")]
    internal static class PlayerMovementAndFunPatch
    {
        private static void Postfix(PlayerScript __instance)
        {
            try
            {
                // Only player index 0 is handled, so the shared jump state belongs to one player.
                if (__instance == null || __instance.playerIndex != 0)
                {
                    return;
                }

                Rigidbody rb = PlayerRbRef(__instance);
                if (rb == null)
                {
                    return;
                }

                // Movement changes apply only while roaming or during EndingFreeRoaming, with no
                // powerup animation, memory pack deal or camera debug active.
                bool inGame = Tick.IsGameRunning &&
                              PlatformMaster.IsInitialized() &&
                              (GameplayMaster.GetGamePhase() == GameplayMaster.GamePhase.Roaming || 
                               GameplayMaster.EndingFreeRoaming) &&
                              !PowerupTriggerAnimController.HasAnimations() &&
                              !MemoryPackDealUI.IsDealRunnning() &&
                              !CameraDebug.IsEnabled();

                if (!inGame)
                {
                    // Clearing the base flag makes the camera capture a fresh base Y on the next
                    // roaming frame instead of offsetting from a stale one.
                    DropCameraBase();
                    _virtualJumpHeight = 0f;
                    _virtualJumpVel = 0f;
                    return;
                }

                float moveMult = ModConfig.MoveSpeedMultiplier != null ? 
                    Mathf.Clamp(ModConfig.MoveSpeedMultiplier.Value, 1f, 5f) : 1f;

                // During EndingFreeRoaming with the ending shortcut on, speed is raised to at
                // least 2.5; a higher configured value is kept.
                if (GameplayMaster.EndingFreeRoaming && 
                    ModConfig.ShortenPostDoorEnding != null && 
                    ModConfig.ShortenPostDoorEnding.Value &&
                    moveMult < 2.5f)
                {
                    moveMult = 2.5f;
                }

                Vector3 currentVel = rb.linearVelocity;

                if (moveMult > 1.01f)
                {
                    Vector3 horizontalVel = new Vector3(currentVel.x, 0f, currentVel.z);
                    // Near-still bodies are skipped. The cap is 6 times the multiplier, or 12
                    // times during the ending: at multiplier 2 in normal roaming, a speed of 4
                    // becomes 8, under the cap of 12, while 7 becomes 14 and is clamped to 12.
                    if (horizontalVel.sqrMagnitude > 0.001f)
                    {
                        float baseMaxLimit = GameplayMaster.EndingFreeRoaming ? 12f : 6f;
                        horizontalVel = horizontalVel * moveMult;
                        horizontalVel = Vector3.ClampMagnitude(horizontalVel, baseMaxLimit * moveMult);

                        currentVel.x = horizontalVel.x;
                        currentVel.z = horizontalVel.z;
                    }
                }

                bool funJumpEnabled = ModConfig.FunJumpEnabled != null && ModConfig.FunJumpEnabled.Value;
                bool lowGravEnabled = ModConfig.LowGravityEnabled != null && ModConfig.LowGravityEnabled.Value;

                if (funJumpEnabled || lowGravEnabled)
                {
                    _jumpCooldown = Mathf.Max(0f, _jumpCooldown - Time.unscaledDeltaTime);

                    if (funJumpEnabled && !ModMenuUI.IsOpen && !DialogueScript.IsEnabled() && 
                        !MainMenuScript.IsEnabled() && !PhoneUiScript.IsEnabled() && 
                        !DeckBoxUI.IsEnabled() && !ConsolePrompt.ConsoleIsEnabled())
                    {
                        // A new jump needs the cooldown spent and the height at most 0.08, near
                        // the ground. Low gravity drops the height test, so jumps can start in
                        // mid-air.
                        if (Input.GetKeyDown(KeyCode.Space) && _jumpCooldown <= 0f && 
                            (_virtualJumpHeight <= 0.08f || lowGravEnabled))
                        {
                            // Launch speed is 8.5 times the multiplier clamped to 1–3, or 1.5 when
                            // the entry is missing, so a multiplier of 2 gives 17.
                            float jumpMult = ModConfig.FunJumpMultiplier != null ? 
                                Mathf.Clamp(ModConfig.FunJumpMultiplier.Value, 1.0f, 3.0f) : 1.5f;
                            _virtualJumpVel = 8.5f * jumpMult;
                            _jumpCooldown = 0.18f;
                        }
                    }

                    if (_virtualJumpHeight > 0f || _virtualJumpVel > 0f)
                    {
                        // Explicit Euler step with dt capped at 0.05, so a long frame can't move
                        // the jump far. With gravity 22 and launch speed 8.5, the peak is about
                        // 8.5²/(2·22) ≈ 1.6.
                        float dt = Mathf.Min(Time.unscaledDeltaTime, 0.05f);
                        float gravity = lowGravEnabled ? 5.2f : 22f;

                        _virtualJumpVel -= gravity * dt;
                        _virtualJumpHeight += _virtualJumpVel * dt;

                        float maxHeight = GameplayMaster.EndingFreeRoaming ? 22.0f : 5.5f;
                        // Height is capped at 5.5, or 22 during the ending, and upward speed is
                        // zeroed there so the jump falls back from the cap.
                        if (_virtualJumpHeight > maxHeight)
                        {
                            _virtualJumpHeight = maxHeight;
                            if (_virtualJumpVel > 0f) _virtualJumpVel = 0f;
                        }

                        if (_virtualJumpHeight <= 0f)
                        {
                            _virtualJumpHeight = 0f;
                            _virtualJumpVel = 0f;
                        }
                    }
                }
                else
                {
                    DropCameraBase();
                    _virtualJumpHeight = 0f;
                    _virtualJumpVel = 0f;
                }

                rb.linearVelocity = currentVel;
            }
            catch (Exception ex)
            {
                Plugin.Log?.LogError($"[PlayerMoveAndFun] Update: {ex}");
            }
        }
    }

    [HarmonyPatch(typeof(CameraController), "Update")]
    internal static class CameraFunJumpHeightPatch
    {
        private static void Prefix()
        {
            try
            {
                if (CameraController.instance == null || CameraController.instance.freeCamTransform == null)
                {
                    return;
                }

                // Only the free camera is offset; any other position kind drops the base so it is
                // recaptured.
                if (CameraController.GetPositionKind() != CameraController.PositionKind.FreeCamera)
                {
                    DropCameraBase();
                    return;
                }

                if (!_hasBaseCamY)
                {
                    _baseCamY = CameraController.instance.freeCamTransform.position.y;
                    _hasBaseCamY = true;
                    return;
                }

                bool jumpOrLowGravity = (ModConfig.FunJumpEnabled != null && ModConfig.FunJumpEnabled.Value) ||
                                        (ModConfig.LowGravityEnabled != null && ModConfig.LowGravityEnabled.Value);

                // While either option is on, Y is pinned to base plus jump height. Otherwise the
                // base follows the camera each frame, so the next jump starts from its current Y.
                if (_virtualJumpHeight > 0.0001f || jumpOrLowGravity)
                {
                    Vector3 pos = CameraController.instance.freeCamTransform.position;
                    pos.y = _baseCamY + _virtualJumpHeight;
                    CameraController.instance.freeCamTransform.position = pos;
                }
                else
                {
                    _baseCamY = CameraController.instance.freeCamTransform.position.y;
                }
            }
            catch (Exception ex)
            {
                Plugin.Log?.LogError($"[PlayerMoveAndFun] CameraJump: {ex}");
            }
        }
    }
}

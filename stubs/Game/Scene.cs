/*
 * Stand-in for the game's engine layer and scene scripts: the Panik clock, controls, sound and
 * saved data, the player and camera, the coin and ticket UI, the console prompt, the seed menu,
 * the menus that pause play, and the highscore and leaderboard upload path down to the platform's
 * stats service.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Panik
{
    /// <summary>The game clock: Routine sets this frame's step, which Update adds to the game time.</summary>
    public class Tick : MonoBehaviour
    {
        private static float _time;
        public static bool IsGameRunning = true;
        public static float GameTime { get; private set; }

        private static void Routine() => _time = UnityEngine.Time.deltaTime;

        private void Update()
        {
            Routine();
            GameTime += _time;
        }
    }

    public static class Controls
    {
        public enum PlayerAction { Spin, Interact }

        public static bool ActionButton_PressedGet(int playerIndex, PlayerAction action) =>
            Input.GetKeyDown(action == PlayerAction.Spin ? KeyCode.Return : KeyCode.E);
    }

    public static class Sound
    {
        public static string LastPlayed = "";
        public static void Play(string name, float volume, float pitch) => LastPlayed = name;
    }

    public static class CameraGame
    {
        public static float LastShake;
        public static void Shake(float amount) => LastShake = amount;
    }

    public class Data
    {
        public static Data game { get; } = new Data();
        public int DesiredFoilLevelGet(RunModifierScript.Identifier id) => 0;
        public int RunModifier_FoilLevel_Get(RunModifierScript.Identifier id) => 0;
        /// <summary>Every memory card is owned once.</summary>
        public int RunModifier_OwnedCount_Get(RunModifierScript.Identifier id) => 1;
    }
}

/// <summary>The first player: held W/A/S/D keys set the walking velocity, which LateUpdate applies.</summary>
public class PlayerScript : MonoBehaviour
{
    public const float WalkSpeed = 4f;
    public static PlayerScript instanceP1;
    public int playerIndex;
    private Rigidbody rb;

    private void Awake()
    {
        instanceP1 = this;
        rb = gameObject.GetComponent<Rigidbody>() ?? gameObject.AddComponent<Rigidbody>();
    }

    private void Update()
    {
        float x = (Input.GetKey(KeyCode.D) ? 1f : 0f) - (Input.GetKey(KeyCode.A) ? 1f : 0f);
        float z = (Input.GetKey(KeyCode.W) ? 1f : 0f) - (Input.GetKey(KeyCode.S) ? 1f : 0f);
        rb.linearVelocity = new Vector3(x * WalkSpeed, rb.linearVelocity.y, z * WalkSpeed);
    }

    private void LateUpdate() => transform.position = transform.position + rb.linearVelocity * UnityEngine.Time.deltaTime;
}

public class CameraController : MonoBehaviour
{
    public enum PositionKind { FreeCamera, SlotMachine }

    public static CameraController instance;
    public Transform freeCamTransform;

    private void Awake()
    {
        instance = this;
        freeCamTransform = new GameObject("FreeCamera").transform;
        freeCamTransform.position = new Vector3(0f, 1.6f, 0f);
    }

    public static PositionKind GetPositionKind() =>
        GameplayMaster.GetGamePhase() == GameplayMaster.GamePhase.Roaming || GameplayMaster.EndingFreeRoaming ? PositionKind.FreeCamera : PositionKind.SlotMachine;

    public static void SetFreeCameraRotation(Vector3 euler) => instance.freeCamTransform.eulerAngles = euler;

    private void Update() { }
}

/// <summary>The coin and ticket counters; the ticket counter steps toward the real count each frame.</summary>
public class GeneralUiScript : MonoBehaviour
{
    private long ticketsOld;
    private TextMeshProUGUI textTickets = new TextMeshProUGUI();
    private static TextMeshProUGUI textCoins = new TextMeshProUGUI();

    public static string CoinsText => textCoins.text;
    public string TicketsText => textTickets.text;

    public static void CoinsTextInstantUpdate() => textCoins.text = GameplayData.CoinsGet().ToStringSmart();

    private void Update()
    {
        if (GameplayData.Instance == null) return;
        long target = GameplayData.CloverTicketsGet();
        ticketsOld += System.Math.Sign(target - ticketsOld) * System.Math.Min(System.Math.Abs(target - ticketsOld), 1000L);
        textTickets.text = ticketsOld + " <sprite name=\"CloverTicket\">";
    }
}

/// <summary>The debug console: the back-quote key opens and closes it.</summary>
public class ConsolePrompt : MonoBehaviour
{
    private static bool _open;
    public static bool ConsoleIsEnabled() => _open;

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.BackQuote)) _open = !_open;
    }
}

/// <summary>The title menu's seed field, which takes letter keys while it is open.</summary>
public class MainMenuScript : MonoBehaviour
{
    public static bool SeedMenuOpen;
    public static string SeedText = "";
    public static bool IsEnabled() => SeedMenuOpen;

    private void Update()
    {
        if (SeedMenuOpen) SeedMenu_InputUpdate();
    }

    public static void SeedMenu_InputUpdate()
    {
        for (KeyCode k = KeyCode.A; k <= KeyCode.Z; k++)
        {
            if (Input.GetKeyDown(k)) SeedText += k.ToString();
        }
    }
}

public static class StatsScript { public static bool IsEnabled() => false; }
public static class DialogueScript { public static bool IsEnabled() => false; }
public static class EndingCreditsScript { public static bool IsEnabled() => false; }
public static class PhoneUiScript { public static bool IsEnabled() => false; }
public static class PowerupTriggerAnimController { public static bool HasAnimations() => false; }
public static class MemoryPackDealUI { public static bool IsDealRunnning() => false; }
public static class CameraDebug { public static bool IsEnabled() => false; }
public static class ItemOrganizerScript { public static int CharmsSlotN() => 12; }

/// <summary>The platform layer: the player's highscore and the leaderboard upload.</summary>
public static class PlatformMaster
{
    public static long Highscore;
    public static bool IsInitialized() => true;
    public static void PlayerHighscoreSet(long score) => Highscore = System.Math.Max(Highscore, score);
}

public static class LeaderboardsSync
{
    public static void Upload(long score)
    {
        IEnumerator upload = SteamLeaderboards.UploadCoroutine(score);
        while (upload.MoveNext()) { }
    }
}

public static class SteamLeaderboards
{
    public static IEnumerator UploadCoroutine(long score)
    {
        yield return null;
        Steamworks.SteamUserStats.UploadLeaderboardScore("Highscores", score);
    }
}

namespace Steamworks
{
    /// <summary>The platform's stats service, kept as the list of scores it received.</summary>
    public static class SteamUserStats
    {
        public static readonly List<(string board, long score)> Uploaded = new List<(string, long)>();
        public static bool UploadLeaderboardScore(string board, long score)
        {
            Uploaded.Add((board, score));
            return true;
        }
    }
}

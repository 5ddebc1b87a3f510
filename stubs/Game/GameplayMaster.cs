/*
 * Stand-in for the game's run flow. StartRun builds the scene (clock, player, camera, UI, console)
 * and a fresh run; Spin, EndRound, LoseRun, PressRedButton and the rest are plain game actions that
 * change the run data, so each plug-in patch is reached where the game would reach it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BigInteger = System.Numerics.BigInteger;
using Panik;
using UnityEngine;

public class GameplayMaster : MonoBehaviour
{
    public enum GamePhase { Intro, Roaming, Hand, GameOver }

    public static GameplayMaster instance;
    public static bool restartQuickDeath;
    public static bool EndingFreeRoaming;
    private static GamePhase _phase = GamePhase.Intro;
    public bool slotMachineOn;
    public string lastSpin = "";

    public static GamePhase GetGamePhase() => _phase;
    public static void SetGamePhase(GamePhase phase) => _phase = phase;

    /// <summary>Starts a new run: a fresh seed, empty slots, a new shop and the memory card choice.</summary>
    public static GameplayMaster StartRun()
    {
        if (instance != null) UnityEngine.Object.Destroy(instance.gameObject);
        var go = new GameObject("Gameplay");
        GameplayData.Instance = new GameplayData();
        GameplayData.SeedInitRandom();
        PowerupScript.ResetForNewRun();
        EndingFreeRoaming = false;
        _phase = GamePhase.Roaming;
        go.AddComponent<Tick>();
        instance = go.AddComponent<GameplayMaster>();
        go.AddComponent<PlayerScript>();
        go.AddComponent<CameraController>();
        go.AddComponent<GeneralUiScript>();
        go.AddComponent<ConsolePrompt>();
        go.AddComponent<MainMenuScript>();
        ATMScript.instance = new ATMScript();
        StoreCapsuleScript.InitializeAll(true);
        StoreCapsuleScript.Restock(true, false, null);
        DeckBoxUI.Open(DeckBoxUI.UiKind.SubscriptionChoice);
        return instance;
    }

    private void Awake() => instance = this;

    /// <summary>The spin button is the only game input read here.</summary>
    private void Update()
    {
        if (Controls.ActionButton_PressedGet(0, Controls.PlayerAction.Spin)) Spin();
    }

    /// <summary>The slot machine turns on only while a round is left before the deadline.</summary>
    public void FCall_SlotMachineTurnOnTry()
    {
        slotMachineOn = GameplayData.RoundsLeftToDeadline() > 0 && _phase != GamePhase.GameOver;
    }

    /// <summary>
    /// One spin: three sixes take every coin; otherwise fifteen symbols are drawn by their chances
    /// and each kind shown three times or more pays its value per symbol, times the luck.
    /// </summary>
    public string Spin()
    {
        FCall_SlotMachineTurnOnTry();
        if (!slotMachineOn) return lastSpin = "the slot machine is off (no round left)";
        if (GameplayData.SpinsLeftGet() <= 0) return lastSpin = "no spins left in this round";
        GameplayData.SpinsLeftSet(GameplayData.SpinsLeftGet() - 1);
        int sixes = GameplayData.SixSixSix_GetSpinCount(true);
        GameplayData.SpinsDoneIncrement();
        if (sixes >= 3)
        {
            GameplayData.CoinsSet(BigInteger.Zero);
            return lastSpin = "666! all coins lost";
        }

        var kinds = Enum.GetValues(typeof(SymbolScript.Kind)).Cast<SymbolScript.Kind>().ToList();
        var symbols = new List<SymbolScript.Kind>();
        float total = kinds.Sum(GameplayData.Symbol_Chance_Get);
        for (int i = 0; i < 15 && total > 0f; i++)
        {
            double roll = GameplayData.Instance.rng.NextDouble() * total;
            SymbolScript.Kind pick = kinds.Last(k => GameplayData.Symbol_Chance_Get(k) > 0f);
            foreach (SymbolScript.Kind k in kinds)
            {
                roll -= GameplayData.Symbol_Chance_Get(k);
                if (roll < 0) { pick = k; break; }
            }
            symbols.Add(pick);
        }
        int payout = symbols.GroupBy(s => s).Where(g => g.Count() >= 3).Sum(g => g.Count() * SymbolScript.Value(g.Key));
        BigInteger earned = new BigInteger(Math.Round(payout * Math.Max(0f, GameplayData.LuckGet())));
        GameplayData.CoinsSet(GameplayData.CoinsGet() + earned);
        GameplayData.RoundEarnedCoinsSet(GameplayData.RoundEarnedCoinsGet() + earned);
        return lastSpin = string.Join(" ", symbols) + " -> +" + earned;
    }

    /// <summary>Ends the round, if one is left; the last round before the deadline pays the debt from the deposit or ends the run.</summary>
    public string EndRound()
    {
        if (GameplayData.RoundsLeftToDeadline() <= 0) return "no round left";
        GameplayData.RoundsLeftSet(GameplayData.RoundsLeftToDeadline() - 1);
        GameplayData.SpinsLeftSet(7);
        GameplayData.RoundEarnedCoinsSet(BigInteger.Zero);
        if (GameplayData.RoundsLeftToDeadline() > 0) return "round ended";
        return DeadlineCheck();
    }

    /// <summary>The deadline comes with nothing deposited.</summary>
    public string LoseRun()
    {
        GameplayData.DepositSet(BigInteger.Zero);
        GameplayData.RoundsLeftSet(0);
        return DeadlineCheck();
    }

    private string DeadlineCheck()
    {
        if (GameplayData.DebtMissingGet() <= 0)
        {
            GameplayData.DepositSet(GameplayData.DepositGet() - GameplayData.DebtGet());
            GameplayData.DebtIndexIncrement();
            GameplayData.RoundsLeftSet(3);
            StoreCapsuleScript.Restock(true, false, null);
            return "debt paid, next deadline";
        }
        if (IsDeathCondition() && DieTry()) return "game over";
        return "debt unpaid, the run goes on";
    }

    public bool IsDeathCondition() => GameplayData.DebtMissingGet() > 0 && GameplayData.RoundsLeftToDeadline() <= 0;

    public bool DieTry()
    {
        _phase = GamePhase.GameOver;
        slotMachineOn = false;
        return true;
    }

    /// <summary>Puts coins into the ATM toward the debt.</summary>
    public static void Deposit(BigInteger amount)
    {
        amount = BigInteger.Min(amount, GameplayData.CoinsGet());
        GameplayData.CoinsSet(GameplayData.CoinsGet() - amount);
        GameplayData.DepositSet(GameplayData.DepositGet() + amount);
        ATMScript.instance?.UpdateStrings(true);
    }

    /// <summary>The run's end after the final door: the door and lift frames, then free roaming in the ending area.</summary>
    public IEnumerator EndingCoroutine_Main()
    {
        for (int i = 0; i < 20; i++) yield return null;
        EndingAreaScript.Open();
        EndingFreeRoaming = true;
    }
}

public class ATMScript
{
    public static ATMScript instance;
    public string text = "";
    public void UpdateStrings(bool instant) =>
        text = $"Deposit {GameplayData.DepositGet().ToStringSmart()} / Debt {GameplayData.DebtGet().ToStringSmart()} / Rounds {GameplayData.RoundsLeftToDeadline()}";
}

public class EndingAreaScript
{
    public static EndingAreaScript instance;
    public GameObject planciaObj, slotObj;
    public Transform liftTr, spawnPoint;

    internal static void Open()
    {
        instance = new EndingAreaScript { planciaObj = new GameObject("Plancia"), slotObj = new GameObject("Slot"), spawnPoint = new GameObject("Spawn").transform };
        instance.planciaObj.transform.position = new Vector3(0f, 0f, 30f);
        instance.slotObj.transform.position = new Vector3(10f, 0f, 30f);
    }
}

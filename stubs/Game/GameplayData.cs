/*
 * Stand-in for the game's run data: coins, deposit, tickets, interest, debt and deadlines, spins,
 * seed, symbol chances, the 666 chance, luck, charm modifiers and red button charges, memory cards
 * and stats. Every getter and setter is a plain read or write of this state, so a Harmony patch on
 * one is reached whenever the game or the plug-in asks for the value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

/// <summary>
/// Keeps one run's numbers behind the static Instance, which every static getter and setter reads,
/// so Instance must be assigned before any call. Debt is 75 × 2^index − 25, so index 0 asks for 50
/// coins and index 1 for 125. In this stub, considerModifiers, applyEffects and the refresh flags
/// change nothing. Symbol_Chance_GetBase returns the same stored weight as Symbol_Chance_Get. The
/// 666 check draws from the shared rng on every call, even when the spin is booked.
/// </summary>
public class GameplayData
{
    public static GameplayData Instance;

    private BigInteger coins = 20, deposit, roundEarnedCoins;
    private long cloverTickets = 3;
    private float interestRate = 7f;
    private int seed;
    private int spinsLeft = 7, roundsLeft = 3, maxEquippablePowerups = 7, phonePickMultiplier = 1;
    private BigInteger debtIndex;
    private float luck = 1f, storeLuck = 1f, activationLuck = 1f, sixSixSixChance = 0.015f;
    private int sixSixSixBookedSpin = -1, spinsDone, charmsBought, restocksPerformed;
    private bool lastBetSmall = true;
    private RunModifierScript.Identifier runModifier = RunModifierScript.Identifier.undefined;
    private readonly Dictionary<SymbolScript.Kind, float> symbolChances = SymbolScript.DefaultChances();
    private readonly Dictionary<PowerupScript.Identifier, int> buttonChargesUsed = new Dictionary<PowerupScript.Identifier, int>();
    private readonly Dictionary<PowerupScript.Identifier, PowerupScript.Modifier> powerupModifiers = new Dictionary<PowerupScript.Identifier, PowerupScript.Modifier>();
    internal Random rng = new Random(0);

    public static BigInteger CoinsGet() => Instance.coins;
    public static void CoinsSet(BigInteger value) => Instance.coins = value;
    public static BigInteger DepositGet() => Instance.deposit;
    public static void DepositSet(BigInteger value) => Instance.deposit = value;
    public static BigInteger RoundEarnedCoinsGet() => Instance.roundEarnedCoins;
    public static void RoundEarnedCoinsSet(BigInteger value) => Instance.roundEarnedCoins = value;
    public static long CloverTicketsGet() => Instance.cloverTickets;
    public static void CloverTicketsSet(long value) => Instance.cloverTickets = value;
    public static void CloverTicketsAdd(long value) => Instance.cloverTickets += value;

    /// <summary>The game caps the interest rate at 100 percent.</summary>
    public static float InterestRateGet() => Math.Min(Instance.interestRate, 100f);
    public static void InterestRateSet(float value) => Instance.interestRate = Math.Clamp(value, 0f, 100f);

    public static void SeedInitRandom() => SeedInitSpecific(Environment.TickCount & 0x7FFFFFFF);
    public static void SeedInitSpecific(int seed)
    {
        Instance.seed = seed;
        Instance.rng = new Random(seed);
    }
    public static string SeedGetAsString() => Instance.seed.ToString();

    // Debt: each deadline asks for 50 coins more than twice the last one.
    public static BigInteger DebtIndexGet() => Instance.debtIndex;
    public static BigInteger DebtGetExt() => 75 * BigInteger.Pow(2, (int)Instance.debtIndex) - 25;
    public static BigInteger DebtGet() => DebtGetExt();
    public static BigInteger DebtMissingGet() => BigInteger.Max(BigInteger.Zero, DebtGet() - Instance.deposit);
    internal static void DebtIndexIncrement() => Instance.debtIndex++;

    public static int RoundsLeftToDeadline() => Instance.roundsLeft;
    public static void DeadlineRoundsIncrement_Manual(int n) => Instance.roundsLeft += n;
    internal static void RoundsLeftSet(int n) => Instance.roundsLeft = n;
    public static int SpinsLeftGet() => Instance.spinsLeft;
    public static void SpinsLeftSet(int n) => Instance.spinsLeft = n;

    public static int MaxEquippablePowerupsGet(bool considerModifiers) => Instance.maxEquippablePowerups;
    public static float LuckGet() => Instance.luck;
    public static float StoreLuckGet() => Instance.storeLuck;
    public static float ActivationLuckGet() => Instance.activationLuck;
    public static int PhonePickMultiplierGet() => Instance.phonePickMultiplier;
    public static bool LastBet_IsSmallGet() => Instance.lastBetSmall;

    // 666: a booked spin or a roll under the chance shows three sixes.
    public static float SixSixSix_ChanceGet() => Instance.sixSixSixChance;
    public static int SixSixSix_BookedSpinGet() => Instance.sixSixSixBookedSpin;
    public static int SixSixSix_GetSpinCount(bool updateValues)
    {
        bool booked = SixSixSix_BookedSpinGet() == Instance.spinsDone;
        bool rolled = Instance.rng.NextDouble() < SixSixSix_ChanceGet();
        if (updateValues && booked) Instance.sixSixSixBookedSpin = -1;
        return booked || rolled ? 3 : 0;
    }
    internal static void SixSixSix_BookSpin(int spinIndex) => Instance.sixSixSixBookedSpin = spinIndex;
    internal static int SpinsDoneGet() => Instance.spinsDone;
    internal static void SpinsDoneIncrement() => Instance.spinsDone++;

    public static float Symbol_Chance_Get(SymbolScript.Kind kind) => Instance.symbolChances[kind];
    public static void Symbol_Chance_Set(SymbolScript.Kind kind, float weight) => Instance.symbolChances[kind] = Math.Max(0f, weight);
    /// <summary>The chance before any plug-in changes it, as the symbol editor shows it.</summary>
    public static float Symbol_Chance_GetBase(SymbolScript.Kind kind) => Instance.symbolChances[kind];
    public static float Symbol_Chance_GetAsPercentage(SymbolScript.Kind kind)
    {
        float total = Instance.symbolChances.Keys.Sum(Symbol_Chance_Get);
        return total <= 0f ? 0f : Symbol_Chance_Get(kind) / total * 100f;
    }

    public static void RunModifier_SetCurrent(RunModifierScript.Identifier id, bool applyEffects) => Instance.runModifier = id;
    public static RunModifierScript.Identifier RunModifier_GetCurrent() => Instance.runModifier;

    public static PowerupScript.Modifier Powerup_Modifier_Get(PowerupScript.Identifier id) =>
        Instance.powerupModifiers.TryGetValue(id, out var m) ? m : PowerupScript.Modifier.Normal;
    public static void Powerup_Modifier_Set(PowerupScript.Identifier id, PowerupScript.Modifier mod, bool refresh) => Instance.powerupModifiers[id] = mod;

    public static int Powerup_ButtonChargesUsed_Get(PowerupScript.Identifier identifier) =>
        Instance.buttonChargesUsed.TryGetValue(identifier, out int n) ? n : 0;
    public static void Powerup_ButtonChargesUsed_ConsumeAllCharges(PowerupScript.Identifier identifier) =>
        Instance.buttonChargesUsed[identifier] = PowerupScript.GetPowerup_Quick(identifier).buttonChargesMax;
    public static void Powerup_ButtonChargesUsed_Reset(PowerupScript.Identifier identifier, bool refresh) => Instance.buttonChargesUsed.Remove(identifier);
    public static void Powerup_ButtonChargesUsed_ResetAll(bool refresh) => Instance.buttonChargesUsed.Clear();

    public static int Stats_CharmsBought_Get() => Instance.charmsBought;
    internal static void Stats_CharmsBought_Add() => Instance.charmsBought++;
    public static int Stats_RestocksPerformedGet() => Instance.restocksPerformed;
    internal static void Stats_RestocksPerformed_Add() => Instance.restocksPerformed++;
}

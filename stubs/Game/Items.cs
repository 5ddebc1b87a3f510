/*
 * Stand-in for the game's charms (powerups), symbols, memory cards (run modifiers) and the red
 * button: a small table of charms with their kind, price and button charges, the equipped and
 * drawer slots, and plain equip, unequip and trigger methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

public class PowerupScript
{
    public enum Identifier { Default_NONE, Card, CloverHat, LuckyCat, FourLeafPin, GoldenHorseshoe, RedPepper, PiggyBank, Magnet, CoinShower, TicketPrinter, BoneCharm }
    public enum Modifier { Normal, Golden, Holographic, Cursed, _Incorrect }
    public enum Archetype { Generic, NoHands, DoubleHand, HandSize, HandLevel }

    public Identifier identifier;
    public Archetype archetype;
    public string displayName;
    public bool isInstant, isSkeleton;
    public long storeCost;
    public int buttonChargesMax;

    public static List<PowerupScript> list_EquippedNormal = new List<PowerupScript>();
    public static List<PowerupScript> list_EquippedSkeleton = new List<PowerupScript>();
    public static PowerupScript[] array_InDrawer = new PowerupScript[4];

    private static readonly HashSet<Identifier> Unlocked = new HashSet<Identifier>();
    private static bool _ignoreSpaceOnce;

    private static readonly Dictionary<Identifier, PowerupScript> Prefabs = new[]
    {
        Make(Identifier.CloverHat, "Clover Hat", Archetype.Generic, 4),
        Make(Identifier.LuckyCat, "Lucky Cat", Archetype.HandSize, 6),
        Make(Identifier.FourLeafPin, "Four Leaf Pin", Archetype.HandLevel, 5),
        Make(Identifier.GoldenHorseshoe, "Golden Horseshoe", Archetype.DoubleHand, 8),
        Make(Identifier.RedPepper, "Red Pepper", Archetype.Generic, 5, charges: 1),
        Make(Identifier.PiggyBank, "Piggy Bank", Archetype.NoHands, 7),
        Make(Identifier.Magnet, "Magnet", Archetype.Generic, 3),
        Make(Identifier.CoinShower, "Coin Shower", Archetype.Generic, 3, instant: true),
        Make(Identifier.TicketPrinter, "Ticket Printer", Archetype.Generic, 4, instant: true),
        Make(Identifier.BoneCharm, "Bone Charm", Archetype.Generic, 6, skeleton: true),
    }.ToDictionary(p => p.identifier);

    private static PowerupScript Make(Identifier id, string name, Archetype a, long cost, bool instant = false, bool skeleton = false, int charges = 0) =>
        new PowerupScript { identifier = id, displayName = name, archetype = a, storeCost = cost, isInstant = instant, isSkeleton = skeleton, buttonChargesMax = charges };

    /// <summary>A new run starts with empty slots and the first five charms unlocked.</summary>
    internal static void ResetForNewRun()
    {
        list_EquippedNormal.Clear();
        list_EquippedSkeleton.Clear();
        array_InDrawer = new PowerupScript[4];
        Unlocked.Clear();
        Unlocked.UnionWith(Prefabs.Keys.Take(5));
    }

    public static IEnumerable<PowerupScript> AllPrefabs() => Prefabs.Values;
    public static PowerupScript GetPowerup_Quick(Identifier id) => Prefabs.TryGetValue(id, out var p) ? p : null;
    public string NameGet() => displayName;
    public bool IsInstantPowerup() => isInstant;
    public static bool IsUnlocked(Identifier id) => Unlocked.Contains(id);
    /// <summary>
    /// In this stub, showUi and save are ignored, and the unlock lasts only in the in-memory set
    /// until ResetForNewRun clears it.
    /// </summary>
    public static void UnlockExt(Identifier id, bool showUi, bool save) => Unlocked.Add(id);
    /// <summary>
    /// Returns false for every archetype in this stub, so no archetype ever counts as banned.
    /// </summary>
    public static bool IsBanned(Archetype archetype) => false;
    public static void EquipFlag_IgnoreSpaceCondition() => _ignoreSpaceOnce = true;

    /// <summary>
    /// Instant charms act at once and are not kept; skeleton charms have their own row; a normal
    /// charm needs a free slot unless the ignore-space flag was set just before.
    /// </summary>
    public static bool Equip(Identifier id, bool fromStore, bool playSound)
    {
        bool ignoreSpace = _ignoreSpaceOnce;
        _ignoreSpaceOnce = false;
        PowerupScript p = GetPowerup_Quick(id);
        if (p == null || !IsUnlocked(id) || IsOwned(id)) return false;
        if (p.isInstant)
        {
            p.TriggerEffect();
            return true;
        }
        if (p.isSkeleton)
        {
            list_EquippedSkeleton.Add(p);
            return true;
        }
        if (!ignoreSpace && list_EquippedNormal.Count >= GameplayData.MaxEquippablePowerupsGet(true)) return false;
        list_EquippedNormal.Add(p);
        return true;
    }

    public static bool PutInDrawer(Identifier id)
    {
        PowerupScript p = GetPowerup_Quick(id);
        int slot = Array.IndexOf(array_InDrawer, null);
        if (p == null || p.isInstant || slot < 0 || IsOwned(id)) return false;
        array_InDrawer[slot] = p;
        return true;
    }

    /// <summary>Takes the charm out of the equipped rows or the drawer.</summary>
    public static bool Unequip(Identifier id)
    {
        bool removed = list_EquippedNormal.RemoveAll(p => p.identifier == id) + list_EquippedSkeleton.RemoveAll(p => p.identifier == id) > 0;
        for (int i = 0; i < array_InDrawer.Length; i++)
        {
            if (array_InDrawer[i] != null && array_InDrawer[i].identifier == id) { array_InDrawer[i] = null; removed = true; }
        }
        return removed;
    }

    public static bool IsOwned(Identifier id) =>
        list_EquippedNormal.Concat(list_EquippedSkeleton).Concat(array_InDrawer).Any(p => p != null && p.identifier == id);

    public static int ModifiedPowerupsEquippedCount { get; private set; }
    /// <summary>
    /// Empty body in this stub, so no charm placement is refreshed.
    /// </summary>
    public static void RefreshPlacementAll() { }
    public static void ModifiedPowerups_EquippedCounter_Refresh() =>
        ModifiedPowerupsEquippedCount = list_EquippedNormal.Count(p => GameplayData.Powerup_Modifier_Get(p.identifier) != Modifier.Normal);

    internal void TriggerEffect()
    {
        if (identifier == Identifier.TicketPrinter) GameplayData.CloverTicketsAdd(2);
        else GameplayData.CoinsSet(GameplayData.CoinsGet() + 10);
    }
}

public class SymbolScript
{
    public enum Kind { Lemon, Cherry, Clover, Bell, Diamond, Coins, Seven, Blank7Sided, Blank8Sided }

    internal static Dictionary<Kind, float> DefaultChances() => new Dictionary<Kind, float>
    {
        [Kind.Lemon] = 1.3f, [Kind.Cherry] = 1.3f, [Kind.Clover] = 1f, [Kind.Bell] = 1f, [Kind.Diamond] = 0.8f,
        [Kind.Coins] = 0.8f, [Kind.Seven] = 0.5f, [Kind.Blank7Sided] = 0f, [Kind.Blank8Sided] = 0f
    };

    /// <summary>Coins paid for each symbol of a kind that shows three times or more.</summary>
    internal static int Value(Kind kind) => kind switch { Kind.Lemon => 2, Kind.Cherry => 2, Kind.Clover => 3, Kind.Bell => 3, Kind.Diamond => 5, Kind.Coins => 5, Kind.Seven => 7, _ => 0 };
}

public class RunModifierScript
{
    public enum Identifier { defaultModifier, ENGAGER, MOTORMOUTH, WAGER, PHONE_ENHANCER, STORE_DISCOUNT, SMALL_POOLS, InterestCharm, BlueCharm, undefined }
}

public class RedButtonScript
{
    public static bool IsCharmTriggerableNow(PowerupScript.Identifier identifier) =>
        GameplayData.Powerup_ButtonChargesUsed_Get(identifier) < PowerupScript.GetPowerup_Quick(identifier).buttonChargesMax;

    /// <summary>Fires every equipped charm that still has charges, then uses them up. Returns how many fired.</summary>
    public static int Press()
    {
        int fired = 0;
        foreach (PowerupScript p in PowerupScript.list_EquippedNormal.Where(p => p.buttonChargesMax > 0).ToList())
        {
            if (!IsCharmTriggerableNow(p.identifier)) continue;
            p.TriggerEffect();
            GameplayData.Powerup_ButtonChargesUsed_ConsumeAllCharges(p.identifier);
            fired++;
        }
        return fired;
    }

    public static int VisualsRefreshCount { get; private set; }
    public static void ButtonVisualsRefresh() => VisualsRefreshCount++;
}

public class CardScript
{
    public RunModifierScript.Identifier identifier;
    /// <summary>
    /// Fixed at false in this stub, so every card counts as face up.
    /// </summary>
    public bool IsFaceDown() => false;
}

/// <summary>The memory card box: it opens with every card face up and closes on a completed pick.</summary>
public class DeckBoxUI
{
    public enum UiKind { Collection, SubscriptionChoice }

    public static DeckBoxUI instance;
    private List<CardScript> _cardsList = new List<CardScript>();
    private int cardNavigationIndex;
    private bool isOpen;

    public static void Open(UiKind uiKind)
    {
        instance = new DeckBoxUI { isOpen = true };
        foreach (RunModifierScript.Identifier id in Enum.GetValues(typeof(RunModifierScript.Identifier)))
        {
            if (id != RunModifierScript.Identifier.undefined) instance._cardsList.Add(new CardScript { identifier = id });
        }
    }

    public static bool IsEnabled() => instance != null && instance.isOpen;
    public static bool IsPickingCard(bool ignoreAnimations) => IsEnabled();

    public bool PickCard()
    {
        if (!IsPickingCard(true)) return false;
        GameplayData.RunModifier_SetCurrent(_cardsList[cardNavigationIndex].identifier, true);
        return true;
    }

    /// <summary>Moves to a card, confirms it, and closes the box when the pick is complete.</summary>
    public static bool ChooseCard(RunModifierScript.Identifier id)
    {
        if (!IsEnabled()) return false;
        instance.cardNavigationIndex = instance._cardsList.FindIndex(c => c.identifier == id);
        if (instance.cardNavigationIndex < 0 || !instance.PickCard()) return false;
        instance.isOpen = false;
        return true;
    }
}

public static class ClassExtensions
{
    public static int CastToInt(this BigInteger n) => (int)BigInteger.Max(int.MinValue, BigInteger.Min(int.MaxValue, n));

    /// <summary>Whole digits up to a billion, then a mantissa and exponent such as 1.23e+15.</summary>
    public static string ToStringSmart(this BigInteger n)
    {
        if (BigInteger.Abs(n) < 1000000000) return n.ToString();
        string digits = BigInteger.Abs(n).ToString();
        return (n.Sign < 0 ? "-" : "") + digits[0] + "." + digits.Substring(1, 2) + "e+" + (digits.Length - 1);
    }

    public static string ToStringSmart(this double n, string format = null, IFormatProvider provider = null) =>
        n.ToString(format ?? "0.##", provider ?? System.Globalization.CultureInfo.InvariantCulture);
}

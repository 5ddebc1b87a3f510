/*
 * Stand-in for the game's shop: four charm capsules and a restock button. A restock fills each
 * enabled capsule from the given array or, where that holds nothing, from the unlocked charms the
 * player does not own and the run does not ban.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

public class StoreCapsuleScript
{
    public enum BuyResult { Yes, NotEnoughCoins, Empty }

    public static List<StoreCapsuleScript> list;
    public int id;
    public bool isRefreshButton;
    public PowerupScript powerup;
    public string costText = "";
    private bool enabledCapsule = true;

    public bool IsEnabled() => enabledCapsule;
    public static StoreCapsuleScript GetStoreCapsuleById(int id) => list?.FirstOrDefault(c => c.id == id);

    public static void InitializeAll(bool isNewGame)
    {
        list = new List<StoreCapsuleScript>();
        for (int i = 0; i < 5; i++) list.Add(new StoreCapsuleScript { id = i, isRefreshButton = i == 4 });
        RefreshCostTextAll();
    }

    public static void Restock(bool isFirstRestockOfDeadline, bool isLoadingFromFile, PowerupScript[] predeterminedPowerups)
    {
        var rng = GameplayData.Instance.rng;
        var pool = PowerupScript.AllPrefabs()
            .Where(p => PowerupScript.IsUnlocked(p.identifier) && !PowerupScript.IsOwned(p.identifier) && !PowerupScript.IsBanned(p.archetype))
            .OrderBy(_ => rng.Next()).ToList();
        for (int slot = 0; slot < 4; slot++)
        {
            StoreCapsuleScript capsule = list[slot];
            if (!capsule.IsEnabled()) continue;
            PowerupScript chosen = predeterminedPowerups != null && slot < predeterminedPowerups.Length ? predeterminedPowerups[slot] : null;
            if (chosen == null && pool.Count > 0) { chosen = pool[0]; }
            pool.Remove(chosen);
            capsule.powerup = chosen;
        }
        if (!isFirstRestockOfDeadline && !isLoadingFromFile) GameplayData.Stats_RestocksPerformed_Add();
        RefreshCostTextAll();
    }

    public static BigInteger RestockCost_Get() => 2 + GameplayData.Stats_RestocksPerformedGet();
    public static long PowerupDiscountGet() => 0;

    public BigInteger GetCapsuleCost()
    {
        if (isRefreshButton) return RestockCost_Get();
        if (powerup == null) return BigInteger.Zero;
        return BigInteger.Max(1, powerup.storeCost - PowerupDiscountGet());
    }

    public static void RefreshCostTextAll()
    {
        foreach (StoreCapsuleScript c in list ?? new List<StoreCapsuleScript>()) c.costText = c.GetCapsuleCost().ToString();
    }

    /// <summary>Pays the price, then restocks for the button or hands the charm over (to the drawer when the slots are full).</summary>
    public static BuyResult BuyTry(int id)
    {
        StoreCapsuleScript c = GetStoreCapsuleById(id);
        if (c == null || (!c.isRefreshButton && c.powerup == null)) return BuyResult.Empty;
        BigInteger cost = c.GetCapsuleCost();
        if (GameplayData.CoinsGet() < cost) return BuyResult.NotEnoughCoins;
        GameplayData.CoinsSet(GameplayData.CoinsGet() - cost);
        if (c.isRefreshButton)
        {
            Restock(false, false, null);
            return BuyResult.Yes;
        }
        if (!PowerupScript.Equip(c.powerup.identifier, true, true)) PowerupScript.PutInDrawer(c.powerup.identifier);
        GameplayData.Stats_CharmsBought_Add();
        c.powerup = null;
        RefreshCostTextAll();
        return BuyResult.Yes;
    }
}

/*
 * Fills empty, enabled shop slots with queued reserved charms when the shop restocks. It does this
 * by rewriting the predetermined powerup array before Restock reads it. Each placed charm leaves
 * the queue, so it appears once. Charms that find no slot, or that the player already owns, stay
 * queued for a later restock. Restocks that load from a save are left untouched.
 */
using CloverPitAllInOne.Features;
using HarmonyLib;

namespace CloverPitAllInOne.Patches
{
    internal static class ShopReservationPatches
    {
        [HarmonyPatch(typeof(StoreCapsuleScript), "Restock")]
        internal static class StoreRestockReserveCharmsPatch
        {
            /// <summary>
            /// Because predeterminedPowerups is passed by ref, assigning it here changes the array
            /// the original Restock receives.
            /// </summary>
            private static void Prefix(ref PowerupScript[] predeterminedPowerups, bool isLoadingFromFile)
            {
                try
                {
                    if (isLoadingFromFile || HeavyCheatHelper.ReservedShopCharms.Count == 0)
                    {
                        return;
                    }

                    // A shorter array is copied into a fresh four-slot one. For example, a
                    // length-2 array keeps entries 0 and 1 and leaves slots 2 and 3 null for
                    // charms.
                    var fixedPowerups = predeterminedPowerups != null && predeterminedPowerups.Length >= 4
                        ? predeterminedPowerups
                        : new PowerupScript[4];

                    if (predeterminedPowerups != null && predeterminedPowerups.Length < 4)
                    {
                        for (int i = 0; i < predeterminedPowerups.Length; i++)
                        {
                            fixedPowerups[i] = predeterminedPowerups[i];
                        }
                    }

                    int added = 0;
                    int reservedIndex = 0;
                    while (reservedIndex < HeavyCheatHelper.ReservedShopCharms.Count)
                    {
                        int targetSlot = -1;
                        // A slot qualifies only if it is still null and its capsule exists and is
                        // enabled. With none left, the loop stops early.
                        for (int slot = 0; slot < 4; slot++)
                        {
                            if (fixedPowerups[slot] == null && StoreCapsuleScript.list != null && slot < StoreCapsuleScript.list.Count &&
                                StoreCapsuleScript.list[slot] != null && StoreCapsuleScript.list[slot].IsEnabled())
                            {
                                targetSlot = slot;
                                break;
                            }
                        }

                        if (targetSlot < 0)
                        {
                            break;
                        }

                        PowerupScript.Identifier reservedId = HeavyCheatHelper.ReservedShopCharms[reservedIndex];
                        PowerupScript prefab = PowerupScript.GetPowerup_Quick(reservedId);
                        if (prefab == null)
                        {
                            // An identifier with no prefab is dropped without advancing the index,
                            // so the next entry slides into this position.
                            HeavyCheatHelper.ReservedShopCharms.RemoveAt(reservedIndex);
                            continue;
                        }

                        // A non-instant charm already equipped or in the drawer is skipped but
                        // kept queued, so a later restock can still place it.
                        if (!prefab.IsInstantPowerup() && HeavyCheatHelper.IsCharmEquippedOrInDrawer(reservedId))
                        {
                            reservedIndex++;
                            continue;
                        }

                        if (!PowerupScript.IsUnlocked(reservedId))
                        {
                            PowerupScript.UnlockExt(reservedId, false, false);
                        }

                        fixedPowerups[targetSlot] = prefab;
                        HeavyCheatHelper.ReservedShopCharms.RemoveAt(reservedIndex);
                        added++;
                    }

                    // The array is swapped in only when a charm was placed, so a restock with
                    // nothing added keeps its original argument.
                    if (added > 0)
                    {
                        predeterminedPowerups = fixedPowerups;
                        RuntimeController.ShowToast($"Spawned {added} reserved charm(s) in shop", 2.5f);
                    }
                }
                catch (System.Exception e)
                {
                    Plugin.Log?.LogError($"[ShopReservation] {e}");
                }
            }
        }
    }
}

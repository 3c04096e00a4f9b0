/*
 * Keeps client-side ItemInfo records built from promoted-item snapshots, keyed by info index, so
 * that items whose index is missing from the loaded item list, or whose listed entry has no stats,
 * still get a name, image and stats. RegisterSnapshots sends each snapshot through Resolve, which
 * fills the cache. ApplySnapshotsToItems then uses ResolveByIndex to point each item's Info at the
 * cached or listed record. The cache is static and shared, and it keeps its entries until Clear is
 * called.
 */
using System.Collections.Generic;
using System.Linq;
using Library;
using Library.Network.ServerPackets;
using Library.SystemModels;
using MirDB;

namespace Client.Envir
{
    internal static class BrimetixItemInfoCache
    {
        /// <summary>
        /// Holds only temporary records created by Resolve; entries found in the global item list
        /// are never stored here.
        /// </summary>
        private static readonly Dictionary<int, ItemInfo> Cache = new Dictionary<int, ItemInfo>();

        public static void Clear()
        {
            Cache.Clear();
        }

        public static void RegisterSnapshots(IEnumerable<BrimetixPromotedItemSnapshot> snapshots)
        {
            if (snapshots == null)
            {
                return;
            }

            foreach (var snapshot in snapshots)
            {
                // With a null baseInfo, the non-snapshot fields are copied from a matching listed
                // entry if there is one, and otherwise stay at their defaults.
                Resolve(null, snapshot);
            }
        }

        public static void ApplySnapshotsToItems(IEnumerable<ClientUserItem> items)
        {
            if (items == null)
            {
                return;
            }

            foreach (var item in items)
            {
                if (item == null)
                {
                    continue;
                }

                // An item whose index resolves to nothing keeps its current Info unchanged.
                var info = ResolveByIndex(item.InfoIndex);
                if (info != null)
                {
                    item.Info = info;
                }
            }
        }

        public static ItemInfo ResolveByIndex(int infoIndex)
        {
            if (infoIndex <= 0)
            {
                return null;
            }

            // The cache is checked first, so a temporary record shadows a listed entry with the
            // same index.
            if (Cache.TryGetValue(infoIndex, out var cached))
            {
                return cached;
            }

            return Globals.ItemInfoList?.Binding?.FirstOrDefault(x => x.Index == infoIndex);
        }

        public static ItemInfo Resolve(ItemInfo baseInfo, BrimetixPromotedItemSnapshot snapshot)
        {
            if (snapshot == null)
            {
                return baseInfo;
            }

            // A cached record wins over any baseInfo passed in, so the first snapshot seen for an
            // index fixes its values until Clear.
            if (Cache.TryGetValue(snapshot.InfoIndex, out var cached))
            {
                return cached;
            }

            var existingInfo = Globals.ItemInfoList?.Binding?.FirstOrDefault(x => x.Index == snapshot.InfoIndex);
            if (existingInfo != null)
            {
                // A listed entry is reused only when it has at least one stat; an entry with zero
                // stats is replaced by a temporary record that borrows its other fields.
                if (existingInfo.Stats.Values.Count > 0)
                {
                    return existingInfo;
                }
            }

            if (Globals.ItemInfoList == null)
            {
                return baseInfo;
            }

            var info = Globals.ItemInfoList.CreateNewObject();
            info.IsTemporary = true;
            // If the Index property is not found, the null-conditional skips the assignment, but
            // the record is still cached under the snapshot's index.
            typeof(MirDB.DBObject).GetProperty("Index")?.SetValue(info, snapshot.InfoIndex);
            info.ItemName = snapshot.ItemName;
            info.Rarity = snapshot.Rarity;
            info.Image = snapshot.Image;
            info.ItemType = snapshot.ItemType;
            info.RequiredAmount = snapshot.RequiredAmount;
            info.RequiredClass = snapshot.RequiredClass;
            info.RequiredGender = snapshot.RequiredGender;

            if (baseInfo != null)
            {
                info.Durability = baseInfo.Durability;
                info.Weight = baseInfo.Weight;
                info.Price = baseInfo.Price;
                info.Shape = baseInfo.Shape;
                info.RequiredType = baseInfo.RequiredType;
                info.CanRepair = baseInfo.CanRepair;
                info.CanSell = baseInfo.CanSell;
                info.CanStore = baseInfo.CanStore;
                info.CanTrade = baseInfo.CanTrade;
                info.CanDrop = baseInfo.CanDrop;
                info.StackSize = baseInfo.StackSize;
            }
            else if (existingInfo != null)
            {
                info.Durability = existingInfo.Durability;
                info.Weight = existingInfo.Weight;
                info.Price = existingInfo.Price;
                info.Shape = existingInfo.Shape;
                info.RequiredType = existingInfo.RequiredType;
                info.CanRepair = existingInfo.CanRepair;
                info.CanSell = existingInfo.CanSell;
                info.CanStore = existingInfo.CanStore;
                info.CanTrade = existingInfo.CanTrade;
                info.CanDrop = existingInfo.CanDrop;
                info.StackSize = existingInfo.StackSize;
            }

            // Stats come only from the snapshot; a snapshot without BaseStats gets an empty Stats.
            info.Stats = snapshot.BaseStats != null
                ? new Stats(snapshot.BaseStats)
                : new Stats();

            Cache[snapshot.InfoIndex] = info;
            return info;
        }
    }
}

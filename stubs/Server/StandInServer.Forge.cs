// Part of the stand-in game server (not the real one): Brimetix's forge, which dismantles equipment into spirit,
// promotes equipment a grade with spirit and steel (by chance: it may fail, or destroy the equipment), and crafts steel.
using System;
using System.Collections.Generic;
using System.Linq;
using Library;
using Library.SystemModels;
using C = Library.Network.ClientPackets;
using S = Library.Network.ServerPackets;

namespace Server
{
    public sealed partial class StandInServer
    {
        /// <summary>In percent: a promote with one spirit of the next grade succeeds 60 times, with twenty of the equipment's own 80; from 90 on it destroys the equipment.</summary>
        public const int PromoteChance = 60, BulkPromoteChance = 80, PromoteDestroyFrom = 90;

        private ClientUserItem InventoryItem(CellLinkInfo link) =>
            link?.GridType == GridType.Inventory ? Character.Inventory.FirstOrDefault(x => x.Slot == link.Slot) : null;

        private static bool IsEquipment(ItemInfo info) =>
            info != null && new[] { ItemType.Weapon, ItemType.Armour, ItemType.Shoes, ItemType.Helmet, ItemType.Amulet, ItemType.Ring, ItemType.Bracelet }.Contains(info.ItemType);

        /// <summary>Takes count of the item (all of it when count reaches its stack).</summary>
        private void Consume(ClientUserItem item, long count)
        {
            item.Count -= count;
            if (item.Count <= 0) Character.Inventory.Remove(item);
        }

        /// <summary>Level 23+ equipment becomes two Brimetix spirit of its grade each; anything else refuses the whole lot.</summary>
        private void Process(C.NPCBrimetixDismantle p)
        {
            List<ClientUserItem> items = (p.Links ?? new List<CellLinkInfo>()).Select(InventoryItem).ToList();
            bool success = items.Count > 0 && items.All(x => x != null && IsEquipment(x.Info) && x.Info.RequiredAmount >= 23 && (x.Flags & UserItemFlags.Worthless) == 0);

            Send(new S.NPCBrimetixDismantle { Links = p.Links, Success = success });
            if (!success)
            {
                Chat("Only equipment of level 23 and above can be dismantled.");
                return;
            }

            foreach (ClientUserItem item in items.Distinct())
            {
                Character.Inventory.Remove(item);
                ItemInfo spirit = Globals.ItemInfoList.Binding.First(x => BrimetixForgeHelper.IsSpirit(x) && x.Rarity == item.Info.Rarity);
                if (!GiveItem(spirit, 2)) Chat("There is no room for the spirit in the inventory.");
            }
            Send(InventoryInfo());
            Chat($"Dismantled {items.Count} item(s) into Brimetix spirit.");
        }

        /// <summary>Why the promote cannot be done, or null.</summary>
        private static string PromoteRefusal(ClientUserItem equipment, ClientUserItem spirit, ClientUserItem steel, long spiritCount)
        {
            if (equipment == null || !IsEquipment(equipment.Info)) return "That is not equipment.";
            if (BrimetixForgeHelper.GetNextRarity(equipment.Info) == null) return "That equipment is at its highest grade.";
            if (spirit == null || !BrimetixForgeHelper.IsSpirit(spirit.Info) || !BrimetixForgeHelper.CanSpiritPromote(equipment.Info, spirit.Info.Rarity)) return "That spirit cannot promote it.";
            if (spiritCount != BrimetixForgeHelper.GetSpiritLinkCount(equipment.Info, spirit.Info.Rarity, spirit.Count) || spirit.Count < spiritCount) return "Not enough spirit.";
            if (steel == null || !BrimetixForgeHelper.IsSteel(steel.Info) || steel.Info.Rarity != BrimetixForgeHelper.GetEffectiveEquipmentRarity(equipment.Info)) return "That steel does not match the equipment.";
            int steelPoints = steel.Info.Shape > 0 ? steel.Info.Shape : BrimetixForgeHelper.GetPromotePoints(steel.Info.Rarity);
            return steelPoints < BrimetixForgeHelper.GetPromotePoints(equipment.Info) ? "That steel is too weak." : null;
        }

        private void Process(C.NPCBrimetixPromote p)
        {
            ClientUserItem equipment = InventoryItem(p.Equipment), spirit = InventoryItem(p.SpiritMaterial), steel = InventoryItem(p.SteelMaterial);
            S.NPCBrimetixPromote result = new S.NPCBrimetixPromote { Equipment = p.Equipment, SpiritMaterial = p.SpiritMaterial, SteelMaterial = p.SteelMaterial };

            string refusal = PromoteRefusal(equipment, spirit, steel, p.SpiritMaterial?.Count ?? 0);
            if (refusal != null)
            {
                Send(result);
                Chat(refusal);
                return;
            }

            bool bulk = spirit.Info.Rarity == BrimetixForgeHelper.GetEffectiveEquipmentRarity(equipment.Info);
            Consume(spirit, p.SpiritMaterial.Count);
            Consume(steel, 1);
            int roll = Random.Next(100);
            result.Processed = true;

            if (roll < (bulk ? BulkPromoteChance : PromoteChance))
            {
                result.Success = true;
                result.PromotedSnapshot = Promote(equipment);
                result.UpdatedEquipment = equipment;
                Chat($"The forge promotes it: {result.PromotedSnapshot.ItemName}.");
            }
            else if (roll >= PromoteDestroyFrom)
            {
                result.EquipmentDestroyed = true;
                Character.Inventory.Remove(equipment);
                Chat($"The {equipment.Info.ItemName} breaks in the forge.");
            }
            else
            {
                result.UpdatedEquipment = equipment;
                Chat("The promote fails; the equipment is unharmed.");
            }
            Send(result);
            Send(InventoryInfo());
        }

        /// <summary>Makes the equipment of the next grade: a new item info, named for its grade, kept as a snapshot.</summary>
        private S.BrimetixPromotedItemSnapshot Promote(ClientUserItem equipment)
        {
            ItemInfo baseInfo = equipment.Info;
            Rarity grade = BrimetixForgeHelper.GetNextRarity(baseInfo).Value;
            S.BrimetixPromotedItemSnapshot snapshot = new S.BrimetixPromotedItemSnapshot
            {
                InfoIndex = Globals.ItemInfoList.Binding.Max(x => x.Index) + 1,
                ItemName = $"{baseInfo.ItemName.Split(new[] { " (" }, StringSplitOptions.None)[0]} ({grade})",
                Rarity = grade,
                Image = baseInfo.Image,
                ItemType = baseInfo.ItemType,
                RequiredAmount = baseInfo.RequiredAmount,
                RequiredClass = baseInfo.RequiredClass,
                RequiredGender = baseInfo.RequiredGender,
                BaseStats = new Stats(baseInfo.Stats),
            };

            ItemInfo info = Globals.ItemInfoList.CreateNewObject();
            info.Index = snapshot.InfoIndex;
            info.ItemName = snapshot.ItemName;
            info.Rarity = grade;
            info.ItemType = baseInfo.ItemType;
            info.RequiredAmount = baseInfo.RequiredAmount;
            info.Stats = snapshot.BaseStats;
            Character.PromotedItems.Add(snapshot);

            equipment.Info = info;
            return snapshot;
        }

        /// <summary>Takes a recipe's materials (from the slots named) and gold, and gives its result.</summary>
        private void Process(C.NPCBrimetixCraft p)
        {
            BrimetixForgeRecipeInfo recipe = Globals.BrimetixForgeRecipeInfoList.Binding.FirstOrDefault(x => x.Index == p.RecipeIndex);
            ClientUserItem material1 = InventoryItem(p.Material1), material2 = InventoryItem(p.Material2);
            bool has(ClientUserItem item, ItemInfo info, int amount) => info == null || item?.Info == info && item.Count >= amount;

            if (recipe?.Result == null || !has(material1, recipe.Material1, recipe.Material1Amount) || recipe.Material2 != null && !has(material2, recipe.Material2, recipe.Material2Amount))
                Chat("The materials are missing.");
            else if (Character.Gold < recipe.GoldCost)
                Chat($"Crafting costs {recipe.GoldCost:N0} gold.");
            else if (!GiveItem(recipe.Result, 1, false))
                Chat("There is no room for that in the inventory.");
            else
            {
                Consume(material1, recipe.Material1Amount);
                if (recipe.Material2 != null) Consume(material2, recipe.Material2Amount);
                Character.Gold -= recipe.GoldCost;
                Send(new S.NPCBrimetixCraft { Success = true });
                Send(InventoryInfo());
                SendBalances();
                return;
            }
            Send(new S.NPCBrimetixCraft { Success = false });
        }
    }
}

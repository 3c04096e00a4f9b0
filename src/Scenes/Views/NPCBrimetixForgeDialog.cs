/*
 * An NPC forge window with three jobs: dismantling linked gear, promoting one equipment item's
 * grade with spirit and steel materials, and crafting the steel that promotion needs. Each job
 * follows the same pattern: it checks the items the player has linked in from the inventory, locks
 * those inventory cells, clears the dialog's links and sends a packet. The matching ProcessResult
 * or ProcessCraftResult reply from the server then unlocks the cells or consumes their items.
 * BrimetixForgeHelper provides every grade, spirit-count and point rule, so this window only
 * checks and relays them. A promotion is considered again whenever the equipment, spirit or steel
 * link changes.
 */
using Client.Controls;
using Client.Envir;
using Client.Models;
using Client.Scenes;
using Client.UserModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Library;
using Library.SystemModels;
using MirDB;
using C = Library.Network.ClientPackets;
using S = Library.Network.ServerPackets;

namespace Client.Scenes.Views
{
    public sealed class NPCBrimetixForgeDialog : DXWindow
    {
        /// <summary>
        /// The single-cell grids EquipmentCell, SpiritCell and SteelCell always use Grid[0].
        /// DismantleGrid holds up to ten linked items.
        /// </summary>
        public DXItemGrid DismantleGrid, EquipmentCell, SpiritCell, SteelCell;
        public DXButton DismantleButton, PromoteButton, CraftSteelButton;
        public DXLabel InfoLabel, PromoteHintLabel;

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        /// <summary>
        /// Only the hint and error texts use this value. The real spirit count to send comes from
        /// BrimetixForgeHelper.GetSpiritLinkCount.
        /// </summary>
        private const int BulkSpiritCount = 20;
        /// <summary>
        /// The last steel-craft packet sent. ProcessCraftResult reads its material slots to know
        /// which inventory cells to unlock.
        /// </summary>
        private C.NPCBrimetixCraft _pendingCraft;

        /// <summary>
        /// Opening the dialog also shows the inventory so items can be linked from it. Closing it
        /// releases every link in all four grids. If no inventory box exists, the method returns
        /// early and neither step runs.
        /// </summary>
        public override void OnIsVisibleChanged(bool oValue, bool nValue)
        {
            base.OnIsVisibleChanged(oValue, nValue);

            if (GameScene.Game?.InventoryBox == null) return;

            if (IsVisible)
                GameScene.Game.InventoryBox.Visible = true;
            else
            {
                DismantleGrid?.ClearLinks();
                EquipmentCell?.ClearLinks();
                SpiritCell?.ClearLinks();
                SteelCell?.ClearLinks();
            }
        }

        /// <summary>
        /// Builds a fixed layout in a 300x400 client area: the dismantle section at the top, then
        /// the three promote cells in a row, the hint label, and the Promote and Craft Steel
        /// buttons.
        /// </summary>
        public NPCBrimetixForgeDialog()
        {
            TitleLabel.Text = "Brimetix's Forge";
            SetClientSize(new Size(300, 400));
            HasFooter = false;

            InfoLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(10, 35),
                Size = new Size(280, 36),
                ForeColour = Color.Gold,
                Text = "Dismantle gear for materials or promote grade."
            };

            new DXLabel
            {
                Parent = this,
                Location = new Point(10, 72),
                Text = "Dismantle (level 23+ gear)",
                ForeColour = Color.White
            };

            DismantleGrid = new DXItemGrid
            {
                Parent = this,
                Location = new Point(10, 88),
                GridSize = new Size(5, 2),
                GridType = GridType.BrimetixDismantle,
                Linked = true
            };

            // The button's Y position comes from the grid's bottom edge plus 8, so it stays below
            // the grid if GridSize changes.
            DismantleButton = new DXButton
            {
                Parent = this,
                Location = new Point(10, DismantleGrid.Location.Y + DismantleGrid.Size.Height + 8),
                Size = new Size(100, DefaultHeight),
                Label = { Text = "Dismantle" }
            };

            // Collects every linked dismantle cell into one request. A cell with no link is
            // skipped, and no packet is sent when nothing is linked.
            DismantleButton.MouseClick += (o, e) =>
            {
                if (e.Button != MouseButtons.Left) return;

                var links = new List<CellLinkInfo>();
                foreach (var cell in DismantleGrid.Grid)
                {
                    if (cell?.Link == null) continue;
                    links.Add(new CellLinkInfo
                    {
                        GridType = cell.Link.GridType,
                        Slot = cell.Link.Slot,
                        Count = cell.LinkedCount
                    });
                    // The source inventory cell is locked before its link is dropped, so the item
                    // stays unusable until ProcessResult(S.NPCBrimetixDismantle) unlocks it
                    // through the returned links.
                    cell.Link.Locked = true;
                    cell.Link = null;
                }

                if (links.Count == 0) return;
                CEnvir.Enqueue(new C.NPCBrimetixDismantle { Links = links });
            };

            new DXLabel
            {
                Parent = this,
                Location = new Point(10, 195),
                Text = "Promote: Equipment | Spirit | Steel",
                ForeColour = Color.White
            };

            EquipmentCell = new DXItemGrid
            {
                Parent = this,
                Location = new Point(10, 215),
                GridSize = new Size(1, 1),
                GridType = GridType.BrimetixPromoteEquipment,
                Linked = true
            };
            // Changing the equipment changes the spirit requirement. So the spirit cell's linked
            // count is recomputed first, and then the hint text is updated.
            EquipmentCell.Grid[0].LinkChanged += (o, e) =>
            {
                RefreshSpiritLinkedCount();
                UpdatePromoteHint();
            };

            SpiritCell = new DXItemGrid
            {
                Parent = this,
                Location = new Point(70, 215),
                GridSize = new Size(1, 1),
                GridType = GridType.BrimetixPromoteSpirit,
                Linked = true
            };
            // Spirit and steel changes do not affect the required count, so only the hint is
            // refreshed.
            SpiritCell.Grid[0].LinkChanged += (o, e) => UpdatePromoteHint();

            SteelCell = new DXItemGrid
            {
                Parent = this,
                Location = new Point(130, 215),
                GridSize = new Size(1, 1),
                GridType = GridType.BrimetixPromoteSteel,
                Linked = true
            };
            SteelCell.Grid[0].LinkChanged += (o, e) => UpdatePromoteHint();

            PromoteHintLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(10, 255),
                Size = new Size(280, 36),
                ForeColour = Color.Silver,
                Text = "Add equipment to see spirit/steel requirements."
            };

            CraftSteelButton = new DXButton
            {
                Parent = this,
                Location = new Point(120, 295),
                Size = new Size(90, DefaultHeight),
                Label = { Text = "Craft Steel" }
            };
            CraftSteelButton.MouseClick += (o, e) =>
            {
                if (e.Button != MouseButtons.Left) return;
                TryCraftSteel();
            };

            PromoteButton = new DXButton
            {
                Parent = this,
                Location = new Point(10, 295),
                Size = new Size(100, DefaultHeight),
                Label = { Text = "Promote" }
            };

            // The promote packet is sent only after ValidatePromote succeeds. That check also
            // supplies spiritCount, the number of spirit items to send.
            PromoteButton.MouseClick += (o, e) =>
            {
                if (e.Button != MouseButtons.Left) return;

                var equipSlot = EquipmentCell.Grid[0];
                var spiritSlot = SpiritCell.Grid[0];
                var steelSlot = SteelCell.Grid[0];

                if (!ValidatePromote(equipSlot, spiritSlot, steelSlot, out var spiritCount))
                    return;

                var equipment = equipSlot.Link;
                var spirit = spiritSlot.Link;
                var steel = steelSlot.Link;
                // All three inventory sources are locked and the dialog cells unlinked before the
                // request goes out. ProcessResult(S.NPCBrimetixPromote) later consumes or unlocks
                // them using the slots echoed back.
                equipment.Locked = true;
                spirit.Locked = true;
                steel.Locked = true;
                EquipmentCell.Grid[0].Link = null;
                SpiritCell.Grid[0].Link = null;
                SteelCell.Grid[0].Link = null;

                // Equipment and steel always go as a count of 1. Only the spirit count varies,
                // either one higher-grade spirit or a bulk amount.
                CEnvir.Enqueue(new C.NPCBrimetixPromote
                {
                    Equipment = new CellLinkInfo
                    {
                        GridType = equipment.GridType,
                        Slot = equipment.Slot,
                        Count = 1
                    },
                    SpiritMaterial = new CellLinkInfo
                    {
                        GridType = spirit.GridType,
                        Slot = spirit.Slot,
                        Count = spiritCount
                    },
                    SteelMaterial = new CellLinkInfo
                    {
                        GridType = steel.GridType,
                        Slot = steel.Slot,
                        Count = 1
                    }
                });
            };
        }

        /// <summary>
        /// Sets the spirit cell's LinkedCount to what the helper says this equipment needs, capped
        /// at the stack size. For example, if the helper returns 20 and the stack holds 12,
        /// LinkedCount becomes 12, and ValidatePromote later refuses with "Need 20, have 12". It
        /// does nothing if any of the three items is missing or the helper returns 0 or less.
        /// </summary>
        private void RefreshSpiritLinkedCount()
        {
            var spiritSlot = SpiritCell?.Grid[0];
            var spirit = spiritSlot?.Link?.Item;
            var equipment = EquipmentCell?.Grid[0]?.Link?.Item;
            if (spiritSlot == null || spirit == null || equipment == null) return;

            int needed = BrimetixForgeHelper.GetSpiritLinkCount(equipment.Info, spirit.Info.Rarity, spirit.Count);
            if (needed > 0 && spiritSlot.LinkedCount != needed)
                spiritSlot.LinkedCount = Math.Min(needed, spirit.Count);
        }

        /// <summary>
        /// Shows the placeholder text with no equipment, a max-grade notice when GetNextRarity has
        /// no value, and otherwise both spirit options plus the steel grade needed. That steel
        /// grade is the equipment's effective rarity, not the next one.
        /// </summary>
        private void UpdatePromoteHint()
        {
            if (PromoteHintLabel == null) return;

            var equipment = EquipmentCell?.Grid[0]?.Link?.Item;
            if (equipment == null)
            {
                PromoteHintLabel.Text = "Add equipment to see spirit/steel requirements.";
                return;
            }

            var next = BrimetixForgeHelper.GetNextRarity(equipment.Info);
            if (!next.HasValue)
            {
                PromoteHintLabel.Text = "This equipment is already max grade.";
                return;
            }

            var steelRarity = BrimetixForgeHelper.GetEffectiveEquipmentRarity(equipment.Info);
            PromoteHintLabel.Text = $"Spirit: 1x ({next}) OR {BulkSpiritCount}x ({steelRarity})\n" +
                                    $"Steel: Brimetix Steel ({steelRarity}) — click Craft Steel";
        }

        /// <summary>Gibt true zurück wenn die Slots gültig sind, und die benötigte Spiritanzahl in spiritCount.</summary>
        private bool ValidatePromote(DXItemCell equipmentSlot, DXItemCell spiritSlot, DXItemCell steelSlot, out int spiritCount)
        {
            // The checks run in a fixed order: presence of all three items, item kinds, steel
            // grade, max grade, spirit option, linked count, stack count, and finally steel
            // points. Each failure posts one system chat line and returns false, and spiritCount
            // stays 0 unless the spirit count step is reached.
            spiritCount = 0;
            var equipmentCell = equipmentSlot?.Link;
            var spiritCell = spiritSlot?.Link;
            var steelCell = steelSlot?.Link;

            if (equipmentCell?.Item == null)
            {
                GameScene.Game.ReceiveChat("Place equipment in the left promote slot.", MessageType.System);
                return false;
            }

            if (spiritCell?.Item == null)
            {
                GameScene.Game.ReceiveChat("Place Brimetix Spirit in the middle slot.", MessageType.System);
                return false;
            }

            if (steelCell?.Item == null)
            {
                GameScene.Game.ReceiveChat("Place Brimetix Steel in the right slot (use Craft Steel).", MessageType.System);
                return false;
            }

            if (spiritCell.Item.Info == null || !BrimetixForgeHelper.IsSpirit(spiritCell.Item.Info))
            {
                GameScene.Game.ReceiveChat("Middle slot must be Brimetix Spirit.", MessageType.System);
                return false;
            }

            if (steelCell.Item.Info == null || !BrimetixForgeHelper.IsSteel(steelCell.Item.Info))
            {
                GameScene.Game.ReceiveChat("Right slot must be Brimetix Steel.", MessageType.System);
                return false;
            }

            // The steel must have exactly the equipment's effective rarity, not the rarity it will
            // be promoted to.
            var steelRarity = BrimetixForgeHelper.GetEffectiveEquipmentRarity(equipmentCell.Item.Info);
            if (steelCell.Item.Info.Rarity != steelRarity)
            {
                GameScene.Game.ReceiveChat($"Brimetix Steel must match equipment grade ({steelRarity}).", MessageType.System);
                return false;
            }

            var next = BrimetixForgeHelper.GetNextRarity(equipmentCell.Item.Info);
            if (!next.HasValue)
            {
                GameScene.Game.ReceiveChat("This equipment is already at maximum grade.", MessageType.System);
                return false;
            }

            // The count is computed before CanSpiritPromote runs, but it is returned only if every
            // later check also passes.
            spiritCount = BrimetixForgeHelper.GetSpiritLinkCount(equipmentCell.Item.Info, spiritCell.Item.Info.Rarity, spiritCell.Item.Count);
            if (!BrimetixForgeHelper.CanSpiritPromote(equipmentCell.Item.Info, spiritCell.Item.Info.Rarity))
            {
                GameScene.Game.ReceiveChat($"Spirit must be {next} x1 or {steelRarity} x{BulkSpiritCount}.", MessageType.System);
                return false;
            }

            // Checked against LinkedCount, the amount the player actually linked, and then against
            // the stack's own Count. Both must reach spiritCount.
            if (spiritSlot.LinkedCount < spiritCount)
            {
                GameScene.Game.ReceiveChat($"Not enough spirit linked. Need {spiritCount}, have {spiritSlot.LinkedCount}.", MessageType.System);
                return false;
            }

            if (spiritCell.Item.Count < spiritCount)
            {
                GameScene.Game.ReceiveChat($"Not enough spirit in inventory. Need {spiritCount}, have {spiritCell.Item.Count}.", MessageType.System);
                return false;
            }

            // A steel item with a Shape above 0 carries its own point value. Otherwise its points
            // come from its rarity. For example, equipment needing 5 points with steel whose Shape
            // is 3 is refused.
            int points = BrimetixForgeHelper.GetPromotePoints(equipmentCell.Item.Info);
            int steelPoints = steelCell.Item.Info.Shape > 0
                ? steelCell.Item.Info.Shape
                : BrimetixForgeHelper.GetPromotePoints(steelCell.Item.Info.Rarity);
            if (steelPoints < points)
            {
                GameScene.Game.ReceiveChat($"Steel needs {points} points. This steel has {steelPoints}.", MessageType.System);
                return false;
            }

            return true;
        }

        /// <summary>
        /// With no equipment linked, the steel grade defaults to Common. The first recipe whose
        /// result is steel of that grade is chosen.
        /// </summary>
        private void TryCraftSteel()
        {
            var equipment = EquipmentCell?.Grid[0]?.Link?.Item;
            var steelRarity = equipment?.Info != null
                ? BrimetixForgeHelper.GetEffectiveEquipmentRarity(equipment.Info)
                : Rarity.Common;

            var recipe = Globals.BrimetixForgeRecipeInfoList?.Binding
                .FirstOrDefault(x => BrimetixForgeHelper.IsSteel(x.Result) && x.Result?.Rarity == steelRarity);

            if (recipe == null)
            {
                GameScene.Game.ReceiveChat($"No Brimetix Steel recipe found for {steelRarity}. Run Game Features Seed.", MessageType.System);
                return;
            }

            // Takes the first inventory cell, in grid order, that holds each material with at
            // least the recipe amount. Later matches cannot replace it because of the null check.
            DXItemCell source1 = null, source2 = null;
            foreach (var cell in GameScene.Game.InventoryBox.Grid.Grid)
            {
                if (cell?.Item == null) continue;
                if (cell.Item.Info == recipe.Material1 && cell.Item.Count >= recipe.Material1Amount && source1 == null)
                    source1 = cell;
                if (recipe.Material2 != null && cell.Item.Info == recipe.Material2 && cell.Item.Count >= recipe.Material2Amount && source2 == null)
                    source2 = cell;
            }

            if (source1 == null)
            {
                GameScene.Game.ReceiveChat(
                    $"Missing {recipe.Material1?.ItemName} x{recipe.Material1Amount} in inventory.",
                    MessageType.System);
                return;
            }

            if (recipe.Material2 != null && source2 == null)
            {
                GameScene.Game.ReceiveChat(
                    $"Missing {recipe.Material2.ItemName} x{recipe.Material2Amount} in inventory.",
                    MessageType.System);
                return;
            }

            // Gold is checked only on the client here, and nothing is deducted locally.
            if (MapObject.User.Gold < recipe.GoldCost)
            {
                GameScene.Game.ReceiveChat($"Crafting costs {recipe.GoldCost:N0} gold.", MessageType.System);
                return;
            }

            var craft = new C.NPCBrimetixCraft
            {
                RecipeIndex = recipe.Index,
                Material1 = new CellLinkInfo
                {
                    GridType = GridType.Inventory,
                    Slot = source1.Slot,
                    Count = recipe.Material1Amount
                }
            };
            // The material cells stay locked until ProcessCraftResult unlocks them.
            source1.Locked = true;

            if (recipe.Material2 != null)
            {
                craft.Material2 = new CellLinkInfo
                {
                    GridType = GridType.Inventory,
                    Slot = source2.Slot,
                    Count = recipe.Material2Amount
                };
                source2.Locked = true;
            }

            // The packet is kept so the reply can unlock exactly these material slots.
            _pendingCraft = craft;
            CEnvir.Enqueue(craft);
            GameScene.Game.ReceiveChat($"Crafting {recipe.Result.ItemName}...", MessageType.System);
        }

        /// <summary>
        /// The links are unlocked whether or not the dismantle succeeded. The dismantle grid is
        /// cleared only on success.
        /// </summary>
        public void ProcessResult(S.NPCBrimetixDismantle p)
        {
            UnlockLinks(p.Links);
            if (!p.Success) return;
            DismantleGrid.ClearLinks();
        }

        /// <summary>
        /// When processed, the spirit and steel are removed from the inventory. The equipment is
        /// either removed, if destroyed, or replaced with the updated item. When not processed, all
        /// three cells are only unlocked. In every case the three promote cells lose their links
        /// afterward.
        /// </summary>
        public void ProcessResult(S.NPCBrimetixPromote p)
        {
            if (p.Processed)
            {
                ConsumeClientLink(p.SpiritMaterial);
                ConsumeClientLink(p.SteelMaterial);
                if (p.EquipmentDestroyed)
                    ConsumeClientLink(p.Equipment);
                else if (p.UpdatedEquipment != null)
                    ApplyUpdatedEquipment(p);
            }
            else
            {
                UnlockLink(p.Equipment);
                UnlockLink(p.SpiritMaterial);
                UnlockLink(p.SteelMaterial);
            }

            SpiritCell.ClearLinks();
            SteelCell.ClearLinks();
            EquipmentCell.ClearLinks();
        }

        /// <summary>
        /// Reads the item info currently in the target inventory slot before overwriting it, so the
        /// cache can resolve the promoted info from it and the server snapshot. If no info
        /// resolves, or the promotion failed, Complete() fills in the item instead.
        /// </summary>
        private static void ApplyUpdatedEquipment(S.NPCBrimetixPromote p)
        {
            var updated = p.UpdatedEquipment;
            if (updated == null) return;

            ItemInfo usualInfo = null;
            DXItemCell[] cells = GameScene.Game.InventoryBox.Grid.Grid;
            if (updated.Slot >= 0 && updated.Slot < cells.Length)
                usualInfo = cells[updated.Slot].Item?.Info;

            if (p.Success)
            {
                var resolvedInfo = BrimetixItemInfoCache.Resolve(usualInfo, p.PromotedSnapshot);
                if (resolvedInfo != null)
                {
                    updated.Info = resolvedInfo;
                    // The snapshot's InfoIndex wins when present. Otherwise the resolved info's
                    // own Index is used.
                    updated.InfoIndex = p.PromotedSnapshot?.InfoIndex ?? resolvedInfo.Index;
                }
                else
                    updated.Complete();
            }
            else if (p.UpdatedEquipment != null)
            {
                updated.Complete();
            }

            // Indexes the inventory grid by the updated item's slot. An out-of-range slot leaves
            // the inventory unchanged.
            if (updated.Slot >= 0 && updated.Slot < cells.Length)
            {
                cells[updated.Slot].Locked = false;
                cells[updated.Slot].Item = updated;
                cells[updated.Slot].RefreshItem();
            }
        }

        /// <summary>
        /// Unlocks the inventory cell and subtracts the used amount. For example, Count 3 from a
        /// stack of 5 leaves 2. A Count of 0 or less, or one that reaches the stack size, removes
        /// the item entirely. Links outside the inventory grid or with an out-of-range slot are
        /// ignored.
        /// </summary>
        private static void ConsumeClientLink(CellLinkInfo link)
        {
            if (link == null || link.GridType != GridType.Inventory) return;
            DXItemCell[] cells = GameScene.Game?.InventoryBox?.Grid?.Grid;
            if (cells == null || link.Slot < 0 || link.Slot >= cells.Length) return;

            DXItemCell cell = cells[link.Slot];
            cell.Locked = false;
            if (cell.Item == null) return;

            if (link.Count <= 0 || link.Count >= cell.Item.Count)
                cell.Item = null;
            else
                cell.Item.Count -= link.Count;

            cell.RefreshItem();
        }

        private static void UnlockLinks(List<CellLinkInfo> links)
        {
            if (links == null) return;
            foreach (var link in links)
                UnlockLink(link);
        }

        /// <summary>
        /// Only unlocks an inventory cell, and never changes its item. Null links, other grid types
        /// and out-of-range slots are ignored.
        /// </summary>
        private static void UnlockLink(CellLinkInfo link)
        {
            if (link == null || link.GridType != GridType.Inventory) return;
            DXItemCell[] cells = GameScene.Game?.InventoryBox?.Grid?.Grid;
            if (cells == null || link.Slot < 0 || link.Slot >= cells.Length) return;
            cells[link.Slot].Locked = false;
        }

        public void ProcessCraftResult(S.NPCBrimetixCraft p)
        {
            // Only the material cells that TryCraftSteel locked are unlocked, so cells locked for
            // a pending promote or dismantle stay locked.
            UnlockLink(_pendingCraft?.Material1);
            UnlockLink(_pendingCraft?.Material2);

            // On failure no message is shown here. Only the unlocking above happens.
            if (p.Success)
                GameScene.Game.ReceiveChat("Brimetix craft successful. Check your inventory.", MessageType.System);
        }

        /// <summary>
        /// Gear qualifies for dismantling if it is not flagged Worthless, has a RequiredAmount of
        /// at least 23 (22 is rejected, 23 accepted), and is one of seven equipment item types.
        /// </summary>
        private static bool IsBrimetixEquipment(ClientUserItem item)
        {
            if (item == null) return false;
            if ((item.Flags & UserItemFlags.Worthless) == UserItemFlags.Worthless) return false;
            if (item.Info.RequiredAmount < 23) return false;
            switch (item.Info.ItemType)
            {
                case ItemType.Weapon:
                case ItemType.Armour:
                case ItemType.Shoes:
                case ItemType.Helmet:
                case ItemType.Amulet:
                case ItemType.Ring:
                case ItemType.Bracelet:
                    return true;
            }
            return false;
        }

        public bool CanLinkToDismantle(ClientUserItem item) => IsBrimetixEquipment(item);

        /// <summary>
        /// Same Worthless and item-type test as dismantling, but with no RequiredAmount threshold,
        /// so low-level gear can be promoted.
        /// </summary>
        public bool CanLinkToPromoteEquipment(ClientUserItem item)
        {
            if (item == null) return false;
            if ((item.Flags & UserItemFlags.Worthless) == UserItemFlags.Worthless) return false;
            switch (item.Info.ItemType)
            {
                case ItemType.Weapon:
                case ItemType.Armour:
                case ItemType.Shoes:
                case ItemType.Helmet:
                case ItemType.Amulet:
                case ItemType.Ring:
                case ItemType.Bracelet:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The spirit and steel slots accept any non-null item the helper classifies as spirit or
        /// steel. Grade is checked only later, in ValidatePromote.
        /// </summary>
        public bool CanLinkToPromoteSpirit(ClientUserItem item) => item != null && BrimetixForgeHelper.IsSpirit(item.Info);
        public bool CanLinkToPromoteSteel(ClientUserItem item) => item != null && BrimetixForgeHelper.IsSteel(item.Info);
    }
}

/*
 * Shows five saved outfit slots and the seven equipment items stored in the selected one, using
 * the last WardrobeInfo packet received. Opening the window requests that packet. UpdateInfo
 * stores the packet and calls RefreshView, which updates the button highlight, the name box, the
 * item cells and the labels for SelectedSlot. The Save, Wear and Reset buttons each enqueue a
 * packet carrying SelectedSlot, and the view changes only when new data arrives through
 * UpdateInfo. The item cells use SlotItems as their grid, so cell i shows whatever RefreshView
 * puts in SlotItems[i].
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Network = Library.Network;

namespace Client.Scenes.Views
{
    public sealed class WardrobeDialog : DXWindow
    {
        /// <summary>
        /// The order here fixes index i in SlotItems, SlotCells, SlotLabels and the constructor's
        /// emptyImages.
        /// </summary>
        private readonly EquipmentSlot[] Slots = { EquipmentSlot.Weapon, EquipmentSlot.Armour, EquipmentSlot.Necklace, EquipmentSlot.BraceletL, EquipmentSlot.BraceletR, EquipmentSlot.RingL, EquipmentSlot.RingR };
        public DXButton[] OutfitButtons;
        public DXTextBox NameBox;
        public DXItemCell[] SlotCells;
        public DXLabel[] SlotLabels;
        public DXButton SaveButton, WearButton, ResetButton;
        public DXLabel HelpLabel;

        /// <summary>
        /// The shared item grid read by the read-only inspect cells.
        /// </summary>
        private readonly ClientUserItem[] SlotItems;
        private Network.ServerPackets.WardrobeInfo Data;
        /// <summary>
        /// Starts at 0, so Set 1 is selected first. A set is found by its Slot field, not by its
        /// position in the list.
        /// </summary>
        private int SelectedSlot;

        public override WindowType Type => WindowType.WardrobeBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public WardrobeDialog()
        {
            TitleLabel.Text = "Wardrobe";
            SetClientSize(new Size(420, 430));
            Movable = true;

            OutfitButtons = new DXButton[5];
            for (int i = 0; i < OutfitButtons.Length; i++)
            {
                // Copied so that each click handler keeps its own index instead of the loop
                // variable.
                int slot = i;
                OutfitButtons[i] = new DXButton
                {
                    Parent = this,
                    Location = new Point(ClientArea.X + 12 + i * 80, ClientArea.Y + 8),
                    Size = new Size(74, 22),
                    ButtonType = ButtonType.SmallButton,
                    Label = { Text = "Set " + (i + 1) }
                };
                OutfitButtons[i].MouseClick += (o, e) => SelectSlot(slot);
            }

            new DXLabel { Parent = this, Location = new Point(ClientArea.X + 12, ClientArea.Y + 40), Text = "Name", ForeColour = Color.FromArgb(198, 166, 99), IsControl = false };
            NameBox = new DXTextBox { Parent = this, Location = new Point(ClientArea.X + 70, ClientArea.Y + 38), Size = new Size(200, 18) };

            SlotItems = new ClientUserItem[Slots.Length];
            SlotCells = new DXItemCell[Slots.Length];
            SlotLabels = new DXLabel[Slots.Length];

            // One interface image per entry in Slots, drawn faintly by DrawEmpty while the cell
            // has no item.
            int[] emptyImages = { 35, 34, 33, 32, 32, 31, 31 };

            for (int i = 0; i < Slots.Length; i++)
            {
                int y = ClientArea.Y + 68 + i * 40;
                SlotCells[i] = new DXItemCell
                {
                    Parent = this,
                    Location = new Point(ClientArea.X + 12, y),
                    FixedBorder = true,
                    Border = true,
                    ItemGrid = SlotItems,
                    Slot = i,
                    GridType = GridType.Inspect,
                    ReadOnly = true
                };
                int emptyImage = emptyImages[i];
                SlotCells[i].BeforeDraw += (o, e) => DrawEmpty((DXItemCell)o, emptyImage);

                SlotLabels[i] = new DXLabel
                {
                    Parent = this,
                    Location = new Point(ClientArea.X + 56, y + 8),
                    AutoSize = false,
                    Size = new Size(348, 24),
                    ForeColour = Color.Gray,
                    Text = SlotTitle(Slots[i]) + ": Empty",
                    IsControl = false
                };
            }

            SaveButton = new DXButton { Parent = this, Location = new Point(ClientArea.X + 12, ClientArea.Y + 352), Size = new Size(128, 26), ButtonType = ButtonType.SmallButton, Label = { Text = "Save Current" } };
            // Saves under the selected slot with the name box text, falling back to an empty name
            // if NameBox is null.
            SaveButton.MouseClick += (o, e) => CEnvir.Enqueue(new Network.ClientPackets.WardrobeSave { Slot = SelectedSlot, Name = NameBox != null ? NameBox.TextBox.Text : "" });

            WearButton = new DXButton { Parent = this, Location = new Point(ClientArea.X + 148, ClientArea.Y + 352), Size = new Size(128, 26), ButtonType = ButtonType.SmallButton, Label = { Text = "Wear Outfit" } };
            WearButton.MouseClick += (o, e) => CEnvir.Enqueue(new Network.ClientPackets.WardrobeWear { Slot = SelectedSlot });

            ResetButton = new DXButton { Parent = this, Location = new Point(ClientArea.X + 284, ClientArea.Y + 352), Size = new Size(124, 26), ButtonType = ButtonType.SmallButton, Label = { Text = "Reset" } };
            ResetButton.MouseClick += (o, e) => CEnvir.Enqueue(new Network.ClientPackets.WardrobeClear { Slot = SelectedSlot });

            HelpLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 12, ClientArea.Y + 384),
                AutoSize = false,
                Size = new Size(396, 40),
                ForeColour = Color.FromArgb(198, 166, 99),
                Text = "Hover a saved item to see its stats. Wear pulls those items from your inventory or current equipment.",
                IsControl = false
            };
        }

        public override void OnVisibleChanged(bool oValue, bool nValue)
        {
            base.OnVisibleChanged(oValue, nValue);
            // The SaveButton check skips the request until the constructor has built the buttons.
            if (Visible && SaveButton != null) CEnvir.Enqueue(new Network.ClientPackets.WardrobeRequestInfo());
        }

        public void UpdateInfo(Network.ServerPackets.WardrobeInfo packet)
        {
            // Packets that arrive after disposal are ignored.
            if (IsDisposed || OutfitButtons == null) return;
            Data = packet;
            // A null set list is replaced with an empty one, so the lookups below can loop over it
            // without a null check.
            if (Data.Sets == null) Data.Sets = new List<Network.ServerPackets.ClientWardrobeSet>();
            RefreshView();
        }

        private void SelectSlot(int slot)
        {
            SelectedSlot = slot;
            RefreshView();
        }

        private void RefreshView()
        {
            if (OutfitButtons == null) return;
            Network.ServerPackets.ClientWardrobeSet selected = GetSelectedSet();
            for (int i = 0; i < OutfitButtons.Length; i++)
            {
                if (OutfitButtons[i] == null) continue;
                OutfitButtons[i].Label.Text = "Set " + (i + 1);
                if (OutfitButtons[i].Label != null)
                    OutfitButtons[i].Label.ForeColour = i == SelectedSlot ? Color.Gold : Color.White;
            }

            // Each refresh, including every slot change, overwrites typed text with the stored
            // name or a default; slot 2 gives "Outfit 3".
            if (NameBox != null && NameBox.TextBox != null)
                NameBox.TextBox.Text = selected != null && !string.IsNullOrEmpty(selected.Name) ? selected.Name : "Outfit " + (SelectedSlot + 1);

            if (SlotItems == null || SlotLabels == null) return;
            for (int i = 0; i < Slots.Length; i++)
            {
                Network.ServerPackets.ClientWardrobeItem wardrobeItem = GetItem(selected, Slots[i]);
                ClientUserItem item = wardrobeItem != null && wardrobeItem.Item != null ? wardrobeItem.Item : null;
                SlotItems[i] = item;
                if (SlotCells != null && SlotCells[i] != null) SlotCells[i].Item = item;
                if (SlotLabels[i] == null) continue;

                string text = "Empty";
                Color color = Color.Gray;
                // An item index above zero with no resolvable item means the outfit references an
                // item the client cannot show, so it is labelled "Missing" in orange.
                if (wardrobeItem != null && wardrobeItem.ItemIndex > 0)
                {
                    if (item != null && item.Info != null)
                    {
                        text = item.Info.ItemName;
                        color = Color.White;
                    }
                    else
                    {
                        text = "Missing";
                        color = Color.Orange;
                    }
                }

                SlotLabels[i].Text = SlotTitle(Slots[i]) + ": " + text;
                SlotLabels[i].ForeColour = color;
            }
        }

        /// <summary>
        /// Centres the placeholder image in an empty cell at 0.2 opacity. With a 36 px cell and a
        /// 24 px image, the image is drawn 6 px in from the cell's display area.
        /// </summary>
        private void DrawEmpty(DXItemCell cell, int index)
        {
            if (DXControl.InterfaceLibrary == null || cell == null || cell.Item != null) return;
            Size size = DXControl.InterfaceLibrary.GetSize(index);
            int x = (cell.Size.Width - size.Width) / 2 + cell.DisplayArea.X;
            int y = (cell.Size.Height - size.Height) / 2 + cell.DisplayArea.Y;
            DXControl.InterfaceLibrary.Draw(index, x, y, System.Drawing.Color.White, false, 0.2F, ImageType.Image);
        }

        private Network.ServerPackets.ClientWardrobeSet GetSelectedSet() { return GetSet(SelectedSlot); }

        /// <summary>
        /// Returns the first set whose Slot matches, or null if there is no packet or no such set.
        /// </summary>
        private Network.ServerPackets.ClientWardrobeSet GetSet(int slot)
        {
            if (Data == null || Data.Sets == null) return null;
            foreach (Network.ServerPackets.ClientWardrobeSet set in Data.Sets)
                if (set != null && set.Slot == slot) return set;
            return null;
        }

        /// <summary>
        /// The item's EquipmentSlot is stored as an int, so the enum is cast before comparing; null
        /// is returned for a missing set or slot.
        /// </summary>
        private static Network.ServerPackets.ClientWardrobeItem GetItem(Network.ServerPackets.ClientWardrobeSet set, EquipmentSlot slot)
        {
            if (set == null || set.Items == null) return null;
            foreach (Network.ServerPackets.ClientWardrobeItem item in set.Items)
                if (item != null && item.EquipmentSlot == (int)slot) return item;
            return null;
        }

        /// <summary>
        /// Display names for the seven wardrobe slots; any other slot falls back to the enum name.
        /// </summary>
        private static string SlotTitle(EquipmentSlot slot)
        {
            switch (slot)
            {
                case EquipmentSlot.Weapon: return "Weapon";
                case EquipmentSlot.Armour: return "Armour";
                case EquipmentSlot.Necklace: return "Necklace";
                case EquipmentSlot.BraceletL: return "Bracelet L";
                case EquipmentSlot.BraceletR: return "Bracelet R";
                case EquipmentSlot.RingL: return "Ring L";
                case EquipmentSlot.RingR: return "Ring R";
                default: return slot.ToString();
            }
        }
    }
}

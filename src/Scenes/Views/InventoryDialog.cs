/*
 * Builds an item grid of 8 columns over the inventory slots, sizes the window around it, and hooks
 * a click on each cell to UseItem. UseItem acts only for the speed, fortune and strength tonic
 * effects, opening the companion selection box with a link to one unit from that cell's slot.
 */
using System.Drawing;
using Client.Controls;
using Client.UserModels;
using Library;

namespace Client.Scenes.Views
{
    /// <summary>The character's inventory: one cell a slot, showing the items the server sends (GameScene.Inventory).</summary>
    public sealed class InventoryDialog : DXWindow
    {
        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public DXItemGrid Grid;

        public InventoryDialog()
        {
            TitleLabel.Text = "Inventory";
            Movable = true;

            // The row count is Globals.InventorySize / 8 in integer division, so any remainder
            // slots past a full row get no cell.
            Grid = new DXItemGrid
            {
                Parent = this,
                GridType = GridType.Inventory,
                GridSize = new Size(8, Globals.InventorySize / 8),
            };
            // This leaves a 5-pixel margin on each side of the grid, and the grid is placed after
            // it because ClientArea follows the client size.
            SetClientSize(new Size(Grid.Size.Width + 10, Grid.Size.Height + 10));
            Grid.Location = new Point(ClientArea.X + 5, ClientArea.Y + 5);

            foreach (DXItemCell cell in Grid.Grid)
                cell.MouseClick += (o, e) => UseItem(cell);
        }

        /// <summary>A click uses the item: a companion tonic asks which companion takes it.</summary>
        private static void UseItem(DXItemCell cell)
        {
            // An empty cell or an item without info falls back to None and does nothing.
            ItemEffect effect = cell.Item?.Info?.Effect ?? ItemEffect.None;
            if (effect == ItemEffect.SpeedTonic || effect == ItemEffect.FortuneTonic || effect == ItemEffect.StrengthTonic)
                GameScene.Game.CompanionStatPotSelectBox.SetLinkAndShow(new CellLinkInfo { GridType = cell.GridType, Slot = cell.Slot, Count = 1 });
        }
    }
}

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

            Grid = new DXItemGrid
            {
                Parent = this,
                GridType = GridType.Inventory,
                GridSize = new Size(8, Globals.InventorySize / 8),
            };
            SetClientSize(new Size(Grid.Size.Width + 10, Grid.Size.Height + 10));
            Grid.Location = new Point(ClientArea.X + 5, ClientArea.Y + 5);
        }
    }
}

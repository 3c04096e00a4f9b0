using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.Envir;
using Client.Scenes;
using Client.Scenes.Views;
using Library;

namespace Client.Controls
{
    /// <summary>
    /// One slot of an item grid (ItemGrid[Slot]). Item art is not shipped, so the item is drawn as a placeholder: its name,
    /// and its count in the corner when ShowCountLabel. A ReadOnly cell only shows its item.
    /// </summary>
    public class DXItemCell : DXControl
    {
        public const int CellWidth = 36, CellHeight = 36;

        public ClientUserItem[] ItemGrid { get; set; }
        public int Slot { get; set; }
        public GridType GridType { get; set; }
        public bool ReadOnly { get; set; }
        public bool FixedBorder { get; set; }
        public bool FixedBorderColour { get; set; }

        private bool _showCountLabel = true;
        public bool ShowCountLabel
        {
            get => _showCountLabel;
            set
            {
                _showCountLabel = value;
                RefreshItem();
            }
        }

        /// <summary>The cell picked in the inventory, to be linked into a linked cell with the next click.</summary>
        public static DXItemCell SelectedCell { get; private set; }

        /// <summary>A cell of a linked grid (Brimetix's forge) shows the inventory cell linked into it.</summary>
        public bool Linked { get; set; }

        private DXItemCell _link;
        public DXItemCell Link
        {
            get => _link;
            set
            {
                if (_link == value) return;
                _link = value;
                LinkedCount = value?.Item?.Count ?? 0;
                LinkChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private long _linkedCount;
        public long LinkedCount
        {
            get => _linkedCount;
            set
            {
                _linkedCount = value;
                RefreshItem();
            }
        }

        /// <summary>An item sent to the server in a request, until the answer comes.</summary>
        private bool _locked;
        public bool Locked
        {
            get => _locked;
            set
            {
                _locked = value;
                RefreshItem();
            }
        }

        public event EventHandler LinkChanged;

        public ClientUserItem Item
        {
            get => ItemGrid != null && Slot >= 0 && Slot < ItemGrid.Length ? ItemGrid[Slot] : null;
            set
            {
                if (ItemGrid == null || Slot < 0 || Slot >= ItemGrid.Length) return;
                ItemGrid[Slot] = value;
                RefreshItem();
            }
        }

        private readonly DXLabel _nameLabel, _countLabel;

        public DXItemCell()
        {
            Size = new Size(CellWidth, CellHeight);
            BackColour = Color.FromArgb(24, 24, 24);
            _nameLabel = new DXLabel { Parent = this, IsControl = false, AutoSize = false, Font = new Font(Config.FontName, 6F), DrawFormat = TextFormatFlags.WordBreak | TextFormatFlags.HorizontalCenter };
            _countLabel = new DXLabel { Parent = this, IsControl = false, AutoSize = false, ForeColour = Color.Yellow, Font = new Font(Config.FontName, 6F), DrawFormat = TextFormatFlags.Right | TextFormatFlags.Bottom };
            Layout();
        }

        public override void OnSizeChanged(Size oValue, Size nValue)
        {
            base.OnSizeChanged(oValue, nValue);
            Layout();
        }

        private void Layout()
        {
            if (_countLabel == null) return;
            _nameLabel.Location = new Point(1, 1);
            _nameLabel.Size = _countLabel.Size = new Size(Size.Width - 2, Size.Height - 2);
            _countLabel.Location = new Point(1, 1);
        }

        /// <summary>Shows the grid's item in this slot (or the linked one, with the count linked) again.</summary>
        public void RefreshItem()
        {
            if (_nameLabel == null) return;
            ClientUserItem item = Item ?? Link?.Item;
            long count = Link != null ? LinkedCount : item?.Count ?? 0;
            _nameLabel.Text = item?.Info?.ItemName ?? string.Empty;
            _nameLabel.ForeColour = Locked ? Color.Gray : Color.White;
            _countLabel.Text = item != null && ShowCountLabel && count > 1 ? count.ToString() : string.Empty;
            Hint = item?.Info == null ? null : $"{item.Info.ItemName} x{count}";
        }

        /// <summary>
        /// A click on an item of the inventory picks it while Brimetix's forge is open; a click on a cell of the forge then
        /// links the picked item into it, if the forge takes it there, or else takes out what is linked.
        /// </summary>
        public override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (!Enabled) return;

            NPCBrimetixForgeDialog forge = GameScene.Game?.NPCBrimetixForgeBox;
            if (Linked)
            {
                DXItemCell source = SelectedCell;
                Select(null);
                if (source == null) Link = null;
                else if (forge != null && CanLink(forge, source.Item) && !Parent.Controls.OfType<DXItemCell>().Any(x => x.Link == source)) Link = source;
            }
            else if (GridType == GridType.Inventory && !ReadOnly && Item != null && !Locked && forge?.IsVisible == true)
                Select(SelectedCell == this ? null : this);
        }

        private bool CanLink(NPCBrimetixForgeDialog forge, ClientUserItem item)
        {
            switch (GridType)
            {
                case GridType.BrimetixDismantle: return forge.CanLinkToDismantle(item);
                case GridType.BrimetixPromoteEquipment: return forge.CanLinkToPromoteEquipment(item);
                case GridType.BrimetixPromoteSpirit: return forge.CanLinkToPromoteSpirit(item);
                case GridType.BrimetixPromoteSteel: return forge.CanLinkToPromoteSteel(item);
                default: return false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && SelectedCell == this) Select(null);
            base.Dispose(disposing);
        }

        private static void Select(DXItemCell cell)
        {
            if (SelectedCell != null) SelectedCell.BorderColour = Color.FromArgb(198, 166, 99);
            SelectedCell = cell;
            if (cell != null) cell.BorderColour = Color.Lime;
        }
    }

    /// <summary>A grid of item cells, GridSize columns by rows, over one array of items (ItemGrid).</summary>
    public class DXItemGrid : DXControl
    {
        public DXItemCell[] Grid { get; private set; } = new DXItemCell[0];

        private Size _gridSize;
        public Size GridSize
        {
            get => _gridSize;
            set
            {
                _gridSize = value;
                foreach (DXItemCell cell in Grid) cell.Dispose();

                Grid = new DXItemCell[value.Width * value.Height];
                for (int i = 0; i < Grid.Length; i++)
                    Grid[i] = new DXItemCell
                    {
                        Parent = this,
                        Slot = i,
                        GridType = GridType,
                        ReadOnly = ReadOnly,
                        Linked = Linked,
                        ItemGrid = ItemGrid,
                        Border = true,
                        Location = new Point(i % value.Width * (DXItemCell.CellWidth + 1), i / value.Width * (DXItemCell.CellHeight + 1)),
                    };
                Size = new Size(value.Width * (DXItemCell.CellWidth + 1) + 1, value.Height * (DXItemCell.CellHeight + 1) + 1);
                RefreshItems();
            }
        }

        private GridType _gridType;
        public GridType GridType
        {
            get => _gridType;
            set
            {
                _gridType = value;
                foreach (DXItemCell cell in Grid) cell.GridType = value;
            }
        }

        private bool _readOnly;
        public bool ReadOnly
        {
            get => _readOnly;
            set
            {
                _readOnly = value;
                foreach (DXItemCell cell in Grid) cell.ReadOnly = value;
            }
        }

        private bool _linked;
        /// <summary>The cells take links to inventory cells (Brimetix's forge) instead of items of their own.</summary>
        public bool Linked
        {
            get => _linked;
            set
            {
                _linked = value;
                foreach (DXItemCell cell in Grid) cell.Linked = value;
            }
        }

        public void ClearLinks()
        {
            foreach (DXItemCell cell in Grid) cell.Link = null;
        }

        private ClientUserItem[] _itemGrid;
        /// <summary>The items the cells show, by slot.</summary>
        public ClientUserItem[] ItemGrid
        {
            get => _itemGrid;
            set
            {
                _itemGrid = value;
                foreach (DXItemCell cell in Grid) cell.ItemGrid = value;
                RefreshItems();
            }
        }

        private void RefreshItems()
        {
            foreach (DXItemCell cell in Grid) cell.RefreshItem();
        }
    }
}

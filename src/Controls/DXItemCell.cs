using System.Drawing;
using System.Windows.Forms;
using Client.Envir;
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

        /// <summary>Shows the grid's item in this slot again.</summary>
        public void RefreshItem()
        {
            if (_nameLabel == null) return;
            ClientUserItem item = Item;
            _nameLabel.Text = item?.Info?.ItemName ?? string.Empty;
            _countLabel.Text = item != null && ShowCountLabel && item.Count > 1 ? item.Count.ToString() : string.Empty;
            Hint = item?.Info == null ? null : $"{item.Info.ItemName} x{item.Count}";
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

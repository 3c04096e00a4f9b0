using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Client.Controls
{
    /// <summary>A list of rows (DXListBoxItem), one selected at a time.</summary>
    public class DXListBox : DXControl
    {
        public const int RowHeight = 16;

        private DXListBoxItem _selectedItem;
        public DXListBoxItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem == value) return;
                if (_selectedItem != null) _selectedItem.BackColour = Color.Empty;
                _selectedItem = value;
                if (value != null) value.BackColour = Color.FromArgb(80, 80, 125);
                selectedItemChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler selectedItemChanged;

        public DXListBox()
        {
            Border = true;
            BackColour = Color.FromArgb(16, 16, 16);
        }

        /// <summary>Selects the row whose Item equals the value, or none.</summary>
        public void SelectItem(object item)
        {
            SelectedItem = Controls.OfType<DXListBoxItem>().FirstOrDefault(x => Equals(x.Item, item));
        }

        /// <summary>Stacks the rows from the top, each as wide as the list.</summary>
        public override void Process()
        {
            int y = 1;
            foreach (DXListBoxItem row in Controls.OfType<DXListBoxItem>())
            {
                row.Location = new Point(1, y);
                row.Size = new Size(Size.Width - 2, RowHeight);
                y += RowHeight;
            }
            base.Process();
        }
    }

    public class DXListBoxItem : DXControl
    {
        public DXLabel Label { get; }
        public object Item { get; set; }

        public DXListBoxItem()
        {
            Label = new DXLabel { Parent = this, IsControl = false, Location = new Point(3, 1) };
        }

        public override void OnMouseClick(MouseEventArgs e)
        {
            if (Enabled && Parent is DXListBox list) list.SelectedItem = this;
            base.OnMouseClick(e);
        }

        /// <summary>A selected row that goes leaves its list with no selection, unless the whole list goes with it.</summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Parent is DXListBox list && !list.IsDisposed && list.SelectedItem == this) list.SelectedItem = null;
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Shows the selected row of its list; a click drops the list down over the scene below it, and choosing a row closes it.
    /// </summary>
    public class DXComboBox : DXControl
    {
        public DXListBox ListBox { get; }
        private readonly DXLabel _label;

        public int DropDownHeight { get; set; } = 200;

        /// <summary>The selected row's Item; setting it selects the row whose Item equals the value.</summary>
        public object SelectedItem
        {
            get => ListBox.SelectedItem?.Item;
            set => ListBox.SelectItem(value);
        }

        public event EventHandler SelectedItemChanged;

        public DXComboBox()
        {
            Border = true;
            BackColour = Color.FromArgb(16, 16, 16);
            _label = new DXLabel { Parent = this, IsControl = false, Location = new Point(3, 1) };
            ListBox = new DXListBox { Visible = false };
            ListBox.selectedItemChanged += (o, e) =>
            {
                _label.Text = ListBox.SelectedItem?.Label.Text ?? string.Empty;
                ListBox.Visible = false;
                SelectedItemChanged?.Invoke(this, EventArgs.Empty);
            };
            ListBox.MouseClick += (o, e) => ListBox.Visible = false;
        }

        public override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (!Enabled) return;

            // The list hangs from the scene, so that the combo's window does not clip it.
            DXControl root = this;
            while (root.Parent != null) root = root.Parent;
            Rectangle area = DisplayArea, rootArea = root.DisplayArea;

            ListBox.Parent = root;
            ListBox.Location = new Point(area.X - rootArea.X, area.Bottom - rootArea.Y);
            int rows = ListBox.Controls.OfType<DXListBoxItem>().Count();
            ListBox.Size = new Size(Size.Width, Math.Min(DropDownHeight, rows * DXListBox.RowHeight + 2));
            ListBox.Visible = !ListBox.Visible;
            ListBox.BringToFront();
        }

        public override void OnIsVisibleChanged(bool oValue, bool nValue)
        {
            base.OnIsVisibleChanged(oValue, nValue);
            if (!nValue) ListBox.Visible = false;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing) ListBox.Dispose();
        }
    }
}

/*
 * Puts a label and a square box side by side and sizes the checkbox to fit both. The box is laid
 * out again whenever the label's size changes. Clicking anywhere on an enabled checkbox flips
 * Checked, which recolours the box and raises CheckedChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Client.Controls
{
    /// <summary>A label with a box after it; a click on either ticks or clears the box.</summary>
    public class DXCheckBox : DXControl
    {
        private const int BoxSize = 12;

        public DXLabel Label { get; }
        private readonly DXControl _box;

        private bool _checked;
        public bool Checked
        {
            get => _checked;
            set
            {
                // Setting the same value does nothing, so CheckedChanged fires only on a real
                // change.
                if (_checked == value) return;
                _checked = value;
                _box.BackColour = value ? Color.FromArgb(198, 166, 99) : Color.FromArgb(16, 16, 16);
                CheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler CheckedChanged;

        public DXCheckBox()
        {
            Label = new DXLabel { Parent = this, IsControl = false };
            _box = new DXControl { Parent = this, IsControl = false, Border = true, BackColour = Color.FromArgb(16, 16, 16), Size = new Size(BoxSize, BoxSize) };
            // Label text changes resize the label, so this keeps the box 3 pixels past the label's
            // right edge.
            Label.SizeChanged += (o, e) => Layout();
            Layout();
        }

        private void Layout()
        {
            _box.Location = new Point(Label.Size.Width + 3, 1);
            // The height is the label's height or box plus 2, whichever is larger: a 12-high label
            // gives max(14, 12) = 14.
            Size = new Size(_box.Location.X + BoxSize, Math.Max(BoxSize + 2, Label.Size.Height));
        }

        public override void OnMouseClick(MouseEventArgs e)
        {
            // Setting Checked raises CheckedChanged before the base class raises MouseClick.
            if (Enabled) Checked = !Checked;
            base.OnMouseClick(e);
        }
    }
}

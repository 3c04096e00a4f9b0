using System;
using System.Drawing;
using System.Windows.Forms;
using Client.Envir;

namespace Client.Controls
{
    /// <summary>
    /// A text box: a real Windows Forms TextBox, placed on the main form over this control while it is shown.
    /// </summary>
    public class DXTextBox : DXControl
    {
        public TextBox TextBox { get; }

        private bool _readOnly, _editable = true;
        public bool ReadOnly
        {
            get => _readOnly;
            set
            {
                _readOnly = value;
                TextBox.ReadOnly = ReadOnly || !Editable;
            }
        }
        public bool Editable
        {
            get => _editable;
            set
            {
                _editable = value;
                TextBox.ReadOnly = ReadOnly || !Editable;
                TextBox.TabStop = value;
            }
        }

        public int MaxLength
        {
            get => TextBox.MaxLength;
            set => TextBox.MaxLength = value;
        }

        /// <summary>Raised when the text changes.</summary>
        public event EventHandler ValueChanged;

        public DXTextBox()
        {
            Size = new Size(100, DefaultHeight);
            TextBox = new TextBox
            {
                BorderStyle = BorderStyle.FixedSingle,
                TabStop = false,
                BackColor = Color.FromArgb(16, 16, 16),
                ForeColor = ForeColour,
                Font = new Font(Config.FontName, CEnvir.FontSize(8F)),
            };
            TextBox.TextChanged += (o, e) => ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnForeColourChanged()
        {
            if (TextBox != null) TextBox.ForeColor = ForeColour;
        }

        /// <summary>Keeps the text box on the main form, over this control.</summary>
        public override void Process()
        {
            base.Process();
            if (CEnvir.Target == null || TextBox.IsDisposed) return;

            if (TextBox.Parent != CEnvir.Target) CEnvir.Target.Controls.Add(TextBox);
            TextBox.Bounds = DisplayArea;
            TextBox.Enabled = Enabled;
        }

        /// <summary>A hidden text box is taken off the form; one that had the focus gives it back to the form.</summary>
        public override void OnIsVisibleChanged(bool oValue, bool nValue)
        {
            base.OnIsVisibleChanged(oValue, nValue);
            if (nValue) return;
            bool focused = TextBox.ContainsFocus;
            TextBox.Parent = null;
            if (focused) CEnvir.Target?.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            bool focused = TextBox.ContainsFocus;
            base.Dispose(disposing);
            if (!disposing) return;
            TextBox.Dispose();
            if (focused) CEnvir.Target?.Focus();
        }
    }
}

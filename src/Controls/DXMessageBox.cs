/*
 * Defines two prompts on DXWindow: a message box with Yes and No or a single OK, and a window that
 * asks for one line of text. Each constructor sizes its client area from the measured message
 * label, then places its buttons from the resulting Size and ClientArea. It wires each closing
 * button to Dispose and centres itself in its parent. Callers learn the outcome by hooking the
 * buttons' MouseClick, or by reading Value on the input window.
 */
using System.Drawing;
using Client.UserModels;

namespace Client.Controls
{
    public enum DXMessageBoxButtons
    {
        YesNo,
        OK,
    }

    public enum DialogAction
    {
        None,
    }

    /// <summary>A question in the middle of the scene; it shows itself, and closes after Yes or No.</summary>
    public class DXMessageBox : DXWindow
    {
        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public DXButton YesButton { get; }
        public DXButton NoButton { get; }

        public DXMessageBox(string message, string caption, DXMessageBoxButtons buttons)
        {
            TitleLabel.Text = caption;
            DXLabel label = new DXLabel { Parent = this, IsControl = false, Text = message };
            // The label measured itself when Text was set, so its width drives the window: a 300
            // pixel message gives 320, and anything under 240 gives the minimum 260.
            SetClientSize(new Size(System.Math.Max(260, label.Size.Width + 20), label.Size.Height + 50));
            label.Location = new Point(ClientArea.X + 10, ClientArea.Y + 10);

            // Both buttons sit on one row 28 pixels above the client bottom, Yes left of the
            // window's centre and No right of it.
            YesButton = new DXButton { Parent = this, Label = { Text = "Yes" }, Location = new Point(Size.Width / 2 - 85, ClientArea.Bottom - 28) };
            NoButton = new DXButton { Parent = this, Label = { Text = "No" }, Location = new Point(Size.Width / 2 + 5, ClientArea.Bottom - 28) };
            if (buttons == DXMessageBoxButtons.OK)
            {
                YesButton.Label.Text = "OK";
                // A lone OK button is centred by its own width and keeps its row.
                YesButton.Location = new Point((Size.Width - YesButton.Size.Width) / 2, YesButton.Location.Y);
                NoButton.Visible = false;
            }
            YesButton.MouseClick += (o, e) => Dispose();
            NoButton.MouseClick += (o, e) => Dispose();
            CloseButton.MouseClick += (o, e) => Dispose();

            Centre(this);
        }

        /// <summary>Tells the player something, with an OK button.</summary>
        public static DXMessageBox Show(string message, string caption, DialogAction action) => new DXMessageBox(message, caption, DXMessageBoxButtons.OK);

        /// <summary>Places a window in the middle of its scene, in front.</summary>
        public static void Centre(DXWindow window)
        {
            // A window with no parent keeps its location and is only brought to the front. With a
            // 1024 by 768 parent, a 300 by 150 window goes to (362, 309).
            if (window.Parent != null)
                window.Location = new Point((window.Parent.Size.Width - window.Size.Width) / 2, (window.Parent.Size.Height - window.Size.Height) / 2);
            window.BringToFront();
        }
    }

    /// <summary>Asks for a line of text; it shows itself, and closes after Confirm, keeping what was typed in Value.</summary>
    public class DXInputWindow : DXWindow
    {
        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public DXTextBox ValueTextBox { get; }
        public DXButton ConfirmButton { get; }
        public string Value { get; private set; }

        public DXInputWindow(string message, string caption)
        {
            TitleLabel.Text = caption;
            DXLabel label = new DXLabel { Parent = this, IsControl = false, Text = message };
            // The 75 extra pixels leave room for the text box as well as the button row.
            SetClientSize(new Size(System.Math.Max(260, label.Size.Width + 20), label.Size.Height + 75));
            label.Location = new Point(ClientArea.X + 10, ClientArea.Y + 10);

            ValueTextBox = new DXTextBox { Parent = this, Location = new Point(ClientArea.X + 10, label.Location.Y + label.Size.Height + 8), Size = new Size(ClientArea.Width - 20, 18) };
            ConfirmButton = new DXButton { Parent = this, Label = { Text = "Confirm" }, Location = new Point(Size.Width / 2 - 40, ClientArea.Bottom - 28) };
            // This handler is registered first, so a handler the caller adds later finds Value
            // already set. Closing with the close button leaves Value null.
            ConfirmButton.MouseClick += (o, e) =>
            {
                Value = ValueTextBox.TextBox.Text;
                Dispose();
            };
            CloseButton.MouseClick += (o, e) => Dispose();

            DXMessageBox.Centre(this);
        }
    }
}

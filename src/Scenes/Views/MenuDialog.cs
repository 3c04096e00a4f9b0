using System;
using System.Drawing;
using Client.Controls;
using Client.UserModels;

namespace Client.Scenes.Views
{
    /// <summary>
    /// The game scene's menu: one button per window the player opens, in columns; a button shows or hides its window
    /// (or opens an NPC's window).
    /// </summary>
    public sealed class MenuDialog : DXWindow
    {
        private const int ButtonWidth = 140, ButtonHeight = 22, ButtonGap = 4, MaxRows = 12;

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        private int _rows;

        public MenuDialog()
        {
            TitleLabel.Text = "Menu";
            CloseButton.Visible = false;
            HasFooter = false;
            Movable = true;
            SetClientSize(new Size(ButtonWidth, 0));
        }

        public DXButton AddButton(string text, DXWindow window) => AddButton(text, () => window.Visible = !window.Visible);

        /// <summary>A heading over the buttons that follow it.</summary>
        public void AddHeading(string text)
        {
            Place(new DXLabel { Parent = this, IsControl = false, AutoSize = false, Text = text, ForeColour = TitleLabel.ForeColour, DrawFormat = System.Windows.Forms.TextFormatFlags.HorizontalCenter | System.Windows.Forms.TextFormatFlags.VerticalCenter });
        }

        public DXButton AddButton(string text, Action open)
        {
            DXButton button = new DXButton
            {
                Parent = this,
                ButtonType = ButtonType.SmallButton,
                Label = { Text = text },
            };
            button.MouseClick += (o, e) => open();
            Place(button);
            return button;
        }

        private void Place(DXControl control)
        {

            // Buttons fill a column of MaxRows, then the next column to its right.
            int column = _rows / MaxRows, row = _rows % MaxRows;
            _rows++;
            SetClientSize(new Size((column + 1) * (ButtonWidth + ButtonGap) - ButtonGap, Math.Min(_rows, MaxRows) * (ButtonHeight + ButtonGap)));
            control.Location = new Point(ClientArea.X + column * (ButtonWidth + ButtonGap), ClientArea.Y + row * (ButtonHeight + ButtonGap) + ButtonGap / 2);
            control.Size = new Size(ButtonWidth, ButtonHeight);
        }
    }
}

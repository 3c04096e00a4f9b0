using System.Drawing;
using Client.Controls;
using Client.UserModels;

namespace Client.Scenes.Views
{
    /// <summary>
    /// The game scene's menu: one button per window the player opens; a button shows or hides its window.
    /// </summary>
    public sealed class MenuDialog : DXWindow
    {
        private const int ButtonHeight = 22, ButtonGap = 4;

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
            SetClientSize(new Size(140, 0));
        }

        public DXButton AddButton(string text, DXWindow window)
        {
            DXButton button = new DXButton
            {
                Parent = this,
                ButtonType = ButtonType.SmallButton,
                Label = { Text = text },
            };
            button.MouseClick += (o, e) => window.Visible = !window.Visible;

            _rows++;
            SetClientSize(new Size(ClientArea.Width, _rows * (ButtonHeight + ButtonGap)));
            button.Location = new Point(ClientArea.X, ClientArea.Bottom - ButtonHeight - ButtonGap / 2);
            button.Size = new Size(ClientArea.Width, ButtonHeight);
            return button;
        }
    }
}

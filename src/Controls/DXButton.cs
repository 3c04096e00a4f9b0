using System.Drawing;
using System.Windows.Forms;
using Client.Envir;

namespace Client.Controls
{
    public enum ButtonType
    {
        SmallButton,
    }

    public class DXButton : DXControl
    {
        public DXLabel Label { get; }
        public ButtonType ButtonType { get; set; }
        public LibraryFile LibraryFile { get; set; }

        private int _index = -1;
        /// <summary>The image of an image button. Its art is not shipped: the button becomes a blank placeholder of an icon's size, tinted by ForeColour.</summary>
        public int Index
        {
            get => _index;
            set
            {
                _index = value;
                if (value >= 0) Size = new Size(16, 16);
            }
        }

        public DXButton()
        {
            Border = true;
            BackColour = Color.FromArgb(60, 50, 40);
            Size = new Size(80, SmallButtonHeight + 4);

            Label = new DXLabel
            {
                Parent = this,
                AutoSize = false,
                IsControl = false,
                Size = Size,
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
            };
        }

        /// <summary>A button's fore colour is its label's.</summary>
        protected override void OnForeColourChanged()
        {
            if (Label != null) Label.ForeColour = ForeColour;
        }

        public override void OnSizeChanged(Size oValue, Size nValue)
        {
            base.OnSizeChanged(oValue, nValue);
            if (Label != null) Label.Size = nValue;
        }
    }
}

using System;
using System.Drawing;

namespace Client.Controls
{
    /// <summary>A number typed in its text box or stepped by its buttons, kept between MinValue and MaxValue.</summary>
    public class DXNumberBox : DXControl
    {
        public DXTextBox ValueTextBox { get; }
        public DXButton UpButton { get; }
        public DXButton DownButton { get; }

        private long _minValue, _maxValue = long.MaxValue, _value;
        public long MinValue
        {
            get => _minValue;
            set
            {
                _minValue = value;
                Value = Value;
            }
        }
        public long MaxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                Value = Value;
            }
        }

        public long Value
        {
            get => _value;
            set
            {
                _value = Math.Max(MinValue, Math.Min(MaxValue, value));
                if (ValueTextBox.TextBox.Text != _value.ToString()) ValueTextBox.TextBox.Text = _value.ToString();
            }
        }

        public DXNumberBox()
        {
            Size = new Size(125, 20);
            ValueTextBox = new DXTextBox { Parent = this, Size = new Size(85, 18) };
            ValueTextBox.TextBox.Text = "0";
            // Typed text sets the value; text that is no number is left until it is one.
            ValueTextBox.ValueChanged += (o, e) =>
            {
                if (long.TryParse(ValueTextBox.TextBox.Text, out long value)) Value = value;
            };

            DownButton = new DXButton { Parent = this, Location = new Point(90, 1), Size = new Size(16, 18), Label = { Text = "-" } };
            DownButton.MouseClick += (o, e) => Value--;
            UpButton = new DXButton { Parent = this, Location = new Point(108, 1), Size = new Size(16, 18), Label = { Text = "+" } };
            UpButton.MouseClick += (o, e) => Value++;
        }

        /// <summary>A box narrower than its text box and buttons keeps its text box inside it.</summary>
        public override void OnSizeChanged(Size oValue, Size nValue)
        {
            base.OnSizeChanged(oValue, nValue);
            if (ValueTextBox != null) ValueTextBox.Size = new Size(Math.Min(85, nValue.Width), 18);
        }
    }
}

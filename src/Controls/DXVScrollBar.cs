using System;
using System.Drawing;
using System.Windows.Forms;

namespace Client.Controls
{
    /// <summary>
    /// A vertical scroll bar over MaxValue items (or pixels) of which VisibleSize show at once: Value runs from MinValue
    /// to MaxValue - VisibleSize, so the last item can reach the bottom and no further.
    /// </summary>
    public class DXVScrollBar : DXControl
    {
        private readonly DXButton _upButton, _downButton;
        private readonly DXControl _thumb;

        public int MinValue { get; set; }
        /// <summary>The step of a button or a wheel notch; lists that scroll by pixels and set none (AchievementDialog) move 15, as the tracker does.</summary>
        public int Change { get; set; } = 15;

        private int _maxValue, _visibleSize;
        public int MaxValue
        {
            get => _maxValue;
            set
            {
                _maxValue = value;
                Value = Value;
            }
        }
        public int VisibleSize
        {
            get => _visibleSize;
            set
            {
                _visibleSize = value;
                Value = Value;
            }
        }

        private int _value;
        public int Value
        {
            get => _value;
            set
            {
                value = Math.Max(MinValue, Math.Min(value, Math.Max(MinValue, MaxValue - VisibleSize)));
                if (_value != value)
                {
                    _value = value;
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
                UpdateThumb();
            }
        }

        public event EventHandler ValueChanged;

        public DXVScrollBar()
        {
            BackColour = Color.FromArgb(30, 30, 30);
            Border = true;

            _upButton = new DXButton { Parent = this, Label = { Text = "^" } };
            _upButton.MouseClick += (o, e) => Value -= Change;
            _downButton = new DXButton { Parent = this, Label = { Text = "v" } };
            _downButton.MouseClick += (o, e) => Value += Change;
            _thumb = new DXControl { Parent = this, BackColour = Color.FromArgb(120, 100, 70), IsControl = false };

            MouseWheel += DoMouseWheel;
        }

        /// <summary>Moves Value by Change for each notch of the wheel.</summary>
        public void DoMouseWheel(object sender, MouseEventArgs e)
        {
            Value -= Math.Sign(e.Delta) * Math.Max(1, Math.Abs(e.Delta) / 120) * Change;
        }

        public override void OnSizeChanged(Size oValue, Size nValue)
        {
            base.OnSizeChanged(oValue, nValue);
            if (_downButton == null) return;

            _upButton.Size = _downButton.Size = new Size(nValue.Width, nValue.Width);
            _downButton.Location = new Point(0, nValue.Height - nValue.Width);
            UpdateThumb();
        }

        private void UpdateThumb()
        {
            if (_thumb == null) return;

            int track = Math.Max(0, Size.Height - Size.Width * 2);
            int range = Math.Max(1, MaxValue - MinValue);
            int height = Math.Max(8, Math.Min(track, track * Math.Max(1, VisibleSize) / range));
            int top = Size.Width + (track - height) * (Value - MinValue) / Math.Max(1, MaxValue - VisibleSize - MinValue);
            _thumb.Location = new Point(2, top);
            _thumb.Size = new Size(Math.Max(0, Size.Width - 4), height);
        }
    }
}

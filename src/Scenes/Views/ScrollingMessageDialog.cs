/*
 * Shows a one-line message in a wide bar near the top of the game area. When the text fits, it is
 * centred; when it is too wide, it slides leftwards across the bar. ShowScrollingMessage measures
 * the text, picks the mode and starts a one-shot hide timer. StopScrolling ends a message for both
 * that timer and the scroll tick.
 */
using Client.Controls;
using Client.Envir;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Client.Scenes.Views
{
    public sealed class ScrollingMessageDialog : DXControl
    {
        public DXLabel MessageLabel;
        public System.Windows.Forms.Timer ScrollTimer;

        private string _currentMessage = "";
        private int _scrollPosition = 0;
        private int _messageWidth = 0;
        private bool _isScrolling = false;
        private System.Windows.Forms.Timer _hideTimer;

        public ScrollingMessageDialog()
        {
            Size = new Size(800, 30);
            Location = new Point((Config.GameSize.Width - Size.Width) / 2, 50);
            BackColour = Color.FromArgb(100, 0, 0, 0);
            Border = true;
            BorderColour = Color.Gold;

            MessageLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(5, 5),
                Size = new Size(Size.Width - 10, 20),
                ForeColour = Color.Yellow,
                Font = new Font(Config.FontName, 10F, FontStyle.Bold),
                Text = "",
                DrawFormat = TextFormatFlags.VerticalCenter
            };

            ScrollTimer = new System.Windows.Forms.Timer
            {
                Interval = 50,
                Enabled = false
            };
            ScrollTimer.Tick += ScrollTimer_Tick;

            Visible = false;
        }

        private void ScrollTimer_Tick(object sender, EventArgs e)
        {
            if (!_isScrolling || string.IsNullOrEmpty(_currentMessage))
            {
                StopScrolling();
                return;
            }

            // The label moves 2 px per 50 ms tick. Example: with a 1000 px message, the position
            // runs from -800 (text at x 805, just past the right edge) up to 1006 (text at x
            // -1001, off the left side), then wraps back to -800.
            _scrollPosition += 2;
            if (_scrollPosition > _messageWidth + 5)
            {
                _scrollPosition = -Size.Width;
            }

            MessageLabel.Location = new Point(-_scrollPosition + 5, 5);
        }

        public void ShowScrollingMessage(string message, int durationSeconds = 10)
        {
            if (string.IsNullOrEmpty(message)) return;

            _currentMessage = message;
            MessageLabel.Text = message;
            // The width is measured with the label's font, so the wrap point and the centring
            // match the drawn text.
            _messageWidth = TextRenderer.MeasureText(message, MessageLabel.Font).Width;
            _scrollPosition = 0;
            MessageLabel.Location = new Point(5, 5);

            Visible = true;
            BringToFront();

            // The text scrolls only when it is wider than the bar minus 20 px, that is, wider than
            // 780 px.
            if (_messageWidth > Size.Width - 20)
            {
                _isScrolling = true;
                _scrollPosition = -Size.Width;
                ScrollTimer.Start();
            }
            else
            {
                _isScrolling = false;
                ScrollTimer.Stop();
                // This centres the text; for example, a 300 px message starts at x (800 - 300) / 2
                // = 250.
                MessageLabel.Location = new Point((Size.Width - _messageWidth) / 2, 5);
            }

            // Each call makes its own timer that stops and disposes itself on its first tick, for
            // example 10 s becomes 10000 ms; it replaces the previous call's, which would hide this message early.
            _hideTimer?.Dispose();
            // durationSeconds must be at least 1, because a WinForms timer rejects an interval
            // below 1 ms.
            System.Windows.Forms.Timer hideTimer = _hideTimer = new System.Windows.Forms.Timer
            {
                Interval = durationSeconds * 1000,
                Enabled = true
            };
            hideTimer.Tick += (s, e) =>
            {
                StopScrolling();
                hideTimer.Stop();
                hideTimer.Dispose();
            };
        }

        public void StopScrolling()
        {
            _isScrolling = false;
            ScrollTimer.Stop();
            // Hiding here means a message ends the same way whether its duration ran out or the
            // scroll tick found nothing to show.
            Visible = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ScrollTimer?.Stop();
                ScrollTimer?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

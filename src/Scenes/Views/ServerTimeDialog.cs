/*
 * Shows a small movable window with a clock that reads CEnvir.Now and updates a few times a
 * second. The label fills the whole client area, and Process rewrites its text at most once every
 * 250 milliseconds, using the time of the next allowed refresh as its only state.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.UserModels;

namespace Client.Scenes.Views
{
    public sealed class ServerTimeDialog : DXWindow
    {
        private readonly DXLabel _timeLabel;
        private DateTime _nextRefresh;

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public ServerTimeDialog()
        {
            TitleLabel.Text = "Server Time";
            HasFooter = false;
            Movable = true;
            SetClientSize(new Size(120, 24));

            _timeLabel = new DXLabel
            {
                Parent = this,
                AutoSize = false,
                Size = new Size(ClientArea.Width, ClientArea.Height),
                Location = new Point(ClientArea.X, ClientArea.Y),
                ForeColour = Color.LightGoldenrodYellow,
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                Text = "00:00:00"
            };

            // Starting at MinValue makes the first Process call update the label at once instead
            // of leaving the placeholder text.
            _nextRefresh = DateTime.MinValue;
        }

        public override void Process()
        {
            base.Process();

            // Calls that come sooner than the next allowed refresh return early, so the label's
            // text changes at most four times a second.
            if (CEnvir.Now < _nextRefresh)
                return;

            _nextRefresh = CEnvir.Now.AddMilliseconds(250);
            DateTime now = CEnvir.Now;
            // Uses 24-hour hours, so a time such as 14:05:09 is shown as "14:05:09".
            _timeLabel.Text = $"{now:HH:mm:ss}";
        }
    }
}

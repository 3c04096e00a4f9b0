/*
 * Shows a small centred panel with a player's name, a level line and an optional face image, then
 * hides it again after five seconds. The constructor builds the child controls and a stopped timer
 * and leaves the panel hidden. ShowAnnouncement fills the labels, shows the panel and restarts the
 * timer, whose tick calls Hide.
 */
using Client.Controls;
using Client.Envir;
using Library;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Client.Scenes.Views
{
    public sealed class LevelUpAnnouncementDialog : DXControl
    {
        public DXImageControl FaceImage;
        public DXLabel PlayerNameLabel;
        public DXLabel LevelLabel;
        public System.Windows.Forms.Timer AutoHideTimer;

        private int _faceImageIndex = 0;

        public LevelUpAnnouncementDialog()
        {
            Size = new Size(200, 80);
            // Centres the panel horizontally in the game area at a fixed top offset. With a game
            // width of 1024, the left edge is (1024 - 200) / 2 = 412.
            Location = new Point((Config.GameSize.Width - Size.Width) / 2, 100);
            BackColour = Color.FromArgb(200, 0, 0, 0);
            Border = true;
            BorderColour = Color.Gold;

            FaceImage = new DXImageControl
            {
                Parent = this,
                Location = new Point(10, 10),
                Size = new Size(60, 60),
                LibraryFile = LibraryFile.Interface1,
                Index = 0,
                IsControl = false,
                Visible = false
            };

            PlayerNameLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(80, 15),
                Size = new Size(110, 20),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 10F, FontStyle.Bold),
                Text = "",
                DrawFormat = TextFormatFlags.VerticalCenter
            };

            LevelLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(80, 40),
                Size = new Size(110, 20),
                ForeColour = Color.Gold,
                Font = new Font(Config.FontName, 12F, FontStyle.Bold),
                Text = "",
                DrawFormat = TextFormatFlags.VerticalCenter
            };

            // WinForms raises this timer's Tick on the UI thread; 5000 ms is how long an
            // announcement stays up.
            AutoHideTimer = new System.Windows.Forms.Timer
            {
                Interval = 5000,
                Enabled = false
            };
            AutoHideTimer.Tick += AutoHideTimer_Tick;

            Visible = false;
        }

        private void AutoHideTimer_Tick(object sender, EventArgs e)
        {
            Hide();
            AutoHideTimer.Stop();
        }

        public void ShowAnnouncement(string playerName, int level, int faceImageIndex = 0)
        {
            // A null or empty name leaves the labels, panel and timer exactly as they were.
            if (string.IsNullOrEmpty(playerName)) return;

            PlayerNameLabel.Text = playerName;
            LevelLabel.Text = $"Level {level}";
            _faceImageIndex = faceImageIndex;

            MirLibrary library;
            // The face image is shown only when the Interface1 library is present and non-null in
            // the loaded list. Otherwise it is hidden, so an image from an earlier call does not
            // linger.
            if (CEnvir.LibraryList.TryGetValue(LibraryFile.Interface1, out library) && library != null)
            {
                FaceImage.Index = faceImageIndex;
                FaceImage.Visible = true;
            }
            else
            {
                FaceImage.Visible = false;
            }

            Visible = true;
            BringToFront();
            // Stopping before starting restarts the full countdown, so a second announcement
            // during the first gets its own five seconds.
            AutoHideTimer.Stop();
            AutoHideTimer.Start();
        }

        /// <summary>
        /// Declared new rather than override, so it runs only when called through this type, as the
        /// timer tick does.
        /// </summary>
        public new void Hide()
        {
            Visible = false;
            AutoHideTimer.Stop();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                AutoHideTimer?.Stop();
                AutoHideTimer?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}

/*
 * Shows the live state of a rift run, driven by server packets: a progress bar with a percentage,
 * the rift level, a countdown and a guardian notice. UpdateProgress copies a RiftProgressUpdate
 * into the fields, rebuilds every control from them and makes the window visible. OnRiftCompleted
 * replaces the progress text with a result message and sets HideTime. Process checks HideTime on
 * each call and hides the window once that moment passes. OnGuardianSpawned rewrites only the
 * guardian label. Reset clears the fields and the bar and hides the lower labels, but leaves
 * HideTime and Visible as they are.
 */
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Client.Scenes;
using Library;
using Library.Network.ServerPackets;
using System;
using System.Drawing;
using System.Linq;

namespace Client.Scenes.Views
{
    public sealed class RiftProgressDialog : DXWindow
    {
        #region Properties

        public override WindowType Type => WindowType.None;

        public override bool CustomSize => true;

        public override bool AutomaticVisiblity => false;

        #endregion

        #region Controls

        private DXLabel ProgressLabel;
        private DXControl ProgressBarBackground;
        private DXControl ProgressBarFill;
        private DXLabel LevelLabel;
        private DXLabel TimeLabel;
        private DXLabel GuardianLabel;

        #endregion

        #region Fields
        private float CurrentProgress = 0f;
        private int CurrentRiftLevel = 0;
        private TimeSpan? TimeRemaining = null;
        private bool GuardianSpawned = false;
        /// <summary>
        /// Pending moment to hide the window; set by OnRiftCompleted, compared and cleared in
        /// Process, null when no hide is scheduled.
        /// </summary>
        private DateTime? HideTime = null;
        #endregion

        public RiftProgressDialog()
        {
            HasTitle = true;
            TitleLabel.Text = "Rift Progress";
            HasFooter = false;

            SetClientSize(new Size(300, 120));

            Opacity = 0.8f;
            AllowResize = false;

            Location = new Point(10, 10);

            ProgressLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(10, 35),
                ForeColour = Color.White,
                Text = "Progress: 0.0%",
                IsControl = false
            };

            ProgressBarBackground = new DXControl
            {
                Parent = this,
                Location = new Point(10, 55),
                Size = new Size(280, 20),
                BackColour = Color.FromArgb(50, 50, 50),
                Border = true,
                BorderColour = Color.Gray,
                IsControl = false
            };

            // The fill is a child of the background at (0,0), so the width UpdateProgress gives it
            // grows rightward from the bar's left edge, inside the 280px background.
            ProgressBarFill = new DXControl
            {
                Parent = ProgressBarBackground,
                Location = new Point(0, 0),
                Size = new Size(0, 20),
                BackColour = Color.FromArgb(0, 150, 255),
                DrawTexture = true
            };

            LevelLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(10, 80),
                ForeColour = Color.Yellow,
                Text = "",
                IsControl = false
            };

            TimeLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(150, 80),
                ForeColour = Color.Orange,
                Text = "",
                IsControl = false
            };

            // Hidden until an update or spawn packet reports a guardian.
            GuardianLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(10, 100),
                ForeColour = Color.Lime,
                Text = "",
                IsControl = false,
                Visible = false
            };
        }

        public void UpdateProgress(RiftProgressUpdate packet)
        {
            // A null packet is ignored and leaves the current display unchanged.
            if (packet == null) return;

            CurrentProgress = packet.Progress;
            CurrentRiftLevel = packet.RiftLevel;
            TimeRemaining = packet.TimeRemaining;
            GuardianSpawned = packet.GuardianSpawned;

            // Update progress bar (280px total width, max 100%)
            int fillWidth = (int)(CurrentProgress / 100f * 280);
            // Progress is treated as a percentage: 37.5 gives 37.5/100*280 = 105px, 120 would give
            // 336 and is clamped to 280, and a negative value becomes 0. The int cast truncates,
            // so 0.2% (0.56px) draws nothing.
            fillWidth = Math.Min(fillWidth, 280);
            fillWidth = Math.Max(0, fillWidth);
            ProgressBarFill.Size = new Size(fillWidth, 20);

            // Update progress text
            ProgressLabel.Text = $"Progress: {CurrentProgress:F1}%";

            // Update rift level
            if (CurrentRiftLevel > 0)
            {
                LevelLabel.Text = $"Rift Level: {CurrentRiftLevel}";
                LevelLabel.Visible = true;
            }
            else
            {
                LevelLabel.Visible = false;
            }

            // Update timer
            if (TimeRemaining.HasValue)
            {
                TimeSpan timeRemaining = TimeRemaining.Value;
                // The zero-or-negative test comes first so an exhausted timer reads EXPIRED rather
                // than a zero or negative count.
                if (timeRemaining.TotalSeconds <= 0)
                {
                    TimeLabel.Text = "Time: EXPIRED";
                    TimeLabel.ForeColour = Color.Red;
                }
                else if (timeRemaining.TotalMinutes < 1)
                {
                    // Below one minute only the seconds component is shown, so 45.7s reads "45s".
                    TimeLabel.Text = $"Time: {timeRemaining.Seconds}s";
                    TimeLabel.ForeColour = Color.Red;
                }
                else
                {
                    // Minutes and Seconds are the 0–59 components; 2m07s reads "2:07" in orange,
                    // while 5m00s reads "5:00" in white.
                    TimeLabel.Text = $"Time: {timeRemaining.Minutes}:{timeRemaining.Seconds:D2}";
                    TimeLabel.ForeColour = timeRemaining.TotalMinutes < 3 ? Color.Orange : Color.White;
                }
                TimeLabel.Visible = true;
            }
            else
            {
                TimeLabel.Visible = false;
            }

            // Update guardian status
            if (GuardianSpawned)
            {
                // Every update with GuardianSpawned set writes this generic text, replacing any
                // name shown by OnGuardianSpawned, and an update without it hides the label again.
                GuardianLabel.Text = "Rift Guardian has appeared!";
                GuardianLabel.Visible = true;
            }
            else
            {
                GuardianLabel.Visible = false;
            }

            // Make sure dialog is visible when we get an update
            if (!Visible)
            {
                // HideTime is not cleared here, so a hide scheduled by OnRiftCompleted still
                // happens after a later update.
                Visible = true;
            }
        }

        public void OnRiftCompleted(RiftCompleted packet)
        {
            if (packet == null) return;

            // Display completion message
            string message = packet.Success
                ? $"Rift Completed! Time: {packet.CompletionTime:mm\\:ss}"
                : "Rift Failed - Time Limit Exceeded";

            ProgressLabel.Text = message;
            // This colour persists through later UpdateProgress calls, which change only the text;
            // Reset restores white.
            ProgressLabel.ForeColour = packet.Success ? Color.Lime : Color.Red;

            // Schedule hiding after 5 seconds
            HideTime = CEnvir.Now.AddSeconds(5);
        }

        public override void Process()
        {
            base.Process();
            // The base processing runs first, then the scheduled hide is checked once per call.
            if (HideTime.HasValue && CEnvir.Now >= HideTime.Value)
            {
                Visible = false;
                // Clearing HideTime makes the hide happen once; the window can be shown again by
                // the next UpdateProgress.
                HideTime = null;
            }
        }

        public void OnGuardianSpawned(RiftGuardianSpawned packet)
        {
            if (packet == null) return;

            // Sets the colour explicitly so the label reads lime whatever colour it had before.
            GuardianLabel.Text = "Guardian: " + packet.GuardianName;
            GuardianLabel.ForeColour = Color.Lime;
            GuardianLabel.Visible = true;
        }

        public void Reset()
        {
            // Returns the fields to the constructor's defaults; the bar and labels are reset below
            // because they are not recomputed until the next update.
            CurrentProgress = 0f;
            CurrentRiftLevel = 0;
            TimeRemaining = null;
            GuardianSpawned = false;

            // Update UI
            ProgressBarFill.Size = new Size(0, 20);
            ProgressLabel.Text = "Progress: 0.0%";
            ProgressLabel.ForeColour = Color.White;

            LevelLabel.Visible = false;
            TimeLabel.Visible = false;
            GuardianLabel.Visible = false;
        }

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            // Base disposal runs first; the child controls are then released below only on an
            // explicit dispose.
            base.Dispose(disposing);

            if (!disposing) return;

            // Each control is disposed only if it is not already disposed, and its field is then
            // nulled so a repeated Dispose skips it.
            if (ProgressLabel != null)
            {
                if (!ProgressLabel.IsDisposed)
                    ProgressLabel.Dispose();
                ProgressLabel = null;
            }

            if (ProgressBarBackground != null)
            {
                if (!ProgressBarBackground.IsDisposed)
                    ProgressBarBackground.Dispose();
                ProgressBarBackground = null;
            }

            if (ProgressBarFill != null)
            {
                if (!ProgressBarFill.IsDisposed)
                    ProgressBarFill.Dispose();
                ProgressBarFill = null;
            }

            if (LevelLabel != null)
            {
                if (!LevelLabel.IsDisposed)
                    LevelLabel.Dispose();
                LevelLabel = null;
            }

            if (TimeLabel != null)
            {
                if (!TimeLabel.IsDisposed)
                    TimeLabel.Dispose();
                TimeLabel = null;
            }

            if (GuardianLabel != null)
            {
                if (!GuardianLabel.IsDisposed)
                    GuardianLabel.Dispose();
                GuardianLabel = null;
            }
        }

        #endregion
    }
}

/*
 * Shows a window where the player picks up to four companions and a map, sends a start request,
 * watches a countdown while the party is out, and then claims rewards. Server data arrives through
 * UpdateInfo, which stores the packet, merges the server's selection into the local set and
 * rebuilds every list and label. Clicks on the companion list change only the local selection and
 * rebuild the same views. Process redraws the timer and progress bar each frame from EndTime while
 * Status is 1. Previewed times, gold and XP use the average clamped stats of the selected
 * companions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using Library.Network.ServerPackets;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

namespace Client.Scenes.Views
{
    /// <summary>
    /// Status drives the buttons: Start is enabled only at 0, Claim only at 2, and 1 means a party
    /// is out with a running timer.
    /// </summary>
    public sealed class CompanionDispatchDialog : DXWindow
    {
        public DXLabel LevelLabel;
        public DXLabel ExperienceLabel;
        public DXLabel PointsLabel;
        public DXLabel StatusLabel;
        public DXLabel DetailLabel;
        public DXLabel TimerLabel;
        public DXButton StartButton;
        public DXButton ClaimButton;
        public DXLabel SpeedLabel;
        public DXLabel FortuneLabel;
        public DXLabel StrengthLabel;

        public DXListBox CompanionList;
        public DXListBox MapList;
        public DXControl ProgressTrack;
        public DXControl ProgressFill;

        public override WindowType Type => WindowType.CompanionDispatchBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        /// <summary>
        /// Holds companion Index values, not list positions; ToggleSelectedCompanion caps it at
        /// four, but UpdateInfo adds the server's indexes without a cap.
        /// </summary>
        private readonly HashSet<int> SelectedCompanions = new HashSet<int>();
        /// <summary>
        /// Last packet given to UpdateInfo; it stays null until the first one arrives, so every
        /// refresh method checks it first.
        /// </summary>
        private CompanionDispatchInfo Data;
        /// <summary>
        /// 0 means no map is chosen; RefreshDetails then shows the prompt and StartDispatch refuses
        /// any value of 0 or less.
        /// </summary>
        private int SelectedMapIndex;
        /// <summary>
        /// Local clock time at which the dispatch returns, taken from the packet's Remaining when
        /// it arrives.
        /// </summary>
        private DateTime EndTime;
        /// <summary>
        /// Denominator for the progress bar; the one-minute default applies only until an out
        /// packet supplies a length.
        /// </summary>
        private TimeSpan TotalDuration = TimeSpan.FromMinutes(1);

        public CompanionDispatchDialog()
        {
            TitleLabel.Text = "Companion Dispatch";
            SetClientSize(new Size(740, 460));
            Movable = true;

            LevelLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 16, ClientArea.Y + 8),
                ForeColour = Color.Gold,
                Text = "Dispatch Level 1",
                IsControl = false,
            };

            ExperienceLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 180, ClientArea.Y + 8),
                ForeColour = Color.White,
                Text = "0 XP",
                IsControl = false,
            };

            PointsLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 430, ClientArea.Y + 8),
                ForeColour = Color.Khaki,
                Text = "Click Speed / Fortune / Strength tonics in inventory",
                IsControl = false,
            };

            // Each label shows an average out of 25, the ceiling ClampStat applies to every
            // companion stat.
            SpeedLabel = CreateStatLabel("Speed 0/25", ClientArea.X + 16);
            FortuneLabel = CreateStatLabel("Fortune 0/25", ClientArea.X + 170);
            StrengthLabel = CreateStatLabel("Strength 0/25", ClientArea.X + 330);

            DXLabel companionLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 16, ClientArea.Y + 58),
                ForeColour = Color.FromArgb(198, 166, 99),
                Text = "Companions (pick 1-4)",
                IsControl = false,
            };

            CompanionList = new DXListBox
            {
                Parent = this,
                Location = new Point(ClientArea.X + 16, ClientArea.Y + 78),
                Size = new Size(250, 250),
            };
            // Every selection change toggles that companion in or out of the local set, so the
            // list acts as a multi-pick with [x] markers rather than a single highlight.
            CompanionList.selectedItemChanged += (o, e) => ToggleSelectedCompanion();

            DXLabel mapLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 280, ClientArea.Y + 58),
                ForeColour = Color.FromArgb(198, 166, 99),
                Text = "Maps",
                IsControl = false,
            };

            MapList = new DXListBox
            {
                Parent = this,
                Location = new Point(ClientArea.X + 280, ClientArea.Y + 78),
                Size = new Size(220, 250),
            };
            MapList.selectedItemChanged += (o, e) =>
            {
                // An item without a ClientDispatchMap resets the index to 0, which makes the
                // details show the prompt and blocks StartDispatch.
                ClientDispatchMap map = MapList.SelectedItem != null ? MapList.SelectedItem.Item as ClientDispatchMap : null;
                SelectedMapIndex = map != null ? map.Index : 0;
                RefreshDetails();
            };

            DetailLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 516, ClientArea.Y + 58),
                AutoSize = false,
                Size = new Size(208, 200),
                ForeColour = Color.White,
                Text = "Select a map.",
                IsControl = false,
            };

            StatusLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 516, ClientArea.Y + 262),
                ForeColour = Color.Khaki,
                Text = "Idle",
                IsControl = false,
            };

            TimerLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 16, ClientArea.Y + 338),
                ForeColour = Color.White,
                Text = "",
                IsControl = false,
            };

            ProgressTrack = new DXControl
            {
                Parent = this,
                Location = new Point(ClientArea.X + 16, ClientArea.Y + 360),
                Size = new Size(450, 10),
                BackColour = Color.FromArgb(50, 40, 22),
                DrawTexture = true,
                Border = true,
                BorderColour = Color.FromArgb(90, 70, 40),
            };

            // The fill sits at the track's origin; only its width changes to show progress, while
            // its height always follows the track.
            ProgressFill = new DXControl
            {
                Parent = ProgressTrack,
                Location = new Point(0, 0),
                Size = new Size(0, 10),
                BackColour = Color.FromArgb(210, 160, 50),
                DrawTexture = true,
            };

            StartButton = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.X + 16, ClientArea.Y + 384),
                Size = new Size(140, 26),
                ButtonType = ButtonType.SmallButton,
            };
            StartButton.Label.Text = "Send Dispatch";
            StartButton.MouseClick += (o, e) => StartDispatch();

            // Starts disabled; RefreshStatus enables it only when Status is 2.
            ClaimButton = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.X + 168, ClientArea.Y + 384),
                Size = new Size(140, 26),
                ButtonType = ButtonType.SmallButton,
                Enabled = false,
            };
            ClaimButton.Label.Text = "Claim Rewards";
            // Claiming changes no local state here; the window changes only when a later info
            // packet reaches UpdateInfo.
            ClaimButton.MouseClick += (o, e) => CEnvir.Enqueue(new CompanionDispatchClaim());
        }

        private DXLabel CreateStatLabel(string text, int x)
        {
            return new DXLabel
            {
                Parent = this,
                Location = new Point(x, ClientArea.Y + 32),
                ForeColour = Color.White,
                Text = text,
                IsControl = false,
            };
        }

        public override void OnVisibleChanged(bool oValue, bool nValue)
        {
            base.OnVisibleChanged(oValue, nValue);

            // Each time the window becomes visible it asks for fresh info; the CompanionList check
            // skips the request if this runs before the constructor has built the lists.
            if (Visible && CompanionList != null)
                CEnvir.Enqueue(new CompanionDispatchRequestInfo());
        }

        public override void Process()
        {
            base.Process();

            // Only an active dispatch (Status 1) needs per-frame updates; idle and returned states
            // keep the text RefreshStatus set.
            if (IsDisposed || Data == null || Data.Status != 1 || TimerLabel == null || ProgressFill == null || ProgressTrack == null)
                return;

            // Recomputed from EndTime every frame, so the countdown runs without new packets;
            // clamping at zero stops the timer at 00:00 with a full bar.
            TimeSpan remaining = EndTime - CEnvir.Now;
            if (remaining < TimeSpan.Zero)
                remaining = TimeSpan.Zero;

            TimerLabel.Text = "Returning in " + FormatTime(remaining);
            SetProgress(TotalDuration, remaining);
        }

        public void UpdateInfo(CompanionDispatchInfo packet)
        {
            if (IsDisposed || CompanionList == null || MapList == null)
                return;

            Data = packet;
            // Null lists are replaced with empty ones so the later foreach loops and
            // FirstOrDefault lookups need no null checks.
            if (Data.Maps == null)
                Data.Maps = new List<ClientDispatchMap>();
            if (Data.Companions == null)
                Data.Companions = new List<ClientDispatchCompanion>();
            if (Data.SelectedCompanions == null)
                Data.SelectedCompanions = new List<int>();
            if (Data.PendingItems == null)
                Data.PendingItems = new List<ClientDispatchItem>();

            // When no party is out the local picks are discarded and rebuilt from the server's
            // list; while out (Status 1) the local picks stay and the server's are added to them.
            if (Data.Status != 1)
                SelectedCompanions.Clear();

            foreach (int index in Data.SelectedCompanions)
                SelectedCompanions.Add(index);

            if (Data.Status == 1)
            {
                // Example: Remaining 10 minutes and Duration 30 minutes give EndTime now plus 10
                // minutes and TotalDuration 30, so the bar opens two thirds full (300 of 450
                // pixels).
                EndTime = CEnvir.Now.Add(Data.Remaining);
                // The length comes from Duration if positive, else from Remaining, else one
                // minute, so SetProgress always gets a positive total.
                if (Data.Duration > TimeSpan.Zero)
                    TotalDuration = Data.Duration;
                else if (Data.Remaining > TimeSpan.Zero)
                    TotalDuration = Data.Remaining;
                else
                    TotalDuration = TimeSpan.FromMinutes(1);
            }

            if (LevelLabel != null)
                LevelLabel.Text = "Dispatch Level " + Math.Max(1, Data.Level);
            // With no positive requirement only the current XP is shown; otherwise it reads like
            // "1,500 / 3,000 XP".
            if (ExperienceLabel != null)
                ExperienceLabel.Text = Data.RequiredExperience > 0
                    ? Data.Experience.ToString("N0") + " / " + Data.RequiredExperience.ToString("N0") + " XP"
                    : Data.Experience.ToString("N0") + " XP";
            if (PointsLabel != null)
                PointsLabel.Text = "Click Speed / Fortune / Strength tonics in inventory";

            // Stat labels and lists are rebuilt before details and status, and all of them read
            // the merged selection set built above.
            RefreshStatLabels();
            RefreshCompanionList();
            RefreshMapList();
            RefreshDetails();
            RefreshStatus();
        }

        private void RefreshCompanionList()
        {
            if (CompanionList == null || Data == null)
                return;

            // Only DXListBoxItem children are disposed, so other children of the list box survive;
            // the loop walks a copied list of the controls.
            foreach (DXControl control in CompanionList.Controls.ToList())
            {
                if (control is DXListBoxItem)
                    control.Dispose();
            }

            foreach (ClientDispatchCompanion companion in Data.Companions)
            {
                if (companion == null)
                    continue;

                bool selected = SelectedCompanions.Contains(companion.Index);
                string prefix = selected ? "[x] " : "[ ] ";
                string suffix = "";
                if (!string.IsNullOrEmpty(companion.CharacterName))
                    suffix = "  (" + companion.CharacterName + ")";
                // An out companion's suffix replaces the character name, giving e.g. "[x] Name  Lv
                // 12  Sp 5 Fo 3 St 8  (Out)".
                if (companion.Dispatched)
                    suffix = "  (Out)";

                DXListBoxItem item = new DXListBoxItem();
                item.Parent = CompanionList;
                item.Label.Text = prefix + companion.Name + "  Lv " + companion.Level +
                                  "  Sp " + companion.Speed + " Fo " + companion.Fortune + " St " + companion.Strength + suffix;
                item.Label.ForeColour = selected ? Color.Gold : Color.White;
                // The companion object is stored on the item so ToggleSelectedCompanion can read
                // it back from the selected row.
                item.Item = companion;
            }
        }

        private void RefreshMapList()
        {
            if (MapList == null || Data == null)
                return;

            int selectedSpeed, selectedFortune, selectedStrength;
            GetSelectedStats(out selectedSpeed, out selectedFortune, out selectedStrength);

            // The chosen index is saved before the rows are disposed, and the new row whose Index
            // matches is selected again; 0 restores nothing.
            int currentMapIndex = SelectedMapIndex;
            foreach (DXControl control in MapList.Controls.ToList())
            {
                if (control is DXListBoxItem)
                    control.Dispose();
            }

            foreach (ClientDispatchMap map in Data.Maps)
            {
                if (map == null)
                    continue;

                // Maps above the dispatch level are only grayed, not removed, and nothing here
                // stops them being chosen or sent.
                Color colour = Data.Level >= map.RequiredDispatchLevel ? Color.White : Color.Gray;

                DXListBoxItem item = new DXListBoxItem()
                {
                    Parent = MapList,
                    Label =
                    {
                        Text = map.Name + "  (" + FormatTime(ApplySpeed(map.Duration, selectedSpeed)) + ")",
                        ForeColour = colour,
                    },
                    Item = map,
                };

                if (currentMapIndex != 0 && map.Index == currentMapIndex)
                    MapList.SelectedItem = item;
            }
        }

        private void RefreshDetails()
        {
            if (DetailLabel == null || Data == null)
                return;

            // The map is found by its Index, not by list position, so reordered server lists keep
            // the same choice.
            ClientDispatchMap map = Data.Maps.FirstOrDefault(x => x != null && x.Index == SelectedMapIndex);
            if (map == null)
            {
                DetailLabel.Text = "Select a map.";
                return;
            }

            GetSelectedStats(out int selectedSpeed, out int selectedFortune, out int selectedStrength);

            // With nothing selected the preview is computed as a party of one, so it never shows a
            // negative bonus.
            int partySize = Math.Max(1, SelectedCompanions.Count);
            // Strength adds percentage points directly, capped at 100; a 90% map with strength 15
            // shows 100%.
            int successRate = map.SuccessRate + selectedStrength;
            if (successRate > 100)
                successRate = 100;
            // Example: BaseGold 1000, fortune 10, party 3 gives 1000 × 130 / 100 = 1300, then 1300
            // × 130 / 100 = 1690; the long cast keeps the products from overflowing int.
            long preGold = (long)map.BaseGold * (100 + selectedFortune * 3) / 100;
            preGold = preGold * (100 + Math.Max(0, partySize - 1) * 15) / 100;
            // Integer arithmetic truncates: BaseExperience 200 with strength 25 gives 200 × 175 /
            // 100 = 350.
            int preCompanionExperience = map.BaseExperience * (100 + selectedStrength * 3) / 100;

            DetailLabel.Text = map.Name + "\n" +
                               map.Description + "\n\n" +
                               "Time: " + FormatTime(ApplySpeed(map.Duration, selectedSpeed)) + "\n" +
                               "Dispatch Lv " + map.RequiredDispatchLevel + "\n" +
                               "Companion Lv " + map.MinCompanionLevel + "\n" +
                               "Party: " + map.MinCompanions + "-" + map.MaxCompanions + "\n" +
                               "Success: " + successRate + "%\n" +
                               "Gold: " + preGold.ToString("N0") + "\n" +
                               "Companion XP: " + preCompanionExperience + "\n" +
                               (string.IsNullOrEmpty(map.RewardText) ? "" : map.RewardText);
        }

        private void RefreshStatus()
        {
            if (Data == null)
                return;

            if (StartButton != null)
                StartButton.Enabled = Data.Status == 0;
            if (ClaimButton != null)
                ClaimButton.Enabled = Data.Status == 2;

            if (StatusLabel != null)
            {
                switch (Data.Status)
                {
                    case 1:
                        StatusLabel.Text = "Out: " + (Data.MapName ?? "Dispatch");
                        StatusLabel.ForeColour = Color.Khaki;
                        break;
                    case 2:
                        StatusLabel.Text = Data.Success ? "Ready to claim" : "Returned (poor haul)";
                        StatusLabel.ForeColour = Data.Success ? Color.LimeGreen : Color.Orange;
                        break;
                    default:
                        StatusLabel.Text = "Idle";
                        StatusLabel.ForeColour = Color.White;
                        break;
                }
            }

            if (TimerLabel != null)
            {
                // The out-state text shows Remaining at receipt and is then overwritten every
                // frame by Process.
                if (Data.Status == 1)
                    TimerLabel.Text = "Returning in " + FormatTime(Data.Remaining);
                else if (Data.Status == 2)
                    TimerLabel.Text = "Gold " + Data.PendingGold.ToString("N0") +
                                      "  /  Companion XP " + Data.PendingCompanionExperience +
                                      "  /  Dispatch XP " + Data.PendingDispatchExperience;
                else
                    TimerLabel.Text = SelectedCompanions.Count + " companion(s) selected";
            }

            if (ProgressFill != null && ProgressTrack != null)
            {
                // A returned dispatch shows a full bar and an idle one an empty bar, independent
                // of TotalDuration.
                if (Data.Status == 1)
                    SetProgress(TotalDuration, Data.Remaining);
                else
                    ProgressFill.Size = new Size(Data.Status == 2 ? ProgressTrack.Size.Width : 0, ProgressTrack.Size.Height);
            }
        }

        private void ToggleSelectedCompanion()
        {
            if (CompanionList == null || CompanionList.SelectedItem == null || Data == null)
                return;

            // Picks are locked unless idle, so an out or returned party cannot be changed locally.
            if (Data.Status != 0)
                return;

            ClientDispatchCompanion companion = CompanionList.SelectedItem.Item as ClientDispatchCompanion;
            if (companion == null)
                return;

            if (SelectedCompanions.Contains(companion.Index))
                SelectedCompanions.Remove(companion.Index);
            else
            {
                // A fifth pick is ignored without a message, while removing a pick always works.
                if (SelectedCompanions.Count >= 4)
                    return;

                SelectedCompanions.Add(companion.Index);
            }

            // All views are rebuilt because the averaged stats change listed durations, previews
            // and the selected count.
            RefreshCompanionList();
            RefreshMapList();
            RefreshDetails();
            RefreshStatLabels();
            RefreshStatus();
        }

        private void StartDispatch()
        {
            // Only a chosen map and at least one companion are checked here; level, party size and
            // companion level limits are not.
            if (SelectedMapIndex <= 0)
            {
                GameScene.Game?.ReceiveChat("Select a dispatch map.", MessageType.System);
                return;
            }

            if (SelectedCompanions.Count < 1)
            {
                GameScene.Game?.ReceiveChat("Select 1 to 4 companions.", MessageType.System);
                return;
            }

            CEnvir.Enqueue(new CompanionDispatchStart
            {
                MapIndex = SelectedMapIndex,
                CompanionIndexes = SelectedCompanions.ToList(),
            });
        }

        private void RefreshStatLabels()
        {
            GetSelectedStats(out int speed, out int fortune, out int strength);

            if (SpeedLabel != null)
                SpeedLabel.Text = "Speed " + speed + "/25";
            if (FortuneLabel != null)
                FortuneLabel.Text = "Fortune " + fortune + "/25";
            if (StrengthLabel != null)
                StrengthLabel.Text = "Strength " + strength + "/25";
        }

        /// <summary>
        /// Returns integer averages of clamped stats over selected companions, truncated: speeds
        /// 25, 10 and 4 give 39 / 3 = 13. Selected indexes with no matching companion are ignored,
        /// and no matches leave all three at 0.
        /// </summary>
        private void GetSelectedStats(out int speed, out int fortune, out int strength)
        {
            speed = 0;
            fortune = 0;
            strength = 0;

            if (Data == null || Data.Companions == null || SelectedCompanions.Count == 0)
                return;

            int speedSum = 0;
            int fortuneSum = 0;
            int strengthSum = 0;
            int count = 0;

            foreach (ClientDispatchCompanion companion in Data.Companions)
            {
                if (companion == null || !SelectedCompanions.Contains(companion.Index))
                    continue;

                speedSum += ClampStat(companion.Speed);
                fortuneSum += ClampStat(companion.Fortune);
                strengthSum += ClampStat(companion.Strength);
                count++;
            }

            if (count <= 0)
                return;

            speed = speedSum / count;
            fortune = fortuneSum / count;
            strength = strengthSum / count;
        }

        /// <summary>
        /// Fills the bar in proportion to elapsed time; a duration shorter than the remaining time
        /// is raised to match, so elapsed never goes negative and the bar stays empty.
        /// </summary>
        private void SetProgress(TimeSpan duration, TimeSpan remaining)
        {
            if (ProgressFill == null || ProgressTrack == null)
                return;

            if (remaining < TimeSpan.Zero)
                remaining = TimeSpan.Zero;

            if (duration < remaining)
                duration = remaining;

            // The 0.1-second floor prevents division by zero when both times are zero.
            double total = Math.Max(0.1, duration.TotalSeconds);
            double elapsed = total - remaining.TotalSeconds;
            if (elapsed < 0)
                elapsed = 0;

            int width = (int)(ProgressTrack.Size.Width * Math.Min(1, elapsed / total));
            ProgressFill.Size = new Size(Math.Max(0, width), ProgressTrack.Size.Height);
        }

        /// <summary>
        /// Limits a stat to 0 through 25, so one out-of-range companion cannot skew the averages.
        /// </summary>
        private static int ClampStat(int value)
        {
            if (value < 0)
                return 0;
            if (value > 25)
                return 25;
            return value;
        }

        /// <summary>
        /// Each speed point cuts 2% of the time, up to 50% at speed 25; a non-positive base becomes
        /// 5 minutes and no result falls below 1 minute. Example: 30 minutes at speed 13 cuts 26%,
        /// giving 22:12; a 90-second base at speed 25 halves to 45 seconds, then rises to 1:00.
        /// </summary>
        private static TimeSpan ApplySpeed(TimeSpan baseDuration, int speed)
        {
            if (baseDuration <= TimeSpan.Zero)
                baseDuration = TimeSpan.FromMinutes(5);

            int reduction = ClampStat(speed) * 2;
            if (reduction > 50)
                reduction = 50;

            long ticks = baseDuration.Ticks * (100 - reduction) / 100;
            if (ticks < TimeSpan.FromMinutes(1).Ticks)
                ticks = TimeSpan.FromMinutes(1).Ticks;

            return TimeSpan.FromTicks(ticks);
        }

        /// <summary>
        /// Times of an hour or more show total hours, so 26 hours reads "26:00:00"; shorter times
        /// show only minutes and seconds, e.g. "05:03".
        /// </summary>
        private static string FormatTime(TimeSpan value)
        {
            if (value.TotalHours >= 1)
                return ((int)value.TotalHours).ToString("00") + ":" +
                       value.Minutes.ToString("00") + ":" +
                       value.Seconds.ToString("00");

            return value.Minutes.ToString("00") + ":" +
                   value.Seconds.ToString("00");
        }
    }
}

/*
 * Lists the player's hunt logs in a scrolling window of fixed, reused row controls.
 * UpdateHuntLogInfo replaces the list, turning null into an empty list, and calls UpdateDisplay,
 * which also runs on every scroll bar value change. UpdateDisplay sets the scroll range to the
 * list count, clamps the top index, fills row i with HuntLogs[Value + i] and hides the rest. Each
 * HuntLogRow draws one log's name, monster, reward stats, a proportional progress bar, the kill
 * count and the status. Refresh only enqueues a HuntLogRequestInfo packet.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using System.Windows.Forms;

namespace Client.Scenes.Views
{
    public sealed class HuntLogDialog : DXWindow
    {
        public DXVScrollBar ScrollBar;
        public HuntLogRow[] Rows;
        /// <summary>
        /// Caps both the number of row controls created and the number shown at once.
        /// </summary>
        private const int MaxVisibleRows = 15;
        /// <summary>
        /// Vertical pitch between rows; each row control is 2 px shorter, which leaves a gap.
        /// </summary>
        private const int RowHeight = 35;
        /// <summary>
        /// Top of the list area, set once in the constructor. It is shared by row layout, the wheel
        /// hit test and UpdateDisplay.
        /// </summary>
        private int StartY;

        public override WindowType Type => WindowType.HuntLogBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public List<ClientUserHuntLog> HuntLogs = new List<ClientUserHuntLog>();

        public HuntLogDialog()
        {
            TitleLabel.Text = "Hunt Log";
            SetClientSize(new Size(950, 700));

            Movable = true;

            // Title
            DXLabel title = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 10),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 12F, FontStyle.Bold),
                Text = "Hunt Log",
                IsControl = false
            };

            DXLabel subtitle = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 35),
                ForeColour = Color.LightGray,
                Text = "Track your progress on hunting monsters",
                IsControl = false
            };

            // Scroll bar
            StartY = ClientArea.Y + 65;
            int availableHeight = ClientArea.Bottom - StartY - 10;
            // Rows that fit the list area, at least 1 and at most MaxVisibleRows. For example, 600
            // px available gives 600 / 35 = 17, which is capped to 15.
            int visibleRows = Math.Max(1, availableHeight / RowHeight);
            visibleRows = Math.Min(visibleRows, MaxVisibleRows);

            // Starts with an empty range; UpdateDisplay sets the real range once logs arrive.
            ScrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(ClientArea.Right - 20, StartY),
                Size = new Size(14, availableHeight),
                VisibleSize = visibleRows,
                MaxValue = 0,
                MinValue = 0,
                Change = 1
            };

            // Create rows
            Rows = new HuntLogRow[MaxVisibleRows];
            // All rows are created up front, hidden, and later reused for whichever logs the
            // scroll position selects.
            for (int i = 0; i < MaxVisibleRows; i++)
            {
                Rows[i] = new HuntLogRow
                {
                    Parent = this,
                    Location = new Point(ClientArea.X + 10, StartY + i * RowHeight),
                    Size = new Size(ClientArea.Width - 35, RowHeight - 2),
                    Visible = false
                };

                // Wheel input over a row scrolls the list.
                Rows[i].MouseWheel += ScrollBar.DoMouseWheel;
            }

            // Any change of scroll position re-fills the rows.
            ScrollBar.ValueChanged += (o, e) => UpdateDisplay();

            // Ensure mouse wheel works over the list area
            MouseWheel += (o, e) =>
            {
                // Wheel input on the window itself is forwarded only when its Y is at or below
                // StartY, so the header area does not scroll.
                if (e.Location.Y >= StartY)
                {
                    ScrollBar.DoMouseWheel(o, e);
                }
            };

            // Refresh button
            DXButton refreshButton = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.Right - 100, ClientArea.Y + 10),
                Size = new Size(80, 30),
                Label = { Text = "Refresh" },
                ButtonType = ButtonType.SmallButton
            };
            refreshButton.MouseClick += (o, e) =>
            {
                CEnvir.Enqueue(new HuntLogRequestInfo());
            };
        }

        /// <summary>
        /// Null is replaced with an empty list, so UpdateDisplay sees either logs or the empty
        /// case.
        /// </summary>
        public void UpdateHuntLogInfo(List<ClientUserHuntLog> huntLogs)
        {
            HuntLogs = huntLogs ?? new List<ClientUserHuntLog>();
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            // Empty case: every row and the scroll bar are hidden, and the range is reset to 0.
            if (HuntLogs == null || HuntLogs.Count == 0)
            {
                foreach (var row in Rows)
                    row.Visible = false;
                ScrollBar.MaxValue = 0;
                ScrollBar.Visible = false;
                return;
            }

            // Same fit formula as the constructor, recomputed on each display.
            int availableHeight = ClientArea.Bottom - StartY - 10;
            int visibleRows = Math.Max(1, availableHeight / RowHeight);
            visibleRows = Math.Min(visibleRows, MaxVisibleRows);

            ScrollBar.VisibleSize = visibleRows;
            ScrollBar.MaxValue = HuntLogs.Count;
            // The scroll bar shows only when there are more logs than visible rows.
            ScrollBar.Visible = HuntLogs.Count > visibleRows;

            if (ScrollBar.Value + visibleRows > HuntLogs.Count)
            {
                // Pulls the top index back so the last page is full. For example, with 20 logs, 15
                // rows and Value 10, 10 + 15 > 20, so Value becomes 5 and logs 5 to 19 are shown.
                ScrollBar.Value = Math.Max(0, HuntLogs.Count - visibleRows);
            }

            int startIndex = ScrollBar.Value;
            for (int i = 0; i < visibleRows; i++)
            {
                int logIndex = startIndex + i;
                // Rows past the end of the list are hidden, not cleared.
                if (logIndex < HuntLogs.Count)
                {
                    var huntLog = HuntLogs[logIndex];
                    Rows[i].UpdateHuntLog(huntLog);
                    Rows[i].Visible = true;
                }
                else
                {
                    Rows[i].Visible = false;
                }
            }

            // Rows beyond visibleRows stay hidden whatever the scroll position.
            for (int i = visibleRows; i < MaxVisibleRows; i++)
            {
                Rows[i].Visible = false;
            }
        }
    }

    /// <summary>
    /// One fixed-layout line of the hunt log. Its controls sit at hard-coded x offsets from 5 to
    /// 780, and UpdateHuntLog rewrites all of them for each log shown.
    /// </summary>
    public sealed class HuntLogRow : DXControl
    {
        public DXLabel HuntNameLabel;
        public DXLabel MonsterLabel;
        public DXLabel ProgressLabel;
        public DXLabel StatusLabel;
        public DXLabel RewardStatsLabel;
        public DXControl ProgressBarBackground;
        public DXControl ProgressBarFill;
        public ClientUserHuntLog HuntLog { get; private set; }

        public HuntLogRow()
        {
            DrawTexture = true;
            BackColour = Color.FromArgb(30, 30, 30);

            HuntNameLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(5, 5),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 10F, FontStyle.Bold),
                Size = new Size(200, 16),
                AutoSize = false,
                IsControl = false
            };

            MonsterLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(210, 5),
                ForeColour = Color.LightGray,
                Font = new Font(Config.FontName, 9F),
                Size = new Size(150, 16),
                AutoSize = false,
                IsControl = false
            };

            RewardStatsLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(370, 5),
                ForeColour = Color.Cyan,
                Font = new Font(Config.FontName, 8F),
                Size = new Size(150, 16),
                AutoSize = false,
                IsControl = false
            };

            // 180 px wide, the same width UpdateHuntLog scales kills against.
            ProgressBarBackground = new DXControl
            {
                Parent = this,
                Location = new Point(530, 10),
                Size = new Size(180, 20),
                BackColour = Color.FromArgb(50, 50, 50),
                Border = true,
                BorderColour = Color.Gray,
                IsControl = false
            };

            // Child of the background at its origin, so only its width changes to show progress.
            ProgressBarFill = new DXControl
            {
                Parent = ProgressBarBackground,
                Location = new Point(0, 0),
                Size = new Size(0, 20),
                BackColour = Color.FromArgb(0, 150, 255),
                DrawTexture = true
            };

            ProgressLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(720, 12),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 9F),
                Size = new Size(50, 16),
                AutoSize = false,
                IsControl = false
            };

            StatusLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(780, 12),
                ForeColour = Color.Yellow,
                Font = new Font(Config.FontName, 9F, FontStyle.Bold),
                Size = new Size(60, 16),
                AutoSize = false,
                IsControl = false
            };
        }

        public void UpdateHuntLog(ClientUserHuntLog huntLog)
        {
            HuntLog = huntLog;

            // Null clears every label and empties the bar.
            if (huntLog == null)
            {
                HuntNameLabel.Text = "";
                MonsterLabel.Text = "";
                ProgressLabel.Text = "";
                StatusLabel.Text = "";
                RewardStatsLabel.Text = "";
                ProgressBarFill.Size = new Size(0, 20);
                return;
            }

            HuntNameLabel.Text = huntLog.HuntName;
            MonsterLabel.Text = $"Monster: {huntLog.MonsterName}";

            // Progress bar
            int kills = huntLog.KillCount;
            int required = huntLog.RequiredKills;
            ProgressLabel.Text = $"{kills} / {required}";

            // A required count of zero or less leaves the bar empty, which also avoids dividing by
            // zero.
            if (required > 0)
            {
                // Kills as a fraction of required, scaled to 180 px. For example, 45 of 60 gives
                // 0.75 * 180 = 135. Clamping to 0–180 keeps extra kills or negative counts inside
                // the bar.
                int progressWidth = (int)((double)kills / required * 180);
                progressWidth = Math.Min(progressWidth, 180);
                progressWidth = Math.Max(0, progressWidth);
                ProgressBarFill.Size = new Size(progressWidth, 20);
            }
            else
            {
                ProgressBarFill.Size = new Size(0, 20);
            }

            // Status
            if (huntLog.Completed)
            {
                // Status and bar colour follow the Completed flag alone, not the kill count.
                StatusLabel.Text = "DONE";
                StatusLabel.ForeColour = Color.Lime;
                ProgressBarFill.BackColour = Color.FromArgb(0, 200, 0);
            }
            else
            {
                StatusLabel.Text = "ACTIVE";
                StatusLabel.ForeColour = Color.Yellow;
                ProgressBarFill.BackColour = Color.FromArgb(0, 150, 255);
            }

            // Reward stats
            if (huntLog.RewardStats != null && huntLog.RewardStats.Values != null && huntLog.RewardStats.Values.Count > 0)
            {
                List<string> stats = new List<string>();
                foreach (var kvp in huntLog.RewardStats.Values)
                {
                    // Stats with a zero value are left out.
                    if (kvp.Value != 0)
                    {
                        string statName = kvp.Key.ToString();
                        // Stat names are cut to their first four characters to fit the 150 px
                        // label; for example, a six-letter name keeps four letters.
                        if (statName.Length > 4) statName = statName.Substring(0, 4);
                        stats.Add($"{statName}+{kvp.Value}");
                    }
                }
                // Joined with commas; if every value was zero, the label is left empty.
                RewardStatsLabel.Text = stats.Count > 0 ? string.Join(", ", stats) : "";
            }
            else
            {
                RewardStatsLabel.Text = "";
            }
        }
    }
}

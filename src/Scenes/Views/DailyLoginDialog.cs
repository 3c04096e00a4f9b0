/*
 * Shows a seven-day grid of login rewards, one panel per day from Monday to Sunday, built once in
 * the constructor and repainted by RefreshDisplay. UpdateDailyLoginInfo stores the week start, the
 * claimed flags, the current day index and the rewards keyed by DayOfWeek, then repaints. The
 * Refresh button only enqueues a DailyLoginRequestInfo packet; the dialog itself changes only when
 * UpdateDailyLoginInfo is called. Each repaint disposes every panel child except the day label and
 * rebuilds the gold, item and status controls from the stored state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using System.Windows.Forms;

namespace Client.Scenes.Views
{
    public sealed class DailyLoginDialog : DXWindow
    {
        public DXLabel TitleInfoLabel;
        public DXLabel WeekInfoLabel;
        public DXLabel[] DayLabels;
        public DXControl[] DayPanels;
        public DXButton RefreshButton;

        public override WindowType Type => WindowType.DailyLoginBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        private DateTime WeekStartDate;
        /// <summary>
        /// Indexed 0 to 6 by DayOfWeek, matching panel order. The array is never cleared, so a day
        /// missing from a later update keeps its earlier reward.
        /// </summary>
        private ClientDailyLoginReward[] Rewards = new ClientDailyLoginReward[7];
        /// <summary>
        /// Replaced as a whole only when an incoming array has exactly seven entries; otherwise the
        /// previous flags stay.
        /// </summary>
        private bool[] ClaimedDays = new bool[7];
        /// <summary>
        /// Compared against the panel index, so 0 is Monday; a value outside 0 to 6 highlights no
        /// panel as today.
        /// </summary>
        private int CurrentDay = 0;

        public DailyLoginDialog()
        {
            TitleLabel.Text = "Daily Login Rewards";
            SetClientSize(new Size(550, 400));

            Movable = true;

            // Title info
            TitleInfoLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 10),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 14F, FontStyle.Bold),
                Text = "Weekly Login Rewards"
            };

            // Week info
            WeekInfoLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, TitleInfoLabel.Location.Y + 25),
                ForeColour = Color.LightGray,
                Text = "Week Starting: Monday"
            };

            // Create day panels for Monday-Sunday
            DayPanels = new DXControl[7];
            DayLabels = new DXLabel[7];
            string[] dayNames = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday" };
            
            int startY = WeekInfoLabel.Location.Y + 40;
            // Integer division, so any remainder is dropped. For example, a client width of 530
            // gives (530 - 30) / 7 = 71: panels sit 71 px apart and are 66 px wide, leaving a 5 px
            // gap.
            int dayPanelWidth = (ClientArea.Width - 30) / 7;
            int dayPanelHeight = 250;
            
            for (int i = 0; i < 7; i++)
            {
                // Panels step right by the full column width from a 10 px left margin.
                int x = ClientArea.X + 10 + i * dayPanelWidth;
                
                DayPanels[i] = new DXControl
                {
                    Parent = this,
                    Location = new Point(x, startY),
                    Size = new Size(dayPanelWidth - 5, dayPanelHeight),
                    BackColour = Color.FromArgb(40, 40, 40),
                    Border = true,
                    BorderColour = Color.Gray
                };

                DayLabels[i] = new DXLabel
                {
                    Parent = DayPanels[i],
                    Location = new Point(5, 5),
                    ForeColour = Color.White,
                    Font = new Font(Config.FontName, 10F, FontStyle.Bold),
                    Text = dayNames[i],
                    AutoSize = false,
                    Size = new Size(dayPanelWidth - 10, 20)
                };
            }

            // Refresh button
            RefreshButton = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.X + ClientArea.Width - 100, ClientArea.Y + ClientArea.Height - 40),
                Size = new Size(80, DXControl.DefaultHeight),
                Label = { Text = "Refresh" },
                ButtonType = ButtonType.SmallButton
            };
            // Only requests fresh data; the grid is repainted when that data comes back through
            // UpdateDailyLoginInfo.
            RefreshButton.MouseClick += (o, e) =>
            {
                CEnvir.Enqueue(new DailyLoginRequestInfo());
            };
        }

        /// <summary>
        /// Expects claimedDays and rewards indexed Monday = 0. Either argument may be null, in
        /// which case the stored values are kept.
        /// </summary>
        public void UpdateDailyLoginInfo(DateTime weekStart, bool[] claimedDays, int currentDay, List<ClientDailyLoginReward> rewards)
        {
            WeekStartDate = weekStart;
            CurrentDay = currentDay;

            // A null or wrongly sized array is ignored so that RefreshDisplay can index 0 to 6
            // without going out of range.
            if (claimedDays != null && claimedDays.Length == 7)
            {
                ClaimedDays = claimedDays;
            }

            if (rewards != null)
            {
                foreach (var reward in rewards)
                {
                    // Rewards with an out-of-range day are dropped. With duplicates for the same
                    // day, the last one in the list wins.
                    if (reward.DayOfWeek >= 0 && reward.DayOfWeek < 7)
                    {
                        Rewards[reward.DayOfWeek] = reward;
                    }
                }
            }

            // Always repaints, even when neither array was accepted, because the week start and
            // current day may have changed.
            RefreshDisplay();
        }

        private void RefreshDisplay()
        {
            // Shows an abbreviated month name, a two-digit day and a four-digit year, using the
            // current culture.
            WeekInfoLabel.Text = $"Week Starting: {WeekStartDate:MMM dd, yyyy}";

            string[] dayNames = { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };

            for (int i = 0; i < 7; i++)
            {
                var panel = DayPanels[i];
                var dayLabel = DayLabels[i];
                var reward = Rewards[i];
                bool isClaimed = ClaimedDays[i];
                bool isToday = i == CurrentDay;

                dayLabel.Text = dayNames[i];

                // Color coding
                if (isToday)
                {
                    // Today takes priority over claimed for the label, so a claimed today stays
                    // yellow and bold; the panel colours below instead let claimed win.
                    dayLabel.ForeColour = Color.Yellow;
                    dayLabel.Font = new Font(Config.FontName, 10F, FontStyle.Bold);
                }
                else if (isClaimed)
                {
                    dayLabel.ForeColour = Color.Green;
                    dayLabel.Font = new Font(Config.FontName, 10F, FontStyle.Regular);
                }
                else
                {
                    dayLabel.ForeColour = Color.Gray;
                    dayLabel.Font = new Font(Config.FontName, 10F, FontStyle.Regular);
                }

                // Panel color
                if (isToday && !isClaimed)
                {
                    // Only an unclaimed today gets the yellow panel; a claimed today drops to the
                    // green branch.
                    panel.BackColour = Color.FromArgb(60, 60, 40);
                    panel.BorderColour = Color.Yellow;
                }
                else if (isClaimed)
                {
                    panel.BackColour = Color.FromArgb(40, 60, 40);
                    panel.BorderColour = Color.Green;
                }
                else
                {
                    panel.BackColour = Color.FromArgb(40, 40, 40);
                    panel.BorderColour = Color.Gray;
                }

                // Clear existing items
                List<DXControl> childrenToRemove = new List<DXControl>();
                // Children are collected first so that the loop over panel.Controls ends before
                // any child is disposed. The day label is kept and re-styled on every repaint.
                foreach (var child in panel.Controls)
                {
                    if (child != dayLabel)
                    {
                        childrenToRemove.Add(child);
                    }
                }
                foreach (var child in childrenToRemove)
                {
                    child.Dispose();
                }

                // Display rewards
                int yOffset = 30;
                
                // yOffset starts at 30, just below the day label (placed at y 5, 20 px high). Each
                // reward block pushes it down.
                if (reward != null)
                {
                    // Gold
                    if (reward.RewardGold > 0)
                    {
                        DXLabel goldLabel = new DXLabel
                        {
                            Parent = panel,
                            Location = new Point(5, yOffset),
                            ForeColour = Color.Gold,
                            Text = $"Gold: {reward.RewardGold:N0}",
                            AutoSize = false,
                            Size = new Size(panel.Size.Width - 10, 15)
                        };
                        // Moves 20 px, the 15 px label height plus spacing.
                        yOffset += 20;
                    }

                    // Items
                    if (reward.RewardItems != null && reward.RewardItems.Count > 0)
                    {
                        int itemSize = 32;
                        // Counts how many 37 px slots (32 px cell plus 5 px gap) fit in the panel
                        // width less its margins. For a 66 px panel, (66 - 10) / 37 = 1. The Max
                        // call keeps at least one per row, so narrow panels still place items.
                        int itemsPerRow = Math.Max(1, (panel.Size.Width - 10) / (itemSize + 5));
                        int currentRow = 0;
                        int currentCol = 0;

                        foreach (var rewardItem in reward.RewardItems)
                        {
                            // Entries with a non-positive index, or with no matching item info,
                            // are skipped without using up a grid slot.
                            if (rewardItem.ItemIndex <= 0) continue;

                            // Linear search through the item list. The null-conditional operators
                            // turn a missing list into null, which the next line skips.
                            var itemInfo = Globals.ItemInfoList?.Binding?.FirstOrDefault(x => x.Index == rewardItem.ItemIndex);
                            if (itemInfo == null) continue;

                            // Each cell owns a one-slot grid and is read-only, so it only displays
                            // the reward item; the count label appears only for stacks larger than
                            // one.
                            DXItemCell itemCell = new DXItemCell
                            {
                                Parent = panel,
                                Location = new Point(
                                    5 + currentCol * (itemSize + 5),
                                    yOffset + currentRow * (itemSize + 5)),
                                Size = new Size(itemSize, itemSize),
                                GridType = GridType.None,
                                ReadOnly = true,
                                ItemGrid = new ClientUserItem[1],
                                Slot = 0,
                                FixedBorder = true,
                                Border = true,
                                ShowCountLabel = rewardItem.ItemCount > 1,
                                Item = new ClientUserItem(itemInfo, rewardItem.ItemCount)
                            };

                            currentCol++;
                            // Wraps to a new row once the row holds itemsPerRow cells.
                            if (currentCol >= itemsPerRow)
                            {
                                currentCol = 0;
                                currentRow++;
                            }
                        }

                        // Adds the height of the rows used. With 2 per row and 3 items, currentRow
                        // ends at 1, so it adds 2 * 37 = 74.
                        yOffset += (currentRow + 1) * (itemSize + 5);
                    }
                }

                // Status label at bottom
                if (isClaimed)
                {
                    // The status sits 20 px above the panel bottom, whatever the reward height.
                    // Claimed is checked first, so a claimed today shows "Claimed", not "Claim
                    // Today!".
                    DXLabel statusLabel = new DXLabel
                    {
                        Parent = panel,
                        Location = new Point(5, panel.Size.Height - 20),
                        ForeColour = Color.Green,
                        Text = "✓ Claimed",
                        AutoSize = false,
                        Size = new Size(panel.Size.Width - 10, 15)
                    };
                }
                else if (isToday)
                {
                    DXLabel statusLabel = new DXLabel
                    {
                        Parent = panel,
                        Location = new Point(5, panel.Size.Height - 20),
                        ForeColour = Color.Yellow,
                        Text = "Claim Today!",
                        AutoSize = false,
                        Size = new Size(panel.Size.Width - 10, 15)
                    };
                }
            }
        }
    }
}

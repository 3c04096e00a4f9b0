/*
 * Draws one world event as a dark row showing its name, description, a countdown and up to ten
 * kill objectives. The single update method rewrites every label from the given event, or blanks
 * the labels when the event is null. Objective labels are created lazily, as name and progress
 * pairs, the first time a slot is needed. After that they are only given new text and colour and
 * shown or hidden, so a row reused for another event keeps its label pool.
 */
using System;
using System.Drawing;
using Client.Controls;
using Client.Envir;
using Library;

namespace Client.Scenes.Views
{
    public sealed class WorldEventRow : DXControl
    {
        /// <summary>
        /// The event last passed to UpdateWorldEvent, which may be null.
        /// </summary>
        public ClientWorldEventInfo WorldEvent { get; private set; }
        public DXLabel EventNameLabel;
        public DXLabel DescriptionLabel;
        public DXLabel TimeRemainingLabel;
        /// <summary>
        /// MonsterLabels and ProgressLabels are parallel arrays indexed by objective, and each slot
        /// is created in both at once; this is why the hide loops test only MonsterLabels for null.
        /// </summary>
        public DXLabel[] MonsterLabels;
        public DXLabel[] ProgressLabels;

        public WorldEventRow()
        {
            DrawTexture = true;
            BackColour = Color.FromArgb(30, 30, 30);

            EventNameLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(5, 5),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 11F, FontStyle.Bold),
                Size = new Size(300, 18),
                AutoSize = false,
                IsControl = false,
            };

            DescriptionLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(5, 25),
                ForeColour = Color.LightGray,
                Font = new Font(Config.FontName, 9F),
                Size = new Size(400, 16),
                AutoSize = false,
                IsControl = false,
            };

            TimeRemainingLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(5, 45),
                ForeColour = Color.Yellow,
                Font = new Font(Config.FontName, 9F, FontStyle.Bold),
                Size = new Size(300, 16),
                AutoSize = false,
                IsControl = false,
            };

            // Create labels for monster kills (up to 10)
            MonsterLabels = new DXLabel[10];
            // Both arrays start empty; UpdateWorldEvent fills slots on demand.
            ProgressLabels = new DXLabel[10];
        }

        public void UpdateWorldEvent(ClientWorldEventInfo worldEvent)
        {
            // Stored before the null check, so a null event is remembered as well.
            WorldEvent = worldEvent;

            // A null event clears the three text labels and hides any objective labels already
            // created.
            if (worldEvent == null)
            {
                EventNameLabel.Text = "";
                DescriptionLabel.Text = "";
                TimeRemainingLabel.Text = "";
                for (int i = 0; i < MonsterLabels.Length; i++)
                {
                    if (MonsterLabels[i] != null)
                    {
                        MonsterLabels[i].Visible = false;
                        ProgressLabels[i].Visible = false;
                    }
                }
                return;
            }

            // Update main info
            EventNameLabel.Text = worldEvent.EventName;
            DescriptionLabel.Text = worldEvent.Description;

            // Format time remaining
            TimeSpan remaining = worldEvent.TimeRemaining;
            // The largest whole unit picks the format, and the smaller units come from the
            // TimeSpan components. For example, 1 day 2 hours 3 minutes 4 seconds gives TotalDays
            // 1.08, which shows as 1d 2h 3m, and 90 minutes shows as 1h 30m 0s. Anything under a
            // minute, including zero or a negative span, shows whole seconds truncated toward
            // zero.
            if (remaining.TotalDays >= 1)
                // More than 1 day remaining
                TimeRemainingLabel.Text = $"Time Remaining: {(int)remaining.TotalDays}d {remaining.Hours}h {remaining.Minutes}m";
            else if (remaining.TotalHours >= 1)
                // More than 1 hour remaining
                TimeRemainingLabel.Text = $"Time Remaining: {(int)remaining.TotalHours}h {remaining.Minutes}m {remaining.Seconds}s";
            else if (remaining.TotalMinutes >= 1)
                // More than 1 minute remaining
                TimeRemainingLabel.Text = $"Time Remaining: {(int)remaining.TotalMinutes}m {remaining.Seconds}s";
            else
                // Less than 1 minute remaining
                TimeRemainingLabel.Text = $"Time Remaining: {(int)remaining.TotalSeconds}s";

            // Update monster kill progress
            if (worldEvent.Monsters != null && worldEvent.Monsters.Count > 0)
            {
                // Objectives sit on the right of the row, objective i at y = 5 + 15 * i, so five fit
                // its height.
                int monsterYOffset = 5;
                // At most ten objectives are shown, matching the size of the label arrays; further
                // monsters are ignored.
                for (int i = 0; i < worldEvent.Monsters.Count && i < 10; i++)
                {
                    ClientWorldEventMonster monster = worldEvent.Monsters[i];
                    
                    // Create labels if they don't exist (lazy initialization)
                    if (MonsterLabels[i] == null)
                    {
                        // Location is set only on creation; objective i always sits at y = 5 + 15
                        // * i, so a reused label is already in the right place.
                        MonsterLabels[i] = new DXLabel
                        {
                            Parent = this,
                            Location = new Point(420, monsterYOffset),
                            ForeColour = Color.LightCyan,
                            Font = new Font(Config.FontName, 9F),
                            Size = new Size(200, 14),
                            AutoSize = false,
                            IsControl = false,
                        };

                        ProgressLabels[i] = new DXLabel
                        {
                            Parent = this,
                            Location = new Point(625, monsterYOffset),
                            ForeColour = Color.White,
                            Font = new Font(Config.FontName, 9F),
                            Size = new Size(150, 14),
                            AutoSize = false,
                            IsControl = false,
                        };
                    }
                    
                    MonsterLabels[i].Text = monster.MonsterName + ":";
                    // Progress reads as current over required, for example 3 / 10; any count at or
                    // above the target, including any count when RequiredKills is zero, turns
                    // lime.
                    ProgressLabels[i].Text = $"{monster.CurrentKills} / {monster.RequiredKills}";

                    // Color code progress: green if complete, white if incomplete
                    if (monster.CurrentKills >= monster.RequiredKills)
                        ProgressLabels[i].ForeColour = Color.Lime;
                    else
                        ProgressLabels[i].ForeColour = Color.White;

                    MonsterLabels[i].Visible = true;
                    ProgressLabels[i].Visible = true;

                    // Moves the y position on for the next slot; it only affects labels created in
                    // this call.
                    monsterYOffset += 15;
                }

                // Hide unused monster labels
                for (int i = worldEvent.Monsters.Count; i < MonsterLabels.Length; i++)
                {
                    // Slots from the event's monster count up to ten are hidden; with ten or more
                    // monsters this loop does not run.
                    if (MonsterLabels[i] != null)
                    {
                        MonsterLabels[i].Visible = false;
                        ProgressLabels[i].Visible = false;
                    }
                }
            }
            else
            {
                // No monster objectives
                for (int i = 0; i < MonsterLabels.Length; i++)
                {
                    // An event whose monster list is null or empty hides every objective label
                    // that exists.
                    if (MonsterLabels[i] != null)
                    {
                        MonsterLabels[i].Visible = false;
                        ProgressLabels[i].Visible = false;
                    }
                }
            }
        }
    }
}

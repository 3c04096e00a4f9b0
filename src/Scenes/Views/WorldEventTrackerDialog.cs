/*
 * Shows a small, translucent, resizable panel listing the active world events from
 * GameScene.Game.WorldEventBox, one row per name, description, countdown and monster kill target.
 * PopulateEvents rebuilds every row from that list and keeps the countdown and kill-count labels
 * in two lookup tables. Process then calls UpdateTimers about once a second to rewrite only those
 * labels in place. UpdateScrollBar stacks the rows 15 pixels apart and shifts them by the scroll
 * value. OnVisibleChanged and ApplySettings keep the panel shown while events exist and
 * Config.WorldEventTrackerVisible is on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Client.Controls;
using Client.UserModels;
using Client.Envir;
using Library;

namespace Client.Scenes.Views
{
    public sealed class WorldEventTrackerDialog : DXWindow
    {
        #region Properties

        /// <summary>
        /// Every row label in display order; a row's index times 15 is its unscrolled Y offset
        /// inside TextPanel.
        /// </summary>
        public List<DXLabel> Lines = new List<DXLabel>();

        private DXVScrollBar ScrollBar;
        public DXControl TextPanel;

        // Track time and kill count labels separately for efficient updates
        private Dictionary<ClientWorldEventInfo, DXLabel> TimeLabels = new Dictionary<ClientWorldEventInfo, DXLabel>();
        /// <summary>
        /// Keys are the event name and monster name joined by an underscore, for example
        /// "Raid_Orc". If two monsters in one event share a name, the later label takes the key and
        /// only it gets updated.
        /// </summary>
        private Dictionary<string, DXLabel> KillCountLabels = new Dictionary<string, DXLabel>(); // Key: EventName_MonsterName

        // Track last update time
        private DateTime LastUpdateTime = DateTime.MinValue;

        #endregion

        public override void OnSizeChanged(Size oValue, Size nValue)
        {
            base.OnSizeChanged(oValue, nValue);

            // Size can change before the constructor has created both children, so layout is
            // skipped until they exist.
            if (ScrollBar == null || TextPanel == null) return;

            ScrollBar.Size = new Size(14, Size.Height);
            ScrollBar.Location = new Point(Size.Width - 14, 0);
            ScrollBar.VisibleSize = Size.Height;

            TextPanel.Location = new Point(9, 9);
            // The panel is inset 9 pixels on each side and leaves room for the scroll bar plus a
            // 1-pixel gap. At 250 by 100 the panel is 217 by 82.
            TextPanel.Size = new Size(Size.Width - ScrollBar.Size.Width - 1 - 18, Size.Height - 18);

            ScrollBar.VisibleSize = TextPanel.Size.Height;
            ScrollBar.Location = new Point(Size.Width - ScrollBar.Size.Width - 9, 9);
            ScrollBar.Size = new Size(14, Size.Height - 18);
        }

        #region Overrides

        public override WindowType Type => WindowType.WorldEventTrackerBox;
        public override bool CustomSize => true;
        public override bool AutomaticVisiblity => false;

        #endregion


        /// <summary>
        /// The window is set up frameless and 30% opaque. The 250 by 100 size is assigned after
        /// TextPanel exists, so the layout in OnSizeChanged can run on it.
        /// </summary>
        public WorldEventTrackerDialog()
        {
            HasTitle = false;
            HasFooter = false;
            HasTopBorder = false;

            TitleLabel.Visible = false;
            CloseButton.Visible = false;

            Opacity = 0.3F;

            AllowResize = true;

            ScrollBar = new DXVScrollBar { Parent = this, Change = 15 };
            ScrollBar.ValueChanged += (o, e) => UpdateScrollBar();

            //Create Control For Scroll To Work
            TextPanel = new DXControl { Parent = this, PassThrough = true, Location = new Point(9, 9), Size = new Size(Size.Width - ScrollBar.Size.Width - 1 - 18, Size.Height - 18) };

            Size = new Size(250, 100);

            MouseWheel += ScrollBar.DoMouseWheel;
        }

        /// <summary>
        /// Hiding the panel is cancelled by setting Visible back to true while events remain and
        /// the setting is on. Because of this, only PopulateEvents, after the setting is turned off
        /// or the event list empties, can actually hide it.
        /// </summary>
        public override void OnVisibleChanged(bool oValue, bool nValue)
        {
            // Stay visible while events are active and the show setting is on
            if (!nValue && HasActiveEvents() && Config.WorldEventTrackerVisible)
            {
                Visible = true; // Stay visible if events are active and show setting is on
                return;
            }

            base.OnVisibleChanged(oValue, nValue);
        }

        #region Methods

        /// <summary>
        /// CustomSize is true, so the saved size is restored along with the location. The panel is
        /// only ever forced visible here, never hidden.
        /// </summary>
        public override void ApplySettings()
        {
            if (Settings == null) return;

            Location = Settings.Location;
            if (CustomSize) Size = Settings.Size;
                        
            // Show if active events and setting is on
            if (HasActiveEvents() && Config.WorldEventTrackerVisible)
                Visible = true;
        }


        /// <summary>
        /// Checks if there are any active world events.
        /// </summary>
        private bool HasActiveEvents()
        {
            return GameScene.Game?.WorldEventBox?.Events != null && GameScene.Game.WorldEventBox.Events.Count > 0;
        }

        public void UpdateScrollBar()
        {
            ScrollBar.MaxValue = Lines.Count * 15;

            for (int i = 0; i < Lines.Count; i++)
                Lines[i].Location = new Point(Lines[i].Location.X, i * 15 - ScrollBar.Value);
        }

        /// <summary>
        /// Populates the tracker with world event data.
        /// </summary>
        public void PopulateEvents()
        {
            // Dispose existing time labels before clearing
            foreach (var label in TimeLabels.Values)
            {
                if (label != null && !label.IsDisposed)
                    label.Dispose();
            }
            TimeLabels.Clear();

            // Dispose existing kill count labels before clearing
            foreach (var label in KillCountLabels.Values)
            {
                if (label != null && !label.IsDisposed)
                    label.Dispose();
            }
            KillCountLabels.Clear();

            foreach (DXLabel l in Lines)
                l.Dispose();
            Lines.Clear();

            // Don't populate if the show setting is off
            if (!Config.WorldEventTrackerVisible)
            {
                Visible = false;
                return;
            }

            if (GameScene.Game?.WorldEventBox?.Events == null || GameScene.Game.WorldEventBox.Events.Count == 0)
            {
                Visible = false;
                return;
            }

            // Each new row is placed at Lines.Count * 15 before it is added, which matches the
            // position UpdateScrollBar later computes from its index.
            foreach (var evt in GameScene.Game.WorldEventBox.Events)
            {
                // Event Name
                DXLabel label = new DXLabel
                {
                    Text = evt.EventName,
                    Parent = TextPanel,
                    Outline = true,
                    OutlineColour = Color.Black,
                    ForeColour = Color.Lime,
                    IsControl = false,
                    Location = new Point(15, Lines.Count * 15),
                };
                
                // Animated event icon
                var EventIcon = new DXAnimatedControl
                {
                    Parent = TextPanel,
                    Location = new Point(2, Lines.Count * 15),
                    Loop = true,
                    LibraryFile = LibraryFile.Prguse2,
                    BaseIndex = 83,
                    FrameCount = 2,
                    AnimationDelay = TimeSpan.FromSeconds(1),
                    IsControl = false
                };

                label.Disposing += (o, e) =>
                {
                    EventIcon.Dispose();
                };

                label.LocationChanged += (o, e) =>
                {
                    EventIcon.Location = new Point(EventIcon.Location.X, label.Location.Y);
                };

                // This overrides the BaseIndex given in the initializer, so the icon animates from
                // index 85.
                EventIcon.BaseIndex = 85;

                Lines.Add(label);

                // Description (if available)
                if (!string.IsNullOrEmpty(evt.Description))
                {
                    DXLabel descLabel = new DXLabel
                    {
                        Text = evt.Description,
                        Parent = TextPanel,
                        ForeColour = Color.LightGray,
                        Outline = true,
                        OutlineColour = Color.Black,
                        IsControl = false,
                        Location = new Point(25, Lines.Count * 15)
                    };
                    Lines.Add(descLabel);
                }

                // Time remaining (if event has time limit)
                if (evt.TimeRemaining.TotalSeconds > 0)
                {
                    TimeSpan ts = evt.TimeRemaining;
                    // TotalHours is cast rather than using Hours, so spans longer than a day keep
                    // counting hours. For example, 1 day 2 h 5 min 3 s shows "26:05:03".
                    string timeText = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
                    DXLabel timeLabel = new DXLabel
                    {
                        Text = "Time: " + timeText,
                        Parent = TextPanel,
                        ForeColour = Color.LightCyan,
                        Outline = true,
                        OutlineColour = Color.Black,
                        IsControl = false,
                        Location = new Point(25, Lines.Count * 15)
                    };
                    Lines.Add(timeLabel);
                    // Stored by event so UpdateTimers can find this label from the same entry of
                    // the Events list.
                    TimeLabels[evt] = timeLabel; // Store for updates
                }

                // Monsters to kill (if dynamic event)
                if (evt.Monsters != null && evt.Monsters.Count > 0)
                {
                    foreach (var monster in evt.Monsters)
                    {
                        string key = evt.EventName + "_" + monster.MonsterName;
                        string killCountText = string.Format("{0}: {1} / {2}", monster.MonsterName, monster.CurrentKills, monster.RequiredKills);
                        // A target counts as reached when CurrentKills is at least RequiredKills:
                        // 10 / 10 shows lime, 9 / 10 shows white.
                        Color killCountColor = monster.CurrentKills >= monster.RequiredKills ? Color.Lime : Color.White;

                        DXLabel killLabel = new DXLabel
                        {
                            Text = killCountText,
                            Parent = TextPanel,
                            ForeColour = killCountColor,
                            Outline = true,
                            OutlineColour = Color.Black,
                            IsControl = false,
                            Location = new Point(25, Lines.Count * 15)
                        };
                        Lines.Add(killLabel);
                        KillCountLabels[key] = killLabel; // Store for updates
                    }
                }
            }

            // Resetting the tick time here makes the first countdown step measure from when the
            // rows were built.
            LastUpdateTime = CEnvir.Now;
            
            // Only show if we have lines to display
            Visible = Lines.Count > 0;
            
            UpdateScrollBar();
        }

        public override void Process()
        {
            base.Process();

            // Update timers once per second
            if ((CEnvir.Now - LastUpdateTime).TotalSeconds >= 1)
            {
                // UpdateTimers runs before LastUpdateTime is reset because it subtracts the time
                // since the previous tick.
                UpdateTimers();
                LastUpdateTime = CEnvir.Now;
            }
        }

        /// <summary>
        /// Only the labels recorded by the last PopulateEvents are changed. Events or monsters
        /// added since then get no row until PopulateEvents runs again.
        /// </summary>
        private void UpdateTimers()
        {
            if (GameScene.Game?.WorldEventBox?.Events == null) return;

            foreach (var evt in GameScene.Game.WorldEventBox.Events)
            {
                // Update time remaining
                if (TimeLabels.TryGetValue(evt, out DXLabel timeLabel) && timeLabel != null && !timeLabel.IsDisposed)
                {
                    TimeSpan ts = evt.TimeRemaining;
                    if (ts.TotalSeconds > 0)
                    {
                        // Decrement by the time elapsed since the last tick
                        ts = ts.Subtract(CEnvir.Now - LastUpdateTime);
                        if (ts.TotalSeconds < 0) ts = TimeSpan.Zero;
                        string timeText = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
                        timeLabel.Text = "Time: " + timeText;
                        // The reduced span is written back to the event, so the countdown builds
                        // up on the event itself and a later PopulateEvents starts from it.
                        evt.TimeRemaining = ts; // Update the event's remaining time
                    }
                    else
                    {
                        // When the time is used up, the label stays pinned at zero and the event's
                        // value is no longer changed.
                        timeLabel.Text = "Time: 00:00:00";
                    }
                }

                // Update kill counts (if dynamic event)
                if (evt.Monsters != null)
                {
                    foreach (var monster in evt.Monsters)
                    {
                        string key = evt.EventName + "_" + monster.MonsterName;
                        if (KillCountLabels.TryGetValue(key, out DXLabel killLabel) && killLabel != null && !killLabel.IsDisposed)
                        {
                            string killCountText = string.Format("{0}: {1} / {2}", monster.MonsterName, monster.CurrentKills, monster.RequiredKills);
                            // Kill counts are read again from the event on each tick, so any
                            // changes to CurrentKills show up within about a second.
                            killLabel.Text = killCountText;
                            
                            // Update color if target reached
                            Color killCountColor = monster.CurrentKills >= monster.RequiredKills ? Color.Lime : Color.White;
                            killLabel.ForeColour = killCountColor;
                        }
                    }
                }
            }
        }

        #endregion

        #region IDisposable

        protected override void Dispose(bool disposing)
        {
            // Cleanup of this class runs after the base disposal.
            base.Dispose(disposing);

            if (disposing)
            {
                // Every time and kill-count label is also in Lines, so disposing Lines covers
                // them. The two tables below are only cleared.
                if (Lines != null)
                {
                    for (int i = 0; i < Lines.Count; i++)
                    {
                        if (Lines[i] != null)
                        {
                            if (!Lines[i].IsDisposed) Lines[i].Dispose();
                            Lines[i] = null;
                        }
                    }
                    Lines.Clear();
                    Lines = null;
                }

                if (ScrollBar != null)
                {
                    if (!ScrollBar.IsDisposed) ScrollBar.Dispose();
                    ScrollBar = null;
                }

                if (TextPanel != null)
                {
                    if (!TextPanel.IsDisposed) TextPanel.Dispose();
                    TextPanel = null;
                }

                if (TimeLabels != null)
                {
                    TimeLabels.Clear();
                    TimeLabels = null;
                }

                if (KillCountLabels != null)
                {
                    KillCountLabels.Clear();
                    KillCountLabels = null;
                }
            }
        }

        #endregion
    }
}

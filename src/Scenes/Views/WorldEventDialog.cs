/*
 * Shows world events as a scrollable list inside a fixed-size, movable window. The constructor
 * builds a header, a vertical scroll bar and a pool of ten hidden rows. It routes mouse wheel
 * input from the rows and from the window to the scroll bar, and runs UpdateDisplay whenever the
 * scroll value changes. UpdateWorldEventInfo stores a new list and redraws. UpdateDisplay maps the
 * scroll value onto the pooled rows, so each row slot shows the event at its offset from the
 * scroll value.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;

namespace Client.Scenes.Views
{
    public sealed class WorldEventDialog : DXWindow
    {
        public DXVScrollBar ScrollBar;
        public WorldEventRow[] Rows;
        /// <summary>
        /// Upper bound on row slots and the size of the row pool, so at most ten events are on
        /// screen at once.
        /// </summary>
        private const int MaxVisibleRows = 10;
        /// <summary>
        /// Vertical pitch of a row slot; rows are 78 pixels tall, which leaves a two pixel gap
        /// between them.
        /// </summary>
        private const int RowHeight = 80;
        /// <summary>
        /// Top of the row area, set once in the constructor and shared by the row layout,
        /// UpdateDisplay and the mouse wheel filter.
        /// </summary>
        private int StartY;

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public List<ClientWorldEventInfo> Events = new List<ClientWorldEventInfo>();

        public WorldEventDialog()
        {
            TitleLabel.Text = "World Events";

            SetClientSize(new Size(900, 600));

            Movable = true;

            DXLabel label = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 10),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 12F, FontStyle.Bold),
                Text = "World Events",
                IsControl = false,
            };

            DXLabel subtitle = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 35),
                ForeColour = Color.LightGray,
                Text = "Active world events and your progress",
                IsControl = false,
            };

            // Calculate start Y for event list (below header)
            StartY = ClientArea.Y + 65;

            // Setup row display - ensure it fits within the dialog
            int availableHeight = ClientArea.Bottom - StartY - 10;
            // Integer division drops a partial row, and Math.Max keeps at least one row even when
            // the space is shorter than RowHeight; a client area 600 pixels tall gives 600 - 75 =
            // 525, and 525 / 80 = 6 rows.
            int maxPossibleRows = Math.Max(1, availableHeight / RowHeight);
            int rowsToDisplay = Math.Min(maxPossibleRows, MaxVisibleRows);
            
            ScrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(ClientArea.Right - 20, StartY),
                Size = new Size(14, availableHeight),
                VisibleSize = rowsToDisplay,
                MaxValue = 0,
                MinValue = 0,
                Change = 1,
            };

            // All ten slots are built even when fewer fit; slots past the fitted count sit lower
            // down, and UpdateDisplay keeps them hidden.
            Rows = new WorldEventRow[MaxVisibleRows];
            for (int i = 0; i < MaxVisibleRows; i++)
            {
                Rows[i] = new WorldEventRow
                {
                    Parent = this,
                    Location = new Point(ClientArea.X + 10, StartY + (i * RowHeight)),
                    Size = new Size(ClientArea.Width - 35, 78),
                    Visible = false,
                };

                // Rows cover most of the list area, so each one passes its wheel input on to the
                // scroll bar.
                Rows[i].MouseWheel += ScrollBar.DoMouseWheel;
            }

            // Every change of scroll position rebuilds the visible rows from Events.
            ScrollBar.ValueChanged += (o, e) => UpdateDisplay();
            
            // Also handle mouse wheel on the dialog border/background
            // This catches events not captured by individual rows or scrollbar
            MouseWheel += (o, e) =>
            {
                // Only forward if not in the header area (title bar, etc.)
                // Row area starts at StartY
                if (e.Location.Y >= StartY)
                {
                    ScrollBar.DoMouseWheel(o, e);
                }
            };
        }

        public void UpdateWorldEventInfo(List<ClientWorldEventInfo> events)
        {
            // A null list is swapped for an empty one, so UpdateDisplay takes its empty branch.
            Events = events ?? new List<ClientWorldEventInfo>();
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            if (Events == null || Events.Count == 0)
            {
                foreach (var row in Rows)
                    row.Visible = false;
                ScrollBar.MaxValue = 0;
                ScrollBar.Visible = false;
                return;
            }

            // Calculate how many rows can actually fit on screen
            int availableHeight = ClientArea.Bottom - StartY - 10;
            int maxPossibleRows = Math.Max(1, availableHeight / RowHeight);
            int rowsToDisplay = Math.Min(maxPossibleRows, MaxVisibleRows);
            
            // Update scrollbar to respect actual display constraints
            ScrollBar.VisibleSize = rowsToDisplay;
            ScrollBar.MaxValue = Events.Count;
            // The bar shows only when there are more events than fitted rows.
            ScrollBar.Visible = Events.Count > rowsToDisplay;
            
            // Ensure scroll position is valid after changing VisibleSize
            // This prevents the scrollbar from getting stuck due to invalid Value
            if (ScrollBar.Value + rowsToDisplay > Events.Count)
            {
                // Clamps the value so the last page stays full: with 8 events, 6 rows and Value 5,
                // 5 + 6 > 8, so Value becomes 2 and events 2 to 7 show; with fewer events than
                // rows, Value becomes 0.
                ScrollBar.Value = Math.Max(0, Events.Count - rowsToDisplay);
            }

            int startIndex = ScrollBar.Value;

            for (int i = 0; i < rowsToDisplay; i++)
            {
                int eventIndex = startIndex + i;

                // Slots past the end of a short list are hidden.
                if (eventIndex < Events.Count)
                {
                    var ev = Events[eventIndex];
                    Rows[i].UpdateWorldEvent(ev);
                    Rows[i].Visible = true;
                }
                else
                {
                    Rows[i].Visible = false;
                }
            }

            // Hide unused rows
            for (int i = rowsToDisplay; i < MaxVisibleRows; i++)
            {
                // Pool slots beyond the fitted count never show.
                Rows[i].Visible = false;
            }
        }
    }
}

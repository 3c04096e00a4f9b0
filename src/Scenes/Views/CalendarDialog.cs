/*
 * Shows a month as a 42-cell grid and marks each day with the events from the last list the dialog
 * was given; clicking a day lists that day's events below. UpdateCalendarEvents stores the event
 * list and calls UpdateCalendar, which places days by weekday offset and gives each cell its
 * matching events. ShowDayEvents filters the same list for one day into _dayEvents.
 * UpdateEventDisplay then pages through _dayEvents using the scrollbar value, four rows at a time.
 * Event data is requested from the server when the window becomes visible or Refresh is clicked.
 * CalendarDayCell repaints itself when its day or today flag changes, and CalendarEventRow formats
 * one event and its stat bonuses.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network;
using Library.Network.ServerPackets;

namespace Client.Scenes.Views
{
    /// <summary>
    /// Window that keeps the displayed month, the full event list and the selected day's events,
    /// and keeps the grid and event rows in step with them.
    /// </summary>
    public sealed class CalendarDialog : DXWindow
    {
        public override WindowType Type { get { return WindowType.CalendarBox; } }
        public override bool CustomSize { get { return false; } }
        public override bool AutomaticVisiblity { get { return false; } }

        public DXLabel MonthYearLabel;
        public DXButton PreviousMonthButton, NextMonthButton;
        public DXLabel[] DayLabels;
        public CalendarDayCell[] DayCells;
        public DXLabel EventDetailsLabel;
        public DXVScrollBar EventScrollBar;
        public CalendarEventRow[] EventRows;
        /// <summary>
        /// MaxVisibleEvents rows of EventRowHeight px fit the area under the day's header, 4 × 30 =
        /// 120 px.
        /// </summary>
        private const int MaxVisibleEvents = 4;
        private const int EventRowHeight = 30;

        /// <summary>
        /// Always the first of the shown month, so AddMonths never has to clamp the day: 1 January
        /// minus one month gives 1 December.
        /// </summary>
        private DateTime _currentMonth;
        /// <summary>
        /// Starts empty so the constructor's first UpdateCalendar draws a bare month;
        /// UpdateCalendarEvents replaces a null list with an empty one, so it is never null.
        /// </summary>
        private List<ClientCalendarEventInfo> _allEvents = new List<ClientCalendarEventInfo>();
        /// <summary>
        /// Null until a day is clicked, or after new events arrive while a day is shown;
        /// UpdateEventDisplay hides every row when given null.
        /// </summary>
        private List<ClientCalendarEventInfo> _dayEvents;

        public CalendarDialog()
        {
            TitleLabel.Text = "Calendar";
            SetClientSize(new Size(700, 550));
            Movable = true;

            // Uses local time, as does the today highlight in UpdateCalendar.
            _currentMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);

            // Navigation buttons
            PreviousMonthButton = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 10),
                Size = new Size(80, 30),
                Label = { Text = "< Previous" },
                ButtonType = ButtonType.SmallButton
            };
            // Month navigation only moves _currentMonth and rebuilds the grid; the event list is
            // kept, so events for the new month show without a new request.
            PreviousMonthButton.MouseClick += (o, e) =>
            {
                _currentMonth = _currentMonth.AddMonths(-1);
                UpdateCalendar();
            };

            MonthYearLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 100, ClientArea.Y + 15),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 14F, FontStyle.Bold),
                Text = _currentMonth.ToString("MMMM yyyy")
            };

            NextMonthButton = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.X + 250, ClientArea.Y + 10),
                Size = new Size(80, 30),
                Label = { Text = "Next >" },
                ButtonType = ButtonType.SmallButton
            };
            NextMonthButton.MouseClick += (o, e) =>
            {
                _currentMonth = _currentMonth.AddMonths(1);
                UpdateCalendar();
            };

            // Day headers
            string[] dayNames = { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
            DayLabels = new DXLabel[7];
            for (int i = 0; i < 7; i++)
            {
                DayLabels[i] = new DXLabel
                {
                    Parent = this,
                    Location = new Point(ClientArea.X + 10 + (i * 90), ClientArea.Y + 50),
                    ForeColour = Color.LightGray,
                    Font = new Font(Config.FontName, 10F, FontStyle.Bold),
                    Text = dayNames[i],
                    IsControl = false
                };
            }

            // Calendar grid (6 rows, 7 columns = 42 cells)
            DayCells = new CalendarDayCell[42];
            // Cells are 85×45 on a 90×50 pitch, leaving 5 px gaps; row 2, column 3 is index 17 at
            // X+280, Y+175.
            for (int row = 0; row < 6; row++)
            {
                for (int col = 0; col < 7; col++)
                {
                    int index = row * 7 + col;
                    DayCells[index] = new CalendarDayCell
                    {
                        Parent = this,
                        Location = new Point(ClientArea.X + 10 + (col * 90), ClientArea.Y + 75 + (row * 50)),
                        Size = new Size(85, 45),
                        DayIndex = index
                    };
                    // Cells with Day 0 are padding for the days before or after the month, so
                    // clicks on them are ignored.
                    DayCells[index].MouseClick += (o, e) =>
                    {
                        CalendarDayCell cell = o as CalendarDayCell;
                        if (cell != null && cell.Day > 0)
                        {
                            ShowDayEvents(cell.Day);
                        }
                    };
                }
            }

            // Event details section
            new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 385),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 11F, FontStyle.Bold),
                Text = "Events:",
                IsControl = false
            };

            EventDetailsLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 410),
                ForeColour = Color.LightGray,
                AutoSize = true,
                Text = "Select a day to view events"
            };

            // Event scrollbar
            EventScrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(ClientArea.Right - 20, ClientArea.Y + 430),
                Size = new Size(14, 120),
                VisibleSize = MaxVisibleEvents,
                MaxValue = 0,
                MinValue = 0,
                Change = 1
            };

            // Event rows (4 visible at once)
            EventRows = new CalendarEventRow[MaxVisibleEvents];
            for (int i = 0; i < MaxVisibleEvents; i++)
            {
                EventRows[i] = new CalendarEventRow
                {
                    Parent = this,
                    Location = new Point(ClientArea.X + 10, ClientArea.Y + 430 + (i * EventRowHeight)),
                    Size = new Size(ClientArea.Width - 35, 28), // Width adjusted for scrollbar
                    Visible = false
                };
                // A mouse wheel over any event row scrolls the list through the shared scrollbar.
                EventRows[i].MouseWheel += EventScrollBar.DoMouseWheel;
            }
            // Scrolling redraws the stored day list from the new offset.
            EventScrollBar.ValueChanged += (o, e) => UpdateEventDisplay(_dayEvents);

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
                // Sends the same request that is sent when the window opens.
                CEnvir.Enqueue(new Library.Network.ClientPackets.CalendarRequestInfo());
            };

            // Request calendar data when dialog becomes visible
            VisibleChanged += (o, e) =>
            {
                // Nothing is sent without a connection, so opening the window offline shows
                // whatever list is already held.
                if (Visible && CEnvir.Connection != null)
                {
                    CEnvir.Enqueue(new Library.Network.ClientPackets.CalendarRequestInfo());
                }
            };

            // Lays out the current month before any events have arrived.
            UpdateCalendar();
        }

        /// <summary>
        /// Takes a new event list from outside the dialog and repaints the grid. If a day's events
        /// are being listed, that list is dropped, because it was built from the old events. The
        /// check is case-sensitive, so a "No events on" header stays as it is.
        /// </summary>
        public void UpdateCalendarEvents(List<ClientCalendarEventInfo> events)
        {
            _allEvents = events ?? new List<ClientCalendarEventInfo>();
            UpdateCalendar();
            
            if (EventDetailsLabel != null && !string.IsNullOrEmpty(EventDetailsLabel.Text) && EventDetailsLabel.Text.Contains("Events on"))
            {
                EventDetailsLabel.Text = "Select a day to view events";
                _dayEvents = null;
                UpdateEventDisplay(null);
            }
        }

        /// <summary>
        /// Rebuilds the grid for _currentMonth: it resets every cell, fills in the month's days
        /// with their events, hides padding cells and flags today.
        /// </summary>
        private void UpdateCalendar()
        {
            MonthYearLabel.Text = _currentMonth.ToString("MMMM yyyy");

            DateTime firstDay = new DateTime(_currentMonth.Year, _currentMonth.Month, 1);
            int daysInMonth = DateTime.DaysInMonth(_currentMonth.Year, _currentMonth.Month);
            // DayOfWeek counts Sunday as 0, which matches the Sun to Sat header order. If a month
            // starts on a Wednesday, the value is 3: day 1 goes in cell 3 and day 31 in cell 33.
            int startDayOfWeek = (int)firstDay.DayOfWeek;

            // Clear all cells
            foreach (CalendarDayCell cell in DayCells)
            {
                // Setting Day to 0 repaints the cell as blank through the property setter.
                cell.Day = 0;
                cell.Events.Clear();
                cell.IsToday = false;
                cell.Visible = true;
            }

            // Fill in the days
            for (int day = 1; day <= daysInMonth; day++)
            {
                int cellIndex = startDayOfWeek + day - 1;
                // Always true: the largest index is 6 + 31 − 1 = 36, which is under 42.
                if (cellIndex < DayCells.Length)
                {
                    DateTime cellDate = new DateTime(_currentMonth.Year, _currentMonth.Month, day);
                    DayCells[cellIndex].Day = day;
                    
                    DayCells[cellIndex].Events.Clear();
                    foreach (ClientCalendarEventInfo evt in _allEvents)
                    {
                        if (evt == null) continue;
                        
                        // A recurring event matches the same month and day in every year. Zero in
                        // either field means it never matches here.
                        if (evt.Recurring)
                        {
                            // Check if recurring event matches this date (month and day)
                            if (evt.RecurringMonth > 0 && evt.RecurringDay > 0 &&
                                evt.RecurringMonth == cellDate.Month &&
                                evt.RecurringDay == cellDate.Day)
                            {
                                DayCells[cellIndex].Events.Add(evt);
                            }
                        }
                        else
                        {
                            // Normal event - check exact date
                            if (evt.EventDate.Date == cellDate.Date)
                            {
                                DayCells[cellIndex].Events.Add(evt);
                            }
                        }
                    }
                    // Needed because the Day setter repainted the cell before its events were
                    // added.
                    DayCells[cellIndex].UpdateDisplay();
                }
            }

            // Hide empty cells at the beginning
            for (int i = 0; i < startDayOfWeek; i++)
            {
                DayCells[i].Visible = false;
            }

            // Hide empty cells at the end
            int totalCells = startDayOfWeek + daysInMonth;
            for (int i = totalCells; i < DayCells.Length; i++)
            {
                DayCells[i].Visible = false;
            }

            // Highlight today
            if (_currentMonth.Year == DateTime.Now.Year && _currentMonth.Month == DateTime.Now.Month)
            {
                // This uses the same offset as the day placement. IsToday was cleared for every
                // cell above, so only this cell is flagged.
                int todayCellIndex = startDayOfWeek + DateTime.Now.Day - 1;
                if (todayCellIndex < DayCells.Length)
                {
                    DayCells[todayCellIndex].IsToday = true;
                }
            }
        }

        /// <summary>
        /// Lists the events for one day of the shown month. It uses the same matching rules as the
        /// grid and sets the section header to say whether there are any.
        /// </summary>
        private void ShowDayEvents(int day)
        {
            DateTime selectedDate = new DateTime(_currentMonth.Year, _currentMonth.Month, day);

            // Filter events for this day
            List<ClientCalendarEventInfo> dayEvents = new List<ClientCalendarEventInfo>();
            foreach (ClientCalendarEventInfo evt in _allEvents)
            {
                if (evt.Recurring)
                {
                    if (evt.RecurringMonth == selectedDate.Month && evt.RecurringDay == selectedDate.Day)
                    {
                        dayEvents.Add(evt);
                    }
                }
                else
                {
                    if (evt.EventDate.Date == selectedDate.Date)
                    {
                        dayEvents.Add(evt);
                    }
                }
            }

            // Update event details header
            EventDetailsLabel.Text = dayEvents.Count > 0 
                ? string.Format("Events on {0:MMMM d, yyyy}:", selectedDate)
                : string.Format("No events on {0:MMMM d, yyyy}", selectedDate);

            // Update the event list
            _dayEvents = dayEvents;
            UpdateEventDisplay(dayEvents);
        }

        /// <summary>
        /// Shows up to four events starting at the scrollbar offset. A null list hides every row
        /// and the scrollbar.
        /// </summary>
        private void UpdateEventDisplay(List<ClientCalendarEventInfo> events = null)
        {
            if (events == null)
            {
                foreach (CalendarEventRow row in EventRows)
                    row.Visible = false;
                EventScrollBar.Visible = false;
                return;
            }

            // MaxValue is the total count, and the scrollbar shows only when there are more than 4
            // events. The value is not reset when the day changes, so a list shorter than the old
            // offset can start partway down.
            EventScrollBar.MaxValue = events.Count;
            EventScrollBar.Visible = events.Count > MaxVisibleEvents;

            // With 6 events and a value of 2, the rows show events 2 to 5. With 3 events and a
            // value of 2, only the first row is filled.
            int start = EventScrollBar.Value;
            for (int i = 0; i < MaxVisibleEvents; i++)
            {
                int eventIndex = start + i;
                if (eventIndex < events.Count)
                {
                    EventRows[i].UpdateEvent(events[eventIndex]);
                    EventRows[i].Visible = true;
                }
                else
                {
                    EventRows[i].Visible = false;
                }
            }
        }

        /// <summary>
        /// The base dispose runs first. Then each row and cell that is not yet disposed is
        /// released, and the arrays are cleared.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (EventRows != null)
                {
                    for (int i = 0; i < EventRows.Length; i++)
                    {
                        if (EventRows[i] != null)
                        {
                            if (!EventRows[i].IsDisposed) EventRows[i].Dispose();
                            EventRows[i] = null;
                        }
                    }
                    EventRows = null;
                }

                if (DayCells != null)
                {
                    for (int i = 0; i < DayCells.Length; i++)
                    {
                        if (DayCells[i] != null)
                        {
                            if (!DayCells[i].IsDisposed) DayCells[i].Dispose();
                            DayCells[i] = null;
                        }
                    }
                    DayCells = null;
                }
            }
        }
    }

    /// <summary>
    /// One day square. The dialog fills Events and sets Day and IsToday, and each change to Day or
    /// IsToday repaints the square.
    /// </summary>
    public sealed class CalendarDayCell : DXControl
    {
        public List<ClientCalendarEventInfo> Events { get; set; }
        public int DayIndex { get; set; }

        private int _day = 0;
        /// <summary>
        /// The setter repaints only when the value actually changes, so setting the same day again
        /// does nothing.
        /// </summary>
        public int Day
        {
            get { return _day; }
            set
            {
                if (_day == value) return;
                _day = value;
                UpdateDisplay();
            }
        }

        private bool _isToday = false;
        public bool IsToday
        {
            get { return _isToday; }
            set
            {
                if (_isToday == value) return;
                _isToday = value;
                UpdateDisplay();
            }
        }

        private DXLabel DayLabel;

        public CalendarDayCell()
        {
            Events = new List<ClientCalendarEventInfo>();
            DrawTexture = true;
            BackColour = Color.FromArgb(40, 40, 40);
            Border = true;
            BorderColour = Color.Gray;

            DayLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(5, 5),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 10F, FontStyle.Bold),
                Text = "",
                IsControl = false
            };
        }

        /// <summary>
        /// Colours are chosen in order. Day 0 is a dark blank square. A day with events turns green
        /// and shows a count, such as "12 (3)", which takes priority over the today colours.
        /// Otherwise today gets a blue background with yellow text, and any other day stays at the
        /// default grey.
        /// </summary>
        public void UpdateDisplay()
        {
            if (Day > 0)
            {
                DayLabel.Text = Day.ToString();

                if (Events.Count > 0)
                {
                    BackColour = Color.FromArgb(60, 80, 60);
                    DayLabel.Text += string.Format(" ({0})", Events.Count);
                    DayLabel.ForeColour = Color.LightGreen;
                }
                else
                {
                    BackColour = IsToday ? Color.FromArgb(60, 60, 80) : Color.FromArgb(40, 40, 40);
                    DayLabel.ForeColour = IsToday ? Color.Yellow : Color.White;
                }
            }
            else
            {
                DayLabel.Text = "";
                BackColour = Color.FromArgb(20, 20, 20);
                DayLabel.ForeColour = Color.Gray;
            }
        }
    }

    /// <summary>
    /// One line in the event list, with the name at x 5, the description at x 150 and the stat
    /// bonuses at x 400.
    /// </summary>
    public sealed class CalendarEventRow : DXControl
    {
        private DXLabel EventNameLabel;
        private DXLabel EventDescriptionLabel;
        private DXLabel EventStatsLabel;
        private ClientCalendarEventInfo Event;

        public CalendarEventRow()
        {
            Size = new Size(680, 28);
            DrawTexture = true;
            BackColour = Color.FromArgb(30, 30, 30);

            EventNameLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(5, 5),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 9F, FontStyle.Bold),
                Text = "",
                IsControl = false
            };

            EventDescriptionLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(150, 5),
                ForeColour = Color.LightGray,
                AutoSize = true,
                Text = "",
                IsControl = false
            };

            EventStatsLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(400, 5),
                ForeColour = Color.LightGreen,
                AutoSize = true,
                Text = "",
                IsControl = false
            };
        }

        /// <summary>
        /// Stats are joined as "Name: +Amount" pairs separated by commas, such as "A: +5, B: +10".
        /// If Stats.GetName returns null, the enum's own name is used instead.
        /// </summary>
        public void UpdateEvent(ClientCalendarEventInfo evt)
        {
            Event = evt;
            EventNameLabel.Text = evt.EventName;
            EventDescriptionLabel.Text = evt.Description;

            if (evt.Stats != null && evt.Stats.Count > 0)
            {
                List<string> statStrings = new List<string>();
                foreach (ClientCalendarEventStat stat in evt.Stats)
                {
                    string statName = Stats.GetName(stat.Stat);
                    if (statName == null) statName = stat.Stat.ToString();
                    statStrings.Add(string.Format("{0}: +{1}", statName, stat.Amount));
                }
                EventStatsLabel.Text = string.Join(", ", statStrings);
            }
            else
            {
                EventStatsLabel.Text = "";
            }
        }
    }
}

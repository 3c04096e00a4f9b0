using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Client.Scenes;
using Client.Scenes.Views;
using Library;
using Xunit;

namespace Client.Tests
{
    public class CalendarTests
    {
        [Fact]
        public void OpeningTheCalendarMarksTodayAndTheDaysWithEventsAndADayListsItsEvents()
        {
            using (new GameSession())
            {
                CalendarDialog calendar = GameScene.Game.CalendarBox;
                GameSession.Click(GameSession.MenuButton("Calendar"));
                Assert.Equal(DateTime.Now.Day, calendar.DayCells.Single(c => c.IsToday).Day);

                // Steps forward to December of this year, or not at all if the current month is
                // already December.
                while (!calendar.MonthYearLabel.Text.StartsWith("December"))
                    GameSession.Click(calendar.NextMonthButton);
                CalendarDayCell day = calendar.DayCells.Single(c => c.Visible && c.Day == 25);
                GameSession.PumpUntil(() => day.Events.Count > 0);
                Assert.Equal(2, day.Events.Count);
                Assert.Equal(1, calendar.DayCells.Count(c => c.Events.Count > 0));

                GameSession.Click(day);
                Assert.StartsWith("Events on December 25", calendar.EventDetailsLabel.Text);
                Assert.Equal(new[] { "Winter Festival", "Lanterns in every town.", "Health: +100, Mana: +50" }, GameSession.Texts(calendar.EventRows[0]));
                // Two events fill two rows, so the third row stays hidden.
                Assert.Equal(new[] { true, true, false }, calendar.EventRows.Take(3).Select(r => r.Visible));
            }
        }

        [Fact]
        public void MonthButtonsCrossTheYearEnd()
        {
            using (new GameSession())
            {
                CalendarDialog calendar = GameScene.Game.CalendarBox;
                DateTime january = new DateTime(DateTime.Now.Year + 1, 1, 1);

                // Clicks 13 minus the current month times, e.g. three times from October:
                // November, December, then January of next year.
                for (int month = DateTime.Now.Month; month <= 12; month++)
                    GameSession.Click(calendar.NextMonthButton);
                Assert.Equal(january.ToString("MMMM yyyy"), calendar.MonthYearLabel.Text);
                // The 1st is expected at the cell whose index is its DayOfWeek value, Sunday being
                // 0.
                Assert.Equal(1, calendar.DayCells[(int)january.DayOfWeek].Day);
                Assert.DoesNotContain(calendar.DayCells, c => c.IsToday);

                GameSession.Click(calendar.PreviousMonthButton);
                Assert.Equal(january.AddMonths(-1).ToString("MMMM yyyy"), calendar.MonthYearLabel.Text);
            }
        }

        [Fact]
        public void ADayWithMoreEventsThanRowsScrollsToItsLastInsideTheWindowAndANullListClearsIt()
        {
            using (new GameSession())
            {
                CalendarDialog calendar = GameScene.Game.CalendarBox;
                calendar.Visible = true;
                calendar.UpdateCalendarEvents(Enumerable.Range(1, 6).Select(i => new ClientCalendarEventInfo { EventName = "Event " + i, EventDate = DateTime.Today }).ToList());
                CalendarDayCell today = calendar.DayCells.Single(c => c.IsToday);
                GameSession.Click(today);

                Assert.True(calendar.EventScrollBar.Visible);
                // A wheel delta of -1200 is ten notches down, more than six events need to reach
                // the last one.
                calendar.EventScrollBar.DoMouseWheel(calendar.EventScrollBar, new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120 * 10));
                List<CalendarEventRow> shown = calendar.EventRows.Where(r => r.Visible).ToList();
                Assert.Equal("Event 6", GameSession.Texts(shown.Last())[0]);
                // Every visible row must sit inside the dialog and below the details label, not
                // over it.
                Assert.All(shown, r => Assert.True(calendar.DisplayArea.Contains(r.DisplayArea) && r.DisplayArea.Top >= calendar.EventDetailsLabel.DisplayArea.Bottom));

                // A null list must clear the day's events, reset the details text and hide every
                // row.
                calendar.UpdateCalendarEvents(null);
                Assert.Empty(today.Events);
                Assert.Equal("Select a day to view events", calendar.EventDetailsLabel.Text);
                Assert.DoesNotContain(calendar.EventRows, r => r.Visible);
            }
        }
    }
}

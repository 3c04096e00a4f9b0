/*
 * Checks the world event list dialog and its tracker: events from the server are listed and
 * tracked, remaining time counts down with the game loop, and a kill updates progress in both. The
 * list scrolls when events outnumber its rows, and an empty list hides rows, scroll bar and
 * tracker. The tracker's visibility follows its event list and Config.WorldEventTrackerVisible
 * rather than direct assignment, and a corner resize of the tracker is written to the session file
 * and applied again by the next GameSession.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.Envir;
using Client.Scenes;
using Client.Scenes.Views;
using Client.UserModels;
using Library;
using MirDB;
using Xunit;

namespace Client.Tests
{
    public class WorldEventTests
    {
        [Fact]
        public void WorldEventsAreListedAndTrackedAndAKillCountsOnBoth()
        {
            using (GameSession session = new GameSession())
            {
                WorldEventDialog dialog = GameScene.Game.WorldEventBox;
                WorldEventTrackerDialog tracker = GameScene.Game.WorldEventTrackerBox;
                // The events arrive from the server, so the test waits for all three before
                // opening the dialog.
                GameSession.PumpUntil(() => dialog.Events.Count == 3);
                GameSession.Click(GameSession.MenuButton("World Events"));

                Assert.True(dialog.Visible);
                Assert.Equal(new[] { "Orc Uprising", "Festival Hunt", "Night Watch" }, dialog.Rows.Where(r => r.Visible).Select(r => r.EventNameLabel.Text));
                Assert.True(tracker.Visible);
                Assert.Contains("Festival Hunt", tracker.Lines.Select(l => l.Text));
                Assert.StartsWith("Time: 5", tracker.Lines[2].Text);

                TimeSpan left = dialog.Events[0].TimeRemaining;
                // Remaining time follows the real clock: after a 2.5 second sleep one game loop
                // pass must take at least 2 seconds off it.
                System.Threading.Thread.Sleep(2500);
                CEnvir.GameLoop();
                Assert.True(left - dialog.Events[0].TimeRemaining >= TimeSpan.FromSeconds(2));

                session.Server.Kill("Hen");
                // One kill moves the second event's second progress label to 1 out of 15, and the
                // tracker shows the same count.
                GameSession.PumpUntil(() => dialog.Rows[1].ProgressLabels[1].Text == "1 / 15");
                Assert.Contains("Hen: 1 / 15", tracker.Lines.Select(l => l.Text));
                Rectangle row = dialog.Rows[1].DisplayArea;
                // The first three progress labels must fit inside their row.
                Assert.All(dialog.Rows[1].ProgressLabels.Take(3), label => Assert.True(row.Contains(label.DisplayArea)));
            }
        }

        [Fact]
        public void MoreEventsThanRowsScrollToTheLastAndAnEmptyListOrTheSettingOffHidesThem()
        {
            using (new GameSession())
            {
                WorldEventDialog dialog = GameScene.Game.WorldEventBox;
                WorldEventTrackerDialog tracker = GameScene.Game.WorldEventTrackerBox;
                GameSession.PumpUntil(() => tracker.Visible);

                tracker.Visible = false;
                // Hiding the tracker directly does not stick; it is hidden only when the config
                // setting is off and the events are populated again.
                Assert.True(tracker.Visible);
                Config.WorldEventTrackerVisible = false;
                try
                {
                    tracker.PopulateEvents();
                    Assert.False(tracker.Visible);
                }
                finally
                {
                    // Config is shared by later tests, so the setting is restored even on failure.
                    Config.WorldEventTrackerVisible = true;
                }

                // Eight events are more than the rows shown, so the scroll bar appears.
                dialog.UpdateWorldEventInfo(Enumerable.Range(1, 8).Select(i => new ClientWorldEventInfo { EventName = "Event " + i, TimeRemaining = TimeSpan.FromMinutes(i) }).ToList());
                Assert.True(dialog.ScrollBar.Visible);
                // A wheel delta of -1200, ten notches down, scrolls past the end, and the list
                // stops with the eighth event in the last visible row.
                dialog.ScrollBar.DoMouseWheel(dialog.ScrollBar, new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120 * 10));
                Assert.Equal("Event 8", dialog.Rows.Last(r => r.Visible).EventNameLabel.Text);

                // A null list leaves no visible row and no scroll bar, and the tracker, once
                // populated again, is hidden with no lines.
                dialog.UpdateWorldEventInfo(null);
                tracker.PopulateEvents();
                Assert.DoesNotContain(dialog.Rows, r => r.Visible);
                Assert.False(dialog.ScrollBar.Visible);
                Assert.False(tracker.Visible);
                Assert.Empty(tracker.Lines);
            }
        }

        [Fact]
        public void TrackerResizedByItsCornerIsSavedAndAppliedInTheNextGame()
        {
            Size resized = new Size(300, 150);
            using (new GameSession())
            {
                WorldEventTrackerDialog tracker = GameScene.Game.WorldEventTrackerBox;
                GameSession.PumpUntil(() => tracker.Visible);

                Rectangle area = tracker.DisplayArea;
                // The press lands 3 pixels inside the bottom-right corner; dragging to the
                // tracker's origin plus 300 by 150 and releasing gives exactly that size.
                CEnvir.MouseDown(Mouse(area.Right - 3, area.Bottom - 3));
                CEnvir.MouseMove(Mouse(area.X + resized.Width, area.Y + resized.Height));
                CEnvir.MouseUp(Mouse(area.X + resized.Width, area.Y + resized.Height));

                Assert.Equal(resized, tracker.Size);
                // A new Session on the same file reads what was written to disk, showing the size
                // was saved.
                List<WindowSetting> saved = new Session(CEnvir.Session.FileName).GetCollection<WindowSetting>().Binding;
                Assert.Equal(resized, saved.Single(s => s.Window == WindowType.WorldEventTrackerBox).Size);
            }

            // A fresh game session opens the tracker at the saved size.
            using (new GameSession())
                Assert.Equal(resized, GameScene.Game.WorldEventTrackerBox.Size);
        }

        private static MouseEventArgs Mouse(int x, int y) => new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
    }
}

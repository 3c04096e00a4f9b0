/*
 * Checks the client's start-up and basic plumbing: that a GameSession leaves the game scene active
 * with the server's character loaded, that menu buttons open the server time and info windows,
 * that packets come back unchanged from their text encoding, and that a mouse click reaches the
 * right control. Most tests run inside a GameSession using block, so the shared GameScene.Game and
 * DXControl.ActiveScene are set up for the body. The packet and click tests build their own
 * objects instead, and the click test sets the static active scene itself and clears it in
 * finally.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.Scenes;
using Client.Scenes.Views;
using Library;
using Library.Network;
using Xunit;
using S = Library.Network.ServerPackets;

namespace Client.Tests
{
    public class StartTests
    {
        [Fact]
        public void ClientEntersTheGameAsTheServersCharacter()
        {
            using (GameSession session = new GameSession())
            {
                // Entering the game means the active scene is the game scene and the user mirrors
                // the server-side character's name and level.
                Assert.Same(GameScene.Game, DXControl.ActiveScene);
                Assert.Equal(session.Server.Character.Name, GameScene.Game.User.Name);
                Assert.Equal(session.Server.Character.Level, GameScene.Game.User.Level);
                Assert.Contains(session.Server.Character.Name, GameScene.Game.ChatBox.LogLabel.Text);
            }
        }

        [Fact]
        public void ServerTimeShowsTheClockAfterProcess()
        {
            using (new GameSession())
            {
                // The dialog is taken before the click so the same instance that the menu button
                // opens is the one checked.
                ServerTimeDialog box = GameScene.Game.ServerTimeBox;
                GameSession.Click(GameSession.MenuButton("Server Time"));
                Assert.True(box.IsVisible);

                // Process is called directly so the label is refreshed without a game loop pass;
                // the one label that is not the title holds the time as HH:mm:ss.
                box.Process();
                DXLabel label = box.Controls.OfType<DXLabel>().Single(l => l != box.TitleLabel);
                TimeSpan shown = DateTime.ParseExact(label.Text, "HH:mm:ss", null).TimeOfDay;
                // The shown time drops fractions of a second, so the current time can run up to a
                // second ahead of it, plus the time taken since Process; e.g. shown 12:00:05 and
                // now 12:00:05.9 gives 0.9, inside the 0 to 1.5 range.
                Assert.InRange((CEnvir.Now.TimeOfDay - shown).TotalSeconds, 0, 1.5);
            }
        }

        /// <summary>
        /// Each case pairs a menu button title with a prefix that one of the opened window's labels
        /// must start with; the window is found as the only visible one with that title.
        /// </summary>
        [Theory]
        [InlineData("Server Guide", "Title System")]
        [InlineData("Companion Stats", "LVL 3")]
        public void InfoWindowsOpenFromTheMenuAndClose(string title, string text)
        {
            using (new GameSession())
            {
                GameSession.Click(GameSession.MenuButton(title));
                DXWindow window = GameScene.Game.Controls.OfType<DXWindow>().Single(w => w.IsVisible && w.TitleLabel.Text == title);
                Assert.Contains(window.Controls.OfType<DXLabel>(), label => label.Text.StartsWith(text));

                GameSession.Click(window.CloseButton);
                Assert.False(window.IsVisible);
            }
        }

        [Fact]
        public void PacketsWithPointsNestedListsAndDatesSurviveTheWire()
        {
            // Decoding the encoded text must give the same packet type, and re-encoding it must
            // give identical text, which checks every field at once.
            S.StartInformation sent = new S.StartInformation { Name = "Ann", Class = MirClass.Taoist, Level = 7, GameGold = 3, Location = new Point(4, 5) };

            S.StartInformation read = Assert.IsType<S.StartInformation>(Packet.Decode(sent.Encode()));

            Assert.Equal(sent.Encode(), read.Encode());
            Assert.Equal(new Point(4, 5), read.Location);
            // A type name that matches no packet decodes to null.
            Assert.Null(Packet.Decode("S.NoSuchPacket {}"));

            // The calendar packet uses events loaded from the data file, so dates and the nested
            // stat lists inside each event must also come back unchanged.
            Globals.Load(Globals.DataFile);
            S.CalendarInfo calendar = new S.CalendarInfo { Events = Globals.CalendarEventInfoList.Binding };
            S.CalendarInfo calendarRead = Assert.IsType<S.CalendarInfo>(Packet.Decode(calendar.Encode()));
            Assert.Equal(calendar.Encode(), calendarRead.Encode());
            Assert.Equal(new DateTime(2027, 1, 15), calendarRead.Events.Single(e => e.EventName == "Server Anniversary").EventDate);
            // The second stat of the first event being MP checks that order inside nested lists is
            // kept.
            Assert.Equal(Stat.MP, calendarRead.Events[0].Stats[1].Stat);
        }

        [Fact]
        public void ClickReachesTheTopMostEnabledControlOnly()
        {
            // The two buttons overlap for x from 50 to 110; front is added after behind, so a
            // click at (60, 20), inside both, must go to front only.
            DXControl scene = new DXControl { Size = new Size(200, 200) };
            DXButton behind = new DXButton { Parent = scene, Location = new Point(10, 10), Size = new Size(100, 40) };
            DXButton front = new DXButton { Parent = scene, Location = new Point(50, 10), Size = new Size(100, 40) };
            int behindClicks = 0, frontClicks = 0;
            behind.MouseClick += (o, e) => behindClicks++;
            front.MouseClick += (o, e) => frontClicks++;
            DXControl.ActiveScene = scene;
            try
            {
                CEnvir.MouseClick(new MouseEventArgs(MouseButtons.Left, 1, 60, 20, 0));
                Assert.Equal((0, 1), (behindClicks, frontClicks));

                // Behind gains just one click from the next two, and (20, 20) lies only inside
                // behind, so the click at (60, 20) on the disabled front does not fall through to
                // behind.
                front.Enabled = false;
                CEnvir.MouseClick(new MouseEventArgs(MouseButtons.Left, 1, 60, 20, 0));
                CEnvir.MouseClick(new MouseEventArgs(MouseButtons.Left, 1, 20, 20, 0));
                Assert.Equal((1, 1), (behindClicks, frontClicks));
            }
            finally
            {
                // ActiveScene is static, so it is cleared even when an assertion fails.
                DXControl.ActiveScene = null;
            }
        }
    }
}

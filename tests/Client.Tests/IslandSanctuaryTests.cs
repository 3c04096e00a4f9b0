/*
 * Tests the island sanctuary dialog. The first test shortens the server's grow and gather timers
 * and plays gathering, planting and harvesting through key presses, button clicks and one packet
 * sent directly. The second test hosts the scene in a real TargetForm and drives it with xdotool
 * through the X server, so mouse focus and keyboard input go through Windows Forms. It checks
 * whether keys reach the text box or the form. The target form is reset in a finally block so it
 * does not stay set after this test.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.Scenes;
using Client.Scenes.Views;
using Xunit;
using C = Library.Network.ClientPackets;

namespace Client.Tests
{
    public class IslandSanctuaryTests
    {
        /// <summary>
        /// G is the gather key; it is sent straight to the scene's key handler.
        /// </summary>
        private static void PressG() => GameScene.Game.OnKeyDown(new KeyEventArgs(Keys.G));

        /// <summary>Moves the pointer, clicks or types through the X server, as a user does (xdotool), and lets the client take it in.</summary>
        private static void User(string command)
        {
            // xdotool runs as a child process, and the wait for its exit makes sure the input has
            // been sent before the client is pumped.
            Process.Start(new ProcessStartInfo("xdotool", command) { UseShellExecute = false }).WaitForExit();
            Stopwatch watch = Stopwatch.StartNew();
            // Pumping for 200 ms gives the client time to take in the X events before the test
            // reads the result.
            GameSession.PumpUntil(() => watch.ElapsedMilliseconds > 200);
        }

        private static string At(Form form, Point point)
        {
            // xdotool moves in screen coordinates, so a point in the form's client area is
            // converted first.
            Point screen = form.PointToScreen(point);
            return $"mousemove {screen.X} {screen.Y}";
        }

        [Fact]
        public void OnTheIslandTheGatherKeyGathersAndACropIsHarvestedOnlyOnceGrown()
        {
            using (GameSession session = new GameSession())
            {
                // Short timers keep the waits for a grown crop and for a gather cooldown to about
                // a second or two.
                session.Server.Island.GrowTime = TimeSpan.FromSeconds(1);
                session.Server.Island.GatherCooldown = TimeSpan.FromSeconds(2);
                IslandSanctuaryDialog island = GameScene.Game.IslandSanctuaryBox;
                GameSession.Click(GameSession.MenuButton("Island Sanctuary"));
                GameSession.PumpUntil(() => GameSession.Texts(island).Contains("Pioneer rank: Pioneer I"));
                PressG();
                // Off the island, G gathers nothing and the overlay stays hidden.
                Assert.False(GameScene.Game.IslandOverlayLabel.Visible);

                GameSession.Click(GameSession.Button(island, "Travel"));
                GameSession.PumpUntil(() => island.OnIsland && island.CanGather);
                Assert.True(GameScene.Game.IslandOverlayLabel.Visible);
                PressG();
                GameSession.PumpUntil(() => GameSession.Chat.Contains("You gather 1 Herb at the Herb Meadow (+10 exp)."));
                // Five herbs after gathering one means the character held four before.
                Assert.Equal(5, GameSession.Held("Herb"));
                GameSession.PumpUntil(() => GameSession.Texts(island).Any(t => t.Contains("Herb Meadow [Herb] — CD 00:")) && island.CanGather);
                PressG();
                // The second press gathers at the next node, the Ore Vein, and starts the
                // two-second cooldown, so CanGather is false right after.
                GameSession.PumpUntil(() => GameSession.Texts(island).Any(t => t.Contains("Ore Vein [Ore] — CD 00:")));
                Assert.False(island.CanGather);
                GameSession.PumpUntil(() => island.CanGather);

                // The two buttons must not overlap, or a click on one could land on the other.
                Assert.False(GameSession.Button(island, "Plant").DisplayArea.IntersectsWith(GameSession.Button(island, "Harvest").DisplayArea));
                GameSession.Click(GameSession.Button(island, "Plant"));
                GameSession.PumpUntil(() => GameSession.Texts(island).Any(t => t.Contains("North plot: Herb — growing")));
                Assert.False(GameSession.Button(island, "Harvest").Enabled);
                // The harvest request is sent as a packet because the button is disabled while the
                // crop grows; the server refuses it and the herb count stays at five.
                CEnvir.Enqueue(new C.IslandSanctuaryHarvestCrop());
                GameSession.PumpUntil(() => GameSession.Chat.Contains("No crop is ready to harvest."));
                Assert.Equal(5, GameSession.Held("Herb"));

                GameSession.PumpUntil(() => GameSession.Button(island, "Harvest").Enabled);
                GameSession.Click(GameSession.Button(island, "Harvest"));
                // Harvesting the grown crop takes the herbs from 5 to 8.
                GameSession.PumpUntil(() => GameSession.Held("Herb") == 8);
                GameSession.PumpUntil(() => GameSession.Texts(island).Any(t => t.Contains("Sanctuary exp: 40")));

                GameSession.Click(GameSession.Button(island, "Leave"));
                GameSession.PumpUntil(() => !island.OnIsland);
                Assert.False(island.Visible);
                Assert.False(GameScene.Game.IslandOverlayLabel.Visible);
            }
        }

        [Fact]
        public void ATextBoxGivesTheKeysBackOnAPressOnTheSceneAndWhenItsWindowCloses()
        {
            using (new GameSession())
            using (TargetForm form = new TargetForm())
            {
                // With the target form set, the dialog's text box is hosted as a real TextBox
                // inside the form, as the wait below checks.
                CEnvir.Target = form;
                try
                {
                    form.Show();
                    int keys = 0;
                    // Counts the key presses that reach the form itself rather than the text box.
                    form.KeyDown += (o, e) => keys++;
                    IslandSanctuaryDialog island = GameScene.Game.IslandSanctuaryBox;
                    GameSession.Click(GameSession.MenuButton("Island Sanctuary"));
                    GameSession.Click(GameSession.Button(island, "Travel"));
                    GameSession.PumpUntil(() => island.OnIsland && island.CanGather);
                    DXTextBox box = GameSession.All<DXTextBox>(island).Single();
                    GameSession.PumpUntil(() => box.TextBox.Parent == form);
                    // The click lands 10 pixels inside the box's right edge and 10 below its top.
                    string inBox = At(form, box.DisplayArea.Location + new Size(box.Size.Width - 10, 10)) + " click 1";

                    User(inBox);
                    User("type Mi");
                    Assert.Equal("Mi", box.TextBox.Text);
                    // While the box has focus, typed keys go into it and none reach the form.
                    Assert.Equal(0, keys);

                    // Clicking the scene near the bottom-left of the form takes focus away from
                    // the box, so "g" then reaches the game and gathers.
                    User(At(form, new Point(100, form.ClientSize.Height - 200)) + " click 1");
                    User("key g");
                    GameSession.PumpUntil(() => GameSession.Held("Herb") == 5);
                    Assert.Equal("Mi", box.TextBox.Text);

                    User(inBox);
                    User("type r");
                    Assert.Equal("Mir", box.TextBox.Text);
                    // Hiding the dialog while its box has focus must give the keys back: this "g"
                    // is the form's second key press, after the one that gathered, and the box
                    // text stays "Mir".
                    island.Visible = false;
                    User("key g");
                    Assert.Equal(2, keys);
                    Assert.Equal("Mir", box.TextBox.Text);
                }
                finally
                {
                    CEnvir.Target = null;
                }
            }
        }
    }
}

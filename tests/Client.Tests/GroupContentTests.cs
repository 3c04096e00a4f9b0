/*
 * Runs the client's group-content dialogs end to end inside a GameSession: each test opens a
 * dialog from the menu, clicks its labels and buttons, and waits for the server's answer in the
 * dialog, the chat, a message box or the map. Some tests also drive the session's server object
 * directly (LevelUp, Rift, Kill) to push a state the client must react to. Every wait is a
 * PumpUntil condition rather than a fixed delay, so an assertion after a wait reads state the
 * reply has already set. Two helpers read and confirm the newest message box.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.Controls;
using Client.Models;
using Client.Scenes;
using Client.Scenes.Views;
using Library;
using Xunit;

namespace Client.Tests
{
    public class GroupContentTests
    {
        /// <summary>
        /// Takes the last DXMessageBox in the scene's controls and returns the third of its texts,
        /// which the tests compare with the message body.
        /// </summary>
        private static string MessageBoxText => GameSession.Texts(GameScene.Game.Controls.OfType<DXMessageBox>().Last())[2];

        /// <summary>
        /// Confirms the newest message box through its YesButton so the test can go on with the
        /// scene.
        /// </summary>
        private static void Ok() => GameSession.Click(GameScene.Game.Controls.OfType<DXMessageBox>().Last().YesButton);

        [Fact]
        public void AnInstanceTakesTheCharacterOnlyFromItsLevelAndLeavingBringsItBack()
        {
            // The session is kept in a variable here because the test levels the character up
            // through its server.
            using (GameSession session = new GameSession())
            {
                InstanceBrowserDialog instances = GameScene.Game.InstanceBrowserBox;
                GameSession.Click(GameSession.MenuButton("Instances"));
                // Waiting for all four labels keeps the index 1 used below in range.
                GameSession.PumpUntil(() => instances.InstanceLabels.Count == 4);
                Assert.Equal("Bichon Province", GameScene.Game.MapControl.MapInfo.Description);
                // Label 1 is the instance tried below, first at the starting level and then at
                // level 13, so its colour is checked before the level changes.
                Assert.Equal(Color.Yellow, instances.InstanceLabels[1].ForeColour);

                GameSession.Click(instances.InstanceLabels[1]);
                GameSession.Click(instances.TeleportButton);
                // The refused teleport answers only with a message box, so the test waits for one
                // to appear.
                GameSession.PumpUntil(() => GameScene.Game.Controls.OfType<DXMessageBox>().Any());
                Assert.Equal("Goblin Warren is for levels 13 to 25.", MessageBoxText);
                Ok();
                // Confirming the refusal leaves the character on the province map.
                Assert.Equal("Bichon Province", GameScene.Game.MapControl.MapInfo.Description);

                session.Server.LevelUp();
                // Level 13 is the lower bound named in the refusal, so one level-up here is
                // expected to reach it.
                GameSession.PumpUntil(() => GameScene.Game.User.Level == 13);
                GameSession.Click(instances.InstanceLabels[1]);
                GameSession.Click(instances.TeleportButton);
                // The map change is awaited first, and only then the greeting box, since the two
                // arrive as separate updates.
                GameSession.PumpUntil(() => GameScene.Game.MapControl.MapInfo.Description == "Goblin Warren");
                GameSession.PumpUntil(() => GameScene.Game.Controls.OfType<DXMessageBox>().Any());
                Assert.Equal("You enter Goblin Warren.", MessageBoxText);
                // Entering the instance hides the browser, so it is opened again below to reach
                // the leave button.
                Assert.False(instances.Visible);

                GameSession.Click(GameSession.MenuButton("Instances"));
                GameSession.Click(instances.LeaveInstanceButton);
                GameSession.PumpUntil(() => GameScene.Game.MapControl.MapInfo.Description == "Bichon Province");
                // Leaving puts the character back on the cell it started on.
                Assert.Equal(new Point(20, 20), GameScene.Game.User.CurrentLocation);
                // The province's objects reach the client again after the return; the NPC and the
                // monster are each checked on their own cells.
                GameSession.PumpUntil(() => GameScene.Game.MapControl.Cells[24, 12].Objects.OfType<NPCObject>().Any(x => x.Name == "Gambling Master"));
                Assert.Equal(ObjectType.Monster, GameScene.Game.MapControl.Cells[33, 14].Objects.Single().Race);
            }
        }

        [Fact]
        public void APartyIsPostedListedJoinedAndTakenDownButNotJoinedByItsLeader()
        {
            // No variable is needed because this test only works through the client.
            using (new GameSession())
            {
                InstanceBrowserDialog instances = GameScene.Game.InstanceBrowserBox;
                GameSession.Click(GameSession.MenuButton("Instances"));
                // One party listing already exists before posting, so the new post becomes label
                // 1.
                GameSession.PumpUntil(() => instances.PartyFinderLabels.Count == 1 && instances.Instances.Count == 4);

                GameSession.Click(instances.PostButton);
                // Post opens a single input window for the listing text.
                DXInputWindow window = GameScene.Game.Controls.OfType<DXInputWindow>().Single();
                window.ValueTextBox.TextBox.Text = "spider den, bring potions";
                // The confirm button gets a left mouse-down first, as a real press would, before
                // the click fires it.
                window.ConfirmButton.OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
                GameSession.Click(window.ConfirmButton);
                GameSession.PumpUntil(() => instances.PartyFinderLabels.Count == 2);
                // The typed text "spider den, bring potions" comes back as "Spider Den" and the
                // note "bring potions", under the user's name Rowan, with a need of 4.
                Assert.Equal("Rowan: Spider Den (need 4) - bring potions", instances.PartyFinderLabels[1].Text);

                // Applying to the user's own post (label 1) is refused, while Mira's post at label
                // 0 is accepted.
                GameSession.Click(instances.PartyFinderLabels[1]);
                GameSession.Click(instances.ApplyButton);
                GameSession.PumpUntil(() => GameSession.Chat.Contains("You cannot join your own party."));
                GameSession.Click(instances.PartyFinderLabels[0]);
                GameSession.Click(instances.ApplyButton);
                GameSession.PumpUntil(() => GameSession.Chat.Contains("Mira takes you into the party for Spider Den."));

                // Taking the post down brings the list back to the single entry it had before
                // posting.
                GameSession.Click(instances.RemoveButton);
                GameSession.PumpUntil(() => instances.PartyFinderLabels.Count == 1);
            }
        }

        [Fact]
        public void TheVortexCarriesTheCharacterToAPointAndForgetsARemovedOne()
        {
            using (new GameSession())
            {
                VortexDialog vortex = GameScene.Game.VortexBox;
                GameSession.Click(GameSession.MenuButton("Vortex"));
                // Three vortex points are listed, and the third one is Dragon Peak at cell
                // (30,27).
                GameSession.PumpUntil(() => vortex.VortexLabels.Count == 3);
                Assert.Equal("Dragon Peak (30,27)", vortex.VortexLabels[2].Text);

                GameSession.Click(vortex.VortexLabels[2]);
                GameSession.Click(vortex.TeleportButton);
                // Both the user's coordinate and the map cell are awaited, so the character is
                // known to be placed on the map and not only moved.
                GameSession.PumpUntil(() => GameScene.Game.User.CurrentLocation == new Point(30, 27));
                GameSession.PumpUntil(() => GameScene.Game.MapControl.Cells[30, 27].Objects.Contains(GameScene.Game.User));

                GameSession.Click(GameSession.MenuButton("Vortex"));
                // Label 0 is the "Home" point, as the check on VortexPoints after removal shows.
                GameSession.Click(vortex.VortexLabels[0]);
                GameSession.Click(vortex.RemoveButton);
                GameSession.PumpUntil(() => vortex.VortexLabels.Count == 2);
                Assert.DoesNotContain(vortex.VortexPoints, x => x.Name == "Home");
            }
        }

        [Fact]
        public void ARiftFillsWithKillsBringsItsGuardianAndCompletes()
        {
            using (GameSession session = new GameSession())
            {
                RiftProgressDialog rift = GameScene.Game.RiftProgressBox;
                // The server starts a rift, which opens the progress dialog at 0.0%.
                session.Server.Rift();
                GameSession.PumpUntil(() => rift.Visible);
                Assert.Contains("Progress: 0.0%", GameSession.Texts(rift));

                // Four kills of "Hen" take progress from 0.0% to 100.0% and bring out the guardian
                // named in the dialog.
                for (int i = 0; i < 4; i++) session.Server.Kill("Hen");
                GameSession.PumpUntil(() => GameSession.Texts(rift).Contains("Guardian: Oma King"));
                Assert.Contains("Progress: 100.0%", GameSession.Texts(rift));

                session.Server.Kill("Oma King");
                // The completion line shows a time beginning "00:0", so the run is expected to
                // finish within its first ten minutes.
                GameSession.PumpUntil(() => GameSession.Texts(rift).Any(t => t.StartsWith("Rift Completed! Time: 00:0")));
            }
        }

        [Fact]
        public void TheArenaQueueIsJoinedAndLeft()
        {
            using (new GameSession())
            {
                MoBaArenaQueueDialog arena = GameScene.Game.MoBaArenaQueueBox;
                GameSession.Click(GameSession.MenuButton("MOBA Arena"));
                // Before joining, only "Join queue" can be used and "Leave queue" is disabled.
                GameSession.PumpUntil(() => GameSession.Texts(arena).Any(t => t.StartsWith("You are not in the queue.")));
                Assert.False(GameSession.Button(arena, "Leave queue").Enabled);

                GameSession.Click(GameSession.Button(arena, "Join queue"));
                // Joining is confirmed by "Leave queue" turning enabled, and leaving by "Join
                // queue" turning enabled again.
                GameSession.PumpUntil(() => GameSession.Button(arena, "Leave queue").Enabled);
                Assert.Contains(GameSession.Texts(arena), t => t.Contains("Players in queue: 4  |  Needed to start: 10  |  Max per team: 5"));
                GameSession.Click(GameSession.Button(arena, "Leave queue"));
                GameSession.PumpUntil(() => GameSession.Button(arena, "Join queue").Enabled);
            }
        }

        [Fact]
        public void APracticeRaceRunsToItsResultsAndTheDashWaitsForItsCooldown()
        {
            using (new GameSession())
            {
                ChocoboRaceDialog race = GameScene.Game.ChocoboRaceBox;
                GameSession.Click(GameSession.MenuButton("Race Registrar"));
                // Q is not taken by the scene outside a race: the key event stays unhandled.
                GameSession.PumpUntil(() => GameSession.Texts(race).Any(t => t.Contains("Queue: 2/8")));
                KeyEventArgs q = new KeyEventArgs(Keys.Q);
                GameScene.Game.OnKeyDown(q);
                Assert.False(q.Handled);

                GameSession.Click(GameSession.Button(race, "Practice lap"));
                // Starting a practice lap turns on the race abilities, after which the scene
                // handles Q.
                GameSession.PumpUntil(() => race.RaceAbilitiesEnabled);
                q = new KeyEventArgs(Keys.Q);
                GameScene.Game.OnKeyDown(q);
                Assert.True(q.Handled);
                GameSession.PumpUntil(() => GameSession.Texts(race).Any(t => t.Contains("Lap 1/1")));
                // This second Q comes straight after the first, while the dash is still on
                // cooldown, so the chat answers that it is not ready.
                GameScene.Game.OnKeyDown(new KeyEventArgs(Keys.Q));
                GameSession.PumpUntil(() => GameSession.Chat.Contains("Dash is not ready yet."));

                // The race ends on its own, and the results list the user first.
                GameSession.PumpUntil(() => !race.RaceActive && GameSession.Texts(race).Any(t => t.Contains("Rowan")));
                Assert.Contains(GameSession.Texts(race), t => t.Contains("#1 Rowan"));
            }
        }

        [Fact]
        public void AGroupIsEnrolledAndAppliedToByLevelButNotByItsLeaderAndAnEmptyListShowsNone()
        {
            using (new GameSession())
            {
                LFGDialog lfg = GameScene.Game.LFGBox;
                GameSession.Click(GameSession.MenuButton("Looking For Group"));
                // Two listings exist before enrolling, so the user's new one becomes entry 2.
                GameSession.PumpUntil(() => lfg.EntryLabels.Count == 2);
                Assert.Equal("Mira | Lv.10+ | Dungeon (need 2) - Spider Den run", lfg.EntryLabels[0].Text);

                // The text box sets the minimum level to 8, and combo item 1 gives the "Leveling"
                // type shown in the new entry.
                GameSession.All<DXTextBox>(lfg).Single().TextBox.Text = "8";
                GameSession.All<DXComboBox>(lfg).Single().SelectedItem = (byte)1;
                GameSession.Click(GameSession.Button(lfg, "Enroll"));
                GameSession.PumpUntil(() => lfg.EntryLabels.Count == 3);
                Assert.StartsWith("Rowan | Lv.8+ | Leveling (need 4)", lfg.EntryLabels[2].Text);

                // Each row is selected and "Invite" is pressed: row 2 is the user's own group, row
                // 1 needs level 20, and row 0 (Mira) accepts the application.
                foreach ((int row, string answer) in new[] { (2, "You cannot apply to your own group."), (1, "Kestrel's group needs level 20."), (0, "You applied to Mira's group.") })
                {
                    GameSession.Click(lfg.EntryLabels[row]);
                    GameSession.Click(GameSession.Button(lfg, "Invite"));
                    GameSession.PumpUntil(() => GameSession.Chat.Contains(answer));
                }

                GameSession.Click(GameSession.Button(lfg, "Remove"));
                GameSession.PumpUntil(() => lfg.EntryLabels.Count == 2);
                // An empty list clears every entry label and disables "Invite", because nothing is
                // left to select.
                lfg.UpdateLFGList(new List<LFGEntryInfo>());
                Assert.Empty(lfg.EntryLabels);
                Assert.False(GameSession.Button(lfg, "Invite").Enabled);
            }
        }
    }
}

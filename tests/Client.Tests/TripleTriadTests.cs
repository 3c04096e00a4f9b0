/*
 * Drives the Triple Triad card game and the card collection through the client UI against the
 * session's server: opening the dialog, editing the five-card deck, playing a whole match against
 * another player, handling invites and giving up, and reading the leaderboard. The private helpers
 * look up the deck, hand and grid controls by type on every call instead of keeping them, so they
 * see controls added or removed after server replies. Moves and deck edits are checked by pumping
 * the session until the UI or the server-side character shows the expected change.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Controls;
using Client.Scenes;
using Client.Scenes.Views;
using Library;
using Xunit;

namespace Client.Tests
{
    public class TripleTriadTests
    {
        private static TripleTriadDialog Open()
        {
            GameSession.Click(GameSession.MenuButton("Triple Triad"));
            TripleTriadDialog dialog = GameScene.Game.TripleTriadBox;
            // Waits until all five deck slots hold a card and the fifth slot's second text is
            // non-empty, so the card details have arrived and not just the slots.
            GameSession.PumpUntil(() => Deck(dialog).Count(x => x.HasCard) == 5 && GameSession.Texts(Deck(dialog)[4])[1] != "");
            return dialog;
        }

        private static List<TripleTriadDeckCard> Deck(TripleTriadDialog dialog) => dialog.Controls.OfType<TripleTriadDeckCard>().ToList();
        private static List<TripleTriadHandCard> Hand(TripleTriadDialog dialog) => dialog.Controls.OfType<TripleTriadHandCard>().ToList();
        /// <summary>
        /// Single throws unless exactly one cell has the given coordinates.
        /// </summary>
        private static TripleTriadGridCell Cell(TripleTriadDialog dialog, int x, int y) => dialog.Controls.OfType<TripleTriadGridCell>().Single(c => c.GridX == x && c.GridY == y);
        /// <summary>
        /// Whose turn it is is read from the dialog's shown texts.
        /// </summary>
        private static bool MyTurn(TripleTriadDialog dialog) => GameSession.Texts(dialog).Contains("Your Turn");

        private static void Invite(TripleTriadDialog dialog, string name)
        {
            dialog.Controls.OfType<DXTextBox>().Single().TextBox.Text = name;
            GameSession.Click(GameSession.Button(dialog, "Invite Player"));
        }

        /// <summary>
        /// Clicks a hand card and then a grid cell. The hand size is recorded first, then the
        /// session is pumped until the hand has shrunk and it is the player's turn again, which
        /// means the opponent has answered, or until the chat reports the game's end, which is how
        /// the last move of a game stops waiting.
        /// </summary>
        private static void Play(TripleTriadDialog dialog, int hand, int x, int y)
        {
            int cards = Hand(dialog).Count;
            GameSession.Click(Hand(dialog)[hand]);
            GameSession.Click(Cell(dialog, x, y));
            // The && binds tighter than ||, so the end-of-game message alone is enough.
            GameSession.PumpUntil(() => Hand(dialog).Count < cards && MyTurn(dialog) || GameSession.Chat.Contains(" against Mira"));
        }

        private static CardCollectionCell Collected(string name) => GameScene.Game.CardCollectionBox.Controls.OfType<CardCollectionCell>().Single(c => c.Card.CardName == name);

        [Fact]
        public void TheDeckIsShownAndEditedFromTheDialogAndTheCollectionAndTheServerKeepsIt()
        {
            using (GameSession session = new GameSession())
            {
                TripleTriadDialog dialog = Open();
                Assert.Contains("Deck (5/5):", GameSession.Texts(dialog));
                // The four texts after the first of the first deck card are expected to read 2, 3,
                // 1, 2.
                Assert.Equal(new[] { "2", "3", "1", "2" }, GameSession.Texts(Deck(dialog)[0]).Skip(1).Take(4));
                // Each deck card's single button must lie inside the card's own area.
                Assert.All(Deck(dialog), card => Assert.True(card.DisplayArea.Contains(GameSession.All<DXButton>(card).Single().DisplayArea)));

                // Clicking a deck card removes it, and the server deck losing its first id,
                // leaving 2 to 5, shows the removal reached the server.
                GameSession.Click(Deck(dialog)[0]);
                GameSession.PumpUntil(() => session.Server.Character.Deck.Count == 4);
                Assert.Equal(new[] { 2, 3, 4, 5 }, session.Server.Character.Deck);

                GameSession.Click(GameSession.MenuButton("Card Collection"));
                // The collection is ready once twelve cells exist; the shown counts give three
                // copies of one card and none of another.
                GameSession.PumpUntil(() => GameScene.Game.CardCollectionBox.Controls.OfType<CardCollectionCell>().Count() == 12);
                Assert.Contains("x3", GameSession.Texts(Collected("Hen")));
                Assert.Contains("x0", GameSession.Texts(Collected("Dragon")));

                GameSession.Click(Collected("Dragon"));
                GameSession.Click(Collected("Wolf"));
                GameSession.PumpUntil(() => session.Server.Character.Deck.Count == 5);
                // Of the two clicks only the owned card, id 10, was added, so a card held zero
                // times is not put into the deck.
                Assert.Equal(new[] { 2, 3, 4, 5, 10 }, session.Server.Character.Deck);
                // The dialog then catches up with the server and shows the full deck again.
                GameSession.PumpUntil(() => GameSession.Texts(dialog).Contains("Deck (5/5):"));
            }
        }

        [Fact]
        public void AFullDeckAndACardAlreadyInItAreRefused()
        {
            using (GameSession session = new GameSession())
            {
                TripleTriadDialog dialog = Open();
                // With five cards in the deck any add is refused with a message box, which is
                // closed before going on.
                dialog.AddCardToDeck(110);
                DXMessageBox box = GameScene.Game.Controls.OfType<DXMessageBox>().Single();
                Assert.Contains("Your deck is full! Remove a card first.", GameSession.Texts(box));
                GameSession.Click(box.YesButton);

                GameSession.Click(Deck(dialog)[4]);
                // After the fifth card is removed, adding id 101, still in the deck, is refused as
                // well, and the server deck stays at four.
                dialog.AddCardToDeck(101);
                Assert.Contains("This card is already in your deck!", GameSession.Texts(GameScene.Game.Controls.OfType<DXMessageBox>().Single()));
                GameSession.PumpUntil(() => session.Server.Character.Deck.Count == 4);
            }
        }

        [Fact]
        public void AGameAgainstTheOtherPlayerRunsToItsResultCapturingLowerSides()
        {
            using (new GameSession())
            {
                TripleTriadDialog dialog = Open();
                Invite(dialog, "Nobody");
                // An unknown name is answered in chat and starts no game.
                GameSession.PumpUntil(() => GameSession.Chat.Contains("There is no player named Nobody."));

                Invite(dialog, "Mira");
                GameSession.PumpUntil(() => MyTurn(dialog));
                // Inviting the other player starts a game that opens on the player's turn with the
                // score at 5 - 5.
                Assert.Contains("Score: 5 - 5", GameSession.Texts(dialog));

                Play(dialog, 0, 0, 0);
                Assert.True(Cell(dialog, 0, 1).HasCard);
                // After the move at (0, 0) the opponent has played at (0, 1) and the card at (0,
                // 0) no longer belongs to the player.
                Assert.False(Cell(dialog, 0, 0).IsPlayer1Card);

                Play(dialog, 3, 1, 1);
                // Playing at (1, 1) turns the card at (0, 1) over to the player.
                Assert.True(Cell(dialog, 0, 1).IsPlayer1Card);

                // A move onto the taken cell (0, 0) is not made: after twenty pumps the hand still
                // holds three of its five cards.
                GameSession.Click(Hand(dialog)[0]);
                GameSession.Click(Cell(dialog, 0, 0));
                for (int i = 0; i < 20; i++) GameSession.PumpUntil(() => true);
                Assert.Equal(3, Hand(dialog).Count);

                while (!GameSession.Chat.Contains(" against Mira"))
                {
                    // Fills the first empty cell with the first hand card until the chat reports
                    // the game's end.
                    TripleTriadGridCell empty = dialog.Controls.OfType<TripleTriadGridCell>().First(c => !c.HasCard);
                    Play(dialog, 0, empty.GridX, empty.GridY);
                }

                string result = GameSession.Chat.Split('\n').Last();
                // The last chat line starts with Win or Lose, and anything else counts as a draw;
                // the dialog must show the matching text and the board is cleared afterwards.
                string shown = result.StartsWith("Win") ? "You Win!" : result.StartsWith("Lose") ? "You Lose!" : "Draw!";
                Assert.Contains(shown, GameSession.Texts(dialog));
                Assert.DoesNotContain(dialog.Controls.OfType<TripleTriadGridCell>(), c => c.HasCard);

                GameSession.Click(Deck(dialog)[0]);
                GameSession.PumpUntil(() => Deck(dialog).Count(x => x.HasCard) == 4);
                Invite(dialog, "Mira");
                // With only four deck cards left, a new invite is refused in chat and no turn
                // starts.
                GameSession.PumpUntil(() => GameSession.Chat.EndsWith("A game needs a full deck of 5 cards."));
                Assert.DoesNotContain("Your Turn", GameSession.Texts(dialog));
            }
        }

        [Fact]
        public void GivingUpLosesAndAChallengeIsAnsweredOrRefusedByTheToggle()
        {
            using (GameSession session = new GameSession())
            {
                TripleTriadDialog dialog = Open();
                // The server sends an invite from the other player; a second invite is shown
                // locally while the first box is still open.
                session.Server.TripleTriadInvite();
                GameSession.PumpUntil(() => GameScene.Game.Controls.OfType<DXMessageBox>().Any());
                DXMessageBox mira = GameScene.Game.Controls.OfType<DXMessageBox>().Single();
                dialog.ShowInvite("Kestrel", 999);
                // Accepting the first invite starts a game, and the second box is then declined,
                // so the dialog shows the first opponent and a board with one card on it.
                GameSession.Click(mira.YesButton);
                GameSession.PumpUntil(() => MyTurn(dialog));
                GameSession.Click(GameScene.Game.Controls.OfType<DXMessageBox>().Single().NoButton);
                Assert.Contains("Mira", GameSession.Texts(dialog));
                Assert.Single(dialog.Controls.OfType<TripleTriadGridCell>(), c => c.HasCard);

                // Giving up asks for confirmation, and after Yes the chat reports the loss and the
                // dialog shows it.
                GameSession.Click(GameSession.Button(dialog, "Give Up"));
                GameSession.Click(GameScene.Game.Controls.OfType<DXMessageBox>().Single().YesButton);
                GameSession.PumpUntil(() => GameSession.Chat.Contains("You gave up against Mira."));
                Assert.Contains("You Lose!", GameSession.Texts(dialog));

                // The toggle flips its label to OFF and clears the server-side flag, after which
                // the server's invite returns a refusal text instead.
                GameSession.Click(GameSession.Button(dialog, "Invites: ON"));
                Assert.Equal("Invites: OFF", GameSession.Button(dialog, "Invites: OFF").Label.Text);
                GameSession.PumpUntil(() => !session.Server.Character.TripleTriadInvites);
                Assert.Equal("Rowan takes no invites.", session.Server.TripleTriadInvite());
            }
        }

        [Fact]
        public void TheLeaderboardRanksThePlayersByEachMeasure()
        {
            using (new GameSession())
            {
                GameSession.Click(GameSession.MenuButton("Card Collection"));
                GameSession.Click(GameSession.Button(GameScene.Game.CardCollectionBox, "Leaderboard"));
                CardCollectionLeaderboardDialog board = GameScene.Game.CardCollectionLeaderboardBox;
                // Rows skips the header row and rows with no entry, so only ranked players remain.
                List<CardCollectionLeaderboardEntry> Rows() => board.Controls.OfType<CardCollectionLeaderboardRow>().Where(r => !r.Header && r.Entry != null).Select(r => r.Entry).ToList();

                GameSession.PumpUntil(() => Rows().Count == 5);
                Assert.Equal(new[] { "Kestrel 25", "Mira 14", "Rowan 12", "Odile 9", "Bram 6" }, Rows().Select(e => $"{e.CharacterName} {e.Count}"));
                // The row with rank 3 shows the third name of the list above.
                Assert.Contains("Rowan", GameSession.Texts(board.Controls.OfType<CardCollectionLeaderboardRow>().Single(r => r.Entry?.Rank == 3)));

                DXComboBox type = board.Controls.OfType<DXComboBox>().Single();
                type.SelectedItem = CardCollectionLeaderboardType.UniqueCards;
                // Changing the measure reloads the rows; a top count of 11 shows the new data has
                // arrived.
                GameSession.PumpUntil(() => Rows()[0].Count == 11);
                Assert.Equal(new[] { "Kestrel 11", "Mira 9", "Rowan 8", "Odile 7", "Bram 4" }, Rows().Select(e => $"{e.CharacterName} {e.Count}"));

                type.SelectedItem = CardCollectionLeaderboardType.PlayerWins;
                GameSession.PumpUntil(() => Rows()[0].CharacterName == "Bram");
                // Players with equal wins, here two with 0, are both listed.
                Assert.Equal(new[] { "Bram 9", "Mira 6", "Kestrel 2", "Odile 0", "Rowan 0" }, Rows().Select(e => $"{e.CharacterName} {e.Count}"));
            }
        }
    }
}

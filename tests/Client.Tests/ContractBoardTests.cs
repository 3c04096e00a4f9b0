/*
 * Drives the contract board through the client UI against a local server and checks the rows, the
 * chat, the gold and the saved choices that result. The helpers find controls by what they hold
 * rather than by field. Combo matches a combo box by one of its list items, Boxes lists text boxes
 * in tree order, and Row finds one visible label by its prefix. Every step that waits on a server
 * reply goes through GameSession.PumpUntil, because replies only arrive while the game loop is
 * pumped.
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
    public class ContractBoardTests
    {
        /// <summary>
        /// Equals compares boxed values, so the int 3 or an enum member matches its list item. If
        /// two combos list the same item, First returns the earlier one in tree order.
        /// </summary>
        private static DXComboBox Combo<T>(ContractBoardDialog board, T item) =>
            GameSession.All<DXComboBox>(board).First(c => c.ListBox.Controls.OfType<DXListBoxItem>().Any(x => Equals(x.Item, item)));

        /// <summary>
        /// The indexes depend on the order of GameSession.All's depth-first walk. Adding or moving
        /// a text box in the dialog shifts every [1], [2] and [3] used below.
        /// </summary>
        private static List<DXTextBox> Boxes(ContractBoardDialog board) => GameSession.All<DXTextBox>(board).ToList();

        /// <summary>
        /// Single throws unless exactly one visible label starts with the prefix. Hidden labels are
        /// ignored.
        /// </summary>
        private static DXLabel Row(ContractBoardDialog board, string start) => GameSession.All<DXLabel>(board).Single(l => l.Visible && l.Text.StartsWith(start));

        private static ContractBoardDialog Open()
        {
            GameSession.Click(GameSession.MenuButton("Contract Board"));
            ContractBoardDialog board = GameScene.Game.ContractBoardBox;
            // Waiting for row "[2]" means the list has loaded from the server. The first test
            // expects two contracts to exist already, so its own post becomes "[3]".
            GameSession.PumpUntil(() => GameSession.All<DXLabel>(board).Any(l => l.Visible && l.Text.StartsWith("[2]")));
            return board;
        }

        [Fact]
        public void AContractIsPostedWithinItsRewardBoundsTakenAndPaidByKillsAndDeleted()
        {
            using (GameSession session = new GameSession())
            {
                ContractBoardDialog board = Open();
                // The combo listing 3 already shows 3 before anything is chosen.
                Assert.Equal(3, Combo(board, 3).SelectedItem);
                Combo(board, "all").SelectedItem = "all";
                Combo(board, ContractType.Boss).SelectedItem = ContractType.Normal;
                Combo(board, 3).SelectedItem = 3;
                Boxes(board)[1].TextBox.Text = "4";
                // With type Normal, value 3 and count 4, the client fills the reward box itself.
                // The asserted range, 300 to 1,800, is half and three times the suggested 600.
                GameSession.PumpUntil(() => Boxes(board)[2].TextBox.Text == "600");
                Assert.Contains(GameSession.Texts(board), t => t == "Selected: Suggested reward 600g (range 300-1,800g)");

                // 0 is below the 300 minimum, so the post is refused with the chat message below
                // and no row is added.
                Boxes(board)[2].TextBox.Text = "0";
                GameSession.Click(GameSession.Button(board, "Post"));
                GameSession.PumpUntil(() => GameSession.Chat.Contains("The reward must be between 300 and 1,800 gold."));
                Boxes(board)[2].TextBox.Text = "900";
                GameSession.Click(GameSession.Button(board, "Post"));
                GameSession.PumpUntil(() => GameSession.All<DXLabel>(board).Any(l => l.Visible && l.Text.StartsWith("[3]")));
                Assert.StartsWith("[3] [N] Deer  0/4 | 900g | Open (My Post) | Post:Rowan", Row(board, "[3]").Text);
                // Posting takes the 900 reward from the starting 1,250,000 gold. The deletion
                // below gives it back.
                Assert.Equal(1250000 - 900, session.Server.Character.Gold);

                List<DXButton> accept = GameSession.All<DXButton>(board).Where(b => b.Visible && (b.Label.Text == "Accept" || b.Label.Text == "View")).ToList();
                // There is one visible Accept or View button per row. Only the third, which
                // belongs to the player's own post, is disabled.
                Assert.Equal(new[] { true, true, false }, accept.Select(b => b.Enabled));
                GameSession.Click(accept[0]);
                GameSession.PumpUntil(() => Row(board, "[1]").Text.Contains("Accepted (Mine)"));
                // Contract [1] asks for 10 Deer, so ten kills complete it, and its 6,000g reward
                // is paid.
                for (int i = 0; i < 10; i++) session.Server.Kill("Deer");
                GameSession.PumpUntil(() => Row(board, "[1]").Text.StartsWith("[1] [N] Deer  10/10 | 6,000g | Completed"));
                Assert.Equal(1250000 - 900 + 6000, session.Server.Character.Gold);

                GameSession.Click(Row(board, "[3]"));
                GameSession.Click(GameSession.Button(board, "Delete Post"));
                // Deletion asks for confirmation first, and Single requires exactly one message
                // box to be open.
                GameSession.Click(GameScene.Game.Controls.OfType<DXMessageBox>().Single().YesButton);
                GameSession.PumpUntil(() => !GameSession.All<DXLabel>(board).Any(l => l.Visible && l.Text.StartsWith("[3]")));
                // The 900 is back, so the balance is the start plus only the 6,000 reward.
                Assert.Equal(1250000 + 6000, session.Server.Character.Gold);
            }
        }

        [Fact]
        public void TheBoardsChoicesAreKeptForTheNextGame()
        {
            // The first session sets four choices and is disposed. A fresh session must then show
            // them, so they have to be stored by the client beyond the session.
            using (new GameSession())
            {
                ContractBoardDialog board = Open();
                Combo(board, "all").SelectedItem = "open";
                Boxes(board)[1].TextBox.Text = "7";
                Boxes(board)[3].TextBox.Text = "48";
                Combo(board, ContractType.Boss).SelectedItem = ContractType.QuestAssist;
            }

            using (new GameSession())
            {
                // The board is never opened here: the saved values are already in place when the
                // game scene loads.
                ContractBoardDialog board = GameScene.Game.ContractBoardBox;
                Assert.Equal("open", Combo(board, "all").SelectedItem);
                Assert.Equal(ContractType.QuestAssist, Combo(board, ContractType.Boss).SelectedItem);
                Assert.Equal("7", Boxes(board)[1].TextBox.Text);
                Assert.Equal("48", Boxes(board)[3].TextBox.Text);
            }
        }
    }
}

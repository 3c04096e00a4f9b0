/*
 * Runs the client side of a two-player dice duel. The challenge panel sends a DiceDuelChallenge
 * with the typed target name and gold stake. The duel starts only when SetDuel is called with a
 * duel id; that swaps in the duel panel, where Roll sends a DiceDuelRoll for that id. SetResult
 * reports the outcome in chat and SetCancelled abandons the duel; both clear the id and bring back
 * the challenge panel. The two panels share one location, and these three methods are the only
 * code that swaps which one is visible.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;

namespace Client.Scenes.Views
{
    /// <summary>
    /// Dice Duel UI: challenge a player by name with optional gold stake, then roll when challenge is accepted.
    /// </summary>
    public sealed class DiceDuelDialog : Controls.DXWindow
    {
        private Controls.DXTextBox _targetNameBox;
        private Controls.DXNumberBox _betAmountBox;
        private Controls.DXButton _challengeButton;
        private Controls.DXLabel _duelLabel;
        private Controls.DXButton _rollButton;
        private Controls.DXControl _challengePanel;
        private Controls.DXControl _duelPanel;

        /// <summary>
        /// Nonzero only while a duel is active; while it is 0 the Roll button does nothing.
        /// </summary>
        private int _duelId;
        /// <summary>
        /// _opponentName and _betAmount are used only to build the duel label text.
        /// </summary>
        private string _opponentName;
        private int _betAmount;

        public override WindowType Type => WindowType.None;

        public override bool CustomSize => false;

        public override bool AutomaticVisiblity => false;

        public DiceDuelDialog()
        {
            TitleLabel.Text = "Dice Duel";
            SetClientSize(new Size(240, 160));
            HasFooter = true;

            _challengePanel = new Controls.DXControl
            {
                Parent = this,
                Location = new Point(ClientArea.X + 8, ClientArea.Y + 8),
                Size = new Size(224, 120)
            };

            var targetLabel = new Controls.DXLabel
            {
                Parent = _challengePanel,
                Location = new Point(0, 4),
                Text = "Target:",
                ForeColour = Color.White
            };
            _targetNameBox = new Controls.DXTextBox
            {
                Parent = _challengePanel,
                Location = new Point(60, 2),
                Size = new Size(160, 20),
                MaxLength = 15
            };

            var betLabel = new Controls.DXLabel
            {
                Parent = _challengePanel,
                Location = new Point(0, 30),
                Text = "Bet (0 = none):",
                ForeColour = Color.White
            };
            _betAmountBox = new Controls.DXNumberBox
            {
                Parent = _challengePanel,
                Location = new Point(100, 28),
                Size = new Size(80, 20),
                MinValue = 0,
                MaxValue = 999999999,
                Value = 0
            };

            _challengeButton = new Controls.DXButton
            {
                Parent = _challengePanel,
                Location = new Point(60, 58),
                Size = new Size(100, 26),
                ButtonType = Client.Controls.ButtonType.SmallButton,
                Label = { Text = "Challenge" }
            };
            _challengeButton.MouseClick += (o, e) =>
            {
                if (e.Button != MouseButtons.Left) return;
                // The text is trimmed, and a missing text box or text becomes an empty string; no
                // check is made here before sending.
                var name = _targetNameBox.TextBox?.Text?.Trim() ?? "";
                // The stake is cast to int; the box's maximum of 999999999 is below int.MaxValue,
                // so the cast cannot overflow.
                int bet = (int)(_betAmountBox?.Value ?? 0);
                CEnvir.Enqueue(new DiceDuelChallenge { TargetName = name, BetAmount = bet });
            };

            // Placed on top of the challenge panel and hidden until SetDuel.
            _duelPanel = new Controls.DXControl
            {
                Parent = this,
                Location = new Point(ClientArea.X + 8, ClientArea.Y + 8),
                Size = new Size(224, 120),
                Visible = false
            };

            // Placeholder text; SetDuel replaces it before this panel is first shown.
            _duelLabel = new Controls.DXLabel
            {
                Parent = _duelPanel,
                Location = new Point(0, 8),
                Size = new Size(220, 40),
                Text = "Dice Duel vs X\nBet: 0 gold",
                ForeColour = Color.FromArgb(198, 166, 99),
                DrawFormat = TextFormatFlags.WordBreak
            };

            _rollButton = new Controls.DXButton
            {
                Parent = _duelPanel,
                Location = new Point(62, 55),
                Size = new Size(100, 26),
                ButtonType = Client.Controls.ButtonType.SmallButton,
                Label = { Text = "Roll!" }
            };
            _rollButton.MouseClick += (o, e) =>
            {
                // Only left clicks count, and none before SetDuel or after the duel has ended.
                if (e.Button != MouseButtons.Left || _duelId == 0) return;
                CEnvir.Enqueue(new DiceDuelRoll { DuelId = _duelId });
                // Disabled after one roll so the same duel is not rolled twice; SetDuel enables it
                // again for the next duel.
                _rollButton.Enabled = false;
            };
        }

        /// <summary>
        /// Shows the duel UI (both players have accepted).
        /// </summary>
        public void SetDuel(int duelId, string opponentName, int betAmount)
        {
            _duelId = duelId;
            // A null name shows as "Opponent". Example: SetDuel(5, "Rival", 100) labels the panel
            // "Dice Duel vs Rival" above "Bet: 100 gold".
            _opponentName = opponentName ?? "Opponent";
            _betAmount = betAmount;
            _challengePanel.Visible = false;
            _duelPanel.Visible = true;
            _duelLabel.Text = $"Dice Duel vs {_opponentName}\nBet: {_betAmount} gold";
            _rollButton.Enabled = true;
        }

        public void SetResult(int yourTotal, int theirTotal, string winnerName, int goldChange, bool youWon)
        {
            string msg = $"You rolled {yourTotal}, they rolled {theirTotal}.";
            // A null or empty winner name means a tie whatever youWon holds; otherwise youWon
            // picks the win or lose text.
            if (!string.IsNullOrEmpty(winnerName))
                msg += youWon ? " You win!" : " You lose!";
            else
                msg += " Tie!";
            // A negative change carries its own minus sign: 150 gives " +150 gold", -150 gives "
            // -150 gold", and 0 adds nothing.
            if (goldChange != 0)
                msg += goldChange > 0 ? $" +{goldChange} gold" : $" {goldChange} gold";

            // The outcome goes to chat as a system message, and the window stays open on the
            // challenge panel.
            GameScene.Game?.ReceiveChat(msg, MessageType.System, (List<ClientUserItem>)null);

            // Clearing the id makes any late Roll click do nothing.
            _duelId = 0;
            _challengePanel.Visible = true;
            _duelPanel.Visible = false;
        }

        public void SetCancelled()
        {
            // Same reset as SetResult but with no chat message; the opponent and bet fields keep
            // their old values until the next SetDuel overwrites them.
            _duelId = 0;
            _challengePanel.Visible = true;
            _duelPanel.Visible = false;
        }
    }
}

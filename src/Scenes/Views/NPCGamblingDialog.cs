/*
 * Builds a fixed-position NPC window for a higher-or-lower bet. A Higher and a Lower button each
 * queue a Chat packet with a fixed @BET command. Three labels show the current number, the bet and
 * the win amount. The labels change only when a caller passes new values to UpdateCurrentNumber.
 * No click updates them, and nothing is requested when the window opens.
 */
using Client.Controls;
using Client.Envir;
using Library;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Client.Scenes.Views
{
    public sealed class NPCGamblingDialog : DXWindow
    {
        private DXButton HigherButton;
        private DXButton LowerButton;
        private DXLabel CurrentNumberLabel;
        private DXLabel BetAmountLabel;
        private DXLabel WinAmountLabel;

        public override UserModels.WindowType Type
        {
            get { return UserModels.WindowType.None; }
        }

        public override bool CustomSize
        {
            get { return false; }
        }

        public override bool AutomaticVisiblity
        {
            get { return false; }
        }

        public NPCGamblingDialog()
        {
            TitleLabel.Text = "Gambling Master";
            HasFooter = true;
            Movable = false;
            // The two buttons share the first row, each 85 pixels wide with a 10-pixel gap, and
            // the labels stack below them.
            SetClientSize(new Size(200, 180));

            // Create buttons
            HigherButton = new DXButton
            {
                Location = new Point(10, 10),
                Size = new Size(85, DefaultHeight),
                Parent = this,
                Label = { Text = "Higher" }
            };
            // Each click queues a bet command at once; the button is never disabled, so repeated
            // clicks send repeated commands.
            HigherButton.MouseClick += (o, e) => BetOnHigher();

            LowerButton = new DXButton
            {
                Location = new Point(105, 10),
                Size = new Size(85, DefaultHeight),
                Parent = this,
                Label = { Text = "Lower" }
            };
            LowerButton.MouseClick += (o, e) => BetOnLower();

            // Create labels
            CurrentNumberLabel = new DXLabel
            {
                Location = new Point(10, 40),
                Size = new Size(180, 20),
                Parent = this,
                Text = "Current Number: Loading...",
                ForeColour = Color.Yellow
            };

            BetAmountLabel = new DXLabel
            {
                Location = new Point(10, 65),
                Size = new Size(180, 20),
                Parent = this,
                Text = "Bet Amount: 0 gold",
                ForeColour = Color.White
            };

            WinAmountLabel = new DXLabel
            {
                Location = new Point(10, 85),
                Size = new Size(180, 20),
                Parent = this,
                Text = "Win Amount: 0 gold",
                ForeColour = Color.White
            };

            // The controls above are placed from the window's corner; they belong under the title.
            OffsetToClientArea();
        }

        /// <summary>
        /// Unlike the tax and class dialogs, opening sends nothing and reads no state, so the
        /// labels show the last values given, or the constructor's placeholders.
        /// </summary>
        public void Show()
        {
            Visible = true;
        }

        /// <summary>
        /// The number is shown as a plain int. The two amounts use N0 grouping, for example 25000
        /// as "25,000" in an English culture.
        /// </summary>
        public void UpdateCurrentNumber(int currentNumber, long betAmount, long winAmount)
        {
            CurrentNumberLabel.Text = $"Current Number: {currentNumber}";
            BetAmountLabel.Text = $"Bet Amount: {betAmount:N0} gold";
            WinAmountLabel.Text = $"Win Amount: {winAmount:N0} gold";
        }

        private void BetOnHigher()
        {
            // Only the direction is sent; the bet amount is not part of the command.
            CEnvir.Enqueue(new Library.Network.ClientPackets.Chat { Text = "@BET HIGHER" });
        }

        private void BetOnLower()
        {
            CEnvir.Enqueue(new Library.Network.ClientPackets.Chat { Text = "@BET LOWER" });
        }

        /// <summary>
        /// The base window is disposed first, then each of the five controls if it is not yet
        /// disposed. Each field is nulled afterward, so a second call does nothing to them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (HigherButton != null)
                {
                    if (!HigherButton.IsDisposed)
                        HigherButton.Dispose();

                    HigherButton = null;
                }

                if (LowerButton != null)
                {
                    if (!LowerButton.IsDisposed)
                        LowerButton.Dispose();

                    LowerButton = null;
                }

                if (CurrentNumberLabel != null)
                {
                    if (!CurrentNumberLabel.IsDisposed)
                        CurrentNumberLabel.Dispose();

                    CurrentNumberLabel = null;
                }

                if (BetAmountLabel != null)
                {
                    if (!BetAmountLabel.IsDisposed)
                        BetAmountLabel.Dispose();

                    BetAmountLabel = null;
                }

                if (WinAmountLabel != null)
                {
                    if (!WinAmountLabel.IsDisposed)
                        WinAmountLabel.Dispose();

                    WinAmountLabel = null;
                }
            }
        }
    }
}

/*
 * Shows a dice game whose rules run elsewhere: the window never computes a roll or a payout. Each
 * bet-type button and the roll button only queue a chat command through CEnvir.Enqueue, "@DICE BET
 * <type>" or "@DICE ROLL". The labels change only when a caller passes the dice, amounts, bet
 * type, target and message to UpdateDiceInfo, so until that first call they keep their "?" and
 * zero placeholders. Dispose releases every child control and clears its field.
 */
using System.Drawing;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.SystemModels;
using Library.Network.ClientPackets;
using C = Library.Network.ClientPackets;

namespace Client.Scenes.Views
{
    /// <summary>
    /// Fixed-size, non-movable window with a footer; the window's own code changes none of its
    /// labels between UpdateDiceInfo calls.
    /// </summary>
    public sealed class NPCDiceRollingDialog : DXWindow
    {
        #region Controls

        /// <summary>
        /// One button per bet type plus RollButton; the constructor wires each bet button to
        /// SelectBetType with its own constant enum value.
        /// </summary>
        private DXButton RollButton, SingleNumberButton, SumButton, DoublesButton, TriplesButton;
        private DXButton EvenButton, OddButton, HighButton, LowButton, SnakeEyesButton, BoxcarsButton;
        private DXButton AnySevenButton, AnyElevenButton;

        /// <summary>
        /// The dice labels read "?" until UpdateDiceInfo writes the numbers it is given.
        /// </summary>
        private DXLabel Dice1Label, Dice2Label, Dice3Label;
        /// <summary>
        /// BetTypeLabel holds either the selection prompt or the current bet, depending on the
        /// isActive flag in UpdateDiceInfo.
        /// </summary>
        private DXLabel BetAmountLabel, WinAmountLabel, MessageLabel, BetTypeLabel;

        #endregion

        /// <summary>
        /// These overrides tell the base window this one has no window type, no custom size and no
        /// automatic visibility.
        /// </summary>
        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        /// <summary>
        /// Builds every control at a position measured from the window's top-left corner, then
        /// shifts them all at once; OffsetToClientArea comes after the last control so that all of
        /// them exist when the shift happens.
        /// </summary>
        public NPCDiceRollingDialog()
        {
            TitleLabel.Text = "Dice Rolling Master";
            HasFooter = true;
            Movable = false;
            // With a client width of 300, the full-width controls sit at x 10 and are 280 wide,
            // leaving a 10 px margin on each side (10 + 280 = 290).
            SetClientSize(new Size(300, 400));

            // Bet type selection
            BetTypeLabel = new DXLabel
            {
                Location = new Point(10, 10),
                Size = new Size(280, 20),
                Parent = this,
                Text = "Select your bet type:",
                ForeColour = Color.LightBlue
            };

            // Message display
            MessageLabel = new DXLabel
            {
                Location = new Point(10, 250),
                Size = new Size(280, 20),
                Parent = this,
                Text = "Choose a bet type and roll the dice!",
                ForeColour = Color.Lime
            };

            // Results display
            Dice1Label = new DXLabel
            {
                Location = new Point(20, 270),
                Size = new Size(60, 20),
                Parent = this,
                Text = "Dice 1: ?",
                ForeColour = Color.Yellow
            };

            // The three dice labels are 60 wide and sit 100 apart, at x 20, 120 and 220.
            Dice2Label = new DXLabel
            {
                Location = new Point(120, 270),
                Size = new Size(60, 20),
                Parent = this,
                Text = "Dice 2: ?",
                ForeColour = Color.Yellow
            };

            Dice3Label = new DXLabel
            {
                Location = new Point(220, 270),
                Size = new Size(60, 20),
                Parent = this,
                Text = "Dice 3: ?",
                ForeColour = Color.Yellow
            };

            // Bet and win information
            BetAmountLabel = new DXLabel
            {
                Location = new Point(10, 290),
                Size = new Size(140, 20),
                Parent = this,
                Text = "Bet Amount: 0 gold",
                ForeColour = Color.White
            };

            // The bet and win labels split the row: the bet label covers x 10 to 150 and the win
            // label covers x 150 to 290.
            WinAmountLabel = new DXLabel
            {
                Location = new Point(150, 290),
                Size = new Size(140, 20),
                Parent = this,
                Text = "Win Amount: 0 gold",
                ForeColour = Color.White
            };

            // Bet type buttons
            SingleNumberButton = new DXButton
            {
                Location = new Point(10, 80),
                Size = new Size(90, DefaultHeight),
                Parent = this,
                Label = { Text = "Single #" }
            };
            // The bet buttons form a three-column grid at x 10, 105 and 200, each 90 wide with 5
            // px gaps (10 + 90 + 5 = 105), in rows 30 apart from y 80 to 170. A click only sends
            // the request, and nothing on screen changes until UpdateDiceInfo is called.
            SingleNumberButton.MouseClick += (o, e) => SelectBetType(DiceBetType.SingleNumber);

            SumButton = new DXButton
            {
                Location = new Point(105, 80),
                Size = new Size(90, DefaultHeight),
                Parent = this,
                Label = { Text = "Sum" }
            };
            SumButton.MouseClick += (o, e) => SelectBetType(DiceBetType.Sum);

            DoublesButton = new DXButton
            {
                Location = new Point(200, 80),
                Size = new Size(90, DefaultHeight),
                Parent = this,
                Label = { Text = "Doubles" }
            };
            DoublesButton.MouseClick += (o, e) => SelectBetType(DiceBetType.Doubles);

            TriplesButton = new DXButton
            {
                Location = new Point(10, 110),
                Size = new Size(90, DefaultHeight),
                Parent = this,
                Label = { Text = "Triples" }
            };
            TriplesButton.MouseClick += (o, e) => SelectBetType(DiceBetType.Triples);

            EvenButton = new DXButton
            {
                Location = new Point(105, 110),
                Size = new Size(90, DefaultHeight),
                Parent = this,
                Label = { Text = "Even" }
            };
            EvenButton.MouseClick += (o, e) => SelectBetType(DiceBetType.Even);

            OddButton = new DXButton
            {
                Location = new Point(200, 110),
                Size = new Size(90, DefaultHeight),
                Parent = this,
                Label = { Text = "Odd" }
            };
            OddButton.MouseClick += (o, e) => SelectBetType(DiceBetType.Odd);

            HighButton = new DXButton
            {
                Location = new Point(10, 140),
                Size = new Size(90, DefaultHeight),
                Parent = this,
                Label = { Text = "High" }
            };
            HighButton.MouseClick += (o, e) => SelectBetType(DiceBetType.High);

            LowButton = new DXButton
            {
                Location = new Point(105, 140),
                Size = new Size(90, DefaultHeight),
                Parent = this,
                Label = { Text = "Low" }
            };
            LowButton.MouseClick += (o, e) => SelectBetType(DiceBetType.Low);

            SnakeEyesButton = new DXButton
            {
                Location = new Point(200, 140),
                Size = new Size(90, DefaultHeight),
                Parent = this,
                Label = { Text = "Snake Eyes" }
            };
            SnakeEyesButton.MouseClick += (o, e) => SelectBetType(DiceBetType.SnakeEyes);

            BoxcarsButton = new DXButton
            {
                Location = new Point(10, 170),
                Size = new Size(90, DefaultHeight),
                Parent = this,
                Label = { Text = "Boxcars" }
            };
            BoxcarsButton.MouseClick += (o, e) => SelectBetType(DiceBetType.Boxcars);

            AnySevenButton = new DXButton
            {
                Location = new Point(105, 170),
                Size = new Size(90, DefaultHeight),
                Parent = this,
                Label = { Text = "Any Seven" }
            };
            AnySevenButton.MouseClick += (o, e) => SelectBetType(DiceBetType.AnySeven);

            AnyElevenButton = new DXButton
            {
                Location = new Point(200, 170),
                Size = new Size(90, DefaultHeight),
                Parent = this,
                Label = { Text = "Any Eleven" }
            };
            AnyElevenButton.MouseClick += (o, e) => SelectBetType(DiceBetType.AnyEleven);

            // Roll button
            RollButton = new DXButton
            {
                Location = new Point(10, 210),
                Size = new Size(280, DefaultHeight + 10),
                Parent = this,
                Label = { Text = "ROLL THE DICE!" }
            };
            // The roll button spans the full 280 width and is 10 px taller than the bet buttons;
            // its click queues the roll command and does nothing else.
            RollButton.MouseClick += (o, e) => RollDice();

            // The controls above are placed from the window's corner; they belong under the title.
            OffsetToClientArea();
        }

        /// <summary>
        /// Only makes the window visible and does not refresh anything, so the labels still show
        /// whatever the last UpdateDiceInfo call wrote.
        /// </summary>
        public void Show()
        {
            Visible = true;
        }

        /// <summary>
        /// Overwrites every label on each call and shows the values exactly as given, with no range
        /// checks. The N0 format groups digits in the current culture, so a bet of 1500000 shows as
        /// "Bet Amount: 1,500,000 gold" under en-US.
        /// </summary>
        public void UpdateDiceInfo(int dice1, int dice2, int dice3, long betAmount, long winAmount, 
                                 DiceBetType betType, int targetNumber, bool isActive, string message)
        {
            Dice1Label.Text = $"Dice 1: {dice1}";
            Dice2Label.Text = $"Dice 2: {dice2}";
            Dice3Label.Text = $"Dice 3: {dice3}";

            BetAmountLabel.Text = $"Bet Amount: {betAmount:N0} gold";
            WinAmountLabel.Text = $"Win Amount: {winAmount:N0} gold";

            MessageLabel.Text = message;

            // When isActive is false, betType and targetNumber are ignored and the prompt returns,
            // but the dice, the amounts and the message are still written.
            if (isActive)
            {
                BetTypeLabel.Text = $"Current Bet: {GetBetTypeDescription(betType)}";
                // Only SingleNumber and Sum bets show a target; for example a Sum bet with target
                // 9 reads "Current Bet: Sum (Target: 9)".
                if (betType == DiceBetType.SingleNumber || betType == DiceBetType.Sum)
                {
                    BetTypeLabel.Text += $" (Target: {targetNumber})";
                }
            }
            else
            {
                BetTypeLabel.Text = "Select your bet type:";
            }
        }

        /// <summary>
        /// Turns the enum into display text for the bet line; the ranges in the High and Low text
        /// are fixed strings here and are not derived from any rule.
        /// </summary>
        private string GetBetTypeDescription(DiceBetType betType)
        {
            switch (betType)
            {
                case DiceBetType.SingleNumber:
                    return "Single Number";
                case DiceBetType.Sum:
                    return "Sum";
                case DiceBetType.Doubles:
                    return "Doubles";
                case DiceBetType.Triples:
                    return "Triples";
                case DiceBetType.Even:
                    return "Even Sum";
                case DiceBetType.Odd:
                    return "Odd Sum";
                case DiceBetType.High:
                    return "High (11-18)";
                case DiceBetType.Low:
                    return "Low (3-10)";
                case DiceBetType.SnakeEyes:
                    return "Snake Eyes (1,1)";
                case DiceBetType.Boxcars:
                    return "Boxcars (6,6)";
                case DiceBetType.AnySeven:
                    return "Any Seven";
                case DiceBetType.AnyEleven:
                    return "Any Eleven";
                // Any enum value without a case, including a future member, is shown as "Unknown"
                // instead of throwing.
                default:
                    return "Unknown";
            }
        }

        private void SelectBetType(DiceBetType betType)
        {
            CEnvir.Enqueue(new Chat { Text = $"@DICE BET {betType}" });
        }

        private void RollDice()
        {
            // The roll command carries no arguments; whatever bet gets rolled is decided by the
            // receiver of the chat text.
            CEnvir.Enqueue(new Chat { Text = "@DICE ROLL" });
        }

        #region Disposable

        /// <summary>
        /// Runs the base dispose first, then handles each child the same way. The IsDisposed check
        /// skips a second Dispose on any control already released, for example by the base call.
        /// After the fields are cleared, a later UpdateDiceInfo on this instance would throw a
        /// NullReferenceException.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (RollButton != null)
                {
                    if (!RollButton.IsDisposed)
                        RollButton.Dispose();

                    RollButton = null;
                }

                if (SingleNumberButton != null)
                {
                    if (!SingleNumberButton.IsDisposed)
                        SingleNumberButton.Dispose();

                    SingleNumberButton = null;
                }

                if (SumButton != null)
                {
                    if (!SumButton.IsDisposed)
                        SumButton.Dispose();

                    SumButton = null;
                }

                if (DoublesButton != null)
                {
                    if (!DoublesButton.IsDisposed)
                        DoublesButton.Dispose();

                    DoublesButton = null;
                }

                if (TriplesButton != null)
                {
                    if (!TriplesButton.IsDisposed)
                        TriplesButton.Dispose();

                    TriplesButton = null;
                }

                if (EvenButton != null)
                {
                    if (!EvenButton.IsDisposed)
                        EvenButton.Dispose();

                    EvenButton = null;
                }

                if (OddButton != null)
                {
                    if (!OddButton.IsDisposed)
                        OddButton.Dispose();

                    OddButton = null;
                }

                if (HighButton != null)
                {
                    if (!HighButton.IsDisposed)
                        HighButton.Dispose();

                    HighButton = null;
                }

                if (LowButton != null)
                {
                    if (!LowButton.IsDisposed)
                        LowButton.Dispose();

                    LowButton = null;
                }

                if (SnakeEyesButton != null)
                {
                    if (!SnakeEyesButton.IsDisposed)
                        SnakeEyesButton.Dispose();

                    SnakeEyesButton = null;
                }

                if (BoxcarsButton != null)
                {
                    if (!BoxcarsButton.IsDisposed)
                        BoxcarsButton.Dispose();

                    BoxcarsButton = null;
                }

                if (AnySevenButton != null)
                {
                    if (!AnySevenButton.IsDisposed)
                        AnySevenButton.Dispose();

                    AnySevenButton = null;
                }

                if (AnyElevenButton != null)
                {
                    if (!AnyElevenButton.IsDisposed)
                        AnyElevenButton.Dispose();

                    AnyElevenButton = null;
                }

                if (Dice1Label != null)
                {
                    if (!Dice1Label.IsDisposed)
                        Dice1Label.Dispose();

                    Dice1Label = null;
                }

                if (Dice2Label != null)
                {
                    if (!Dice2Label.IsDisposed)
                        Dice2Label.Dispose();

                    Dice2Label = null;
                }

                if (Dice3Label != null)
                {
                    if (!Dice3Label.IsDisposed)
                        Dice3Label.Dispose();

                    Dice3Label = null;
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

                if (MessageLabel != null)
                {
                    if (!MessageLabel.IsDisposed)
                        MessageLabel.Dispose();

                    MessageLabel = null;
                }

                if (BetTypeLabel != null)
                {
                    if (!BetTypeLabel.IsDisposed)
                        BetTypeLabel.Dispose();

                    BetTypeLabel = null;
                }
            }
        }

        #endregion
    }
}

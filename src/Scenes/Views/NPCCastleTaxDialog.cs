/*
 * Builds a fixed-position NPC window that shows one castle's name and collected tax, and lets the
 * player ask for a refresh or a withdrawal. Every request is a Chat packet carrying an @-command
 * string, placed on the CEnvir send queue. No click changes the window's own figures. The labels
 * and the enabled state of the withdraw buttons change only when a caller passes a castle name and
 * amount to UpdateTaxInfo. Show makes the window visible and at once queues a refresh request.
 */
using Client.Controls;
using Client.Envir;
using Library;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Client.Scenes.Views
{
    public sealed class NPCCastleTaxDialog : DXWindow
    {
        /// <summary>
        /// Kept in fields so UpdateTaxInfo can rewrite their text and enabled state, and so Dispose
        /// can release and clear them.
        /// </summary>
        private DXButton RefreshButton;
        private DXButton Withdraw1KButton;
        private DXButton Withdraw5KButton;
        private DXButton Withdraw10KButton;
        private DXButton WithdrawAllButton;
        private DXLabel CastleNameLabel;
        private DXLabel TaxAmountLabel;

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

        public NPCCastleTaxDialog()
        {
            TitleLabel.Text = "Castle Tax Management";
            HasFooter = true;
            Movable = false;
            // The controls below sit in one 180-pixel-wide column with a 10-pixel margin on each
            // side of the 200-pixel client width.
            SetClientSize(new Size(200, 180));

            CastleNameLabel = new DXLabel
            {
                Location = new Point(10, 10),
                Size = new Size(180, 20),
                Parent = this,
                Text = "Castle: Loading...",
                ForeColour = Color.Yellow
            };

            TaxAmountLabel = new DXLabel
            {
                Location = new Point(10, 30),
                Size = new Size(180, 20),
                Parent = this,
                Text = "Tax Collected: 0 gold",
                ForeColour = Color.White
            };

            RefreshButton = new DXButton
            {
                Location = new Point(10, 55),
                Size = new Size(180, DefaultHeight),
                Parent = this,
                Label = { Text = "Refresh Info" }
            };
            // The handler ignores sender and arguments; each click queues one more request, with
            // no debounce.
            RefreshButton.MouseClick += (o, e) => RefreshTaxInfo();

            // The withdraw buttons step down 25 pixels apiece below the refresh button.
            Withdraw1KButton = new DXButton
            {
                Location = new Point(10, 80),
                Size = new Size(180, DefaultHeight),
                Parent = this,
                Label = { Text = "Withdraw 1,000 Gold" }
            };
            // The fixed amount is sent as written here. At click time it is not compared with the
            // shown tax; only the Enabled state set in UpdateTaxInfo holds it back.
            Withdraw1KButton.MouseClick += (o, e) => WithdrawTax(1000);

            Withdraw5KButton = new DXButton
            {
                Location = new Point(10, 105),
                Size = new Size(180, DefaultHeight),
                Parent = this,
                Label = { Text = "Withdraw 5,000 Gold" }
            };
            Withdraw5KButton.MouseClick += (o, e) => WithdrawTax(5000);

            Withdraw10KButton = new DXButton
            {
                Location = new Point(10, 130),
                Size = new Size(180, DefaultHeight),
                Parent = this,
                Label = { Text = "Withdraw 10,000 Gold" }
            };
            Withdraw10KButton.MouseClick += (o, e) => WithdrawTax(10000);

            WithdrawAllButton = new DXButton
            {
                Location = new Point(10, 155),
                Size = new Size(180, DefaultHeight),
                Parent = this,
                Label = { Text = "Withdraw All" }
            };
            WithdrawAllButton.MouseClick += (o, e) => WithdrawAllTax();

            // The controls above are placed from the window's corner; they belong under the title.
            OffsetToClientArea();
        }

        /// <summary>
        /// Visibility is set before the request is queued. Until a reply reaches UpdateTaxInfo, the
        /// labels keep whatever they last showed, or the "Loading..." and 0 text from the
        /// constructor.
        /// </summary>
        public void Show()
        {
            Visible = true;
            RefreshTaxInfo();
        }

        public void UpdateTaxInfo(string castleName, long taxAmount)
        {
            CastleNameLabel.Text = $"Castle: {castleName}";
            // N0 adds culture group separators and no decimals; for example, 12345 shows as
            // "12,345" in an English culture.
            TaxAmountLabel.Text = $"Tax Collected: {taxAmount:N0} gold";
            WithdrawAllButton.Label.Text = $"Withdraw All ({taxAmount:N0})";

            // Enable/disable withdrawal buttons based on available tax
            bool hasMinimumTax = taxAmount > 0;
            // Each fixed button needs at least its own amount. With 7,500, the 1K and 5K buttons
            // are on and 10K is off, and Withdraw All is on. With 0 or a negative amount, all four
            // are off.
            Withdraw1KButton.Enabled = taxAmount >= 1000;
            Withdraw5KButton.Enabled = taxAmount >= 5000;
            Withdraw10KButton.Enabled = taxAmount >= 10000;
            WithdrawAllButton.Enabled = hasMinimumTax;
        }

        private void RefreshTaxInfo()
        {
            // The command travels as chat text rather than as a dedicated packet type.
            CEnvir.Enqueue(new Library.Network.ClientPackets.Chat { Text = "@CASTLETAX" });
        }

        private void WithdrawTax(long amount)
        {
            // The long is written in plain decimal with no separators; for example, 5000 becomes
            // "@WITHDRAWTAX 5000".
            CEnvir.Enqueue(new Library.Network.ClientPackets.Chat { Text = $"@WITHDRAWTAX {amount}" });
        }

        private void WithdrawAllTax()
        {
            // It sends the ALL keyword, not a number, so the amount taken is not tied to the
            // figure last displayed.
            CEnvir.Enqueue(new Library.Network.ClientPackets.Chat { Text = "@WITHDRAWTAX ALL" });
        }

        /// <summary>
        /// The base window is disposed first. Then each control is disposed unless it already
        /// reports IsDisposed, and its field is nulled either way, so a repeated call finds nothing
        /// left to release.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (RefreshButton != null)
                {
                    if (!RefreshButton.IsDisposed)
                        RefreshButton.Dispose();

                    RefreshButton = null;
                }

                if (Withdraw1KButton != null)
                {
                    if (!Withdraw1KButton.IsDisposed)
                        Withdraw1KButton.Dispose();

                    Withdraw1KButton = null;
                }

                if (Withdraw5KButton != null)
                {
                    if (!Withdraw5KButton.IsDisposed)
                        Withdraw5KButton.Dispose();

                    Withdraw5KButton = null;
                }

                if (Withdraw10KButton != null)
                {
                    if (!Withdraw10KButton.IsDisposed)
                        Withdraw10KButton.Dispose();

                    Withdraw10KButton = null;
                }

                if (WithdrawAllButton != null)
                {
                    if (!WithdrawAllButton.IsDisposed)
                        WithdrawAllButton.Dispose();

                    WithdrawAllButton = null;
                }

                if (CastleNameLabel != null)
                {
                    if (!CastleNameLabel.IsDisposed)
                        CastleNameLabel.Dispose();

                    CastleNameLabel = null;
                }

                if (TaxAmountLabel != null)
                {
                    if (!TaxAmountLabel.IsDisposed)
                        TaxAmountLabel.Dispose();

                    TaxAmountLabel = null;
                }
            }
        }
    }
}

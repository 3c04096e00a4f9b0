/*
 * Lets the player pick which stored companion a stat pot is used on. SetLinkAndShow stores the
 * item's cell link and shows the window, and showing it rebuilds one clickable label per companion
 * from the companion storage box. A left click on a row queues a UseCompanionStatPot packet with
 * that link and the row's companion index, then hides the window. The rows sit in a panel that the
 * scroll bar moves by whole rows, and the mouse wheel over the list drives the same scroll bar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;

namespace Client.Scenes.Views
{
    /// <summary>
    /// Dialog to select which stored companion receives a stat pot.
    /// </summary>
    public sealed class CompanionStatPotSelectDialog : Controls.DXWindow
    {
        /// <summary>
        /// Cell link of the item being used, set by SetLinkAndShow and read when a row is clicked,
        /// so every row sends whichever link was stored last.
        /// </summary>
        private CellLinkInfo _link;
        private readonly Controls.DXControl _listPanel;
        private readonly Controls.DXVScrollBar _scrollBar;
        /// <summary>
        /// Row spacing in pixels, used both to place rows in RefreshList and to turn a scroll value
        /// into a pixel offset, so one scroll step moves exactly one row.
        /// </summary>
        private const int RowHeight = 24;

        public override WindowType Type => WindowType.None;

        public override bool CustomSize => false;

        public override bool AutomaticVisiblity => false;

        public CompanionStatPotSelectDialog()
        {
            TitleLabel.Text = "Use on Companion";
            SetClientSize(new Size(320, 220));
            HasFooter = true;

            _listPanel = new Controls.DXControl
            {
                Parent = this,
                Location = new Point(ClientArea.X + 8, ClientArea.Y + 8),
                Size = new Size(280, 180),
                PassThrough = false
            };

            _scrollBar = new Controls.DXVScrollBar
            {
                Parent = this,
                Location = new Point(ClientArea.X + 288, ClientArea.Y + 8),
                Size = new Size(14, 180),
                VisibleSize = 7,
                MaxValue = 0,
                MinValue = 0,
                Change = 1
            };
            _scrollBar.ValueChanged += (o, e) =>
            {
                if (_listPanel != null)
                    _listPanel.Location = new Point(ClientArea.X + 8, ClientArea.Y + 8 - _scrollBar.Value * RowHeight);
            };

            // Wheel input over the list is forwarded so it scrolls the same way as the bar.
            _listPanel.MouseWheel += _scrollBar.DoMouseWheel;

            var cancelButton = new Controls.DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.Right - 70, Size.Height - 38),
                Size = new Size(60, 24),
                ButtonType = Client.Controls.ButtonType.SmallButton,
                Label = { Text = "Cancel" }
            };
            // Cancel only hides the window; no packet is sent.
            cancelButton.MouseClick += (o, e) => { Visible = false; };

            VisibleChanged += (o, e) =>
            {
                // Each showing rebuilds the rows, so the list reflects the storage box at that
                // moment.
                if (Visible) RefreshList();
            };
        }

        public void SetLinkAndShow(CellLinkInfo link)
        {
            _link = link;
            Visible = true;
        }

        private void RefreshList()
        {
            // With no game scene or no storage box the list is empty, so no rows are made.
            var companions = GameScene.Game?.NPCCompanionStorageBox?.Companions ?? new List<ClientUserCompanion>();

            // The ToList snapshot keeps the loop apart from any change to Controls while old rows
            // are disposed.
            foreach (var child in _listPanel.Controls.OfType<Controls.DXControl>().ToList())
                child.Dispose();

            int y = 0;
            foreach (var comp in companions)
            {
                // Missing fields fall back to defaults: a null companion shows as "Companion  Lv0
                // Sp 0 Fo 0 St 0".
                string label = (comp?.Name ?? "Companion") + "  Lv" + (comp?.Level ?? 0) + "  Sp " + (comp?.DispatchSpeed ?? 0) + " Fo " + (comp?.DispatchFortune ?? 0) + " St " + (comp?.DispatchStrength ?? 0);
                var row = new Controls.DXLabel
                {
                    Parent = _listPanel,
                    Location = new Point(4, y),
                    Size = new Size(270, 22),
                    Text = label,
                    ForeColour = Color.White,
                    Outline = true,
                    OutlineColour = Color.Black,
                    DrawFormat = TextFormatFlags.VerticalCenter
                };
                // Copied into a local on each pass so each row's handler sends its own companion's
                // index; a null companion sends 0.
                var companionIndex = comp?.Index ?? 0;
                row.MouseClick += (o, e) =>
                {
                    // Only left clicks pick a companion.
                    if (e.Button != MouseButtons.Left) return;
                    CEnvir.Enqueue(new UseCompanionStatPot
                    {
                        Link = _link,
                        CompanionIndex = companionIndex
                    });
                    Visible = false;
                };
                row.MouseEnter += (o, e) => row.ForeColour = Color.Gold;
                row.MouseLeave += (o, e) => row.ForeColour = Color.White;
                y += RowHeight;
            }

            int visibleRows = 7;
            // Seven rows fit in the 180-pixel panel at 24 pixels each. Example: 10 companions
            // allow scroll values 0 to 3; 7 or fewer leave the value at 0.
            _scrollBar.MaxValue = companions.Count;
            _scrollBar.VisibleSize = visibleRows;
        }
    }
}

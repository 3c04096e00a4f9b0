/*
 * Lets the player pick two or three companions from the NPC companion storage and submits their
 * indices for a battle as a PetBattleSubmitTeam packet. SetBattle stores the battle id and clears
 * the selection, then RefreshList builds one clickable label row per companion. Each click changes
 * the selection and rebuilds every row, so the colours and the Confirm button follow it. The
 * scroll bar moves the list panel up by one row height per step, and Confirm sends the selection
 * and hides the window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library.Network.ClientPackets;

namespace Client.Scenes.Views
{
    public sealed class PetBattleTeamSelectDialog : DXWindow
    {
        #region Properties

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public int BattleId { get; set; }

        #endregion

        #region Controls

        private DXControl _listPanel;
        private DXVScrollBar _scrollBar;
        private DXButton _confirmButton;
        private DXButton _cancelButton;
        private DXLabel _hintLabel;
        /// <summary>
        /// Used both for row spacing and for the scroll offset, so changing it moves both together.
        /// </summary>
        private const int RowHeight = 22;

        #endregion

        private readonly List<DXLabel> _rows = new List<DXLabel>();
        /// <summary>
        /// Holds companion Index values rather than list positions, kept in the order they were
        /// picked, so the first entry is always the oldest pick.
        /// </summary>
        private readonly List<int> _selectedIndices = new List<int>();

        public PetBattleTeamSelectDialog()
        {
            TitleLabel.Text = "Select Your Team";
            SetClientSize(new Size(280, 320));
            Movable = false;

            _hintLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 8),
                Text = "Select 3 companions for battle:",
                ForeColour = Color.FromArgb(198, 166, 99),
            };

            _listPanel = new DXControl
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 30),
                Size = new Size(250, 220),
                PassThrough = false,
            };
            _scrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(ClientArea.X + 260, ClientArea.Y + 30),
                Size = new Size(14, 220),
                VisibleSize = 10,
                MaxValue = 0,
                MinValue = 0,
                Change = 1,
            };
            _scrollBar.ValueChanged += (o, e) =>
            {
                if (_listPanel != null)
                    _listPanel.Location = new Point(ClientArea.X + 10, ClientArea.Y + 30 - _scrollBar.Value * RowHeight);
            };
            _listPanel.MouseWheel += _scrollBar.DoMouseWheel;

            _confirmButton = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.X + 20, Size.Height - 45),
                Size = new Size(80, 25),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Confirm" },
            };
            _confirmButton.MouseClick += (o, e) => Confirm();

            _cancelButton = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.X + 110, Size.Height - 45),
                Size = new Size(80, 25),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Cancel" },
            };
            // Only hides the window: no packet is sent, and the selection stays until the next
            // SetBattle.
            _cancelButton.MouseClick += (o, e) => Visible = false;
        }

        public void SetBattle(int battleId)
        {
            BattleId = battleId;
            _selectedIndices.Clear();
            RefreshList();
        }

        private void RefreshList()
        {
            // Old rows are disposed before rebuilding so repeated refreshes do not stack labels on
            // the panel.
            foreach (var l in _rows)
                l?.Dispose();
            _rows.Clear();

            var list = GameScene.Game?.NPCCompanionStorageBox?.Companions;
            // With no storage available, no rows are built, and the scroll bar and Confirm state
            // keep their previous values.
            if (list == null) return;

            int y = 0;
            foreach (var c in list)
            {
                var label = new DXLabel
                {
                    Parent = _listPanel,
                    Location = new Point(0, y),
                    Size = new Size(240, 20),
                    Text = $"{c.Name} (Lv.{c.Level})",
                    ForeColour = _selectedIndices.Contains(c.Index) ? Color.LightGreen : Color.White,
                    BackColour = _selectedIndices.Contains(c.Index) ? Color.FromArgb(40, 60, 40) : Color.Empty,
                };
                int index = c.Index;
                label.MouseClick += (o, ev) =>
                {
                    if (ev.Button != MouseButtons.Left) return;
                    // Clicking a selected row removes it; otherwise it is added while fewer than
                    // three are chosen, and with three already chosen the oldest is dropped first,
                    // e.g. [4, 7, 9] plus 2 becomes [7, 9, 2].
                    if (_selectedIndices.Contains(index))
                        _selectedIndices.Remove(index);
                    else if (_selectedIndices.Count < 3)
                        _selectedIndices.Add(index);
                    else
                    {
                        _selectedIndices.RemoveAt(0);
                        _selectedIndices.Add(index);
                    }
                    // Rebuilds every row so highlight colours and the Confirm button reflect the
                    // new selection.
                    RefreshList();
                };
                _rows.Add(label);
                y += RowHeight;
            }

            // Ten rows of 22 pixels fill the 220-pixel panel; with 14 companions, for example,
            // MaxValue becomes 4.
            int visibleCount = 10;
            _listPanel.Size = new Size(250, Math.Max(220, list.Count * RowHeight + 4));
            _scrollBar.MaxValue = Math.Max(0, list.Count - visibleCount);
            _scrollBar.VisibleSize = visibleCount;

            // Confirm() repeats this two-to-three check along with the BattleId test, so the
            // button state is not the only guard.
            _confirmButton.Enabled = _selectedIndices.Count >= 2 && _selectedIndices.Count <= 3;
        }

        private void Confirm()
        {
            if (_selectedIndices.Count < 2 || _selectedIndices.Count > 3 || BattleId == 0) return;
            CEnvir.Enqueue(new PetBattleSubmitTeam
            {
                BattleId = BattleId,
                CompanionIndices = new List<int>(_selectedIndices),
            });
            Visible = false;
        }
    }
}

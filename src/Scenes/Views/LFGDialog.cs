/*
 * Provides a looking-for-group list window. Opening it or pressing Refresh requests the list, and
 * UpdateLFGList rebuilds one clickable label per entry inside a panel that the scroll bar moves up
 * and down. A selection is kept as a label reference. Invite turns it back into an entry through
 * its position in EntryLabels, which works because UpdateLFGList fills Entries and EntryLabels in
 * the same order. Enroll sends a create packet from the digits-only level box and the activity
 * combo, and Remove sends a removal packet. Observers send nothing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using Library.Network.ServerPackets;

namespace Client.Scenes.Views
{
    public sealed class LFGDialog : DXWindow
    {
        private DXControl _listPanel;
        private DXVScrollBar _scrollBar;
        private DXTextBox _requiredLevelBox;
        private DXComboBox _activityComboBox;
        private DXButton _inviteButton;
        private DXButton _enrollButton;
        private DXButton _removeButton;
        private DXButton _refreshButton;
        private DXButton _closeButton;
        
        /// <summary>
        /// Parallel to EntryLabels: index i of each list describes the same row. Both are only
        /// replaced together in UpdateLFGList.
        /// </summary>
        public List<LFGEntryInfo> Entries = new List<LFGEntryInfo>();
        public List<DXLabel> EntryLabels = new List<DXLabel>();
        
        private const int ListAreaWidth = 484;
        private const int ListAreaHeight = 200;
        /// <summary>
        /// One row step in pixels. It is used for label spacing, panel height, scroll offset and
        /// button height.
        /// </summary>
        private const int RowHeight = 22;
        /// <summary>
        /// Null means nothing is selected; Invite is enabled only while this is set.
        /// </summary>
        private DXLabel _selectedLabel = null;
        
        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => true;

        public LFGDialog()
        {
            TitleLabel.Text = "Looking For Group";
            HasFooter = true;

            SetClientSize(new Size(520, 360));

            // Each time the window becomes visible while connected, the list is fetched again.
            VisibleChanged += (o, e) =>
            {
                if (Visible && CEnvir.Connection != null)
                    RequestLFGList();
            };

            // List panel
            _listPanel = new DXControl
            {
                Parent = this,
                Location = new Point(10, 35),
                Size = new Size(ListAreaWidth, ListAreaHeight),
                PassThrough = false
            };

            // Scroll bar
            _scrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(494, 35),
                Size = new Size(14, ListAreaHeight),
                VisibleSize = 9,
                MaxValue = 0,
                MinValue = 0,
                Change = 1
            };
            // Scrolling moves the whole panel up by RowHeight per step. For example, Value 3 puts
            // the panel at y = 35 − 66 = −31.
            _scrollBar.ValueChanged += (o, e) =>
            {
                if (_listPanel != null)
                    _listPanel.Location = new Point(10, 35 - _scrollBar.Value * RowHeight);
            };
            // The mouse wheel over the list panel is forwarded to the scroll bar, so the wheel and
            // the bar change the same Value.
            _listPanel.MouseWheel += _scrollBar.DoMouseWheel;

            // Set final client size (520 wide: 484 list + 14 scrollbar + 22 margins)
            SetClientSize(new Size(520, 360));

            // Invite button
            int bottomRow = Size.Height - 92;
            _inviteButton = new DXButton
            {
                Parent = this,
                Location = new Point(10, bottomRow),
                Size = new Size(70, RowHeight),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Invite" }
            };
            _inviteButton.MouseClick += InviteButton_Click;
            _inviteButton.Enabled = false;

            _refreshButton = new DXButton
            {
                Parent = this,
                Location = new Point(90, bottomRow),
                Size = new Size(70, RowHeight),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Refresh" }
            };
            _refreshButton.MouseClick += (o, e) => RequestLFGList();

            // Create controls row
            var requiredLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(170, bottomRow + 2),
                Text = "Required Level:",
                ForeColour = Color.White
            };
            _requiredLevelBox = new DXTextBox
            {
                Parent = this,
                Location = new Point(265, bottomRow),
                Size = new Size(50, 20),
                Border = true,
                BorderColour = Color.Gray
            };
            // Starts at level 1, the same value Enroll falls back to when the box cannot be
            // parsed.
            _requiredLevelBox.TextBox.Text = "1";
            // Strips every non-digit, so "12a3" becomes "123". Writing the cleaned text fires this
            // handler again, but that second pass finds nothing to change and stops. An empty box
            // is allowed.
            _requiredLevelBox.TextBox.TextChanged += (o, e) =>
            {
                var text = new string(_requiredLevelBox.TextBox.Text.Where(char.IsDigit).ToArray());
                if (text != _requiredLevelBox.TextBox.Text)
                    _requiredLevelBox.TextBox.Text = text;
            };

            var activityLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(325, bottomRow + 2),
                Text = "Activity Type:",
                ForeColour = Color.White
            };
            _activityComboBox = new DXComboBox
            {
                Parent = this,
                Location = new Point(410, bottomRow),
                Size = new Size(100, 16)
            };
            // Item values 0 to 3 are bytes; Enroll casts the selected byte straight to
            // LFGActivityType.
            new DXListBoxItem { Parent = _activityComboBox.ListBox, Label = { Text = "Questing" }, Item = (byte)0 };
            new DXListBoxItem { Parent = _activityComboBox.ListBox, Label = { Text = "Leveling" }, Item = (byte)1 };
            new DXListBoxItem { Parent = _activityComboBox.ListBox, Label = { Text = "Dungeon" }, Item = (byte)2 };
            new DXListBoxItem { Parent = _activityComboBox.ListBox, Label = { Text = "Other" }, Item = (byte)3 };
            _activityComboBox.ListBox.SelectItem((byte)0);

            // Bottom row
            int bottomRow2 = Size.Height - 40;
            _removeButton = new DXButton
            {
                Parent = this,
                Location = new Point(10, bottomRow2),
                Size = new Size(70, RowHeight),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Remove" }
            };
            // Needs no selection and sends no entry identifier.
            _removeButton.MouseClick += (o, e) =>
            {
                if (!GameScene.Game.Observer)
                    CEnvir.Enqueue(new RemoveLFGEntry());
            };

            _enrollButton = new DXButton
            {
                Parent = this,
                Location = new Point(90, bottomRow2),
                Size = new Size(70, RowHeight),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Enroll" }
            };
            _enrollButton.MouseClick += EnrollButton_Click;

            _closeButton = new DXButton
            {
                Parent = this,
                Location = new Point(445, bottomRow2),
                Size = new Size(70, RowHeight),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Close" }
            };
            _closeButton.MouseClick += (o, e) => Visible = false;
        }

        public void RequestLFGList()
        {
            CEnvir.Enqueue(new RequestLFGList());
        }

        /// <summary>
        /// Replaces the whole list. The old labels are disposed, the selection is dropped, the
        /// scroll state is reset and a new label is built for each entry. A null list is treated as
        /// empty.
        /// </summary>
        public void UpdateLFGList(List<LFGEntryInfo> entries)
        {
            Entries = entries ?? new List<LFGEntryInfo>();
            // The selected label is about to be disposed, so the reference is cleared first to
            // keep Invite from using a stale row.
            _selectedLabel = null;
            foreach (var label in EntryLabels)
                label?.Dispose();
            EntryLabels.Clear();
            var rowCount = 9;

            // The scroll bar is shown only when there are more than 9 rows. For example, 12
            // entries show it and 9 or fewer hide it.
            _scrollBar.MaxValue = Math.Max(0, Entries.Count);
            _scrollBar.VisibleSize = rowCount;
            _scrollBar.Value = 0;
            _scrollBar.Visible = Entries.Count > rowCount;

            _listPanel.Location = new Point(10, 35);
            // The panel grows to fit every row and is never shorter than the list area. For
            // example, 12 entries give 12 × 22 + 10 = 274 px.
            _listPanel.Size = new Size(ListAreaWidth, Math.Max(ListAreaHeight, Entries.Count * RowHeight + 10));

            for (var i = 0; i < Entries.Count; i++)
            {
                var entry = Entries[i];
                // Activity bytes above 3 are clamped, so an unknown value such as 7 is shown under
                // the name of value 3.
                var typeName = ((LFGActivityType)Math.Min((byte)entry.ActivityType, (byte)3)).ToString();
                var label = new DXLabel
                {
                    Parent = _listPanel,
                    Location = new Point(10, 10 + i * RowHeight),
                    Size = new Size(464, 20),
                    Text = $"{entry.LeaderName} | Lv.{entry.RequiredLevel}+ | {typeName} (need {entry.SlotsNeeded}) {(string.IsNullOrEmpty(entry.Comment) ? "" : $"- {entry.Comment}")}"
                };
                // Only the left button selects. Every row is reset to the default colours before
                // the clicked one is highlighted, so one row is highlighted at a time.
                label.MouseClick += (o, ev) =>
                {
                    if (ev.Button != System.Windows.Forms.MouseButtons.Left)
                        return;
                    foreach (var other in EntryLabels)
                    {
                        other.ForeColour = Color.FromArgb(198, 166, 99);
                        other.BackColour = Color.Empty;
                    }
                    label.ForeColour = Color.White;
                    label.BackColour = Color.FromArgb(24, 16, 16);
                    _selectedLabel = label;
                    _inviteButton.Enabled = true;
                };
                EntryLabels.Add(label);
            }

            // The selection was cleared above, so after a rebuild Invite is always disabled until
            // a row is clicked.
            _inviteButton.Enabled = _selectedLabel != null;
        }

        private void InviteButton_Click(object sender, EventArgs e)
        {
            if (GameScene.Game.Observer)
                return;
            if (_selectedLabel == null)
                return;

            // The label's position in EntryLabels is its entry's index in Entries. The bounds
            // check stops the lookup when the two lists' counts differ.
            var index = EntryLabels.IndexOf(_selectedLabel);
            if (index < 0 || index >= Entries.Count)
                return;

            var entry = Entries[index];
            CEnvir.Enqueue(new LFGApply { LeaderName = entry.LeaderName });
        }

        /// <summary>
        /// Sends a new listing with the typed level, the chosen activity and an empty comment.
        /// </summary>
        private void EnrollButton_Click(object sender, EventArgs e)
        {
            if (GameScene.Game.Observer)
                return;

            var requiredLevel = 1;
            // Input that is empty or too large for an int fails to parse and becomes 1.
            if (!int.TryParse(_requiredLevelBox?.TextBox?.Text?.Trim() ?? "1", out requiredLevel))
                requiredLevel = 1;
            // Clamped to 1 to 999, so "0" becomes 1 and "5000" becomes 999.
            requiredLevel = Math.Max(1, Math.Min(requiredLevel, 999));

            // With no byte item selected the activity falls back to 0.
            LFGActivityType activityType = (LFGActivityType)(_activityComboBox?.SelectedItem is byte selected ? selected : (byte)0);

            CEnvir.Enqueue(new CreateLFGEntry
            {
                RequiredLevel = requiredLevel,
                ActivityType = (byte)activityType,
                Comment = ""
            });
        }

        /// <summary>
        /// After the base disposal, the control references are dropped, the remaining entry labels
        /// are disposed and both lists are emptied.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                _listPanel = null;
                _scrollBar = null;
                _requiredLevelBox = null;
                _activityComboBox = null;
                _inviteButton = null;
                _enrollButton = null;
                _removeButton = null;
                _refreshButton = null;
                _closeButton = null;
                _selectedLabel = null;
                
                foreach (var label in EntryLabels)
                    label?.Dispose();
                EntryLabels.Clear();
                Entries?.Clear();
            }
        }
    }
}

/*
 * Builds a fixed-size window for posting and browsing contracts. The two top rows gather a target
 * monster or boss, a kill count, a gold reward, hours and a contract type, and the Post button
 * sends them as a ContractBoardCreate. The lower table shows a filtered, scrollable page of the
 * entries passed to UpdateContracts, and its buttons send accept, delete and refresh packets.
 * Changing the monster, the kill count or the type arms a 450 ms debounce, which Process turns
 * into one reward-suggestion request. ApplySuggestedReward is the public way to write a suggestion
 * into the form. The monster and boss combos mirror each other under a reentrancy flag, and the
 * chosen settings are packed into Settings.Extra2, with the boss in Settings.Extra, to be restored
 * on construction and on ApplySettings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using Library.Network.ServerPackets;
using Library.SystemModels;

namespace Client.Scenes.Views
{
    /// <summary>
    /// Holds one page of MaxVisibleRows label and button pairs that are created once and bound to
    /// new entries on each refresh, rather than one control per entry.
    /// </summary>
    public sealed class ContractBoardDialog : DXWindow
    {
        /// <summary>
        /// A row label and the Accept button at the same position belong together, and each list
        /// holds MaxVisibleRows items once the constructor has finished.
        /// </summary>
        private readonly List<DXLabel> _rows = new List<DXLabel>();
        private readonly List<DXButton> _acceptButtons = new List<DXButton>();
        /// <summary>
        /// _entries is the last full list received. _filteredEntries is the subset that passes the
        /// filter combo, and it is the list that row positions, the scroll bar and _selectedIndex
        /// refer to.
        /// </summary>
        private readonly List<ContractBoardEntry> _entries = new List<ContractBoardEntry>();
        private readonly List<ContractBoardEntry> _filteredEntries = new List<ContractBoardEntry>();

        private DXComboBox _monsterCombo;
        private DXTextBox _monsterNameBox;
        private DXTextBox _bossNameBox;
        private DXTextBox _countBox;
        private DXTextBox _rewardBox;
        private DXTextBox _durationBox;
        private DXButton _postButton;
        private DXButton _refreshButton;
        private DXButton _deleteButton;
        private DXCheckBox _autoSuggestBox;
        private DXComboBox _contractTypeCombo;
        private DXComboBox _bossCombo;
        private DXComboBox _filterCombo;
        private DXLabel _monsterInfoLabel;
        private DXLabel _listCountLabel;
        private DXVScrollBar _scrollBar;

        /// <summary>
        /// A position in _filteredEntries, not a contract id, with -1 meaning nothing is selected.
        /// Because it is a position, a refreshed list highlights whatever entry now sits there.
        /// </summary>
        private int _selectedIndex = -1;
        private bool _monsterListInitialized;
        private bool _bossListInitialized;
        /// <summary>
        /// Set while one combo is changed in code, so that the other combo's change handler does
        /// not bounce the selection back or switch the contract type.
        /// </summary>
        private bool _syncingMonsterBossSelection;

        /// <summary>
        /// Debounce state. QueueAutoSuggest sets _autoSuggestPending and _nextAutoSuggestTime, and
        /// Process consumes them. _lastAutoSuggestRequestKey keeps the last automatic request, so
        /// an unchanged monster, count and type is not sent twice.
        /// </summary>
        private bool _autoSuggestPending;
        private DateTime _nextAutoSuggestTime;
        private string _lastAutoSuggestRequestKey;

        private const int AutoSuggestUnset = 0;
        private const int AutoSuggestEnabled = 1;
        private const int AutoSuggestDisabled = -1;

        /// <summary>
        /// Layout of the packed Settings.Extra2 value: bit 30 marks it as packed, bit 0 holds
        /// auto-suggest, bits 1-2 the filter code, bits 3-4 the type code, bits 5-15 the kills
        /// (room for 2047, clamped to 2000) and bits 16-23 the hours (room for 255, clamped to
        /// 168). Bit 30 keeps every packed value positive while telling it apart from 0, the value
        /// of an unset setting.
        /// </summary>
        private const int SettingsPackedFlag = 1 << 30;
        private const int SettingsAutoMask = 1;
        private const int SettingsFilterShift = 1;
        private const int SettingsFilterMask = 3 << SettingsFilterShift;
        private const int SettingsTypeShift = 3;
        private const int SettingsTypeMask = 3 << SettingsTypeShift;
        private const int SettingsKillsShift = 5;
        private const int SettingsKillsMask = 0x7FF << SettingsKillsShift;
        private const int SettingsHoursShift = 16;
        private const int SettingsHoursMask = 0xFF << SettingsHoursShift;

        /// <summary>
        /// Used when the saved value is not packed or its field holds zero, and when the box text
        /// does not parse.
        /// </summary>
        private const int DefaultKills = 20;
        private const int DefaultHours = 24;

        public override WindowType Type => WindowType.ContractBoardBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        /// <summary>
        /// Nine rows of 22 pixels give the 198-pixel height of both the table and the scroll bar.
        /// VisibleSize is set to the row count, so one scroll step moves one entry.
        /// </summary>
        private const int MaxVisibleRows = 9;
        private const int RowHeight = 22;

        public ContractBoardDialog()
        {
            TitleLabel.Text = "Contract Board";
            SetClientSize(new Size(820, 385));
            Movable = true;

            // The two form rows sit 28 pixels apart, and each label sits 3 pixels lower so its
            // text lines up with the 16-20 pixel control beside it.
            var row1Y = ClientArea.Y + 8;
            var row2Y = row1Y + 28;

            var monsterLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, row1Y + 3),
                Text = "Monster:",
                ForeColour = Color.White,
            };
            _monsterCombo = new DXComboBox
            {
                Parent = this,
                Location = new Point(ClientArea.X + 58, row1Y),
                Size = new Size(210, 16),
            };
            var monsterFilterLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 272, row1Y + 3),
                Text = "Find:",
                ForeColour = Color.White,
            };
            _monsterNameBox = new DXTextBox
            {
                Parent = this,
                Location = new Point(ClientArea.X + 316, row1Y),
                Size = new Size(110, 20),
                Border = true,
                BorderColour = Color.Gray,
            };
            _monsterNameBox.TextBox.Text = "";
            // Typing here moves the monster combo, or the boss combo while the Boss type is
            // selected, to the best match. An empty or unmatched search leaves the selection as it
            // is.
            _monsterNameBox.TextBox.TextChanged += (o, e) => SelectMatchingMonster(_monsterNameBox.TextBox.Text);
            // A new monster pulls the boss combo along when it is a boss, refreshes the info line
            // and re-arms the suggestion debounce.
            _monsterCombo.SelectedItemChanged += (o, e) =>
            {
                SyncBossSelectionFromMonster();
                UpdateSelectedMonsterInfo();
                QueueAutoSuggest();
            };

            var countLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 434, row1Y + 3),
                Text = "Kills:",
                ForeColour = Color.White,
            };
            // CreateNumberBox attaches its digit-only filter before the handler below is added.
            _countBox = CreateNumberBox(new Point(ClientArea.X + 468, row1Y), "20", 45);
            // The kill count is part of both the suggestion key and the packed settings, so a
            // change re-queues the suggestion and saves.
            _countBox.TextBox.TextChanged += (o, e) =>
            {
                QueueAutoSuggest();
                SavePersistedSettings();
            };

            var rewardLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 520, row1Y + 3),
                Text = "Reward:",
                ForeColour = Color.White,
            };
            // The reward is neither saved nor used for suggestions, and ApplySuggestedReward may
            // overwrite it.
            _rewardBox = CreateNumberBox(new Point(ClientArea.X + 562, row1Y), "10000", 70);
            var durationLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 638, row1Y + 3),
                Text = "Hours:",
                ForeColour = Color.White,
            };
            _durationBox = CreateNumberBox(new Point(ClientArea.X + 674, row1Y), "24", 34);
            // The hours only affect the saved settings, not the suggestion request.
            _durationBox.TextBox.TextChanged += (o, e) => SavePersistedSettings();

            var typeLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, row2Y + 3),
                Text = "Type:",
                ForeColour = Color.White,
            };
            _contractTypeCombo = new DXComboBox
            {
                Parent = this,
                Location = new Point(ClientArea.X + 44, row2Y),
                Size = new Size(160, 16),
            };
            _ = new DXListBoxItem { Parent = _contractTypeCombo.ListBox, Label = { Text = "Normal" }, Item = ContractType.Normal };
            _ = new DXListBoxItem { Parent = _contractTypeCombo.ListBox, Label = { Text = "Boss" }, Item = ContractType.Boss };
            _ = new DXListBoxItem { Parent = _contractTypeCombo.ListBox, Label = { Text = "Quest Assist" }, Item = ContractType.QuestAssist };
            // Normal is only the starting type. ApplySavedSelectionState later replaces it with
            // the saved type.
            _contractTypeCombo.ListBox.SelectItem(ContractType.Normal);
            // Switching the type can force the kill count and the monster, so those changes are
            // made before the suggestion is queued and the settings are saved.
            _contractTypeCombo.SelectedItemChanged += (o, e) =>
            {
                UpdateBossControlsForType();
                QueueAutoSuggest();
                SavePersistedSettings();
            };

            var bossLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 210, row2Y + 3),
                Text = "Boss:",
                ForeColour = Color.White,
            };
            _bossCombo = new DXComboBox
            {
                Parent = this,
                Location = new Point(ClientArea.X + 247, row2Y),
                Size = new Size(120, 16),
            };
            _bossCombo.SelectedItemChanged += (o, e) =>
            {
                // Ignores changes made in code while the flag is set, and any selection that is
                // not a monster index.
                if (_syncingMonsterBossSelection || !(_bossCombo.SelectedItem is int bossIndex)) return;
                // Choosing a boss makes it the monster and switches to the Boss type. The flag
                // makes the monster handler's boss sync return early during these two changes.
                _syncingMonsterBossSelection = true;
                _monsterCombo?.ListBox?.SelectItem(bossIndex);
                _contractTypeCombo?.ListBox?.SelectItem(ContractType.Boss);
                _syncingMonsterBossSelection = false;
                // These run after the flag is cleared, once the monster and the type already match
                // the boss.
                UpdateSelectedMonsterInfo();
                SavePersistedSettings();
            };
            var bossFilterLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 370, row2Y + 3),
                Text = "Find:",
                ForeColour = Color.White,
            };
            _bossNameBox = new DXTextBox
            {
                Parent = this,
                Location = new Point(ClientArea.X + 405, row2Y),
                Size = new Size(70, 20),
                Border = true,
                BorderColour = Color.Gray,
            };
            _bossNameBox.TextBox.Text = "";
            _bossNameBox.TextBox.TextChanged += (o, e) => SelectMatchingBoss(_bossNameBox.TextBox.Text);

            _postButton = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.X + 766, row1Y - 1),
                Size = new Size(44, 24),
                Label = { Text = "Post" },
                ButtonType = ButtonType.SmallButton,
            };
            // Posting reads every form value at click time. See PostButton_MouseClick for the
            // checks.
            _postButton.MouseClick += PostButton_MouseClick;

            _autoSuggestBox = new DXCheckBox
            {
                Parent = this,
                Location = new Point(ClientArea.X + 708, row1Y + 3),
                Label = { Text = "Auto" },
                Checked = true,
            };
            // Unchecking drops any pending request. Checking queues one that fires 450 ms later.
            _autoSuggestBox.CheckedChanged += (o, e) =>
            {
                SavePersistedSettings();
                if (_autoSuggestBox.Checked) QueueAutoSuggest(); else _autoSuggestPending = false;
            };

            _refreshButton = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.X + 712, row2Y - 1),
                Size = new Size(68, 24),
                Label = { Text = "Refresh" },
                ButtonType = ButtonType.SmallButton,
            };
            // Only asks for fresh board data. The table itself changes only when UpdateContracts
            // is called.
            _refreshButton.MouseClick += (o, e) => CEnvir.Enqueue(new ContractBoardRequestInfo());

            _deleteButton = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.X + 620, row2Y - 1),
                Size = new Size(88, 24),
                Label = { Text = "Delete Post" },
                ButtonType = ButtonType.SmallButton,
                Enabled = false,
            };
            // The entry is captured when Delete is pressed, so Yes deletes that contract even if
            // the list refreshes or the selection moves before the answer.
            _deleteButton.MouseClick += (o, e) =>
            {
                if (_selectedIndex < 0 || _selectedIndex >= _filteredEntries.Count) return;
                var selected = _filteredEntries[_selectedIndex];
                var confirm = new DXMessageBox("Delete this contract post and refund escrow?", "Delete Contract", DXMessageBoxButtons.YesNo);
                confirm.YesButton.MouseClick += (s, a) => CEnvir.Enqueue(new ContractBoardDelete { ContractIndex = selected.ContractIndex });
            };

            var filterLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 479, row2Y + 3),
                Text = "Filter:",
                ForeColour = Color.White,
            };
            _filterCombo = new DXComboBox
            {
                Parent = this,
                Location = new Point(ClientArea.X + 520, row2Y),
                Size = new Size(90, 16),
            };
            // The filter items carry the same string keys that ApplyFilter, GetFilterCode and
            // GetSavedFilterKey switch on.
            _ = new DXListBoxItem { Parent = _filterCombo.ListBox, Label = { Text = "All" }, Item = "all" };
            _ = new DXListBoxItem { Parent = _filterCombo.ListBox, Label = { Text = "Open" }, Item = "open" };
            _ = new DXListBoxItem { Parent = _filterCombo.ListBox, Label = { Text = "My Posts" }, Item = "mine" };
            _ = new DXListBoxItem { Parent = _filterCombo.ListBox, Label = { Text = "Accepted" }, Item = "accepted" };
            _filterCombo.ListBox.SelectItem("all");
            // A new filter changes what the positions mean, so the selection is cleared before the
            // list is rebuilt.
            _filterCombo.SelectedItemChanged += (o, e) =>
            {
                _selectedIndex = -1;
                ApplyFilter();
                RefreshRows();
                SavePersistedSettings();
            };

            _monsterInfoLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, row2Y + 24),
                Size = new Size(ClientArea.Width - 24, 20),
                AutoSize = false,
                ForeColour = Color.LightSkyBlue,
                Text = "Selected: -",
                IsControl = false,
            };
            // Shows the visible rows over the total filtered count, as set by RefreshRows.
            _listCountLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.Right - 96, row2Y + 24),
                Size = new Size(76, 20),
                AutoSize = false,
                DrawFormat = System.Windows.Forms.TextFormatFlags.Right | System.Windows.Forms.TextFormatFlags.VerticalCenter,
                ForeColour = Color.LightGray,
                Text = "0/0",
                IsControl = false,
            };

            // Explains the H, P and U counts that FormatTrustCounts writes into each row.
            var trustHint = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, row2Y + 46),
                Size = new Size(ClientArea.Width - 24, 16),
                AutoSize = false,
                ForeColour = Color.DimGray,
                Text = "Trust: H = contracts you cleared as hunter · P = your posts completed by others · U = your open posts that expired unfilled",
                IsControl = false,
            };

            // The lists are filled before the saved state is restored, so the saved boss and type
            // can be found in them. The boss combo follows the first monster when that monster is
            // a boss.
            PopulateMonsterCombo();
            PopulateBossCombo();
            SyncBossSelectionFromMonster();
            UpdateBossControlsForType();
            ApplySavedSelectionState();

            // The table starts below the info line and the trust line.
            var tableTop = row2Y + 64;
            // MaxValue starts at 0 and is kept equal to the filtered count by ApplyFilter and
            // UpdateContracts.
            _scrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(ClientArea.Right - 18, tableTop),
                Size = new Size(14, MaxVisibleRows * RowHeight),
                VisibleSize = MaxVisibleRows,
                MaxValue = 0,
                MinValue = 0,
                Change = 1,
            };
            _scrollBar.ValueChanged += (o, e) => RefreshRows();
            // Wheel events from the window, the labels and every row control all feed the scroll
            // bar, so scrolling works wherever the cursor rests over the table.
            MouseWheel += _scrollBar.DoMouseWheel;
            _monsterInfoLabel.MouseWheel += _scrollBar.DoMouseWheel;
            _listCountLabel.MouseWheel += _scrollBar.DoMouseWheel;

            for (var i = 0; i < MaxVisibleRows; i++)
            {
                var y = tableTop + (i * RowHeight);

                var row = new DXLabel
                {
                    Parent = this,
                    Location = new Point(ClientArea.X + 10, y + 2),
                    Size = new Size(ClientArea.Width - 130, RowHeight),
                    AutoSize = false,
                    ForeColour = Color.LightGray,
                    IsControl = true,
                };
                // A copy of the loop variable, so each handler keeps its own row position.
                var localIndex = i;
                row.MouseClick += (o, e) =>
                {
                    // The selection is the row's position in the whole filtered list. With the
                    // scroll bar at 3, clicking the third row (localIndex 2) selects entry 5.
                    _selectedIndex = (_scrollBar?.Value ?? 0) + localIndex;
                    RefreshRows();
                };
                row.MouseWheel += _scrollBar.DoMouseWheel;
                _rows.Add(row);

                var accept = new DXButton
                {
                    Parent = this,
                    Location = new Point(ClientArea.Right - 112, y),
                    Size = new Size(90, 20),
                    Label = { Text = "Accept" },
                    ButtonType = ButtonType.SmallButton,
                    Visible = false,
                };
                accept.MouseClick += (o, e) =>
                {
                    // The position is recomputed at click time, so the button acts on the entry it
                    // currently shows at this scroll offset. Positions out of range are ignored.
                    var index = (_scrollBar?.Value ?? 0) + localIndex;
                    if (index < 0 || index >= _filteredEntries.Count) return;
                    CEnvir.Enqueue(new ContractBoardAccept { ContractIndex = _filteredEntries[index].ContractIndex });
                };
                accept.MouseWheel += _scrollBar.DoMouseWheel;
                _acceptButtons.Add(accept);
            }
        }

        /// <summary>
        /// Makes a bordered text box that keeps only decimal digits, so pasting "1,500g" leaves
        /// "1500". If rewriting the text raises TextChanged again, the second pass finds nothing to
        /// strip and stops. An empty result stays empty, and int.TryParse rejects it later.
        /// </summary>
        private DXTextBox CreateNumberBox(Point location, string defaultValue, int width)
        {
            var box = new DXTextBox
            {
                Parent = this,
                Location = location,
                Size = new Size(width, 20),
                Border = true,
                BorderColour = Color.Gray,
            };
            box.TextBox.Text = defaultValue;
            box.TextBox.TextChanged += (o, e) =>
            {
                var sanitized = new string(box.TextBox.Text.Where(char.IsDigit).ToArray());
                if (!string.Equals(sanitized, box.TextBox.Text, StringComparison.Ordinal)) box.TextBox.Text = sanitized;
            };
            return box;
        }

        /// <summary>
        /// Sends the form as a new contract only when a monster is selected and all three numbers
        /// parse. An empty box, or digits too long for an int or a long, fail the parse and only
        /// print a chat message. Ranges are not checked here, and AssistQuestProgress is always
        /// sent as false.
        /// </summary>
        private void PostButton_MouseClick(object sender, EventArgs e)
        {
            if (!(_monsterCombo.SelectedItem is int monsterIndex) ||
                !int.TryParse(_countBox.TextBox.Text, out var count) ||
                !long.TryParse(_rewardBox.TextBox.Text, out var reward) ||
                !int.TryParse(_durationBox.TextBox.Text, out var duration))
            {
                GameScene.Game?.ReceiveChat("Invalid contract values.", MessageType.System);
                return;
            }

            CEnvir.Enqueue(new ContractBoardCreate
            {
                MonsterIndex = monsterIndex,
                RequiredCount = count,
                RewardGold = reward,
                DurationHours = duration,
                ContractType = _contractTypeCombo?.SelectedItem is ContractType type ? type : ContractType.Normal,
                AssistQuestProgress = false,
            });
        }

        /// <summary>
        /// Writes a suggested gold amount into the reward box, showing a negative value as 0, and
        /// replaces the info line with the suggestion and its range. The next monster change
        /// overwrites that line again.
        /// </summary>
        public void ApplySuggestedReward(long suggestedReward, long minSuggestedReward, long maxSuggestedReward)
        {
            if (_rewardBox?.TextBox == null) return;
            _rewardBox.TextBox.Text = Math.Max(0, suggestedReward).ToString();
            if (_monsterInfoLabel != null)
                _monsterInfoLabel.Text = $"Selected: Suggested reward {suggestedReward:N0}g (range {minSuggestedReward:N0}-{maxSuggestedReward:N0}g)";
        }

        /// <summary>
        /// Fires the debounced suggestion only once a request is pending and 450 ms have passed
        /// since the latest change. Typing 1, 5 and 0 quickly therefore sends one request, for 150.
        /// </summary>
        public override void Process()
        {
            base.Process();

            if (!_autoSuggestPending || CEnvir.Now < _nextAutoSuggestTime) return;

            _autoSuggestPending = false;
            RequestSuggestedReward(manual: false);
        }

        /// <summary>
        /// Re-reads the saved selection each time window settings are applied, after the base class
        /// has applied its own.
        /// </summary>
        public override void ApplySettings()
        {
            base.ApplySettings();
            ApplySavedSelectionState();
        }

        /// <summary>
        /// Each call pushes the deadline to 450 ms from now. A missing checkbox counts as enabled.
        /// </summary>
        private void QueueAutoSuggest()
        {
            if (_autoSuggestBox != null && !_autoSuggestBox.Checked) return;

            _autoSuggestPending = true;
            _nextAutoSuggestTime = CEnvir.Now.AddMilliseconds(450);
        }

        /// <summary>
        /// Restores the checkbox, boss, type, filter, kills and hours from Settings.Extra and
        /// Settings.Extra2, then re-applies the Boss-type rules and re-arms the debounce. With no
        /// Settings, each getter falls back to its default.
        /// </summary>
        private void ApplySavedSelectionState()
        {
            if (_autoSuggestBox == null) return;

            // Every saved value is read first, because the changes below fire handlers that save
            // settings and would overwrite the packed values before they are read.
            var autoSuggestEnabled = GetSavedAutoSuggestEnabled();
            var savedType = GetSavedContractType();
            var savedFilter = GetSavedFilterKey();
            var bossIndex = Settings?.Extra ?? 0;
            var savedKills = GetSavedKills();
            var savedHours = GetSavedHours();
            _autoSuggestBox.Checked = autoSuggestEnabled;

            // The restored boss leaves the type and monster alone; the saved type is applied after
            // it.
            _syncingMonsterBossSelection = true;
            // A boss is restored only when the saved index is positive and still names a boss,
            // since 0 means no boss was saved.
            if (_bossCombo?.ListBox != null && bossIndex > 0 && IsBossMonster(bossIndex)) _bossCombo.ListBox.SelectItem(bossIndex);
            _syncingMonsterBossSelection = false;
            if (_contractTypeCombo?.ListBox != null) _contractTypeCombo.ListBox.SelectItem(savedType);
            if (_filterCombo?.ListBox != null) _filterCombo.ListBox.SelectItem(savedFilter);
            if (_countBox?.TextBox != null) _countBox.TextBox.Text = savedKills.ToString();
            if (_durationBox?.TextBox != null) _durationBox.TextBox.Text = savedHours.ToString();

            // Runs again because the restored type or kill text may need the Boss rules, which are
            // a kill count of 1 and a boss as the monster.
            UpdateBossControlsForType();

            if (autoSuggestEnabled) QueueAutoSuggest(); else _autoSuggestPending = false;
        }

        /// <summary>
        /// A packed value reads bit 0. A value without the packed flag, such as 0 when nothing was
        /// saved, reads as enabled.
        /// </summary>
        private bool GetSavedAutoSuggestEnabled()
        {
            var packed = Settings?.Extra2 ?? 0;
            if ((packed & SettingsPackedFlag) == SettingsPackedFlag) return (packed & SettingsAutoMask) == SettingsAutoMask;
            return !(packed == AutoSuggestDisabled);
        }

        /// <summary>
        /// Type code 1 gives Boss and code 2 gives QuestAssist. Code 0, code 3 and any value that
        /// is not packed give Normal.
        /// </summary>
        private ContractType GetSavedContractType()
        {
            var packed = Settings?.Extra2 ?? 0;
            if ((packed & SettingsPackedFlag) != SettingsPackedFlag) return ContractType.Normal;

            var typeCode = (packed & SettingsTypeMask) >> SettingsTypeShift;
            switch (typeCode)
            {
                case 1:
                    return ContractType.Boss;
                case 2:
                    return ContractType.QuestAssist;
                default:
                    return ContractType.Normal;
            }
        }

        /// <summary>
        /// Filter codes 0 to 3 map to all, open, mine and accepted, the reverse of GetFilterCode. A
        /// value that is not packed gives all.
        /// </summary>
        private string GetSavedFilterKey()
        {
            var packed = Settings?.Extra2 ?? 0;
            if ((packed & SettingsPackedFlag) != SettingsPackedFlag) return "all";

            var filterCode = (packed & SettingsFilterMask) >> SettingsFilterShift;
            switch (filterCode)
            {
                case 1:
                    return "open";
                case 2:
                    return "mine";
                case 3:
                    return "accepted";
                default:
                    return "all";
            }
        }

        /// <summary>
        /// Rebuilds the whole packed value from the current controls each time, so no old bits
        /// survive. Example: auto on, Open filter (1), Boss type (1), 20 kills and 24 hours give
        /// 2^30 + 1 + 2 + 8 + 640 + 1572864 = 1075315339.
        /// </summary>
        private void SavePersistedSettings()
        {
            if (Settings == null) return;

            // Missing controls fall back to the defaults: auto on, the All filter and the Normal
            // type.
            var autoSuggestEnabled = _autoSuggestBox?.Checked ?? true;
            var filterCode = GetFilterCode(_filterCombo?.SelectedItem as string);
            var typeCode = GetTypeCode(_contractTypeCombo?.SelectedItem is ContractType contractType ? contractType : ContractType.Normal);
            // Empty or unparsable text uses the defaults. Clamping keeps the kills inside their
            // 11-bit field and the hours inside their 8-bit field.
            var kills = ClampInt(ParseIntOrDefault(_countBox?.TextBox?.Text, DefaultKills), 1, 2000);
            var hours = ClampInt(ParseIntOrDefault(_durationBox?.TextBox?.Text, DefaultHours), 1, 168);

            var packed = SettingsPackedFlag;
            if (autoSuggestEnabled) packed |= SettingsAutoMask;
            packed |= (filterCode << SettingsFilterShift) & SettingsFilterMask;
            packed |= (typeCode << SettingsTypeShift) & SettingsTypeMask;
            // Each mask cuts its field to its own bit range, so a value cannot spill into a
            // neighbouring field.
            packed |= (kills << SettingsKillsShift) & SettingsKillsMask;
            packed |= (hours << SettingsHoursShift) & SettingsHoursMask;
            Settings.Extra2 = packed;

            // Extra stores only a boss index. Anything else, including no selection, saves 0,
            // which the restore skips.
            if (_bossCombo?.SelectedItem is int bossIndex && IsBossMonster(bossIndex))
                Settings.Extra = bossIndex;
            else
                Settings.Extra = 0;
        }

        /// <summary>
        /// Reads bits 5-15. A stored 0 gives the default, and values above 2000 are clamped.
        /// </summary>
        private int GetSavedKills()
        {
            var packed = Settings?.Extra2 ?? 0;
            if ((packed & SettingsPackedFlag) != SettingsPackedFlag) return DefaultKills;

            var kills = (packed & SettingsKillsMask) >> SettingsKillsShift;
            return kills <= 0 ? DefaultKills : ClampInt(kills, 1, 2000);
        }

        /// <summary>
        /// Reads bits 16-23. A stored 0 gives the default, and values above 168 are clamped.
        /// </summary>
        private int GetSavedHours()
        {
            var packed = Settings?.Extra2 ?? 0;
            if ((packed & SettingsPackedFlag) != SettingsPackedFlag) return DefaultHours;

            var hours = (packed & SettingsHoursMask) >> SettingsHoursShift;
            return hours <= 0 ? DefaultHours : ClampInt(hours, 1, 168);
        }

        /// <summary>
        /// Unknown or null keys map to 0, the All filter.
        /// </summary>
        private static int GetFilterCode(string filterKey)
        {
            switch (filterKey)
            {
                case "open":
                    return 1;
                case "mine":
                    return 2;
                case "accepted":
                    return 3;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Normal and any other type give code 0, the inverse of GetSavedContractType.
        /// </summary>
        private static int GetTypeCode(ContractType type)
        {
            switch (type)
            {
                case ContractType.Boss:
                    return 1;
                case ContractType.QuestAssist:
                    return 2;
                default:
                    return 0;
            }
        }

        private static int ParseIntOrDefault(string value, int defaultValue)
        {
            return int.TryParse(value, out var parsed) ? parsed : defaultValue;
        }

        /// <summary>
        /// Returns min below the range and max above it. Otherwise the value is returned unchanged.
        /// </summary>
        private static int ClampInt(int value, int min, int max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        /// <summary>
        /// Reads the monster, kill count and type for a suggestion. It fails with zeroed outputs
        /// when no monster is selected or the count is missing, not numeric or not positive. The
        /// key joins the three parts, for example "12:20:Normal" for monster 12, 20 kills and the
        /// Normal type.
        /// </summary>
        private bool TryGetSuggestionInputs(out int monsterIndex, out int requiredCount, out ContractType contractType, out string requestKey)
        {
            monsterIndex = 0;
            requiredCount = 0;
            contractType = ContractType.Normal;
            requestKey = string.Empty;

            if (!(_monsterCombo?.SelectedItem is int selectedMonsterIndex)) return false;
            if (!int.TryParse(_countBox?.TextBox?.Text, out var selectedKillCount)) return false;
            if (selectedKillCount <= 0) return false;

            monsterIndex = selectedMonsterIndex;
            requiredCount = selectedKillCount;
            contractType = _contractTypeCombo?.SelectedItem is ContractType selectedType ? selectedType : ContractType.Normal;
            requestKey = $"{monsterIndex}:{requiredCount}:{contractType}";
            return true;
        }

        /// <summary>
        /// Manual requests always send and report bad input in chat. Automatic requests stay silent
        /// on bad input and skip a key equal to the last automatic one, so picking the same
        /// monster, count and type again sends nothing. The key is recorded before the packet is
        /// queued.
        /// </summary>
        private void RequestSuggestedReward(bool manual)
        {
            if (!TryGetSuggestionInputs(out var monsterIndex, out var requiredCount, out var contractType, out var requestKey))
            {
                if (manual) GameScene.Game?.ReceiveChat("Select a monster and valid kill count first.", MessageType.System);
                return;
            }

            if (!manual && string.Equals(_lastAutoSuggestRequestKey, requestKey, StringComparison.Ordinal)) return;
            if (!manual) _lastAutoSuggestRequestKey = requestKey;

            CEnvir.Enqueue(new ContractBoardSuggestReward
            {
                MonsterIndex = monsterIndex,
                RequiredCount = requiredCount,
                ContractType = contractType,
            });
        }

        /// <summary>
        /// Fills the monster list only once, sorted by name and then index, without the entries
        /// that IsContractTargetMonster rejects, and selects the first. Later calls skip the fill
        /// but still refresh the info line.
        /// </summary>
        private void PopulateMonsterCombo()
        {
            if (_monsterCombo?.ListBox == null) return;

            if (!_monsterListInitialized)
            {
                var allMonsters = Globals.MonsterInfoList?.Binding
                    ?.Where(IsContractTargetMonster)
                    .OrderBy(m => m.MonsterName)
                    .ThenBy(m => m.Index)
                    .ToList() ?? new List<MonsterInfo>();

                DXListBoxItem firstItem = null;
                foreach (var monster in allMonsters)
                {
                    var item = new DXListBoxItem
                    {
                        Parent = _monsterCombo.ListBox,
                        Label = { Text = $"{monster.MonsterName} [{monster.Index}]" },
                        Item = monster.Index,
                    };

                    if (firstItem == null) firstItem = item;
                }

                _monsterListInitialized = true;
                if (firstItem != null) _monsterCombo.ListBox.SelectedItem = firstItem;
            }

            UpdateSelectedMonsterInfo();
        }

        /// <summary>
        /// While the Boss type is selected, the monster find box searches the boss combo instead,
        /// and the boss handler then sets the monster.
        /// </summary>
        private void SelectMatchingMonster(string search)
        {
            var isBossType = _contractTypeCombo?.SelectedItem is ContractType contractType && contractType == ContractType.Boss;
            var combo = isBossType ? _bossCombo : _monsterCombo;
            var item = combo == null ? null : FindBestMatchingComboItem(combo, search);
            if (item == null) return;

            if (isBossType) _bossCombo?.ListBox?.SelectItem(item.Item);
            else _monsterCombo?.ListBox?.SelectItem(item.Item);
        }

        /// <summary>
        /// Always searches the boss combo. The boss change handler then sets the monster and the
        /// type.
        /// </summary>
        private void SelectMatchingBoss(string search)
        {
            var item = FindBestMatchingComboItem(_bossCombo, search);
            if (item == null) return;
            _bossCombo?.ListBox?.SelectItem(item.Item);
        }

        /// <summary>
        /// Checks items in list order. The first label that starts with the trimmed search,
        /// ignoring case, or whose letters-and-digits form starts with the normalized search, is
        /// returned at once. Otherwise the first label containing the search wins, then the first
        /// normalized contains-match. Example: "red-dragon" fails the raw prefix test on "Red
        /// Dragon [12]", but "reddragon" is a prefix of "reddragon12". Blank searches return null.
        /// </summary>
        private static DXListBoxItem FindBestMatchingComboItem(DXComboBox combo, string search)
        {
            if (combo?.ListBox == null) return null;

            var rawSearch = search?.Trim() ?? string.Empty;
            if (rawSearch.Length == 0) return null;

            var normalizedSearch = NormalizeSearchText(rawSearch);
            DXListBoxItem containsMatch = null;
            DXListBoxItem normalizedMatch = null;
            foreach (var control in combo.ListBox.Controls)
            {
                if (!(control is DXListBoxItem item) || string.IsNullOrEmpty(item.Label?.Text)) continue;

                if (item.Label.Text.StartsWith(rawSearch, StringComparison.OrdinalIgnoreCase)) return item;

                var normalizedText = NormalizeSearchText(item.Label.Text);
                // A search with no letters or digits normalizes to empty and is left to the raw
                // tests, since an empty prefix would match every item.
                if (normalizedSearch.Length > 0 && normalizedText.StartsWith(normalizedSearch, StringComparison.Ordinal)) return item;

                if (containsMatch == null && item.Label.Text.IndexOf(rawSearch, StringComparison.OrdinalIgnoreCase) >= 0)
                    containsMatch = item;

                if (normalizedMatch == null && normalizedSearch.Length > 0 && normalizedText.Contains(normalizedSearch))
                    normalizedMatch = item;
            }

            return containsMatch ?? normalizedMatch;
        }

        private static string NormalizeSearchText(string value)
        {
            if (string.IsNullOrWhiteSpace(value)) return string.Empty;
            // Keeps only letters and digits, in lower case, so spaces, brackets and punctuation
            // are ignored: "Red Dragon [12]" becomes "reddragon12".
            return new string(value.Where(char.IsLetterOrDigit).Select(char.ToLowerInvariant).ToArray());
        }

        /// <summary>
        /// Fills the boss list only once with each boss that has a name, sorted by name and then
        /// index. Unlike the monster list, it applies no IsContractTargetMonster check.
        /// </summary>
        private void PopulateBossCombo()
        {
            if (_bossCombo?.ListBox == null || _bossListInitialized) return;

            var allBosses = Globals.MonsterInfoList?.Binding
                ?.Where(m => m != null && m.IsBoss && !string.IsNullOrEmpty(m.MonsterName))
                .OrderBy(m => m.MonsterName)
                .ThenBy(m => m.Index)
                .ToList() ?? new List<MonsterInfo>();

            DXListBoxItem firstItem = null;
            foreach (var monster in allBosses)
            {
                var bossItem = new DXListBoxItem
                {
                    Parent = _bossCombo.ListBox,
                    Label = { Text = monster.MonsterName },
                    Item = monster.Index,
                };

                if (firstItem == null) firstItem = bossItem;
            }

            _bossListInitialized = true;

            // Filling the list is no choice of the player's, so the type and monster stay as they
            // are.
            _syncingMonsterBossSelection = true;
            if (firstItem != null) _bossCombo.ListBox.SelectedItem = firstItem;
            _syncingMonsterBossSelection = false;
        }

        /// <summary>
        /// Moves the boss combo to the selected monster when that monster is a boss, and leaves it
        /// unchanged for other monsters. Skipped while a sync is already running.
        /// </summary>
        private void SyncBossSelectionFromMonster()
        {
            if (_syncingMonsterBossSelection || _bossCombo?.ListBox == null || !(_monsterCombo?.SelectedItem is int monsterIndex)) return;

            var selectedMonster = Globals.MonsterInfoList?.Binding?.FirstOrDefault(x => x.Index == monsterIndex);
            if (selectedMonster?.IsBoss != true) return;

            _syncingMonsterBossSelection = true;
            _bossCombo.ListBox.SelectItem(monsterIndex);
            _syncingMonsterBossSelection = false;
        }

        /// <summary>
        /// The Boss type disables the kill box and forces it to 1. Other types re-enable the box
        /// without restoring the earlier count. If Boss is chosen while the monster is not a boss,
        /// the monster switches to the selected boss.
        /// </summary>
        private void UpdateBossControlsForType()
        {
            if (_bossCombo == null || _contractTypeCombo == null) return;

            var boss = _contractTypeCombo.SelectedItem is ContractType contractType && contractType == ContractType.Boss;

            if (_countBox != null) _countBox.Enabled = !boss;
            if (boss && _countBox?.TextBox != null && _countBox.TextBox.Text != "1")
                _countBox.TextBox.Text = "1";

            if (!boss || (_monsterCombo?.SelectedItem is int monsterIndex && IsBossMonster(monsterIndex)))
                return;

            if (_bossCombo.SelectedItem is int bossIndex)
                _monsterCombo?.ListBox?.SelectItem(bossIndex);
        }

        /// <summary>
        /// False when the monster list is missing or holds no boss with that index.
        /// </summary>
        private static bool IsBossMonster(int monsterIndex)
        {
            return Globals.MonsterInfoList?.Binding?.Any(x => x != null && x.Index == monsterIndex && x.IsBoss) ?? false;
        }

        /// <summary>
        /// Shows the name, index and level of the selected monster, or "Selected: -" when nothing
        /// is selected or the index is not in the monster list.
        /// </summary>
        private void UpdateSelectedMonsterInfo()
        {
            if (_monsterInfoLabel == null) return;

            if (!(_monsterCombo?.SelectedItem is int monsterIndex))
            {
                _monsterInfoLabel.Text = "Selected: -";
                return;
            }

            var monsterInfo = Globals.MonsterInfoList?.Binding?.FirstOrDefault(x => x.Index == monsterIndex);
            if (monsterInfo == null)
            {
                _monsterInfoLabel.Text = "Selected: -";
                return;
            }

            _monsterInfoLabel.Text = $"Selected: {monsterInfo.MonsterName} [{monsterInfo.Index}] | Lv {monsterInfo.Level}";
        }

        /// <summary>
        /// Replaces the full list and re-filters it. The selection is dropped only when it now lies
        /// past the end, and a null list empties the board.
        /// </summary>
        public void UpdateContracts(List<ContractBoardEntry> entries)
        {
            _entries.Clear();
            if (entries != null) _entries.AddRange(entries);
            ApplyFilter();
            _scrollBar.MaxValue = Math.Max(0, _filteredEntries.Count);
            _scrollBar.Visible = true;
            _scrollBar.Enabled = _filteredEntries.Count > MaxVisibleRows;
            if (_selectedIndex >= _filteredEntries.Count) _selectedIndex = -1;
            RefreshRows();
        }

        /// <summary>
        /// Rebuilds the filtered list from _entries: open keeps entries with Open status, mine
        /// keeps this player's posts, and accepted keeps contracts this player took. Any other key
        /// keeps everything. The scroll range follows the new count, and scrolling is enabled only
        /// past nine entries.
        /// </summary>
        private void ApplyFilter()
        {
            _filteredEntries.Clear();
            var filter = _filterCombo?.SelectedItem as string ?? "all";
            IEnumerable<ContractBoardEntry> filtered = _entries;
            switch (filter)
            {
                case "open":
                    filtered = filtered.Where(x => x.Status == ContractStatus.Open);
                    break;
                case "mine":
                    filtered = filtered.Where(x => x.IsMine);
                    break;
                case "accepted":
                    filtered = filtered.Where(x => x.IsAcceptedByMe);
                    break;
            }
            _filteredEntries.AddRange(filtered);
            _scrollBar.MaxValue = Math.Max(0, _filteredEntries.Count);
            _scrollBar.Visible = true;
            _scrollBar.Enabled = _filteredEntries.Count > MaxVisibleRows;
        }

        /// <summary>
        /// Binds each of the nine rows to the entry at the scroll value plus the row's position.
        /// Rows past the end hide both their label and their button.
        /// </summary>
        private void RefreshRows()
        {
            var scrollValue = _scrollBar?.Value ?? 0;
            for (var i = 0; i < MaxVisibleRows; i++)
            {
                var index = scrollValue + i;
                if (index >= _filteredEntries.Count)
                {
                    _rows[i].Visible = false;
                    _acceptButtons[i].Visible = false;
                    continue;
                }

                var entry = _filteredEntries[index];
                _rows[i].Visible = true;
                _rows[i].ForeColour = GetRowColour(entry, index == _selectedIndex);
                // Produces text such as "[7] [B] Dragon  0/1 | 50,000g | Open (My Post) | Post:…
                // (H3·P1)".
                _rows[i].Text =
                    $"[{entry.ContractIndex}] {GetContractTypeTag(entry.ContractType)} {entry.MonsterName}  " +
                    $"{entry.Progress}/{entry.RequiredCount} | " +
                    $"{entry.RewardGold:N0}g | {entry.Status}{GetOwnerTag(entry)} | " +
                    FormatParticipants(entry);

                // Only an open entry with CanAccept gets an enabled Accept button. The others show
                // a disabled View.
                var accept = entry.CanAccept && entry.Status == ContractStatus.Open;
                _acceptButtons[i].Visible = true;
                _acceptButtons[i].Enabled = accept;
                _acceptButtons[i].Label.Text = accept ? "Accept" : "View";
            }

            // Delete follows the selected entry's CanDelete flag and is disabled when nothing is
            // selected.
            if (_selectedIndex >= 0 && _selectedIndex < _filteredEntries.Count) _deleteButton.Enabled = _filteredEntries[_selectedIndex].CanDelete;
            else _deleteButton.Enabled = false;
            // Example: 12 entries with the scroll bar at 5 show min(9, 7) = 7 rows, so the label
            // reads 7/12. The outer Max keeps the count from going negative.
            var visibleCount = Math.Max(0, Math.Min(MaxVisibleRows, _filteredEntries.Count - scrollValue));
            _listCountLabel.Text = $"{visibleCount}/{_filteredEntries.Count}";
        }

        /// <summary>
        /// The selection colour overrides the status colour.
        /// </summary>
        private static Color GetRowColour(ContractBoardEntry entry, bool isSelected)
        {
            if (isSelected) return Color.Gold;
            switch (entry.Status)
            {
                case ContractStatus.Open:
                    return Color.LightGreen;
                case ContractStatus.Accepted:
                    return Color.Khaki;
                default:
                    return Color.LightGray;
            }
        }

        /// <summary>
        /// An own post takes precedence over a contract accepted by this player.
        /// </summary>
        private static string GetOwnerTag(ContractBoardEntry entry)
        {
            if (entry.IsMine) return " (My Post)";
            if (entry.IsAcceptedByMe) return " (Mine)";
            return string.Empty;
        }

        private static string GetContractTypeTag(ContractType type)
        {
            switch (type)
            {
                case ContractType.Boss:
                    return "[B]";
                case ContractType.QuestAssist:
                    return "[Q]";
                default:
                    return "[N]";
            }
        }

        /// <summary>
        /// The U part appears only when it is positive: (3, 1, 0) gives H3·P1, and (3, 1, 2) gives
        /// H3·P1·U2.
        /// </summary>
        private static string FormatTrustCounts(int hunterCompletions, int posterCompletions, int unfilledExpired)
        {
            if (unfilledExpired > 0)
                return $"H{hunterCompletions}·P{posterCompletions}·U{unfilledExpired}";
            return $"H{hunterCompletions}·P{posterCompletions}";
        }

        /// <summary>
        /// Always shows the poster with trust counts, and adds the taker only when an accepter name
        /// is present. The taker's unfilled count is passed as 0, so the taker never shows a U
        /// part.
        /// </summary>
        private static string FormatParticipants(ContractBoardEntry entry)
        {
            var poster = $"Post:{entry.PosterName} ({FormatTrustCounts(entry.PosterHunterCompletions, entry.PosterPosterCompletions, entry.PosterUnfilledExpired)})";
            if (string.IsNullOrWhiteSpace(entry.AccepterName)) return poster;
            var hunter = $"Take:{entry.AccepterName} ({FormatTrustCounts(entry.AccepterHunterCompletions, entry.AccepterPosterCompletions, 0)})";
            return $"{poster} | {hunter}";
        }

        /// <summary>
        /// Rejects null or unnamed entries, and names that start with "[S]" in any case once
        /// leading spaces are trimmed.
        /// </summary>
        private static bool IsContractTargetMonster(MonsterInfo monster)
        {
            if (monster == null || string.IsNullOrWhiteSpace(monster.MonsterName)) return false;
            return !monster.MonsterName.TrimStart().StartsWith("[S]", StringComparison.OrdinalIgnoreCase);
        }
    }
}

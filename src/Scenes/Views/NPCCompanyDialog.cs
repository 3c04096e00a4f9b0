/*
 * Builds a fixed, unmovable quartermaster window with four tabs: grand company and beast tribe
 * status, a quests hint, a company rewards list and a beast tribe rewards list. Data arrives from
 * outside through SetBeastTribeStatus, SetRewards and SetBeastTribeRewards. Requests for that data
 * are queued with CEnvir.Enqueue when the dialog is shown or a tab is selected. Each rewards
 * setter discards its old row controls, builds one row per entry and lays the rows out from its
 * scroll bar's current value. Buy and join buttons only queue packets, after a few checks against
 * the local user's seals and rank.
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
    /// Cached server data (the two entry lists and _beastTribeStatus) is kept alongside the row
    /// controls built from it. The entry lists also act as "already fetched" markers for the
    /// tab-change requests.
    /// </summary>
    public sealed class NPCCompanyDialog : DXWindow
    {
        private DXTabControl TabControl;
        private DXTab InfoTab, QuestsTab, RewardsTab, BeastTribeRewardsTab;
        private DXLabel CompanyNameLabel, RankLabel, SealsLabel;
        private DXLabel BeastTribeLabel, BeastTribeRankLabel, BeastTribeRepLabel, BeastTribeDailyLabel;
        private DXLabel InfoFlavorLabel;
        private DXLabel QuestsHintLabel;
        private DXVScrollBar RewardsScrollBar, BeastTribeRewardsScrollBar;
        /// <summary>
        /// Holds one row per entry of _rewardEntries, in the same order. SetRewards disposes and
        /// rebuilds it on every call.
        /// </summary>
        private List<CompanyRewardRow> RewardRows = new List<CompanyRewardRow>();
        private List<BeastTribeRewardRow> BeastTribeRewardRows = new List<BeastTribeRewardRow>();
        /// <summary>
        /// Serves as both the row pitch and the scroll unit. Rows are drawn 50 px tall, leaving a 2
        /// px gap, and the scroll range is the entry count times 52.
        /// </summary>
        private const int RewardRowHeight = 52;
        /// <summary>
        /// An empty list means either nothing has been fetched yet or the server sent no entries.
        /// In both cases, selecting the tab sends a new request.
        /// </summary>
        private List<CompanyRewardEntry> _rewardEntries = new List<CompanyRewardEntry>();
        private List<BeastTribeRewardEntry> _beastTribeRewardEntries = new List<BeastTribeRewardEntry>();
        /// <summary>
        /// Stays null until the first status arrives. RefreshInfo treats null as having no tribe.
        /// </summary>
        private BeastTribeStatus _beastTribeStatus;
        /// <summary>
        /// Holds one join button per tribe, filled by CreateTribeButtons. RefreshInfo toggles their
        /// visibility as a group.
        /// </summary>
        private readonly Dictionary<BeastTribe, DXButton> _tribeButtons = new Dictionary<BeastTribe, DXButton>();

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public NPCCompanyDialog()
        {
            TitleLabel.Text = "Grand Company";
            HasFooter = false;
            Movable = false;
            // The client size must be set before the tab control is created, because the tab
            // control copies ClientArea's location and size once, at construction.
            SetClientSize(new Size(280, 340));
            Location = new Point(0, 0);

            TabControl = new DXTabControl
            {
                Parent = this,
                Location = ClientArea.Location,
                Size = ClientArea.Size,
            };

            InfoTab = new DXTab { Parent = TabControl, Border = true, TabButton = { Label = { Text = "Info" } } };
            CompanyNameLabel = new DXLabel { Parent = InfoTab, Location = new Point(10, 8), ForeColour = Color.FromArgb(198, 166, 99), Outline = true };
            RankLabel = new DXLabel { Parent = InfoTab, Location = new Point(10, 28), ForeColour = Color.White };
            SealsLabel = new DXLabel { Parent = InfoTab, Location = new Point(10, 48), ForeColour = Color.White };
            BeastTribeLabel = new DXLabel { Parent = InfoTab, Location = new Point(10, 68), ForeColour = Color.White };
            BeastTribeRankLabel = new DXLabel { Parent = InfoTab, Location = new Point(10, 88), ForeColour = Color.White };
            BeastTribeRepLabel = new DXLabel { Parent = InfoTab, Location = new Point(10, 108), ForeColour = Color.White };
            BeastTribeDailyLabel = new DXLabel { Parent = InfoTab, Location = new Point(10, 128), ForeColour = Color.White };
            InfoFlavorLabel = new DXLabel
            {
                Parent = InfoTab,
                Location = new Point(10, 156),
                Size = new Size(InfoTab.Size.Width - 20, 120),
                ForeColour = Color.White,
                DrawFormat = TextFormatFlags.WordBreak
            };
            InfoFlavorLabel.Text =
                "Earn company seals by completing company quests and daily turn-ins. \n\n Spend them here on rewards. Higher ranks unlock more items.";

            QuestsTab = new DXTab { Parent = TabControl, Border = true, TabButton = { Label = { Text = "Quests" } } };
            QuestsHintLabel = new DXLabel
            {
                Parent = QuestsTab,
                Location = new Point(10, 10),
                Size = new Size(260, 120),
                ForeColour = Color.White,
                DrawFormat = TextFormatFlags.WordBreak,
                Text =
                    "Company quests are shown in the separate \"Quests\" window\n\n" +
                    " that opens beside this dialog when you talk to this quartermaster.",
            };

            RewardsTab = new DXTab { Parent = TabControl, Border = true, TabButton = { Label = { Text = "Rewards" } } };
            // The bar sits 16 px in from the right edge. Rows are the tab width minus 20, so they
            // end before the bar.
            RewardsScrollBar = new DXVScrollBar
            {
                Parent = RewardsTab,
                Size = new Size(14, RewardsTab.Size.Height - 4),
                Location = new Point(RewardsTab.Size.Width - 16, 2),
            };
            // Moving the bar re-positions every row. Wheel events on the empty tab area are
            // forwarded to the bar. Each row also forwards its own wheel events when it is created
            // in SetRewards, so scrolling works with the cursor over a row.
            RewardsScrollBar.ValueChanged += (o, e) => UpdateRewardLocations();
            RewardsTab.MouseWheel += RewardsScrollBar.DoMouseWheel;

            BeastTribeRewardsTab = new DXTab { Parent = TabControl, Border = true, TabButton = { Label = { Text = "BT Rewards" } } };
            BeastTribeRewardsScrollBar = new DXVScrollBar
            {
                Parent = BeastTribeRewardsTab,
                Size = new Size(14, BeastTribeRewardsTab.Size.Height - 4),
                Location = new Point(BeastTribeRewardsTab.Size.Width - 16, 2),
            };
            BeastTribeRewardsScrollBar.ValueChanged += (o, e) => UpdateBeastTribeRewardLocations();
            BeastTribeRewardsTab.MouseWheel += BeastTribeRewardsScrollBar.DoMouseWheel;

            // Rewards are loaded lazily: a request goes out only when the tab is opened and its
            // cached list is empty. The Info tab is rebuilt from the user's current values every
            // time it is selected.
            TabControl.SelectedTabChanged += (o, e) =>
            {
                if (TabControl.SelectedTab == RewardsTab && _rewardEntries.Count == 0)
                    CEnvir.Enqueue(new RequestCompanyRewards());
                if (TabControl.SelectedTab == BeastTribeRewardsTab && _beastTribeRewardEntries.Count == 0)
                    CEnvir.Enqueue(new RequestBeastTribeRewards());
                if (TabControl.SelectedTab == InfoTab)
                    RefreshInfo();
            };

            // The join buttons start hidden; RefreshInfo reveals them when no tribe is set.
            CreateTribeButtons();
        }

        /// <summary>
        /// Fills the Info labels immediately from the last known data, then asks for fresh tribe
        /// status. The reply comes back through SetBeastTribeStatus, which refreshes the labels
        /// again. Unlike the tab-change handler, the rewards requests here ignore the cache, so
        /// reopening the dialog on a rewards tab always re-fetches that list.
        /// </summary>
        public void Show()
        {
            Visible = true;
            RefreshInfo();
            CEnvir.Enqueue(new RequestBeastTribeStatus());
            if (TabControl.SelectedTab == RewardsTab)
                CEnvir.Enqueue(new RequestCompanyRewards());
            if (TabControl.SelectedTab == BeastTribeRewardsTab)
                CEnvir.Enqueue(new RequestBeastTribeRewards());
        }

        private void RefreshInfo()
        {
            // With no game scene or no user, nothing is read and the labels keep their previous
            // text.
            if (GameScene.Game?.User == null) return;

            GrandCompany company = GameScene.Game.User.GrandCompany;
            // Enum names are turned into display text. For example, a value named XOfTheY becomes
            // "X of the Y".
            CompanyNameLabel.Text = company == GrandCompany.None
                ? "None"
                : company.ToString().Replace("OfThe", " of the ");
            RankLabel.Text = "Rank: " + GameScene.Game.User.CompanyRank;
            SealsLabel.Text = "Company Seals: " + GameScene.Game.User.Company.ToString("N0");

            // Beast tribe status shows underneath the grand company one. It is hidden, along
            // with the tribe rewards tab, until the character has joined a tribe.
            BeastTribe tribe = _beastTribeStatus?.Tribe ?? BeastTribe.None;
            // With no status received yet, every field falls back to a default. The tribe becomes
            // None, which hides the tribe labels, and the daily limit shown falls back to 3.
            BeastTribeRank tribeRank = _beastTribeStatus?.Rank ?? BeastTribeRank.None;
            long tribeRep = _beastTribeStatus?.Reputation ?? 0;
            int dailyCompleted = _beastTribeStatus?.DailyCompleted ?? 0;
            int dailyLimit = _beastTribeStatus?.DailyLimit ?? 3;

            bool hasTribe = tribe != BeastTribe.None;
            BeastTribeLabel.Visible = hasTribe;
            BeastTribeRankLabel.Visible = hasTribe;
            BeastTribeRepLabel.Visible = hasTribe;
            BeastTribeDailyLabel.Visible = hasTribe;
            if (hasTribe)
            {
                BeastTribeLabel.Text = "Beast Tribe: " + tribe;
                BeastTribeRankLabel.Text = "Tribe Rank: " + tribeRank;
                BeastTribeRepLabel.Text = "Tribe Rep: " + tribeRep.ToString("N0");
                BeastTribeDailyLabel.Text = $"Daily Quests: {dailyCompleted}/{dailyLimit}";
            }
            // Hiding the tab button also hides access to the tribe rewards tab.
            if (BeastTribeRewardsTab.TabButton != null)
                BeastTribeRewardsTab.TabButton.Visible = hasTribe;
            // If the tribe is gone or unknown while its rewards tab is open, the Info tab is
            // selected instead, so a hidden tab is not left on screen.
            if (!hasTribe && TabControl.SelectedTab == BeastTribeRewardsTab)
                TabControl.SelectedTab = InfoTab;
            // The join buttons and the tribe labels are shown in opposite cases: the buttons
            // appear only while the character has no tribe.
            foreach (KeyValuePair<BeastTribe, DXButton> pair in _tribeButtons)
                pair.Value.Visible = !hasTribe;
        }

        /// <summary>
        /// The status is always stored, but the labels are redrawn only while the dialog is
        /// visible. A hidden dialog picks up the stored status on its next Show, because Show calls
        /// RefreshInfo.
        /// </summary>
        public void SetBeastTribeStatus(BeastTribeStatus status)
        {
            _beastTribeStatus = status;
            if (Visible) RefreshInfo();
        }

        /// <summary>
        /// A null argument becomes an empty list, so the next time the tab is selected the list is
        /// requested again. The entries are stored and old rows disposed even when the tab itself
        /// has already been disposed; only the creation of new rows is skipped.
        /// </summary>
        public void SetBeastTribeRewards(List<BeastTribeRewardEntry> entries)
        {
            _beastTribeRewardEntries = entries ?? new List<BeastTribeRewardEntry>();

            foreach (BeastTribeRewardRow row in BeastTribeRewardRows)
                row.Dispose();
            BeastTribeRewardRows.Clear();

            if (BeastTribeRewardsTab.IsDisposed) return;

            for (int i = 0; i < _beastTribeRewardEntries.Count; i++)
            {
                // The index passed in is the entry's position in the list. Vertical placement is
                // left to UpdateBeastTribeRewardLocations.
                BeastTribeRewardRow row = new BeastTribeRewardRow(BeastTribeRewardsTab, _beastTribeRewardEntries[i], i);
                row.MouseWheel += BeastTribeRewardsScrollBar.DoMouseWheel;
                BeastTribeRewardRows.Add(row);
            }

            // Sets the scroll range. For example, 5 entries give a MaxValue of 260, and
            // VisibleSize is the tab's full height.
            BeastTribeRewardsScrollBar.MaxValue = Math.Max(0, _beastTribeRewardEntries.Count * RewardRowHeight);
            BeastTribeRewardsScrollBar.VisibleSize = BeastTribeRewardsTab.Size.Height;
            UpdateBeastTribeRewardLocations();
        }

        /// <summary>
        /// Follows the same steps as SetBeastTribeRewards, applied to the company rewards tab, list
        /// and scroll bar.
        /// </summary>
        public void SetRewards(List<CompanyRewardEntry> entries)
        {
            _rewardEntries = entries ?? new List<CompanyRewardEntry>();

            foreach (CompanyRewardRow row in RewardRows)
                row.Dispose();
            RewardRows.Clear();

            if (RewardsTab.IsDisposed) return;

            for (int i = 0; i < _rewardEntries.Count; i++)
            {
                CompanyRewardRow row = new CompanyRewardRow(RewardsTab, _rewardEntries[i], i);
                row.MouseWheel += RewardsScrollBar.DoMouseWheel;
                RewardRows.Add(row);
            }

            // Sets the scroll range. For example, 5 entries give a MaxValue of 260, and
            // VisibleSize is the tab's full height.
            RewardsScrollBar.MaxValue = Math.Max(0, _rewardEntries.Count * RewardRowHeight);
            RewardsScrollBar.VisibleSize = RewardsTab.Size.Height;
            UpdateRewardLocations();
        }

        /// <summary>
        /// Stacks the rows from a 2 px top margin, shifted up by the scroll value. A row is hidden
        /// only when it lies wholly above the tab or starts below its bottom. For example, with
        /// Value 60 the first row's y is -58, and -58 + 52 = -6, which is not above 0, so that row
        /// is hidden. The second row's y is -6, so it stays visible even though it is partly
        /// clipped.
        /// </summary>
        private void UpdateRewardLocations()
        {
            int y = 2 - RewardsScrollBar.Value;
            foreach (CompanyRewardRow row in RewardRows)
            {
                row.Location = new Point(2, y);
                row.Visible = y + RewardRowHeight > 0 && y < RewardsTab.Size.Height;
                y += RewardRowHeight;
            }
        }

        /// <summary>
        /// Applies the same layout rules as UpdateRewardLocations to the beast tribe rows, their
        /// tab and their scroll bar.
        /// </summary>
        private void UpdateBeastTribeRewardLocations()
        {
            int y = 2 - BeastTribeRewardsScrollBar.Value;
            foreach (BeastTribeRewardRow row in BeastTribeRewardRows)
            {
                row.Location = new Point(2, y);
                row.Visible = y + RewardRowHeight > 0 && y < BeastTribeRewardsTab.Size.Height;
                y += RewardRowHeight;
            }
        }

        /// <summary>
        /// Lays the five buttons out in columns that start at y 212 and step down by 24. Once y
        /// passes 280, the next button starts a new column 124 px to the right. Traced through:
        /// three buttons go at x 10 (y 212, 236, 260), then y becomes 284, so the last two go at x
        /// 134 (y 212, 236).
        /// </summary>
        private void CreateTribeButtons()
        {
            int x = 10;
            int y = 212;
            BeastTribe[] tribes = { BeastTribe.Curaic, BeastTribe.Aurean, BeastTribe.Firetech, BeastTribe.Watertech, BeastTribe.Wood };
            foreach (BeastTribe tribe in tribes)
            {
                DXButton button = new DXButton
                {
                    Parent = InfoTab,
                    Location = new Point(x, y),
                    Size = new Size(120, 22),
                    ButtonType = ButtonType.SmallButton,
                    Visible = false,
                    Label = { Text = $"Join {tribe}" },
                };
                // Each click handler captures its own tribe value and sends that tribe in the
                // SetBeastTribe packet.
                BeastTribe selectedTribe = tribe;
                button.MouseClick += (o, e) => CEnvir.Enqueue(new SetBeastTribe { Tribe = selectedTribe });
                // Since the keys come from the array of distinct tribes above, each tribe gets
                // exactly one entry.
                _tribeButtons[selectedTribe] = button;
                y += 24;
                if (y > 280)
                {
                    y = 212;
                    x += 124;
                }
            }
        }

        /// <summary>
        /// Shows one company reward: an item cell, the item's name and count, the required rank,
        /// the seal cost and a Buy button. The row is built once and never updated; SetRewards
        /// replaces it wholesale.
        /// </summary>
        private sealed class CompanyRewardRow : DXControl
        {
            private readonly CompanyRewardEntry _entry;
            private readonly int _index;
            private readonly DXItemCell _cell;
            private readonly DXLabel _nameLabel;
            private readonly DXLabel _rankLabel;
            private readonly DXLabel _costLabel;
            private readonly DXLabel _qtyLabel;
            private readonly DXButton _buyButton;

            public CompanyRewardRow(DXControl parent, CompanyRewardEntry entry, int index)
            {
                Parent = parent;
                // Width is the parent's width minus 20, leaving room for the scroll bar. Height is
                // RewardRowHeight minus 2, leaving the gap between rows.
                Size = new Size(parent.Size.Width - 20, RewardRowHeight - 2);
                _entry = entry;
                _index = index;
                Border = true;
                BorderColour = Color.Gray;

                // The item is looked up by index in the global item list. If the list is absent or
                // has no match, info is null: the cell stays empty and the name shows "?".
                ItemInfo info = Globals.ItemInfoList?.Binding?.FirstOrDefault(x => x.Index == entry.ItemIndex);
                // The cell gets a private one-slot grid so it has a slot 0 to display from.
                // ReadOnly keeps it as display only.
                _cell = new DXItemCell
                {
                    Parent = this,
                    Location = new Point(2, 2),
                    Size = new Size(40, 40),
                    ReadOnly = true,
                    GridType = GridType.None,
                    ItemGrid = new ClientUserItem[1],
                    Slot = 0,
                };
                if (info != null)
                {
                    _cell.Item = new ClientUserItem(info, entry.ItemCount);
                    _cell.ShowCountLabel = true;
                }

                _nameLabel = new DXLabel
                {
                    Parent = this,
                    Location = new Point(48, 2),
                    AutoSize = false,
                    Size = new Size(120, 16),
                    Text = info?.ItemName ?? "?",
                };
                _qtyLabel = new DXLabel
                {
                    Parent = this,
                    Location = new Point(168, 2),
                    AutoSize = false,
                    Size = new Size(40, 16),
                    Text = "x" + entry.ItemCount,
                    ForeColour = Color.LightGray,
                };
                _rankLabel = new DXLabel
                {
                    Parent = this,
                    Location = new Point(48, 18),
                    Text = "Rank: " + entry.RequiredRank,
                    ForeColour = Color.FromArgb(180, 180, 180),
                };
                _costLabel = new DXLabel
                {
                    Parent = this,
                    Location = new Point(48, 34),
                    Text = entry.CostSeals + " seals",
                    ForeColour = Color.Gold,
                };

                _buyButton = new DXButton
                {
                    Parent = this,
                    Location = new Point(Size.Width - 52, 10),
                    Size = new Size(48, 22),
                    ButtonType = ButtonType.SmallButton,
                    Label = { Text = "Buy" },
                };
                // Checks are made against the local user before anything is sent. On failure, the
                // reason is printed to chat and nothing is queued. On success, the packet carries
                // the entry's own Index, not the row's position in the list.
                _buyButton.MouseClick += (o, e) =>
                {
                    if (GameScene.Game?.User == null) return;

                    // Seals are checked before rank, so a player short of both sees only the seals
                    // message.
                    if (GameScene.Game.User.Company < _entry.CostSeals)
                    {
                        GameScene.Game.ReceiveChat("Not enough company seals.", MessageType.System);
                        return;
                    }
                    if (GameScene.Game.User.CompanyRank < _entry.RequiredRank)
                    {
                        GameScene.Game.ReceiveChat("Rank too low.", MessageType.System);
                        return;
                    }

                    CEnvir.Enqueue(new CompanyRewardPurchase { Index = _entry.Index });
                };
            }
        }

        /// <summary>
        /// Uses the same layout as CompanyRewardRow, but its labels and button are not kept in
        /// fields, since nothing in this row touches them after construction.
        /// </summary>
        private sealed class BeastTribeRewardRow : DXControl
        {
            private readonly BeastTribeRewardEntry _entry;
            private readonly DXItemCell _cell;

            public BeastTribeRewardRow(DXControl parent, BeastTribeRewardEntry entry, int index)
            {
                Parent = parent;
                // Uses the same sizing as the company row: room is left for the scroll bar, plus a
                // 2 px gap below.
                Size = new Size(parent.Size.Width - 20, RewardRowHeight - 2);
                _entry = entry;
                Border = true;
                BorderColour = Color.Gray;

                // As with company rows, a missing item leaves the cell empty and the name shown as
                // "?".
                ItemInfo info = Globals.ItemInfoList?.Binding?.FirstOrDefault(x => x.Index == entry.ItemIndex);
                _cell = new DXItemCell
                {
                    Parent = this,
                    Location = new Point(2, 2),
                    Size = new Size(40, 40),
                    ReadOnly = true,
                    GridType = GridType.None,
                    ItemGrid = new ClientUserItem[1],
                    Slot = 0,
                };
                if (info != null)
                {
                    _cell.Item = new ClientUserItem(info, entry.ItemCount);
                    _cell.ShowCountLabel = true;
                }

                new DXLabel
                {
                    Parent = this,
                    Location = new Point(48, 2),
                    AutoSize = false,
                    Size = new Size(120, 16),
                    Text = info?.ItemName ?? "?",
                };
                new DXLabel
                {
                    Parent = this,
                    Location = new Point(168, 2),
                    AutoSize = false,
                    Size = new Size(40, 16),
                    Text = "x" + entry.ItemCount,
                    ForeColour = Color.LightGray,
                };
                new DXLabel
                {
                    Parent = this,
                    Location = new Point(48, 18),
                    Text = "Rank: " + entry.RequiredRank,
                    ForeColour = Color.FromArgb(180, 180, 180),
                };
                new DXLabel
                {
                    Parent = this,
                    Location = new Point(48, 34),
                    Text = entry.CostSeals + " seals",
                    ForeColour = Color.Gold,
                };

                DXButton button = new DXButton
                {
                    Parent = this,
                    Location = new Point(Size.Width - 52, 10),
                    Size = new Size(48, 22),
                    ButtonType = ButtonType.SmallButton,
                    Label = { Text = "Buy" },
                };
                // The entry's cost is compared only against the user's company seal balance
                // (User.Company); rank is not checked here. On success, a BeastTribeRewardPurchase
                // carrying the entry's Index is queued.
                button.MouseClick += (o, e) =>
                {
                    if (GameScene.Game?.User == null) return;
                    if (GameScene.Game.User.Company < _entry.CostSeals)
                    {
                        GameScene.Game.ReceiveChat("Not enough company seals.", MessageType.System);
                        return;
                    }
                    CEnvir.Enqueue(new BeastTribeRewardPurchase { Index = _entry.Index });
                };
            }
        }
    }
}

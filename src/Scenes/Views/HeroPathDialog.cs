/*
 * Builds and drives a window for an event: a quest list, a completion-reward track, a rewards list
 * on a hidden tab and a shop grid. Showing the window enqueues an info request. UpdateInfo then
 * swaps in a new data snapshot and redraws every section from it. Rows and cells are built once in
 * fixed arrays and reused; scrolling only changes which entry each slot shows. Claim and buy
 * clicks only enqueue packets, so the display changes only when another UpdateInfo call arrives.
 */
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using Library.Network.ServerPackets;
using Library.SystemModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Font = System.Drawing.Font;
using FontStyle = System.Drawing.FontStyle;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;

namespace Client.Scenes.Views
{
    public sealed class HeroPathDialog : DXWindow
    {
        public DXLabel TitleInfoLabel, EventTypeLabel, CoinLabel, CompletedLabel;
        public DXTabControl Tabs;
        public DXTab QuestTab, MilestoneTab, ShopTab;
        public DXControl MilestoneBar, ProgressTrack, ProgressFill;
        public DXButton ClaimAllButton;
        public DXVScrollBar QuestScrollBar, MilestoneScrollBar;
        public HeroPathQuestRow[] QuestRows;
        public HeroPathMilestoneRow[] MilestoneRows;
        public HeroPathShopCell[] ShopCells;
        /// <summary>
        /// Set while RefreshQuests runs. Changing the scroll bar inside the refresh raises
        /// ValueChanged, which calls RefreshQuests again, and this flag stops that nested call.
        /// </summary>
        private bool _refreshingQuests;

        /// <summary>
        /// Holds the latest snapshot from UpdateInfo. Its defaults match the fallbacks UpdateInfo
        /// uses, so the refresh methods have non-null lists before any packet arrives.
        /// </summary>
        private class HeroPathInfoPacketData
        {
            public string EventName = "Hero's Path", Description = "Always-on Event";
            public int Coins, CompletedCount;
            public List<ClientHeroPathQuest> Quests = new List<ClientHeroPathQuest>();
            public List<ClientHeroPathMilestone> Milestones = new List<ClientHeroPathMilestone>();
            public List<ClientHeroPathShopItem> Shop = new List<ClientHeroPathShopItem>();
        }

        private HeroPathInfoPacketData Data = new HeroPathInfoPacketData();
        /// <summary>
        /// Starting value only. The constructor recomputes it from the quest tab height, and each
        /// RefreshQuests call recomputes it again.
        /// </summary>
        private int VisibleQuestRows = 6;
        private int QuestStartY;

        /// <summary>
        /// Sizes of the pooled row arrays, not limits on the data. Longer lists are reached by
        /// scrolling through these slots.
        /// </summary>
        private const int MaxQuestRows = 12;
        private const int QuestRowHeight = 52;
        private const int MaxMilestoneRows = 6;
        private const int MilestoneRowHeight = 52;

        public override WindowType Type => WindowType.HeroPathBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public HeroPathDialog()
        {
            TitleLabel.Text = "Event";
            SetClientSize(new Size(720, 490));
            Movable = true;

            TitleInfoLabel = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 16, ClientArea.Y + 8), ForeColour = Color.Gold, Font = new Font(Config.FontName, 14F, FontStyle.Bold), Text = "Hero's Path", IsControl = false };
            EventTypeLabel = new DXLabel { Parent = this, Location = new Point(ClientArea.Right - 170, ClientArea.Y + 12), ForeColour = Color.LightGray, Text = "Always-on Event", IsControl = false };
            CoinLabel = new DXLabel { Parent = this, Location = new Point(ClientArea.Right - 170, ClientArea.Y + 32), ForeColour = Color.Gold, Text = "0 Hero Coins", IsControl = false };

            Tabs = new DXTabControl { Parent = this, Location = new Point(ClientArea.X + 10, ClientArea.Y + 55), Size = new Size(ClientArea.Width - 20, ClientArea.Height - 65) };

            QuestTab = new DXTab { Parent = Tabs, TabButton = { Label = { Text = "Quests" } }, Size = new Size(ClientArea.Width - 20, ClientArea.Height - 95), Border = true };
            ShopTab = new DXTab { Parent = Tabs, TabButton = { Label = { Text = "Shop" } }, Size = new Size(ClientArea.Width - 20, ClientArea.Height - 95), Border = true };
            MilestoneTab = new DXTab { Parent = Tabs, TabButton = { Label = { Text = "Rewards" } }, Size = new Size(ClientArea.Width - 20, ClientArea.Height - 95), Border = true };
            // The rewards tab is hidden along with its tab button. UpdateInfo still fills its rows
            // and Claim All button, so they hold current data if the tab is shown.
            MilestoneTab.TabButton.Visible = false;
            MilestoneTab.Visible = false;

            CompletedLabel = new DXLabel { Parent = QuestTab, Location = new Point(12, 8), ForeColour = Color.White, Text = "Completions: 0 / 64", IsControl = false };
            new DXLabel { Parent = QuestTab, Location = new Point(12, 28), ForeColour = Color.Gold, Text = "Completion Rewards", IsControl = false };

            MilestoneBar = new DXControl
            {
                Parent = QuestTab,
                Location = new Point(12, 48),
                Size = new Size(640, 72),
                Border = true,
                BorderColour = Color.FromArgb(90, 70, 40),
                BackColour = Color.FromArgb(25, 20, 12)
            };
            ProgressTrack = new DXControl
            {
                Parent = MilestoneBar,
                Location = new Point(18, 16),
                Size = new Size(604, 8),
                BackColour = Color.FromArgb(50, 40, 22),
                Border = true,
                BorderColour = Color.FromArgb(90, 70, 40)
            };
            ProgressFill = new DXControl
            {
                Parent = ProgressTrack,
                Location = new Point(0, 0),
                Size = new Size(0, 8),
                BackColour = Color.FromArgb(210, 160, 50)
            };

            // Quest rows start below the completion-reward bar, which spans y 48 to 120 in the
            // tab.
            QuestStartY = 128;
            // Row count is the tab height below QuestStartY, less an 8 pixel margin, divided by
            // the row height and clamped to 1..MaxQuestRows. For example, a 470 pixel tab leaves
            // 334 pixels, and 334 / 52 gives 6 rows.
            int availableQuestHeight = Math.Max(QuestRowHeight, QuestTab.Size.Height - QuestStartY - 8);
            VisibleQuestRows = Math.Max(1, Math.Min(MaxQuestRows, availableQuestHeight / QuestRowHeight));

            // Change and VisibleSize count rows, not pixels, so one wheel step or arrow click
            // moves the list by one quest.
            QuestScrollBar = new DXVScrollBar { Parent = QuestTab, Location = new Point(QuestTab.Size.Width - 18, QuestStartY), Size = new Size(14, VisibleQuestRows * QuestRowHeight), Change = 1, VisibleSize = VisibleQuestRows };
            QuestScrollBar.ValueChanged += (o, e) => RefreshQuests();
            QuestTab.MouseWheel += QuestScrollBar.DoMouseWheel;

            // All twelve rows are created even when fewer fit. RefreshQuests hides every slot at
            // or past VisibleQuestRows.
            QuestRows = new HeroPathQuestRow[MaxQuestRows];
            for (int i = 0; i < MaxQuestRows; i++)
            {
                QuestRows[i] = new HeroPathQuestRow
                {
                    Parent = QuestTab,
                    Location = new Point(12, QuestStartY + i * QuestRowHeight),
                    Size = new Size(QuestTab.Size.Width - 36, QuestRowHeight - 4)
                };
                QuestRows[i].MouseWheel += QuestScrollBar.DoMouseWheel;
            }

            new DXLabel { Parent = MilestoneTab, Location = new Point(12, 10), ForeColour = Color.Gold, Font = new Font(Config.FontName, 11F, FontStyle.Bold), Text = "Completion Rewards", IsControl = false };
            new DXLabel { Parent = MilestoneTab, Location = new Point(12, 32), ForeColour = Color.LightGray, Text = "Finish Hero's Path quests to fill the 10 / 20 / 30 / 40 / 50 / 64 track. Spend Hero Coins in the Shop to unlock items.", IsControl = false };
            ClaimAllButton = new DXButton { Parent = MilestoneTab, Location = new Point(520, 12), Size = new Size(140, 24), ButtonType = ButtonType.SmallButton, Label = { Text = "Claim All" } };
            // Claim All sends a requirement of 0. The per-row Claim buttons never send this value,
            // because they return early when their requirement is zero or less.
            ClaimAllButton.MouseClick += (o, e) => CEnvir.Enqueue(new HeroPathClaimMilestone { RequiredCompletions = 0 });

            // The bar height of 312 equals six rows of 52 pixels, matching the MilestoneRows area
            // that starts at y 58.
            MilestoneScrollBar = new DXVScrollBar { Parent = MilestoneTab, Location = new Point(656, 58), Size = new Size(14, 312), Change = 1, VisibleSize = MaxMilestoneRows };
            MilestoneScrollBar.ValueChanged += (o, e) => RefreshMilestoneList();

            MilestoneRows = new HeroPathMilestoneRow[MaxMilestoneRows];
            for (int i = 0; i < MaxMilestoneRows; i++)
            {
                MilestoneRows[i] = new HeroPathMilestoneRow
                {
                    Parent = MilestoneTab,
                    Location = new Point(12, 58 + i * MilestoneRowHeight),
                    Size = new Size(636, MilestoneRowHeight - 6)
                };
                MilestoneRows[i].MouseWheel += MilestoneScrollBar.DoMouseWheel;
            }

            ShopCells = new HeroPathShopCell[12];
            for (int i = 0; i < ShopCells.Length; i++)
            {
                // Lays out the cells as a grid three wide and four tall, 220 pixels apart
                // horizontally and 96 vertically. For example, cell 7 is column 1, row 2, at (238,
                // 208).
                int column = i % 3;
                int row = i / 3;
                ShopCells[i] = new HeroPathShopCell
                {
                    Parent = ShopTab,
                    Location = new Point(18 + column * 220, 16 + row * 96),
                    Size = new Size(210, 88)
                };
            }
        }

        public override void OnVisibleChanged(bool oValue, bool nValue)
        {
            base.OnVisibleChanged(oValue, nValue);
            // QuestRows is only set late in the constructor, so this check skips the request if
            // visibility changes while the dialog is still being built. The request goes out each
            // time the window becomes visible.
            if (Visible && QuestRows != null) CEnvir.Enqueue(new HeroPathRequestInfo());
        }

        public void UpdateInfo(HeroPathInfo packet)
        {
            // Each field falls back separately. A null packet, or one with null lists, gives the
            // default name, zero counts and empty lists, so the refresh methods never see null
            // collections.
            Data = new HeroPathInfoPacketData
            {
                EventName = packet?.EventName ?? "Hero's Path",
                Description = packet?.Description ?? "Always-on Event",
                Coins = packet?.Coins ?? 0,
                CompletedCount = packet?.CompletedCount ?? 0,
                Quests = packet?.Quests ?? new List<ClientHeroPathQuest>(),
                Milestones = packet?.Milestones ?? new List<ClientHeroPathMilestone>(),
                Shop = packet?.Shop ?? new List<ClientHeroPathShopItem>(),
            };

            if (TitleInfoLabel != null) TitleInfoLabel.Text = Data.EventName;
            if (EventTypeLabel != null) EventTypeLabel.Text = Data.Description;
            // Replaces the "0 Hero Coins" startup text with the number alone, formatted with group
            // separators (12,345 under an English culture).
            if (CoinLabel != null) CoinLabel.Text = Data.Coins.ToString("N0");
            if (CompletedLabel != null) CompletedLabel.Text = $"Completions: {Data.CompletedCount}";

            // The milestone scroll bar's MaxValue must be set before RefreshMilestoneList reads
            // its Value. The maximum is never below the row count, so a short list cannot shrink
            // the range under the visible rows.
            RefreshMilestones();
            RefreshQuests();
            if (MilestoneScrollBar != null && MilestoneRows != null) MilestoneScrollBar.MaxValue = Math.Max(MilestoneRows.Length, Data.Milestones.Count);
            RefreshMilestoneList();
            RefreshShop();
        }

        private void RefreshMilestones()
        {
            if (MilestoneBar == null || ProgressTrack == null || ProgressFill == null || Data?.Milestones == null) return;
            // Clears the markers and labels from the last refresh. ProgressTrack is kept, and
            // ProgressFill survives because it is the track's child. The ToList snapshot means the
            // loop is not walking the live Controls collection while controls are disposed.
            foreach (DXControl control in MilestoneBar.Controls.ToList())
            {
                if (control == ProgressTrack) continue;
                control.Dispose();
            }

            // The track's full width stands for the largest requirement. Math.Max(1, ...) avoids a
            // divide by zero when every requirement is 0. The value 64 is only used when there are
            // no milestones, and then only to size the fill.
            int maxTarget = Data.Milestones.Count > 0 ? Math.Max(1, Data.Milestones.Max(x => x.RequiredCompletions)) : 64;
            int trackWidth = ProgressTrack.Size.Width;
            // Completions are capped at maxTarget so the fill never passes the track. For example,
            // 32 completions with a 64 target on the 604 pixel track gives 604 * 32 / 64 = 302
            // pixels. Integer division rounds down.
            ProgressFill.Size = new Size(Math.Min(trackWidth, trackWidth * Math.Min(Data.CompletedCount, maxTarget) / maxTarget), ProgressTrack.Size.Height);

            if (Data.Milestones.Count == 0)
            {
                new DXLabel
                {
                    Parent = MilestoneBar,
                    Location = new Point(8, 32),
                    ForeColour = Color.Gray,
                    Text = "No completion rewards configured.",
                    IsControl = false,
                };
                return;
            }

            // One button per milestone is placed along the track. A fresh marker set is built on
            // every refresh, which is why the old controls are disposed above.
            for (int i = 0; i < Data.Milestones.Count; i++)
            {
                ClientHeroPathMilestone milestone = Data.Milestones[i];
                // Maps the requirement onto the track, which starts 18 pixels into the bar, then
                // subtracts 28 to centre the 56 pixel button. For example, a requirement of 10 out
                // of 64 gives 18 + 6040 / 64 - 28 = 18 + 94 - 28 = 84. A requirement of 64 gives
                // 594, which the next line clamps to 640 - 60 = 580.
                int markerX = 18 + trackWidth * milestone.RequiredCompletions / maxTarget - 28;
                markerX = Math.Max(8, Math.Min(MilestoneBar.Size.Width - 60, markerX));
                // Claimed wins over Available. So a claimed milestone shows gold and "Claimed"
                // even if Available is still set, and the button below is disabled.
                Color colour = milestone.Claimed ? Color.Gold : milestone.Available ? Color.LimeGreen : Color.Gray;
                string state = milestone.Claimed ? "Claimed" : milestone.Available ? "Claim" : "Locked";
                // The item line appears only for a positive item index. It shows the count as at
                // least 1 even when the packet's count is 0.
                string reward = milestone.RewardItemIndex > 0 ? $"\nItem x{Math.Max(1, milestone.RewardItemCount)}" : "";

                DXButton marker = new DXButton
                {
                    Parent = MilestoneBar,
                    Location = new Point(markerX, 28),
                    Size = new Size(56, 38),
                    ButtonType = ButtonType.SmallButton,
                    Label = { Text = $"{milestone.RequiredCompletions}\n{milestone.RewardGold:N0}" },
                    Enabled = milestone.Available && !milestone.Claimed,
                };
                marker.Label.ForeColour = colour;
                marker.Hint = $"{milestone.RequiredCompletions} completions\n{milestone.RewardGold:N0} Gold{reward}\n{state}";
                // Copies the requirement into a local so each marker's handler sends its own
                // milestone's value, not whatever was read last.
                int required = milestone.RequiredCompletions;
                marker.MouseClick += (o, e) => CEnvir.Enqueue(new HeroPathClaimMilestone { RequiredCompletions = required });
            }
        }

        private void RefreshQuests()
        {
            if (_refreshingQuests || QuestTab == null || QuestScrollBar == null || QuestRows == null || Data?.Quests == null) return;
            _refreshingQuests = true;
            try
            {
                // Repeats the constructor's row-count calculation, so a change in the tab's height
                // is picked up on the next refresh.
                int availableQuestHeight = Math.Max(QuestRowHeight, QuestTab.Size.Height - QuestStartY - 8);
                VisibleQuestRows = Math.Max(1, Math.Min(MaxQuestRows, availableQuestHeight / QuestRowHeight));
                QuestScrollBar.Size = new Size(14, VisibleQuestRows * QuestRowHeight);
                QuestScrollBar.VisibleSize = VisibleQuestRows;
                // MaxValue is at least the visible row count, so the range never becomes smaller
                // than the page.
                QuestScrollBar.MaxValue = Math.Max(VisibleQuestRows, Data.Quests.Count);
                // The scroll bar is shown only when there are more quests than visible rows.
                QuestScrollBar.Visible = Data.Quests.Count > VisibleQuestRows;
                // Pulls the offset back when the list has shrunk below the current scroll
                // position. For example, 10 quests, 6 rows and Value 8 gives 8 + 6 > 10, so Value
                // becomes 4. With 4 quests and 6 rows, Value becomes 0.
                if (QuestScrollBar.Value + VisibleQuestRows > Math.Max(VisibleQuestRows, Data.Quests.Count)) QuestScrollBar.Value = Math.Max(0, Data.Quests.Count - VisibleQuestRows);
                int scrollOffset = Math.Max(0, QuestScrollBar.Value);

                for (int i = 0; i < QuestRows.Length; i++)
                {
                    if (QuestRows[i] == null) continue;
                    int index = scrollOffset + i;
                    // Slots past the visible count are hidden even when there is data for them,
                    // and so are slots past the end of the list.
                    if (i >= VisibleQuestRows || index >= Data.Quests.Count)
                    {
                        QuestRows[i].Visible = false;
                        continue;
                    }

                    // Each visible row is put back at its slot position on every refresh.
                    QuestRows[i].Location = new Point(12, QuestStartY + i * QuestRowHeight);
                    QuestRows[i].Update(Data.Quests[index]);
                }
            }
            finally { _refreshingQuests = false; }
        }

        private void RefreshMilestoneList()
        {
            if (MilestoneRows == null || MilestoneScrollBar == null || Data?.Milestones == null) return;
            // Claim All is enabled only while at least one milestone is available and not yet
            // claimed. Null entries are skipped.
            if (ClaimAllButton != null) ClaimAllButton.Enabled = Data.Milestones.Any(x => x != null && x.Available && !x.Claimed);
            int scrollOffset = Math.Max(0, MilestoneScrollBar.Value);
            for (int i = 0; i < MilestoneRows.Length; i++)
            {
                if (MilestoneRows[i] == null) continue;
                int index = scrollOffset + i;
                // Slots past the end of the list get null, which hides them.
                MilestoneRows[i].Update(index < Data.Milestones.Count ? Data.Milestones[index] : null);
            }
        }

        private void RefreshShop()
        {
            if (ShopCells == null || Data?.Shop == null) return;
            for (int i = 0; i < ShopCells.Length; i++)
            {
                if (ShopCells[i] == null) continue;
                // Shop cells map straight to list indexes with no scrolling, so only the first
                // twelve shop entries get a cell. Null fills and hides the rest.
                ShopCells[i].Update(i < Data.Shop.Count ? Data.Shop[i] : null);
            }
        }
    }

    /// <summary>
    /// Shows one quest in a reused slot. Update can be called again with a different quest, or with
    /// null to hide the slot.
    /// </summary>
    public sealed class HeroPathQuestRow : DXControl
    {
        public DXLabel DescriptionLabel, RewardLabel, StatusLabel, TypeLabel;

        public HeroPathQuestRow()
        {
            Border = true;
            BorderColour = Color.FromArgb(90, 70, 40);
            BackColour = Color.FromArgb(28, 22, 14);
            TypeLabel = new DXLabel { Parent = this, Location = new Point(10, 8), ForeColour = Color.Khaki, Text = "", IsControl = false, Visible = false };
            DescriptionLabel = new DXLabel { Parent = this, Location = new Point(10, 10), ForeColour = Color.White, AutoSize = false, Size = new Size(420, 36), IsControl = false };
            RewardLabel = new DXLabel { Parent = this, Location = new Point(450, 8), ForeColour = Color.Gold, Text = "", IsControl = false };
            StatusLabel = new DXLabel { Parent = this, Location = new Point(450, 28), ForeColour = Color.LightGray, Text = "", IsControl = false };
        }

        /// <summary>
        /// The type label is cleared and hidden on every call, so only the description, coin reward
        /// and status are ever shown.
        /// </summary>
        public void Update(ClientHeroPathQuest quest)
        {
            Visible = quest != null;
            if (quest == null) return;
            TypeLabel.Text = "";
            TypeLabel.Visible = false;
            DescriptionLabel.Text = quest.Description;
            RewardLabel.Text = $"{quest.CoinReward} coins";
            if (quest.Completed)
            {
                StatusLabel.Text = "Complete";
                StatusLabel.ForeColour = Color.LimeGreen;
            }
            else
            {
                StatusLabel.Text = $"In Progress  {quest.Progress}/{quest.RequiredCount}";
                StatusLabel.ForeColour = Color.Khaki;
            }
        }
    }

    /// <summary>
    /// Shows one completion reward in a reused slot on the rewards tab. Each Update stores the
    /// requirement that its Claim button will send.
    /// </summary>
    public sealed class HeroPathMilestoneRow : DXControl
    {
        public DXLabel TitleLabel, RewardLabel, StatusLabel;
        public DXButton ClaimButton;
        public DXItemCell ItemCell;
        /// <summary>
        /// Stays 0 until the first non-null Update. The claim handler checks for zero and sends
        /// nothing then. A null Update leaves the previous value but also hides the row.
        /// </summary>
        private int RequiredCompletions;

        public HeroPathMilestoneRow()
        {
            Border = true;
            BorderColour = Color.FromArgb(90, 70, 40);
            BackColour = Color.FromArgb(28, 22, 14);
            TitleLabel = new DXLabel { Parent = this, Location = new Point(10, 8), ForeColour = Color.White, Text = "", IsControl = false };
            RewardLabel = new DXLabel { Parent = this, Location = new Point(10, 26), ForeColour = Color.Gold, Text = "", IsControl = false };
            ItemCell = new DXItemCell { Parent = this, Location = new Point(430, 6), ItemGrid = new ClientUserItem[1], Slot = 0, GridType = GridType.HeroPathShop, ReadOnly = true, Visible = false };
            StatusLabel = new DXLabel { Parent = this, Location = new Point(480, 8), ForeColour = Color.LightGray, Text = "", IsControl = false };
            ClaimButton = new DXButton { Parent = this, Location = new Point(540, 12), Size = new Size(84, 24), ButtonType = ButtonType.SmallButton, Label = { Text = "Claim" } };
            ClaimButton.MouseClick += (o, e) =>
            {
                if (RequiredCompletions <= 0) return;
                CEnvir.Enqueue(new HeroPathClaimMilestone { RequiredCompletions = RequiredCompletions });
            };
        }

        public void Update(ClientHeroPathMilestone milestone)
        {
            Visible = milestone != null;
            if (milestone == null) return;
            RequiredCompletions = milestone.RequiredCompletions;
            TitleLabel.Text = $"{milestone.RequiredCompletions} completions";
            RewardLabel.Text = $"{milestone.RewardGold:N0} Gold";
            // The item is looked up by index in the global item list. A non-positive index, a
            // missing list or no matching entry gives null, and the cell is then hidden.
            ItemInfo item = milestone.RewardItemIndex <= 0 ? null : Globals.ItemInfoList?.Binding?.FirstOrDefault(x => x.Index == milestone.RewardItemIndex);
            // The item cell is shown only when the item exists and the count is positive.
            // Otherwise its item is cleared so a reused row does not keep the last milestone's
            // item.
            if (item != null && milestone.RewardItemCount > 0)
            {
                ItemCell.Visible = true;
                ItemCell.Item = new ClientUserItem(item, milestone.RewardItemCount) { InfoIndex = item.Index };
            }
            else
            {
                ItemCell.Visible = false;
                ItemCell.Item = null;
            }

            // Claimed is checked before Available, and only the Available state enables the
            // button. The same order is used for the markers in RefreshMilestones.
            if (milestone.Claimed)
            {
                StatusLabel.Text = "Claimed";
                StatusLabel.ForeColour = Color.Gold;
                ClaimButton.Enabled = false;
            }
            else if (milestone.Available)
            {
                StatusLabel.Text = "Ready";
                StatusLabel.ForeColour = Color.LimeGreen;
                ClaimButton.Enabled = true;
            }
            else
            {
                StatusLabel.Text = "Locked";
                StatusLabel.ForeColour = Color.Gray;
                ClaimButton.Enabled = false;
            }
        }
    }

    /// <summary>
    /// Shows one shop entry. Buying sends one unit per click, keyed by the entry's own Index rather
    /// than its item index.
    /// </summary>
    public sealed class HeroPathShopCell : DXControl
    {
        public DXItemCell ItemCell;
        public DXLabel NameLabel, PriceLabel, StockLabel;
        public DXButton BuyButton;
        /// <summary>
        /// Set from the entry's Index on each visible Update. The buy handler sends nothing while
        /// it is zero or less.
        /// </summary>
        private int ShopIndex;

        public HeroPathShopCell()
        {
            Border = true;
            BorderColour = Color.FromArgb(90, 70, 40);
            BackColour = Color.FromArgb(28, 22, 14);
            ItemCell = new DXItemCell { Parent = this, Location = new Point(8, 26), ItemGrid = new ClientUserItem[1], Slot = 0, GridType = GridType.HeroPathShop, ReadOnly = true };
            NameLabel = new DXLabel { Parent = this, Location = new Point(52, 8), ForeColour = Color.White, AutoSize = false, Size = new Size(150, 18), IsControl = false };
            PriceLabel = new DXLabel { Parent = this, Location = new Point(52, 28), ForeColour = Color.Gold, Text = "", IsControl = false };
            StockLabel = new DXLabel { Parent = this, Location = new Point(52, 44), ForeColour = Color.LightGray, Text = "", IsControl = false };
            BuyButton = new DXButton { Parent = this, Location = new Point(120, 58), Size = new Size(80, 22), ButtonType = ButtonType.SmallButton, Label = { Text = "Buy" } };
            BuyButton.MouseClick += (o, e) =>
            {
                if (ShopIndex <= 0) return;
                CEnvir.Enqueue(new HeroPathBuyShopItem { ShopIndex = ShopIndex, Amount = 1 });
            };
        }

        public void Update(ClientHeroPathShopItem shop)
        {
            // Entries with no positive item index are hidden, just like null entries. ShopIndex
            // then keeps its earlier value, but the hidden cell cannot be clicked.
            Visible = shop != null && shop.ItemIndex > 0;
            if (!Visible) return;
            ShopIndex = shop.Index;
            ItemInfo item = Globals.ItemInfoList?.Binding?.FirstOrDefault(x => x.Index == shop.ItemIndex);
            // If no item matches the index, the cell is emptied and the name shows "Unknown".
            // Price, stock and the buy button still come from the entry.
            ItemCell.Item = item == null ? null : new ClientUserItem(item, shop.ItemCount) { InfoIndex = item.Index };
            NameLabel.Text = item?.ItemName ?? "Unknown";
            PriceLabel.Text = $"{shop.Price}";
            StockLabel.Text = $"Remaining: {shop.Remaining}";
            // Buying is disabled once the remaining stock reaches zero. The displayed count only
            // changes on the next UpdateInfo.
            BuyButton.Enabled = shop.Remaining > 0;
        }
    }
}

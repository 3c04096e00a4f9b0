/*
 * A browsing tab for the player's milestones: a category drop-down and a hide-complete check box
 * narrow a list of titles, and selecting a title fills the detail labels, the reward cell and
 * three action buttons. Update is the entry point for fresh data. It rebuilds the category
 * choices, calls RefreshList to rebuild the title list, tries to reselect the previous milestone
 * by InfoIndex, then calls UpdateDetails. Data and Current are the shared state: RefreshList reads
 * Data, the list's selection handler sets Current, and UpdateDetails reads Current. The buttons
 * only enqueue claim and title packets; the tab never changes Current's flags itself, so results
 * show after a later Update.
 */
using Client.Controls;
using Client.Envir;
using Library;
using Library.Network.ClientPackets;
using Library.SystemModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Client.Scenes.Views
{
    public sealed class MilestoneTab : DXTab
    {
        #region Fields
        public DXComboBox CategoryBox;
        public DXCheckBox HideCompleteBox;
        public DXListBox ListBox;
        public DXLabel TitleLabel, DescriptionLabel, TaskLabel, StatusLabel;
        public DXItemCell RewardCell;
        public DXButton ClaimButton;
        public DXButton TitleButton;
        public DXButton ResetButton;
        #endregion

        #region Data
        /// <summary>
        /// Holds the last list passed to Update. It is never null, because Update replaces a null
        /// list with an empty one.
        /// </summary>
        private List<ClientUserMilestone> Data = new List<ClientUserMilestone>();
        /// <summary>
        /// Holds the milestone behind the selected list row, or null when no row is selected. Only
        /// the list's selection handler assigns it.
        /// </summary>
        private ClientUserMilestone Current;
        #endregion

        #region Constructor
        public MilestoneTab()
        {
            HideCompleteBox = new DXCheckBox
            {
                Parent = this,
                Label = { Text = "Hide Complete" },
                Location = new Point(12, 8),
            };
            // Both filters only rebuild the title list from Data. RefreshList does not assign
            // Current, so the details change only through the list's selection event.
            HideCompleteBox.CheckedChanged += (o, e) => RefreshList();

            CategoryBox = new DXComboBox
            {
                Parent = this,
                Location = new Point(160, 6),
                Size = new Size(180, 18)
            };
            CategoryBox.SelectedItemChanged += (o, e) => RefreshList();

            ListBox = new DXListBox
            {
                Parent = this,
                Location = new Point(12, 32),
                Size = new Size(250, 300)
            };

            ListBox.selectedItemChanged += (o, e) =>
            {
                // Rows built by RefreshList carry the milestone in Item. No selection, or any
                // other Item, gives null and the blank detail panel.
                Current = ListBox.SelectedItem?.Item as ClientUserMilestone;
                UpdateDetails();
            };

            TitleLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(276, 32),
                ForeColour = Color.Gold,
                Font = new Font(Config.FontName, 11F, FontStyle.Bold),
                Text = "Milestones",
                IsControl = false
            };

            DescriptionLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(276, 58),
                AutoSize = false,
                Size = new Size(250, 70),
                ForeColour = Color.White,
                IsControl = false
            };

            TaskLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(276, 132),
                AutoSize = false,
                Size = new Size(250, 90),
                ForeColour = Color.Khaki,
                IsControl = false
            };

            StatusLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(276, 226),
                ForeColour = Color.LightGray,
                Text = "",
                IsControl = false
            };

            // A one-slot, read-only grid used to preview the reward item. UpdateDetails fills or
            // clears it.
            RewardCell = new DXItemCell
            {
                Parent = this,
                Location = new Point(276, 250),
                ItemGrid = new ClientUserItem[1],
                Slot = 0,
                GridType = GridType.Inspect,
                ReadOnly = true
            };

            ClaimButton = new DXButton
            {
                Parent = this,
                Location = new Point(326, 250),
                Size = new Size(90, 22),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Claim" }
            };
            ClaimButton.MouseClick += (o, e) =>
            {
                // The click re-checks a positive Index and an unclaimed milestone. Whether the
                // milestone is earned is left to the Enabled state set in UpdateDetails.
                if (Current == null || Current.Index <= 0 || Current.Claimed) return;
                CEnvir.Enqueue(new MilestoneClaim { Index = Current.Index });
            };

            TitleButton = new DXButton
            {
                Parent = this,
                Location = new Point(326, 278),
                Size = new Size(90, 22),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Set Title" }
            };
            TitleButton.MouseClick += (o, e) =>
            {
                // DateTime.MinValue marks a milestone that is not yet earned, so only earned
                // titles are sent as active.
                if (Current == null || Current.Index <= 0 || Current.DateEarned == DateTime.MinValue) return;
                CEnvir.Enqueue(new MilestoneActive { Index = Current.Index, Active = true });
            };

            ResetButton = new DXButton
            {
                Parent = this,
                Location = new Point(422, 278),
                Size = new Size(90, 22),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Reset Title" }
            };
            ResetButton.MouseClick += (o, e) =>
            {
                if (Current == null || Current.Index <= 0) return;
                // Active = false asks to stop wearing this title. Unlike Set Title, this handler
                // does not check DateEarned.
                CEnvir.Enqueue(new MilestoneActive { Index = Current.Index, Active = false });
            };
        }
        #endregion

        #region Methods
        public void Update(List<ClientUserMilestone> milestones)
        {
            Data = milestones ?? new List<ClientUserMilestone>();

            // Remembers the selection by InfoIndex because the rows are rebuilt and matched again
            // after RefreshList. A value of 0 means there is nothing to restore.
            int selectedIndex = Current?.InfoIndex ?? 0;

            // Captured before the combo entries are disposed, so the previous category can be
            // reselected.
            object category = CategoryBox.SelectedItem;

            foreach (DXControl control in CategoryBox.ListBox.Controls.ToList())
            {
                if (control is DXListBoxItem) control.Dispose();
            }

            // This first entry's Item is an empty string, which RefreshList treats as no category
            // filter.
            DXListBoxItem item = new DXListBoxItem
            {
                Parent = CategoryBox.ListBox,
                Label = { Text = "All Milestones" },
                Item = ""
            };

            // Example: categories "PvP", "", "Bosses", "PvP" give entries Bosses then PvP after
            // All Milestones. Blank categories get no entry. Distinct is case-sensitive, so "pvp"
            // would get its own entry.
            foreach (string category2 in Data.Select(x => x.Category).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().OrderBy(x => x))
            {
                DXListBoxItem categoryItem = new DXListBoxItem
                {
                    Parent = CategoryBox.ListBox,
                    Label = { Text = category2 },
                    Item = category2
                };
            }

            // Keeps the old category only if some milestone still has it, compared ignoring case.
            // Otherwise it falls back to "", which is All Milestones.
            CategoryBox.SelectedItem = category is string && Data.Any(x => string.Equals(x.Category ?? "", (string)category, StringComparison.OrdinalIgnoreCase)) ? category : "";

            RefreshList();

            if (selectedIndex > 0)
            {
                // Matches by InfoIndex. If the milestone is now filtered out (for example, just
                // completed with Hide Complete on), no row is found and no row is selected.
                DXListBoxItem selected = ListBox.Controls.OfType<DXListBoxItem>().FirstOrDefault(x => x.Item is ClientUserMilestone useritem && useritem.InfoIndex == selectedIndex);
                if (selected != null) ListBox.SelectedItem = selected;
            }
            // Runs in every case so the labels and buttons are redrawn from whatever Current
            // holds.
            UpdateDetails();
        }

        private void RefreshList()
        {
            foreach (DXControl control in ListBox.Controls.ToList())
            {
                if (control is DXListBoxItem) control.Dispose();
            }

            // An empty string means All Milestones; a null selection is treated the same way.
            string selectedCategory = (CategoryBox.SelectedItem as string ?? "");

            foreach (ClientUserMilestone item in Data)
            {
                // Milestones without a title are never listed.
                if (string.IsNullOrWhiteSpace(item.Title)) continue;
                // Category matching ignores case. A milestone with a null category is hidden
                // whenever a specific category is chosen.
                if (!string.IsNullOrEmpty(selectedCategory) && !string.Equals(item.Category, selectedCategory, StringComparison.OrdinalIgnoreCase)) continue;
                if (HideCompleteBox.Checked && item.DateEarned != DateTime.MinValue) continue;

                // Earned milestones are listed in gold, unearned ones in white.
                Color colour = item.DateEarned == DateTime.MinValue ? Color.White : Color.Gold;

                DXListBoxItem listItem = new DXListBoxItem
                {
                    Parent = ListBox,
                    Label =
                    {
                        Text = item.Title,
                        ForeColour = colour
                    },
                    Item = item
                };
            }
        }

        private void UpdateDetails()
        {
            // With no usable selection, the panel falls back to a prompt, and the reward cell and
            // all three buttons are cleared or disabled.
            if (Current == null || string.IsNullOrWhiteSpace(Current.Title))
            {
                TitleLabel.Text = "Milestones";
                DescriptionLabel.Text = "Select a milestone to view its tasks and rewards.";
                TaskLabel.Text = "";
                StatusLabel.Text = "";
                RewardCell.Item = null;
                ClaimButton.Enabled = false;
                TitleButton.Enabled = false;
                ResetButton.Enabled = false;
                return;
            }

            TitleLabel.Text = Current.Title;
            // Grade picks the title colour: Exceptional is orange-red, Elite is sky blue, and
            // anything else is gold.
            TitleLabel.ForeColour = Current.Grade == MilestoneGrade.Exceptional ? Color.OrangeRed : Current.Grade == MilestoneGrade.Elite ? Color.DeepSkyBlue : Color.Gold;
            DescriptionLabel.Text = Current.Description;

            List<string> taskLines = new List<string>();
            foreach (ClientUserMilestoneTask task in Current.Tasks ?? new List<ClientUserMilestoneTask>())
            {
                // A task without its own description falls back to the milestone's overall Task
                // text.
                string line = string.IsNullOrWhiteSpace(task.Description) ? Current.Task : task.Description;
                // Example: ShowCount true, Count 3, Amount 10 gives "Kill wolves  3/10". With
                // Amount 0, only the text is shown.
                if (Current.ShowCount && task.Amount > 0) taskLines.Add(string.Format("{0}  {1}/{2}", line, task.Count, task.Amount));
                else taskLines.Add(line);
            }
            // A milestone with no tasks also falls back to its Task text.
            TaskLabel.Text = taskLines.Count > 0 ? string.Join("\n", taskLines) : Current.Task;

            bool earned = Current.DateEarned != DateTime.MinValue;
            // Nested choice: earned and active shows "wearing", earned alone shows "Title
            // Achieved", and not earned shows "In Progress".
            StatusLabel.Text = earned ? Current.Active ? "Title Achieved — wearing" : "Title Achieved" : "In Progress";
            StatusLabel.ForeColour = earned ? Color.LimeGreen : Color.Khaki;

            // The reward item is looked up by index in the global item list. A zero index, a
            // missing list or no match gives null.
            ItemInfo info = Current.RewardItemIndex > 0 ? Globals.ItemInfoList?.Binding?.FirstOrDefault(x => x.Index == Current.RewardItemIndex) : null;
            // A reward is previewed only when both the item is found and RewardAmount is positive.
            if (info != null && Current.RewardAmount > 0)
            {
                ClientUserItem item = new ClientUserItem(info, Current.RewardAmount) { InfoIndex = info.Index };
                RewardCell.Item = item;
            }
            else RewardCell.Item = null;

            // Claim needs an earned, unclaimed milestone with a positive Index and something to
            // give: a resolved reward item or positive RewardGold.
            ClaimButton.Enabled = earned && !Current.Claimed && Current.Index > 0 && (info != null || Current.RewardGold > 0);
            // For an earned milestone with a positive Index, exactly one of Set Title and Reset
            // Title is enabled, depending on Active.
            TitleButton.Enabled = earned && !Current.Active && Current.Index > 0;
            ResetButton.Enabled = earned && Current.Active && Current.Index > 0;
        }
        #endregion
    }
}

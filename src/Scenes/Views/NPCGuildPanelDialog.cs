/*
 * Shows a fixed-size, non-movable guild territory panel and lets the player act on it by queuing
 * NPCButton packets to the server. Show makes the window visible and calls UpdateInfo, which reads
 * the current guild info from the game scene's guild box and sets the labels, the recall list and
 * which buttons are enabled. Nothing here refreshes the panel on its own, so UpdateInfo must be
 * called again whenever the guild data changes. The three buttons start disabled and are only
 * enabled by UpdateInfo. Each click handler only queues a packet with a button ID (3, 4 or 5), so
 * the server decides whether the action succeeds.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.Models;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;

namespace Client.Scenes.Views
{
    /// <summary>
    /// Window subclass whose controls are built once in the constructor and then refilled by
    /// UpdateInfo.
    /// </summary>
    public sealed class NPCGuildPanelDialog : DXWindow
    {
        #region Overrides

        /// <summary>
        /// Returns WindowType.None for this window.
        /// </summary>
        public override WindowType Type
        {
            get { return WindowType.None; }
        }

        /// <summary>
        /// Returning false marks the window as not custom-sized; its size comes from SetClientSize
        /// in the constructor.
        /// </summary>
        public override bool CustomSize
        {
            get { return false; }
        }

        /// <summary>
        /// Returning false means visibility is set by hand, through Show or by setting Visible.
        /// </summary>
        public override bool AutomaticVisiblity
        {
            get { return false; }
        }
        #endregion

        /// <summary>
        /// All three buttons are created disabled, and UpdateInfo decides whether the current
        /// player may use them.
        /// </summary>
        private DXButton RentButton, RecallMemberButton, RecallAllButton;
        /// <summary>
        /// CostLabel keeps the text it was given in the constructor, because UpdateInfo never
        /// changes it.
        /// </summary>
        private DXLabel StatusLabel, TerritoryInfoLabel, ExpiryDateLabel, CostLabel;
        /// <summary>
        /// Its list items hold member names as both label text and Item, so SelectedItem can be
        /// read back as a string.
        /// </summary>
        private DXComboBox RecallMemberComboBox;

        public NPCGuildPanelDialog()
        {
            TitleLabel.Text = "Guild Panel";
            HasFooter = true;
            Movable = false;

            // The controls below are placed inside this 250 by 295 client area, up to a y of 200
            // plus a button height.
            SetClientSize(new Size(250, 295));

            // Status labels
            StatusLabel = new DXLabel
            {
                Location = new Point(10, 10),
                Size = new Size(230, 20),
                Parent = this,
                Text = "Status: Loading...",
                ForeColour = Color.Yellow
            };

            TerritoryInfoLabel = new DXLabel
            {
                Location = new Point(10, 35),
                Size = new Size(230, 40),
                Parent = this,
                Text = "Territory: None",
                ForeColour = Color.Lime,
                DrawFormat = TextFormatFlags.WordBreak
            };

            ExpiryDateLabel = new DXLabel
            {
                Location = new Point(10, 80),
                Size = new Size(230, 20),
                Parent = this,
                Text = "",
                ForeColour = Color.Cyan
            };

            CostLabel = new DXLabel
            {
                Location = new Point(10, 105),
                Size = new Size(230, 20),
                Parent = this,
                Text = "Extend 7 days: 1,000,000",
                ForeColour = Color.Orange
            };

            // Rent/Extend button
            RentButton = new DXButton
            {
                Location = new Point(10, 130),
                Size = new Size(115, DefaultHeight),
                Parent = this,
                Label = { Text = "Rest 7d (1M)" },
                Enabled = false
            };
            // Clicking does not check funds again; it only queues button 3 for the server to
            // handle.
            RentButton.MouseClick += (o, e) => RestSevenDays();

            // Recall member controls
            RecallMemberComboBox = new DXComboBox
            {
                Location = new Point(10, 165),
                Size = new Size(140, 16),
                Parent = this
            };

            RecallMemberButton = new DXButton
            {
                Location = new Point(155, 163),
                Size = new Size(85, DefaultHeight),
                Parent = this,
                Label = { Text = "Recall Member" },
                Enabled = false
            };
            RecallMemberButton.MouseClick += (o, e) => RecallGuildMember();

            // Recall all button
            RecallAllButton = new DXButton
            {
                Location = new Point(10, 200),
                Size = new Size(230, DefaultHeight),
                Parent = this,
                Label = { Text = "Recall All Guild Members" },
                Enabled = false
            };
            RecallAllButton.MouseClick += (o, e) => RecallAllGuildMembers();

            // The controls above are placed from the window's corner; they belong under the title.
            OffsetToClientArea();
        }

        /// <summary>
        /// Sets Visible before refreshing so the panel opens with current data and not with the
        /// constructor's placeholder text.
        /// </summary>
        public void Show()
        {
            Visible = true;
            UpdateInfo();
        }

        public void UpdateInfo()
        {
            // With no user loaded, it returns without changing anything, so on first show the
            // status can stay at "Loading...".
            if (MapObject.User == null) return;
            
            ClientGuildInfo guildInfo = GameScene.Game.GuildBox?.GuildInfo;
            
            // A null guild box and a null GuildInfo both count as not being in a guild, and every
            // action is disabled.
            if (guildInfo == null)
            {
                StatusLabel.Text = "Status: Not in a guild";
                StatusLabel.ForeColour = Color.Red;
                TerritoryInfoLabel.Text = "You must be in a guild to use this panel.";
                ExpiryDateLabel.Text = "";
                ExpiryDateLabel.Visible = false;
                RentButton.Enabled = false;
                RecallMemberButton.Enabled = false;
                RecallAllButton.Enabled = false;
                return;
            }
            
            // Only the Leader permission flag is tested here, and that flag alone enables the
            // three actions.
            bool isLeaderOrCoLeader = guildInfo.Permission.HasFlag(GuildPermission.Leader);
            int ownedTerritory = guildInfo.GuildTerritory;
            DateTime expiryDate = guildInfo.GuildTerritoryExpiry;
            // A territory counts only if its number is positive and its expiry is later than the
            // local clock, so territory 2 with an expiry of yesterday takes the no-territory
            // branch.
            bool hasActiveTerritory = ownedTerritory > 0 && expiryDate > DateTime.Now;
            
            if (hasActiveTerritory)
            {
                StatusLabel.Text = $"Status: Owns Territory {ownedTerritory}";
                StatusLabel.ForeColour = Color.Lime;
                TerritoryInfoLabel.Text = $"Your guild owns Guild Territory {ownedTerritory}.";
                // The expiry shows the day only, for example "Expires: 05 Mar 2025", with no time
                // of day.
                ExpiryDateLabel.Text = $"Expires: {expiryDate:dd MMM yyyy}";
                ExpiryDateLabel.ForeColour = Color.Cyan;
                ExpiryDateLabel.Visible = true;
                
                // Enable rent button for extending (7 days)
                RentButton.Enabled = isLeaderOrCoLeader && guildInfo.GuildFunds >= 1000000;
                
                // Populate all members in the combo box
                var members = guildInfo.Members.Where(m => m.ObjectID != 0).ToList();
                
                // Walks backwards so the indices stay valid if disposing an item detaches it from
                // Controls. Only DXListBoxItem children are removed, and any other child control
                // is left in place.
                for (int i = RecallMemberComboBox.ListBox.Controls.Count - 1; i >= 0; i--)
                {
                    if (RecallMemberComboBox.ListBox.Controls[i] is DXListBoxItem item)
                        item.Dispose();
                }
                
                foreach (var member in members)
                {
                    // One item per member whose ObjectID is non-zero; members with an ObjectID of
                    // 0 never appear and cannot be recalled one by one.
                    var item = new DXListBoxItem();
                    item.Parent = RecallMemberComboBox.ListBox;
                    item.Label.Text = member.Name;
                    item.Item = member.Name;
                }
                
                // Picks the first listed member so the recall button has a selection straight
                // away; an empty list leaves nothing selected.
                if (members.Count > 0)
                    RecallMemberComboBox.ListBox.SelectItem(members[0].Name);
                
                // Both recall buttons need a Leader and at least one listed member, so with 3
                // members and no Leader flag both stay disabled.
                RecallMemberButton.Enabled = isLeaderOrCoLeader && members.Count > 0;
                RecallAllButton.Enabled = isLeaderOrCoLeader && members.Count > 0;
            }
            else
            {
                // No active territory covers both a guild that never owned one and one whose
                // expiry has passed; renting is still offered.
                StatusLabel.Text = "Status: No territory owned";
                StatusLabel.ForeColour = Color.Yellow;
                TerritoryInfoLabel.Text = "Your guild does not own a territory.";
                ExpiryDateLabel.Text = "";
                ExpiryDateLabel.Visible = false;
                // Enable rent button to create 7-day territory
                RentButton.Enabled = isLeaderOrCoLeader && guildInfo.GuildFunds >= 1000000;
                
                // Clear the combo box
                for (int i = RecallMemberComboBox.ListBox.Controls.Count - 1; i >= 0; i--)
                {
                    // The list is emptied here so no names from an earlier active territory remain
                    // selectable.
                    if (RecallMemberComboBox.ListBox.Controls[i] is DXListBoxItem item)
                        item.Dispose();
                }
                
                RecallMemberButton.Enabled = false;
                RecallAllButton.Enabled = false;
            }
        }

        /// <summary>
        /// Button 3 serves both renting and extending, and the server chooses which one from the
        /// guild's current territory.
        /// </summary>
        private void RestSevenDays()
        {
            CEnvir.Enqueue(new NPCButton 
            { 
                ButtonID = 3 // Rent or extend territory for 7 days (1M)
            });
        }

        private void RecallGuildMember()
        {
            // SelectedItem is the Item value set in UpdateInfo. The cast yields null if nothing is
            // selected, and then no packet is sent.
            string memberName = RecallMemberComboBox.SelectedItem as string;
            if (string.IsNullOrEmpty(memberName)) return;
            
            // Sends the chosen name as StringParam along with button 5 so the server knows which
            // member to recall.
            CEnvir.Enqueue(new NPCButton 
            { 
                ButtonID = 5, // RecallGuildMember
                StringParam = memberName
            });
        }

        private void RecallAllGuildMembers()
        {
            // Button 4 sends no member data, so the server picks which members are recalled.
            CEnvir.Enqueue(new NPCButton 
            { 
                ButtonID = 4 // RecallAllGuildMembers
            });
        }
        #region IDisposable
        /// <summary>
        /// Calls the base Dispose first, then releases each control field and sets it to null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                if (RentButton != null)
                {
                    // The IsDisposed checks stop a control from being disposed twice if it was
                    // already disposed earlier, for example by the base call.
                    if (!RentButton.IsDisposed) RentButton.Dispose();
                    RentButton = null;
                }
                
                if (RecallMemberButton != null)
                {
                    if (!RecallMemberButton.IsDisposed) RecallMemberButton.Dispose();
                    RecallMemberButton = null;
                }
                
                if (RecallAllButton != null)
                {
                    if (!RecallAllButton.IsDisposed) RecallAllButton.Dispose();
                    RecallAllButton = null;
                }
                
                if (RecallMemberComboBox != null)
                {
                    if (!RecallMemberComboBox.IsDisposed) RecallMemberComboBox.Dispose();
                    RecallMemberComboBox = null;
                }
                
                if (StatusLabel != null)
                {
                    if (!StatusLabel.IsDisposed) StatusLabel.Dispose();
                    StatusLabel = null;
                }
                
                if (TerritoryInfoLabel != null)
                {
                    if (!TerritoryInfoLabel.IsDisposed) TerritoryInfoLabel.Dispose();
                    TerritoryInfoLabel = null;
                }
                
                if (ExpiryDateLabel != null)
                {
                    if (!ExpiryDateLabel.IsDisposed) ExpiryDateLabel.Dispose();
                    ExpiryDateLabel = null;
                }
                
                if (CostLabel != null)
                {
                    if (!CostLabel.IsDisposed) CostLabel.Dispose();
                    CostLabel = null;
                }
            }
        }
        #endregion
    }
}

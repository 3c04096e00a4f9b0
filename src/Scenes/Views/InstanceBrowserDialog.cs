/*
 * Implements a game-client window with two tabs: a scrollable list of instances the player can
 * teleport to, and a party-finder board of posted group requests. Lists arrive from the server
 * through UpdateInstanceList and UpdatePartyFinderList, which dispose and rebuild one label per
 * row. Each row's position in its label list matches its index in Instances or PartyFinderEntries,
 * so a selected label maps back to its data. Button handlers read the current selection, do a few
 * local checks, and enqueue request packets through CEnvir. Every handler that acts on the game,
 * except Remove and Close, returns at once for observers.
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
using Font = System.Drawing.Font;

namespace Client.Scenes.Views
{
    public sealed class InstanceBrowserDialog : DXWindow
    {
        #region Properties
        private DXLabel _SelectedLabel;
        /// <summary>
        /// Changing the selection goes through this setter; assigning the label already selected
        /// returns early, so OnSelectedLabelChanged runs only on a real change.
        /// </summary>
        public DXLabel SelectedLabel
        {
            get { return _SelectedLabel; }
            set
            {
                if (_SelectedLabel == value) return;

                var old = _SelectedLabel;
                _SelectedLabel = value;

                OnSelectedLabelChanged(old, value);
            }
        }

        public DXTab InstanceTab;
        public DXTab PartyFinderTab;

        private DXTabControl _instanceTabControl;

        private DXControl _instanceListPanel;
        private DXControl _partyFinderListPanel;
        private DXVScrollBar _instanceScrollBar;
        private DXVScrollBar _partyFinderScrollBar;

        /// <summary>
        /// Panel and scroll bar sit side by side, so the bar's x position equals this width.
        /// </summary>
        private const int ListAreaWidth = 484;   // content width: panel+scrollbar = 498
        private const int ListAreaHeight = 140;  // 5 rows for instances, 6 for party finder
        private const int InstanceRowHeight = 25;
        private DXLabel _instanceDescriptionLabel;

        // 6 rows of 22px = 132px, close to ListAreaHeight
        private const int PartyFinderRowHeight = 22;
        /// <summary>
        /// Restores the old row to the normal gold text and highlights the new one. The new row's
        /// Tag holds its index in Instances, used to show that instance's description. When the
        /// selection is cleared, the placeholder text returns. Teleport is enabled exactly while a
        /// row is selected; the setter is only used after the constructor has created
        /// TeleportButton.
        /// </summary>
        public void OnSelectedLabelChanged(DXLabel oValue, DXLabel nValue)
        {
            if (oValue != null)
            {
                oValue.ForeColour = Color.FromArgb(198, 166, 99);
                oValue.BackColour = Color.Empty;
            }

            if (nValue != null)
            {
                nValue.ForeColour = Color.White;
                nValue.BackColour = Color.FromArgb(24, 16, 16);

                // A Tag that is missing or not an int gives -1, which fails the range check below
                // and leaves the description unchanged.
                int idx = nValue.Tag is int t ? t : -1;
                if (idx >= 0 && idx < Instances.Count && _instanceDescriptionLabel != null)
                {
                    var info = Instances[idx];
                    _instanceDescriptionLabel.Text = string.IsNullOrEmpty(info.Description) ? "No description." : info.Description;
                }
            }
            else
            {
                if (_instanceDescriptionLabel != null)
                {
                    _instanceDescriptionLabel.Text = "Select an instance to view details.";
                }
            }

            // Teleport stays usable only while SelectedLabel is non-null; TeleportButton_Click
            // checks this again.
            TeleportButton.Enabled = (nValue != null);
        }

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        /// <summary>
        /// The dialog is shown and hidden by setting Visible; showing it triggers the refresh
        /// handler added in the constructor.
        /// </summary>
        public override bool AutomaticVisiblity => true;

        /// <summary>
        /// Replaced as a whole on each server update; InstanceLabels is rebuilt in the same order,
        /// so index i in one list matches index i in the other.
        /// </summary>
        public List<ClientInstanceInfo> Instances = new List<ClientInstanceInfo>();
        public List<DXLabel> InstanceLabels = new List<DXLabel>();
        /// <summary>
        /// Paired by index with PartyFinderLabels, as Instances is with InstanceLabels.
        /// </summary>
        public List<PartyFinderEntryInfo> PartyFinderEntries = new List<PartyFinderEntryInfo>();
        public List<DXLabel> PartyFinderLabels = new List<DXLabel>();
        #endregion
        public DXButton RefreshButton;
        public DXButton TeleportButton;
        public DXButton LeaveInstanceButton;
        public DXButton CloseButton;

        public DXButton PostButton;
        public DXButton RemoveButton;
        public DXButton ApplyButton;

        /// <summary>
        /// The party-finder selection is kept apart from SelectedLabel, so choosing a post never
        /// changes the instance selection or the Teleport button.
        /// </summary>
        private DXLabel _selectedPartyFinderLabel;



        public InstanceBrowserDialog()
        {
            TitleLabel.Text = "Instance Browser";
            HasFooter = true;

            // The buttons below are placed at Size.Height - 40, so the size has to be set before
            // they are created.
            SetClientSize(new Size(560, 300));

            // Each time the window is shown while connected, both lists are requested again and
            // the Leave button is re-evaluated.
            VisibleChanged += (o, e) =>
            {
                if (Visible && CEnvir.Connection != null)
                {
                    RequestInstanceList();
                    RequestPartyFinderList();
                    UpdateButtonStates();
                }
            };

            // Tabs
            _instanceTabControl = new DXTabControl { Parent = this, Size = new Size(500, 200), Location = new Point(10, 35) };
            InstanceTab = new DXTab { TabButton = { Label = { Text = "Instances" } }, Parent = _instanceTabControl };
            _instanceListPanel = new DXControl { Parent = InstanceTab, Location = new Point(0, 0), Size = new Size(ListAreaWidth, ListAreaHeight), PassThrough = false };
            // Scroll bars start with MaxValue 0; UpdateInstanceList and UpdatePartyFinderList set
            // their real ranges once data arrives.
            _instanceScrollBar = new DXVScrollBar { Parent = InstanceTab, Location = new Point(ListAreaWidth, 0), Size = new Size(14, ListAreaHeight), VisibleSize = 5, MaxValue = 0, MinValue = 0, Change = 1 };
            // Scrolling moves the whole list panel upward by whole rows. For example, Value 3
            // gives y = -(3 × 25) = -75, so the fourth instance row appears at the top.
            _instanceScrollBar.ValueChanged += (o, e) => { if (_instanceListPanel != null) _instanceListPanel.Location = new Point(0, -(_instanceScrollBar.Value * InstanceRowHeight)); };
            // The wheel over the list is passed to the scroll bar, so it follows the same
            // ValueChanged path as dragging.
            _instanceListPanel.MouseWheel += _instanceScrollBar.DoMouseWheel;
            _instanceDescriptionLabel = new DXLabel { Parent = InstanceTab, Location = new Point(10, 146), Size = new Size(464, 52), Text = "Select an instance to view details.", ForeColour = Color.FromArgb(180, 180, 180), DrawFormat = TextFormatFlags.WordBreak, Border = true, BorderColour = Color.FromArgb(80, 80, 80) };
            PartyFinderTab = new DXTab { TabButton = { Label = { Text = "Party Finder" } }, Parent = _instanceTabControl };
            _partyFinderListPanel = new DXControl { Parent = PartyFinderTab, Location = new Point(0, 0), Size = new Size(ListAreaWidth, ListAreaHeight), PassThrough = false };
            _partyFinderScrollBar = new DXVScrollBar { Parent = PartyFinderTab, Location = new Point(ListAreaWidth, 0), Size = new Size(14, ListAreaHeight), VisibleSize = 6, MaxValue = 0, MinValue = 0, Change = 1 };
            // Same scrolling as the instance list but with 22-pixel rows: Value 2 moves the panel
            // to y = -44.
            _partyFinderScrollBar.ValueChanged += (o, e) => { if (_partyFinderListPanel != null) _partyFinderListPanel.Location = new Point(0, -(_partyFinderScrollBar.Value * PartyFinderRowHeight)); };
            _partyFinderListPanel.MouseWheel += _partyFinderScrollBar.DoMouseWheel;
            // Add instruction label for safe zones
            new DXLabel
            {
                Parent = this,
                Location = new Point(12, 242),
                Size = new Size(496, 16),
                Text = "All party members must be in a safe zone for the leader to teleport.",
                ForeColour = Color.FromArgb(180, 180, 180),
                DrawFormat = TextFormatFlags.WordBreak
            };

            // Buttons
            RefreshButton = new DXButton { Size = new Size(80, SmallButtonHeight), ButtonType = ButtonType.SmallButton, Label = { Text = "Refresh" }, Location = new Point(10, Size.Height - 40), Parent = this };
            RefreshButton.MouseClick += RefreshButton_Click;
            
            TeleportButton = new DXButton { Size = new Size(80, SmallButtonHeight), ButtonType = ButtonType.SmallButton, Label = { Text = "Teleport" }, Location = new Point(100, Size.Height - 40), Parent = this, Enabled = false };
            TeleportButton.MouseClick += TeleportButton_Click;

            LeaveInstanceButton = new DXButton { Size = new Size(80, SmallButtonHeight), ButtonType = ButtonType.SmallButton, Label = { Text = "Leave" }, Location = new Point(190, Size.Height - 40), Parent = this, Enabled = false };
            LeaveInstanceButton.MouseClick += LeaveInstanceButton_Click;

            PostButton = new DXButton { Size = new Size(70, SmallButtonHeight), ButtonType = ButtonType.SmallButton, Label = { Text = "Post" }, Location = new Point(280, Size.Height - 40), Parent = this };
            PostButton.MouseClick += PostButton_Click;

            RemoveButton = new DXButton { Size = new Size(70, SmallButtonHeight), ButtonType = ButtonType.SmallButton, Label = { Text = "Remove" }, Location = new Point(355, Size.Height - 40), Parent = this };
            // Sends a removal request with no entry or selection attached; the packet has no
            // fields to fill.
            RemoveButton.MouseClick += (o, e) => { if (!GameScene.Game.Observer) CEnvir.Enqueue(new RemovePartyFinderEntry()); };

            ApplyButton = new DXButton { Size = new Size(45, SmallButtonHeight), ButtonType = ButtonType.SmallButton, Label = { Text = "Join" }, Location = new Point(430, Size.Height - 40), Parent = this, Enabled = false };
            ApplyButton.MouseClick += ApplyButton_Click;


            CloseButton = new DXButton { Size = new Size(80, SmallButtonHeight), ButtonType = ButtonType.SmallButton, Label = { Text = "Close" }, Location = new Point(480, Size.Height - 40), Parent = this };
            // Hiding the window only sets Visible; the lists and selection stay in place until the
            // next update.
            CloseButton.MouseClick += (o, e) => Visible = false;
            
            // Request list from server when dialog is created
            RequestInstanceList();
            
            
        }

        /// <summary>
        /// Only enqueues the request. The reply is applied later through UpdateInstanceList, not
        /// here.
        /// </summary>
        public void RequestInstanceList()
        {
            CEnvir.Enqueue(new RequestInstanceList());
        }

        private void RefreshButton_Click(object sender, EventArgs e)
        {
            // Observers cannot refresh, so neither list request is sent for them.
            if (GameScene.Game.Observer) return;
            RequestInstanceList();
            RequestPartyFinderList();
        }

        public void RequestPartyFinderList()
        {
            CEnvir.Enqueue(new RequestPartyFinderList());
        }

        /// <summary>
        /// Rebuilds the party-finder tab from a server list. A null list is treated as empty. The
        /// selection is cleared and the old labels are disposed. Then one clickable row is created
        /// per entry, and the tab is brought forward when anything is listed.
        /// </summary>
        public void UpdatePartyFinderList(List<PartyFinderEntryInfo> entries)
        {
            PartyFinderEntries = entries ?? new List<PartyFinderEntryInfo>();
            _selectedPartyFinderLabel = null;

            foreach (var label in PartyFinderLabels)
                label?.Dispose();
            PartyFinderLabels.Clear();

            // Always 6, matching VisibleSize set in the constructor.
            int visibleRows = Math.Max(1, 6);
            // MaxValue is never below the visible row count. With 10 entries it becomes 10 with 6
            // visible; with 2 entries it stays 6.
            _partyFinderScrollBar.MaxValue = Math.Max(visibleRows, PartyFinderEntries.Count);
            _partyFinderScrollBar.VisibleSize = visibleRows;
            _partyFinderScrollBar.Value = 0;
            _partyFinderScrollBar.Visible = true;
            _partyFinderScrollBar.BringToFront();

            if (_partyFinderListPanel != null)
            {
                _partyFinderListPanel.Location = new Point(0, 0);
                // The panel grows to fit all rows plus a 10-pixel top margin: 10 entries give 10 ×
                // 22 + 10 = 230 pixels. It never shrinks below the visible area of 140.
                _partyFinderListPanel.Size = new Size(ListAreaWidth, Math.Max(ListAreaHeight, PartyFinderEntries.Count * PartyFinderRowHeight + 10));
            }

            for (int i = 0; i < PartyFinderEntries.Count; i++)
            {
                var entry = PartyFinderEntries[i];
                var nameLabel = new DXLabel
                {
                    Parent = _partyFinderListPanel,
                    Location = new Point(10, 10 + i * PartyFinderRowHeight),
                    Size = new Size(464, 20),
                    Text = $"{entry.LeaderName}: {entry.InstanceName} (need {entry.SlotsNeeded}) {(string.IsNullOrEmpty(entry.Comment) ? "" : "- " + entry.Comment)}"
                };
                var label = nameLabel;
                // The handler captures this iteration's label. A left click resets every row to
                // gold, highlights this one, and records it as the selection for
                // ApplyButton_Click.
                label.MouseClick += (o, ev) =>
                {
                    if (ev.Button != MouseButtons.Left) return;
                    foreach (var l in PartyFinderLabels)
                    {
                        l.ForeColour = Color.FromArgb(198, 166, 99);
                        l.BackColour = Color.Empty;
                    }
                    label.ForeColour = Color.White;
                    label.BackColour = Color.FromArgb(24, 16, 16);
                    _selectedPartyFinderLabel = label;
                    ApplyButton.Enabled = true;
                };
                PartyFinderLabels.Add(label);
            }
            // A rebuilt list has no selection, so Join stays off until a row is clicked.
            ApplyButton.Enabled = false;
            if (PartyFinderEntries.Count > 0 && _instanceTabControl != null)
                _instanceTabControl.SelectedTab = PartyFinderTab;
        }

        /// <summary>
        /// Asks the player for "instance name, optional comment" and posts a party-finder entry for
        /// that instance. Instances must already be loaded, because the name is looked up there to
        /// get the Id the packet needs.
        /// </summary>
        private void PostButton_Click(object sender, EventArgs e)
        {
            if (GameScene.Game.Observer) return;
            if (Instances == null || Instances.Count == 0)
            {
                GameScene.Game.ReceiveChat("Refresh the instance list first, then post.", MessageType.System);
                return;
            }
            var namesList = string.Join(", ", Instances.Select(x => x.Name));
            var window = new DXInputWindow("Enter instance name and optional comment.\nInstances: " + namesList, "Party Finder - Post");
            string capturedInput = null;
            // The typed text is copied on MouseDown and stored in capturedInput, so it is already
            // in hand when the confirm click handler runs.
            window.ConfirmButton.MouseDown += (o, ev) =>
            {
                if (window.ValueTextBox != null && window.ValueTextBox.TextBox != null)
                    capturedInput = window.ValueTextBox.TextBox.Text?.Trim() ?? "";
            };
            window.ConfirmButton.MouseClick += (o, ev) =>
            {
                var input = capturedInput ?? "";
                capturedInput = null;
                // Only the first comma splits: "Crypt, need healer, tank" gives the name "Crypt"
                // and the comment "need healer, tank". Input with no comma is taken entirely as
                // the name.
                string[] parts = input.Split(new[] { ',' }, 2);
            string instanceName = parts[0].Trim();
            string comment = parts.Length > 1 ? parts[1].Trim() : "";
            // The name match ignores case but must otherwise be exact; no match posts nothing and
            // prints a hint in chat.
            var inst = Instances.FirstOrDefault(x => string.Equals(x.Name, instanceName, StringComparison.OrdinalIgnoreCase));
            if (inst == null)
            {
                GameScene.Game.ReceiveChat("Unknown instance. Use exact name from the Instances tab.", MessageType.System);
                return;
            }
                CEnvir.Enqueue(new CreatePartyFinderEntry { InstanceId = inst.Id, Comment = comment });
            };
        }

        /// <summary>
        /// The selected label's position in PartyFinderLabels is also its entry's index, since both
        /// lists are filled in the same loop. The application is sent using the leader's name from
        /// that entry.
        /// </summary>
        private void ApplyButton_Click(object sender, EventArgs e)
        {
            if (GameScene.Game.Observer || _selectedPartyFinderLabel == null) return;
            int idx = PartyFinderLabels.IndexOf(_selectedPartyFinderLabel);
            // The range check guards against the labels and entries ever differing in length.
            if (idx < 0 || idx >= PartyFinderEntries.Count) return;
            var entry = PartyFinderEntries[idx];
            CEnvir.Enqueue(new PartyFinderApply { LeaderName = entry.LeaderName });
        }

        private void TeleportButton_Click(object sender, EventArgs e)
        {
            if (GameScene.Game.Observer || SelectedLabel == null) return;
            TeleportToInstance();
        }

        private void LeaveInstanceButton_Click(object sender, EventArgs e)
        {
            if (GameScene.Game.Observer) return;
            // The window hides right after the request is queued, without waiting for a server
            // reply.
            CEnvir.Enqueue(new LeaveInstance());
            Visible = false;
        }

        // Update the instance list from server
        public void UpdateInstanceList(List<ClientInstanceInfo> instances)
        {
            // A null list is treated as empty. The selection is cleared through the property, so
            // the old highlight, description and Teleport button reset before the labels are
            // disposed.
            Instances = instances ?? new List<ClientInstanceInfo>();
            SelectedLabel = null;

            foreach (DXLabel label in InstanceLabels)
                label.Dispose();
            InstanceLabels.Clear();

            if (_instanceDescriptionLabel != null)
                _instanceDescriptionLabel.Text = "Select an instance to view details.";

            int visibleRows = Math.Max(1, 5);
            // Same range rule as the party-finder bar, with 5 visible rows: 8 instances give
            // MaxValue 8; 3 instances give 5.
            _instanceScrollBar.MaxValue = Math.Max(visibleRows, Instances.Count);
            _instanceScrollBar.VisibleSize = visibleRows;
            _instanceScrollBar.Value = 0;
            _instanceScrollBar.Visible = true;
            _instanceScrollBar.BringToFront();

            if (_instanceListPanel != null)
            {
                _instanceListPanel.Location = new Point(0, 0);
                // Height fits every row plus a 10-pixel margin: 8 instances give 8 × 25 + 10 = 210
                // pixels, and the height never drops below 140.
                _instanceListPanel.Size = new Size(ListAreaWidth, Math.Max(ListAreaHeight, Instances.Count * InstanceRowHeight + 10));
            }

            for (int i = 0; i < Instances.Count; i++)
            {
                var instance = Instances[i];

                var label = new DXLabel
                {
                    Parent = _instanceListPanel,
                    Location = new Point(10, 10 + i * InstanceRowHeight),
                    Size = new Size(464, 20),
                    Text = $"{instance.Name} ({instance.MinPlayers}-{instance.CurrentPlayers}/{instance.MaxPlayers}) [Lv.{instance.MinLevel}-{instance.MaxLevel}]"
                };

                // Determine if instance is usable
                if (!instance.Enabled)
                {
                    label.ForeColour = Color.Gray;
                }
                else if (instance.CurrentPlayers >= instance.MaxPlayers)
                {
                    label.ForeColour = Color.Red;
                }
                else if (CanTeleportToInstance(instance))
                {
                    label.ForeColour = Color.LightGreen;
                }
                else
                {
                    label.ForeColour = Color.Yellow;
                }

                // The Tag stores the row index that OnSelectedLabelChanged uses to find the
                // description.
                label.Tag = i;
                label.MouseClick += (o, e) =>
                {
                    if (e.Button == MouseButtons.Left)
                        SelectedLabel = label;
                };

                InstanceLabels.Add(label);
            }
        }

        /// <summary>
        /// Decides the green colour only, not whether a teleport is allowed. It needs the player's
        /// level within MinLevel..MaxLevel inclusive and a group size between MinPlayers and
        /// MaxPlayers. Having no group counts as 1; a MinPlayers of 0 or below skips the minimum
        /// check.
        /// </summary>
        private bool CanTeleportToInstance(ClientInstanceInfo instance)
        {
            if (!instance.Enabled) return false;
            if (instance.CurrentPlayers >= instance.MaxPlayers) return false;
            if (GameScene.Game.User.Level < instance.MinLevel || GameScene.Game.User.Level > instance.MaxLevel) return false;

            // With no group box or member list, the player counts as a group of one. A count of 0
            // is raised to 1 as well.
            int groupCount = GameScene.Game.GroupBox?.Members?.Count ?? 1;
            if (groupCount < 1) groupCount = 1;

            if (groupCount > instance.MaxPlayers) return false;
            if (instance.MinPlayers > 0 && groupCount < instance.MinPlayers) return false;

            return true;
        }

        // Teleport to selected instance (leader only)
        private void TeleportToInstance()
        {
            if (SelectedLabel == null) return;

            // The selected label's position in InstanceLabels gives its Instances index, in the
            // same way ApplyButton_Click finds its entry.
            int idx = InstanceLabels.IndexOf(SelectedLabel);
            if (idx < 0 || idx >= Instances.Count) return;

            ClientInstanceInfo instance = Instances[idx];

            int groupCount = GameScene.Game.GroupBox?.Members?.Count ?? 1;
            if (groupCount < 1) groupCount = 1;

            // Check if group exceeds instance capacity
            if (groupCount > instance.MaxPlayers)
            {
                DXMessageBox.Show(
                    $"Your group is too large. Maximum {instance.MaxPlayers} players allowed.",
                    "Group Too Large",
                    DialogAction.None);
                return;
            }

            // Check minimum requirement
            if (groupCount < instance.MinPlayers)
            {
                DXMessageBox.Show(
                    $"This instance requires at least {instance.MinPlayers} player{(instance.MinPlayers > 1 ? "s" : "")}. You have {groupCount} player{(groupCount > 1 ? "s" : "")}.",
                    "Not Enough Players",
                    DialogAction.None);
                return;
            }

            // Server will validate and send response
            CEnvir.Enqueue(new TeleportToInstance { InstanceId = instance.Id });
        }

        /// <summary>
        /// Called with the server's answer to a teleport request. Success hides the window. A
        /// message box appears for success or failure whenever a message is given.
        /// </summary>
        public void ShowTeleportResult(bool success, string message)
        {
            if (success)
            {
                Visible = false;
            }

            if (!string.IsNullOrEmpty(message))
            {
                DXMessageBox.Show(message, success ? "Success" : "Error", DialogAction.None);
            }
        }

        /// <summary>
        /// Leave is enabled only while the current map belongs to a listed instance. It is
        /// evaluated against Instances as last set by UpdateInstanceList, not the reply to the
        /// requests enqueued just before it in the VisibleChanged handler.
        /// </summary>
        public void UpdateButtonStates()
        {
            bool inInstance = IsPlayerInInstance();

            if (LeaveInstanceButton != null)
            {
                LeaveInstanceButton.Enabled = inInstance;
            }
        }

        private bool IsPlayerInInstance()
        {
            if (GameScene.Game?.MapControl?.MapInfo == null) return false;

            // Compares map indexes, so being on any map whose index matches an entry's MapIndex
            // counts as being inside an instance.
            return Instances.Any(x => x.MapIndex == GameScene.Game.MapControl.MapInfo.Index);
        }


        protected override void Dispose(bool disposing)
        {
            // The base window is released first. The IsDisposed guards below then skip any control
            // that is already released.
            base.Dispose(disposing);

            if (disposing)
            {
                if (RefreshButton != null)
                {
                    if (!RefreshButton.IsDisposed) RefreshButton.Dispose();
                    RefreshButton = null;
                }

                if (TeleportButton != null)
                {
                    if (!TeleportButton.IsDisposed) TeleportButton.Dispose();
                    TeleportButton = null;
                }

                if (CloseButton != null)
                {
                    if (!CloseButton.IsDisposed) CloseButton.Dispose();
                    CloseButton = null;
                }

                if (InstanceTab != null)
                {
                    if (!InstanceTab.IsDisposed) InstanceTab.Dispose();
                    InstanceTab = null;
                }

                for (int i = 0; i < InstanceLabels.Count; i++)
                {
                    if (InstanceLabels[i] != null)
                    {
                        if (!InstanceLabels[i].IsDisposed) InstanceLabels[i].Dispose();
                        InstanceLabels[i] = null;
                    }
                }
                InstanceLabels.Clear();
                // The list references are set to null after clearing, so any later call that uses
                // them after disposal would throw.
                InstanceLabels = null;

                if (_SelectedLabel != null)
                {
                    if (!_SelectedLabel.IsDisposed) _SelectedLabel.Dispose();
                    _SelectedLabel = null;
                }

                Instances?.Clear();
                Instances = null;
            }
        }

    }

    // Instance information structure for client
    public class InstanceInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int MinPlayers { get; set; }
        public int MaxPlayers { get; set; }
        public int CurrentPlayers { get; set; }
        public int MinLevel { get; set; }
        public int MaxLevel { get; set; }
        public bool Enabled { get; set; }
        public string Description { get; set; }
    }
}

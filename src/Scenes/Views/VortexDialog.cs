/*
 * Shows a window listing vortex points and lets the player ask to teleport to one or remove one.
 * The constructor lays out a tab and three buttons, then queues a request for the list.
 * UpdateVortexList later builds one clickable label per point, and each label keeps its point in
 * Tag. The selected label is held in SelectedLabel, whose setter recolours the old and new labels
 * and refreshes the buttons, so Teleport and Remove are enabled only while a label is selected.
 * Both buttons read the point back from the selected label's Tag and queue a packet carrying its
 * Index.
 */
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library.Network.ClientPackets;
using Library.Network.ServerPackets;
using S = Library.Network.ServerPackets;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Client.Scenes.Views
{
    public sealed class VortexDialog : DXWindow
    {
        #region Properties

        public DXTab VortexTab;

        public DXButton TeleportButton, RemoveButton, CloseButton;

        private DXLabel _SelectedLabel;
        public DXLabel SelectedLabel
        {
            get => _SelectedLabel;
            set
            {
                // Returning early when the value is unchanged skips the repaint and the button
                // refresh when the same label is clicked again.
                if (_SelectedLabel == value) return;

                var oldValue = _SelectedLabel;
                _SelectedLabel = value;

                OnSelectedLabelChanged(oldValue, value);
            }
        }
        /// <summary>
        /// Puts the old label back to the gold list colour with no background and shows the new one
        /// in white on dark grey. Either argument may be null, so setting the selection to null
        /// only clears the highlight.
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
                nValue.BackColour = Color.FromArgb(25, 25, 25);
            }

            UpdateButtons();
        }

        public override WindowType Type => WindowType.VortexDialog;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => true;

        /// <summary>
        /// UpdateVortexList keeps this list and VortexLabels in step, so the label at position i
        /// shows the point at position i.
        /// </summary>
        public List<ClientVortexPoint> VortexPoints = new List<ClientVortexPoint>();
        public List<DXLabel> VortexLabels = new List<DXLabel>();

        #endregion

        public VortexDialog()
        {
            TitleLabel.Text = "Vortex Points";
            HasFooter = true;

            // The tab control stops 50 pixels above the bottom of the 300-pixel client area, which
            // leaves room for the button row at y 270.
            SetClientSize(new Size(400, 300));

            DXTabControl tabControl = new DXTabControl
            {
                Parent = this,
                Location = new Point(ClientArea.X, ClientArea.Y + 10),
                Size = new Size(ClientArea.Width, ClientArea.Height - 50)
            };

            VortexTab = new DXTab { Parent = tabControl };
            VortexTab.TabButton.Label.Text = "Vortex Points";

            TeleportButton = new DXButton
            {
                Size = new Size(80, SmallButtonHeight),
                Location = new Point(10, 270),
                Parent = this,
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Teleport", ForeColour = Color.White },
                Enabled = false
            };
            TeleportButton.MouseClick += TeleportButton_MouseClick;

            RemoveButton = new DXButton
            {
                Size = new Size(80, SmallButtonHeight),
                Location = new Point(100, 270),
                Parent = this,
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Remove", ForeColour = Color.White },
                Enabled = false
            };
            RemoveButton.MouseClick += RemoveButton_MouseClick;

            CloseButton = new DXButton
            {
                Size = new Size(80, SmallButtonHeight),
                Location = new Point(310, 270),
                Parent = this,
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Close", ForeColour = Color.White }
            };
            CloseButton.MouseClick += (o, e) => Visible = false;

            // The list arrives later through UpdateVortexList. Until then the tab is empty and
            // Teleport and Remove stay disabled.
            RequestVortexList();
        }

        #region Methods

        public void RequestVortexList()
        {
            CEnvir.Enqueue(new RequestVortexList());
        }

        public void UpdateVortexList(List<ClientVortexPoint> vortexPoints)
        {
            // A null argument becomes an empty list, so the call then only removes the old labels.
            VortexPoints = vortexPoints ?? new List<ClientVortexPoint>();

            foreach (var label in VortexLabels)
                label.Dispose();

            VortexLabels.Clear();
            // None of the old labels survives the rebuild, so the selection is cleared, and the
            // setter disables Teleport and Remove.
            SelectedLabel = null;

            for (int i = 0; i < VortexPoints.Count; i++)
            {
                var vortexPoint = VortexPoints[i];

                // Rows start at y 10 and are 25 pixels apart. For example, the third point (i = 2)
                // is placed at y 60, and its text shows the name followed by the coordinates in
                // parentheses.
                var label = new DXLabel
                {
                    Parent = VortexTab,
                    Location = new Point(10, 10 + i * 25),
                    Size = new Size(VortexTab.Size.Width - 20, 20),
                    Text = $"{vortexPoint.Name} ({vortexPoint.Location.X},{vortexPoint.Location.Y})",
                    ForeColour = Color.FromArgb(198, 166, 99),
                    Tag = vortexPoint // Store the vortex point in the label's Tag
                };

                label.MouseClick += VortexLabel_MouseClick;

                VortexLabels.Add(label);
            }

            UpdateButtons();
        }

        private void UpdateButtons()
        {
            bool hasSelection = SelectedLabel != null;
            TeleportButton.Enabled = hasSelection;
            RemoveButton.Enabled = hasSelection;
        }

        #endregion

        #region Event Handlers

        private void VortexLabel_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicks from senders that are not labels are ignored.
            if (sender is DXLabel label)
            {
                // Deselect previous label
                if (SelectedLabel != null)
                    SelectedLabel.ForeColour = Color.FromArgb(198, 166, 99);

                // Select new label
                SelectedLabel = label;
                if (SelectedLabel != null)
                    SelectedLabel.ForeColour = Color.White;

                UpdateButtons();
            }
        }

        private void TeleportButton_MouseClick(object sender, MouseEventArgs e)
        {
            // The point comes from the Tag set in UpdateVortexList. If nothing is selected, or the
            // Tag is not a ClientVortexPoint, nothing is sent.
            var selectedVortex = SelectedLabel?.Tag as ClientVortexPoint;
            if (selectedVortex != null)
            {
                // Only the point's Index is sent, and the dialog hides without waiting for a
                // reply.
                CEnvir.Enqueue(new VortexTeleport { VortexIndex = selectedVortex.Index });
                // Close the dialog after teleporting
                Visible = false;
            }
        }

        private void RemoveButton_MouseClick(object sender, MouseEventArgs e)
        {
            var selectedVortex = SelectedLabel?.Tag as ClientVortexPoint;
            if (selectedVortex != null)
            {
                // The label stays in the list after the removal is requested and only the
                // selection is cleared. The shown rows change only when UpdateVortexList runs
                // again.
                CEnvir.Enqueue(new VortexRemove { VortexIndex = selectedVortex.Index });
                SelectedLabel = null;
                UpdateButtons();
            }
        }

        protected override void Dispose(bool disposing)
        {
            // base.Dispose runs first. After that, the point list and the label list are emptied
            // and set to null.
            base.Dispose(disposing);

            if (disposing)
            {
                VortexPoints?.Clear();
                VortexPoints = null;

                foreach (var label in VortexLabels)
                    label?.Dispose();

                VortexLabels?.Clear();
                VortexLabels = null;

                SelectedLabel = null;
            }
        }

        #endregion
    }
}

/*
 * An admin window for choosing the NPC face portrait shown for each tameable monster. The
 * constructor fills a combo box with tameable monsters sorted by name and preselects the first.
 * The number box is reloaded from the game scene's current portrait index whenever the selection
 * changes or the window becomes visible. Apply enqueues a packet with the selected monster's index
 * and the typed number; the field is not changed after sending.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using Library.SystemModels;

namespace Client.Scenes.Views
{
    public sealed class BeastmasterPortraitAdminDialog : DXWindow
    {
        private readonly DXComboBox _monsterCombo;
        private readonly DXNumberBox _portraitBox;
        private readonly DXButton _applyButton;

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public BeastmasterPortraitAdminDialog()
        {
            TitleLabel.Text = "Beastmaster portraits";
            SetClientSize(new Size(420, 200));

            Movable = true;

            DXLabel hint = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 8),
                Size = new Size(ClientArea.Width - 20, 36),
                Text = "NPCface index for each tame mob. 0 = use that mob's default Image. Changes apply to all players after save.",
                ForeColour = Color.LightGray
            };

            DXLabel monsterLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 48),
                Text = "Monster:"
            };

            _monsterCombo = new DXComboBox
            {
                Parent = this,
                Location = new Point(ClientArea.X + 80, ClientArea.Y + 44),
                Size = new Size(ClientArea.Width - 95, 16),
                DropDownHeight = 220
            };

            DXListBoxItem first = null;
            // If monster data is not loaded, the combo stays empty, so both the refresh and Apply
            // return early because no MonsterInfo is selected.
            if (Globals.MonsterInfoList?.Binding != null)
            {
                foreach (MonsterInfo m in Globals.MonsterInfoList.Binding
                             .Where(x => x.CanTame)
                             .OrderBy(x => x.MonsterName))
                {
                    DXListBoxItem item = new DXListBoxItem
                    {
                        Parent = _monsterCombo.ListBox,
                        Label = { Text = m.MonsterName ?? $"#{m.Index}" },
                        Item = m
                    };
                    if (first == null) first = item;
                }
            }

            // This preselection runs before the SelectedItemChanged handler is attached below, so
            // it does not fill the number box; that happens when the window is first shown.
            if (first != null)
                _monsterCombo.ListBox.SelectedItem = first;

            _monsterCombo.SelectedItemChanged += (o, e) => RefreshPortraitField();

            DXLabel pLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 82),
                Text = "NPCface #:"
            };

            _portraitBox = new DXNumberBox
            {
                Parent = this,
                Location = new Point(ClientArea.X + 100, ClientArea.Y + 78),
                MinValue = 0,
                MaxValue = 99999
            };

            _applyButton = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.X + 200, ClientArea.Y + 76),
                Size = new Size(100, 28),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Apply" }
            };
            _applyButton.MouseClick += (o, e) =>
            {
                // Without admin rights, a click does nothing and gives no message.
                if (GameScene.Game?.User == null || !GameScene.Game.User.CanUseAdminTools) return;
                if (!(_monsterCombo.SelectedItem is MonsterInfo mi)) return;
                // The box value is cast to int for the packet.
                CEnvir.Enqueue(new SetBeastmasterPortrait { MonsterIndex = mi.Index, PortraitIndex = (int)_portraitBox.Value });
            };

            // Reloading on every show picks up any changes to the mapping made while the window
            // was hidden.
            VisibleChanged += (o, e) =>
            {
                if (Visible)
                    RefreshFromServer();
            };
        }

        /// <summary>
        /// Re-reads the selected monster's index from the game scene's local lookup; this method
        /// sends no request itself.
        /// </summary>
        public void RefreshFromServer()
        {
            RefreshPortraitField();
        }

        private void RefreshPortraitField()
        {
            if (!(_monsterCombo.SelectedItem is MonsterInfo mi)) return;
            int idx = GameScene.Game.GetBeastmasterPortraitIndex(mi);
            _portraitBox.Value = idx;
        }
    }
}

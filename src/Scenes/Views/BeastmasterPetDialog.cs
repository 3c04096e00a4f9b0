/*
 * Shows a window listing tameable monsters to Beastmaster players, using a fixed pool of six
 * reusable rows that a vertical scroll bar pages through. When the window becomes visible it
 * checks the user's class and hides itself for other classes. Otherwise it rebuilds a name-sorted
 * catalog from the global monster list and fills the rows starting at the scroll offset. Each row
 * shows the kill count and learned state from the game scene's progress lookup. Its Spawn button
 * re-checks class and learned state before enqueueing a summon packet.
 */
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using Library.SystemModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Client.Scenes.Views
{
    public sealed class BeastmasterPetDialog : DXWindow
    {
        /// <summary>
        /// Six rows of 44 pixels make the list panel 264 pixels tall; the rows are rebound while
        /// scrolling rather than created per monster.
        /// </summary>
        private const int VisibleRows = 6;
        private const int RowHeight = 44;

        private DXControl _listPanel;
        private DXVScrollBar _scrollBar;

        public override WindowType Type => WindowType.BeastmasterPetBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        private readonly List<MonsterInfo> _catalog = new List<MonsterInfo>();
        private readonly BeastmasterPetRow[] _rows = new BeastmasterPetRow[VisibleRows];

        public BeastmasterPetDialog()
        {
            HasTitle = true;
            TitleLabel.Text = "BeastMaster";

            Movable = true;
            SetClientSize(new Size(420, 320));

            int innerLeft = ClientArea.X + 8;
            int innerTop = ClientArea.Y + 8;
            // Leaves a 22 pixel right margin with a floor of 120; for example, a client area
            // spanning x 10 to 430 gives innerLeft 18 and listW 390.
            int listW = Math.Max(120, ClientArea.Right - innerLeft - 22);
            int listH = VisibleRows * RowHeight;

            _listPanel = new DXControl
            {
                Parent = this,
                Location = new Point(innerLeft, innerTop),
                Size = new Size(listW, listH)
            };

            // The bar overlaps the panel's last 12 pixels, which is why rows are 18 pixels
            // narrower than the panel. MaxValue stays 0 until a catalog is built.
            _scrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(innerLeft + listW - 12, innerTop),
                Size = new Size(14, listH),
                VisibleSize = VisibleRows,
                MinValue = 0,
                MaxValue = 0,
                Change = 1
            };
            _scrollBar.ValueChanged += (s, ev) => RefreshRows();

            for (int i = 0; i < VisibleRows; i++)
            {
                _rows[i] = new BeastmasterPetRow
                {
                    Parent = _listPanel,
                    Location = new Point(0, i * RowHeight),
                    Size = new Size(listW - 18, RowHeight - 4),
                    Visible = false
                };
                // Rows, the panel and the window all forward the wheel to the bar, so scrolling
                // works wherever the pointer sits over the dialog.
                _rows[i].MouseWheel += _scrollBar.DoMouseWheel;
            }

            _listPanel.MouseWheel += _scrollBar.DoMouseWheel;
            MouseWheel += (s, ev) => _scrollBar.DoMouseWheel(s, ev);

            VisibleChanged += (s, ev) =>
            {
                // Only the change to visible does work. Setting Visible to false below raises this
                // handler again, and that call returns here.
                if (!Visible) return;

                if (GameScene.Game?.User == null || GameScene.Game.User.Class != MirClass.Beastmaster)
                {
                    Visible = false;
                    GameScene.Game?.ReceiveChat("Only Beast Masters can open the beast bestiary.", MessageType.System);
                    return;
                }

                RefreshCatalogAndRows();
            };
        }

        /// <summary>
        /// Redraws the current page from the existing catalog so kill counts and learned states
        /// update; newly tameable monsters only appear after the next reopen rebuilds the catalog.
        /// </summary>
        public void RefreshPortraitRows()
        {
            if (!Visible) return;
            RefreshRows();
        }

        private void RefreshCatalogAndRows()
        {
            _catalog.Clear();

            // With no monster list the catalog stays empty and neither the scroll bar nor the rows
            // are updated.
            if (Globals.MonsterInfoList?.Binding == null) return;

            foreach (var m in Globals.MonsterInfoList.Binding)
            {
                if (m == null) continue;
                if (!m.CanTame) continue;
                int slot = GameScene.Game.GetBeastmasterPortraitIndex(m);
                // A monster is dropped only when it has neither an image nor a positive portrait
                // slot.
                if (m.Image == MonsterImage.None && slot <= 0) continue;
                _catalog.Add(m);
            }

            _catalog.Sort((a, b) => string.Compare(a.MonsterName, b.MonsterName, StringComparison.OrdinalIgnoreCase));

            // With ten entries and Value 8, the test 8+6 > 10 clamps Value to 4, so the last page
            // shows entries 4 to 9. With three entries the clamp gives 0 and the bar is hidden.
            _scrollBar.MaxValue = _catalog.Count;
            _scrollBar.Visible = _catalog.Count > VisibleRows;
            if (_scrollBar.Value + VisibleRows > _catalog.Count)
                _scrollBar.Value = Math.Max(0, _catalog.Count - VisibleRows);

            RefreshRows();
        }

        private void RefreshRows()
        {
            // Row i shows catalog entry Value+i. With Value 4 and seven entries, rows 0 to 2 show
            // entries 4 to 6 and rows 3 to 5 are hidden.
            int start = _scrollBar.Value;
            for (int i = 0; i < VisibleRows; i++)
            {
                int idx = start + i;
                if (idx >= _catalog.Count)
                {
                    _rows[i].Visible = false;
                    continue;
                }

                var info = _catalog[idx];
                // Progress is looked up fresh on every refresh and may be null, which Apply treats
                // as unlearned with zero kills.
                var prog = GameScene.Game.GetBeastmasterProgress(info);
                _rows[i].Apply(info, prog);
                _rows[i].Visible = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Only the array slots are cleared, after the base class has disposed.
            if (disposing)
            {
                for (int i = 0; i < _rows.Length; i++)
                    _rows[i] = null;
            }
        }

        /// <summary>
        /// One list entry that Apply rebinds to a monster; the Spawn handler reads whichever
        /// monster is bound at click time.
        /// </summary>
        private sealed class BeastmasterPetRow : DXControl
        {
            public DXLabel NameLabel;
            public DXLabel StatusLabel;
            public DXButton SpawnButton;

            /// <summary>
            /// Null until the first Apply, and a click in that state does nothing.
            /// </summary>
            private MonsterInfo _info;

            public BeastmasterPetRow()
            {
                Border = true;
                BorderColour = Color.FromArgb(120, 90, 60);

                NameLabel = new DXLabel
                {
                    Parent = this,
                    Location = new Point(8, 4),
                    Size = new Size(220, 18),
                    ForeColour = Color.White,
                    DrawFormat = TextFormatFlags.VerticalCenter
                };

                StatusLabel = new DXLabel
                {
                    Parent = this,
                    Location = new Point(8, 22),
                    Size = new Size(220, 18),
                    ForeColour = Color.Gold,
                    DrawFormat = TextFormatFlags.VerticalCenter
                };

                SpawnButton = new DXButton
                {
                    Parent = this,
                    Location = new Point(240, 8),
                    Size = new Size(72, 28),
                    ButtonType = ButtonType.SmallButton,
                    Label = { Text = "Spawn" }
                };
                SpawnButton.MouseClick += (o, e) =>
                {
                    if (_info == null) return;
                    if (GameScene.Game.User.Class != MirClass.Beastmaster)
                    {
                        GameScene.Game.ReceiveChat("Only Beast Masters can summon pets from this book.", MessageType.System);
                        return;
                    }

                    // Fetched again at click time rather than trusting the button state, so
                    // progress that changed since the last Apply is respected.
                    var prog = GameScene.Game.GetBeastmasterProgress(_info);
                    if (prog == null || !prog.Learned)
                    {
                        GameScene.Game.ReceiveChat("You have not learned this beast yet (RNG on each kill).", MessageType.System);
                        return;
                    }

                    // Only the monster's index is sent.
                    CEnvir.Enqueue(new BeastmasterSummonPet { MonsterIndex = _info.Index });
                };
            }

            public void Apply(MonsterInfo info, ClientBeastmasterProgress prog)
            {
                _info = info;
                NameLabel.Text = info.MonsterName ?? "";
                long kills = prog?.KillCount ?? 0;
                bool learned = prog?.Learned == true;

                StatusLabel.Text = learned ? $"Learned  |  Kills: {kills}" : $"Unlearned  |  Kills: {kills}";
                StatusLabel.ForeColour = learned ? Color.LightGreen : Color.Gray;

                // Enabled only when learned and the user is a Beastmaster; the click handler
                // repeats both checks independently.
                SpawnButton.Enabled = learned && GameScene.Game.User.Class == MirClass.Beastmaster;
                SpawnButton.Hint = learned
                    ? "Summon or recall this pet"
                    : $"Your kills toward this beast: {kills}. Learning is random each kill (see server BeastmasterLearnChancePercent).";
            }
        }
    }
}

/*
 * Builds a scrollable list of achievement rows, one for each entry in
 * Globals.AchievementInfoList.Binding. Follow-up achievements are hidden until the achievement
 * they require is marked completed in GameScene.Game.AchievementProgress. UpdateCells disposes the
 * current rows and rebuilds them, sums their heights into the scroll bar's range, and then
 * positions them with UpdateLocations. Scrolling and the mouse wheel call UpdateLocations again.
 * Each AchievementCell reads progress from the shared game state: a monster kill count for Kill
 * achievements that name a monster, and the progress entry otherwise. It shows that progress as
 * text and as a partial fill drawn over its bar.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Client.Controls;
using Library;
using Client.Envir;
using Client.UserModels;
using Library.SystemModels;
using C = Library.Network.ClientPackets;
using SD = System.Drawing;
using System.Windows.Forms;
using System.Linq;

namespace Client.Scenes.Views
{
    public sealed class AchievementDialog : DXWindow
    {
        #region Properties

        public DXControl CellsPanel;
        public DXVScrollBar ScrollBar;
        /// <summary>
        /// Keeps the scroll bar docked inside the right edge of CellsPanel. It is 14 wide, 2 pixels
        /// shorter than the panel, and placed at x = panel width - 16.
        /// </summary>
        public override void OnSizeChanged(Size oValue, Size nValue)
        {
            base.OnSizeChanged(oValue, nValue);

            ScrollBar.Size = new Size(14, CellsPanel.Size.Height - 2);
            ScrollBar.Location = new Point(CellsPanel.Size.Width - 16, 0);
        }

        public override WindowType Type => WindowType.AchievementBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => true;

        public List<AchievementCell> Achievements = new List<AchievementCell>();

        #endregion

        public AchievementDialog()
        {
            TitleLabel.Text = "Achievements";

            HasFooter = true;

            CellsPanel = new DXControl
            {
                Parent = this,
                Location = new Point(8, 34),
                Size = new Size(335, 385),
                Border = true,
                BorderColour = Color.FromArgb(198, 166, 99),
            };

            ScrollBar = new DXVScrollBar { Parent = CellsPanel };
            // Scrolling only moves the existing cells; it never rebuilds them.
            ScrollBar.ValueChanged += (o, e) => UpdateLocations();

            UpdateCells();

            SetClientSize(new Size(335, 381));
        }

        public void UpdateCells()
        {
            // Walks backwards so that RemoveAt never shifts an index that has not been visited
            // yet. Null entries are skipped.
            for (int i = Achievements.Count - 1; i >= 0; i--)
            {
                if (Achievements[i] == null) continue;
                Achievements[i].Dispose();
                Achievements[i] = null;
                Achievements.RemoveAt(i);
            }

            foreach (AchievementInfo achievement in Globals.AchievementInfoList.Binding)
            {
                // If this achievement is a follow-up to another, skip if player hasn't completed the required one yet.
                if (achievement.RequireAchievement != null)
                {
                    // If AchievementProgress is null, the ?. yields null for prev, so the
                    // follow-up stays hidden just as if it were incomplete.
                    ClientAchievementProgress prev = GameScene.Game.AchievementProgress?
                        .FirstOrDefault(x => x.Index == achievement.RequireAchievement.Index);
                    if (prev == null || !prev.Completed) continue;
                }

                AchievementCell achievementCell = new AchievementCell
                {
                    Parent = CellsPanel,
                    Info = achievement,
                };
                // The reward goes into the cell's single grid slot with a count of 1.
                if (achievement.Reward != null)
                    achievementCell.ItemGrid.Grid[0].Item = new ClientUserItem(achievement.Reward, 1);

                // The wheel over a cell is forwarded to the scroll bar, so the list scrolls
                // wherever the pointer is.
                achievementCell.MouseWheel += ScrollBar.DoMouseWheel;

                Achievements.Add(achievementCell);
                // Fills the progress label from the current game state.
                achievementCell.Refresh();
            }



            // Total content height is 2 plus each cell's height plus a 3-pixel gap. Four 70-high
            // cells give 2 + 4 × 73 = 294, which is under the panel's visible 385.
            int height = 2;
            foreach (DXControl control in CellsPanel.Controls)
            {
                if (!(control is AchievementCell)) continue;
                height += control.Size.Height + 3;
            }
            ScrollBar.MaxValue = height;
            ScrollBar.VisibleSize = CellsPanel.Size.Height;
            UpdateLocations();
            UpdateLocations();
        }

        public void UpdateLocations()
        {
            // Cells are stacked at x 5, starting 5 pixels below the top and shifted up by the
            // scroll value. At scroll 0 the first three cells sit at y 5, 78 and 151.
            int y = -ScrollBar.Value + 5;
            foreach (DXControl control in CellsPanel.Controls)
            {
                if (!(control is AchievementCell)) continue;
                control.Location = new Point(5, y);

                y += control.Size.Height + 3;
            }
        }

        /// <summary>
        /// Repositions the cells after the base wheel handling, so their locations follow any
        /// change in the scroll value.
        /// </summary>
        public override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            UpdateLocations();
        }

        /// <summary>
        /// The base dispose runs first. The scroll bar is disposed only if it is not disposed
        /// already, and the cell list is emptied and released.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (ScrollBar != null)
                {
                    if (!ScrollBar.IsDisposed) ScrollBar.Dispose();
                    ScrollBar = null;
                }

                if (Achievements != null)
                {
                    Achievements.Clear();
                    Achievements = null;
                }
            }
        }


    }

    /// <summary>
    /// A fixed 310 × 70 row that shows one achievement: its name, description, a progress bar with
    /// text, and a read-only reward slot.
    /// </summary>
    public sealed class AchievementCell : DXControl
    {
        #region Properties

        private AchievementInfo _Info;

        /// <summary>
        /// Assigning the same reference does nothing. Any other value is stored and then passed to
        /// OnInfoChanged along with the old value.
        /// </summary>
        public AchievementInfo Info
        {
            get { return _Info; }
            set
            {
                if (_Info == value) return;

                var oldValue = _Info;
                _Info = value;

                OnInfoChanged(oldValue, value);
            }
        }
        public event EventHandler<EventArgs> InfoChanged;
        /// <summary>
        /// Reads Info directly rather than nValue, so Info must be non-null here. It updates the
        /// labels, refreshes the progress and then raises InfoChanged.
        /// </summary>
        public void OnInfoChanged(AchievementInfo oValue, AchievementInfo nValue)
        {
            NameLabel.Text = Info.AchievementName;
            DescriptionLabel.Text = Info.AchievementDescription;
            Refresh();
            InfoChanged?.Invoke(this, EventArgs.Empty);
        }

        public DXImageControl ExperienceBar;

        public DXLabel NameLabel, DescriptionLabel, ExperienceLabel;


        public DXItemGrid ItemGrid;
        /// <summary>
        /// A one-slot backing array handed to ItemGrid; the dialog sets the reward through Grid[0].
        /// </summary>
        public ClientUserItem[] ItemArray;

        #endregion

        public AchievementCell()
        {
            Size = new Size(310, 70);
            DrawTexture = true;
            BackColour = Color.FromArgb(25, 20, 0);

            ExperienceBar = new DXImageControl
            {
                Parent = this,
                LibraryFile = LibraryFile.DragonRepairC,
                Location = new Point(12, 36),
                Index = 68,
                IsControl = false,
            };
            ExperienceBar.AfterDraw += ExperienceBarAfterDraw;

            NameLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(8, 6),
                ForeColour = Color.White,
                IsControl = false,
            };

            DescriptionLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(8, 50),
                ForeColour = Color.White,
                IsControl = false,
            };

            ExperienceLabel = new DXLabel
            {
                Parent = this,
                IsControl = false,
            };

            // Right-aligns the progress text so that its right edge sits at x 242, y 20. The
            // position is recomputed whenever a text change resizes the label.
            ExperienceLabel.SizeChanged += (o, e) => ExperienceLabel.Location = new Point(242 - ExperienceLabel.Size.Width, 20);

            ItemArray = new ClientUserItem[1];

            ItemGrid = new DXItemGrid
            {
                Parent = this,
                Location = new Point(Size.Width - 50, 15),
                GridSize = new Size(1, 1),
                ItemGrid = ItemArray,
                ReadOnly = true
            };
        }

        public override void OnMouseEnter()
        {

        }
        public override void OnMouseLeave()
        {

        }

        /// <summary>
        /// Runs after image 68 of the bar has drawn and overlays fill image 69, centred within it.
        /// Progress is chosen the same way as in Refresh. The method returns without drawing if
        /// there is no matching kill or progress entry, or if the image cannot be created.
        /// </summary>
        private void ExperienceBarAfterDraw(object sender, EventArgs e)
        {
            decimal currAmount = 0;

            if (Info.Monster != null && Info.Type == AchievementType.Kill)
            {
                var monster = GameScene.Game.UserMonsters?.FirstOrDefault(u => u.Info == Info.Monster);
                if (monster == null)
                    return;
                currAmount = monster.KillCount;
            }
            else
            {
                var achievement = GameScene.Game.AchievementProgress?.FirstOrDefault(x => x.Index == Info.Index);
                if (achievement == null)
                    return;
                currAmount = achievement.CurrentAmount;
            }

            MirImage image = ExperienceBar.Library.CreateImage(69, ImageType.Image);
            if (image == null)
                return;

            int x = (ExperienceBar.Size.Width - image.Width) / 2,
                y = (ExperienceBar.Size.Height - image.Height) / 2;
            // The ratio of current to required amount is clamped to 0..1, and a required amount of
            // zero or less gives 0. For example, 30 kills of 120 gives 0.25, so a fill 200 pixels
            // wide would draw 50.
            float percent = Info.Amount <= 0 ? 0 : (float)Math.Min(1.0m, Math.Max(0m, currAmount / Info.Amount));

            if (percent == 0)
                return;

            // Draws the fill at the bar's display position plus the centring offset. Only the
            // width is scaled, so the fill grows from left to right.
            PresentTexture(image.Image, this,
                new SD.Rectangle(ExperienceBar.DisplayArea.X + x, ExperienceBar.DisplayArea.Y + y, (int)(image.Width * percent), image.Height),
                Color.White, ExperienceBar);
        }

        /// <summary>
        /// Updates only the progress label. For Kill achievements with a monster, it uses the kill
        /// count and treats reaching Amount as completion. Otherwise it uses the progress entry's
        /// CurrentAmount and Completed. If no entry exists, the label is left unchanged.
        /// </summary>
        public void Refresh()
        {
            long experience = 0;
            bool completed = false;
            if (Info.Monster != null && Info.Type == AchievementType.Kill)
            {
                var monster = GameScene.Game.UserMonsters?.FirstOrDefault(x => x.Info == Info.Monster);
                if (monster == null)
                    return;

                experience = monster.KillCount;
                completed = monster.KillCount >= Info.Amount;
            }
            else
            {
                var achievement = GameScene.Game.AchievementProgress?.FirstOrDefault(x => x.Index == Info.Index);
                if (achievement == null)
                    return;

                experience = achievement.CurrentAmount;
                completed = achievement.Completed;
            }

            // Either the completed flag or reaching the amount is enough. Otherwise progress shows
            // as current/required, for example 7 of 10 shows "7/10".
            if (completed || experience >= Info.Amount)
            {
                ExperienceLabel.Text = "Complete";
                ExperienceLabel.ForeColour = Color.Green;
            }
            else
            {
                ExperienceLabel.Text = string.Format("{0}/{1}", experience, Info.Amount);
                ExperienceLabel.ForeColour = Color.White;
            }

        }

        /// <summary>
        /// After the base dispose, it clears the item array, Info and the InfoChanged subscribers.
        /// It then disposes each child control that is not already disposed and drops its
        /// reference.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                ItemArray = null;

                _Info = null;

                InfoChanged = null;

                if (ExperienceBar != null)
                {
                    if (!ExperienceBar.IsDisposed) ExperienceBar.Dispose();
                    ExperienceBar = null;
                }


                if (NameLabel != null)
                {
                    if (!NameLabel.IsDisposed) NameLabel.Dispose();
                    NameLabel = null;
                }

                if (DescriptionLabel != null)
                {
                    if (!DescriptionLabel.IsDisposed) DescriptionLabel.Dispose();
                    DescriptionLabel = null;
                }

                if (ExperienceLabel != null)
                {
                    if (!ExperienceLabel.IsDisposed) ExperienceLabel.Dispose();
                    ExperienceLabel = null;
                }

                if (ItemGrid != null)
                {
                    if (!ItemGrid.IsDisposed) ItemGrid.Dispose();
                    ItemGrid = null;
                }
            }
        }
    }
}

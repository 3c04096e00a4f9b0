/*
 * Shows the player's codex collections grouped into categories. The player picks a category, then
 * a collection, and sees its required items with registration progress and its reward stats. New
 * data enters through UpdateCodexInfo, which rebuilds the category map and then redraws three
 * parts in order: category buttons, collection buttons and the details panel. Each redraw disposes
 * the controls it created last time, which are kept in lists, and builds fresh ones; each scroll
 * bar's value picks the first row shown. Showing the window or pressing Refresh enqueues a
 * CodexRequestInfo, and clicking a required item looks for a matching inventory item and enqueues
 * a CodexRegisterItem for it.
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
using System.Linq;
using System.Windows.Forms;

namespace Client.Scenes.Views
{
    public sealed class CodexDialog : DXWindow
    {
        #region Properties

        public override WindowType Type => WindowType.CodexBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        /// <summary>
        /// The Value of each list scroll bar is the index of the first entry drawn. MaxValue and
        /// VisibleSize are reset on every redraw of that list.
        /// </summary>
        private DXVScrollBar CategoryScrollBar;
        private DXVScrollBar CollectionListScrollBar;
        /// <summary>
        /// Parent of the name, description and progress controls, and of the item cells that
        /// UpdateCollectionDetails rebuilds.
        /// </summary>
        private DXControl CollectionDetailsPanel;
        private DXControl RewardsPanel;
        private DXLabel CollectionNameLabel;
        private DXLabel CollectionDescriptionLabel;
        private DXLabel ProgressLabel;
        private DXControl ProgressBarBackground;
        private DXControl ProgressBarFill;
        private DXLabel RewardsTitleLabel;

        /// <summary>
        /// The next five lists hold the controls built by the redraw methods, so the next redraw
        /// can dispose them before building replacements.
        /// </summary>
        private List<DXButton> CategoryButtons = new List<DXButton>();
        private List<DXButton> CollectionButtons = new List<DXButton>();
        private List<DXItemCell> ItemCells = new List<DXItemCell>();
        private List<DXControl> RegisteredOverlays = new List<DXControl>();
        private List<DXLabel> RewardStatLabels = new List<DXLabel>();

        /// <summary>
        /// Replaced as a whole by UpdateCodexInfo, and a null argument becomes an empty list.
        /// CategorizeCodexes reads only this list.
        /// </summary>
        public List<ClientUserCodex> Codexes = new List<ClientUserCodex>();
        /// <summary>
        /// After CategorizeCodexes this map always has an "All" key holding every codex. Each codex
        /// is also added under its own category or an inferred one.
        /// </summary>
        private Dictionary<string, List<ClientUserCodex>> CategorizedCodexes = new Dictionary<string, List<ClientUserCodex>>();
        /// <summary>
        /// Must match a key of CategorizedCodexes to be highlighted. UpdateCodexInfo resets it to
        /// "All" when the key disappears.
        /// </summary>
        private string SelectedCategory = "All";
        /// <summary>
        /// Null makes the details panel clear its labels and show EmptyMessageLabel.
        /// </summary>
        private ClientUserCodex SelectedCodex = null;
        /// <summary>
        /// Holds the same list object that is stored in CategorizedCodexes, not a copy. The
        /// collection scroll offset indexes into it.
        /// </summary>
        private List<ClientUserCodex> CurrentCategoryCollections = new List<ClientUserCodex>();
        /// <summary>
        /// Kept as a field because UpdateCollectionListDisplay places its buttons relative to this
        /// X after the constructor has finished.
        /// </summary>
        private int collectionListX;
        private DXLabel EmptyMessageLabel;

        #endregion

        #region Constructor

        /// <summary>
        /// Builds only the fixed layout. Category and collection buttons, item cells and reward
        /// labels do not exist until data arrives through UpdateCodexInfo.
        /// </summary>
        public CodexDialog()
        {
            TitleLabel.Text = "Codex";
            SetClientSize(new Size(880, 550));
            Movable = true;
            // The columns are laid out left to right: categories (150), collections (150), details
            // (350), rewards (200), with 5 to 10 pixel gaps inside the 880-pixel client area.
            int leftPanelWidth = 150;
            int leftPanelX = ClientArea.X + 5;
            int leftPanelY = ClientArea.Y + 5;
            int leftPanelHeight = ClientArea.Height - 10;

            DXLabel categoryLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(leftPanelX, leftPanelY),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 10F, FontStyle.Bold),
                Text = "Categories",
                IsControl = false
            };

            int categoryStartY = leftPanelY + 25;
            // Starts empty, with MaxValue 0. UpdateCategoryDisplay sets the real range once
            // categories exist, and a VisibleSize of 10 matches the ten category buttons it draws
            // at most.
            CategoryScrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(leftPanelX + leftPanelWidth - 14, categoryStartY),
                Size = new Size(14, leftPanelHeight - 30),
                VisibleSize = 10,
                MaxValue = 0,
                MinValue = 0,
                Change = 1
            };
            // Scrolling only changes the offset, so the buttons are rebuilt from the new first
            // index.
            CategoryScrollBar.ValueChanged += (o, e) => UpdateCategoryDisplay();

            // Column position worked out: leftPanelX is ClientArea.X + 5, so the collections
            // column starts at ClientArea.X + 160.
            collectionListX = leftPanelX + leftPanelWidth + 5;
            int collectionListWidth = 150;
            int collectionListY = ClientArea.Y + 5;
            int collectionListHeight = ClientArea.Height - 10;

            DXLabel collectionsLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(collectionListX, collectionListY),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 10F, FontStyle.Bold),
                Text = "Collections",
                IsControl = false
            };

            int collectionListStartY = collectionListY + 25;
            // Same setup as the category bar. UpdateCollectionListDisplay later gives it a visible
            // size of up to 12 rows.
            CollectionListScrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(collectionListX + collectionListWidth - 14, collectionListStartY),
                Size = new Size(14, collectionListHeight - 30),
                VisibleSize = 10,
                MaxValue = 0,
                MinValue = 0,
                Change = 1
            };
            CollectionListScrollBar.ValueChanged += (o, e) => UpdateCollectionListDisplay();

            // The details column starts at ClientArea.X + 315 and is 350 wide. The rewards column
            // then starts 10 pixels later, at ClientArea.X + 675, and ends at ClientArea.X + 875.
            int middlePanelX = collectionListX + collectionListWidth + 5;
            int middlePanelWidth = 350;
            int middlePanelY = ClientArea.Y + 5;
            int middlePanelHeight = ClientArea.Height - 10;

            CollectionDetailsPanel = new DXControl
            {
                Parent = this,
                Location = new Point(middlePanelX, middlePanelY),
                Size = new Size(middlePanelWidth, middlePanelHeight),
                Border = true,
                BorderColour = Color.Gray,
                BackColour = Color.FromArgb(40, 40, 40)
            };

            CollectionNameLabel = new DXLabel
            {
                Parent = CollectionDetailsPanel,
                Location = new Point(10, 10),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 11F, FontStyle.Bold),
                Size = new Size(middlePanelWidth - 20, 20),
                AutoSize = false,
                IsControl = false
            };

            CollectionDescriptionLabel = new DXLabel
            {
                Parent = CollectionDetailsPanel,
                Location = new Point(10, 35),
                ForeColour = Color.LightGray,
                Font = new Font(Config.FontName, 9F),
                Size = new Size(middlePanelWidth - 20, 40),
                AutoSize = false,
                IsControl = false
            };

            // The bar is 330 pixels wide (350 − 20). UpdateCollectionDetails scales the fill
            // against this same width.
            ProgressBarBackground = new DXControl
            {
                Parent = CollectionDetailsPanel,
                Location = new Point(10, 80),
                Size = new Size(middlePanelWidth - 20, 20),
                BackColour = Color.FromArgb(50, 50, 50),
                Border = true,
                BorderColour = Color.Gray,
                IsControl = false
            };

            // Child of the background, so its location is relative to the bar. Only its width
            // changes, from 0 up to 330.
            ProgressBarFill = new DXControl
            {
                Parent = ProgressBarBackground,
                Location = new Point(0, 0),
                Size = new Size(0, 20),
                BackColour = Color.FromArgb(0, 150, 255),
                DrawTexture = true
            };

            ProgressLabel = new DXLabel
            {
                Parent = CollectionDetailsPanel,
                Location = new Point(10, 105),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 9F),
                Size = new Size(middlePanelWidth - 20, 20),
                AutoSize = false,
                IsControl = false
            };

            int rightPanelX = middlePanelX + middlePanelWidth + 10;
            int rightPanelWidth = 200;
            int rightPanelY = ClientArea.Y + 5;
            int rightPanelHeight = ClientArea.Height - 10;

            RewardsPanel = new DXControl
            {
                Parent = this,
                Location = new Point(rightPanelX, rightPanelY),
                Size = new Size(rightPanelWidth, rightPanelHeight),
                Border = true,
                BorderColour = Color.Gray,
                BackColour = Color.FromArgb(40, 40, 40)
            };

            // Reward stat labels are added below this title, starting at Y 40 inside RewardsPanel.
            RewardsTitleLabel = new DXLabel
            {
                Parent = RewardsPanel,
                Location = new Point(10, 10),
                ForeColour = Color.Cyan,
                Font = new Font(Config.FontName, 10F, FontStyle.Bold),
                Text = "Rewards",
                IsControl = false
            };

            // "No collection selected" message
            EmptyMessageLabel = new DXLabel
            {
                Parent = CollectionDetailsPanel,
                Location = new Point(10, 150),
                ForeColour = Color.Gray,
                Font = new Font(Config.FontName, 10F, FontStyle.Italic),
                Text = "Select a collection from the left to view details.",
                IsControl = false,
                Visible = true
            };

            DXButton refreshButton = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.Right - 100, ClientArea.Y + 5),
                Size = new Size(80, 25),
                Label =
                {
                    Text = "Refresh"
                },
                ButtonType = ButtonType.SmallButton
            };
            // Only enqueues the request. The dialog changes when new data is passed to
            // UpdateCodexInfo.
            refreshButton.MouseClick += (o, e) =>
            {
                CEnvir.Enqueue(new CodexRequestInfo());
            };

            // Mouse wheel event handlers
            MouseWheel += (o, e) =>
            {
                // Check if mouse is over the category list area
                if (e.Location.X >= leftPanelX && e.Location.X < leftPanelX + leftPanelWidth &&
                    e.Location.Y >= categoryStartY)
                {
                    CategoryScrollBar.DoMouseWheel(o, e);
                }
                // Check if mouse is over the collection list area
                else if (e.Location.X >= collectionListX && e.Location.X < collectionListX + collectionListWidth &&
                         e.Location.Y >= collectionListStartY)
                {
                    CollectionListScrollBar.DoMouseWheel(o, e);
                }
            };
        }

        #endregion

        #region Methods

        /// <summary>
        /// Each time the window is shown a fresh request is enqueued. Hiding it sends nothing.
        /// </summary>
        public override void OnVisibleChanged(bool oValue, bool nValue)
        {
            base.OnVisibleChanged(oValue, nValue);

            if (nValue) // When becoming visible
            {
                // Request fresh data from server
                CEnvir.Enqueue(new CodexRequestInfo());
            }
        }

        /// <summary>
        /// Rebuilds everything from a new data set while keeping the category and collection the
        /// player had chosen, where they still exist. The scroll bar values are left as they were.
        /// </summary>
        public void UpdateCodexInfo(List<ClientUserCodex> codexes)
        {
            // Preserve the existing selection
            int selectedCodexIndex = SelectedCodex?.CodexIndex ?? 0;

            Codexes = codexes ?? new List<ClientUserCodex>();
            CategorizeCodexes();

            // Update the current collections list
            if (!CategorizedCodexes.ContainsKey(SelectedCategory))
            {
                // Fall back to "All" if previous category no longer exists
                SelectedCategory = "All";
            }
            // Must run after CategorizeCodexes and after the category fallback, since it reads
            // both the map and SelectedCategory for highlighting.
            UpdateCategoryDisplay();
            
            // The map always holds "All" after CategorizeCodexes, so the fallback above always
            // finds a list here.
            CurrentCategoryCollections = CategorizedCodexes.ContainsKey(SelectedCategory) 
                ? CategorizedCodexes[SelectedCategory] 
                : new List<ClientUserCodex>();

            // Restore the selection if it still exists in the current category
            if (selectedCodexIndex > 0)
            {
                // The new list holds new objects, so the match is made by CodexIndex rather than
                // by reference. For example, if codex 7 was selected and is still in this
                // category, it is selected again. If it is gone, the result is null and the first
                // collection is chosen below.
                SelectedCodex = CurrentCategoryCollections.FirstOrDefault(c => c.CodexIndex == selectedCodexIndex);
            }

            // If we still don't have a selection, pick the first one
            if (SelectedCodex == null)
            {
                SelectedCodex = CurrentCategoryCollections.FirstOrDefault();
            }

            // The list redraw highlights by comparing objects with SelectedCodex, so SelectedCodex
            // has to be final before this call.
            UpdateCollectionListDisplay();
            UpdateCollectionDetails();
        }

        /// <summary>
        /// Rebuilds the category map from Codexes on each call. A codex whose Category is empty or
        /// "Other" gets a category guessed from the type of its first required item. Any other
        /// Category value is used as given, which creates a key the first time it is seen.
        /// </summary>
        private void CategorizeCodexes()
        {
            CategorizedCodexes.Clear();

            // Initialize "All" category
            CategorizedCodexes["All"] = new List<ClientUserCodex>();

            // Every codex goes into "All" first, and then also into its own category list.
            foreach (ClientUserCodex codex in Codexes)
            {
                // Add to "All" category
                CategorizedCodexes["All"].Add(codex);

                // Categorize by name/item types
                string category = codex.Category;
                if (string.IsNullOrEmpty(category) || category == "Other")
                {
                    // Try to infer category from required items
                    if (codex.RequiredItemIndexes != null && codex.RequiredItemIndexes.Count > 0)
                    {
                        // Only the first required item decides the guessed category. If its item
                        // info is not found, the codex goes under "Other".
                        ItemInfo itemInfo = Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == codex.RequiredItemIndexes[0]);
                        
                        if (itemInfo != null)
                        {
                            // For example, a codex with an empty Category whose first required
                            // item is a Ring is filed under "Rings". Item types not listed here
                            // fall to "Other".
                            switch (itemInfo.ItemType)
                            {
                                case ItemType.Weapon:
                                    category = "Weapons";
                                    break;
                                case ItemType.Ring:
                                    category = "Rings";
                                    break;
                                case ItemType.Necklace:
                                    category = "Necklaces";
                                    break;
                                case ItemType.Bracelet:
                                    category = "Bracelets";
                                    break;
                                case ItemType.Armour:
                                    category = "Armor";
                                    break;
                                case ItemType.Helmet:
                                    category = "Helmets";
                                    break;
                                default:
                                    category = "Other";
                                    break;
                            }
                        }
                        else
                            category = "Other";
                    }
                    else
                    {
                        category = "Other";
                    }
                }

                // Category lists are created lazily, so only categories that have at least one
                // codex appear as buttons.
                if (!CategorizedCodexes.ContainsKey(category))
                    CategorizedCodexes[category] = new List<ClientUserCodex>();

                CategorizedCodexes[category].Add(codex);
            }
        }

        /// <summary>
        /// Disposes the previous category buttons and draws up to ten new ones, starting at the
        /// scroll offset. The label of each button shows its category name and collection count,
        /// and the selected category is drawn in a lighter colour.
        /// </summary>
        private void UpdateCategoryDisplay()
        {
            // Clear existing buttons
            foreach (DXButton button in CategoryButtons)
                if (!button.IsDisposed)
                    button.Dispose();

            CategoryButtons.Clear();

            // Only empty before the first UpdateCodexInfo, for example when the scroll bar fires
            // first. After categorising, "All" is always present.
            if (CategorizedCodexes.Count == 0)
            {
                CategoryScrollBar.MaxValue = 0;
                CategoryScrollBar.Visible = false;
                return;
            }

            // Buttons are stacked 35 pixels apart (30 high plus a 5 gap). The third button, at i =
            // 2, sits at ClientArea.Y + 25 + 70.
            int startY = ClientArea.Y + 25;
            int buttonHeight = 30;
            int spacing = 5;
            int buttonWidth = 130;
            int visibleCount = Math.Min(10, CategorizedCodexes.Count);
            int scrollOffset = CategoryScrollBar.Value;

            // The bar is shown only when there are more than ten categories. With 13 categories
            // and an offset of 3, the buttons show the 4th through the 13th entries.
            CategoryScrollBar.MaxValue = CategorizedCodexes.Count;
            CategoryScrollBar.VisibleSize = visibleCount;
            CategoryScrollBar.Visible = CategorizedCodexes.Count > visibleCount;

            // Order categories: "All" first, then alphabetically
            List<string> categories = CategorizedCodexes.Keys
                .OrderBy(k => k == "All" ? 0 : 1)
                .ThenBy(k => k)
                .ToList();

            // The second condition stops the loop early when the offset leaves fewer than
            // visibleCount entries after it.
            for (int i = 0; i < visibleCount && scrollOffset + i < categories.Count; i++)
            {
                string category = categories[scrollOffset + i];
                int collectionCount = CategorizedCodexes[category].Count;

                DXButton categoryButton = new DXButton
                {
                    Parent = this,
                    Location = new Point(ClientArea.X + 10, startY + i * (buttonHeight + spacing)),
                    Size = new Size(buttonWidth, buttonHeight),
                    Label =
                    {
                        Text = $"{category} ({collectionCount})"
                    },
                    ButtonType = ButtonType.SmallButton
                };

                bool isSelected = category == SelectedCategory;
                categoryButton.BackColour = isSelected
                    ? Color.FromArgb(80, 80, 125)
                    : Color.FromArgb(30, 30, 30);

                string cat = category; // Capture for closure
                // Picking a category resets the chosen collection to its first entry. All three
                // areas are then redrawn so the highlight, the list and the details agree.
                categoryButton.MouseClick += (o, e) =>
                {
                    SelectedCategory = cat;
                    CurrentCategoryCollections = CategorizedCodexes.ContainsKey(cat) 
                        ? CategorizedCodexes[cat] 
                        : new List<ClientUserCodex>();
                    SelectedCodex = CurrentCategoryCollections.FirstOrDefault();
                    UpdateCategoryDisplay();
                    UpdateCollectionListDisplay();
                    UpdateCollectionDetails();
                };

                // Forwarding the wheel from each button lets the list scroll while the cursor is
                // over a button, not only over gaps.
                categoryButton.MouseWheel += CategoryScrollBar.DoMouseWheel;
                CategoryButtons.Add(categoryButton);
            }

            // Puts the scroll bar in front of the buttons that were just added.
            CategoryScrollBar.BringToFront();
        }

        /// <summary>
        /// Disposes the previous collection buttons and draws up to twelve new ones for
        /// CurrentCategoryCollections, starting at the scroll offset. Rows are 38 pixels apart (35
        /// plus 3), so twelve rows take 456 pixels.
        /// </summary>
        private void UpdateCollectionListDisplay()
        {
            // Clear existing collection buttons
            foreach (DXButton button in CollectionButtons)
                if (!button.IsDisposed)
                    button.Dispose();

            CollectionButtons.Clear();

            if (CurrentCategoryCollections == null || CurrentCategoryCollections.Count == 0)
            {
                CollectionListScrollBar.MaxValue = 0;
                CollectionListScrollBar.Visible = false;
                return;
            }

            int startY = ClientArea.Y + 25;
            int buttonHeight = 35;
            int spacing = 3;
            int buttonWidth = 136;
            int visibleCount = Math.Min(12, CurrentCategoryCollections.Count);
            int scrollOffset = CollectionListScrollBar.Value;

            CollectionListScrollBar.MaxValue = CurrentCategoryCollections.Count;
            CollectionListScrollBar.VisibleSize = visibleCount;
            // The bar is shown only when the category holds more than twelve collections.
            CollectionListScrollBar.Visible = CurrentCategoryCollections.Count > visibleCount;

            for (int i = 0; i < visibleCount && scrollOffset + i < CurrentCategoryCollections.Count; i++)
            {
                ClientUserCodex collection = CurrentCategoryCollections[scrollOffset + i];
                // Reference comparison. It works after a refresh because UpdateCodexInfo re-finds
                // the selected codex inside the new list.
                bool isSelected = (collection == SelectedCodex);

                DXButton collectionButton = new DXButton
                {
                    Parent = this,
                    Location = new Point(collectionListX + 5, startY + i * (buttonHeight + spacing)),
                    Size = new Size(buttonWidth, buttonHeight),
                    Label =
                    {
                        Text = collection.CodexName
                    },
                    ButtonType = ButtonType.SmallButton
                };

                collectionButton.BackColour = isSelected
                    ? Color.FromArgb(80, 80, 125)
                    : Color.FromArgb(30, 30, 30);

                // Add progress info
                if (collection.TotalItems > 0)
                {
                    string progressText = $"{collection.RegisteredCount}/{collection.TotalItems}";
                    if (collection.Completed)
                        progressText = $"✓ {progressText}";
                    collectionButton.Label.Text = $"{collection.CodexName}\n{progressText}";
                }

                // Each button gets its own captured codex, so a click selects the collection that
                // button was built for.
                ClientUserCodex selectedCodex = collection;
                // A click only changes the selection, so the category buttons are not rebuilt.
                collectionButton.MouseClick += (o, e) =>
                {
                    SelectedCodex = selectedCodex;
                    UpdateCollectionListDisplay();
                    UpdateCollectionDetails();
                };

                collectionButton.MouseWheel += CollectionListScrollBar.DoMouseWheel;
                CollectionButtons.Add(collectionButton);
            }

            // Buttons run from collectionListX + 5 to collectionListX + 141, past the scroll bar's
            // left edge at collectionListX + 136. Bringing the bar to the front keeps it drawn
            // over them.
            CollectionListScrollBar.BringToFront();
        }

        /// <summary>
        /// Disposes the controls built for the previous selection, then fills the details panel and
        /// the rewards panel from SelectedCodex. It must run after every change of SelectedCodex,
        /// since the item cells and reward labels belong to one codex.
        /// </summary>
        private void UpdateCollectionDetails()
        {
            // Clear existing item cells and overlays
            foreach (DXItemCell cell in ItemCells)
                if (!cell.IsDisposed)
                    cell.Dispose();

            ItemCells.Clear();

            foreach (DXControl overlay in RegisteredOverlays)
                if (!overlay.IsDisposed)
                    overlay.Dispose();

            RegisteredOverlays.Clear();

            // Clear reward stat labels
            foreach (DXLabel label in RewardStatLabels)
                if (!label.IsDisposed)
                    label.Dispose();

            RewardStatLabels.Clear();

            // With no selection, the panel is cleared and the hint text is shown instead. No item
            // cells or reward labels are built.
            if (SelectedCodex == null)
            {
                CollectionNameLabel.Text = "";
                CollectionDescriptionLabel.Text = "";
                ProgressLabel.Text = "";
                ProgressBarFill.Size = new Size(0, 20);
                EmptyMessageLabel.Visible = true;
                return;
            }

            EmptyMessageLabel.Visible = false;

            // Update collection info
            CollectionNameLabel.Text = SelectedCodex.CodexName;
            CollectionDescriptionLabel.Text = SelectedCodex.Description;
            ProgressLabel.Text = $"{SelectedCodex.RegisteredCount} / {SelectedCodex.TotalItems}";

            // Update progress bar
            if (SelectedCodex.TotalItems > 0)
            {
                // Worked example: 3 of 5 registered with a 350-wide panel gives 0.6 × 330 = 198
                // pixels. The two clamps keep the width between 0 and 330 if RegisteredCount goes
                // above TotalItems or below zero.
                int fillWidth = (int)((double)SelectedCodex.RegisteredCount / SelectedCodex.TotalItems *
                                     (CollectionDetailsPanel.Size.Width - 20));
                fillWidth = Math.Min(fillWidth, CollectionDetailsPanel.Size.Width - 20);
                fillWidth = Math.Max(0, fillWidth);
                ProgressBarFill.Size = new Size(fillWidth, 20);
                // The bar turns green when the codex is Completed and stays blue otherwise.
                ProgressBarFill.BackColour = SelectedCodex.Completed
                    ? Color.FromArgb(0, 200, 0)
                    : Color.FromArgb(0, 150, 255);
            }
            else
            {
                ProgressBarFill.Size = new Size(0, 20);
            }

            // Display required and registered items
            if (SelectedCodex.RequiredItemIndexes != null && SelectedCodex.RequiredItemIndexes.Count > 0)
            {
                // Cells sit on a grid with a 52-pixel step (48 for the cell plus a 4 gap), six to
                // a row, starting at (10, 130). The eighth entry (i = 7) lands in row 1, column 1,
                // at (62, 182).
                int startX = 10;
                int y = 130;
                int itemsPerRow = 6;

                // Count how many times each item is required
                var requiredCountByItem = SelectedCodex.RequiredItemIndexes
                    .GroupBy(x => x)
                    .Select(g => new { ItemIndex = g.Key, RequiredCount = g.Count() })
                    .ToList();

                for (int i = 0; i < requiredCountByItem.Count; i++)
                {
                    var itemGroup = requiredCountByItem[i];
                    int itemIndex = itemGroup.ItemIndex;
                    int requiredCount = itemGroup.RequiredCount;

                    ItemInfo info = Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == itemIndex);
                    // An item with no ItemInfo is skipped, but i still advances, so its grid
                    // position stays empty.
                    if (info == null) continue;

                    // Count how many times this item has been registered
                    int registeredTimes = SelectedCodex.RegisteredItems?.Count(x => x == itemIndex) ?? 0;
                    bool isFullyRegistered = registeredTimes >= requiredCount;

                    int row = i / itemsPerRow;
                    int col = i % itemsPerRow;

                    // Create item cell
                    DXItemCell itemCell = new DXItemCell
                    {
                        Parent = CollectionDetailsPanel,
                        Location = new Point(startX + col * 52, y + row * 52),
                        Size = new Size(48, 48),
                        GridType = GridType.None,
                        ReadOnly = true,
                        ItemGrid = new ClientUserItem[1],
                        Slot = 0,
                        Item = new ClientUserItem(info, 1)
                    };

                    DXItemCell cell = itemCell;
                    // The handler reads SelectedCodex when clicked, not when the cell is created.
                    // Cells are rebuilt on every selection change, so the two stay the same codex.
                    itemCell.MouseClick += (o, e) => OnItemCellClick(cell, SelectedCodex);
                    ItemCells.Add(itemCell);

                    // Show count if more than one required
                    if (requiredCount > 1)
                    {
                        DXLabel countLabel = new DXLabel
                        {
                            Parent = itemCell,
                            Location = new Point(28, 33),
                            ForeColour = isFullyRegistered ? Color.Lime : Color.White,
                            Font = new Font(Config.FontName, 8F, FontStyle.Bold),
                            Text = $"{registeredTimes}/{requiredCount}",
                            Outline = true,
                            OutlineColour = Color.Black,
                            IsControl = false
                        };
                    }

                    // Show green overlay if fully registered
                    DXControl overlay = new DXControl
                    {
                        Parent = itemCell,
                        Location = new Point(-2, -2),
                        Size = new Size(52, 52),
                        BackColour = Color.FromArgb(100, Color.Lime),
                        Border = true,
                        BorderColour = Color.Lime,
                        Visible = isFullyRegistered,
                        IsControl = false
                    };
                    RegisteredOverlays.Add(overlay);
                }
            }

            // Display rewards
            if (SelectedCodex.RewardStats != null && SelectedCodex.RewardStats.Values != null)
            {
                // Each non-zero stat gets its own line, 20 pixels below the last, so the third
                // stat shown sits at Y 80.
                int statY = 40;

                foreach (KeyValuePair<Stat, int> stat in SelectedCodex.RewardStats.Values)
                {
                    if (stat.Value == 0)
                        continue;

                    DXLabel statLabel = new DXLabel
                    {
                        Parent = RewardsPanel,
                        Location = new Point(10, statY),
                        ForeColour = Color.Cyan,
                        Font = new Font(Config.FontName, 9F),
                        Text = $"{stat.Key}: +{stat.Value}",
                        IsControl = false
                    };
                    RewardStatLabels.Add(statLabel);

                    statY += 20;
                }
            }
        }

        /// <summary>
        /// Tries to register one more copy of the clicked required item into the given codex.
        /// Nothing is sent if the codex is Completed, the inventory grid is missing, the item
        /// already reached its required count, or no inventory slot holds that item type. Each
        /// blocking case after the grid check tells the player why in system chat.
        /// </summary>
        private void OnItemCellClick(DXItemCell cell, ClientUserCodex codex)
        {
            if (cell.Item == null || codex == null || codex.Completed)
                return;

            // Check if inventory grid is available
            if (GameScene.Game?.InventoryBox?.Grid?.Grid == null)
                return;

            // This is the item definition index, used for matching. It is different from the Index
            // of the owned item sent in the request below.
            int itemInfoIndex = cell.Item.Info.Index;
            
            // Check if this item is already fully registered
            int requiredCount = codex.RequiredItemIndexes?.Count(x => x == itemInfoIndex) ?? 0;
            int registeredCount = codex.RegisteredItems?.Count(x => x == itemInfoIndex) ?? 0;
            
            // The check requires requiredCount > 0, so an item the codex does not list is never
            // reported as fully registered.
            if (registeredCount >= requiredCount && requiredCount > 0)
            {
                GameScene.Game.ReceiveChat($"This item is already fully registered to this collection ({registeredCount}/{requiredCount}).", MessageType.System);
                return;
            }

            DXItemCell inventoryCell = null;

            // Find the item in inventory by ItemInfo Index
            foreach (DXItemCell gridCell in GameScene.Game.InventoryBox.Grid.Grid)
            {
                if (gridCell.Item?.Info.Index == itemInfoIndex)
                {
                    inventoryCell = gridCell;
                    break;
                }
            }

            if (inventoryCell == null)
            {
                GameScene.Game.ReceiveChat($"You don't have '{cell.Item.Info.ItemName}' in your inventory.", MessageType.System);
                return;
            }

            // Send registration request with the item index
            CEnvir.Enqueue(new CodexRegisterItem { ItemIndex = inventoryCell.Item.Index });
        }

        #endregion
    }
}

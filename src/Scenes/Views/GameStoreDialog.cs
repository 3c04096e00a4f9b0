/*
 * Shows the in-game store as a window with three parts: a folder tree of categories, a nine-row
 * scrolling list of store entries, and side panels for currency balances, buying and top sellers.
 * Entries come from Globals.StoreInfoList.Binding. Choosing a tree node sets the filter fields,
 * RefreshItems filters, searches and sorts the entries into StoreSearchResults, and
 * RefreshStoreList pages that list into the rows by scroll position. Clicking a row sets
 * SelectedStoreRow, which reloads the buy panel, and the Buy and Gift buttons queue a request for
 * the selected entry. The hunt gold checkbox changes every entry's effective price, so it feeds
 * the folders, the listing, the sort and the total alike.
 */
#region Using

using Client.Controls;
using Client.Envir;
using Client.Models;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using Library.SystemModels;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

#endregion

namespace Client.Scenes.Views
{
    public sealed class GameStoreDialog : DXWindow
    {
        #region Window

        public override WindowType Type => WindowType.GameStoreBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => true;

        #endregion

        public DXTreeControl FolderTree;
        public DXComboBox SortBox;
        public DXTextBox SearchBox;
        public DXTextBox StoreBuyTotalBox;
        public DXButton SearchButton, BuyButton, GiftButton;
        public DXNumberBox BuyCountBox, BuyPriceBox, GameGoldBox, HuntGoldBox;
        public DXCheckBox UseHuntGoldBox;
        public DXLabel StoreBuyPriceLabel;
        public DXVScrollBar StoreScrollBar;
        /// <summary>
        /// Nine fixed row controls are reused for every page; RefreshStoreList only swaps the entry
        /// each one shows and hides the ones past the end.
        /// </summary>
        public GameStoreRow[] StoreRows;

        /// <summary>
        /// Every entry that passes the current folder filter and name search, already sorted; the
        /// rows show a nine-entry window of it chosen by the scroll bar.
        /// </summary>
        public System.Collections.Generic.List<StoreInfo> StoreSearchResults;
        /// <summary>
        /// Store entry indexes the player has favourited; being a set, adding the same index twice
        /// keeps a single copy.
        /// </summary>
        public System.Collections.Generic.HashSet<int> Favourites { get; } = new System.Collections.Generic.HashSet<int>();
        /// <summary>
        /// Entry indexes in the order given to SetTopItems; only the first five that resolve to an
        /// item are displayed.
        /// </summary>
        public System.Collections.Generic.List<int> TopItems { get; } = new System.Collections.Generic.List<int>();

        /// <summary>
        /// The four filter fields below are written together by FilterItems from the chosen tree
        /// node's tag and read by MatchesCategory; these defaults let every listed entry match.
        /// </summary>
        private GameStoreCategory _Category = GameStoreCategory.AllItems;
        private ItemType? _ItemTypeFilter;
        private string _StoreFilter;
        private bool _RequiresStoreFilter;
        private GameStoreRow _SelectedStoreRow;
        private DXLabel _TopItemLabel;

        /// <summary>
        /// Keeps the highlight and the buy panel in step with the chosen row: the old row is
        /// unmarked, the new one marked, and the buy panel reloaded for the new row's entry.
        /// </summary>
        public GameStoreRow SelectedStoreRow
        {
            get => _SelectedStoreRow;
            set
            {
                // Reassigning the same row does nothing, so clicking an already selected row does
                // not reset the typed count back to 1.
                if (_SelectedStoreRow == value) return;

                GameStoreRow oldValue = _SelectedStoreRow;

                _SelectedStoreRow = value;

                if (oldValue != null)
                    oldValue.Selected = false;

                if (value != null)
                    value.Selected = true;

                UpdateBuyPanel();
            }
        }

        /// <summary>
        /// Builds every control at fixed coordinates inside the client area and wires its events,
        /// and only at the end fills the tree, list and buy panel, because those fill methods read
        /// the controls created here.
        /// </summary>
        public GameStoreDialog()
        {
            TitleLabel.Text = "Game Store";
            SetClientSize(new Size(740, 461));

            FolderTree = new DXTreeControl
            {
                Parent = this,
                Location = new Point(ClientArea.X + 5, ClientArea.Y + 8),
                Size = new Size(170, ClientArea.Height - 16),
                VisibleRows = 20
            };
            // Choosing a folder replaces the filter state and rebuilds the list through
            // FilterItems.
            FolderTree.SelectedNodeChanged += (o, e) => FilterItems(FolderTree.SelectedNode);

            DXControl searchPanel = new DXControl
            {
                Parent = this,
                Location = new Point(ClientArea.X + 180, ClientArea.Y + 8),
                Size = new Size(365, 26),
                Border = true,
                BorderColour = Color.FromArgb(198, 166, 99),
            };
            // An alias, so the search controls below all share the bordered panel as their
            // container.
            DXControl parent = searchPanel;

            DXLabel label = new DXLabel
            {
                Parent = parent,
                Location = new Point(5, 5),
                Text = "Name:",
            };

            SearchBox = new DXTextBox
            {
                Parent = parent,
                Location = new Point(label.Location.X + label.Size.Width + 5, label.Location.Y),
                Size = new Size(110, 20),
            };
            // Pressing Enter runs the search; marking the key handled stops the text box from
            // processing the Return character itself.
            SearchBox.TextBox.KeyPress += (o, e) =>
            {
                if (e.KeyChar != (char)Keys.Return)
                    return;

                e.Handled = true;
                RefreshItems();
            };

            label = new DXLabel
            {
                Parent = parent,
                Location = new Point(SearchBox.Location.X + SearchBox.Size.Width + 8, 5),
                Text = "Sort:",
            };

            SortBox = new DXComboBox
            {
                Parent = parent,
                Location = new Point(label.Location.X + label.Size.Width + 5, label.Location.Y),
                Size = new Size(90, 16),
            };
            System.Type type = typeof(MarketPlaceStoreSort);

            // Walks the enum from NameAZ through FavouriteFirst, so it depends on those values
            // being consecutive; each option shows its Description attribute text, or the enum
            // name when there is none.
            for (MarketPlaceStoreSort i = MarketPlaceStoreSort.NameAZ; i <= MarketPlaceStoreSort.FavouriteFirst; i++)
            {
                MemberInfo[] memInfo = type.GetMember(i.ToString());
                DescriptionAttribute descriptionAttribute = memInfo[0].GetCustomAttribute<DescriptionAttribute>();
                new DXListBoxItem
                {
                    Parent = SortBox.ListBox,
                    Label = { Text = descriptionAttribute?.Description ?? i.ToString() },
                    Item = i,
                };
            }
            // The default is selected before the change handler is attached, so this does not run
            // RefreshItems before the rows and scroll bar exist.
            SortBox.ListBox.SelectItem(MarketPlaceStoreSort.NameAZ);
            SortBox.SelectedItemChanged += (o, e) => RefreshItems();

            SearchButton = new DXButton
            {
                Parent = parent,
                Location = new Point(SortBox.Location.X + SortBox.Size.Width + 8, label.Location.Y - 1),
                Size = new Size(50, SmallButtonHeight),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Search" },
            };
            SearchButton.MouseClick += (o, e) => RefreshItems();

            StoreRows = new GameStoreRow[9];
            // The scroll bar counts in entries: VisibleSize matches the nine rows, and its Value
            // is the index in StoreSearchResults of the entry shown in the top row.
            StoreScrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(ClientArea.X + 530, ClientArea.Y + 40),
                Size = new Size(14, ClientArea.Height - 52),
                VisibleSize = StoreRows.Length,
                Change = 3,
            };
            // Scrolling only repages the existing results; it does not filter or sort again.
            StoreScrollBar.ValueChanged += (o, e) => RefreshStoreList();

            for (int i = 0; i < StoreRows.Length; i++)
            {
                // Copied to a local so each click handler keeps its own row; the for loop variable
                // is one variable shared by every closure the loop creates, and would read 9 by
                // the time a row is clicked.
                int index = i;
                StoreRows[index] = new GameStoreRow
                {
                    Parent = this,
                    Location = new Point(ClientArea.X + 180, ClientArea.Y + 40 + 43 * i),
                };
                StoreRows[index].MouseClick += (o, e) => { SelectedStoreRow = StoreRows[index]; };
                // The wheel over any row scrolls the list, not only the wheel over the scroll bar.
                StoreRows[index].MouseWheel += StoreScrollBar.DoMouseWheel;
            }

            DXControl hunt = new DXControl
            {
                Parent = this,
                Location = new Point(ClientArea.X + 555, ClientArea.Y + 8),
                Size = new Size(175, 50),
                Border = true,
                BorderColour = Color.FromArgb(198, 166, 99),
            };
            new DXLabel
            {
                Parent = hunt,
                Text = "Hunt Gold",
                ForeColour = Color.White,
                AutoSize = false,
                DrawFormat = TextFormatFlags.HorizontalCenter,
                Size = new Size(175, 15)
            };
            label = new DXLabel
            {
                Parent = hunt,
                Text = "Amount:",
                ForeColour = Color.White,
            };
            // Right-aligns the label so it ends exactly where the number box begins.
            label.Location = new Point(50 - label.Size.Width, 20);
            // Display only; the up and down buttons are hidden, typing is blocked, and
            // RefreshCurrency sets the value.
            HuntGoldBox = new DXNumberBox
            {
                Parent = hunt,
                Location = new Point(50, 20),
                Size = new Size(125, 20),
                ValueTextBox = { Size = new Size(85, 18), ReadOnly = true, Editable = false, ForeColour = Color.FromArgb(198, 166, 99) },
                UpButton = { Visible = false },
                DownButton = { Visible = false },
                MaxValue = 200000000L,
                MinValue = -200000000L,
            };

            DXControl gold = new DXControl
            {
                Parent = this,
                Location = new Point(ClientArea.X + 555, ClientArea.Y + 63),
                Size = new Size(175, 70),
                Border = true,
                BorderColour = Color.FromArgb(198, 166, 99),
            };
            new DXLabel
            {
                Parent = gold,
                Text = "Game Gold",
                ForeColour = Color.White,
                AutoSize = false,
                DrawFormat = TextFormatFlags.HorizontalCenter,
                Size = new Size(175, 15)
            };
            label = new DXLabel
            {
                Parent = gold,
                Text = "Amount:",
                ForeColour = Color.White,
            };
            label.Location = new Point(50 - label.Size.Width, 20);
            GameGoldBox = new DXNumberBox
            {
                Parent = gold,
                Location = new Point(50, 20),
                Size = new Size(125, 20),
                ValueTextBox = { Size = new Size(85, 18), ReadOnly = true, Editable = false, ForeColour = Color.FromArgb(198, 166, 99) },
                UpButton = { Visible = false },
                DownButton = { Visible = false },
                MaxValue = 200000000L,
                MinValue = -200000000L,
            };

            // Disabled outright when the client runs against a test server.
            DXButton buyGold = new DXButton
            {
                Size = new Size(85, DXControl.SmallButtonHeight),
                Location = new Point(69, 45),
                Label = { Text = "Buy Game Gold" },
                ButtonType = ButtonType.SmallButton,
                Parent = gold,
                Enabled = !CEnvir.TestServer,
            };
            buyGold.MouseClick += (o, e) =>
            {
                // Observers get no prompt at all.
                if (GameScene.Game.Observer) return;
                DXMessageBox box = new DXMessageBox("You're about to navigate to a page that could minimize your game,\nDo you want to continue?", "Buy Game Gold", DXMessageBoxButtons.YesNo);
                box.YesButton.MouseClick += (o1, e1) =>
                {
                    // Nothing opens when no address is configured; otherwise the player's name is
                    // appended to the address and the result passed to Process.Start.
                    if (string.IsNullOrEmpty(CEnvir.BuyAddress))
                        return;
                    System.Diagnostics.Process.Start($"{CEnvir.BuyAddress}{MapObject.User.Name}");

                };
            };

            DXControl buy = new DXControl
            {
                Parent = this,
                Location = new Point(ClientArea.X + 555, ClientArea.Y + 140),
                Size = new Size(175, 210),
                Border = true,
                BorderColour = Color.FromArgb(198, 166, 99),
            };
            new DXLabel
            {
                Parent = buy,
                Text = "Buying",
                ForeColour = Color.White,
                AutoSize = false,
                DrawFormat = TextFormatFlags.HorizontalCenter,
                Size = new Size(175, 15)
            };
            label = new DXLabel
            {
                Parent = buy,
                Text = "Count:",
                ForeColour = Color.White,
            };
            label.Location = new Point(50 - label.Size.Width, 20);
            // Starts with a 1 to 5000 range; UpdateBuyPanel narrows the maximum to the selected
            // item's stack size whenever a row is chosen.
            BuyCountBox = new DXNumberBox
            {
                Parent = buy,
                Location = new Point(50, 20),
                Size = new Size(125, 20),
                ValueTextBox = { Size = new Size(85, 18) },
                MaxValue = 5000L,
                MinValue = 1L,
                UpButton = { Location = new Point(108, 1) },
            };
            // Each count change recomputes the total straight away.
            BuyCountBox.ValueTextBox.ValueChanged += UpdateBuyTotal;

            StoreBuyPriceLabel = new DXLabel
            {
                Parent = buy,
                Text = "G. Gold:",
                ForeColour = Color.White,
            };
            StoreBuyPriceLabel.Location = new Point(50 - StoreBuyPriceLabel.Size.Width, 40);
            // Shows the per-unit price in whichever currency is active; UpdateBuyTotal writes it.
            BuyPriceBox = new DXNumberBox
            {
                Parent = buy,
                Location = new Point(50, 40),
                Size = new Size(125, 20),
                ValueTextBox = { Size = new Size(85, 18), ReadOnly = true, Editable = false, ForeColour = Color.FromArgb(198, 166, 99) },
                UpButton = { Visible = false },
                DownButton = { Visible = false },
                MaxValue = 200000000L,
                MinValue = 0L,
            };
            BuyPriceBox.ValueTextBox.ValueChanged += UpdateBuyTotal;

            label = new DXLabel
            {
                Parent = buy,
                Text = "Total:",
                ForeColour = Color.White,
            };
            label.Location = new Point(50 - label.Size.Width, 60);
            // A text box rather than a number box, so the total can be shown with thousands
            // separators.
            StoreBuyTotalBox = new DXTextBox
            {
                Location = new Point(69, 61),
                Size = new Size(85, 18),
                Parent = buy,
                ReadOnly = true,
                Editable = false,
                ForeColour = Color.FromArgb(198, 166, 99),
            };

            UseHuntGoldBox = new DXCheckBox
            {
                Parent = buy,
                Label = { Text = "Use Hunt Gold:" },
            };
            // Placed so the checkbox's right edge lands at 158 whatever its measured width.
            UseHuntGoldBox.Location = new Point(158 - UseHuntGoldBox.Size.Width, 85);
            // Switching currency changes each entry's effective price. That affects which entries
            // are listed (only those priced above 0) and the price sort order, so the folders and
            // the list are rebuilt as well as the total.
            UseHuntGoldBox.CheckedChanged += (o, e) =>
            {
                UpdateBuyTotal(o, e);
                BuildFolderTree();
                RefreshItems();
            };

            BuyButton = new DXButton
            {
                Size = new Size(85, DXControl.SmallButtonHeight),
                Location = new Point(20, 120),
                Label = { Text = "Buy" },
                ButtonType = ButtonType.SmallButton,
                Parent = buy,
            };
            // Clicking Buy sends a purchase request at once, with no confirmation step.
            BuyButton.MouseClick += BuyButton_MouseClick;

            GiftButton = new DXButton
            {
                Size = new Size(85, DXControl.SmallButtonHeight),
                Location = new Point(20, 148),
                Label = { Text = "Gift" },
                ButtonType = ButtonType.SmallButton,
                Parent = buy,
            };
            GiftButton.MouseClick += GiftButton_MouseClick;

            DXControl topItems = new DXControl
            {
                Parent = this,
                Location = new Point(ClientArea.X + 555, ClientArea.Y + 355),
                Size = new Size(175, 96),
                Border = true,
                BorderColour = Color.FromArgb(198, 166, 99),
            };
            new DXLabel
            {
                Parent = topItems,
                Text = "Top Items",
                ForeColour = Color.White,
                AutoSize = false,
                DrawFormat = TextFormatFlags.HorizontalCenter,
                Size = new Size(175, 15)
            };
            // Word-wrapped area for up to five item names; it stays empty until SetTopItems is
            // first called.
            _TopItemLabel = new DXLabel
            {
                Parent = topItems,
                Location = new Point(4, 18),
                Size = new Size(167, 74),
                AutoSize = false,
                DrawFormat = TextFormatFlags.WordBreak,
                IsControl = false,
            };

            // Initial fill: the tree, the list under the default all-items filter, and an empty,
            // disabled buy panel since no row is selected yet.
            BuildFolderTree();
            RefreshItems();
            UpdateBuyPanel();
        }

        public override void OnIsVisibleChanged(bool oValue, bool nValue)
        {
            base.OnIsVisibleChanged(oValue, nValue);

            // Acts only when the window becomes visible; hiding it changes nothing. On showing,
            // the folders, list and balances are rebuilt so a reopened window reflects the current
            // store data and user.
            if (IsVisible)
            {
                BringToFront();
                BuildFolderTree();
                RefreshItems();
                RefreshCurrency();
            }
        }

        /// <summary>
        /// Copies both balances from the current user into the read-only boxes. While there is no
        /// game or user it returns early, leaving whatever values were shown before.
        /// </summary>
        public void RefreshCurrency()
        {
            if (GameScene.Game?.User == null)
                return;

            if (GameGoldBox != null)
                GameGoldBox.Value = GameScene.Game.User.GameGold;

            if (HuntGoldBox != null)
                HuntGoldBox.Value = GameScene.Game.User.HuntGold;
        }

        /// <summary>
        /// Replaces the whole favourite set; a null argument simply leaves it empty. Rows, folders
        /// and possibly the list are then refreshed.
        /// </summary>
        public void SetFavourites(System.Collections.Generic.IEnumerable<int> favourites)
        {
            Favourites.Clear();

            if (favourites != null)
            {
                foreach (int index in favourites)
                    Favourites.Add(index);
            }

            RefreshFavouriteState();
        }

        /// <summary>
        /// Add and Remove on the set mean repeating a call with the same flag leaves it unchanged
        /// after the first.
        /// </summary>
        public void SetFavourite(int index, bool favourited)
        {
            if (favourited)
                Favourites.Add(index);
            else
                Favourites.Remove(index);

            RefreshFavouriteState();
        }

        /// <summary>
        /// Replaces the top item list in the given order, treating null as empty, and redraws the
        /// label.
        /// </summary>
        public void SetTopItems(System.Collections.Generic.IEnumerable<int> items)
        {
            TopItems.Clear();
            if (items != null)
                TopItems.AddRange(items);
            RefreshTopItems();
        }

        /// <summary>
        /// Resolves each top index to its store entry in order, skipping indexes with no entry or
        /// no item, and stops at five names. For example [7, 99, 3] with no entry 99 gives two
        /// lines, for entries 7 and 3.
        /// </summary>
        private void RefreshTopItems()
        {
            if (_TopItemLabel == null)
                return;

            System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
            if (Globals.StoreInfoList?.Binding != null)
            {
                foreach (int index in TopItems)
                {
                    // A linear search through the whole store list for each index.
                    StoreInfo info = Globals.StoreInfoList.Binding.FirstOrDefault(x => x.Index == index);
                    if (info?.Item == null)
                        continue;

                    lines.Add(info.Item.ItemName);
                    if (lines.Count >= 5)
                        break;
                }
            }

            // One name per line, or a placeholder text when nothing resolved.
            _TopItemLabel.Text = lines.Count == 0 ? "No sales yet." : string.Join("\n", lines);
        }

        /// <summary>
        /// Favourites affect the row markers, whether a Favourites folder exists, and the contents
        /// of that folder, so all three are refreshed here.
        /// </summary>
        private void RefreshFavouriteState()
        {
            if (StoreRows == null)
                return;

            foreach (GameStoreRow row in StoreRows)
                row.RefreshFavourite();

            // The Favourites node appears only while at least one listed entry is favourited, so
            // the tree must be rebuilt after any change.
            BuildFolderTree();

            // The list is rebuilt only while the Favourites folder is the active view.
            if (_Category == GameStoreCategory.Favourites)
                RefreshItems();
        }

        /// <summary>
        /// Rebuilds the whole tree from the entries that RefreshItems could list, so a folder
        /// appears only when at least one entry could fall under it. Its top-level nodes are
        /// Favourites, Categories, New Items and All Items, each added only when it has content.
        /// </summary>
        private void BuildFolderTree()
        {
            if (FolderTree == null)
                return;

            // The same item and positive-price test RefreshItems applies, using the currently
            // active currency.
            var items = (Globals.StoreInfoList?.Binding?.Where(x => x.Item != null && GetEffectivePrice(x) > 0).ToList())
                        ?? new System.Collections.Generic.List<StoreInfo>();

            var nodes = new System.Collections.Generic.List<DXTreeNode>();

            if (items.Any(x => Favourites.Contains(x.Index)))
                nodes.Add(new DXTreeNode("Favourites", new GameStoreTreeFilter(GameStoreCategory.Favourites)));

            // Splits each entry's comma-separated Filter text into trimmed, non-blank words,
            // merged case-insensitively and sorted. For example "Pets, Mounts" and "mounts,,Wings"
            // give Mounts, Pets, Wings, with the first spelling seen kept.
            var storeCategories = items
                .SelectMany(x => (x.Filter ?? string.Empty).Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries))
                .Select(x => x.Trim())
                .Where(x => !string.IsNullOrWhiteSpace(x))
                .Distinct(System.StringComparer.OrdinalIgnoreCase)
                .OrderBy(x => x, System.StringComparer.OrdinalIgnoreCase)
                .ToList();

            if (storeCategories.Count > 0)
            {
                // The parent node requires some filter word with no particular name, so it lists
                // every entry that has at least one; each child names a single word.
                var node = new DXTreeNode("Categories", new GameStoreTreeFilter(GameStoreCategory.AllItems, null, null, true));
                foreach (string category in storeCategories)
                    node.Children.Add(new DXTreeNode(category, new GameStoreTreeFilter(GameStoreCategory.AllItems, null, category, true)));
                nodes.Add(node);
            }

            // New Items is offered whenever anything is listed; MatchesCategory decides which ten
            // entries it covers.
            if (items.Count > 0)
                nodes.Add(new DXTreeNode("New Items", new GameStoreTreeFilter(GameStoreCategory.NewItems)));

            var allItems = new DXTreeNode("All Items", new GameStoreTreeFilter(GameStoreCategory.AllItems));
            AddCategoryNode(allItems.Children, items, "Equipment", GameStoreCategory.Equipment, IsEquipment);
            AddCategoryNode(allItems.Children, items, "Consumables", GameStoreCategory.Consumables, IsConsumable);
            AddCategoryNode(allItems.Children, items, "Cosmetics", GameStoreCategory.Cosmetics, IsCosmetic);

            // Other collects item types that none of the three groups claim.
            if (items.Any(x => !IsEquipment(x.Item.ItemType) && !IsConsumable(x.Item.ItemType) && !IsCosmetic(x.Item.ItemType)))
                allItems.Children.Add(new DXTreeNode("Other", new GameStoreTreeFilter(GameStoreCategory.Other)));

            // With nothing listed, All Items is left out too and the tree ends up empty.
            if (allItems.Children.Count > 0)
                nodes.Add(allItems);

            FolderTree.SetNodes(nodes);
        }

        /// <summary>
        /// Adds a group node with one child per distinct item type among the matching entries,
        /// ordered by the type's enum name. A group with no matching entries is not added at all.
        /// </summary>
        private static void AddCategoryNode(System.Collections.Generic.List<DXTreeNode> nodes, System.Collections.Generic.List<StoreInfo> items, string text, GameStoreCategory category, System.Func<ItemType, bool> matches)
        {
            var node = new DXTreeNode(text, new GameStoreTreeFilter(category));
            foreach (ItemType type in items.Where(x => matches(x.Item.ItemType)).Select(x => x.Item.ItemType).Distinct().OrderBy(x => x.ToString()))
                node.Children.Add(new DXTreeNode(type.ToString(), new GameStoreTreeFilter(category, type)));

            if (node.Children.Count > 0)
                nodes.Add(node);
        }

        private void FilterItems(DXTreeNode node)
        {
            if (node == null)
                return;

            var filter = node.Tag as GameStoreTreeFilter;
            // A node whose tag is not a GameStoreTreeFilter falls back to the all-items defaults,
            // with no type, word or word requirement.
            _Category = filter?.Category ?? GameStoreCategory.AllItems;
            _ItemTypeFilter = filter?.ItemType;
            _StoreFilter = filter?.StoreFilter;
            _RequiresStoreFilter = filter?.RequiresStoreFilter ?? false;

            // The search text is cleared so the new folder shows its whole contents. Clearing it
            // does not search by itself, since only Enter and the Search button do, hence the
            // explicit refresh after.
            if (!string.IsNullOrEmpty(SearchBox.TextBox.Text))
                SearchBox.TextBox.Text = string.Empty;

            RefreshItems();
        }

        /// <summary>
        /// Rebuilds StoreSearchResults from scratch: entries without an item or with an effective
        /// price of 0 or less are dropped, then the folder filter and name search are applied, then
        /// the sort. RefreshStoreList then shows the first page at the current scroll position.
        /// </summary>
        public void RefreshItems()
        {
            StoreSearchResults = new System.Collections.Generic.List<StoreInfo>();

            if (StoreScrollBar != null)
                StoreScrollBar.MaxValue = 0;

            string text = SearchBox?.TextBox?.Text ?? string.Empty;
            // With nothing selected in the sort box, the list is sorted by name.
            MarketPlaceStoreSort sort = SortBox?.SelectedItem is MarketPlaceStoreSort selected ? selected : MarketPlaceStoreSort.NameAZ;

            if (Globals.StoreInfoList?.Binding != null)
            {
                foreach (StoreInfo info in Globals.StoreInfoList.Binding)
                {
                    if (info.Item == null)
                        continue;

                    if (GetEffectivePrice(info) <= 0)
                        continue;

                    if (!MatchesCategory(info))
                        continue;

                    // A case-insensitive substring match on the item name, so "pot" matches "Sun
                    // Potion"; a blank search matches everything.
                    if (!string.IsNullOrWhiteSpace(text) && info.Item.ItemName.IndexOf(text, System.StringComparison.OrdinalIgnoreCase) < 0)
                        continue;

                    StoreSearchResults.Add(info);
                }
            }

            switch (sort)
            {
                case MarketPlaceStoreSort.PriceHighLow:
                    // Compares y to x to get descending order: prices 50, 200, 120 list as 200,
                    // 120, 50.
                    StoreSearchResults.Sort((x, y) => GetEffectivePrice(y).CompareTo(GetEffectivePrice(x)));
                    break;
                case MarketPlaceStoreSort.PriceLowHigh:
                    StoreSearchResults.Sort((x, y) => GetEffectivePrice(x).CompareTo(GetEffectivePrice(y)));
                    break;
                case MarketPlaceStoreSort.FavouriteFirst:
                    StoreSearchResults.Sort((x, y) =>
                    {
                        // A true flag compares greater than false, so comparing y's flag against
                        // x's puts favourites first; within each group entries are ordered by
                        // name.
                        int compare = Favourites.Contains(y.Index).CompareTo(Favourites.Contains(x.Index));
                        return compare != 0 ? compare : string.Compare(x.Item.ItemName, y.Item.ItemName, System.StringComparison.OrdinalIgnoreCase);
                    });
                    break;
                default:
                    StoreSearchResults.Sort((x, y) => string.Compare(x.Item.ItemName, y.Item.ItemName, System.StringComparison.OrdinalIgnoreCase));
                    break;
            }

            RefreshStoreList();
        }

        /// <summary>
        /// The filters are checked in a fixed precedence: an item type wins, then a named filter
        /// word, then the any-word requirement, and only then the category.
        /// </summary>
        private bool MatchesCategory(StoreInfo info)
        {
            if (_ItemTypeFilter.HasValue)
                return info.Item.ItemType == _ItemTypeFilter.Value;

            // Matches when any trimmed word of the entry's Filter equals the chosen word ignoring
            // case, so "Pets, Mounts" matches the word "mounts".
            if (!string.IsNullOrEmpty(_StoreFilter))
                return (info.Filter ?? string.Empty)
                    .Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)
                    .Any(x => string.Equals(x.Trim(), _StoreFilter, System.StringComparison.OrdinalIgnoreCase));

            // Needs at least one non-blank word: a Filter of " , " splits into two blank pieces
            // and so does not match.
            if (_RequiresStoreFilter)
                return !string.IsNullOrWhiteSpace(info.Filter) && info.Filter.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).Any(x => !string.IsNullOrWhiteSpace(x));

            switch (_Category)
            {
                case GameStoreCategory.Favourites:
                    return Favourites.Contains(info.Index);
                case GameStoreCategory.NewItems:
                    // The ten entries with the highest indexes among those with an item, whatever
                    // their price. With indexes 1 to 15 that is 6 to 15, and fewer than ten show
                    // if some of those cannot be listed.
                    return Globals.StoreInfoList.Binding
                        .Where(x => x.Item != null)
                        .OrderByDescending(x => x.Index)
                        .Take(10)
                        .Contains(info);
                case GameStoreCategory.Equipment:
                    return IsEquipment(info.Item.ItemType);
                case GameStoreCategory.Consumables:
                    return IsConsumable(info.Item.ItemType);
                case GameStoreCategory.Cosmetics:
                    return IsCosmetic(info.Item.ItemType);
                case GameStoreCategory.Other:
                    return !IsEquipment(info.Item.ItemType) && !IsConsumable(info.Item.ItemType) && !IsCosmetic(info.Item.ItemType);
                // AllItems and any other category accept every entry.
                default:
                    return true;
            }
        }

        /// <summary>
        /// Equipment group: worn gear, fishing parts, transform, awakening and fashion types. Types
        /// outside all three groups fall under Other.
        /// </summary>
        public static bool IsEquipment(ItemType type)
        {
            switch (type)
            {
                case ItemType.Weapon:
                case ItemType.Helmet:
                case ItemType.Necklace:
                case ItemType.Armour:
                case ItemType.Bracelet:
                case ItemType.Ring:
                case ItemType.Shoes:
                case ItemType.Shield:
                case ItemType.Transform:
                case ItemType.Hook:
                case ItemType.Float:
                case ItemType.Bait:
                case ItemType.Finder:
                case ItemType.Reel:
                case ItemType.Pole:
                case ItemType.Awakening:
                case ItemType.Fashion:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Consumable group for the Consumables folder and its type children.
        /// </summary>
        public static bool IsConsumable(ItemType type)
        {
            switch (type)
            {
                case ItemType.Potion:
                case ItemType.Scroll:
                case ItemType.HorseFeed:
                case ItemType.Grabber:
                case ItemType.AwakeningChance:
                case ItemType.AwakeningFree:
                case ItemType.PetEgg:
                case ItemType.Tool:
                case ItemType.Component:
                case ItemType.Gem:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Cosmetic group: effect tokens, wing tokens and costumes.
        /// </summary>
        public static bool IsCosmetic(ItemType type) => type == ItemType.EffectToken || type == ItemType.WingToken || type == ItemType.Costume;

        /// <summary>
        /// Uses the hunt gold price only while the checkbox is ticked and that price is above 0;
        /// otherwise the game gold price. For example Price 100 and HuntGoldPrice 0 give 100 even
        /// with the checkbox ticked, and a null entry gives 0.
        /// </summary>
        private int GetEffectivePrice(StoreInfo info)
        {
            if (info == null) return 0;
            return UseHuntGoldBox != null && UseHuntGoldBox.Checked && info.HuntGoldPrice > 0 ? info.HuntGoldPrice : info.Price;
        }

        /// <summary>
        /// Fills the nine rows from StoreSearchResults starting at the scroll value. With 20
        /// results and a value of 15, rows 0 to 4 show results 15 to 19 and rows 5 to 8 are hidden.
        /// </summary>
        public void RefreshStoreList()
        {
            if (StoreSearchResults == null || StoreRows == null)
                return;

            // The scroll range is the full result count, with VisibleSize limiting how far the top
            // row can move.
            StoreScrollBar.MaxValue = StoreSearchResults.Count;
            // The selected entry is captured before the rows are reassigned, so the check below
            // can tell whether the highlighted row still shows it.
            StoreInfo selected = SelectedStoreRow?.StoreInfo;

            for (int i = 0; i < StoreRows.Length; i++)
            {
                if (i + StoreScrollBar.Value >= StoreSearchResults.Count)
                {
                    StoreRows[i].StoreInfo = null;
                    StoreRows[i].Visible = false;
                    continue;
                }

                StoreRows[i].Visible = true;
                StoreRows[i].StoreInfo = StoreSearchResults[i + StoreScrollBar.Value];
            }

            // A selected row that now shows another entry (or none) is let go, so that the buy
            // panel never describes, or buys, another entry than the one highlighted.
            if (SelectedStoreRow != null && SelectedStoreRow.StoreInfo != selected)
                SelectedStoreRow = null;
        }

        /// <summary>
        /// Enables buying only for an entry that has an item and is marked available, and only for
        /// non-observers. It resets the count to 1 and caps it at the item's stack size.
        /// </summary>
        private void UpdateBuyPanel()
        {
            StoreInfo info = SelectedStoreRow?.StoreInfo;
            // Short-circuits when nothing is selected, so the observer flag is not read in that
            // case, including during construction.
            bool canBuy = info?.Item != null && info.Available && !GameScene.Game.Observer;

            BuyCountBox.Enabled = canBuy;
            BuyButton.Enabled = canBuy;
            GiftButton.Enabled = canBuy;

            // Without an entry the panel is blanked: count 1, price 0, empty total.
            if (info?.Item == null)
            {
                BuyCountBox.Value = 1;
                BuyPriceBox.Value = 0;
                StoreBuyTotalBox.TextBox.Text = "";
                return;
            }

            BuyCountBox.MinValue = 1;
            BuyCountBox.MaxValue = info.Item.StackSize;
            BuyCountBox.Value = 1;

            // Called directly because the count may already have been 1, in which case setting it
            // need not raise a change.
            UpdateBuyTotal(null, System.EventArgs.Empty);
        }

        /// <summary>
        /// Writes the per-unit price and currency label for the selected entry and multiplies by
        /// the count. Without an entry, price and total are cleared.
        /// </summary>
        private void UpdateBuyTotal(object sender, System.EventArgs e)
        {
            StoreInfo info = SelectedStoreRow?.StoreInfo;

            if (info?.Item == null)
            {
                BuyPriceBox.Value = 0;
                StoreBuyTotalBox.TextBox.Text = "";
                return;
            }

            int price = GetEffectivePrice(info);
            BuyPriceBox.Value = price;
            StoreBuyPriceLabel.Text = UseHuntGoldBox.Checked ? "H. Gold:" : "G. Gold:";
            // For example 250 per unit times a count of 12 shows "3,000", and a count of 1 at
            // price 0 shows "0".
            StoreBuyTotalBox.TextBox.Text = (price * BuyCountBox.Value).ToString("#,##0");
        }

        /// <summary>
        /// Queues a purchase of the selected entry with the typed count and the chosen currency;
        /// nothing is sent without a selected item or while observing.
        /// </summary>
        private void BuyButton_MouseClick(object sender, MouseEventArgs e)
        {
            StoreInfo info = SelectedStoreRow?.StoreInfo;
            if (info?.Item == null || GameScene.Game.Observer)
                return;

            // Disabled so a second click cannot queue another request; in this class
            // UpdateBuyPanel re-enables it on the next selection change.
            BuyButton.Enabled = false;

            CEnvir.Enqueue(new MarketPlaceStoreBuy
            {
                Index = info.Index,
                Count = BuyCountBox.Value,
                UseHuntGold = UseHuntGoldBox.Checked,
            });
        }

        /// <summary>
        /// Asks for a recipient name and, on confirmation, queues a gift of the selected entry.
        /// </summary>
        private void GiftButton_MouseClick(object sender, MouseEventArgs e)
        {
            StoreInfo info = SelectedStoreRow?.StoreInfo;
            if (info?.Item == null || GameScene.Game.Observer)
                return;

            DXInputWindow window = new DXInputWindow("Enter the recipient's character name.", "Gift Item");
            // The entry is fixed when Gift is clicked, while the count and currency are read only
            // when the name is confirmed.
            window.ConfirmButton.MouseClick += (o, args) =>
            {
                string recipient = window.Value;
                // A blank name sends nothing and leaves the Gift button enabled.
                if (string.IsNullOrWhiteSpace(recipient))
                    return;

                GiftButton.Enabled = false;
                CEnvir.Enqueue(new GameStoreGift
                {
                    Index = info.Index,
                    Count = BuyCountBox.Value,
                    UseHuntGold = UseHuntGoldBox.Checked,
                    Recipient = recipient.Trim(),
                });
            };
        }
    }
}

/*
 * A crafting window that lists recipes from the global recipe list, filtered by category, and
 * shows the chosen recipe's result, gold cost, success rate, duration and three ingredient
 * designs. Start, cancel and favourite requests are only enqueued to the server through
 * CEnvir.Enqueue. Local state changes only when server packets arrive: UpdateState sets level,
 * experience and favourite and rebuilds the list, and CraftStarted and CraftEnded toggle the
 * Crafting flag and the buttons. While Crafting is set, Process animates the progress bar.
 * Selected is shared by the list's selection handler, UpdateDetails and StartCraft, and
 * UpdateDetails uses FillIngredients and CountItem to compare owned amounts with required ones.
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
using Library.Network.ServerPackets;
using Library.SystemModels;
using MirDB;
using C = Library.Network.ClientPackets;

namespace Client.Scenes.Views
{
    public sealed class CraftingDialog : DXWindow
    {
        public override WindowType Type => WindowType.CraftingBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public DXLabel LevelLabel;
        public DXLabel ExperienceLabel;
        public DXLabel StatusLabel;
        public DXLabel ResultLabel;
        public DXLabel GoldLabel;
        public DXLabel SuccessLabel;
        public DXLabel DurationLabel;
        public DXComboBox CategoryBox;
        public DXListBox RecipeList;
        public DXItemCell ResultCell;
        public DXTabControl DesignTabs;
        /// <summary>
        /// Three designs with five slots each; the outer index is the design number minus one, so
        /// design 1 uses index 0.
        /// </summary>
        public DXTab[] DesignTabPages = new DXTab[3];
        public DXItemCell[][] IngredientCells = new DXItemCell[3][];
        public DXLabel[][] IngredientLabels = new DXLabel[3][];
        public DXButton CraftButton;
        public DXButton CancelButton;
        public DXButton FavouriteButton;
        public DXControl ProgressTrack;
        public DXControl ProgressFill;

        /// <summary>
        /// Starts at 1 and is clamped to at least 1 whenever a packet sets it.
        /// </summary>
        private int CraftingLevel = 1;
        private long CraftingExperience;
        /// <summary>
        /// Recipe index the server reports as favourite; the matching row is drawn in gold unless
        /// the level is too low.
        /// </summary>
        private int FavouriteIndex;
        private int SelectedDesign = 1;
        private CraftingRecipeInfo Selected;
        /// <summary>
        /// True between CraftStarted and CraftEnded; it gates the progress animation, Craft button
        /// enabling and StartCraft.
        /// </summary>
        private bool Crafting;
        /// <summary>
        /// Progress start is recovered as CraftEndTime minus CraftDuration, so both fields are
        /// always set together in CraftStarted.
        /// </summary>
        private DateTime CraftEndTime;
        private TimeSpan CraftDuration;

        public CraftingDialog()
        {
            TitleLabel.Text = "Crafting";
            SetClientSize(new Size(720, 430));
            Movable = true;

            LevelLabel = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 16, ClientArea.Y + 8), ForeColour = Color.Gold, Text = "Level 1", IsControl = false };
            ExperienceLabel = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 120, ClientArea.Y + 8), ForeColour = Color.White, Text = "0 XP", IsControl = false };
            StatusLabel = new DXLabel { Parent = this, Location = new Point(ClientArea.Right - 280, ClientArea.Y + 8), ForeColour = Color.Khaki, Text = "", IsControl = false };

            CategoryBox = new DXComboBox { Parent = this, Location = new Point(ClientArea.X + 16, ClientArea.Y + 32), Size = new Size(220, 18) };
            // Changing the category rebuilds the whole recipe list.
            CategoryBox.SelectedItemChanged += (o, e) => RefreshRecipeList();
            // The "All" entry carries a string rather than a CraftingCategory, so
            // RefreshRecipeList's category test skips filtering for it.
            new DXListBoxItem { Parent = CategoryBox.ListBox, Label = { Text = "All" }, Item = "" };
            foreach (CraftingCategory category in Enum.GetValues(typeof(CraftingCategory)))
                new DXListBoxItem { Parent = CategoryBox.ListBox, Label = { Text = category.ToString() }, Item = category };
            CategoryBox.SelectedItem = "";

            RecipeList = new DXListBox { Parent = this, Location = new Point(ClientArea.X + 16, ClientArea.Y + 56), Size = new Size(220, 340) };
            // Sets Selected to the row's recipe, or to null when nothing is selected, then redraws
            // the detail panel.
            RecipeList.selectedItemChanged += (o, e) => { Selected = RecipeList.SelectedItem != null ? RecipeList.SelectedItem.Item as CraftingRecipeInfo : null; UpdateDetails(); };

            ResultLabel = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 252, ClientArea.Y + 32), ForeColour = Color.Gold, Text = "Result", IsControl = false };
            // A standalone one-slot, read-only grid used only to display the recipe's result item.
            ResultCell = new DXItemCell { Parent = this, Location = new Point(ClientArea.X + 252, ClientArea.Y + 54), ItemGrid = new ClientUserItem[1], Slot = 0, GridType = GridType.ConsumableInventory, ReadOnly = true };
            GoldLabel = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 302, ClientArea.Y + 54), ForeColour = Color.Gold, Text = "", IsControl = false };
            SuccessLabel = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 302, ClientArea.Y + 72), ForeColour = Color.White, Text = "", IsControl = false };
            DurationLabel = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 302, ClientArea.Y + 90), ForeColour = Color.LightGray, Text = "", IsControl = false };

            DesignTabs = new DXTabControl { Parent = this, Location = new Point(ClientArea.X + 252, ClientArea.Y + 118), Size = new Size(450, 220) };
            for (int i = 0; i < 3; i++)
            {
                // Designs are numbered 1 to 3, and the tab captions show them as I, II and III.
                int design = i + 1;
                DesignTabPages[i] = new DXTab { Parent = DesignTabs, Border = true };
                DesignTabPages[i].TabButton.Label.Text = design == 1 ? "I" : design == 2 ? "II" : "III";
                IngredientCells[i] = new DXItemCell[5];
                IngredientLabels[i] = new DXLabel[5];
                for (int j = 0; j < 5; j++)
                {
                    // Slots are spaced 38 pixels apart, so slot 4 sits at y = 12 + 4 * 38 = 164.
                    // Each label sits 6 pixels lower than its cell and to the right of it.
                    IngredientCells[i][j] = new DXItemCell { Parent = DesignTabPages[i], Location = new Point(12, 12 + (j * 38)), ItemGrid = new ClientUserItem[1], Slot = 0, GridType = GridType.ConsumableInventory, ReadOnly = true, Visible = false };
                    IngredientLabels[i][j] = new DXLabel { Parent = DesignTabPages[i], Location = new Point(56, 18 + (j * 38)), ForeColour = Color.White, Text = "", IsControl = false, Visible = false };
                }
            }

            ProgressTrack = new DXControl { Parent = this, Location = new Point(ClientArea.X + 252, ClientArea.Y + 348), Size = new Size(450, 10), BackColour = Color.FromArgb(50, 40, 22), Border = true, BorderColour = Color.FromArgb(90, 70, 40) };
            // The fill starts with zero width inside the track, and Process widens it while
            // crafting.
            ProgressFill = new DXControl { Parent = ProgressTrack, Location = Point.Empty, Size = new Size(0, 10), BackColour = Color.FromArgb(210, 160, 50) };

            CraftButton = new DXButton { Parent = this, Location = new Point(ClientArea.X + 252, ClientArea.Y + 368), Size = new Size(120, 24), ButtonType = ButtonType.SmallButton, Label = { Text = "Craft" } };
            CraftButton.MouseClick += (o, e) => StartCraft();

            CancelButton = new DXButton { Parent = this, Location = new Point(ClientArea.X + 380, ClientArea.Y + 368), Size = new Size(120, 24), ButtonType = ButtonType.SmallButton, Label = { Text = "Cancel" }, Enabled = false };
            // Only sends the request; buttons and status are reset when CraftEnded arrives.
            CancelButton.MouseClick += (o, e) => CEnvir.Enqueue(new CraftingCancel());

            FavouriteButton = new DXButton { Parent = this, Location = new Point(ClientArea.X + 508, ClientArea.Y + 368), Size = new Size(140, 24), ButtonType = ButtonType.SmallButton, Label = { Text = "Set Favourite" } };
            FavouriteButton.MouseClick += (o, e) =>
            {
                // Needs a selected recipe. FavouriteIndex changes only when the server sends a new
                // state.
                if (Selected == null) return;
                CEnvir.Enqueue(new CraftingSetFavourite { RecipeIndex = Selected.Index });
            };
        }

        public override void Process()
        {
            base.Process();

            if (!IsDisposed && Crafting && ProgressTrack != null && ProgressFill != null)
            {
                // The total is floored at 0.1 seconds so the division below never divides by zero.
                double total = Math.Max(.1, CraftDuration.TotalSeconds);
                // Elapsed is now minus the start time, which is end minus duration. With a 10 s
                // duration and 4 s elapsed, the width is 450 * 0.4 = 180. After the end, Min caps
                // the fill at the full 450 until CraftEnded clears it. A negative elapsed time is
                // clamped to 0 below.
                double elapsed = (CEnvir.Now - (CraftEndTime - CraftDuration)).TotalSeconds;
                int width = (int)(ProgressTrack.Size.Width * Math.Min(1, elapsed / total));
                ProgressFill.Size = new Size(Math.Max(0, width), ProgressTrack.Size.Height);
                // Rewritten every frame while crafting, so no other status text shows until
                // CraftEnded.
                if (StatusLabel != null)
                    StatusLabel.Text = "Crafting...";
            }
        }

        public override void OnVisibleChanged(bool oValue, bool nValue)
        {
            base.OnVisibleChanged(oValue, nValue);
            // Rebuilding on show also re-counts owned ingredients through UpdateDetails.
            if (Visible && RecipeList != null)
                RefreshRecipeList();
        }

        public void UpdateState(CraftingState p)
        {
            if (IsDisposed)
                return;

            // A level of 0 or less is shown and compared as 1.
            CraftingLevel = Math.Max(1, p.Level);
            CraftingExperience = p.Experience;
            FavouriteIndex = p.FavouriteRecipeIndex;
            // The header comes first, then the list, because row colours depend on the level and
            // favourite just stored.
            RefreshHeader();
            RefreshRecipeList();
        }

        public void CraftStarted(CraftingStarted p)
        {
            if (IsDisposed || CraftButton == null || CancelButton == null || StatusLabel == null)
                return;

            Crafting = true;
            // A zero or negative duration becomes 100 ms so the progress bar has a non-empty span.
            CraftDuration = p.Duration > TimeSpan.Zero ? p.Duration : TimeSpan.FromMilliseconds(100);
            // The end time is measured from the client clock when the packet is handled, not from
            // the server's time.
            CraftEndTime = CEnvir.Now.Add(CraftDuration);
            CraftButton.Enabled = false;
            CancelButton.Enabled = true;
            StatusLabel.Text = "Crafting...";
        }

        public void CraftEnded(CraftingEnded p)
        {
            if (IsDisposed)
                return;

            // The flag is cleared before RefreshMaterials so that UpdateDetails can re-enable the
            // Craft button.
            Crafting = false;
            if (ProgressFill != null && ProgressTrack != null)
                ProgressFill.Size = new Size(0, ProgressTrack.Size.Height);
            // Re-enabled unconditionally here. The later UpdateDetails call disables it again if
            // no recipe is selected or the level is too low.
            if (CraftButton != null)
                CraftButton.Enabled = true;
            if (CancelButton != null)
                CancelButton.Enabled = false;

            CraftingLevel = Math.Max(1, p.Level);
            CraftingExperience = p.Experience;
            RefreshHeader();

            if (StatusLabel != null)
            {
                // Any result other than Success or Failed is shown as Interrupted or Cancelled,
                // depending on the packet's flag.
                switch (p.Result)
                {
                    case CraftingResult.Success:
                        StatusLabel.Text = "Success";
                        StatusLabel.ForeColour = Color.LimeGreen;
                        break;
                    case CraftingResult.Failed:
                        StatusLabel.Text = "Failed";
                        StatusLabel.ForeColour = Color.OrangeRed;
                        break;
                    default:
                        StatusLabel.Text = p.Interrupted ? "Interrupted" : "Cancelled";
                        StatusLabel.ForeColour = Color.Khaki;
                        break;
                }
            }

            // Owned-ingredient counts are redrawn, since the craft may have changed the inventory.
            RefreshMaterials();
        }

        public void RefreshMaterials()
        {
            UpdateDetails();
        }

        private void RefreshHeader()
        {
            if (LevelLabel == null || ExperienceLabel == null)
                return;

            LevelLabel.Text = "Level " + CraftingLevel;
            long required = 0;
            // Finds the entry for the current level. A missing list or entry leaves required at 0.
            CraftingLevelInfo levelInfo = Globals.CraftingLevelInfoList?.Binding?.FirstOrDefault(x => x != null && x.Level == CraftingLevel);
            if (levelInfo != null)
                required = levelInfo.RequiredExperience;
            // For example, 1500 experience with 4000 required shows "1,500 / 4,000 XP". Without a
            // level entry it shows "1,500 XP". Separators follow the current culture.
            ExperienceLabel.Text = required > 0 ? string.Format("{0:N0} / {1:N0} XP", CraftingExperience, required) : string.Format("{0:N0} XP", CraftingExperience);
        }

        private void RefreshRecipeList()
        {
            if (RecipeList == null)
                return;
            // Remembers the selected recipe so it can be reselected after the rebuild; 0 stands
            // for no selection.
            int selectedIndex = Selected?.Index ?? 0;

            // Loops over a snapshot, because disposing rows can change the Controls collection
            // being read.
            foreach (var child in RecipeList.Controls.ToList())
                if (child is DXListBoxItem)
                    child.Dispose();
            // Without a recipe list the window stays empty and the detail panel is not refreshed.
            if (Globals.CraftingRecipeInfoList?.Binding == null)
                return;

            object categoryValue = CategoryBox?.SelectedItem;

            // Rows are sorted by required level, then by description, with a null description
            // sorted as empty.
            foreach (CraftingRecipeInfo recipe in Globals.CraftingRecipeInfoList.Binding.OrderBy(x => x.RequiredLevel).ThenBy(x => x.Description ?? ""))
            {
                if (recipe == null || recipe.Item == null)
                    continue;
                // Filters only when a real category is selected.
                if (categoryValue is CraftingCategory && recipe.Category != (CraftingCategory)categoryValue)
                    continue;

                // Gray for a level too low overrides the favourite's gold.
                Color colour = recipe.Index == FavouriteIndex ? Color.Gold : Color.White;
                if (CraftingLevel < recipe.RequiredLevel)
                    colour = Color.Gray;

                DXListBoxItem row = new DXListBoxItem { Parent = RecipeList, Label = { Text = recipe.Description + "  (Lv " + recipe.RequiredLevel + ")", ForeColour = colour }, Item = recipe };
                // Assigning SelectedItem fires the selection handler, which sets Selected and
                // updates the details. If the previous recipe is filtered out, Selected keeps its
                // old value.
                if (selectedIndex != 0 && recipe.Index == selectedIndex)
                    RecipeList.SelectedItem = row;
            }
            // Redraws the details for whatever Selected now holds.
            UpdateDetails();
        }

        private void UpdateDetails()
        {
            if (ResultCell == null || GoldLabel == null || CraftButton == null || SuccessLabel == null || DurationLabel == null)
                return;

            // With no recipe, the panel is cleared, Craft is disabled and every ingredient slot is
            // hidden by passing null.
            if (Selected == null || Selected.Item == null)
            {
                ResultCell.Item = null;
                GoldLabel.Text = "";
                if (SuccessLabel != null) SuccessLabel.Text = "";
                if (DurationLabel != null) DurationLabel.Text = "";
                CraftButton.Enabled = false;
                for (int design = 0; design < 3; design++) FillIngredients(design + 1, null);
                return;
            }

            // The result cell shows at least one item, even if the recipe amount is 0.
            ResultCell.Item = new ClientUserItem(Selected.Item, Math.Max(1, Selected.Amount)) { InfoIndex = Selected.Item.Index };
            GoldLabel.Text = Selected.RequiredGold > 0 ? string.Format("{0:N0} Gold", Selected.RequiredGold) : "No gold cost";
            SuccessLabel.Text = "Success " + Selected.SuccessRate + "%";
            // Durations print with at most one decimal, so 1.5 s shows "1.5s" and 90 s shows
            // "90s"; zero or less shows "Instant".
            DurationLabel.Text = Selected.Duration.TotalSeconds <= 0 ? "Instant" : Selected.Duration.TotalSeconds.ToString("0.#") + "s";
            FillIngredients(1, Selected.Design1Ingredients);
            FillIngredients(2, Selected.Design2Ingredients);
            FillIngredients(3, Selected.Design3Ingredients);
            // Enabled only when idle and the level requirement is met. Missing ingredients do not
            // disable it.
            CraftButton.Enabled = !Crafting && CraftingLevel >= Selected.RequiredLevel;
        }

        private void FillIngredients(int design, System.Collections.Generic.IEnumerable<CraftingIngredientInfo> ingredients)
        {
            // Designs 1 to 3 map to indexes 0 to 2; any other number returns without changes.
            int index = design - 1;
            if (index < 0 || index >= IngredientCells.Length || IngredientCells[index] == null || IngredientLabels[index] == null) return;
            // Null entries and entries without an item are dropped, and only the first five
            // remaining are shown.
            var source = ingredients != null ? ingredients.Where(x => x != null && x.Item != null).Take(5).ToList() : new System.Collections.Generic.List<CraftingIngredientInfo>();

            for (int slot = 0; slot < 5; slot++)
            {
                if (IngredientCells[index][slot] == null || IngredientLabels[index][slot] == null) continue;
                // Unused slots are hidden and their items cleared, so stale ingredients from a
                // previous recipe never show.
                if (slot >= source.Count)
                {
                    IngredientCells[index][slot].Visible = false;
                    IngredientLabels[index][slot].Visible = false;
                    IngredientCells[index][slot].Item = null;
                    continue;
                }

                CraftingIngredientInfo ingredient = source[slot];
                // Owned counts include both inventory and storage.
                long owned = CountItem(ingredient.Item);
                IngredientCells[index][slot].Visible = true;
                IngredientLabels[index][slot].Visible = true;
                IngredientCells[index][slot].Item = new ClientUserItem(ingredient.Item, Math.Max(1, ingredient.Amount)) { InfoIndex = ingredient.Item.Index };
                IngredientLabels[index][slot].Text = ingredient.Item.ItemName + "  " + owned.ToString("N0") + " / " + ingredient.Amount.ToString("N0");
                // For example, owning 3 of a required 5 shows "Name  3 / 5" in orange red; owning
                // 5 or more shows green.
                IngredientLabels[index][slot].ForeColour = owned >= ingredient.Amount ? Color.LimeGreen : Color.OrangeRed;
            }
        }

        /// <summary>
        /// Sums the Count of every slot whose Info matches, across the game inventory and
        /// CEnvir.Storage.
        /// </summary>
        private static long CountItem(ItemInfo info)
        {
            // Returns 0 when there is no item or no active game scene.
            if (info == null || GameScene.Game == null) return 0;
            long count = 0;
            if (GameScene.Game.Inventory != null)
                foreach (ClientUserItem item in GameScene.Game.Inventory)
                    if (item != null && item.Info == info)
                        count += item.Count;
            if (CEnvir.Storage != null)
                foreach (ClientUserItem item in CEnvir.Storage)
                    if (item != null && item.Info == info)
                        count += item.Count;
            return count;
        }

        private void StartCraft()
        {
            if (Selected == null || Selected.Item == null || Crafting)
                return;
            // Defaults to design 1 when no tab matches, then takes the 1-based number of the
            // selected tab.
            int design = 1;
            if (DesignTabs != null && DesignTabs.SelectedTab != null && DesignTabPages != null)
                for (int i = 0; i < DesignTabPages.Length; i++)
                    if (DesignTabs.SelectedTab == DesignTabPages[i])
                        design = i + 1;
            SelectedDesign = design;
            // Crafting is not set here; the buttons change only when the server's CraftStarted
            // arrives.
            CEnvir.Enqueue(new CraftingStart { RecipeIndex = Selected.Index, Design = design });
        }
    }
}

/*
 * Shows a three-column crafting window: a scrolling list of professions, a scrolling list of the
 * selected profession's recipes, and a details panel with experience, materials, result and
 * Learn/Craft controls. UpdateProfessionInfo feeds in data: it replaces the Professions and
 * Recipes lists, re-points both selections and redraws everything. Each list redraw disposes its
 * old buttons and builds new ones only for the rows in view. Clicks and scrolling therefore always
 * go through the Update methods in the order profession list, recipe list, details. Learning and
 * crafting are queued as packets to the server, showing the window queues a request for fresh
 * data, and OnRecipeLearned marks a recipe learned on the client.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using System.Windows.Forms;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;

namespace Client.Scenes.Views
{
    public sealed class ProfessionDialog : DXWindow
    {
        /// <summary>
        /// Each scroll bar's Value is the index of the first row built in its list. Changing it
        /// rebuilds that list's visible slice.
        /// </summary>
        private DXVScrollBar ProfessionScrollBar, RecipeScrollBar;
        private DXControl RecipeDetailsPanel;
        private DXLabel ProfessionNameLabel, ProfessionLevelLabel, ProfessionExpLabel;
        /// <summary>
        /// ExpBarFill is a child of ExpBarBackground, and only its width changes to show progress.
        /// </summary>
        private DXControl ExpBarBackground, ExpBarFill;
        private DXLabel RecipeNameLabel, RecipeDescriptionLabel, RecipeLevelLabel, LearnCostLabel, ResultItemLabel;
        private DXButton LearnButton, CraftButton;
        private DXNumberBox CraftAmountBox;

        /// <summary>
        /// These lists hold controls built during a redraw, so the next redraw can dispose them
        /// before creating replacements.
        /// </summary>
        private List<DXButton> ProfessionButtons = new List<DXButton>();
        private List<DXButton> RecipeButtons = new List<DXButton>();
        private List<DXLabel> MaterialLabels = new List<DXLabel>();
        /// <summary>
        /// Professions and Recipes are never null: they start empty, and UpdateProfessionInfo swaps
        /// null input for an empty list.
        /// </summary>
        public List<ClientUserProfession> Professions = new List<ClientUserProfession>();
        public List<ClientUserRecipe> Recipes = new List<ClientUserRecipe>();
        /// <summary>
        /// Selections hold object references, but highlighting and re-selection compare them by
        /// index, not by reference.
        /// </summary>
        private ClientUserProfession SelectedProfession = null;
        private ClientUserRecipe SelectedRecipe = null;
        /// <summary>
        /// This holds only the selected profession's recipes, sorted, and is rebuilt on every
        /// recipe-list redraw. Its elements are the same objects as in Recipes, so changes made
        /// through Recipes show up here too.
        /// </summary>
        private List<ClientUserRecipe> CurrentProfessionRecipes = new List<ClientUserRecipe>();

        public override WindowType Type => WindowType.ProfessionBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public ProfessionDialog()
        {
            TitleLabel.Text = "Professions";
            SetClientSize(new Size(900, 600));
            Movable = true;

            // Profession List Panel
            int professionX = 200;
            // The profession column is professionX (200 px) wide and starts 5 px inside the client
            // area. Each column's top is 5 px in, and its list starts 25 px lower, under the
            // heading.
            int professionStartX = ClientArea.X + 5;
            int professionStartY = ClientArea.Y + 5;
            int professionListHeight = ClientArea.Height - 10;

            DXLabel professionLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(professionStartX, professionStartY),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 10f, FontStyle.Bold),
                Text = "Professions",
                IsControl = false
            };

            int professionListY = professionStartY + 25;
            // The scroll bar sits on the column's right edge, 200 - 14 px in. Its height works out
            // to ClientArea.Height - 40, so it runs from 30 px below the client top to 10 px above
            // the bottom. Min and max start at 0 until UpdateProfessionDisplay sets the range.
            ProfessionScrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(professionStartX + professionX - 14, professionListY),
                Size = new Size(14, professionListHeight - professionListY + professionStartY - 5),
                VisibleSize = 10,
                MaxValue = 0,
                MinValue = 0,
                Change = 1
            };

            // Scrolling rebuilds the visible profession buttons, starting from the new first
            // index.
            ProfessionScrollBar.ValueChanged += (o, e) => UpdateProfessionDisplay();

            // Recipe List Panel
            int recipeX = professionX + professionStartX + 5;
            // The recipe column starts 5 px after the profession column, at ClientArea.X + 210.
            // UpdateRecipeDisplay places its buttons at that same hard-coded offset, so changing a
            // column width here means changing it there too.
            int recipeWidth = 250;
            int recipeStartY = ClientArea.Y + 5;
            int recipeListHeight = ClientArea.Height - 10;

            DXLabel recipeLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(recipeX, recipeStartY),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 10f, FontStyle.Bold),
                Text = "Recipes",
                IsControl = false
            };

            int recipeListY = recipeStartY + 25;
            // This uses the same geometry as the profession scroll bar, with recipeWidth in place
            // of professionX.
            RecipeScrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(recipeX + recipeWidth - 14, recipeListY),
                Size = new Size(14, recipeListHeight - recipeListY + recipeStartY - 5),
                VisibleSize = 10,
                MaxValue = 0,
                MinValue = 0,
                Change = 1
            };

            // Scrolling rebuilds only the recipe buttons and leaves the profession list and
            // details untouched.
            RecipeScrollBar.ValueChanged += (o, e) => UpdateRecipeDisplay();

            // Recipe Details Panel
            int detailsX = recipeX + recipeWidth + 5;
            // The details panel follows after another 5 px gap, so its right edge falls at
            // ClientArea.X + 865.
            int detailsWidth = 400;
            int detailsStartY = ClientArea.Y + 5;
            int detailsHeight = ClientArea.Height - 10;

            // All detail controls below are children of this panel, so their Locations are
            // relative to it.
            RecipeDetailsPanel = new DXControl
            {
                Parent = this,
                Location = new Point(detailsX, detailsStartY),
                Size = new Size(detailsWidth, detailsHeight),
                Border = true,
                BorderColour = Color.Gray,
                BackColour = Color.FromArgb(40, 40, 40)
            };

            ProfessionNameLabel = new DXLabel
            {
                Parent = RecipeDetailsPanel,
                Location = new Point(10, 10),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 11f, FontStyle.Bold),
                Size = new Size(detailsWidth - 20, 20),
                AutoSize = false,
                IsControl = false
            };

            ProfessionLevelLabel = new DXLabel
            {
                Parent = RecipeDetailsPanel,
                Location = new Point(10, 35),
                ForeColour = Color.LightGray,
                Font = new Font(Config.FontName, 9f),
                Size = new Size(detailsWidth - 20, 20),
                AutoSize = false,
                IsControl = false
            };

            // The background is detailsWidth - 20 = 380 px wide, and UpdateRecipeDetails scales
            // the fill against that width.
            ExpBarBackground = new DXControl
            {
                Parent = RecipeDetailsPanel,
                Location = new Point(10, 60),
                Size = new Size(detailsWidth - 20, 20),
                BackColour = Color.FromArgb(50, 50, 50),
                Border = true,
                BorderColour = Color.Gray,
                IsControl = false
            };

            // The fill starts zero-width and only ever changes width, never height.
            ExpBarFill = new DXControl
            {
                Parent = ExpBarBackground,
                Location = new Point(0, 0),
                Size = new Size(0, 20),
                BackColour = Color.FromArgb(0, 200, 0),
                DrawTexture = true
            };

            ProfessionExpLabel = new DXLabel
            {
                Parent = RecipeDetailsPanel,
                Location = new Point(10, 85),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 9f),
                Size = new Size(detailsWidth - 20, 20),
                AutoSize = false,
                IsControl = false
            };

            DXLabel recipeDetailsLabel = new DXLabel
            {
                Parent = RecipeDetailsPanel,
                Location = new Point(10, 115),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 10f, FontStyle.Bold),
                Text = "Recipe Details",
                IsControl = false
            };

            RecipeNameLabel = new DXLabel
            {
                Parent = RecipeDetailsPanel,
                Location = new Point(10, 140),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 10f, FontStyle.Bold),
                Size = new Size(detailsWidth - 20, 20),
                AutoSize = false,
                IsControl = false
            };

            RecipeDescriptionLabel = new DXLabel
            {
                Parent = RecipeDetailsPanel,
                Location = new Point(10, 165),
                ForeColour = Color.LightGray,
                Font = new Font(Config.FontName, 9f),
                Size = new Size(detailsWidth - 20, 40),
                AutoSize = false,
                IsControl = false
            };

            RecipeLevelLabel = new DXLabel
            {
                Parent = RecipeDetailsPanel,
                Location = new Point(10, 210),
                ForeColour = Color.Yellow,
                Font = new Font(Config.FontName, 9f),
                Size = new Size(detailsWidth - 20, 20),
                AutoSize = false,
                IsControl = false
            };

            LearnCostLabel = new DXLabel
            {
                Parent = RecipeDetailsPanel,
                Location = new Point(10, 230),
                ForeColour = Color.Gold,
                Font = new Font(Config.FontName, 9f),
                Size = new Size(detailsWidth - 20, 20),
                AutoSize = false,
                IsControl = false
            };

            // Material rows are created dynamically under this heading, starting at y = 280 and
            // stepping 20 px. Six rows (280 to 380) fit above the Result heading at 400.
            DXLabel materialsLabel = new DXLabel
            {
                Parent = RecipeDetailsPanel,
                Location = new Point(10, 255),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 9f, FontStyle.Bold),
                Text = "Materials:",
                IsControl = false
            };

            DXLabel resultLabel = new DXLabel
            {
                Parent = RecipeDetailsPanel,
                Location = new Point(10, 400),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 9f, FontStyle.Bold),
                Text = "Result:",
                IsControl = false
            };

            ResultItemLabel = new DXLabel
            {
                Parent = RecipeDetailsPanel,
                Location = new Point(10, 420),
                ForeColour = Color.LightGreen,
                Font = new Font(Config.FontName, 9f),
                Size = new Size(detailsWidth - 20, 20),
                AutoSize = false,
                IsControl = false
            };

            // The Learn button's enabled state and caption are reset by UpdateRecipeDetails on
            // every refresh.
            LearnButton = new DXButton
            {
                Parent = RecipeDetailsPanel,
                Location = new Point(10, 450),
                Size = new Size(120, 30),
                Label = { Text = "Learn Recipe" },
                ButtonType = ButtonType.SmallButton
            };

            // Checks run here before anything is queued. Nothing is sent with no selection or in
            // observer mode. A recipe whose LearnedTime is anything other than DateTime.MinValue
            // counts as learned, so only a chat notice appears.
            LearnButton.MouseClick += (o, e) =>
            {
                if (SelectedRecipe == null || GameScene.Game.Observer) return;
                if (SelectedRecipe.LearnedTime != DateTime.MinValue)
                {
                    GameScene.Game.ReceiveChat("You already know this recipe.", MessageType.System);
                    return;
                }
                // The request carries only the recipe index. LearnedTime changes only when
                // OnRecipeLearned is called, not here.
                CEnvir.Enqueue(new LearnRecipe { RecipeIndex = SelectedRecipe.RecipeIndex });
            };

            // The box's own bounds limit the amount to 1..100, and the Craft handler still floors
            // it at 1.
            CraftAmountBox = new DXNumberBox
            {
                Parent = RecipeDetailsPanel,
                Location = new Point(140, 450),
                Size = new Size(80, 30),
                MinValue = 1,
                MaxValue = 100,
                Value = 1
            };

            CraftButton = new DXButton
            {
                Parent = RecipeDetailsPanel,
                Location = new Point(230, 450),
                Size = new Size(120, 30),
                Label = { Text = "Craft" },
                ButtonType = ButtonType.SmallButton
            };

            CraftButton.MouseClick += (o, e) =>
            {
                if (SelectedRecipe == null || GameScene.Game.Observer) return;
                // This mirrors the Learn check: crafting needs LearnedTime to be set.
                if (SelectedRecipe.LearnedTime == DateTime.MinValue)
                {
                    GameScene.Game.ReceiveChat("You haven't learned this recipe yet.", MessageType.System);
                    return;
                }
                // The value is cast to int and raised to 1 if lower, so a zero or negative entry
                // crafts one.
                int amount = (int)CraftAmountBox.Value;
                if (amount < 1) amount = 1;
                CEnvir.Enqueue(new CraftItem { RecipeIndex = SelectedRecipe.RecipeIndex, Amount = amount });
            };

            // Both lists are still empty at this point, so these calls only set both scroll ranges
            // to 0 and build no buttons.
            UpdateProfessionDisplay();
            UpdateRecipeDisplay();
        }

        /// <summary>
        /// This replaces both lists wholesale rather than merging them, so callers must pass
        /// complete lists. Selections are re-pointed before any redraw because the list redraws
        /// filter and highlight by the selected objects.
        /// </summary>
        public void UpdateProfessionInfo(List<ClientUserProfession> professions, List<ClientUserRecipe> recipes)
        {
            Professions = professions ?? new List<ClientUserProfession>();
            Recipes = recipes ?? new List<ClientUserRecipe>();
            // Selections are kept across updates by their index, pointed at the new objects, and
            // the details panel shows the new values.
            SelectedProfession = Professions.FirstOrDefault(x => x.ProfessionIndex == SelectedProfession?.ProfessionIndex);
            // If a selected index no longer appears, FirstOrDefault returns null, which empties
            // the details block for it. A profession that vanishes also empties the recipe list.
            // When nothing was selected, comparing against the null index matches no item, so the
            // selection stays null.
            SelectedRecipe = Recipes.FirstOrDefault(x => x.RecipeIndex == SelectedRecipe?.RecipeIndex);
            UpdateProfessionDisplay();
            UpdateRecipeDisplay();
            UpdateRecipeDetails();
        }

        /// <summary>
        /// This rebuilds the profession buttons from scratch. With no professions it disposes the
        /// old buttons and sets the scroll range to 0. Otherwise it builds rows from the scroll
        /// bar's Value onward, up to visibleCount rows, clipped at the end of the list.
        /// </summary>
        private void UpdateProfessionDisplay()
        {
            foreach (DXButton button in ProfessionButtons)
            {
                button.Dispose();
            }
            ProfessionButtons.Clear();

            if (Professions.Count == 0)
            {
                ProfessionScrollBar.MaxValue = 0;
                return;
            }

            int startY = ClientArea.Y + 50;
            int itemHeight = 40;
            int itemSpacing = 5;
            // Rows have a 45 px pitch (40 + 5) in the client height less 60. For example, a client
            // height of 600 gives (600 - 60) / 45 = 12 rows.
            int visibleCount = (ClientArea.Height - 60) / (itemHeight + itemSpacing);

            // The scroll range is the whole list with VisibleSize rows in view, so the last
            // position still fills the view: 15 professions and 11 rows scroll to 4.
            ProfessionScrollBar.MaxValue = Professions.Count;
            ProfessionScrollBar.VisibleSize = visibleCount;

            int scrollIndex = ProfessionScrollBar.Value;
            // For example, Value 3 with 12 visible rows and 10 professions gives an end index of
            // 10, so rows 3 to 9 are built.
            int endIndex = Math.Min(scrollIndex + visibleCount, Professions.Count);

            for (int i = scrollIndex; i < endIndex; i++)
            {
                ClientUserProfession profession = Professions[i];
                // Y is measured from the first visible row, so the row at index Value is always
                // drawn at startY.
                int currentY = startY + (i - scrollIndex) * (itemHeight + itemSpacing);

                DXButton professionButton = new DXButton
                {
                    Parent = this,
                    Location = new Point(ClientArea.X + 5, currentY),
                    Size = new Size(190, itemHeight),
                    Label = { Text = profession.ProfessionName },
                    ButtonType = ButtonType.SmallButton
                };

                // This label is a child of the button at (5, 20), so the level shows beneath the
                // button's name text.
                DXLabel infoLabel = new DXLabel
                {
                    Parent = professionButton,
                    Location = new Point(5, 20),
                    ForeColour = Color.LightGray,
                    Font = new Font(Config.FontName, 8f),
                    Text = $"Level {profession.Level}",
                    IsControl = false
                };

                // Matching by ProfessionIndex keeps the highlight correct after
                // UpdateProfessionInfo replaces the objects.
                if (SelectedProfession != null && SelectedProfession.ProfessionIndex == profession.ProfessionIndex)
                {
                    professionButton.BackColour = Color.FromArgb(100, 100, 150);
                }

                // profession is declared inside the loop, so each handler captures its own item. A
                // click rebuilds this list to move the highlight, then rebuilds the recipe list
                // for the new profession, then refreshes the details.
                professionButton.MouseClick += (o, e) =>
                {
                    SelectedProfession = profession;
                    UpdateProfessionDisplay();
                    UpdateRecipeDisplay();
                    UpdateRecipeDetails();
                };

                ProfessionButtons.Add(professionButton);
            }
        }

        /// <summary>
        /// This rebuilds the recipe buttons for the selected profession. With no profession
        /// selected, it clears the filtered list and sets the scroll range to 0.
        /// </summary>
        private void UpdateRecipeDisplay()
        {
            foreach (DXButton button in RecipeButtons)
            {
                button.Dispose();
            }
            RecipeButtons.Clear();

            if (SelectedProfession == null)
            {
                CurrentProfessionRecipes.Clear();
                RecipeScrollBar.MaxValue = 0;
                return;
            }

            // Recipes are sorted by required level and then by name. The scroll index counts into
            // this sorted order, not into Recipes.
            CurrentProfessionRecipes = Recipes
                .Where(r => r.ProfessionIndex == SelectedProfession.ProfessionIndex)
                .OrderBy(r => r.RequiredLevel)
                .ThenBy(r => r.RecipeName)
                .ToList();

            if (CurrentProfessionRecipes.Count == 0)
            {
                RecipeScrollBar.MaxValue = 0;
                return;
            }

            int startY = ClientArea.Y + 50;
            int itemHeight = 30;
            int itemSpacing = 3;
            // Rows have a 33 px pitch (30 + 3). For example, a client height of 600 gives 540 / 33
            // = 16 rows.
            int visibleCount = (ClientArea.Height - 60) / (itemHeight + itemSpacing);

            RecipeScrollBar.MaxValue = CurrentProfessionRecipes.Count;
            RecipeScrollBar.VisibleSize = visibleCount;

            int scrollIndex = RecipeScrollBar.Value;
            int endIndex = Math.Min(scrollIndex + visibleCount, CurrentProfessionRecipes.Count);

            for (int i = scrollIndex; i < endIndex; i++)
            {
                ClientUserRecipe recipe = CurrentProfessionRecipes[i];
                int currentY = startY + (i - scrollIndex) * (itemHeight + itemSpacing);

                DXButton recipeButton = new DXButton
                {
                    Parent = this,
                    Location = new Point(ClientArea.X + 210, currentY),
                    Size = new Size(240, itemHeight),
                    Label = { Text = recipe.RecipeName },
                    ButtonType = ButtonType.SmallButton
                };

                // Both the text and the colour follow LearnedTime: any value other than
                // DateTime.MinValue shows as learned.
                DXLabel statusLabel = new DXLabel
                {
                    Parent = recipeButton,
                    Location = new Point(5, 15),
                    ForeColour = recipe.LearnedTime != DateTime.MinValue ? Color.LightGreen : Color.Gray,
                    Font = new Font(Config.FontName, 7f),
                    Text = recipe.LearnedTime != DateTime.MinValue ? "✓ Learned" : "Not Learned",
                    IsControl = false
                };

                // Matching by RecipeIndex keeps the highlight correct after the recipe objects are
                // replaced.
                if (SelectedRecipe != null && SelectedRecipe.RecipeIndex == recipe.RecipeIndex)
                {
                    recipeButton.BackColour = Color.FromArgb(100, 100, 150);
                }

                // A recipe click leaves the profession list alone and rebuilds only the recipe
                // buttons and the details.
                recipeButton.MouseClick += (o, e) =>
                {
                    SelectedRecipe = recipe;
                    UpdateRecipeDisplay();
                    UpdateRecipeDetails();
                };

                RecipeButtons.Add(recipeButton);
            }
        }

        /// <summary>
        /// The profession block and the recipe block are filled independently, each from its own
        /// selection. Each block falls back to an empty state when its selection is null.
        /// </summary>
        private void UpdateRecipeDetails()
        {
            if (SelectedProfession != null)
            {
                ProfessionNameLabel.Text = SelectedProfession.ProfessionName;
                ProfessionLevelLabel.Text = $"Level {SelectedProfession.Level}";
                // A MaxExperience of zero or less yields 0 here, so the percentage never divides
                // by zero.
                decimal expPercent = SelectedProfession.MaxExperience > 0
                    ? (SelectedProfession.Experience / SelectedProfession.MaxExperience) * 100m
                    : 0m;
                ProfessionExpLabel.Text = $"{SelectedProfession.Experience:F0} / {SelectedProfession.MaxExperience:F0} ({expPercent:F1}%)";

                // The width is the background width times Experience over MaxExperience, with the
                // divisor held at 1 or more. For 50 of 200 on the 380 px bar, 380 × 50 / 200 = 95
                // px. Experience above the maximum gives a wider value, which the next line clamps
                // to the full width.
                int expBarWidth = (int)(ExpBarBackground.Size.Width * SelectedProfession.Experience / Math.Max(1m, SelectedProfession.MaxExperience));
                ExpBarFill.Size = new Size(Math.Min(expBarWidth, ExpBarBackground.Size.Width), 20);
            }
            else
            {
                ProfessionNameLabel.Text = "No Profession Selected";
                ProfessionLevelLabel.Text = "";
                ProfessionExpLabel.Text = "";
                ExpBarFill.Size = new Size(0, 20);
            }

            if (SelectedRecipe != null)
            {
                RecipeNameLabel.Text = SelectedRecipe.RecipeName;
                RecipeDescriptionLabel.Text = SelectedRecipe.Description;
                RecipeLevelLabel.Text = $"Required Level: {SelectedRecipe.RequiredLevel}";

                // This method runs on every selection change and data update, so old material
                // labels are disposed before new ones are built.
                foreach (DXLabel label in MaterialLabels)
                {
                    label.Dispose();
                }
                MaterialLabels.Clear();

                // The cost text is set either way but shown only while the recipe is unlearned.
                if (SelectedRecipe.LearnCost > 0)
                {
                    LearnCostLabel.Text = $"Learn Cost: {SelectedRecipe.LearnCost:N0} Gold";
                    LearnCostLabel.Visible = SelectedRecipe.LearnedTime == DateTime.MinValue;
                }
                else
                {
                    LearnCostLabel.Text = "Learn Cost: Free";
                    LearnCostLabel.Visible = SelectedRecipe.LearnedTime == DateTime.MinValue;
                }

                int materialY = 280;
                // A null material list and an empty one both take the "No materials required"
                // branch.
                if (SelectedRecipe.Materials != null && SelectedRecipe.Materials.Count > 0)
                {
                    foreach (ClientRecipeMaterial material in SelectedRecipe.Materials)
                    {
                        DXLabel matLabel = new DXLabel
                        {
                            Parent = RecipeDetailsPanel,
                            Location = new Point(20, materialY),
                            ForeColour = Color.LightGray,
                            Font = new Font(Config.FontName, 9f),
                            Text = $"{material.Amount}x {material.ItemName}",
                            IsControl = false
                        };
                        MaterialLabels.Add(matLabel);
                        materialY += 20;
                    }
                }
                else
                {
                    DXLabel noMatLabel = new DXLabel
                    {
                        Parent = RecipeDetailsPanel,
                        Location = new Point(20, materialY),
                        ForeColour = Color.Gray,
                        Font = new Font(Config.FontName, 9f),
                        Text = "No materials required",
                        IsControl = false
                    };
                    MaterialLabels.Add(noMatLabel);
                }

                ResultItemLabel.Text = $"{SelectedRecipe.ResultAmount}x {SelectedRecipe.ResultItemName}";

                // Learn is enabled only while the recipe is unlearned and Craft only once it is
                // learned, matching the checks in their click handlers.
                LearnButton.Enabled = SelectedRecipe.LearnedTime == DateTime.MinValue;
                // The price appears in the caption only for an unlearned recipe with a cost above
                // zero; otherwise the plain caption is restored.
                if (SelectedRecipe.LearnedTime == DateTime.MinValue && SelectedRecipe.LearnCost > 0)
                {
                    LearnButton.Label.Text = $"Learn ({SelectedRecipe.LearnCost:N0} Gold)";
                }
                else
                {
                    LearnButton.Label.Text = "Learn Recipe";
                }
                CraftButton.Enabled = SelectedRecipe.LearnedTime != DateTime.MinValue;
            }
            else
            {
                // With no recipe selected, every recipe field is blanked, the material labels are
                // disposed, and both action buttons are disabled.
                RecipeNameLabel.Text = "No Recipe Selected";
                RecipeDescriptionLabel.Text = "";
                RecipeLevelLabel.Text = "";
                LearnCostLabel.Text = "";
                LearnCostLabel.Visible = false;
                ResultItemLabel.Text = "";
                foreach (DXLabel label in MaterialLabels)
                {
                    label.Dispose();
                }
                MaterialLabels.Clear();
                LearnButton.Enabled = false;
                CraftButton.Enabled = false;
            }
        }

        /// <summary>
        /// This marks the matching recipe learned on the client by setting its LearnedTime to the
        /// current local time, so it no longer equals DateTime.MinValue. The filtered list and
        /// selections are taken from Recipes, so the redraw shows the change. An index not found in
        /// Recipes changes nothing.
        /// </summary>
        public void OnRecipeLearned(int recipeIndex, string recipeName)
        {
            var existingRecipe = Recipes.FirstOrDefault(r => r.RecipeIndex == recipeIndex);
            if (existingRecipe != null)
            {
                existingRecipe.LearnedTime = DateTime.Now;
                UpdateRecipeDisplay();
                UpdateRecipeDetails();
            }
        }

        /// <summary>
        /// Each time the window becomes visible, it queues a request for profession data. Hiding
        /// the window sends nothing.
        /// </summary>
        public override void OnVisibleChanged(bool oValue, bool nValue)
        {
            base.OnVisibleChanged(oValue, nValue);
            if (nValue)
            {
                CEnvir.Enqueue(new ProfessionRequestInfo());
            }
        }
    }
}

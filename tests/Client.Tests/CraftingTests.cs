/*
 * Tests three item systems through their dialogs: recipe crafting, profession recipes and codex
 * collections. The crafting tests check ingredient counts drawn from both inventory and storage, a
 * timed craft that can be cancelled, and refusals for level or missing ingredients. The profession
 * test learns a recipe for gold and crafts by count, and the codex test registers items into
 * collections. Each server round trip is awaited with GameSession.PumpUntil, and the results are
 * read back from labels, the chat log and GameSession.Held.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Client.Controls;
using Client.Envir;
using Client.Scenes;
using Client.Scenes.Views;
using Xunit;
using C = Library.Network.ClientPackets;

namespace Client.Tests
{
    public class CraftingTests
    {
        /// <summary>
        /// Matches the recipe by the start of its label, because the label carries more than the
        /// name. Single throws if the prefix matches zero items or several.
        /// </summary>
        private static void Recipe(CraftingDialog crafting, string name) =>
            GameSession.Click(crafting.RecipeList.Controls.OfType<DXListBoxItem>().Single(x => x.Label.Text.StartsWith(name)));

        [Fact]
        public void ACraftCountsInventoryAndStorageTakesItsIngredientsAfterItsTimeAndGivesItsResult()
        {
            using (GameSession session = new GameSession())
            {
                CraftingDialog crafting = GameScene.Game.CraftingBox;
                // Ingredient labels add storage to inventory, so reading them before both have
                // arrived would show partial totals.
                GameSession.PumpUntil(() => CEnvir.Storage?.Length == 3 && GameSession.Held("Herb") == 4);
                GameSession.Click(GameSession.MenuButton("Crafting"));
                Assert.Equal("0 / 100 XP", crafting.ExperienceLabel.Text);

                Recipe(crafting, "Brew Health Potions");
                // 9 available is 4 Herbs held plus 5 in storage, against 3 needed. The label is
                // green because there are enough.
                Assert.Equal("Herb  9 / 3", crafting.IngredientLabels[0][0].Text);
                Assert.Equal(Color.LimeGreen, crafting.IngredientLabels[0][0].ForeColour);
                // The second design needs a Mana Potion and none is held. The next test relies on
                // that to get the missing-ingredients refusal.
                Assert.Equal(new[] { "Herb  9 / 1", "Mana Potion  0 / 1" }, crafting.IngredientLabels[1].Take(2).Select(l => l.Text));

                GameSession.Click(crafting.CraftButton);
                // Crafting takes time: Cancel is enabled and Craft disabled until it ends.
                GameSession.PumpUntil(() => crafting.CancelButton.Enabled);
                Assert.False(crafting.CraftButton.Enabled);
                GameSession.PumpUntil(() => crafting.StatusLabel.Text == "Success");
                Assert.Equal(25, GameSession.Held("Health Potion"));
                // The 3 Herbs came from the inventory, 4 down to 1, while the 5 in storage were
                // left untouched.
                Assert.Equal(1, GameSession.Held("Herb"));
                Assert.Equal(5, CEnvir.Storage.Single(x => x.Info.ItemName == "Herb").Count);
                Assert.Equal("20 / 100 XP", crafting.ExperienceLabel.Text);
                // After the refresh, the label shows 1 held plus 5 stored, which is 6.
                GameSession.PumpUntil(() => crafting.IngredientLabels[0][0].Text == "Herb  6 / 3");
            }
        }

        [Fact]
        public void ACraftNeedsItsLevelAndIngredientsAndCanBeCancelled()
        {
            using (GameSession session = new GameSession())
            {
                CraftingDialog crafting = GameScene.Game.CraftingBox;
                GameSession.PumpUntil(() => CEnvir.Storage?.Length == 3);
                GameSession.Click(GameSession.MenuButton("Crafting"));

                Recipe(crafting, "Weave Festive Costume");
                // The UI disables Craft for this recipe. Sending CraftingStart directly with index
                // 3 checks that the server refuses it too.
                Assert.False(crafting.CraftButton.Enabled);
                CEnvir.Enqueue(new C.CraftingStart { RecipeIndex = 3, Design = 1 });
                GameSession.PumpUntil(() => GameSession.Chat.Contains("That recipe needs crafting level 3."));

                Recipe(crafting, "Brew Health Potions");
                // Design 1 needs a Mana Potion, so the server answers that ingredients are
                // missing.
                crafting.DesignTabs.SelectedTab = crafting.DesignTabPages[1];
                GameSession.Click(crafting.CraftButton);
                GameSession.PumpUntil(() => GameSession.Chat.Contains("You are missing ingredients."));

                Recipe(crafting, "Forge Iron Sword");
                // The tab choice carries over between recipes, so design 0 is picked again for the
                // sword.
                crafting.DesignTabs.SelectedTab = crafting.DesignTabPages[0];
                GameSession.Click(crafting.CraftButton);
                GameSession.PumpUntil(() => crafting.CancelButton.Enabled);
                GameSession.Click(crafting.CancelButton);
                GameSession.PumpUntil(() => crafting.StatusLabel.Text == "Cancelled");
                // After the cancel, 20 Iron Ore are still held, so the cancelled craft consumed
                // nothing.
                Assert.Equal(20, GameSession.Held("Iron Ore"));

                GameSession.Click(crafting.FavouriteButton);
                GameSession.PumpUntil(() => crafting.RecipeList.Controls.OfType<DXListBoxItem>().Single(x => x.Label.Text.StartsWith("Forge")).Label.ForeColour == Color.Gold);
                // The favourite is saved on the server as recipe index 2, and the list marks it in
                // gold.
                Assert.Equal(2, session.Server.Character.FavouriteRecipe);
            }
        }

        [Fact]
        public void AProfessionRecipeIsLearnedFromItsLevelAndCraftedFromTheMaterialsHeld()
        {
            using (GameSession session = new GameSession())
            {
                ProfessionDialog professions = GameScene.Game.ProfessionBox;
                GameSession.Click(GameSession.MenuButton("Professions"));
                // Three professions must load before any button exists. Cooking's recipes are the
                // ones with ProfessionIndex 1.
                GameSession.PumpUntil(() => professions.Professions.Count == 3);
                GameSession.Click(GameSession.Button(professions, "Cooking"));
                Assert.Equal(new[] { "Herb Stew", "Hunter's Broth", "Festival Feast" }, professions.Recipes.Where(x => x.ProfessionIndex == 1).Select(x => x.RecipeName));

                GameSession.Click(GameSession.Button(professions, "Festival Feast"));
                // The Learn button's text includes the cost, so it is found by prefix. Festival
                // Feast needs Cooking level 4, and learning it is refused.
                GameSession.Click(GameSession.All<DXButton>(professions).Single(b => b.Label.Text.StartsWith("Learn")));
                GameSession.PumpUntil(() => GameSession.Chat.Contains("Festival Feast needs Cooking level 4."));

                GameSession.Click(GameSession.Button(professions, "Hunter's Broth"));
                GameSession.Click(GameSession.Button(professions, "Learn (500 Gold)"));
                GameSession.PumpUntil(() => professions.Recipes.Single(x => x.RecipeName == "Hunter's Broth").LearnedTime != System.DateTime.MinValue);
                // Learning Hunter's Broth costs 500 gold: 1,250,000 minus 500.
                Assert.Equal(1249500, session.Server.Character.Gold);

                GameSession.Click(GameSession.Button(professions, "Herb Stew"));
                GameSession.All<DXNumberBox>(professions).Single().Value = 5;
                GameSession.Click(GameSession.Button(professions, "Craft"));
                // A count of 5 needs more Herbs than are held, so nothing is made. A count of 2
                // then uses up every Herb.
                GameSession.PumpUntil(() => GameSession.Chat.Contains("You are missing materials."));
                GameSession.All<DXNumberBox>(professions).Single().Value = 2;
                GameSession.Click(GameSession.Button(professions, "Craft"));
                GameSession.PumpUntil(() => GameSession.Held("Herb") == 0);
                Assert.Equal(22, GameSession.Held("Health Potion"));
                // The profession's experience reaches 80 from the crafts of this test.
                GameSession.PumpUntil(() => professions.Professions[0].Experience == 80);
            }
        }

        [Fact]
        public void ItemsRegisteredInTheCodexAreUsedUpAndCompleteItsEntry()
        {
            using (new GameSession())
            {
                CodexDialog codex = GameScene.Game.CodexBox;
                GameSession.Click(GameSession.MenuButton("Codex"));
                GameSession.PumpUntil(() => codex.Codexes.Count == 3);
                GameSession.Click(GameSession.All<DXButton>(codex).Single(b => b.Label.Text.StartsWith("Potion Collector")));
                // Only visible cells are matched, so cells of other collections that are not shown
                // are skipped.
                DXItemCell Cell(string name) => GameSession.All<DXItemCell>(codex).Single(c => c.Visible && c.Item?.Info.ItemName == name);

                GameSession.Click(Cell("Health Potion"));
                // Registering consumes the item, taking the held potions from 20 to 19.
                GameSession.PumpUntil(() => GameSession.Held("Health Potion") == 19);
                GameSession.PumpUntil(() => codex.Codexes[0].RegisteredCount == 1);
                GameSession.Click(Cell("Health Potion"));
                // The collection needs one Health Potion, so a second click is refused at 1/1.
                Assert.Contains("This item is already fully registered to this collection (1/1).", GameSession.Chat);

                GameSession.Click(Cell("Town Teleport Scroll"));
                GameSession.PumpUntil(() => codex.Codexes[0].Completed);
                Assert.Contains("Potion Collector is complete: Health +10", GameSession.Chat);
                // The collection button gains a check mark and reads 2/2 once complete.
                Assert.Contains(GameSession.All<DXButton>(codex), b => b.Label.Text == "Potion Collector\n✓ 2/2");

                GameSession.Click(GameSession.All<DXButton>(codex).Single(b => b.Label.Text.StartsWith("Ring Bearer")));
                GameSession.Click(Cell("Silver Ring"));
                Assert.Contains("You don't have 'Silver Ring' in your inventory.", GameSession.Chat);
                // Checks that the Rewards panel's parent lies fully inside the codex window.
                Assert.True(codex.DisplayArea.Contains(GameSession.All<DXLabel>(codex).Single(l => l.Text == "Rewards").Parent.DisplayArea));

                codex.UpdateCodexInfo(new List<Library.ClientUserCodex> { new Library.ClientUserCodex { CodexIndex = 9, CodexName = "Lost Relics", RequiredItemIndexes = new List<int> { 999 } } });
                // The required index 999 matches no known item, so the collection is grouped under
                // an "Other" button with a count of 1.
                Assert.Contains(GameSession.All<DXButton>(codex), b => b.Label.Text == "Other (1)");
            }
        }
    }
}

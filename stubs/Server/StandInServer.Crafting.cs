// Part of the stand-in game server (not the real one): crafting (recipes with designs of ingredients, taken from the
// inventory and storage when the craft ends), profession recipes learned and crafted, and the codex.
using System;
using System.Collections.Generic;
using System.Linq;
using Library;
using Library.SystemModels;
using C = Library.Network.ClientPackets;
using S = Library.Network.ServerPackets;

namespace Server
{
    public sealed partial class StandInServer
    {
        private (CraftingRecipeInfo Recipe, int Design, DateTime End)? _craft;

        private S.CraftingState CraftingState() => new S.CraftingState { Level = Character.CraftingLevel, Experience = Character.CraftingExperience, FavouriteRecipeIndex = Character.FavouriteRecipe };

        /// <summary>How many of the named item the inventory holds.</summary>
        private long Held(string itemName) => Character.Inventory.Where(x => x.Info?.ItemName == itemName).Sum(x => x.Count);

        /// <summary>How many of the item the character holds, in the inventory and in storage.</summary>
        private long Owned(ItemInfo info) => Character.Inventory.Concat(Character.Storage).Where(x => x.InfoIndex == info?.Index).Sum(x => x.Count);

        /// <summary>Takes count of the item from the places, in order.</summary>
        private static void Take(ItemInfo info, long count, params List<ClientUserItem>[] places)
        {
            foreach (List<ClientUserItem> items in places)
                foreach (ClientUserItem item in items.Where(x => x.InfoIndex == info.Index).ToList())
                {
                    long take = Math.Min(count, item.Count);
                    item.Count -= take;
                    count -= take;
                    if (item.Count == 0) items.Remove(item);
                }
        }

        private static List<CraftingIngredientInfo> Design(CraftingRecipeInfo recipe, int design) =>
            design == 2 ? recipe.Design2Ingredients : design == 3 ? recipe.Design3Ingredients : recipe.Design1Ingredients;

        /// <summary>Why the craft cannot be done, or null: its level, a design with ingredients held, and its gold.</summary>
        private string CraftRefusal(CraftingRecipeInfo recipe, int design)
        {
            if (recipe == null) return "There is no such recipe.";
            if (Character.CraftingLevel < recipe.RequiredLevel) return $"That recipe needs crafting level {recipe.RequiredLevel}.";
            List<CraftingIngredientInfo> ingredients = Design(recipe, design) ?? new List<CraftingIngredientInfo>();
            if (ingredients.Count == 0) return "That design has no ingredients.";
            if (ingredients.Any(x => Owned(x.Item) < x.Amount)) return "You are missing ingredients.";
            return Character.Gold < recipe.RequiredGold ? $"That craft costs {recipe.RequiredGold:N0} gold." : null;
        }

        private void Process(C.CraftingStart p)
        {
            CraftingRecipeInfo recipe = Globals.CraftingRecipeInfoList.Binding.FirstOrDefault(x => x.Index == p.RecipeIndex);
            string refusal = _craft != null ? "You are crafting already." : CraftRefusal(recipe, p.Design);
            if (refusal != null)
            {
                Chat(refusal);
                return;
            }

            _craft = (recipe, p.Design, DateTime.Now + recipe.Duration);
            Send(new S.CraftingStarted { Duration = recipe.Duration });
            EndCrafting();
        }

        /// <summary>
        /// Each tick: a craft whose time is up takes its ingredients and gold and, by its success rate, gives its result;
        /// either way it earns experience (a level each time the level's experience is reached). Ingredients gone by then
        /// interrupt it.
        /// </summary>
        private void EndCrafting()
        {
            if (_craft == null || DateTime.Now < _craft.Value.End) return;

            (CraftingRecipeInfo recipe, int design, DateTime _) = _craft.Value;
            _craft = null;
            if (CraftRefusal(recipe, design) != null)
            {
                Send(new S.CraftingEnded { Level = Character.CraftingLevel, Experience = Character.CraftingExperience, Result = CraftingResult.Cancelled, Interrupted = true });
                return;
            }

            foreach (CraftingIngredientInfo ingredient in Design(recipe, design)) Take(ingredient.Item, ingredient.Amount, Character.Inventory, Character.Storage);
            Character.Gold -= recipe.RequiredGold;
            bool success = Random.Next(100) < recipe.SuccessRate;
            if (success && !GiveItem(recipe.Item, Math.Max(1, recipe.Amount), false)) success = false;

            Character.CraftingExperience += 10 * recipe.RequiredLevel + 10;
            CraftingLevelInfo level;
            while ((level = Globals.CraftingLevelInfoList.Binding.FirstOrDefault(x => x.Level == Character.CraftingLevel)) != null && Character.CraftingExperience >= level.RequiredExperience)
            {
                Character.CraftingExperience -= level.RequiredExperience;
                Character.CraftingLevel++;
            }

            Send(InventoryInfo());
            Send(new S.StorageInfo { Items = Character.Storage.ToList() });
            SendBalances();
            Send(new S.CraftingEnded { Level = Character.CraftingLevel, Experience = Character.CraftingExperience, Result = success ? CraftingResult.Success : CraftingResult.Failed });
        }

        private void Process(C.CraftingCancel p)
        {
            if (_craft == null) return;

            _craft = null;
            Send(new S.CraftingEnded { Level = Character.CraftingLevel, Experience = Character.CraftingExperience, Result = CraftingResult.Cancelled });
        }

        private void Process(C.CraftingSetFavourite p)
        {
            Character.FavouriteRecipe = Character.FavouriteRecipe == p.RecipeIndex ? 0 : p.RecipeIndex;
            Send(CraftingState());
        }

        private S.ProfessionInfo ProfessionInfo() => new S.ProfessionInfo
        {
            Professions = Character.Professions,
            Recipes = Globals.ProfessionRecipeList.Binding.Select(x => new ClientUserRecipe
            {
                RecipeIndex = x.RecipeIndex, ProfessionIndex = x.ProfessionIndex, RequiredLevel = x.RequiredLevel, RecipeName = x.RecipeName, Description = x.Description,
                LearnedTime = Character.LearnedRecipes.TryGetValue(x.RecipeIndex, out DateTime learned) ? learned : DateTime.MinValue,
                LearnCost = x.LearnCost, Materials = x.Materials, ResultAmount = x.ResultAmount, ResultItemName = x.ResultItemName,
            }).ToList(),
        };

        private void Process(C.ProfessionRequestInfo p) => Send(ProfessionInfo());

        private static ItemInfo ItemNamed(string name) => Globals.ItemInfoList.Binding.FirstOrDefault(x => x.ItemName == name);

        /// <summary>Learns a recipe of a profession of the level it needs, for its gold.</summary>
        private void Process(C.LearnRecipe p)
        {
            ClientUserRecipe recipe = Globals.ProfessionRecipeList.Binding.FirstOrDefault(x => x.RecipeIndex == p.RecipeIndex);
            ClientUserProfession profession = Character.Professions.FirstOrDefault(x => x.ProfessionIndex == recipe?.ProfessionIndex);
            if (recipe == null || profession == null) return;

            if (Character.LearnedRecipes.ContainsKey(recipe.RecipeIndex)) Chat("You know that recipe already.");
            else if (profession.Level < recipe.RequiredLevel) Chat($"{recipe.RecipeName} needs {profession.ProfessionName} level {recipe.RequiredLevel}.");
            else if (Character.Gold < recipe.LearnCost) Chat($"Learning it costs {recipe.LearnCost:N0} gold.");
            else
            {
                Character.Gold -= recipe.LearnCost;
                Character.LearnedRecipes[recipe.RecipeIndex] = DateTime.Now;
                SendBalances();
                Send(new S.RecipeLearned { RecipeIndex = recipe.RecipeIndex, RecipeName = recipe.RecipeName });
            }
        }

        /// <summary>Crafts a learned recipe Amount times from the inventory's materials; the profession gains experience (levels at its maximum).</summary>
        private void Process(C.CraftItem p)
        {
            ClientUserRecipe recipe = Globals.ProfessionRecipeList.Binding.FirstOrDefault(x => x.RecipeIndex == p.RecipeIndex);
            ClientUserProfession profession = Character.Professions.FirstOrDefault(x => x.ProfessionIndex == recipe?.ProfessionIndex);
            int amount = Math.Max(1, p.Amount);
            if (recipe == null || profession == null) return;

            List<ClientRecipeMaterial> materials = recipe.Materials ?? new List<ClientRecipeMaterial>();
            if (!Character.LearnedRecipes.ContainsKey(recipe.RecipeIndex)) Chat("You have not learned that recipe.");
            else if (materials.Any(x => Held(x.ItemName) < (long)x.Amount * amount)) Chat("You are missing materials.");
            else
            {
                foreach (ClientRecipeMaterial material in materials) Take(ItemNamed(material.ItemName), (long)material.Amount * amount, Character.Inventory);
                GiveItem(ItemNamed(recipe.ResultItemName), (long)recipe.ResultAmount * amount);
                profession.Experience += 20 * amount;
                while (profession.Experience >= profession.MaxExperience)
                {
                    profession.Experience -= profession.MaxExperience;
                    profession.Level++;
                    profession.MaxExperience += 100;
                }
                Chat($"You make {recipe.ResultAmount * amount} x {recipe.ResultItemName}.");
            }
            Send(ProfessionInfo());
        }

        private List<ClientUserCodex> Codexes() => Globals.CodexList.Binding.Select(x =>
        {
            List<int> registered = Character.CodexRegistered.TryGetValue(x.CodexIndex, out List<int> items) ? items : new List<int>();
            return new ClientUserCodex
            {
                CodexIndex = x.CodexIndex, Category = x.Category, CodexName = x.CodexName, Description = x.Description, RequiredItemIndexes = x.RequiredItemIndexes,
                RegisteredItems = registered.ToList(), RegisteredCount = registered.Count, TotalItems = x.RequiredItemIndexes.Count,
                Completed = registered.Count >= x.RequiredItemIndexes.Count, RewardStats = x.RewardStats,
            };
        }).ToList();

        private void Process(C.CodexRequestInfo p) => Send(new S.CodexInfo { Codexes = Codexes() });

        /// <summary>Registers one of an inventory item in the first codex entry still needing it; the item is used up, and a full entry gives its reward.</summary>
        private void Process(C.CodexRegisterItem p)
        {
            ClientUserItem item = Character.Inventory.FirstOrDefault(x => x.Index == p.ItemIndex);
            ClientUserCodex codex = item == null ? null : Globals.CodexList.Binding.FirstOrDefault(x =>
                x.RequiredItemIndexes.Count(i => i == item.InfoIndex) > (Character.CodexRegistered.TryGetValue(x.CodexIndex, out List<int> done) ? done.Count(i => i == item.InfoIndex) : 0));
            if (codex == null)
            {
                Chat("No codex entry needs that item.");
                return;
            }

            if (!Character.CodexRegistered.TryGetValue(codex.CodexIndex, out List<int> registered)) Character.CodexRegistered[codex.CodexIndex] = registered = new List<int>();
            registered.Add(item.InfoIndex);
            Consume(item, 1);
            Chat(registered.Count >= codex.RequiredItemIndexes.Count
                ? $"{codex.CodexName} is complete: " + string.Join(", ", (codex.RewardStats?.Values ?? new Dictionary<Stat, int>()).Select(x => $"{Stats.GetName(x.Key) ?? x.Key.ToString()} +{x.Value}"))
                : $"{item.Info.ItemName} registered in {codex.CodexName}.");
            Send(InventoryInfo());
            Send(new S.CodexInfo { Codexes = Codexes() });
        }
    }
}

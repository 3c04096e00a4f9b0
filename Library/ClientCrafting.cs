using System;
using System.Collections.Generic;
using MirDB;

namespace Library
{
    public enum CraftingCategory
    {
        Smithing,
        Alchemy,
        Tailoring,
    }

    public enum CraftingResult
    {
        Success,
        Failed,
        Cancelled,
        Interrupted,
    }

    /// <summary>A profession of the character: its level and experience toward the next.</summary>
    public sealed class ClientUserProfession
    {
        public int ProfessionIndex { get; set; }
        public string ProfessionName { get; set; }
        public int Level { get; set; }
        public decimal Experience { get; set; }
        public decimal MaxExperience { get; set; }
    }

    /// <summary>A profession recipe (in the game data, without the character's learning): its materials and result, by item name.</summary>
    public sealed class ClientUserRecipe : DBObject
    {
        public int RecipeIndex { get; set; }
        public int ProfessionIndex { get; set; }
        public int RequiredLevel { get; set; }
        public string RecipeName { get; set; }
        public string Description { get; set; }
        /// <summary>When the character learned it; MinValue while not learned.</summary>
        public DateTime LearnedTime { get; set; }
        public long LearnCost { get; set; }
        public List<ClientRecipeMaterial> Materials { get; set; }
        public int ResultAmount { get; set; }
        public string ResultItemName { get; set; }
    }

    public sealed class ClientRecipeMaterial
    {
        public int Amount { get; set; }
        public string ItemName { get; set; }
    }

    /// <summary>A codex entry: the items to register (item indexes, repeated for more than one), those registered, and its reward.</summary>
    public sealed class ClientUserCodex : DBObject
    {
        public int CodexIndex { get; set; }
        public string Category { get; set; }
        public string CodexName { get; set; }
        public string Description { get; set; }
        public List<int> RequiredItemIndexes { get; set; }
        public List<int> RegisteredItems { get; set; } = new List<int>();
        public int RegisteredCount { get; set; }
        public int TotalItems { get; set; }
        public bool Completed { get; set; }
        public Stats RewardStats { get; set; }
    }
}

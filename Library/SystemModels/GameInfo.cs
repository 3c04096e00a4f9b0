using System;
using System.Collections.Generic;
using System.Linq;
using MirDB;
using Newtonsoft.Json;

namespace Library.SystemModels
{
    /// <summary>An item of the game data.</summary>
    public sealed class ItemInfo : DBObject
    {
        public string ItemName { get; set; }
        public ItemType ItemType { get; set; }
        public int StackSize { get; set; } = 1;
        public ItemEffect Effect { get; set; }
        public Rarity Rarity { get; set; }
        /// <summary>The level the item needs.</summary>
        public int RequiredAmount { get; set; }
        public RequiredClass RequiredClass { get; set; }
        public RequiredGender RequiredGender { get; set; }
        public RequiredType RequiredType { get; set; }
        /// <summary>For Brimetix steel, its promote points (0: those of its grade).</summary>
        public int Shape { get; set; }
        public int Image { get; set; }
        public int Durability { get; set; }
        public int Weight { get; set; }
        public int Price { get; set; }
        public bool CanRepair { get; set; }
        public bool CanSell { get; set; }
        public bool CanStore { get; set; }
        public bool CanTrade { get; set; }
        public bool CanDrop { get; set; }
        public Stats Stats { get; set; } = new Stats();
        /// <summary>Made on the client for an item the game data does not hold (a promoted one).</summary>
        [JsonIgnore]
        public bool IsTemporary { get; set; }
    }

    /// <summary>A recipe of Brimetix's forge: the result, from up to two materials and gold.</summary>
    public sealed class BrimetixForgeRecipeInfo : DBObject
    {
        public int ResultIndex { get; set; }
        public int Material1Index { get; set; }
        public int Material1Amount { get; set; }
        public int Material2Index { get; set; }
        public int Material2Amount { get; set; }
        public long GoldCost { get; set; }

        [JsonIgnore]
        public ItemInfo Result => Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == ResultIndex);
        [JsonIgnore]
        public ItemInfo Material1 => Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == Material1Index);
        [JsonIgnore]
        public ItemInfo Material2 => Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == Material2Index);
    }

    /// <summary>An entry of the game store: the item (by its index in the game data), its prices, its comma-separated tags, and the seconds it lasts (0: for ever).</summary>
    public sealed class StoreInfo : DBObject
    {
        public int ItemIndex { get; set; }
        [JsonIgnore]
        public ItemInfo Item => Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == ItemIndex);
        public int Price { get; set; }
        public int HuntGoldPrice { get; set; }
        public string Filter { get; set; }
        public bool Available { get; set; }
        public int Duration { get; set; }
    }

    /// <summary>A crafting recipe: its result, gold, chance, time and level, and up to three designs of ingredients.</summary>
    public sealed class CraftingRecipeInfo : DBObject
    {
        public int ItemIndex { get; set; }
        [JsonIgnore]
        public ItemInfo Item => Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == ItemIndex);
        public int Amount { get; set; }
        public long RequiredGold { get; set; }
        public int SuccessRate { get; set; }
        public TimeSpan Duration { get; set; }
        public int RequiredLevel { get; set; }
        public string Description { get; set; }
        public CraftingCategory Category { get; set; }
        public List<CraftingIngredientInfo> Design1Ingredients { get; set; } = new List<CraftingIngredientInfo>();
        public List<CraftingIngredientInfo> Design2Ingredients { get; set; } = new List<CraftingIngredientInfo>();
        public List<CraftingIngredientInfo> Design3Ingredients { get; set; } = new List<CraftingIngredientInfo>();
    }

    public sealed class CraftingIngredientInfo
    {
        public int ItemIndex { get; set; }
        [JsonIgnore]
        public ItemInfo Item => Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == ItemIndex);
        public int Amount { get; set; }
    }

    /// <summary>The experience a crafting level needs to reach the next.</summary>
    public sealed class CraftingLevelInfo : DBObject
    {
        public int Level { get; set; }
        public long RequiredExperience { get; set; }
    }

    /// <summary>A map: its file under Data/Map, and its name.</summary>
    public sealed class MagicInfo : DBObject
    {
        public MagicType Magic { get; set; }
    }

    public sealed class MapInfo : DBObject
    {
        public string FileName { get; set; }
        public string Description { get; set; }
    }

    public sealed class MonsterInfo : DBObject
    {
        public string MonsterName { get; set; }
        public int Level { get; set; }
        public bool IsBoss { get; set; }
        public bool CanTame { get; set; }
        public MonsterImage Image { get; set; }
    }

    /// <summary>
    /// An achievement: kill Amount of a monster, or reach a level of Amount; a follow-up shows once the one it requires is
    /// completed. The monster, the reward and the required achievement are held by their index in the game data.
    /// </summary>
    public sealed class AchievementInfo : DBObject
    {
        public string AchievementName { get; set; }
        public string AchievementDescription { get; set; }
        public AchievementType Type { get; set; }
        public long Amount { get; set; }
        public int MonsterIndex { get; set; }
        public int RewardIndex { get; set; }
        public int RequireAchievementIndex { get; set; }

        [JsonIgnore]
        public MonsterInfo Monster => Globals.MonsterInfoList.Binding.FirstOrDefault(x => x.Index == MonsterIndex);
        [JsonIgnore]
        public ItemInfo Reward => Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == RewardIndex);
        [JsonIgnore]
        public AchievementInfo RequireAchievement => Globals.AchievementInfoList.Binding.FirstOrDefault(x => x.Index == RequireAchievementIndex);
    }

    /// <summary>A title earned by finishing its tasks (kills of a monster), with its reward.</summary>
    public sealed class MilestoneInfo : DBObject
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Task { get; set; }
        public string Category { get; set; }
        public MilestoneGrade Grade { get; set; }
        public bool ShowCount { get; set; }
        public List<ClientUserMilestoneTask> Tasks { get; set; }
        public int RewardItemIndex { get; set; }
        public int RewardAmount { get; set; }
        public long RewardGold { get; set; }
    }

    /// <summary>A stat a paragon point raises by Amount, up to Maximum points.</summary>
    public sealed class ParagonInfoStat : DBObject
    {
        public Stat Stat { get; set; }
        public int Amount { get; set; }
        public int Maximum { get; set; }
    }
}

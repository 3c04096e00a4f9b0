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

    public sealed class MonsterInfo : DBObject
    {
        public string MonsterName { get; set; }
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

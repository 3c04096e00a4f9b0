using System;
using System.Collections.Generic;
using System.Linq;
using Library.SystemModels;
using MirDB;
using Newtonsoft.Json;

namespace Library
{
    /// <summary>A character's progress on an achievement that counts no monster's kills.</summary>
    public sealed class ClientAchievementProgress
    {
        public int Index { get; set; }
        public bool Completed { get; set; }
        public long CurrentAmount { get; set; }
    }

    /// <summary>How many of a monster the character has killed.</summary>
    public sealed class ClientUserMonster
    {
        public int MonsterIndex { get; set; }
        public long KillCount { get; set; }

        [JsonIgnore]
        public MonsterInfo Info => Globals.MonsterInfoList.Binding.FirstOrDefault(x => x.Index == MonsterIndex);
    }

    /// <summary>A character's milestone: its title and tasks, when it was earned (MinValue: not yet), whether it is claimed and worn.</summary>
    public sealed class ClientUserMilestone
    {
        public int Index { get; set; }
        public int InfoIndex { get; set; }
        public bool Claimed { get; set; }
        public DateTime DateEarned { get; set; }
        public string Category { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Task { get; set; }
        public MilestoneGrade Grade { get; set; }
        public List<ClientUserMilestoneTask> Tasks { get; set; }
        public bool ShowCount { get; set; }
        public bool Active { get; set; }
        public int RewardItemIndex { get; set; }
        public int RewardAmount { get; set; }
        public long RewardGold { get; set; }
    }

    /// <summary>A task of a milestone: kill Amount of the monster named.</summary>
    public sealed class ClientUserMilestoneTask
    {
        public string Description { get; set; }
        public string MonsterName { get; set; }
        public long Count { get; set; }
        public long Amount { get; set; }
    }

    /// <summary>A hunt: kill RequiredKills of a monster for the stats it rewards (in the game data, without the kills).</summary>
    public sealed class ClientUserHuntLog : DBObject
    {
        public string HuntName { get; set; }
        public string MonsterName { get; set; }
        public int KillCount { get; set; }
        public int RequiredKills { get; set; }
        public bool Completed { get; set; }
        public Stats RewardStats { get; set; }
    }

    /// <summary>A quest of the hero path, with the character's progress on it.</summary>
    public sealed class ClientHeroPathQuest : DBObject
    {
        public string Description { get; set; }
        public int CoinReward { get; set; }
        public bool Completed { get; set; }
        public int Progress { get; set; }
        public int RequiredCount { get; set; }
    }

    /// <summary>A reward of the hero path for completing RequiredCompletions quests.</summary>
    public sealed class ClientHeroPathMilestone : DBObject
    {
        public int RequiredCompletions { get; set; }
        public bool Claimed { get; set; }
        public bool Available { get; set; }
        public int RewardItemIndex { get; set; }
        public int RewardItemCount { get; set; }
        public long RewardGold { get; set; }
    }

    /// <summary>An item of the hero path shop, for Price hero coins; Remaining is how many are left to buy.</summary>
    public sealed class ClientHeroPathShopItem : DBObject
    {
        public int ItemIndex { get; set; }
        public int ItemCount { get; set; }
        public int Price { get; set; }
        public int Remaining { get; set; }
    }
}

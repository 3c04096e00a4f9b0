using System;
using System.Collections.Generic;
using MirDB;

namespace Library
{
    /// <summary>The login reward of one day of the week (0 = Monday ... 6 = Sunday).</summary>
    public sealed class ClientDailyLoginReward : DBObject
    {
        public int DayOfWeek { get; set; }
        public long RewardGold { get; set; }
        public List<ClientRewardItem> RewardItems { get; set; }
    }

    public sealed class ClientRewardItem
    {
        public int ItemIndex { get; set; }
        public long ItemCount { get; set; }
    }

    /// <summary>A challenge of the week; in the game data, with the stand-in character's progress on it.</summary>
    public sealed class WeeklyChallengeEntry : DBObject
    {
        public WeeklyChallengeType Type { get; set; }
        public string Name { get; set; }
        public long Progress { get; set; }
        public long Target { get; set; }
        public long RewardCompanySeals { get; set; }
        public bool Claimed { get; set; }
    }

    /// <summary>A season of the season pass (in the game data, TimeRemaining is how long it runs).</summary>
    public sealed class ClientSeasonPassInfo : DBObject
    {
        public bool IsActive { get; set; }
        public string SeasonName { get; set; }
        public string Description { get; set; }
        public TimeSpan TimeRemaining { get; set; }
        public List<ClientSeasonPassReward> Rewards { get; set; }
        public Currency PremiumCurrency { get; set; }
        public long PremiumPrice { get; set; }
    }

    public sealed class ClientSeasonPassReward
    {
        public int Tier { get; set; }
        public int RequiredExperience { get; set; }
        public int FreeRewardItemIndex { get; set; }
        public long FreeRewardItemCount { get; set; }
        public long FreeRewardGold { get; set; }
        public int PremiumRewardItemIndex { get; set; }
        public long PremiumRewardItemCount { get; set; }
        public long PremiumRewardGold { get; set; }
        public string TitleReward { get; set; }
        public bool IsPremiumOnly { get; set; }
    }

    /// <summary>A character's progress on the season pass.</summary>
    public sealed class ClientUserSeasonPass
    {
        public bool PremiumPurchased { get; set; }
        public int CurrentTier { get; set; }
        public int Experience { get; set; }
        public int NextTierExperience { get; set; }
        public List<ClientSeasonPassClaim> ClaimedRewardTiers { get; set; } = new List<ClientSeasonPassClaim>();
    }

    public sealed class ClientSeasonPassClaim
    {
        public int Tier { get; set; }
        public bool IsPremium { get; set; }
    }
}

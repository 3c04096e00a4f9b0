// Part of the stand-in game server (not the real one): the character's kills and what follows them (achievements,
// milestones, hunt logs), its paragon points and the hero path, answered from the game data and the character's state.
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
        private long Kills(string monsterName) => Character.Kills.TryGetValue(monsterName ?? string.Empty, out long kills) ? kills : 0;

        private S.AchievementProgressInfo AchievementProgressInfo() => new S.AchievementProgressInfo
        {
            Progress = Globals.AchievementInfoList.Binding.Select(info => new ClientAchievementProgress
            {
                Index = info.Index,
                CurrentAmount = info.Type == AchievementType.Level ? Character.Level : Kills(info.Monster?.MonsterName),
                Completed = (info.Type == AchievementType.Level ? Character.Level : Kills(info.Monster?.MonsterName)) >= info.Amount,
            }).ToList(),
            Monsters = Globals.MonsterInfoList.Binding.Select(x => new ClientUserMonster { MonsterIndex = x.Index, KillCount = Kills(x.MonsterName) }).ToList(),
        };

        private S.ParagonInfo ParagonInfo() => new S.ParagonInfo { ParagonLevel = Character.ParagonLevel, SpentStats = Character.ParagonSpentStats };

        /// <summary>Spends a point on the stat while the character has one left and the stat is under its maximum.</summary>
        private void Process(C.Paragon p)
        {
            ParagonInfoStat info = Globals.ParagonInfoStatList.Binding.FirstOrDefault(x => x.Stat == p.Stat);
            if (info == null) return;

            if (Character.ParagonLevel - Character.ParagonSpentStats.Count <= 0)
                Chat("You have no paragon points left.");
            else if (Character.ParagonSpentStats[p.Stat] >= info.Maximum)
                Chat($"{Stats.GetName(p.Stat)} has all the points it can take.");
            else
                Character.ParagonSpentStats[p.Stat]++;
            Send(ParagonInfo());
        }

        private bool MilestoneFinished(MilestoneInfo info) =>
            (info.Tasks ?? new List<ClientUserMilestoneTask>()).All(task => Kills(task.MonsterName) >= task.Amount);

        /// <summary>Marks the milestones whose tasks are done as earned now; with announce, tells the client of each.</summary>
        private void EarnMilestones(bool announce)
        {
            foreach (MilestoneInfo info in Globals.MilestoneInfoList.Binding.Where(x => !Character.MilestonesEarned.ContainsKey(x.Index) && MilestoneFinished(x)).ToList())
            {
                Character.MilestonesEarned[info.Index] = DateTime.Now;
                if (announce) Send(new S.MilestoneAchieved { Info = info });
            }
        }

        private S.MilestoneList MilestoneList() => new S.MilestoneList
        {
            Milestones = Globals.MilestoneInfoList.Binding.Select(info => new ClientUserMilestone
            {
                Index = info.Index,
                InfoIndex = info.Index,
                Claimed = Character.MilestonesClaimed.Contains(info.Index),
                DateEarned = Character.MilestonesEarned.TryGetValue(info.Index, out DateTime earned) ? earned : DateTime.MinValue,
                Category = info.Category,
                Title = info.Title,
                Description = info.Description,
                Task = info.Task,
                Grade = info.Grade,
                Tasks = (info.Tasks ?? new List<ClientUserMilestoneTask>()).Select(task => new ClientUserMilestoneTask
                {
                    Description = task.Description,
                    Count = Math.Min(task.Amount, Kills(task.MonsterName)),
                    Amount = task.Amount,
                }).ToList(),
                ShowCount = info.ShowCount,
                Active = Character.ActiveMilestone == info.Index,
                RewardItemIndex = info.RewardItemIndex,
                RewardAmount = info.RewardAmount,
                RewardGold = info.RewardGold,
            }).ToList(),
        };

        /// <summary>Gives an earned milestone's reward once.</summary>
        private void Process(C.MilestoneClaim p)
        {
            MilestoneInfo info = Globals.MilestoneInfoList.Binding.FirstOrDefault(x => x.Index == p.Index);
            ItemInfo item = Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == info?.RewardItemIndex);

            if (info == null || !Character.MilestonesEarned.ContainsKey(info.Index))
                Chat("That milestone is not earned yet.");
            else if (Character.MilestonesClaimed.Contains(info.Index))
                Chat("That milestone's reward is claimed already.");
            else if (item != null && !GiveItem(item, Math.Max(1, info.RewardAmount)))
                Chat("There is no room for that in the inventory.");
            else
            {
                Character.MilestonesClaimed.Add(info.Index);
                GiveGold(info.RewardGold);
                Chat($"{info.Title}: reward claimed.");
            }
            Send(MilestoneList());
        }

        /// <summary>Wears an earned milestone's title (one at a time), or takes it off.</summary>
        private void Process(C.MilestoneActive p)
        {
            if (!Character.MilestonesEarned.ContainsKey(p.Index))
                Chat("That title is not earned yet.");
            else if (p.Active)
                Character.ActiveMilestone = p.Index;
            else if (Character.ActiveMilestone == p.Index)
                Character.ActiveMilestone = 0;
            Send(MilestoneList());
        }

        private void Process(C.HuntLogRequestInfo p)
        {
            Send(new S.HuntLogInfo
            {
                HuntLogs = Globals.HuntLogList.Binding.Select(hunt => new ClientUserHuntLog
                {
                    HuntName = hunt.HuntName,
                    MonsterName = hunt.MonsterName,
                    KillCount = (int)Math.Min(hunt.RequiredKills, Kills(hunt.MonsterName)),
                    RequiredKills = hunt.RequiredKills,
                    Completed = Kills(hunt.MonsterName) >= hunt.RequiredKills,
                    RewardStats = hunt.RewardStats,
                }).ToList(),
            });
        }

        private int HeroPathCompleted => Globals.HeroPathQuestList.Binding.Count(x => x.Progress >= x.RequiredCount);

        private S.HeroPathInfo HeroPathInfo() => new S.HeroPathInfo
        {
            EventName = "Hero's Path",
            Description = "Always-on Event",
            Coins = Character.HeroCoins,
            CompletedCount = HeroPathCompleted,
            Quests = Globals.HeroPathQuestList.Binding.Select(quest => new ClientHeroPathQuest
            {
                Description = quest.Description,
                CoinReward = quest.CoinReward,
                Completed = quest.Progress >= quest.RequiredCount,
                Progress = Math.Min(quest.Progress, quest.RequiredCount),
                RequiredCount = quest.RequiredCount,
            }).ToList(),
            Milestones = Globals.HeroPathMilestoneList.Binding.Select(milestone => new ClientHeroPathMilestone
            {
                RequiredCompletions = milestone.RequiredCompletions,
                Claimed = Character.HeroPathClaims.Contains(milestone.RequiredCompletions),
                Available = HeroPathCompleted >= milestone.RequiredCompletions,
                RewardItemIndex = milestone.RewardItemIndex,
                RewardItemCount = milestone.RewardItemCount,
                RewardGold = milestone.RewardGold,
            }).ToList(),
            Shop = Globals.HeroPathShopList.Binding.Select(shop => new ClientHeroPathShopItem
            {
                Index = shop.Index,
                ItemIndex = shop.ItemIndex,
                ItemCount = shop.ItemCount,
                Price = shop.Price,
                Remaining = shop.Remaining - (Character.HeroShopBought.TryGetValue(shop.Index, out int bought) ? bought : 0),
            }).ToList(),
        };

        private void Process(C.HeroPathRequestInfo p) => Send(HeroPathInfo());

        /// <summary>Gives the reward for RequiredCompletions quests once it is reached; 0 gives every reward reached and not claimed.</summary>
        private void Process(C.HeroPathClaimMilestone p)
        {
            List<ClientHeroPathMilestone> claims = Globals.HeroPathMilestoneList.Binding
                .Where(x => (p.RequiredCompletions == 0 || x.RequiredCompletions == p.RequiredCompletions) && HeroPathCompleted >= x.RequiredCompletions && !Character.HeroPathClaims.Contains(x.RequiredCompletions))
                .ToList();
            if (claims.Count == 0) Chat("There is no hero path reward to claim there.");

            foreach (ClientHeroPathMilestone milestone in claims)
            {
                ItemInfo item = Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == milestone.RewardItemIndex);
                if (item != null && !GiveItem(item, Math.Max(1, milestone.RewardItemCount)))
                {
                    Chat("There is no room for that in the inventory.");
                    break;
                }
                Character.HeroPathClaims.Add(milestone.RequiredCompletions);
                GiveGold(milestone.RewardGold);
                Chat($"Hero path reward for {milestone.RequiredCompletions} completions claimed.");
            }
            Send(HeroPathInfo());
        }

        private void Process(C.HeroPathBuyShopItem p)
        {
            ClientHeroPathShopItem shop = HeroPathInfo().Shop.FirstOrDefault(x => x.Index == p.ShopIndex);
            ItemInfo item = Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == shop?.ItemIndex);

            if (shop == null || item == null || p.Amount < 1 || shop.Remaining < p.Amount)
                Chat("That is not in the shop.");
            else if (Character.HeroCoins < shop.Price * p.Amount)
                Chat($"You do not have enough Hero Coins: {shop.Price * p.Amount} needed, {Character.HeroCoins} held.");
            else if (!GiveItem(item, Math.Max(1, shop.ItemCount) * p.Amount))
                Chat("There is no room for that in the inventory.");
            else
            {
                Character.HeroCoins -= shop.Price * p.Amount;
                Character.HeroShopBought[shop.Index] = (Character.HeroShopBought.TryGetValue(shop.Index, out int bought) ? bought : 0) + p.Amount;
                Chat($"You bought {item.ItemName} for {shop.Price * p.Amount} Hero Coins.");
            }
            Send(HeroPathInfo());
        }
    }
}

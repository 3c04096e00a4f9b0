// Part of the stand-in game server (not the real one): the character's items and balances, the game store, the daily
// login rewards, the weekly challenges and the season pass, answered from the game data and the character's state.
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
        /// <summary>A player the stand-in knows besides its character; it plays them itself.</summary>
        public const string OtherPlayerName = "Mira";

        private readonly Dictionary<int, long> _storeSales = new Dictionary<int, long>();

        private void Chat(string text) => Send(new S.Chat { Text = text, Type = MessageType.System });

        private S.InventoryInfo InventoryInfo() => new S.InventoryInfo { Items = Character.Inventory.ToList() };

        private S.GameStoreTopItems TopItems() => new S.GameStoreTopItems
        {
            Items = _storeSales.OrderByDescending(x => x.Value).ThenBy(x => x.Key).Select(x => x.Key).ToList(),
        };

        private void SendBalances()
        {
            Send(new S.GoldChanged { Gold = Character.Gold, HuntGold = Character.HuntGold, GameGold = Character.GameGold });
            Send(HeroInfo());
        }

        /// <summary>Puts items in the inventory, topping up stacks of the same item first, and (with send) tells the client; false, with nothing added, when they do not fit.</summary>
        private bool GiveItem(ItemInfo info, long count, bool send = true)
        {
            List<ClientUserItem> added = new List<ClientUserItem>();
            Dictionary<ClientUserItem, long> toppedUp = new Dictionary<ClientUserItem, long>();
            long left = count;

            foreach (ClientUserItem item in Character.Inventory.Where(x => x.InfoIndex == info.Index && x.Count < info.StackSize))
            {
                long take = Math.Min(left, info.StackSize - item.Count);
                toppedUp[item] = take;
                left -= take;
            }

            for (int slot = 0; slot < Globals.InventorySize && left > 0; slot++)
            {
                if (Character.Inventory.Any(x => x.Slot == slot)) continue;

                long take = Math.Min(left, Math.Max(1, info.StackSize));
                added.Add(new ClientUserItem { Index = Character.Inventory.Concat(added).Select(x => x.Index).DefaultIfEmpty().Max() + 1, InfoIndex = info.Index, Count = take, Slot = slot });
                left -= take;
            }

            if (left > 0) return false;

            foreach (KeyValuePair<ClientUserItem, long> pair in toppedUp) pair.Key.Count += pair.Value;
            Character.Inventory.AddRange(added);
            if (send) Send(InventoryInfo());
            return true;
        }

        /// <summary>The balance a currency names, to read or take from.</summary>
        private ref long Balance(Currency currency)
        {
            switch (currency)
            {
                case Currency.GameGold: return ref Character.GameGold;
                case Currency.HuntGold: return ref Character.HuntGold;
                default: return ref Character.Gold;
            }
        }

        private void GiveGold(long gold)
        {
            if (gold <= 0) return;
            Character.Gold += gold;
            SendBalances();
        }

        private static string CurrencyName(Currency currency) => currency == Currency.GameGold ? "Game Gold" : currency == Currency.HuntGold ? "Hunt Gold" : "Gold";

        /// <summary>Whether the balance holds the price; when it does not, says so in the chat.</summary>
        private bool CanPay(Currency currency, long price)
        {
            if (Balance(currency) >= price) return true;

            Chat($"You do not have enough {CurrencyName(currency)}: {price:N0} needed, {Balance(currency):N0} held.");
            return false;
        }

        private void Take(Currency currency, long price)
        {
            Balance(currency) -= price;
            SendBalances();
        }

        /// <summary>
        /// Pays for Count of a store entry, in hunt gold when asked and the entry has a hunt gold price, else in game gold,
        /// and puts the items in the given inventory. Returns the item, or null after a refusal in the chat.
        /// </summary>
        private ItemInfo BuyFromStore(int index, long count, bool useHuntGold, Func<ItemInfo, bool> give)
        {
            StoreInfo info = Globals.StoreInfoList.Binding.FirstOrDefault(x => x.Index == index);
            if (info?.Item == null || !info.Available)
            {
                Chat("That item is not for sale.");
                return null;
            }
            if (count < 1 || count > info.Item.StackSize)
            {
                Chat($"You can buy 1 to {info.Item.StackSize} of {info.Item.ItemName} at a time.");
                return null;
            }

            bool hunt = useHuntGold && info.HuntGoldPrice > 0;
            Currency currency = hunt ? Currency.HuntGold : Currency.GameGold;
            long price = (hunt ? info.HuntGoldPrice : info.Price) * count;
            if (!CanPay(currency, price)) return null;
            if (!give(info.Item))
            {
                Chat("There is no room for that in the inventory.");
                return null;
            }

            Take(currency, price);
            _storeSales[info.Index] = (_storeSales.TryGetValue(info.Index, out long sold) ? sold : 0) + count;
            Send(TopItems());
            return info.Item;
        }

        private void Process(C.MarketPlaceStoreBuy p)
        {
            ItemInfo item = BuyFromStore(p.Index, p.Count, p.UseHuntGold, info => GiveItem(info, p.Count));
            if (item != null) Chat($"You bought {p.Count} x {item.ItemName}.");
        }

        private void Process(C.GameStoreGift p)
        {
            if (!string.Equals(p.Recipient, OtherPlayerName, StringComparison.OrdinalIgnoreCase))
            {
                Chat($"There is no player named {p.Recipient}.");
                return;
            }

            ItemInfo item = BuyFromStore(p.Index, p.Count, p.UseHuntGold, info => true);
            if (item != null) Chat($"You gifted {p.Count} x {item.ItemName} to {OtherPlayerName}.");
        }

        private void Process(C.GameStoreFavouriteToggle p)
        {
            if (!Globals.StoreInfoList.Binding.Any(x => x.Index == p.Index)) return;

            bool favourited = Character.StoreFavourites.Add(p.Index) || !Character.StoreFavourites.Remove(p.Index);
            Send(new S.GameStoreFavourite { Index = p.Index, Favourited = favourited });
        }

        /// <summary>Monday of this week.</summary>
        private static DateTime WeekStart => DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));

        /// <summary>The days of this week before today count as claimed at earlier logins; today is to claim.</summary>
        private void Process(C.DailyLoginRequestInfo p)
        {
            int today = (DateTime.Today - WeekStart).Days;
            Send(new S.DailyLoginInfo
            {
                WeekStart = WeekStart,
                ClaimedDays = Enumerable.Range(0, 7).Select(day => day < today).ToArray(),
                CurrentDay = today,
                Rewards = Globals.DailyLoginRewardList.Binding,
            });
        }

        private S.WeeklyChallengeInfo WeeklyChallengeInfo() => new S.WeeklyChallengeInfo
        {
            WeekStartDate = WeekStart,
            WeekEndDate = WeekStart.AddDays(7),
            Entries = Globals.WeeklyChallengeList.Binding.Select(entry => new WeeklyChallengeEntry
            {
                Type = entry.Type,
                Name = entry.Name,
                Progress = entry.Progress,
                Target = entry.Target,
                RewardCompanySeals = entry.RewardCompanySeals,
                Claimed = Character.WeeklyClaims.Contains(entry.Type),
            }).ToList(),
        };

        private void Process(C.WeeklyChallengeRequestInfo p) => Send(WeeklyChallengeInfo());

        private void Process(C.WeeklyChallengeClaimReward p)
        {
            WeeklyChallengeEntry entry = Globals.WeeklyChallengeList.Binding.FirstOrDefault(x => x.Type == p.Type);
            if (entry == null || entry.Progress < entry.Target || Character.WeeklyClaims.Contains(p.Type))
                Chat("That challenge has no reward to claim.");
            else
            {
                Character.WeeklyClaims.Add(p.Type);
                Character.Company += entry.RewardCompanySeals;
                Send(CompanyInfo());
                Chat($"{entry.Name}: you received {entry.RewardCompanySeals:N0} company seals.");
            }
            Send(WeeklyChallengeInfo());
        }

        private ClientSeasonPassInfo Season => Globals.SeasonPassInfoList.Binding.FirstOrDefault();

        private S.SeasonPassInfo SeasonPassInfo()
        {
            ClientSeasonPassInfo season = Season;
            if (season == null) return new S.SeasonPassInfo();

            List<ClientSeasonPassReward> tiers = (season.Rewards ?? new List<ClientSeasonPassReward>()).OrderBy(x => x.Tier).ToList();
            TimeSpan left = season.TimeRemaining - (DateTime.Now - _started);
            return new S.SeasonPassInfo
            {
                SeasonPass = new ClientSeasonPassInfo
                {
                    IsActive = season.IsActive && left > TimeSpan.Zero,
                    SeasonName = season.SeasonName,
                    Description = season.Description,
                    TimeRemaining = left,
                    Rewards = tiers,
                    PremiumCurrency = season.PremiumCurrency,
                    PremiumPrice = season.PremiumPrice,
                },
                UserProgress = new ClientUserSeasonPass
                {
                    PremiumPurchased = Character.SeasonPremium,
                    Experience = Character.SeasonExperience,
                    CurrentTier = tiers.LastOrDefault(x => Character.SeasonExperience >= x.RequiredExperience)?.Tier ?? 0,
                    NextTierExperience = tiers.FirstOrDefault(x => Character.SeasonExperience < x.RequiredExperience)?.RequiredExperience ?? 0,
                    ClaimedRewardTiers = Character.SeasonClaims.ToList(),
                },
            };
        }

        private void Process(C.SeasonPassRequestInfo p) => Send(SeasonPassInfo());

        private void Process(C.SeasonPassPurchasePremium p)
        {
            ClientSeasonPassInfo season = SeasonPassInfo().SeasonPass;
            if (season == null || !season.IsActive || Character.SeasonPremium) return;

            if (CanPay(season.PremiumCurrency, season.PremiumPrice))
            {
                Take(season.PremiumCurrency, season.PremiumPrice);
                Character.SeasonPremium = true;
                Chat($"You own the premium pass of {season.SeasonName}.");
            }
            Send(SeasonPassInfo());
        }

        /// <summary>Gives a reached tier's free or premium reward once; premium rewards need the premium pass, and a premium-only tier has no free reward.</summary>
        private void Process(C.SeasonPassClaimReward p)
        {
            ClientSeasonPassReward reward = Season?.Rewards?.FirstOrDefault(x => x.Tier == p.Tier);
            int itemIndex = p.IsPremium ? reward?.PremiumRewardItemIndex ?? 0 : reward?.FreeRewardItemIndex ?? 0;
            long itemCount = p.IsPremium ? reward?.PremiumRewardItemCount ?? 0 : reward?.FreeRewardItemCount ?? 0;
            long gold = p.IsPremium ? reward?.PremiumRewardGold ?? 0 : reward?.FreeRewardGold ?? 0;
            ItemInfo item = Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == itemIndex);

            if (reward == null || Character.SeasonExperience < reward.RequiredExperience)
                Chat("That tier is not reached yet.");
            else if (Character.SeasonClaims.Any(x => x.Tier == p.Tier && x.IsPremium == p.IsPremium))
                Chat("That reward is claimed already.");
            else if (p.IsPremium ? !Character.SeasonPremium : reward.IsPremiumOnly)
                Chat("That reward needs the premium pass.");
            else if (item != null && !GiveItem(item, Math.Max(1, itemCount)))
                Chat("There is no room for that in the inventory.");
            else
            {
                Character.SeasonClaims.Add(new ClientSeasonPassClaim { Tier = p.Tier, IsPremium = p.IsPremium });
                GiveGold(gold);
                Chat($"Tier {p.Tier} reward claimed.");
            }
            Send(SeasonPassInfo());
        }
    }
}

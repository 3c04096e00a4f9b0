// Part of the stand-in game server (not the real one): the contract board. Kill contracts are posted with their reward
// in escrow, taken by a hunter, counted by the character's kills (operator command kill) and paid when done.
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
        /// <summary>A contract: what it asks and pays, who posted and who took it, and how far it is.</summary>
        private sealed class Contract
        {
            public int Index, MonsterIndex, Required, Progress;
            public ContractType Type;
            public long Reward;
            public string Poster, Accepter;
            public ContractStatus Status;
            public DateTime Expires;
        }

        private readonly List<Contract> _contracts = new List<Contract>
        {
            new Contract { Index = 1, MonsterIndex = 3, Required = 10, Type = ContractType.Normal, Reward = 6000, Poster = OtherPlayerName, Expires = DateTime.Now.AddHours(24) },
            new Contract { Index = 2, MonsterIndex = 2, Required = 1, Type = ContractType.Boss, Reward = 40000, Poster = "Kestrel", Expires = DateTime.Now.AddHours(48) },
        };

        /// <summary>The reward a contract suggests, with its bounds: 50 gold a kill a monster level (a boss 2,000 a level; quest assist 80%), from half to three times that.</summary>
        public static (long Suggested, long Min, long Max) SuggestReward(MonsterInfo monster, int count, ContractType type)
        {
            long suggested = type == ContractType.Boss ? 2000L * Math.Max(1, monster.Level) : 50L * Math.Max(1, monster.Level) * Math.Max(1, count);
            if (type == ContractType.QuestAssist) suggested = suggested * 8 / 10;
            return (suggested, suggested / 2, suggested * 3);
        }

        private int Completions(string name, bool asHunter) => _contracts.Count(x => x.Status == ContractStatus.Completed && (asHunter ? x.Accepter : x.Poster) == name);

        private S.ContractBoardList ContractBoardList() => new S.ContractBoardList
        {
            Entries = _contracts.Select(x => new ContractBoardEntry
            {
                ContractIndex = x.Index, ContractType = x.Type, MonsterName = Globals.MonsterInfoList.Binding.FirstOrDefault(m => m.Index == x.MonsterIndex)?.MonsterName,
                Progress = x.Progress, RequiredCount = x.Required, RewardGold = x.Reward, Status = x.Status,
                IsMine = x.Poster == Character.Name, IsAcceptedByMe = x.Accepter == Character.Name,
                CanAccept = x.Status == ContractStatus.Open && x.Poster != Character.Name, CanDelete = x.Status == ContractStatus.Open && x.Poster == Character.Name,
                PosterName = x.Poster, PosterHunterCompletions = Completions(x.Poster, true), PosterPosterCompletions = Completions(x.Poster, false),
                PosterUnfilledExpired = _contracts.Count(c => c.Poster == x.Poster && c.Status == ContractStatus.Expired),
                AccepterName = x.Accepter ?? string.Empty, AccepterHunterCompletions = x.Accepter == null ? 0 : Completions(x.Accepter, true), AccepterPosterCompletions = x.Accepter == null ? 0 : Completions(x.Accepter, false),
            }).ToList(),
        };

        private void Process(C.ContractBoardRequestInfo p) => Send(ContractBoardList());

        private void Process(C.ContractBoardSuggestReward p)
        {
            MonsterInfo monster = Globals.MonsterInfoList.Binding.FirstOrDefault(x => x.Index == p.MonsterIndex);
            if (monster == null) return;

            (long suggested, long min, long max) = SuggestReward(monster, p.RequiredCount, p.ContractType);
            Send(new S.ContractBoardSuggestedReward { SuggestedReward = suggested, MinSuggestedReward = min, MaxSuggestedReward = max });
        }

        /// <summary>Posts a contract whose reward is within its bounds and held by the character: the gold goes into escrow.</summary>
        private void Process(C.ContractBoardCreate p)
        {
            MonsterInfo monster = Globals.MonsterInfoList.Binding.FirstOrDefault(x => x.Index == p.MonsterIndex);
            int count = p.ContractType == ContractType.Boss ? 1 : p.RequiredCount;
            if (monster == null || count < 1 || count > 2000 || p.DurationHours < 1 || p.DurationHours > 168 || p.ContractType == ContractType.Boss && !monster.IsBoss)
            {
                Chat("That contract cannot be posted.");
                return;
            }

            (long _, long min, long max) = SuggestReward(monster, count, p.ContractType);
            if (p.RewardGold < min || p.RewardGold > max) Chat($"The reward must be between {min:N0} and {max:N0} gold.");
            else if (Character.Gold < p.RewardGold) Chat("You cannot pay that reward.");
            else
            {
                Character.Gold -= p.RewardGold;
                _contracts.Add(new Contract
                {
                    Index = _contracts.Max(x => x.Index) + 1, MonsterIndex = monster.Index, Required = count, Type = p.ContractType,
                    Reward = p.RewardGold, Poster = Character.Name, Expires = DateTime.Now.AddHours(p.DurationHours),
                });
                SendBalances();
                Chat($"Your contract for {count} {monster.MonsterName} is posted.");
            }
            Send(ContractBoardList());
        }

        private void Process(C.ContractBoardAccept p)
        {
            Contract contract = _contracts.FirstOrDefault(x => x.Index == p.ContractIndex);
            if (contract == null || contract.Status != ContractStatus.Open || contract.Poster == Character.Name) Chat("You cannot take that contract.");
            else
            {
                contract.Status = ContractStatus.Accepted;
                contract.Accepter = Character.Name;
            }
            Send(ContractBoardList());
        }

        /// <summary>Takes down the character's open post and refunds its escrow.</summary>
        private void Process(C.ContractBoardDelete p)
        {
            Contract contract = _contracts.FirstOrDefault(x => x.Index == p.ContractIndex);
            if (contract == null || contract.Poster != Character.Name || contract.Status != ContractStatus.Open) Chat("You cannot delete that contract.");
            else
            {
                _contracts.Remove(contract);
                Character.Gold += contract.Reward;
                SendBalances();
            }
            Send(ContractBoardList());
        }

        /// <summary>A kill counts toward each contract the character has taken on that monster; a finished one pays its reward.</summary>
        private void ContractKill(string monsterName)
        {
            bool changed = false;
            foreach (Contract contract in _contracts.Where(x => x.Status == ContractStatus.Accepted && x.Accepter == Character.Name))
            {
                if (!string.Equals(Globals.MonsterInfoList.Binding.FirstOrDefault(m => m.Index == contract.MonsterIndex)?.MonsterName, monsterName, StringComparison.OrdinalIgnoreCase)) continue;

                changed = true;
                if (++contract.Progress < contract.Required) continue;

                contract.Status = ContractStatus.Completed;
                Character.Gold += contract.Reward;
                SendBalances();
                Chat($"Contract done: {contract.Reward:N0} gold.");
            }
            if (changed) Send(ContractBoardList());
        }
    }
}

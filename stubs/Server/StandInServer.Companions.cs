// Part of the stand-in game server (not the real one): the character's companions (stat pots, dispatches, pet battles
// against the other player's pets), its hero, its beasts and portraits, and its wardrobe.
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
        public const long HeroCost = 1000000;
        /// <summary>The chance, in percent, that a kill teaches a tameable beast.</summary>
        public const int BeastmasterLearnChancePercent = 20;
        /// <summary>The stand-in's source of chance (dispatch success, learning beasts, dice, draws).</summary>
        public Random Random { get; set; } = new Random();

        private S.UserCompanions UserCompanions() => new S.UserCompanions { Companions = Character.Companions, ActiveIndex = Character.ActiveCompanion };

        /// <summary>A companion tonic from the inventory raises the companion's dispatch stat it names by one, up to 25.</summary>
        private void Process(C.UseCompanionStatPot p)
        {
            ClientUserItem item = Character.Inventory.FirstOrDefault(x => x.Slot == p.Link?.Slot);
            ClientUserCompanion companion = Character.Companions.FirstOrDefault(x => x.Index == p.CompanionIndex);
            ItemEffect effect = item?.Info?.Effect ?? ItemEffect.None;
            if (companion == null || (effect != ItemEffect.SpeedTonic && effect != ItemEffect.FortuneTonic && effect != ItemEffect.StrengthTonic))
            {
                Chat("That cannot be used on a companion.");
                return;
            }

            int stat = effect == ItemEffect.SpeedTonic ? companion.DispatchSpeed : effect == ItemEffect.FortuneTonic ? companion.DispatchFortune : companion.DispatchStrength;
            if (stat >= 25)
            {
                Chat($"{companion.Name} cannot take more of that.");
                return;
            }

            if (effect == ItemEffect.SpeedTonic) companion.DispatchSpeed++;
            else if (effect == ItemEffect.FortuneTonic) companion.DispatchFortune++;
            else companion.DispatchStrength++;
            if (--item.Count <= 0) Character.Inventory.Remove(item);

            Send(InventoryInfo());
            Send(UserCompanions());
            Chat($"{companion.Name} drank the {item.Info.ItemName}: {effect.ToString().Replace("Tonic", string.Empty)} {stat + 1}.");
        }

        private static int AverageStat(IEnumerable<ClientUserCompanion> party, Func<ClientUserCompanion, int> stat) =>
            party.Any() ? party.Sum(x => Math.Max(0, Math.Min(25, stat(x)))) / party.Count() : 0;

        private S.CompanionDispatchInfo CompanionDispatchInfo()
        {
            int status = Character.DispatchMap == 0 ? 0 : DateTime.Now < Character.DispatchReturn ? 1 : 2;
            return new S.CompanionDispatchInfo
            {
                Maps = Globals.DispatchMapList.Binding,
                Companions = Character.Companions.Select(x => new ClientDispatchCompanion
                {
                    Index = x.Index, Name = x.Name, Level = x.Level, Speed = x.DispatchSpeed, Fortune = x.DispatchFortune, Strength = x.DispatchStrength,
                    Dispatched = status != 0 && Character.DispatchCompanions.Contains(x.Index),
                }).ToList(),
                SelectedCompanions = status == 0 ? new List<int>() : Character.DispatchCompanions.ToList(),
                Status = status,
                Remaining = status == 1 ? Character.DispatchReturn - DateTime.Now : TimeSpan.Zero,
                Duration = Character.DispatchReturn - Character.DispatchStart,
                Level = Character.DispatchLevel,
                Experience = Character.DispatchExperience,
                RequiredExperience = Character.DispatchLevel * 100,
                MapName = Globals.DispatchMapList.Binding.FirstOrDefault(x => x.Index == Character.DispatchMap)?.Name,
                Success = Character.DispatchSuccess,
                PendingGold = status == 2 ? Character.DispatchGold : 0,
                PendingCompanionExperience = status == 2 ? Character.DispatchCompanionExperience : 0,
                PendingDispatchExperience = status == 2 ? Character.DispatchExperienceGain : 0,
            };
        }

        private void Process(C.CompanionDispatchRequestInfo p) => Send(CompanionDispatchInfo());

        /// <summary>
        /// Sends the companions when the map allows them: the party's average speed takes 2% off the time a point (up to
        /// 50%, at least a minute), fortune adds 3% gold a point and each companion after the first 15%, strength adds 1%
        /// success and 3% companion experience a point. Whether it succeeds is drawn now; a failed one brings half the gold.
        /// </summary>
        private void Process(C.CompanionDispatchStart p)
        {
            ClientDispatchMap map = Globals.DispatchMapList.Binding.FirstOrDefault(x => x.Index == p.MapIndex);
            List<ClientUserCompanion> party = Character.Companions.Where(x => p.CompanionIndexes?.Contains(x.Index) == true).ToList();

            if (Character.DispatchMap != 0) Chat("Your companions are already out.");
            else if (map == null) Chat("There is no such map.");
            else if (Character.DispatchLevel < map.RequiredDispatchLevel) Chat($"{map.Name} needs dispatch level {map.RequiredDispatchLevel}.");
            else if (party.Count < map.MinCompanions || party.Count > map.MaxCompanions) Chat($"{map.Name} takes {map.MinCompanions} to {map.MaxCompanions} companions.");
            else if (party.Any(x => x.Level < map.MinCompanionLevel)) Chat($"{map.Name} needs companions of level {map.MinCompanionLevel}.");
            else
            {
                int speed = AverageStat(party, x => x.DispatchSpeed), fortune = AverageStat(party, x => x.DispatchFortune), strength = AverageStat(party, x => x.DispatchStrength);
                TimeSpan duration = TimeSpan.FromTicks(Math.Max(TimeSpan.FromMinutes(1).Ticks, map.Duration.Ticks * (100 - Math.Min(50, speed * 2)) / 100));

                Character.DispatchMap = map.Index;
                Character.DispatchCompanions = party.Select(x => x.Index).ToList();
                Character.DispatchStart = DateTime.Now;
                Character.DispatchReturn = Character.DispatchStart + duration;
                Character.DispatchAnnounced = false;
                Character.DispatchSuccess = Random.Next(100) < Math.Min(100, map.SuccessRate + strength);
                Character.DispatchGold = (long)map.BaseGold * (100 + fortune * 3) / 100 * (100 + (party.Count - 1) * 15) / 100 / (Character.DispatchSuccess ? 1 : 2);
                Character.DispatchCompanionExperience = map.BaseExperience * (100 + strength * 3) / 100;
                Character.DispatchExperienceGain = map.BaseExperience;
                Chat($"Your companions set out for {map.Name}.");
            }
            Send(CompanionDispatchInfo());
        }

        /// <summary>Each tick: tells the client once when its dispatch has come back.</summary>
        private void ReturnDispatch()
        {
            if (Character.DispatchMap == 0 || Character.DispatchAnnounced || DateTime.Now < Character.DispatchReturn) return;

            Character.DispatchAnnounced = true;
            Send(CompanionDispatchInfo());
        }

        /// <summary>Pays a returned dispatch: gold, and dispatch experience (a level each 100 x level).</summary>
        private void Process(C.CompanionDispatchClaim p)
        {
            if (Character.DispatchMap == 0 || DateTime.Now < Character.DispatchReturn)
            {
                Chat("Your companions are not back yet.");
                Send(CompanionDispatchInfo());
                return;
            }

            Character.Gold += Character.DispatchGold;
            Character.DispatchExperience += Character.DispatchExperienceGain;
            while (Character.DispatchExperience >= Character.DispatchLevel * 100)
                Character.DispatchExperience -= Character.DispatchLevel++ * 100;
            Chat($"Your companions bring back {Character.DispatchGold:N0} gold.");
            Character.DispatchMap = 0;
            Character.DispatchCompanions.Clear();
            SendBalances();
            Send(CompanionDispatchInfo());
        }

        /// <summary>A pet in battle: its hit points and attack (the companion's maximum DC).</summary>
        private sealed class BattlePet
        {
            public string Name;
            public int HP, MaxHP, Attack;
        }

        private sealed class PetBattleState
        {
            public int Id, Round = 1, ActiveA, ActiveB;
            public List<BattlePet> Yours, Theirs;
        }

        private static readonly string[] PetAbilities = { "Bite", "Pounce", "Growl" };
        private static readonly int[] PetAbilityPower = { 100, 140, 60 };
        private int _lastBattleId;
        private PetBattleState _battle;

        /// <summary>The other player offers a pet battle (operator command petbattle): the character picks its team.</summary>
        public string PetBattle()
        {
            lock (this)
            {
                _battle = new PetBattleState { Id = ++_lastBattleId };
                Send(new S.PetBattleTeamSelect { BattleId = _battle.Id });
            }
            return $"{OtherPlayerName} offers a pet battle.";
        }

        private static S.ClientPetBattlePet ToClient(BattlePet pet) =>
            new S.ClientPetBattlePet { Name = pet.Name, CurrentHP = pet.HP, MaxHP = pet.MaxHP, AbilityNames = PetAbilities.ToList() };

        private static int FirstStat(ClientUserCompanion companion, Stat stat) =>
            new[] { companion.Level3, companion.Level5, companion.Level7, companion.Level10 }.Where(x => x != null).Select(x => x[stat]).FirstOrDefault(x => x != 0) + (companion.PotStats?[stat] ?? 0);

        /// <summary>Takes a team of 2 or 3 of the character's companions and starts the battle against the other player's pets.</summary>
        private void Process(C.PetBattleSubmitTeam p)
        {
            List<ClientUserCompanion> team = (p.CompanionIndices ?? new List<int>()).Distinct().Select(i => Character.Companions.FirstOrDefault(x => x.Index == i)).Where(x => x != null).ToList();
            if (_battle == null || _battle.Id != p.BattleId || _battle.Yours != null) return;
            if (team.Count < 2 || team.Count > 3)
            {
                Chat("A pet battle team has 2 or 3 companions.");
                Send(new S.PetBattleTeamSelect { BattleId = _battle.Id });
                return;
            }

            _battle.Yours = team.Select(x => new BattlePet { Name = x.Name, MaxHP = FirstStat(x, Stat.HP), HP = FirstStat(x, Stat.HP), Attack = Math.Max(1, FirstStat(x, Stat.MaximumDC)) }).ToList();
            _battle.Theirs = new List<BattlePet>
            {
                new BattlePet { Name = "Fox", MaxHP = 60, HP = 60, Attack = 7 },
                new BattlePet { Name = "Owl", MaxHP = 45, HP = 45, Attack = 9 },
                new BattlePet { Name = "Boar", MaxHP = 90, HP = 90, Attack = 6 },
            };
            Send(new S.PetBattleBegin { BattleId = _battle.Id, OpponentName = OtherPlayerName, YourTeam = _battle.Yours.Select(ToClient).ToList(), TheirTeam = _battle.Theirs.Select(ToClient).ToList(), Round = 1 });
            Send(new S.PetBattleTurnStart { Round = 1 });
        }

        /// <summary>
        /// One round: the character's pet uses its ability (its attack times the ability's power) or the character switches
        /// pets, then the other player's active pet attacks. A fallen pet is replaced by the next standing one; the battle
        /// ends when a side has none.
        /// </summary>
        private void Process(C.PetBattleTurn p)
        {
            PetBattleState battle = _battle;
            if (battle?.Yours == null || battle.Id != p.BattleId) return;

            string message;
            if (p.IsSwitch)
            {
                if (p.Index < 0 || p.Index >= battle.Yours.Count || p.Index == battle.ActiveA || battle.Yours[p.Index].HP <= 0) return;
                battle.ActiveA = p.Index;
                message = $"You send in {battle.Yours[p.Index].Name}.";
            }
            else
            {
                int ability = Math.Max(0, Math.Min(PetAbilities.Length - 1, p.Index));
                BattlePet attacker = battle.Yours[battle.ActiveA], target = battle.Theirs[battle.ActiveB];
                int damage = Math.Max(1, attacker.Attack * PetAbilityPower[ability] / 100);
                target.HP = Math.Max(0, target.HP - damage);
                message = $"{attacker.Name} uses {PetAbilities[ability]}: {damage} damage.";
                if (target.HP == 0) message += $" {target.Name} falls.";
            }

            battle.ActiveB = NextStanding(battle.Theirs, battle.ActiveB);
            if (battle.ActiveB >= 0)
            {
                BattlePet attacker = battle.Theirs[battle.ActiveB], target = battle.Yours[battle.ActiveA];
                target.HP = Math.Max(0, target.HP - attacker.Attack);
                message += $" {attacker.Name} strikes {target.Name}: {attacker.Attack} damage.";
                if (target.HP == 0) message += $" {target.Name} falls.";
                battle.ActiveA = NextStanding(battle.Yours, battle.ActiveA);
            }

            bool won = battle.ActiveB < 0, lost = battle.ActiveA < 0;
            if (won) message += " You win the pet battle!";
            if (lost) message += " You lose the pet battle.";
            Send(new S.PetBattleTurnResult
            {
                YourTeamHP = battle.Yours.Select(x => x.HP).ToList(),
                TheirTeamHP = battle.Theirs.Select(x => x.HP).ToList(),
                ActiveA = Math.Max(0, battle.ActiveA),
                ActiveB = Math.Max(0, battle.ActiveB),
                Message = message,
            });
            if (won || lost) _battle = null;
            else Send(new S.PetBattleTurnStart { Round = ++battle.Round });
        }

        /// <summary>The active pet if it stands, else the first that does, else -1.</summary>
        private static int NextStanding(List<BattlePet> team, int active) =>
            team[active].HP > 0 ? active : team.FindIndex(x => x.HP > 0);

        private void Process(C.PetBattleForfeit p)
        {
            if (_battle == null || _battle.Id != p.BattleId) return;

            _battle = null;
            Send(new S.PetBattleTurnResult { Message = "You forfeit the pet battle." });
        }

        private S.HeroInfo HeroInfo() => new S.HeroInfo { Gold = Character.Gold, HasHero = Character.HasHero, HeroClass = Character.HeroClass, Summoned = Character.HeroSummoned };

        /// <summary>Creates a hero (for 1,000,000 gold, one at a time), summons, despawns or releases it.</summary>
        private void Process(C.HeroManagement p)
        {
            switch (p.Action)
            {
                case HeroManagementAction.Create:
                    if (Character.HasHero) Chat("You have a hero already.");
                    else if (Character.Gold < HeroCost) Chat($"A hero costs {HeroCost:N0} gold.");
                    else
                    {
                        Character.Gold -= HeroCost;
                        Character.HasHero = true;
                        Character.HeroClass = p.Class;
                        Character.HeroSummoned = false;
                        Chat($"Your {p.Class} hero joins you.");
                    }
                    break;
                case HeroManagementAction.Summon:
                case HeroManagementAction.Despawn:
                    if (!Character.HasHero) Chat("You have no hero.");
                    else Character.HeroSummoned = p.Action == HeroManagementAction.Summon;
                    break;
                case HeroManagementAction.Dismiss:
                    if (Character.HasHero) Chat($"Your {Character.HeroClass} hero leaves you.");
                    Character.HasHero = Character.HeroSummoned = false;
                    break;
            }
            SendBalances();
        }

        private S.BeastmasterInfo BeastmasterInfo() => new S.BeastmasterInfo
        {
            Progress = Globals.MonsterInfoList.Binding.Where(x => x.CanTame).Select(x => new ClientBeastmasterProgress
            {
                MonsterIndex = x.Index,
                KillCount = Kills(x.MonsterName),
                Learned = Character.LearnedBeasts.Contains(x.Index),
            }).ToList(),
            Portraits = Character.BeastPortraits,
        };

        /// <summary>A kill of a tameable beast not yet learned teaches it, by chance; the client is told the new progress.</summary>
        private void LearnBeast(string monsterName)
        {
            MonsterInfo monster = Globals.MonsterInfoList.Binding.FirstOrDefault(x => string.Equals(x.MonsterName, monsterName, StringComparison.OrdinalIgnoreCase));
            if (monster?.CanTame == true && !Character.LearnedBeasts.Contains(monster.Index) && Random.Next(100) < BeastmasterLearnChancePercent)
            {
                Character.LearnedBeasts.Add(monster.Index);
                Chat($"You have learned to summon the {monster.MonsterName}.");
            }
            Send(BeastmasterInfo());
        }

        private void Process(C.BeastmasterSummonPet p)
        {
            MonsterInfo monster = Globals.MonsterInfoList.Binding.FirstOrDefault(x => x.Index == p.MonsterIndex);
            if (Character.Class != MirClass.Beastmaster) Chat("Only Beast Masters can summon pets.");
            else if (monster == null || !Character.LearnedBeasts.Contains(monster.Index)) Chat("You have not learned that beast.");
            else Chat($"Your {monster.MonsterName} comes to your side.");
        }

        /// <summary>The character becomes an admin (operator command admin).</summary>
        public string Admin()
        {
            lock (this)
                Character.IsAdmin = true;
            Send(new S.AdminTools { CanUseAdminTools = true });
            return $"{Character.Name} may use the admin tools.";
        }

        private void Process(C.SetBeastmasterPortrait p)
        {
            if (!Character.IsAdmin)
            {
                Chat("Only an admin can set portraits.");
                return;
            }

            if (p.PortraitIndex > 0) Character.BeastPortraits[p.MonsterIndex] = p.PortraitIndex;
            else Character.BeastPortraits.Remove(p.MonsterIndex);
            Send(BeastmasterInfo());
        }

        /// <summary>A user item the character has, worn or in the inventory.</summary>
        private ClientUserItem FindUserItem(int index) =>
            Character.Equipment.Values.Concat(Character.Inventory).FirstOrDefault(x => x.Index == index);

        private S.WardrobeInfo WardrobeInfo() => new S.WardrobeInfo
        {
            Sets = Character.Wardrobe.Select(set => new S.ClientWardrobeSet
            {
                Slot = set.Key,
                Name = set.Value.Name,
                Items = set.Value.Items.Select(item => new S.ClientWardrobeItem { EquipmentSlot = (int)item.Key, ItemIndex = item.Value, Item = FindUserItem(item.Value) }).ToList(),
            }).ToList(),
        };

        private void Process(C.WardrobeRequestInfo p) => Send(WardrobeInfo());

        private void Process(C.WardrobeSave p)
        {
            string name = string.IsNullOrWhiteSpace(p.Name) ? $"Outfit {p.Slot + 1}" : p.Name.Trim();
            Character.Wardrobe[p.Slot] = (name, Character.Equipment.ToDictionary(x => x.Key, x => x.Value.Index));
            Chat($"{name} saved.");
            Send(WardrobeInfo());
        }

        /// <summary>Puts on the outfit's items that the character still has; what they replace goes to the inventory slot they leave.</summary>
        private void Process(C.WardrobeWear p)
        {
            if (!Character.Wardrobe.TryGetValue(p.Slot, out (string Name, Dictionary<EquipmentSlot, int> Items) set))
            {
                Chat("That outfit is empty.");
                return;
            }

            int missing = 0;
            foreach (KeyValuePair<EquipmentSlot, int> entry in set.Items)
            {
                ClientUserItem item = FindUserItem(entry.Value);
                if (item == null) missing++;
                if (item == null || !Character.Inventory.Contains(item)) continue;

                Character.Inventory.Remove(item);
                if (Character.Equipment.TryGetValue(entry.Key, out ClientUserItem worn))
                {
                    worn.Slot = item.Slot;
                    Character.Inventory.Add(worn);
                }
                Character.Equipment[entry.Key] = item;
            }
            Chat(missing == 0 ? $"You wear {set.Name}." : $"You wear {set.Name}; {missing} of its items are missing.");
            Send(InventoryInfo());
            Send(WardrobeInfo());
        }

        private void Process(C.WardrobeClear p)
        {
            Character.Wardrobe.Remove(p.Slot);
            Send(WardrobeInfo());
        }
    }
}

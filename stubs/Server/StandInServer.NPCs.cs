// Part of the stand-in game server (not the real one): the NPCs the character talks to (castle tax, class change,
// grand company and beast tribes, dice and higher-or-lower tables, guild territory) and dice duels with the other player.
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
        public const long TableStake = 1000;
        public const long GuildBuyCost = 6000000, GuildRentCost = 1000000, GuildUpgradeCost = 500000;
        /// <summary>Classes by the class change NPC's button ids.</summary>
        private static readonly MirClass[] ClassButtons = { MirClass.Warrior, MirClass.Wizard, MirClass.Taoist, MirClass.Assassin, MirClass.BlueMage, MirClass.Beastmaster };

        private string _npc;
        private DiceBetType? _diceBet;
        private int _diceTarget;
        private int _gamblingNumber = 5;
        private int _lastDuelId;
        private (int Id, int Bet)? _duel;

        private void Process(C.NPCCall p)
        {
            _npc = p.NPCName;
            if (_npc == "Gambling Master") Send(new S.GamblingInfo { CurrentNumber = _gamblingNumber, BetAmount = TableStake });
        }

        /// <summary>The chat commands the NPC windows send.</summary>
        private void Process(C.Chat p)
        {
            string[] words = (p.Text ?? string.Empty).Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string command = string.Join(" ", words.Take(2)).ToUpperInvariant();

            if (command.StartsWith("@CASTLETAX")) Send(CastleTaxInfo());
            else if (command.StartsWith("@WITHDRAWTAX")) WithdrawTax(words.Length > 1 ? words[1] : string.Empty);
            else if (command == "@DICE BET") BetDice(words.Length > 2 ? words[2] : string.Empty);
            else if (command == "@DICE ROLL") RollDice();
            else if (command == "@BET HIGHER" || command == "@BET LOWER") BetHigherLower(command == "@BET HIGHER");
        }

        private S.CastleTaxInfo CastleTaxInfo() => new S.CastleTaxInfo { CastleName = Character.CastleName, TaxAmount = Character.CastleTax };

        /// <summary>Moves tax to the character's gold: a number, or ALL; more than is held is refused.</summary>
        private void WithdrawTax(string amountText)
        {
            long amount = amountText.Equals("ALL", StringComparison.OrdinalIgnoreCase) ? Character.CastleTax : long.TryParse(amountText, out long value) ? value : 0;
            if (amount <= 0 || amount > Character.CastleTax)
                Chat($"The castle holds {Character.CastleTax:N0} gold of tax.");
            else
            {
                Character.CastleTax -= amount;
                Character.Gold += amount;
                SendBalances();
                Chat($"You withdraw {amount:N0} gold of tax.");
            }
            Send(CastleTaxInfo());
        }

        private S.DiceInfo DiceInfo(int[] dice, long win, string message) => new S.DiceInfo
        {
            Dice1 = dice[0], Dice2 = dice[1], Dice3 = dice[2], BetAmount = _diceBet == null ? 0 : TableStake, WinAmount = win,
            BetType = _diceBet ?? DiceBetType.SingleNumber, TargetNumber = _diceTarget, IsActive = _diceBet != null, Message = message,
        };

        /// <summary>Chooses the bet for the next roll; Single Number and Sum get a target drawn now.</summary>
        private void BetDice(string betType)
        {
            if (!Enum.TryParse(betType, true, out DiceBetType bet))
            {
                Send(DiceInfo(new int[3], 0, "There is no such bet."));
                return;
            }

            _diceBet = bet;
            _diceTarget = bet == DiceBetType.SingleNumber ? Random.Next(1, 7) : bet == DiceBetType.Sum ? Random.Next(3, 19) : 0;
            Send(DiceInfo(new int[3], 0, $"Your bet of {TableStake:N0} gold is on. Roll the dice!"));
        }

        /// <summary>
        /// What a bet pays on three dice, as a multiple of the stake (0: lost). Single Number: a die shows the target (2x).
        /// Sum: the sum is the target (10x). Doubles: two dice alike, not three (3x). Triples: all three alike (30x).
        /// Even / Odd: the sum (2x). High: sum 11-18 / Low: 3-10 (2x). Snake Eyes: two ones / Boxcars: two sixes (10x).
        /// Any Seven / Any Eleven: two of the dice add up to it (3x / 4x).
        /// </summary>
        public static int DicePayout(DiceBetType bet, int target, int[] dice)
        {
            int sum = dice.Sum(), most = dice.GroupBy(x => x).Max(g => g.Count());
            bool Pair(int total) => dice[0] + dice[1] == total || dice[0] + dice[2] == total || dice[1] + dice[2] == total;
            switch (bet)
            {
                case DiceBetType.SingleNumber: return dice.Contains(target) ? 2 : 0;
                case DiceBetType.Sum: return sum == target ? 10 : 0;
                case DiceBetType.Doubles: return most == 2 ? 3 : 0;
                case DiceBetType.Triples: return most == 3 ? 30 : 0;
                case DiceBetType.Even: return sum % 2 == 0 ? 2 : 0;
                case DiceBetType.Odd: return sum % 2 == 1 ? 2 : 0;
                case DiceBetType.High: return sum >= 11 ? 2 : 0;
                case DiceBetType.Low: return sum <= 10 ? 2 : 0;
                case DiceBetType.SnakeEyes: return dice.Count(x => x == 1) >= 2 ? 10 : 0;
                case DiceBetType.Boxcars: return dice.Count(x => x == 6) >= 2 ? 10 : 0;
                case DiceBetType.AnySeven: return Pair(7) ? 3 : 0;
                case DiceBetType.AnyEleven: return Pair(11) ? 4 : 0;
                default: return 0;
            }
        }

        /// <summary>Takes the stake, rolls three dice and pays the bet; the bet then ends.</summary>
        private void RollDice()
        {
            if (_diceBet == null)
            {
                Send(DiceInfo(new int[3], 0, "Choose a bet first."));
                return;
            }
            if (Character.Gold < TableStake)
            {
                Send(DiceInfo(new int[3], 0, $"The stake is {TableStake:N0} gold."));
                return;
            }

            int[] dice = { Random.Next(1, 7), Random.Next(1, 7), Random.Next(1, 7) };
            long win = TableStake * DicePayout(_diceBet.Value, _diceTarget, dice);
            Character.Gold += win - TableStake;
            SendBalances();
            S.DiceInfo info = DiceInfo(dice, win, win > 0 ? $"You win {win:N0} gold!" : "You lose your stake.");
            info.IsActive = false;
            _diceBet = null;
            Send(info);
        }

        /// <summary>Draws the next number (1-10): a right guess pays twice the stake; the same number loses.</summary>
        private void BetHigherLower(bool higher)
        {
            if (Character.Gold < TableStake)
            {
                Chat($"The stake is {TableStake:N0} gold.");
                return;
            }

            int next = Random.Next(1, 11);
            bool won = higher ? next > _gamblingNumber : next < _gamblingNumber;
            long win = won ? TableStake * 2 : 0;
            Character.Gold += win - TableStake;
            Chat($"{next} after {_gamblingNumber}: " + (won ? $"you win {win:N0} gold." : next == _gamblingNumber ? "the same number, the house wins." : "you lose."));
            _gamblingNumber = next;
            SendBalances();
            Send(new S.GamblingInfo { CurrentNumber = next, BetAmount = TableStake, WinAmount = win });
        }

        private void Process(C.NPCButton p)
        {
            if (_npc == "Class Change Master") ChangeClass(p.ButtonID);
            else if (_npc == "Guild Territory" || _npc == "Guild Panel") GuildAction(p.ButtonID, p.StringParam);
        }

        private void ChangeClass(int buttonId)
        {
            if (buttonId < 1 || buttonId > ClassButtons.Length) return;

            MirClass newClass = ClassButtons[buttonId - 1];
            if (newClass == Character.Class)
            {
                Chat($"You are a {newClass} already.");
                return;
            }
            Character.Class = newClass;
            Send(new S.ClassChanged { Class = newClass });
            Chat($"You are now a {newClass}. Your skills are reset.");
        }

        /// <summary>
        /// The guild territory NPC's buttons: 1 buy (30 days), 2 teleport, 3 rent or extend (7 days), 4 recall all, 5 recall a
        /// member, 6 upgrade, 7 quartermaster (level 3), 8 strategist (level 5); paid from the guild's funds.
        /// </summary>
        private void GuildAction(int buttonId, string member)
        {
            ClientGuildInfo guild = Character.Guild;
            bool held = guild.GuildTerritory != 0 && guild.GuildTerritoryExpiry > DateTime.Now;
            bool Pay(long cost)
            {
                if (guild.GuildFunds >= cost)
                {
                    guild.GuildFunds -= cost;
                    return true;
                }
                Chat($"The guild needs {cost:N0} in its funds; it has {guild.GuildFunds:N0}.");
                return false;
            }

            switch (buttonId)
            {
                case 1:
                    if (held) Chat("The guild holds a territory already.");
                    else if (Pay(GuildBuyCost))
                    {
                        guild.GuildTerritory = 1;
                        guild.GuildTerritoryLevel = 1;
                        guild.IsRental = false;
                        guild.GuildTerritoryExpiry = DateTime.Now.AddDays(30);
                        Chat("The guild buys the territory for 30 days.");
                    }
                    break;
                case 3:
                    if (Pay(GuildRentCost))
                    {
                        if (!held)
                        {
                            guild.GuildTerritory = 1;
                            guild.GuildTerritoryLevel = Math.Max(1, guild.GuildTerritoryLevel);
                            guild.IsRental = true;
                            guild.GuildTerritoryExpiry = DateTime.Now;
                        }
                        guild.GuildTerritoryExpiry = guild.GuildTerritoryExpiry.AddDays(7);
                        Chat("The guild's territory is rented 7 more days.");
                    }
                    break;
                case 6:
                    if (!held || guild.GuildTerritoryLevel >= 10) Chat("The territory cannot be upgraded.");
                    else if (Pay(GuildUpgradeCost))
                    {
                        guild.GuildTerritoryLevel++;
                        guild.GuildTerritoryExperience = 0;
                        Chat($"The territory is now level {guild.GuildTerritoryLevel}.");
                    }
                    break;
                case 2:
                    Chat(held ? "You are taken to the guild territory." : "The guild holds no territory.");
                    break;
                case 4:
                case 5:
                    Chat(!held ? "The guild holds no territory." : buttonId == 4 ? "The guild's members are recalled." : $"{member} is recalled.");
                    break;
                case 7:
                case 8:
                    int level = buttonId == 7 ? 3 : 5;
                    if (!held || guild.GuildTerritoryLevel < level) Chat($"That needs a territory of level {level}.");
                    else if (buttonId == 8) Chat("The strategist trains the guild.");
                    else if (GiveItem(Globals.ItemInfoList.Binding.First(x => x.Index == 2), 10)) Chat("The quartermaster hands you a supply package.");
                    break;
            }
            Send(new S.GuildInfo { Info = guild });
        }

        private S.CompanyInfo CompanyInfo() => new S.CompanyInfo { GrandCompany = Character.GrandCompany, CompanyRank = Character.CompanyRank, Company = Character.Company };

        private S.BeastTribeStatus BeastTribeStatus() => new S.BeastTribeStatus
        {
            Tribe = Character.Tribe, Rank = Character.TribeRank, Reputation = Character.TribeReputation, DailyLimit = 3,
        };

        private void Process(C.RequestCompanyRewards p) => Send(new S.CompanyRewards { Entries = Globals.CompanyRewardList.Binding });

        private void Process(C.RequestBeastTribeRewards p) => Send(new S.BeastTribeRewards { Entries = Globals.BeastTribeRewardList.Binding });

        private void Process(C.RequestBeastTribeStatus p) => Send(BeastTribeStatus());

        /// <summary>Joins a beast tribe, once.</summary>
        private void Process(C.SetBeastTribe p)
        {
            if (Character.Tribe != BeastTribe.None) Chat($"You are of the {Character.Tribe} tribe already.");
            else if (p.Tribe != BeastTribe.None)
            {
                Character.Tribe = p.Tribe;
                Character.TribeRank = BeastTribeRank.Neutral;
                Chat($"The {p.Tribe} tribe welcomes you.");
            }
            Send(BeastTribeStatus());
        }

        /// <summary>Pays seals for a reward the character's rank allows and gives its item.</summary>
        private void BuyReward(long cost, bool rankMet, int itemIndex, long count)
        {
            ItemInfo item = Globals.ItemInfoList.Binding.FirstOrDefault(x => x.Index == itemIndex);
            if (item == null) return;

            if (Character.Company < cost) Chat("Not enough company seals.");
            else if (!rankMet) Chat("Your rank is too low for that.");
            else if (GiveItem(item, count))
            {
                Character.Company -= cost;
                Chat($"You receive {count} x {item.ItemName}.");
            }
            else Chat("There is no room for that in the inventory.");
            Send(CompanyInfo());
            Send(BeastTribeStatus());
        }

        private void Process(C.CompanyRewardPurchase p)
        {
            CompanyRewardEntry entry = Globals.CompanyRewardList.Binding.FirstOrDefault(x => x.Index == p.Index);
            if (entry != null) BuyReward(entry.CostSeals, Character.CompanyRank >= entry.RequiredRank, entry.ItemIndex, entry.ItemCount);
        }

        private void Process(C.BeastTribeRewardPurchase p)
        {
            BeastTribeRewardEntry entry = Globals.BeastTribeRewardList.Binding.FirstOrDefault(x => x.Index == p.Index);
            if (entry != null) BuyReward(entry.CostSeals, Character.Tribe != BeastTribe.None && Character.TribeRank >= entry.RequiredRank, entry.ItemIndex, entry.ItemCount);
        }

        /// <summary>Only the other player takes a dice duel, and only for a bet the character can pay.</summary>
        private void Process(C.DiceDuelChallenge p)
        {
            if (!string.Equals(p.TargetName, OtherPlayerName, StringComparison.OrdinalIgnoreCase))
            {
                Chat($"There is no player named {p.TargetName}.");
                Send(new S.DiceDuelCancelled());
            }
            else if (p.BetAmount < 0 || p.BetAmount > Character.Gold)
            {
                Chat($"{OtherPlayerName} declines: you cannot cover that bet.");
                Send(new S.DiceDuelCancelled());
            }
            else
            {
                _duel = (++_lastDuelId, p.BetAmount);
                Send(new S.DiceDuelStart { DuelId = _lastDuelId, OpponentName = OtherPlayerName, BetAmount = p.BetAmount });
            }
        }

        /// <summary>Each side rolls two dice; the higher total takes the bet, a tie returns it.</summary>
        private void Process(C.DiceDuelRoll p)
        {
            if (_duel?.Id != p.DuelId) return;

            int bet = _duel.Value.Bet;
            _duel = null;
            int yours = Random.Next(1, 7) + Random.Next(1, 7), theirs = Random.Next(1, 7) + Random.Next(1, 7);
            int change = yours > theirs ? bet : yours < theirs ? -bet : 0;
            Character.Gold += change;
            SendBalances();
            Send(new S.DiceDuelResult
            {
                YourTotal = yours, TheirTotal = theirs, GoldChange = change, YouWon = yours > theirs,
                WinnerName = yours > theirs ? Character.Name : yours < theirs ? OtherPlayerName : string.Empty,
            });
        }
    }
}

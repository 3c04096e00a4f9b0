/*
 * Drives the client's NPC dialogs end to end against the test server that each GameSession hosts,
 * and is disposed when each test ends. Each test opens a dialog through its menu button, clicks
 * its buttons or enqueues raw client packets, then pumps the message loop until the server's reply
 * shows in labels or chat. It checks both what the dialog displays and the server-side character,
 * guild or gold state. ScriptedRandom replaces the server's randomness where dice or numbers
 * decide the outcome, so wins and losses can be predicted exactly.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.Scenes;
using Client.Scenes.Views;
using Library;
using Xunit;
using C = Library.Network.ClientPackets;

namespace Client.Tests
{
    public class NPCTests
    {
        /// <summary>
        /// Finds the one label in the control tree whose text begins with the given prefix; Single
        /// throws on zero or several matches, so each prefix used must be unique within the dialog.
        /// </summary>
        private static DXLabel Label(DXControl control, string start) => GameSession.All<DXLabel>(control).Single(l => l.Text.StartsWith(start));

        [Fact]
        public void CastleTaxIsWithdrawnIntoGoldButNotBeyondWhatIsHeld()
        {
            using (GameSession session = new GameSession())
            {
                NPCCastleTaxDialog tax = GameScene.Game.NPCCastleTaxBox;
                GameSession.Click(GameSession.MenuButton("Castle Tax"));
                // The tax figure arrives from the server after the dialog opens, so the test waits
                // for it rather than reading it right after the click.
                GameSession.PumpUntil(() => Label(tax, "Tax Collected").Text == "Tax Collected: 12,345 gold");
                Assert.Equal("Castle: Bichon Castle", Label(tax, "Castle:").Text);

                // Withdrawing 10,000 of the 12,345 held leaves 2,345 in the castle and moves the
                // 10,000 into the character's gold: 1,250,000 + 10,000 = 1,260,000.
                GameSession.Click(GameSession.Button(tax, "Withdraw 10,000 Gold"));
                GameSession.PumpUntil(() => Label(tax, "Tax Collected").Text == "Tax Collected: 2,345 gold");
                Assert.Equal(1260000, session.Server.Character.Gold);
                // With 2,345 left the 5,000 button must be disabled while 1,000 still fits.
                Assert.False(GameSession.Button(tax, "Withdraw 5,000 Gold").Enabled);
                Assert.True(GameSession.Button(tax, "Withdraw 1,000 Gold").Enabled);

                // Sending the chat command directly skips the disabled button, so the server's own
                // refusal message is what is checked here.
                CEnvir.Enqueue(new C.Chat { Text = "@WITHDRAWTAX 5000" });
                GameSession.PumpUntil(() => GameSession.Chat.Contains("The castle holds 2,345 gold of tax."));
                // The Withdraw All caption carries the current amount, so the button is looked up
                // by the 2,345 held; after emptying it reads 0 and is disabled.
                GameSession.Click(GameSession.Button(tax, "Withdraw All (2,345)"));
                GameSession.PumpUntil(() => Label(tax, "Tax Collected").Text == "Tax Collected: 0 gold");
                Assert.False(GameSession.Button(tax, "Withdraw All (0)").Enabled);
            }
        }

        [Fact]
        public void TheClassChangeMasterChangesTheClass()
        {
            using (new GameSession())
            {
                NPCClassChangeDialog change = GameScene.Game.NPCClassChangeBox;
                GameSession.Click(GameSession.MenuButton("Class Change Master"));
                // The current class label is filled on opening, and the button for the class
                // already held is disabled.
                Assert.Equal("Current Class: Beastmaster", Label(change, "Current Class").Text);
                Assert.False(GameSession.Button(change, "Change to BeastMaster").Enabled);

                // After the change the Wizard button becomes the disabled one and the Beastmaster
                // button is enabled again.
                GameSession.Click(GameSession.Button(change, "Change to Wizard"));
                GameSession.PumpUntil(() => Label(change, "Current Class").Text == "Current Class: Wizard");
                Assert.Equal(MirClass.Wizard, GameScene.Game.User.Class);
                Assert.False(GameSession.Button(change, "Change to Wizard").Enabled);
                Assert.True(GameSession.Button(change, "Change to BeastMaster").Enabled);
            }
        }

        [Fact]
        public void TheGrandCompanySellsRewardsForSealsByRankAndATribeIsJoinedOnce()
        {
            using (GameSession session = new GameSession())
            {
                NPCCompanyDialog company = GameScene.Game.NPCCompanyBox;
                // Waits for the 5,000 seals to reach the client before opening, so the info page
                // shows the right count.
                GameSession.PumpUntil(() => GameScene.Game.User.Company == 5000);
                GameSession.Click(GameSession.MenuButton("Grand Company"));
                List<string> info = GameSession.Texts(company);
                Assert.Contains("Order of the Flame", info);
                Assert.Contains("Rank: 3", info);
                Assert.Contains("Company Seals: 5,000", info);

                GameSession.Click(GameSession.Button(company, "Rewards"));
                // The reward list is filled by a server reply; four Buy buttons mean it has
                // arrived.
                GameSession.PumpUntil(() => GameSession.All<DXButton>(company).Count(b => b.Label.Text == "Buy") == 4);
                List<DXButton> buy = GameSession.All<DXButton>(company).Where(b => b.Label.Text == "Buy").ToList();
                // The third reward costs 500 seals: 5,000 - 500 = 4,500 on the server once the
                // Ruby Gem lands.
                GameSession.Click(buy[2]);
                GameSession.PumpUntil(() => GameSession.Held("Ruby Gem") == 1);
                Assert.Equal(4500, session.Server.Character.Company);
                // The fourth reward must not put Phoenix Wings in the bag; this is checked right
                // after the click without pumping.
                GameSession.Click(buy[3]);
                Assert.Equal(0, GameSession.Held("Phoenix Wings"));

                GameSession.Click(GameSession.Button(company, "Info"));
                // Returns to the Info page and waits until the seal count there reflects the
                // purchase.
                GameSession.PumpUntil(() => GameSession.Texts(company).Contains("Company Seals: 4,500"));
                // Joining a tribe reveals the tribe reward tab and hides the other join buttons.
                GameSession.Click(GameSession.Button(company, "Join Aurean"));
                GameSession.PumpUntil(() => GameSession.Button(company, "BT Rewards").Visible);
                Assert.Equal(BeastTribe.Aurean, session.Server.Character.Tribe);
                Assert.False(GameSession.Button(company, "Join Curaic").Visible);

                // Waits until the tab is laid out inside the dialog, because the next click goes
                // through CEnvir.MouseClick and is hit-tested at screen coordinates.
                GameSession.PumpUntil(() => GameSession.Button(company, "BT Rewards").DisplayArea.Right <= company.DisplayArea.Right);
                Rectangle tab = GameSession.Button(company, "BT Rewards").DisplayArea;
                // Clicks the centre of the tab: X + Width / 2 and Y + Height / 2.
                CEnvir.MouseClick(new MouseEventArgs(MouseButtons.Left, 1, tab.X + tab.Width / 2, tab.Y + tab.Height / 2, 0));
                // Only visible Buy buttons count, since the earlier reward page's buttons may
                // still exist hidden.
                GameSession.PumpUntil(() => GameSession.All<DXButton>(company).Count(b => b.Label.Text == "Buy" && b.IsVisible) == 3);
                long potions = GameSession.Held("Mana Potion");
                GameSession.Click(GameSession.All<DXButton>(company).First(b => b.Label.Text == "Buy" && b.IsVisible));
                // The first tribe reward gives ten Mana Potions for 80 seals: 4,500 - 80 = 4,420.
                GameSession.PumpUntil(() => GameSession.Held("Mana Potion") == potions + 10);
                Assert.Equal(4420, session.Server.Character.Company);

                // A tribe is set once; asking for another through a raw packet gets the refusal
                // message.
                CEnvir.Enqueue(new C.SetBeastTribe { Tribe = BeastTribe.Wood });
                GameSession.PumpUntil(() => GameSession.Chat.Contains("You are of the Aurean tribe already."));
            }
        }

        /// <summary>
        /// Gives the payout multiplier, in stakes, that a bet should earn for a given target and
        /// three dice; 0 means the stake is lost. most is the largest count of any one face, and
        /// pair tests whether any two of the three dice add to the total.
        /// </summary>
        private static int Payout(string bet, int target, int[] dice)
        {
            int sum = dice.Sum(), most = dice.GroupBy(x => x).Max(g => g.Count());
            bool pair(int total) => dice[0] + dice[1] == total || dice[0] + dice[2] == total || dice[1] + dice[2] == total;
            switch (bet)
            {
                case "Single #": return dice.Contains(target) ? 2 : 0;
                case "Sum": return sum == target ? 10 : 0;
                // Doubles needs exactly two alike, so 3,3,3 gives most = 3 and pays 0 here.
                case "Doubles": return most == 2 ? 3 : 0;
                case "Triples": return most == 3 ? 30 : 0;
                case "Even": return sum % 2 == 0 ? 2 : 0;
                case "Odd": return sum % 2 == 1 ? 2 : 0;
                // High and Low split at 10: 5,5,1 sums to 11 and wins High, while 4,5,1 sums to 10
                // and wins Low.
                case "High": return sum >= 11 ? 2 : 0;
                case "Low": return sum <= 10 ? 2 : 0;
                case "Snake Eyes": return dice.Count(x => x == 1) >= 2 ? 10 : 0;
                case "Boxcars": return dice.Count(x => x == 6) >= 2 ? 10 : 0;
                case "Any Seven": return pair(7) ? 3 : 0;
                // Every other bet name, here Any Eleven, pays 4 when two dice sum to 11: 1,5,6
                // wins via 5+6, while 5,5,5 has only pairs of 10.
                default: return pair(11) ? 4 : 0;
            }
        }

        [Fact]
        public void EachDiceBetIsSettledByItsRuleAndARollNeedsABet()
        {
            using (GameSession session = new GameSession())
            {
                NPCDiceRollingDialog table = GameScene.Game.NPCDiceRollingBox;
                GameSession.Click(GameSession.MenuButton("Dice Rolling Master"));
                // Rolling before choosing a bet only returns the prompt.
                GameSession.Click(GameSession.Button(table, "ROLL THE DICE!"));
                GameSession.PumpUntil(() => GameSession.Texts(table).Contains("Choose a bet first."));

                // Each roll: a target (Single # and Sum), then the three dice; a win, a loss or two for each bet.
                var rolls = new (string Bet, int Target, int[] Dice)[]
                {
                    ("Single #", 4, new[] { 1, 4, 6 }), ("Single #", 2, new[] { 1, 4, 6 }), ("Sum", 9, new[] { 2, 3, 4 }), ("Sum", 10, new[] { 2, 3, 4 }),
                    ("Doubles", 0, new[] { 3, 3, 5 }), ("Doubles", 0, new[] { 3, 3, 3 }), ("Triples", 0, new[] { 2, 2, 2 }), ("Triples", 0, new[] { 2, 2, 5 }),
                    ("Even", 0, new[] { 1, 2, 3 }), ("Odd", 0, new[] { 1, 2, 3 }), ("High", 0, new[] { 5, 5, 1 }), ("High", 0, new[] { 4, 5, 1 }),
                    ("Low", 0, new[] { 4, 5, 1 }), ("Snake Eyes", 0, new[] { 1, 1, 6 }), ("Boxcars", 0, new[] { 6, 1, 6 }), ("Boxcars", 0, new[] { 6, 5, 5 }),
                    ("Any Seven", 0, new[] { 1, 5, 6 }), ("Any Seven", 0, new[] { 1, 1, 1 }), ("Any Eleven", 0, new[] { 1, 5, 6 }), ("Any Eleven", 0, new[] { 5, 5, 5 }),
                };
                // The script supplies a target first for bets that carry one, then the three dice;
                // ("Sum", 9, {2,3,4}) feeds 9, 2, 3, 4 and a 0 target feeds nothing.
                session.Server.Random = new ScriptedRandom(rolls.SelectMany(r => (r.Target > 0 ? new[] { r.Target } : new int[0]).Concat(r.Dice)).ToArray());

                long gold = session.Server.Character.Gold;
                foreach ((string bet, int target, int[] dice) in rolls)
                {
                    GameSession.Click(GameSession.Button(table, bet));
                    // Waits until the chosen bet is shown before rolling; the bet menu reappearing
                    // means the roll has been settled.
                    GameSession.PumpUntil(() => GameSession.Texts(table).Any(t => t.StartsWith("Current Bet")));
                    GameSession.Click(GameSession.Button(table, "ROLL THE DICE!"));
                    GameSession.PumpUntil(() => GameSession.Texts(table).Contains("Select your bet type:"));
                    Assert.Equal($"Dice 1: {dice[0]}", Label(table, "Dice 1").Text);
                    Assert.Equal($"Dice 3: {dice[2]}", Label(table, "Dice 3").Text);
                    // Each roll stakes 1,000, so the win is 1,000 times the multiplier and the net
                    // change is win - 1,000; Sum 9 on 2,3,4 gives +9,000.
                    long win = 1000L * Payout(bet, target, dice);
                    Assert.Equal($"Win Amount: {win:N0} gold", Label(table, "Win Amount").Text);
                    gold += win - 1000;
                }
                // The running expected total must match the server's gold after all twenty rolls.
                Assert.Equal(gold, session.Server.Character.Gold);
            }
        }

        [Fact]
        public void HigherOrLowerPaysARightGuessAndLosesOnTheSameNumber()
        {
            using (GameSession session = new GameSession())
            {
                NPCGamblingDialog table = GameScene.Game.NPCGamblingBox;
                GameSession.Click(GameSession.MenuButton("Gambling Master"));
                // The first number shown is 5; the scripted draws that follow are 5, 8, 3, 9.
                GameSession.PumpUntil(() => Label(table, "Current Number").Text == "Current Number: 5");
                session.Server.Random = new ScriptedRandom(5, 8, 3, 9);

                GameSession.Click(GameSession.Button(table, "Higher"));
                // A draw of 5 after 5 loses whichever way was guessed.
                GameSession.PumpUntil(() => GameSession.Chat.Contains("5 after 5: the same number, the house wins."));
                Assert.Equal("Win Amount: 0 gold", Label(table, "Win Amount").Text);
                GameSession.Click(GameSession.Button(table, "Higher"));
                GameSession.PumpUntil(() => Label(table, "Current Number").Text == "Current Number: 8");
                // 8 after 5 guessed Higher pays 2,000 on a 1,000 stake; 3 after 8 guessed Lower
                // wins the same, and 9 after 3 guessed Lower loses.
                Assert.Equal("Win Amount: 2,000 gold", Label(table, "Win Amount").Text);
                GameSession.Click(GameSession.Button(table, "Lower"));
                GameSession.PumpUntil(() => Label(table, "Current Number").Text == "Current Number: 3");
                GameSession.Click(GameSession.Button(table, "Lower"));
                GameSession.PumpUntil(() => Label(table, "Current Number").Text == "Current Number: 9");
                Assert.Equal("Win Amount: 0 gold", Label(table, "Win Amount").Text);
                // Starting gold 1,250,000 plus the net of each round: lose 1,000, win 1,000, win
                // 1,000, lose 1,000.
                Assert.Equal(1250000 - 1000 + 1000 + 1000 - 1000, session.Server.Character.Gold);
            }
        }

        [Fact]
        public void TheGuildTerritoryIsBoughtAndUpgradedFromTheGuildFundsUntilTheyRunShort()
        {
            using (GameSession session = new GameSession())
            {
                NPCGuildTerritoryDialog territory = GameScene.Game.NPCGuildTerritoryBox;
                // The guild info must reach the client before the territory dialog can show the
                // funds.
                GameSession.PumpUntil(() => GameScene.Game.GuildBox.GuildInfo != null);
                GameSession.Click(GameSession.MenuButton("Guild Territory"));
                Assert.Equal("Guild Funds: 8,000,000", Label(territory, "Guild Funds").Text);
                // Teleport stays disabled until the guild holds a territory.
                Assert.False(GameSession.Button(territory, "Teleport").Enabled);

                // Buying takes 6,000,000 of the 8,000,000 funds; once owned, Buy is disabled and
                // Teleport enabled.
                GameSession.Click(GameSession.Button(territory, "Buy (30d)"));
                GameSession.PumpUntil(() => Label(territory, "Guild Funds").Text == "Guild Funds: 2,000,000");
                Assert.True(GameSession.Button(territory, "Teleport").Enabled);
                Assert.False(GameSession.Button(territory, "Buy (30d)").Enabled);

                // Four upgrades raise the level from 1 to 5 and use up the remaining 2,000,000.
                for (int level = 2; level <= 5; level++)
                {
                    GameSession.Click(GameSession.Button(territory, "Upgrade"));
                    GameSession.PumpUntil(() => GameScene.Game.GuildBox.GuildInfo.GuildTerritoryLevel == level);
                }
                Assert.Equal(0, session.Server.Character.Guild.GuildFunds);
                // With no funds left renting is disabled, while the Strategist service is still
                // offered.
                Assert.False(GameSession.Button(territory, "Rent (7d)").Enabled);
                Assert.True(GameSession.Button(territory, "Strategist").Enabled);

                GameSession.Click(GameSession.Button(territory, "Quartermaster"));
                GameSession.PumpUntil(() => GameSession.Chat.Contains("The quartermaster hands you a supply package."));
                // A raw button packet with ID 3 is refused for lack of funds, and the level stays
                // 5.
                CEnvir.Enqueue(new C.NPCButton { ButtonID = 3 });
                GameSession.PumpUntil(() => GameSession.Chat.Contains("The guild needs 1,000,000 in its funds; it has 0."));
                Assert.Equal(5, session.Server.Character.Guild.GuildTerritoryLevel);
            }
        }

        [Fact]
        public void TheGuildPanelRentsAndRecallsAnOnlineMember()
        {
            using (new GameSession())
            {
                NPCGuildPanelDialog panel = GameScene.Game.NPCGuildPanelBox;
                GameSession.PumpUntil(() => GameScene.Game.GuildBox.GuildInfo != null);
                GameSession.Click(GameSession.MenuButton("Guild Panel"));
                // Recall is disabled until the guild pays for the rest period.
                Assert.False(GameSession.Button(panel, "Recall Member").Enabled);

                GameSession.Click(GameSession.Button(panel, "Rest 7d (1M)"));
                GameSession.PumpUntil(() => GameSession.Button(panel, "Recall Member").Enabled);
                // The member combo box lists the online members in order; selecting the second one
                // names who is recalled.
                DXComboBox members = GameSession.All<DXComboBox>(panel).Single();
                Assert.Equal(new object[] { "Rowan", "Mira" }, members.ListBox.Controls.OfType<DXListBoxItem>().Select(x => x.Item));
                members.SelectedItem = "Mira";
                GameSession.Click(GameSession.Button(panel, "Recall Member"));
                GameSession.PumpUntil(() => GameSession.Chat.Contains("Mira is recalled."));
            }
        }

        [Fact]
        public void ADiceDuelWithTheOtherPlayerIsRolledAndAnUnknownNameIsCancelled()
        {
            using (GameSession session = new GameSession())
            {
                DiceDuelDialog duel = GameScene.Game.DiceDuelBox;
                GameSession.Click(GameSession.MenuButton("Dice Duel"));
                // The name field is the first text box not inside a number box, since the bet
                // number box carries its own text box.
                GameSession.All<DXTextBox>(duel).First(t => !(t.Parent is DXNumberBox)).TextBox.Text = "Nobody";
                GameSession.Click(GameSession.Button(duel, "Challenge"));
                GameSession.PumpUntil(() => GameSession.Chat.Contains("There is no player named Nobody."));
                // An unknown name cancels the challenge, so the roll panel stays hidden.
                Assert.False(GameSession.Button(duel, "Roll!").Parent.Visible);

                GameSession.All<DXTextBox>(duel).First(t => !(t.Parent is DXNumberBox)).TextBox.Text = "Mira";
                GameSession.All<DXNumberBox>(duel).Single().Value = 300;
                GameSession.Click(GameSession.Button(duel, "Challenge"));
                GameSession.PumpUntil(() => GameSession.Button(duel, "Roll!").Parent.Visible);
                Assert.Equal("Dice Duel vs Mira\nBet: 300 gold", Label(duel, "Dice Duel vs").Text);

                // The scripted dice give 6+5 = 11 for the player and 2+3 = 5 for the opponent, so
                // the 300 bet is won: 1,250,000 + 300 = 1,250,300.
                session.Server.Random = new ScriptedRandom(6, 5, 2, 3);
                GameSession.Click(GameSession.Button(duel, "Roll!"));
                GameSession.PumpUntil(() => GameSession.Chat.Contains("You rolled 11, they rolled 5. You win! +300 gold"));
                Assert.Equal(1250300, session.Server.Character.Gold);
                // The roll panel hides again once the duel is settled.
                Assert.False(GameSession.Button(duel, "Roll!").Parent.Visible);
            }
        }
    }
}

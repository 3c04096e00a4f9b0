using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Client.Controls;
using Client.Envir;
using Client.Scenes;
using Client.Scenes.Views;
using Library;
using Library.SystemModels;
using Xunit;
using C = Library.Network.ClientPackets;

namespace Client.Tests
{
    public class CompanionTests
    {
        /// <summary>
        /// Finds the one list row whose label starts with the given text; Single fails the test if
        /// none or several match.
        /// </summary>
        private static DXListBoxItem Row(DXListBox list, string start) => list.Controls.OfType<DXListBoxItem>().Single(x => x.Label.Text.StartsWith(start));


        [Fact]
        public void ADispatchGoesOutForItsTimeAndIsClaimedOnlyOnceBack()
        {
            using (GameSession session = new GameSession())
            {
                CompanionDispatchDialog dispatch = GameScene.Game.CompanionDispatchBox;
                GameSession.Click(GameSession.MenuButton("Companion Dispatch"));
                // Waits for all four companion rows before clicking one.
                GameSession.PumpUntil(() => dispatch.CompanionList.Controls.Count == 4);

                // The "[ ]" prefix marks an unselected companion; after the click the second row
                // reads "[x] Pepper".
                GameSession.Click(Row(dispatch.CompanionList, "[ ] Pepper"));
                GameSession.Click(Row(dispatch.MapList, "Meadow Run"));
                Assert.StartsWith("[x] Pepper", dispatch.CompanionList.Controls.OfType<DXListBoxItem>().ElementAt(1).Label.Text);
                Assert.StartsWith("Meadow Run\nA quiet run through the meadows.\n\nTime: 08:00", dispatch.DetailLabel.Text);

                GameSession.Click(dispatch.StartButton);
                GameSession.PumpUntil(() => dispatch.StatusLabel.Text == "Out: Meadow Run");
                // The detail's "Time: 08:00" matches the eight minutes between the server's
                // dispatch start and return times.
                Assert.Equal(TimeSpan.FromMinutes(8), session.Server.Character.DispatchReturn - session.Server.Character.DispatchStart);
                Assert.False(dispatch.ClaimButton.Enabled);
                Assert.False(dispatch.StartButton.Enabled);

                // The claim button is disabled, so the packet is sent directly to check that the
                // server itself refuses an early claim.
                CEnvir.Enqueue(new C.CompanionDispatchClaim());
                GameSession.PumpUntil(() => GameSession.Chat.Contains("Your companions are not back yet."));

                long gold = session.Server.Character.Gold;
                session.Server.Character.DispatchReturn = DateTime.Now.AddSeconds(-1);
                GameSession.PumpUntil(() => dispatch.ClaimButton.Enabled);
                GameSession.Click(dispatch.ClaimButton);
                GameSession.PumpUntil(() => dispatch.StatusLabel.Text == "Idle");
                // Claiming adds exactly the server's DispatchGold to the client's gold, and one
                // claim leaves dispatch level 1 at 90 of 100 XP.
                Assert.Equal(gold + session.Server.Character.DispatchGold, GameScene.Game.User.Gold);
                Assert.Equal("Dispatch Level 1", dispatch.LevelLabel.Text);
                Assert.Equal("90 / 100 XP", dispatch.ExperienceLabel.Text);
            }
        }

        [Fact]
        public void ATonicUsedFromTheInventoryRaisesTheChosenCompanionsStat()
        {
            using (new GameSession())
            {
                // Waits for three tonics in the inventory, the count the later assertion expects
                // to drop to two.
                GameSession.PumpUntil(() => GameSession.Held("Speed Tonic") == 3);
                GameSession.Click(GameSession.MenuButton("Inventory"));
                // Clicking cell 3 opens the companion picker, while cell 0 below does not; the
                // picker shows one "  Lv" label per companion, four here.
                GameSession.Click(GameScene.Game.InventoryBox.Grid.Grid[3]);
                CompanionStatPotSelectDialog select = GameScene.Game.CompanionStatPotSelectBox;
                Assert.True(select.Visible);
                Assert.Equal(4, GameSession.All<DXLabel>(select).Count(l => l.Text.Contains("  Lv")));

                GameSession.Click(GameSession.All<DXLabel>(select).Single(l => l.Text.StartsWith("Pepper")));
                Assert.False(select.Visible);
                // One use raises Pepper's dispatch speed to 11 and spends one tonic.
                GameSession.PumpUntil(() => GameScene.Game.NPCCompanionStorageBox.Companions.Single(x => x.Name == "Pepper").DispatchSpeed == 11);
                Assert.Equal(2, GameSession.Held("Speed Tonic"));

                GameSession.Click(GameScene.Game.InventoryBox.Grid.Grid[0]);
                Assert.False(select.Visible);

                // A null companion in the list still gets its own row, and SetLinkAndShow accepts
                // a null link, giving five rows.
                GameScene.Game.NPCCompanionStorageBox.Companions.Add(null);
                select.SetLinkAndShow(null);
                Assert.Equal(5, GameSession.All<DXLabel>(select).Count(l => l.Text.Contains("  Lv")));
            }
        }

        [Fact]
        public void TheBattleStatsShowTheActiveCompanionsFirstBucketsAndPots()
        {
            using (new GameSession())
            {
                GameSession.PumpUntil(() => GameScene.Game.Companion != null);
                GameSession.Click(GameSession.MenuButton("Companion Battle Stats"));
                List<string> texts = GameSession.Texts(GameScene.Game.CompanionStatsBox);
                // The texts from "HP:" on must match in this order; ranges read min-max, and "—"
                // stands for MC, SC and MR, which show no value.
                Assert.Equal(new[] { "HP:", "100", "MP:", "40", "DC:", "3-8", "MC:", "—", "SC:", "—", "AC:", "2-5", "MR:", "—" }, texts.Skip(texts.IndexOf("HP:")));

                GameScene.Game.Companion.PotStats[Stat.HP] = 25;
                // Pot stats add to the base: 100 HP plus 25 shows 125 once RefreshStats runs.
                GameScene.Game.CompanionStatsBox.RefreshStats();
                Assert.Contains("125", GameSession.Texts(GameScene.Game.CompanionStatsBox));
            }
        }

        [Fact]
        public void APetBattleTakesTwoOrThreePetsTheFourthReplacingTheOldestAndRunsToItsEnd()
        {
            using (GameSession session = new GameSession())
            {
                PetBattleTeamSelectDialog select = GameScene.Game.PetBattleTeamSelectBox;
                GameSession.PumpUntil(() => GameScene.Game.NPCCompanionStorageBox.Companions.Count == 4);
                session.Server.PetBattle();
                GameSession.PumpUntil(() => select.Visible);
                DXLabel Pet(string name) => GameSession.All<DXLabel>(select).Single(l => l.Text.StartsWith(name));
                DXButton confirm = GameSession.Button(select, "Confirm");

                GameSession.Click(Pet("Biscuit"));
                // One pet is too few to confirm; a second pet enables the button.
                Assert.False(confirm.Enabled);
                GameSession.Click(Pet("Pepper"));
                Assert.True(confirm.Enabled);
                GameSession.Click(Pet("Hazel"));
                // A fourth pick drops the oldest, Biscuit, leaving three pets highlighted in light
                // green in the order they were picked.
                GameSession.Click(Pet("Clover"));
                Assert.Equal(new[] { "Pepper", "Hazel", "Clover" }, GameSession.All<DXLabel>(select).Where(l => l.ForeColour == System.Drawing.Color.LightGreen).Select(l => l.Text.Split(' ')[0]));

                GameSession.Click(confirm);
                PetBattleDialog battle = GameScene.Game.PetBattleBox;
                GameSession.PumpUntil(() => battle.Visible && battle.InputEnabled);
                Assert.Equal(new[] { "Pepper", "Hazel", "Clover" }, battle.YourTeam.Select(x => x.Name));
                Assert.Contains("Fox", GameSession.Texts(battle));

                // Switches the active pet to Hazel, second in the team, so index 1.
                GameSession.Click(GameSession.Button(battle, "Hazel"));
                GameSession.PumpUntil(() => battle.InputEnabled);
                Assert.Equal(1, battle.ActivePetA);
                Assert.Equal(new[] { 80, 143, 60 }, battle.YourTeam.Select(x => x.CurrentHP));

                // Pounces until the battle id is cleared or a line about the pet battle's end
                // appears; each round waits for input to return or for that line.
                while (battle.BattleId != 0 && !GameSession.Texts(battle).Any(t => t.Contains("pet battle")))
                {
                    GameSession.Click(GameSession.Button(battle, "Pounce"));
                    GameSession.PumpUntil(() => battle.InputEnabled || GameSession.Texts(battle).Any(t => t.Contains("pet battle")));
                }
                Assert.Contains(GameSession.Texts(battle), t => t.EndsWith("You win the pet battle!"));
                // A win leaves every opposing pet at 0 HP.
                Assert.All(battle.TheirTeam, pet => Assert.Equal(0, pet.CurrentHP));
            }
        }

        [Fact]
        public void AHeroCostsAMillionGoldAndIsSummonedDespawnedAndReleased()
        {
            using (GameSession session = new GameSession())
            {
                HeroManagementDialog hero = GameScene.Game.HeroManagementBox;
                GameSession.Click(GameSession.MenuButton("Hero"));
                // The client shows 1,250,000 gold, above the 1,000,000 the server charges for a
                // hero, and Support1 starts enabled.
                GameSession.PumpUntil(() => hero.GoldLabel.Text == "Gold: 1,250,000");
                Assert.Equal("No Hero", hero.HeroStatusLabel.Text);
                Assert.True(hero.Support1Button.Enabled);

                CultureInfo culture = CultureInfo.CurrentCulture;
                // The gold label follows the current culture, so German grouping uses dots. The
                // old culture is restored in finally so the later labels read with commas again,
                // as the following assertions expect.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                try
                {
                    hero.UpdateHeroInfo(session.Server.Character.Gold, false, MirClass.Warrior, false);
                }
                finally
                {
                    CultureInfo.CurrentCulture = culture;
                }
                Assert.Equal("Gold: 1.250.000", hero.GoldLabel.Text);
                Assert.True(hero.Support1Button.Enabled);
                Assert.False(hero.SummonButton.Enabled);

                GameSession.Click(hero.Support1Button);
                GameSession.PumpUntil(() => hero.HeroStatusLabel.Text == "Hero: Warrior (Not Summoned)");
                // Creating a Warrior hero takes 1,000,000 gold and leaves the hero unsummoned.
                Assert.Equal("Gold: 250,000", hero.GoldLabel.Text);
                Assert.False(hero.Support2Button.Enabled);

                GameSession.Click(hero.SummonButton);
                GameSession.PumpUntil(() => hero.HeroStatusLabel.Text == "Hero: Warrior (Summoned)");
                Assert.True(hero.DespawnButton.Enabled);
                GameSession.Click(hero.DespawnButton);
                GameSession.PumpUntil(() => hero.HeroStatusLabel.Text == "Hero: Warrior (Not Summoned)");

                GameSession.Click(hero.ReleaseButton);
                // Release asks for confirmation in a message box, and exactly one such box must be
                // open.
                GameSession.Click(GameScene.Game.Controls.OfType<DXMessageBox>().Single().YesButton);
                GameSession.PumpUntil(() => hero.HeroStatusLabel.Text == "No Hero");
                // Support1 stays off after release, so the Wizard request below is sent as a
                // packet. It checks that the server refuses too, with 250,000 gold left against
                // the 1,000,000 price.
                Assert.False(hero.Support1Button.Enabled);

                CEnvir.Enqueue(new C.HeroManagement { Action = HeroManagementAction.Create, Class = MirClass.Wizard });
                GameSession.PumpUntil(() => GameSession.Chat.Contains("A hero costs 1,000,000 gold."));
                Assert.False(session.Server.Character.HasHero);
            }
        }

        [Fact]
        public void TheBeastmasterSeesItsBeastsAndSpawnsALearnedOne()
        {
            using (new GameSession())
            {
                BeastmasterPetDialog beasts = GameScene.Game.BeastmasterPetBox;
                GameSession.PumpUntil(() => GameScene.Game.BeastmasterProgress.Count == 4);
                GameSession.Click(GameSession.MenuButton("Beastmaster"));
                List<string> texts = GameSession.Texts(beasts);
                // Texts of two letters or fewer, the Spawn captions and the title are dropped,
                // leaving a name and status pair for each beast.
                Assert.Equal(new[] { "Deer", "Learned  |  Kills: 12", "Hen", "Unlearned  |  Kills: 3", "Oma Warrior", "Learned  |  Kills: 50" }, texts.Where(t => t.Length > 2 && t != "Spawn" && t != "BeastMaster"));

                List<DXButton> spawn = GameSession.All<DXButton>(beasts).Where(b => b.Label.Text == "Spawn" && b.Parent.Visible).ToList();
                // Only learned beasts can be spawned: Deer and Oma Warrior are enabled, Hen is
                // not.
                Assert.Equal(new[] { true, false, true }, spawn.Select(b => b.Enabled));
                GameSession.Click(spawn[0]);
                GameSession.PumpUntil(() => GameSession.Chat.Contains("Your Deer comes to your side."));
            }
        }

        [Fact]
        public void APortraitIsSetOnlyByAnAdminAndBringsItsBeastIntoTheBook()
        {
            using (GameSession session = new GameSession())
            {
                BeastmasterPortraitAdminDialog admin = GameScene.Game.BeastmasterPortraitAdminBox;
                GameSession.PumpUntil(() => GameScene.Game.BeastmasterProgress.Count == 4);
                GameSession.Click(GameSession.MenuButton("Beast Portraits"));
                MonsterInfo sheep = Globals.MonsterInfoList.Binding.Single(x => x.MonsterName == "Sheep");
                GameSession.All<DXComboBox>(admin).Single().SelectedItem = sheep;
                GameSession.All<DXNumberBox>(admin).Single().Value = 7;

                GameSession.Click(GameSession.Button(admin, "Apply"));
                // Twenty pumps with a condition already true give the refused request time to come
                // back before the server's portraits are checked.
                for (int i = 0; i < 20; i++) GameSession.PumpUntil(() => true);
                Assert.Empty(session.Server.Character.BeastPortraits);

                // Admin is what the operator's admin command calls; once the client can use admin
                // tools, the same Apply goes through.
                session.Server.Admin();
                GameSession.PumpUntil(() => GameScene.Game.User.CanUseAdminTools);
                GameSession.Click(GameSession.Button(admin, "Apply"));
                GameSession.PumpUntil(() => GameScene.Game.GetBeastmasterPortraitIndex(sheep) == 7);

                GameSession.Click(GameSession.MenuButton("Beastmaster"));
                // Setting a portrait brings Sheep into the beast book.
                Assert.Contains("Sheep", GameSession.Texts(GameScene.Game.BeastmasterPetBox));
            }
        }

        [Fact]
        public void AnOutfitIsSavedFromWhatIsWornAndWornFromTheInventory()
        {
            using (GameSession session = new GameSession())
            {
                WardrobeDialog wardrobe = GameScene.Game.WardrobeBox;
                GameSession.Click(GameSession.MenuButton("Wardrobe"));
                // Starts with nothing shown as the weapon and one Leather Armour in the inventory.
                GameSession.PumpUntil(() => wardrobe.SlotLabels[0].Text == "Weapon: Empty" && GameSession.Held("Leather Armour") == 1);

                wardrobe.NameBox.TextBox.Text = "Hunting";
                GameSession.Click(wardrobe.SaveButton);
                // Saving fills the slot labels from what is worn: Iron Sword and Silver Ring.
                GameSession.PumpUntil(() => wardrobe.SlotLabels[0].Text == "Weapon: Iron Sword");
                Assert.Equal("Ring L: Silver Ring", wardrobe.SlotLabels[5].Text);
                Assert.Equal("Hunting", wardrobe.NameBox.TextBox.Text);

                GameSession.Click(wardrobe.OutfitButtons[1]);
                // The second outfit lists the armour held in the inventory and a necklace that is
                // missing.
                Assert.Equal(new[] { "Weapon: Empty", "Armour: Leather Armour", "Necklace: Missing" }, wardrobe.SlotLabels.Take(3).Select(l => l.Text));
                GameSession.Click(wardrobe.WearButton);
                GameSession.PumpUntil(() => GameSession.Held("Leather Armour") == 0);
                Assert.Contains("You wear Traveller; 1 of its items are missing.", GameSession.Chat);
                // Wearing moves the Leather Armour from the inventory to the server's armour slot,
                // and the chat reports the one missing item.
                Assert.Equal(3, session.Server.Character.Equipment[EquipmentSlot.Armour].Index);

                GameSession.Click(wardrobe.ResetButton);
                // Reset clears the shown outfit's slots back to Empty.
                GameSession.PumpUntil(() => wardrobe.SlotLabels[1].Text == "Armour: Empty");
            }
        }
    }
}

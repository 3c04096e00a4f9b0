/*
 * Checks the progress dialogs (hero path, paragon points, achievements, milestones and the hunt
 * log) against the test server's character state. Tests open a dialog, wait for the server's data
 * to fill it, then click buttons or trigger kills and level-ups on the server and wait for the
 * pushed updates. Assertions compare labels, enabled and visible flags, held item counts and
 * server-side values.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Controls;
using Client.Scenes;
using Client.Scenes.Views;
using Xunit;

namespace Client.Tests
{
    public class ProgressTests
    {
        /// <summary>
        /// Finds the milestone button whose caption starts with the required completions count
        /// followed by a line break, so 2 cannot match 20.
        /// </summary>
        private static DXButton Marker(HeroPathDialog hero, int required) =>
            hero.MilestoneBar.Controls.OfType<DXButton>().Single(b => b.Label.Text.StartsWith(required + "\n"));

        [Fact]
        public void AReachedHeroPathRewardIsClaimedOnceAndTheShopSellsForCoins()
        {
            using (GameSession session = new GameSession())
            {
                HeroPathDialog hero = GameScene.Game.HeroPathBox;
                GameSession.Click(GameSession.MenuButton("Hero Path"));
                GameSession.PumpUntil(() => hero.CompletedLabel.Text == "Completions: 3");
                // With 3 completions the 2 and 3 markers are claimable while 5 and 6 are not.
                Assert.Equal(new[] { true, true, false, false }, new[] { 2, 3, 5, 6 }.Select(x => Marker(hero, x).Enabled));

                // The unreached 5 marker is clicked first and must not change anything the later
                // checks see.
                GameSession.Click(Marker(hero, 5));
                GameSession.Click(Marker(hero, 2));
                GameSession.PumpUntil(() => !Marker(hero, 2).Enabled);
                Assert.Equal(25, GameSession.Held("Health Potion"));
                // The 2-completion reward adds 500 to the starting 1,250,000 gold.
                Assert.Equal(1250500, session.Server.Character.Gold);
                Assert.Equal("Hero path reward for 2 completions claimed.", GameSession.Chat.Split('\n').Last());
                // Claiming one marker leaves the other reached marker still claimable.
                Assert.True(Marker(hero, 3).Enabled);

                // The second shop item leaves 70 coins and drops its stock to 2.
                GameSession.Click(hero.ShopCells[1].BuyButton);
                GameSession.PumpUntil(() => hero.CoinLabel.Text == "70");
                Assert.Equal(1, GameSession.Held("Ruby Gem"));
                Assert.Equal("Remaining: 2", hero.ShopCells[1].StockLabel.Text);

                // The fourth item needs 500 coins, so it is refused and the coin label keeps 70.
                GameSession.Click(hero.ShopCells[3].BuyButton);
                GameSession.PumpUntil(() => GameSession.Chat.Contains("You do not have enough Hero Coins: 500 needed, 70 held."));
                Assert.Equal(0, GameSession.Held("Phoenix Wings"));
                Assert.Equal("70", hero.CoinLabel.Text);
            }
        }

        [Fact]
        public void ParagonPointsGoOneAtATimeUpToEachStatsMaximumAndTheButtonsHideWhenNoneIsLeft()
        {
            using (new GameSession())
            {
                ParagonDialog paragon = GameScene.Game.ParagonBox;
                GameSession.Click(GameSession.MenuButton("Paragon"));
                // Paragon level 4 gives four points to spend, used two on armour and two on health
                // below.
                GameSession.PumpUntil(() => GameScene.Game.User.ParagonLevel == 4);
                ParagonRow health = paragon.Rows[0], armour = paragon.Rows.Last();
                DXButton Plus(ParagonRow row) => row.Controls.OfType<DXButton>().Single();
                // Each row lists the stat name, its gain per point and spent over maximum; health
                // takes up to 5 and the last row, armour, up to 2.
                Assert.Equal(new[] { "Health", "Gain +20", "Spent: 0/5" }, GameSession.Texts(health).Take(3));
                Assert.Equal("Min AC", GameSession.Texts(armour)[0]);

                for (int spent = 1; spent <= 2; spent++)
                {
                    GameSession.Click(Plus(armour));
                    GameSession.PumpUntil(() => GameSession.Texts(armour).Contains($"Spent: {spent}/2"));
                }
                // A third point into armour is refused, so the spent list stays at 2.
                GameSession.Click(Plus(armour));
                GameSession.PumpUntil(() => GameSession.Chat.Contains("AC has all the points it can take."));
                Assert.Equal(2, GameScene.Game.User.ParagonSpentStats.Count);

                GameSession.Click(Plus(health));
                GameSession.PumpUntil(() => GameSession.Texts(health).Contains("Spent: 1/5"));
                // After the third point only armour, at its cap, hides its plus button.
                Assert.All(paragon.Rows, row => Assert.Equal(row != armour, Plus(row).Visible));
                GameSession.Click(Plus(health));
                GameSession.PumpUntil(() => GameSession.Texts(health).Contains("Spent: 2/5"));
                Assert.Equal(4, GameScene.Game.User.ParagonSpentStats.Count);
                // With all four points spent every plus button is hidden.
                Assert.All(paragon.Rows, row => Assert.False(Plus(row).Visible));
            }
        }

        /// <summary>
        /// Reads the progress text of the single achievement cell with that name; Single throws if
        /// the name is missing or repeated.
        /// </summary>
        private static string Progress(AchievementDialog achievements, string name) =>
            achievements.Achievements.Single(c => c.NameLabel.Text == name).ExperienceLabel.Text;

        [Fact]
        public void AchievementCellsShowTheServersProgressCompleteAtAndPastTheTargetAndFollowUpsAppear()
        {
            using (GameSession session = new GameSession())
            {
                AchievementDialog achievements = GameScene.Game.AchievementBox;
                GameSession.Click(GameSession.MenuButton("Achievements"));
                GameSession.PumpUntil(() => Progress(achievements, "Deer Hunter") == "12/30");
                Assert.Equal("Complete", Progress(achievements, "Orc Slayer"));
                Assert.Equal("50/200", Progress(achievements, "Orc Bane"));
                Assert.Equal("0/1", Progress(achievements, "King Slayer"));
                Assert.Equal("12/15", Progress(achievements, "Seasoned Adventurer"));
                // The follow-up achievement is not listed until its predecessor is complete.
                Assert.DoesNotContain(achievements.Achievements, c => c.NameLabel.Text == "Veteran");
                Assert.Equal("Health Potion", achievements.Achievements[0].ItemGrid.Grid[0].Item.Info.ItemName);

                // Killing the king completes King Slayer and adds one to Orc Bane (50 to 51); Orc
                // Slayer stays Complete past its target.
                session.Server.Kill("Oma King");
                session.Server.Kill("Oma Warrior");
                GameSession.PumpUntil(() => Progress(achievements, "Orc Bane") == "51/200");
                Assert.Equal("Complete", Progress(achievements, "Orc Slayer"));
                Assert.Equal("Complete", Progress(achievements, "King Slayer"));

                // Three level-ups take Seasoned Adventurer from 12/15 to complete and bring
                // Veteran in at 15/30.
                for (int i = 0; i < 3; i++) session.Server.LevelUp();
                GameSession.PumpUntil(() => achievements.Achievements.Any(c => c.NameLabel.Text == "Veteran"));
                Assert.Equal("Complete", Progress(achievements, "Seasoned Adventurer"));
                Assert.Equal("15/30", Progress(achievements, "Veteran"));

                // A wheel delta of -120 * 20 is twenty notches downward, enough to reach the end
                // of the list.
                achievements.ScrollBar.DoMouseWheel(achievements.ScrollBar, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, 0, 0, -120 * 20));
                // After scrolling the last cell fits inside the panel and the first has moved
                // above its top.
                Assert.True(achievements.Achievements.Last().DisplayArea.Bottom <= achievements.CellsPanel.DisplayArea.Bottom);
                Assert.True(achievements.Achievements[0].DisplayArea.Bottom < achievements.CellsPanel.DisplayArea.Top);
            }
        }

        /// <summary>
        /// Clicks the list entry whose label equals the title; Single requires exactly one such
        /// entry.
        /// </summary>
        private static void Select(MilestoneTab tab, string title) =>
            GameSession.Click(tab.ListBox.Controls.OfType<DXListBoxItem>().Single(x => x.Label.Text == title));

        [Fact]
        public void AnEarnedMilestoneIsClaimedAndWornAndFinishingOneShowsThePopup()
        {
            using (GameSession session = new GameSession())
            {
                MilestoneTab tab = GameScene.Game.MilestoneBox.Tab;
                GameSession.Click(GameSession.MenuButton("Milestones"));
                GameSession.PumpUntil(() => tab.ListBox.Controls.Count == 4);

                Select(tab, "Orc Hunter");
                Assert.Equal("Title Achieved", tab.StatusLabel.Text);
                GameSession.Click(tab.ClaimButton);
                GameSession.PumpUntil(() => GameSession.Chat.Contains("Orc Hunter: reward claimed."));
                // The claim button's disabling is awaited separately from the chat line.
                GameSession.PumpUntil(() => !tab.ClaimButton.Enabled);
                Assert.Equal(30, GameSession.Held("Health Potion"));
                Assert.Equal("Orc Hunter", tab.TitleLabel.Text);

                // Wearing the title adds wearing to the status, enables reset and disables wearing
                // again.
                GameSession.Click(tab.TitleButton);
                GameSession.PumpUntil(() => tab.StatusLabel.Text == "Title Achieved — wearing");
                Assert.True(tab.ResetButton.Enabled);
                Assert.False(tab.TitleButton.Enabled);

                Assert.False(GameScene.Game.MilestoneAchievedBox.Visible);
                // Two hen kills finish Poultry Panic, and the achieved popup shows its title.
                session.Server.Kill("Hen");
                session.Server.Kill("Hen");
                GameSession.PumpUntil(() => GameScene.Game.MilestoneAchievedBox.Visible);
                Assert.Equal("Poultry Panic", GameScene.Game.MilestoneAchievedBox.TitleInfoLabel.Text);
            }
        }

        [Fact]
        public void AnUnearnedMilestoneCannotBeClaimedOrWornAndTheListFilters()
        {
            using (new GameSession())
            {
                MilestoneTab tab = GameScene.Game.MilestoneBox.Tab;
                // The list fills without opening the dialog through the menu.
                GameSession.PumpUntil(() => tab.ListBox.Controls.Count == 4);
                IEnumerable<string> Titles() => tab.ListBox.Controls.OfType<DXListBoxItem>().Select(x => x.Label.Text);

                Select(tab, "Deer Stalker");
                Assert.Equal("In Progress", tab.StatusLabel.Text);
                // Each task line is its name, two spaces, then progress over target.
                Assert.Equal("Hunt deer  12/20\nShear sheep  0/5", tab.TaskLabel.Text);
                Assert.False(tab.ClaimButton.Enabled || tab.TitleButton.Enabled || tab.ResetButton.Enabled);

                // Hiding complete entries removes the already earned Orc Hunter; the Combat
                // category keeps only combat titles.
                tab.HideCompleteBox.Checked = true;
                Assert.Equal(new[] { "Poultry Panic", "Deer Stalker", "King's Bane" }, Titles());
                tab.HideCompleteBox.Checked = false;
                tab.CategoryBox.SelectedItem = "Combat";
                Assert.Equal(new[] { "Orc Hunter", "King's Bane" }, Titles());
            }
        }

        [Fact]
        public void OpeningTheHuntLogListsEachHuntWithItsKillsAndRewards()
        {
            using (GameSession session = new GameSession())
            {
                HuntLogDialog huntLog = GameScene.Game.HuntLogBox;
                session.Server.Kill("Oma King");
                GameSession.Click(GameSession.MenuButton("Hunt Log"));
                // Killing the king before opening means the log already shows that hunt as done;
                // five visible rows mean the data has arrived.
                GameSession.PumpUntil(() => huntLog.Rows.Count(r => r.Visible) == 5);

                Assert.Equal(new[] { "Orc Patrol", "Monster: Oma Warrior", "HP+20", "50 / 100", "ACTIVE" }, GameSession.Texts(huntLog.Rows[0]).Where(t => t != ""));
                Assert.Equal(new[] { "King Hunt", "Monster: Oma King", "Maxi+2, HP+50", "1 / 1", "DONE" }, GameSession.Texts(huntLog.Rows[3]).Where(t => t != ""));
                // The bar fill is proportional to progress: 50 / 100 gives 90, so a full bar is
                // 180, which 1 / 1 reaches.
                Assert.Equal(90, huntLog.Rows[0].ProgressBarFill.Size.Width);
                Assert.Equal(180, huntLog.Rows[3].ProgressBarFill.Size.Width);
            }
        }
    }
}

/*
 * Checks the daily login, weekly challenge and season pass dialogs against the test server and
 * against hand-built data. The Monday property fixes the current week so expected week labels and
 * day indexes follow the real calendar. One weekly test feeds UpdateInfo directly, including null,
 * to check the claim rules without the server.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Controls;
using Client.Scenes;
using Client.Scenes.Views;
using Library;
using Library.Network.ServerPackets;
using Xunit;

namespace Client.Tests
{
    public class RewardTests
    {
        /// <summary>
        /// Steps back to this week's Monday: (DayOfWeek + 6) % 7 gives 0 on Monday, 2 on Wednesday
        /// and 6 on Sunday.
        /// </summary>
        private static DateTime Monday => DateTime.Today.AddDays(-(((int)DateTime.Today.DayOfWeek + 6) % 7));

        [Fact]
        public void OpeningDailyLoginShowsThisWeeksRewardsAndClaims()
        {
            using (new GameSession())
            {
                DailyLoginDialog daily = GameScene.Game.DailyLoginBox;
                GameSession.Click(GameSession.MenuButton("Daily Login"));
                GameSession.PumpUntil(() => daily.WeekInfoLabel.Text == $"Week Starting: {Monday:MMM dd, yyyy}");

                // Today's panel index counts from Monday, so every earlier panel must show as
                // claimed.
                int today = (DateTime.Today - Monday).Days;
                Assert.Contains("Claim Today!", GameSession.Texts(daily.DayPanels[today]));
                Assert.All(daily.DayPanels.Take(today), panel => Assert.Contains("✓ Claimed", GameSession.Texts(panel)));
                Assert.Contains("Gold: 1,000", GameSession.Texts(daily.DayPanels[0]));
                // Day two's panel holds a single item cell showing the item name and a quantity of
                // 10.
                DXItemCell cell = daily.DayPanels[1].Controls.OfType<DXItemCell>().Single();
                Assert.Equal("Health Potion", cell.Item.Info.ItemName);
                Assert.Equal(new[] { "Health Potion", "10" }, GameSession.Texts(cell));
            }
        }

        /// <summary>
        /// The claim buttons are every button except close and refresh, in control order, one per
        /// challenge slot.
        /// </summary>
        private static List<DXButton> ClaimButtons(WeeklyChallengeDialog weekly) =>
            weekly.Controls.OfType<DXButton>().Where(b => b != weekly.CloseButton && b != weekly.RefreshButton).ToList();

        [Fact]
        public void AFinishedWeeklyChallengeIsClaimedOnceAndPaysItsSeals()
        {
            using (GameSession session = new GameSession())
            {
                WeeklyChallengeDialog weekly = GameScene.Game.WeeklyChallengeBox;
                GameSession.Click(GameSession.MenuButton("Weekly Challenges"));
                GameSession.PumpUntil(() => weekly.WeekLabel.Text == $"Week: {Monday:yyyy-MM-dd} to {Monday.AddDays(6):yyyy-MM-dd}");
                List<DXButton> claims = ClaimButtons(weekly);
                // Of the four challenges only the first and third are claimable.
                Assert.Equal(new[] { true, false, true, false }, claims.Select(b => b.Enabled));

                GameSession.Click(claims[0]);
                GameSession.PumpUntil(() => claims[0].Label.Text == "Claimed");
                Assert.False(claims[0].Enabled);
                Assert.True(claims[2].Enabled);
                // The first claim pays 50 seals: 5,000 + 50 = 5,050.
                Assert.Equal(5050, session.Server.Character.Company);
                Assert.Contains("Slay 500 monsters: you received 50 company seals.", GameSession.Chat);
            }
        }

        [Fact]
        public void AWeeklyClaimNeedsTheTargetReachedAndNoClaimYet()
        {
            using (new GameSession())
            {
                WeeklyChallengeDialog weekly = GameScene.Game.WeeklyChallengeBox;
                WeeklyChallengeEntry Entry(long progress, bool claimed) => new WeeklyChallengeEntry { Name = "Test", Progress = progress, Target = 10, Claimed = claimed };
                // Target 10 with progress 12 is claimable, 9 is short and 10 is already claimed;
                // the fourth slot has no entry and stays disabled.
                weekly.UpdateInfo(new WeeklyChallengeInfo { WeekStartDate = Monday, WeekEndDate = Monday.AddDays(7), Entries = new List<WeeklyChallengeEntry> { Entry(12, false), Entry(9, false), Entry(10, true) } });

                List<DXButton> claims = ClaimButtons(weekly);
                Assert.Equal(new[] { true, false, false, false }, claims.Select(b => b.Enabled));
                Assert.Equal(new[] { "Claim", "Claim", "Claimed", "Claim" }, claims.Select(b => b.Label.Text));
                Assert.Contains("12 / 10", GameSession.Texts(weekly));
                Assert.Equal(3, GameSession.Texts(weekly).Count(t => t == "-"));

                // Null data resets the week label and disables every claim button.
                weekly.UpdateInfo(null);
                Assert.Equal("Week: -", weekly.WeekLabel.Text);
                Assert.DoesNotContain(claims, b => b.Enabled);
            }
        }

        /// <summary>
        /// Only visible rows are searched, so a tier must be in the scrolled view to be found.
        /// </summary>
        private static SeasonPassRewardRow TierRow(SeasonPassDialog season, int tier) => season.RewardRows.Single(r => r.Visible && r.TierLabel.Text == $"Tier {tier}");

        [Fact]
        public void ASeasonRewardIsClaimedIntoTheInventoryAndPremiumIsRefusedWhileUnpaid()
        {
            using (new GameSession())
            {
                SeasonPassDialog season = GameScene.Game.SeasonPassBox;
                GameSession.Click(GameSession.MenuButton("Season Pass"));
                GameSession.PumpUntil(() => season.SeasonNameLabel.Text == "Season of Embers");
                Assert.Equal("Tier: 3", season.TierLabel.Text);
                Assert.Equal("Price: 1,000 Game Gold", season.PremiumPriceLabel.Text);

                GameSession.Click(TierRow(season, 1).ClaimFreeButton);
                GameSession.PumpUntil(() => TierRow(season, 1).ClaimFreeButton.Label.Text == "Claimed");
                Assert.Equal(25, GameSession.Held("Health Potion"));
                Assert.False(TierRow(season, 1).ClaimFreeButton.Enabled);

                // With no Game Gold the premium purchase is refused and the pass stays free.
                GameSession.Click(season.PurchasePremiumButton);
                GameSession.PumpUntil(() => GameSession.Chat.Contains("You do not have enough Game Gold"));
                Assert.Equal("Purchase Premium", season.PurchasePremiumButton.Label.Text);
                Assert.False(season.UserProgress.PremiumPurchased);
            }
        }

        [Fact]
        public void SeasonClaimsNeedTheTierAndPremiumAndTheRowsReachTheLastTier()
        {
            using (GameSession session = new GameSession())
            {
                SeasonPassDialog season = GameScene.Game.SeasonPassBox;
                // Season experience and Game Gold are set on the server before opening, so the
                // dialog starts at tier 5 with exactly the 1,000 the premium price needs.
                session.Server.Character.SeasonExperience = 5200;
                session.Server.Character.GameGold = 1000;
                GameSession.Click(GameSession.MenuButton("Season Pass"));
                GameSession.PumpUntil(() => season.TierLabel.Text == "Tier: 5");

                Assert.False(TierRow(season, 6).ClaimFreeButton.Enabled);
                // Before purchase premium rewards read Premium Only and are disabled, and tier 6
                // is out of reach.
                Assert.Equal(new[] { "Premium Only", "False" }, new[] { TierRow(season, 2).ClaimPremiumButton.Label.Text, TierRow(season, 2).ClaimPremiumButton.Enabled.ToString() });
                Assert.False(TierRow(season, 5).ClaimPremiumButton.Visible);
                Assert.False(TierRow(season, 5).ClaimFreeButton.Enabled);

                GameSession.Click(season.PurchasePremiumButton);
                GameSession.PumpUntil(() => season.PurchasePremiumButton.Label.Text == "Premium Owned");
                // Once premium is owned the tier 5 premium reward becomes claimable and gives the
                // costume.
                Assert.True(TierRow(season, 5).ClaimPremiumButton.Enabled);
                Assert.False(TierRow(season, 5).ClaimFreeButton.Enabled);
                GameSession.Click(TierRow(season, 5).ClaimPremiumButton);
                GameSession.PumpUntil(() => GameSession.Held("Festive Costume") == 1);

                // A scroll value of 99 leaves the view at the end: ten rows, tiers 3 to 12, with
                // the last tier's title reward.
                season.RewardScrollBar.Value = 99;
                List<SeasonPassRewardRow> shown = season.RewardRows.Where(r => r.Visible).ToList();
                Assert.Equal(10, shown.Count);
                Assert.Equal(new[] { "Tier 3", "Tier 12" }, new[] { shown[0].TierLabel.Text, shown.Last().TierLabel.Text });
                Assert.Equal("Title: Flamebearer", shown.Last().RewardLabel.Text);
            }
        }
    }
}

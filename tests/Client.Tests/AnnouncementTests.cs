using System.Diagnostics;
using System.Drawing;
using Client.Scenes;
using Client.Scenes.Views;
using Xunit;

namespace Client.Tests
{
    public class AnnouncementTests
    {
        [Fact]
        public void AnnounceShowsTheBanner()
        {
            using (GameSession session = new GameSession())
            {
                ScrollingMessageDialog banner = GameScene.Game.ScrollingMessageBox;
                // Command splits off only the first word, so the whole remaining text, spaces
                // included, reaches Announce as the banner message.
                session.Server.Command("announce Double drops this weekend");

                GameSession.PumpUntil(() => banner.Visible);
                Assert.Equal("Double drops this weekend", banner.MessageLabel.Text);
            }
        }

        [Fact]
        public void LevelUpShowsThePopupAndTheUsersLevel()
        {
            using (GameSession session = new GameSession())
            {
                LevelUpAnnouncementDialog popup = GameScene.Game.LevelUpAnnouncementBox;
                // Read before the command: LevelUp adds one to the server's level, so the popup
                // and the client's own level are expected at this value plus one.
                int level = GameScene.Game.User.Level;
                session.Server.Command("levelup");

                GameSession.PumpUntil(() => popup.Visible);
                Assert.Equal(session.Server.Character.Name, popup.PlayerNameLabel.Text);
                Assert.Equal($"Level {level + 1}", popup.LevelLabel.Text);
                Assert.Equal(level + 1, GameScene.Game.User.Level);
            }
        }

        [Fact]
        public void BannerCentresOrScrollsAndHidesAfterItsDuration()
        {
            using (new GameSession())
            {
                ScrollingMessageDialog banner = GameScene.Game.ScrollingMessageBox;

                banner.ShowScrollingMessage("");
                Assert.False(banner.Visible);

                // Two hundred wide letters with a one-second duration; the running scroll timer
                // shows the text was not centred but scrolled.
                banner.ShowScrollingMessage(new string('W', 200), 1);
                Assert.True(banner.ScrollTimer.Enabled);

                banner.ShowScrollingMessage("Short", 2);
                Assert.False(banner.ScrollTimer.Enabled);
                Assert.InRange(banner.MessageLabel.Location.X, 300, 400);

                // The first message's one second passes without hiding the second.
                Stopwatch watch = Stopwatch.StartNew();
                GameSession.PumpUntil(() => watch.ElapsedMilliseconds > 1300);
                Assert.True(banner.Visible);

                GameSession.PumpUntil(() => !banner.Visible);
                // The watch starts after the two-second message was shown, so the banner must hide
                // between 1.5 and 3 seconds later.
                Assert.InRange(watch.ElapsedMilliseconds, 1500, 3000);
            }
        }
    }
}

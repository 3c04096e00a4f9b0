using System;
using System.Linq;
using System.Windows.Forms;
using Client.Envir;
using Client.Scenes;
using Client.Scenes.Views;
using Xunit;
using C = Library.Network.ClientPackets;

namespace Client.Tests
{
    public class IslandSanctuaryTests
    {
        private static void PressG() => GameScene.Game.OnKeyDown(new KeyEventArgs(Keys.G));

        [Fact]
        public void OnTheIslandTheGatherKeyGathersAndACropIsHarvestedOnlyOnceGrown()
        {
            using (GameSession session = new GameSession())
            {
                session.Server.Island.GrowTime = TimeSpan.FromSeconds(1);
                session.Server.Island.GatherCooldown = TimeSpan.FromSeconds(2);
                IslandSanctuaryDialog island = GameScene.Game.IslandSanctuaryBox;
                GameSession.Click(GameSession.MenuButton("Island Sanctuary"));
                GameSession.PumpUntil(() => GameSession.Texts(island).Contains("Pioneer rank: Pioneer I"));
                PressG();
                Assert.False(GameScene.Game.IslandOverlayLabel.Visible);

                GameSession.Click(GameSession.Button(island, "Travel"));
                GameSession.PumpUntil(() => island.OnIsland && island.CanGather);
                Assert.True(GameScene.Game.IslandOverlayLabel.Visible);
                PressG();
                GameSession.PumpUntil(() => GameSession.Chat.Contains("You gather 1 Herb at the Herb Meadow (+10 exp)."));
                Assert.Equal(5, GameSession.Held("Herb"));
                GameSession.PumpUntil(() => GameSession.Texts(island).Any(t => t.Contains("Herb Meadow [Herb] — CD 00:")) && island.CanGather);
                PressG();
                GameSession.PumpUntil(() => GameSession.Texts(island).Any(t => t.Contains("Ore Vein [Ore] — CD 00:")));
                Assert.False(island.CanGather);
                GameSession.PumpUntil(() => island.CanGather);

                GameSession.Click(GameSession.Button(island, "Plant"));
                GameSession.PumpUntil(() => GameSession.Texts(island).Any(t => t.Contains("North plot: Herb — growing")));
                Assert.False(GameSession.Button(island, "Harvest").Enabled);
                CEnvir.Enqueue(new C.IslandSanctuaryHarvestCrop());
                GameSession.PumpUntil(() => GameSession.Chat.Contains("No crop is ready to harvest."));
                Assert.Equal(5, GameSession.Held("Herb"));

                GameSession.PumpUntil(() => GameSession.Button(island, "Harvest").Enabled);
                GameSession.Click(GameSession.Button(island, "Harvest"));
                GameSession.PumpUntil(() => GameSession.Held("Herb") == 8);
                GameSession.PumpUntil(() => GameSession.Texts(island).Any(t => t.Contains("Sanctuary exp: 40")));

                GameSession.Click(GameSession.Button(island, "Leave"));
                GameSession.PumpUntil(() => !island.OnIsland);
                Assert.False(island.Visible);
                Assert.False(GameScene.Game.IslandOverlayLabel.Visible);
            }
        }
    }
}

/*
 * Tests Brimetix's Forge dialog through the same clicks a player uses. Each item is linked by
 * picking its inventory cell and then a forge cell. The first test checks that each forge cell
 * accepts only its own kind of item, and that dismantling turns gear into spirit. The second
 * crafts steel, then promotes gear with a scripted random roll to get the success, fail and break
 * outcomes. Both tests read their results from GameSession.Held, the chat log and the cells' Link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Controls;
using Client.Scenes;
using Client.Scenes.Views;
using Xunit;

namespace Client.Tests
{
    public class ForgeTests
    {
        /// <summary>
        /// Uses the first inventory cell holding the name, so if a stack is split across cells only
        /// the first is linked.
        /// </summary>
        private static DXItemCell Slot(string name) => GameScene.Game.InventoryBox.Grid.Grid.First(c => c.Item?.Info.ItemName == name);

        /// <summary>Picks the inventory item and clicks the forge cell, as the player does.</summary>
        private static void Link(string name, DXItemCell target)
        {
            GameSession.Click(Slot(name));
            GameSession.Click(target);
        }

        private static NPCBrimetixForgeDialog Open()
        {
            // 8 Coal held shows that the inventory has loaded, so Slot can find items. Opening the
            // forge also opens the inventory.
            GameSession.PumpUntil(() => GameSession.Held("Coal") == 8);
            GameSession.Click(GameSession.MenuButton("Brimetix's Forge"));
            Assert.True(GameScene.Game.InventoryBox.Visible);
            return GameScene.Game.NPCBrimetixForgeBox;
        }

        [Fact]
        public void EachForgeCellTakesOnlyItsKindAndDismantlingTurnsGearIntoSpirit()
        {
            using (new GameSession())
            {
                NPCBrimetixForgeDialog forge = Open();
                // Each of these four links puts an item of the wrong kind into a cell, and each
                // must leave the cell empty.
                Link("Old Ring", forge.DismantleGrid.Grid[0]);
                Assert.Null(forge.DismantleGrid.Grid[0].Link);
                Link("Brimetix Spirit (Common)", forge.EquipmentCell.Grid[0]);
                Assert.Null(forge.EquipmentCell.Grid[0].Link);
                Link("Iron Ore", forge.SteelCell.Grid[0]);
                Assert.Null(forge.SteelCell.Grid[0].Link);
                Link("Bronze Helmet", forge.SpiritCell.Grid[0]);
                Assert.Null(forge.SpiritCell.Grid[0].Link);

                Link("Bronze Helmet", forge.DismantleGrid.Grid[0]);
                // Slot returns the same helmet again, and an item already linked in cell 0 is
                // refused in cell 1. That leaves a gap at index 1.
                Link("Bronze Helmet", forge.DismantleGrid.Grid[1]);
                Link("Steel Bracelet", forge.DismantleGrid.Grid[2]);
                Assert.Equal(new[] { "Bronze Helmet", null, "Steel Bracelet" }, forge.DismantleGrid.Grid.Take(3).Select(c => c.Link?.Item.Info.ItemName));

                GameSession.Click(forge.DismantleButton);
                // The test expects the Common spirit count to reach 29 from dismantling the helmet
                // and the bracelet.
                GameSession.PumpUntil(() => GameSession.Held("Brimetix Spirit (Common)") == 29);
                Assert.Equal(0, GameSession.Held("Bronze Helmet") + GameSession.Held("Steel Bracelet"));
                Assert.All(forge.DismantleGrid.Grid, c => Assert.Null(c.Link));
                // Linked items are locked in the inventory, and dismantling must release every
                // lock.
                Assert.DoesNotContain(GameScene.Game.InventoryBox.Grid.Grid, c => c.Locked);
            }
        }

        [Fact]
        public void SteelIsCraftedAndAPromoteSucceedsFailsOrDestroysTheGear()
        {
            using (GameSession session = new GameSession())
            {
                NPCBrimetixForgeDialog forge = Open();
                // Each steel craft is awaited before the next click. Three crafts leave 5 Iron Ore
                // and cost 30,000 gold, 10,000 each.
                for (int steel = 1; steel <= 3; steel++)
                {
                    GameSession.Click(forge.CraftSteelButton);
                    GameSession.PumpUntil(() => GameSession.Held("Brimetix Steel (Common)") == steel);
                }
                Assert.Equal(5, GameSession.Held("Iron Ore"));
                Assert.Equal(1250000 - 30000, session.Server.Character.Gold);

                // Promote swaps in a ScriptedRandom holding one roll, so the server's next draw
                // returns exactly that roll. The promote is known to be processed when one steel
                // is gone.
                void Promote(string equipment, string spirit, int roll)
                {
                    session.Server.Random = new ScriptedRandom(roll);
                    Link(equipment, forge.EquipmentCell.Grid[0]);
                    Link(spirit, forge.SpiritCell.Grid[0]);
                    Link("Brimetix Steel (Common)", forge.SteelCell.Grid[0]);
                    long steels = GameSession.Held("Brimetix Steel (Common)");
                    GameSession.Click(forge.PromoteButton);
                    GameSession.PumpUntil(() => GameSession.Held("Brimetix Steel (Common)") == steels - 1);
                }

                // Roll 10 succeeds: the bracelet becomes its Superior form and uses up one
                // Superior spirit.
                Promote("Steel Bracelet", "Brimetix Spirit (Superior)", 10);
                GameSession.PumpUntil(() => GameSession.Held("Steel Bracelet (Superior)") == 1);
                Assert.Equal(0, GameSession.Held("Steel Bracelet"));
                Assert.Equal(1, GameSession.Held("Brimetix Spirit (Superior)"));

                // Roll 85 fails: the helmet is kept, while the steel and one Common spirit are
                // still consumed.
                Promote("Bronze Helmet", "Brimetix Spirit (Common)", 85);
                Assert.Equal(1, GameSession.Held("Bronze Helmet"));
                Assert.Equal(5, GameSession.Held("Brimetix Spirit (Common)"));
                Assert.Contains("The promote fails; the equipment is unharmed.", GameSession.Chat);

                // Roll 95 destroys the helmet. Whatever the outcome, all three forge cells are
                // cleared afterwards.
                Promote("Bronze Helmet", "Brimetix Spirit (Superior)", 95);
                GameSession.PumpUntil(() => GameSession.Held("Bronze Helmet") == 0);
                Assert.Contains("The Bronze Helmet breaks in the forge.", GameSession.Chat);
                Assert.All(new[] { forge.EquipmentCell, forge.SpiritCell, forge.SteelCell }, grid => Assert.Null(grid.Grid[0].Link));
            }
        }
    }
}

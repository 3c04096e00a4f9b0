/*
 * Tests the map control and its navigation helpers on the start map: which objects sit on which
 * cells, how the way graph is made, saved, read and regenerated, how per-map navigation settings
 * take precedence, how cell paths and graph plans avoid walls and live monsters, and how vendors
 * and routes are saved for an NPC. NewGame deletes the Nav, Vendors and Movement data folders
 * first, so no file left by another test is read. It also waits until the map holds its objects.
 * The last test saves auto-hunt settings in one game and reads them back in the next.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.Models;
using Client.Scenes;
using Client.Scenes.Views;
using MirDB;
using Newtonsoft.Json;
using Xunit;

namespace Client.Tests
{
    public class MapTests
    {
        /// <summary>
        /// With no file name, Path.Combine gives the folder path itself.
        /// </summary>
        private static string DataPath(string folder, string file = "") => Path.Combine(Directory.GetCurrentDirectory(), "Data", folder, file);

        /// <summary>A game started with no graph, vendor or route files left by another test (and the navigation settings given).</summary>
        private static GameSession NewGame(string navConfig = null)
        {
            foreach (string folder in new[] { "Nav", "Vendors", "Movement" })
                if (Directory.Exists(DataPath(folder))) Directory.Delete(DataPath(folder), true);
            if (navConfig != null)
            {
                Directory.CreateDirectory(DataPath("Nav"));
                File.WriteAllText(DataPath("Nav", "nav.config.json"), navConfig);
            }

            GameSession session = new GameSession();
            // Waits for the Gambling Master's cell to fill, so the map's objects have arrived
            // before a test looks at them.
            GameSession.PumpUntil(() => GameScene.Game.MapControl.Cells[24, 12].Objects.Count > 0);
            return session;
        }

        private static void ClickCell(Point cell, MouseButtons button = MouseButtons.Left) =>
            GameScene.Game.MapControl.OnMouseClick(new MouseEventArgs(button, 1, cell.X * MapControl.CellSize + 8, cell.Y * MapControl.CellSize + 8, 0));

        [Fact]
        public void TheStartMapHoldsTheUserAndTheServersNPCsAndMonstersOnTheirCells()
        {
            using (NewGame())
            {
                MapControl map = GameScene.Game.MapControl;
                Assert.Equal("bichon", map.MapInfo.FileName);
                Assert.Equal(new Size(40, 30), new Size(map.Width, map.Height));
                Assert.Same(GameScene.Game.User, map.Cells[20, 20].Objects.Single());
                Assert.Equal("Gambling Master", map.Cells[24, 12].Objects.OfType<NPCObject>().Single().Name);
                Assert.Equal(Library.ObjectType.Monster, map.Cells[22, 24].Objects.Single().Race);
                // (14,16) is a wall cell, used below as an unreachable target.
                Assert.False(map.IsWalkable(new Point(14, 16)));
                Assert.Contains(GameSession.Texts(map), t => t == "Gambling Master");
            }
        }

        [Fact]
        public void TheWayGraphIsMadeAndSavedReadFromItsFileAfterwardsAndMadeAgainOnceWhenAsked()
        {
            using (NewGame())
            {
                string file = DataPath("Nav", "bichon.nav.json");
                // The graph made when the map loaded is saved to the file, and the file holds the
                // same number of nodes.
                int made = GameScene.Game.NavGraph.Nodes.Count;
                Assert.True(File.Exists(file));
                Assert.Equal(made, JsonConvert.DeserializeObject<NavGraph>(File.ReadAllText(file)).Nodes.Count);
                Assert.Contains($"Bichon Province: a way graph of {made} points", GameSession.Chat);

                string small = JsonConvert.SerializeObject(new NavGraph { Nodes = new List<NavNode> { new NavNode { Id = 0, X = 2, Y = 2 } } });
                // Overwriting the file with a one-node graph shows that the loader reads the file
                // rather than making the graph again.
                File.WriteAllText(file, small);
                Assert.Single(NavGraphLoader.LoadForCurrentMap().Nodes);

                // After the request, one load makes the full graph again; once the file is
                // overwritten, the next load reads the single node, so the request applies only
                // once.
                NavGraphLoader.RequestRegenerateOnce();
                Assert.Equal(made, NavGraphLoader.LoadForCurrentMap().Nodes.Count);
                File.WriteAllText(file, small);
                Assert.Single(NavGraphLoader.LoadForCurrentMap().Nodes);
            }
        }

        [Fact]
        public void AMapsOwnNavigationSettingsComeBeforeTheDefaults()
        {
            // The default stride is 12 and the "bichon" entry sets 4, so the graph must match the
            // one made with stride 4 and not the one made with 12.
            using (NewGame("{ \"DefaultStride\": 12, \"Maps\": { \"bichon\": { \"Stride\": 4 } } }"))
            {
                MapControl map = GameScene.Game.MapControl;
                Assert.Equal(NavGraphGenerator.Generate(map, 4, 10).Nodes.Count, GameScene.Game.NavGraph.Nodes.Count);
                Assert.NotEqual(NavGraphGenerator.Generate(map, 12, 10).Nodes.Count, GameScene.Game.NavGraph.Nodes.Count);
            }
        }

        [Fact]
        public void AClickedCellIsReachedAroundTheWallAndThePlanRunsOverTheGraph()
        {
            using (NewGame())
            {
                MapControl map = GameScene.Game.MapControl;
                ClickCell(new Point(20, 10));
                List<Point> path = map.Path;
                Assert.Equal(new Point(20, 20), path.First());
                Assert.Equal(new Point(20, 10), path.Last());
                Assert.All(path, p => Assert.True(map.IsWalkable(p)));
                // Each pair of neighbouring points is one cell apart, so the path has no jumps.
                Assert.All(path.Skip(1).Zip(path, (b, a) => Library.Functions.Distance(a, b)), step => Assert.Equal(1, step));
                // The path crosses row 16 left of x = 14 or right of x = 28, going round the
                // wall's ends instead of through it.
                Assert.Contains(path, p => p.Y == 16 && (p.X < 14 || p.X > 28));

                List<Point> plan = map.Waypoints;
                // The plan starts and ends at the graph nodes closest to the start and to the
                // clicked cell.
                Assert.Equal(GameScene.Game.NavGraph.FindClosest(new Point(20, 20)).Location, plan.First());
                Assert.Equal(GameScene.Game.NavGraph.FindClosest(new Point(20, 10)).Location, plan.Last());
            }
        }

        [Fact]
        public void NoWayLeadsIntoAWallOrAClosedRoomAndWaysKeepClearOfWallsAndLiveMonsters()
        {
            using (NewGame())
            {
                MapControl map = GameScene.Game.MapControl;
                Assert.Empty(new Pathfinder(map).FindPath(new Point(20, 20), new Point(14, 16)));
                // (6,5) lies in a closed room: the click yields an empty path and a chat message
                // instead.
                ClickCell(new Point(6, 5));
                Assert.Empty(map.Path);
                GameSession.PumpUntil(() => GameSession.Chat.Contains("There is no way to 6, 5."));

                Point deer = new Point(22, 24);
                Assert.Contains(deer, new Pathfinder(map).FindPath(new Point(19, 21), new Point(25, 27)));
                // With radius 1 and weight 10, every point stays more than one cell from the deer,
                // which the plain path walks through.
                List<Point> avoiding = new Pathfinder(map) { AvoidMonsterRadius = 1, AvoidMonsterWeight = 10 }.FindPath(new Point(19, 21), new Point(25, 27));
                Assert.All(avoiding, p => Assert.True(Library.Functions.Distance(p, deer) > 1));
                // Once the deer is dead it is no longer avoided, and the path goes through its
                // cell again.
                map.Cells[22, 24].Objects.Single().Dead = true;
                Assert.Contains(deer, new Pathfinder(map) { AvoidMonsterRadius = 1, AvoidMonsterWeight = 10 }.FindPath(new Point(19, 21), new Point(25, 27)));

                // Two waypoints of equal cost: (12, 17) lies two cells from the wall's end, (12, 19) clear of it.
                NavGraph graph = new NavGraph
                {
                    Nodes = new[] { new Point(10, 18), new Point(12, 17), new Point(12, 19), new Point(14, 18) }.Select((p, i) => new NavNode { Id = i, X = p.X, Y = p.Y }).ToList(),
                    Edges = new List<NavEdge> { new NavEdge { From = 0, To = 1 }, new NavEdge { From = 0, To = 2 }, new NavEdge { From = 1, To = 3 }, new NavEdge { From = 2, To = 3 } },
                };
                // Build runs after Nodes and Edges are set and before planning.
                graph.Build();
                // Without a map, the planner takes (12,17); with wall proximity radius 2 and
                // weight 5, it takes (12,19) instead.
                Assert.Contains(new Point(12, 17), new NavPlanner(graph).Plan(new Point(10, 18), new Point(14, 18)));
                Assert.Contains(new Point(12, 19), new NavPlanner(graph) { Map = map, WallProximityRadius = 2, WallProximityWeight = 5 }.Plan(new Point(10, 18), new Point(14, 18)));
            }
        }

        [Fact]
        public void ARightClickedNPCIsKeptAsAVendorWithTheWayToItAsARouteEachOnlyOnce()
        {
            using (NewGame())
            {
                Directory.CreateDirectory(DataPath("Vendors"));
                // Unreadable files make both loaders return null instead of throwing.
                File.WriteAllText(DataPath("Vendors", "bichon.vendors.json"), "{ not json");
                File.WriteAllText(DataPath("Movement", "bichon.movement.json"), "{ not json");
                Assert.Null(VendorLoader.LoadForCurrentMap());
                Assert.Null(MovementRoutesLoader.LoadForCurrentMap());

                // A right-click on the NPC's cell keeps the NPC as a vendor and the path to it as
                // a route.
                ClickCell(new Point(24, 12), MouseButtons.Right);
                GameSession.PumpUntil(() => GameSession.Chat.Contains("The way to Gambling Master is kept as a route."));
                Assert.Contains("Gambling Master is kept as a vendor.", GameSession.Chat);
                VendorEntry vendor = VendorLoader.LoadForCurrentMap().Vendors.Single();
                // The vendor holds the NPC's name, its object id 102 and its cell (24,12).
                Assert.Equal(("Gambling Master", 102, 24, 12), (vendor.NpcName, vendor.ObjectID, vendor.X, vendor.Y));
                MovementRoute route = MovementRoutesLoader.LoadForCurrentMap().Routes.Single();
                Assert.Equal("Gambling Master", route.ToNpcName);
                // The route's points are the same as the path the map control walked.
                Assert.Equal(GameScene.Game.MapControl.Path, route.Points.Select(p => new Point(p.X, p.Y)));

                // A second right-click adds neither a vendor nor a route, and the savers also
                // refuse the same name with another id, a route to "Castle Tax" with no points,
                // and a null vendor.
                ClickCell(new Point(24, 12), MouseButtons.Right);
                GameSession.PumpUntil(() => GameSession.Chat.Contains("That way to Gambling Master is kept already."));
                Assert.Contains("Gambling Master is kept as a vendor already.", GameSession.Chat);
                Assert.False(VendorSaver.SaveCurrentVendor("Gambling Master", 999, new Point(24, 12)));
                Assert.False(MovementRoutesSaver.SaveRoute("Castle Tax", new List<Point>()));
                Assert.False(VendorSaver.SaveCurrentVendor(null));
                Assert.Single(MovementRoutesLoader.LoadForCurrentMap().Routes);
            }
        }

        [Fact]
        public void AutoHuntSettingsAreSavedAndComeBackInTheNextGame()
        {
            using (new GameSession())
            {
                GameSession.Click(GameSession.MenuButton("Auto Hunt"));
                AutoHuntDialog box = GameScene.Game.AutoHuntBox;
                GameSession.All<DXCheckBox>(box).First(c => c.Label.Text == "Auto Revive").Checked = true;
                GameSession.All<DXNumberBox>(box).First().Value = 35;
                GameScene.Game.AutoHunt_SelectedMagicIndices.UnionWith(new[] { 4, 9 });
                GameSession.Click(GameSession.Button(box, "Save"));
                Assert.False(box.Visible);
            }

            // After the first game is disposed, its session file is opened again directly, and it
            // holds 35 as HpPotionThreshold, the value set in the first number box.
            Assert.Equal(35, new Session(CEnvir.Session.FileName).GetCollection<UserModels.AutoHuntSettings>().Binding[0].HpPotionThreshold);
            using (new GameSession())
            {
                GameSession.Click(GameSession.MenuButton("Auto Hunt"));
                AutoHuntDialog box = GameScene.Game.AutoHuntBox;
                Assert.True(GameScene.Game.AutoHunt_Revive);
                Assert.True(GameSession.All<DXCheckBox>(box).First(c => c.Label.Text == "Auto Revive").Checked);
                Assert.Equal(35, GameSession.All<DXNumberBox>(box).First().Value);
                // The magic indices are sorted before comparing, because the set keeps no order.
                Assert.Equal(new[] { 4, 9 }, GameScene.Game.AutoHunt_SelectedMagicIndices.OrderBy(x => x));
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.Models;
using Library;
using Library.SystemModels;

namespace Client.Scenes.Views
{
    /// <summary>A cell of the map: whether a wall blocks it, and what stands on it.</summary>
    public sealed class Cell
    {
        public bool Wall { get; set; }
        public List<MapObject> Objects { get; } = new List<MapObject>();

        public bool Blocking() => Wall;
    }

    /// <summary>
    /// The map the character is on, read from Data/Map/&lt;FileName&gt; beside the program: one text line per row, '#' a wall
    /// and any other character open ground. It is drawn cell by cell behind the windows with what stands on it; a click
    /// on a cell shows the way there, and a right click on an NPC also keeps it as a vendor and the way to it as a route.
    /// </summary>
    public sealed class MapControl : DXControl
    {
        public const int CellSize = 16;

        public int Width { get; private set; }
        public int Height { get; private set; }
        public Cell[,] Cells { get; private set; } = new Cell[0, 0];

        /// <summary>The way to the cell last clicked, from the user's cell (empty when there is none), and the navigation graph's waypoints toward it.</summary>
        public List<Point> Path { get; private set; } = new List<Point>();
        public List<Point> Waypoints { get; private set; } = new List<Point>();

        private MapInfo _mapInfo;
        public MapInfo MapInfo
        {
            get => _mapInfo;
            set
            {
                _mapInfo = value;
                string file = value == null ? null : System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "Map", value.FileName);
                string[] rows = file != null && File.Exists(file) ? File.ReadAllLines(file).Where(x => x.Length > 0).ToArray() : new string[0];

                Width = rows.Length == 0 ? 0 : rows.Max(x => x.Length);
                Height = rows.Length;
                Cells = new Cell[Width, Height];
                for (int y = 0; y < Height; y++)
                    for (int x = 0; x < Width; x++)
                        Cells[x, y] = new Cell { Wall = x >= rows[y].Length || rows[y][x] == '#' };

                foreach (DXControl label in Controls.ToArray()) label.Dispose();
                Path = new List<Point>();
                Waypoints = new List<Point>();
                Size = new Size(Width * CellSize, Height * CellSize);
                if (MapObject.User != null) AddObject(MapObject.User);
            }
        }

        public MapControl()
        {
            BeforeDraw += (o, e) => DrawCells();
        }

        public bool IsWalkable(Point location) => location.X >= 0 && location.Y >= 0 && location.X < Width && location.Y < Height && !Cells[location.X, location.Y].Blocking();

        /// <summary>Places the object in its cell, with its name beside it.</summary>
        public void AddObject(MapObject ob)
        {
            if (!IsWalkable(ob.CurrentLocation)) return;

            Cells[ob.CurrentLocation.X, ob.CurrentLocation.Y].Objects.Add(ob);
            new DXLabel { Parent = this, IsControl = false, Text = ob.Name, ForeColour = Color.White, Location = new Point(ob.CurrentLocation.X * CellSize + CellSize, ob.CurrentLocation.Y * CellSize) };
        }

        private void DrawCells()
        {
            Rectangle area = DisplayArea;
            for (int y = 0; y < Height; y++)
                for (int x = 0; x < Width; x++)
                {
                    Cell cell = Cells[x, y];
                    MapObject ob = cell.Objects.FirstOrDefault();
                    Color colour = cell.Blocking() ? Color.FromArgb(70, 70, 70)
                        : ob == MapObject.User ? Color.DodgerBlue
                        : ob?.Race == ObjectType.NPC ? Color.Gold
                        : ob?.Race == ObjectType.Monster ? Color.IndianRed
                        : Waypoints.Contains(new Point(x, y)) ? Color.FromArgb(90, 170, 180)
                        : Path.Contains(new Point(x, y)) ? Color.FromArgb(40, 110, 120)
                        : Color.FromArgb(36, 48, 36);
                    PresentTexture(null, this, new Rectangle(area.X + x * CellSize, area.Y + y * CellSize, CellSize - 1, CellSize - 1), colour, this);
                }
        }

        /// <summary>
        /// The way to a cell, keeping live monsters at a distance: one tile path, or, where that search gives up (a long
        /// way), a tile path between each two of the waypoints that the navigation graph's plan gives (kept in Waypoints).
        /// </summary>
        public List<Point> FindWay(Point start, Point goal)
        {
            Pathfinder pathfinder = new Pathfinder(this) { AvoidMonsterRadius = 1, AvoidMonsterWeight = 10 };
            Waypoints = GameScene.Game?.NavGraph == null ? new List<Point>() : new NavPlanner(GameScene.Game.NavGraph) { Map = this, WallProximityRadius = 1, WallProximityWeight = 2 }.Plan(start, goal);
            List<Point> way = pathfinder.FindPath(start, goal);
            if (way.Count > 0 || Waypoints.Count == 0) return way;

            way.Add(start);
            foreach (Point waypoint in Waypoints.Concat(new[] { goal }).Where(x => x != start))
            {
                List<Point> leg = pathfinder.FindPath(way[way.Count - 1], waypoint);
                if (leg.Count == 0) return new List<Point>();
                way.AddRange(leg.Skip(1));
            }
            return way;
        }

        public override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            Point cell = new Point((e.X - DisplayArea.X) / CellSize, (e.Y - DisplayArea.Y) / CellSize);
            if (MapObject.User == null || cell.X >= Width || cell.Y >= Height) return;

            NPCObject npc = Cells[cell.X, cell.Y].Objects.OfType<NPCObject>().FirstOrDefault();
            Path = FindWay(MapObject.User.CurrentLocation, cell);
            if (Path.Count == 0)
            {
                GameScene.Game.ReceiveChat($"There is no way to {cell.X}, {cell.Y}.", MessageType.System);
                return;
            }
            if (e.Button != MouseButtons.Right || npc == null) return;

            GameScene.Game.ReceiveChat(VendorSaver.SaveCurrentVendor(npc) ? $"{npc.Name} is kept as a vendor." : $"{npc.Name} is kept as a vendor already.", MessageType.System);
            GameScene.Game.ReceiveChat(MovementRoutesSaver.SaveRoute(npc.Name, Path) ? $"The way to {npc.Name} is kept as a route." : $"That way to {npc.Name} is kept already.", MessageType.System);
        }
    }
}

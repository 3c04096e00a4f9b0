using System;
using System.Collections.Generic;
using System.Drawing;
using Client.Scenes.Views;
using Library;
using Library.SystemModels;

namespace Client.Models
{
    // Generates a simple passable-node graph by grid sampling walkable cells and connecting
    // neighbors with clear LOS.
    public static class NavGraphGenerator
    {
        // stride: sample every N cells in X and Y. connectRadius: max distance to connect nodes
        public static NavGraph Generate(MapControl map, int stride = 6, int connectRadius = 10)
        {
            // Rows and columns 0 and the last are never sampled. Stride must be positive, or the
            // loops never advance.
            if (map == null || map.Width <= 0 || map.Height <= 0) return null;

            // 1) Sample walkable cells into nodes
            var nodes = new List<NavNode>();
            int nextId = 1;
            for (int y = 1; y < map.Height - 1; y += stride)
            {
                for (int x = 1; x < map.Width - 1; x += stride)
                {
                    var p = new Point(x, y);
                    if (!map.IsWalkable(p)) continue;
                    nodes.Add(new NavNode { Id = nextId++, X = x, Y = y });
                }
            }
            // Ensure at least one node near player if in bounds and walkable
            var userP = MapObject.User?.CurrentLocation ?? new Point(map.Width / 2, map.Height / 2);
            if (map.IsWalkable(userP))
            {
                bool near = false;
                foreach (var n in nodes)
                {
                    if (Functions.Distance(n.Location, userP) <= stride) { near = true; break; }
                }
                if (!near) nodes.Add(new NavNode { Id = nextId++, X = userP.X, Y = userP.Y });
            }

            // 2) Connect nodes within radius if LOS is clear
            var edges = new List<NavEdge>();
            // The pair loop is O(n²) in nodes. Each pair gets one edge, and Build adds the
            // reverse.
            for (int i = 0; i < nodes.Count; i++)
            {
                var a = nodes[i];
                for (int j = i + 1; j < nodes.Count; j++)
                {
                    var b = nodes[j];
                    int d = Functions.Distance(a.Location, b.Location);
                    if (d > connectRadius) continue;
                    
                    // Simple LOS test - require intermediate cells to be walkable
                    if (HasClearLine(map, a.Location, b.Location))
                    {
                        // Cost is the distance, at least 1.
                        edges.Add(new NavEdge { From = a.Id, To = b.Id, Cost = Math.Max(1, d) });
                    }
                }
            }

            var graph = new NavGraph { Nodes = nodes, Edges = edges };
            graph.Build();
            return graph;
        }

        /// <summary>
        /// Both endpoints are checked as well as every cell in between, and any out-of-bounds cell
        /// fails.
        /// </summary>
        private static bool HasClearLine(MapControl map, Point a, Point b)
        {
            // Bresenham line; require all intermediate cells to be walkable
            int x0 = a.X, y0 = a.Y, x1 = b.X, y1 = b.Y;
            int dx = Math.Abs(x1 - x0), sx = x0 < x1 ? 1 : -1;
            int dy = -Math.Abs(y1 - y0), sy = y0 < y1 ? 1 : -1;
            int err = dx + dy, e2;
            int x = x0, y = y0;
            while (true)
            {
                if (x < 0 || y < 0 || x >= map.Width || y >= map.Height) return false;
                var cell = map.Cells[x, y];
                if (cell.Blocking()) return false; // Any blocking cell fails
                if (x == x1 && y == y1) break;
                e2 = 2 * err;
                if (e2 >= dy) { err += dy; x += sx; }
                if (e2 <= dx) { err += dx; y += sy; }
            }
            return true;
        }
    }
}

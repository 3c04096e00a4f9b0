/*
 * Finds a route between two tiles on a MapControl grid using A* search with eight-way moves.
 * FindPath takes the cheapest node from a sorted open set and expands it through GetNeighbors,
 * which drops tiles that are off the map or blocking, and drops diagonal moves that would cut past
 * a blocked corner. Each step costs one plus ComputeDynamicPenalty, which adds cost near live
 * monsters only when AvoidMonsterRadius and AvoidMonsterWeight are both positive, so set them
 * before pathing. When the goal is reached, Reconstruct follows the Parent links back to build the
 * path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Client.Scenes.Views;

namespace Client.Models
{
    public sealed class Pathfinder
    {
        private readonly MapControl _map;

        // Dynamic penalty/avoidance inputs (set these before pathing)
        public int AvoidMonsterRadius { get; set; } = 0;  // in tiles
        public int AvoidMonsterWeight { get; set; } = 0;  // extra g-cost per "unit" near monsters

        public Pathfinder(MapControl map)
        {
            _map = map ?? throw new ArgumentNullException(nameof(map));
        }

        // Returns path from start to goal inclusive, using A* algorithm.
        public List<Point> FindPath(Point start, Point goal, int maxIterations = 5000)
        {
            // Min-heap by F, tie-breaks by H then location for determinism
            var open = new SortedSet<(int F, int H, Point P)>(
                Comparer<(int F, int H, Point P)>.Create((a, b) =>
                {
                    // SortedSet treats a zero comparison as a duplicate and would drop the entry,
                    // so ties on F and H fall through to the coordinates to keep different tiles
                    // with equal costs as separate entries.
                    int c = a.F.CompareTo(b.F); if (c != 0) return c;
                    c = a.H.CompareTo(b.H); if (c != 0) return c;
                    if (a.P.X != b.P.X) return a.P.X.CompareTo(b.P.X);
                    return a.P.Y.CompareTo(b.P.Y);
                }));

            var nodes = new Dictionary<Point, Node>();
            var closed = new HashSet<Point>();

            var startNode = new Node { Location = start, G = 0, H = Heuristic(start, goal) };
            nodes[start] = startNode;
            open.Add((startNode.F, startNode.H, start));

            int iterations = 0;

            // Hitting maxIterations ends the loop, and the result is then the same empty list as
            // when no route exists.
            while (open.Count > 0 && iterations++ < maxIterations)
            {
                var (_, _, current) = open.Min;
                open.Remove(open.Min);

                var node = nodes[current];
                // If start equals goal, the first pop returns a one-element list holding start.
                if (node.Location == goal)
                    return Reconstruct(node);

                closed.Add(node.Location);

                foreach (var nbr in GetNeighbors(node.Location))
                {
                    // Every step costs at least 1, and Chebyshev distance changes by at most 1 per
                    // move, so a tile already expanded cannot be reached more cheaply later.
                    if (closed.Contains(nbr)) continue;

                    // base step cost + dynamic penalty (≥ 1 always)
                    int step = 1 + ComputeDynamicPenalty(nbr);

                    int tentativeG = node.G + step;

                    if (!nodes.TryGetValue(nbr, out var nnode))
                    {
                        nnode = new Node { Location = nbr, G = tentativeG, H = Heuristic(nbr, goal), Parent = node };
                        nodes[nbr] = nnode;
                        open.Add((nnode.F, nnode.H, nbr));
                    }
                    else if (tentativeG < nnode.G)
                    {
                        // update path via open set reinsertion
                        open.Remove((nnode.F, nnode.H, nnode.Location));
                        // The old tuple is removed before G changes because F is part of the set
                        // key, and a changed F would no longer match the stored entry.
                        nnode.G = tentativeG;
                        nnode.Parent = node;
                        open.Add((nnode.F, nnode.H, nnode.Location));
                    }
                }
            }
            return new List<Point>(); // no path
        }

        private static int Heuristic(Point a, Point b)
        {
            // Chebyshev (allows 8-way movement)
            return Math.Max(Math.Abs(a.X - b.X), Math.Abs(a.Y - b.Y));
        }

        private IEnumerable<Point> GetNeighbors(Point p)
        {
            var candidates = new[]
            {
        new Point(p.X,     p.Y - 1),
        new Point(p.X + 1, p.Y),
        new Point(p.X,     p.Y + 1),
        new Point(p.X - 1, p.Y),
        new Point(p.X + 1, p.Y - 1),
        new Point(p.X + 1, p.Y + 1),
        new Point(p.X - 1, p.Y + 1),
        new Point(p.X - 1, p.Y - 1)
    };

            foreach (var c in candidates)
            {
                if (c.X < 0 || c.Y < 0 || c.X >= _map.Width || c.Y >= _map.Height) continue;

                var dx = c.X - p.X;
                var dy = c.Y - p.Y;

                // A diagonal move needs both orthogonal tiles beside it to be open; moving from
                // (5,5) to (6,4) requires (6,5) and (5,4) to be in bounds and not blocking.
                if (dx != 0 && dy != 0)
                {
                    var side1 = new Point(p.X + dx, p.Y);
                    var side2 = new Point(p.X, p.Y + dy);
                    if (side1.X < 0 || side1.Y < 0 || side1.X >= _map.Width || side1.Y >= _map.Height) continue;
                    if (side2.X < 0 || side2.Y < 0 || side2.X >= _map.Width || side2.Y >= _map.Height) continue;
                    if (_map.Cells[side1.X, side1.Y].Blocking() || _map.Cells[side2.X, side2.Y].Blocking()) continue;
                }

                if (_map.Cells[c.X, c.Y].Blocking()) continue;

                yield return c;
            }
        }

        private int ComputeDynamicPenalty(Point p)
        {
            // A zero or negative radius or weight turns avoidance off, so each step costs exactly
            // 1.
            if (AvoidMonsterRadius <= 0 || AvoidMonsterWeight <= 0) return 0;

            int penalty = 0;

            var r = AvoidMonsterRadius;
            // The scan box is clipped to the map edges, so monsters just outside the map bounds
            // are never counted.
            var minX = Math.Max(0, p.X - r);
            var maxX = Math.Min(_map.Width - 1, p.X + r);
            var minY = Math.Max(0, p.Y - r);
            var maxY = Math.Min(_map.Height - 1, p.Y + r);

            for (int y = minY; y <= maxY; y++)
            for (int x = minX; x <= maxX; x++)
            {
                var cell = _map.Cells[x, y];
                if (cell?.Objects == null) continue;

                for (int i = 0; i < cell.Objects.Count; i++)
                {
                    var ob = cell.Objects[i];
                    if (ob == null) continue;
                    // only live monsters
                    if (ob.Race != Library.ObjectType.Monster) continue;
                    if (ob.Dead) continue;

                    int d = Math.Max(Math.Abs(x - p.X), Math.Abs(y - p.Y));
                    // Inside the square box d never exceeds r, so falloff is at least 1; with r=3
                    // and weight 10, a monster on the tile adds 40, one at distance 1 adds 30, and
                    // one at distance 3 adds 10, summed for every monster found.
                    int falloff = Math.Max(0, r - d + 1); // inside radius
                    penalty += falloff * AvoidMonsterWeight;
                }
            }

            return penalty;
        }
        
        private static List<Point> Reconstruct(Node node)
        {
            var path = new List<Point>();
            // Only the start node has a null Parent, so the walk runs from goal back to start, and
            // reversing it puts start first.
            for (var n = node; n != null; n = n.Parent) path.Add(n.Location);
            path.Reverse();
            return path;
        }

        // A* node
        private sealed class Node : IComparable<Node>
        {
            public Point Location;
            public int G; // cost from start
            public int H; // heuristic to goal
            public Node Parent;

            public int F => G + H;

            public int CompareTo(Node other)
            {
                var f = F.CompareTo(other.F);
                if (f != 0) return f;
                return H.CompareTo(other.H);
            }
        }
    }
}

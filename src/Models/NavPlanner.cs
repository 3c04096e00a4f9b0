/*
 * Plans a route with A* over a NavGraph. Start and goal are snapped to their closest graph nodes,
 * the graph is searched between them, and the path comes back as node locations. The exact start
 * and goal points are not added. An optional wall penalty adds cost for entering nodes near
 * blocking cells. It applies only when Map is set and both the radius and the weight are positive.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Library;
using Client.Scenes.Views;
using Library.SystemModels;

namespace Client.Models
{
    public sealed class NavPlanner
    {
        private readonly NavGraph _graph;
        private MapControl _map;
        /// <summary>
        /// Map is read only by the wall-penalty calculation. Leaving it null turns the penalty off.
        /// </summary>
        public MapControl Map { get => _map; set => _map = value; }

        // Soft-avoidance of dangerous regions near walls
        public int WallProximityRadius { get; set; } = 0; // 0 disables penalty
        /// <summary>
        /// The weight multiplies a closeness score. With radius 2 and weight 3, entering a node
        /// whose nearest blocking cell is 1 away costs 2×3 = 6 extra.
        /// </summary>
        public int WallProximityWeight { get; set; } = 0; // per-step small extra cost

        public NavPlanner(NavGraph graph)
        {
            _graph = graph;
        }

        /// <summary>
        /// Returns an empty list when there is no graph, the graph has no nodes, or the goal can't
        /// be reached. If start and goal snap to the same node, the result is that single point.
        /// </summary>
        public List<Point> Plan(Point start, Point goal)
        {
            if (_graph == null) return new List<Point>();

            // Find nearest nodes in graph
            var startNode = _graph.FindClosest(start);
            var goalNode = _graph.FindClosest(goal);
            if (startNode == null || goalNode == null) return new List<Point>();

            var path = AStar(startNode, goalNode);
            if (path.Count == 0) return new List<Point>();

            var points = new List<Point>();
            foreach (var n in path) points.Add(n.Location);
            return points;
        }

        // A* search on node graph
        private List<NavNode> AStar(NavNode start, NavNode goal)
        {
            // Open set ordered by f, then h, then node id
            var open = new SortedSet<(int f, int h, int id)>(
                Comparer<(int f, int h, int id)>.Create((a, b) =>
                {
                    // Ordering is by lower f, then lower h (nearer the goal), then id. The id
                    // tie-break matters because the SortedSet treats keys that compare equal as
                    // the same key and would drop a second node with equal f and h.
                    int cmp = a.f.CompareTo(b.f);
                    if (cmp != 0) return cmp;
                    cmp = a.h.CompareTo(b.h);
                    if (cmp != 0) return cmp;
                    return a.id.CompareTo(b.id);
                }));

            // Holds one wrapper per discovered node id. The open-set key for a node must match its
            // wrapper's current F and H exactly for Remove to find it.
            var nodeMap = new Dictionary<int, NodeWrap>();
            var closed = new HashSet<int>();

            var gid = goal.Id;

            // init
            var startWrap = new NodeWrap { Node = start, G = 0, H = Functions.Distance(start.Location, goal.Location) };
            nodeMap[start.Id] = startWrap;
            open.Add((startWrap.F, startWrap.H, start.Id));

            while (open.Count > 0)
            {
                // Takes the lowest-F entry. The goal is accepted when it is removed from the open
                // set, not when it is first discovered.
                var minKey = open.Min;
                open.Remove(minKey);
                var currentWrap = nodeMap[minKey.id];
                if (currentWrap.Node.Id == gid)
                {
                    return Reconstruct(currentWrap);
                }

                closed.Add(currentWrap.Node.Id);
                foreach (var neighbor in _graph.Neighbors(currentWrap.Node))
                {
                    var n = neighbor.node;
                    int step = neighbor.cost;
                    // Closed nodes are never reopened. Their cost is final once they have been
                    // expanded.
                    if (closed.Contains(n.Id)) continue;

                    // The penalty is charged for the node being entered. It is added on top of the
                    // edge cost, which is at least 1.
                    int penalty = ComputeWallPenalty(n.Location);
                    int tentativeG = currentWrap.G + step + penalty;

                    NodeWrap nWrap;
                    if (!nodeMap.TryGetValue(n.Id, out nWrap))
                    {
                        nWrap = new NodeWrap { Node = n, G = tentativeG, H = Functions.Distance(n.Location, goal.Location), Parent = currentWrap };
                        nodeMap[n.Id] = nWrap;
                        open.Add((nWrap.F, nWrap.H, n.Id));
                    }
                    else if (tentativeG < nWrap.G)
                    {
                        // remove old key
                        open.Remove((nWrap.F, nWrap.H, nWrap.Node.Id));
                        // The old key was removed before G changed, because F = G + H is part of
                        // the key. Re-adding it with the lower F keeps the open set and nodeMap in
                        // step.
                        nWrap.G = tentativeG;
                        nWrap.Parent = currentWrap;
                        open.Add((nWrap.F, nWrap.H, nWrap.Node.Id));
                    }
                }
            }

            // The open set is exhausted without reaching the goal, so the nodes are not connected.
            return new List<NavNode>();
        }

        private sealed class NodeWrap : IComparable<NodeWrap>
        {
            public NavNode Node;
            public int G, H;
            public NodeWrap Parent;
            /// <summary>
            /// F is the known cost G plus the distance estimate H to the goal.
            /// </summary>
            public int F => G + H;
            public int CompareTo(NodeWrap other)
            {
                int c = F.CompareTo(other.F);
                if (c != 0) return c;
                return H.CompareTo(other.H);
            }
        }

        /// <summary>
        /// Walks Parent links from the goal back to the start, whose Parent is null, then reverses
        /// the list so it runs start to goal.
        /// </summary>
        private static List<NavNode> Reconstruct(NodeWrap n)
        {
            var path = new List<NavNode>();
            for (var cur = n; cur != null; cur = cur.Parent)
            {
                path.Add(cur.Node);
            }
            path.Reverse();
            return path;
        }

        /// <summary>
        /// Finds the nearest blocking cell by Chebyshev distance within a square window around p.
        /// It returns (radius − distance + 1) × weight, or 0 if no cell in the window blocks. With
        /// radius 3 and weight 2, a distance of 1 gives 3×2 = 6, a distance of 3 gives 1×2 = 2, and
        /// a blocking cell at p itself gives 4×2 = 8.
        /// </summary>
        private int ComputeWallPenalty(Point p)
        {
            if (Map == null || WallProximityRadius <= 0 || WallProximityWeight <= 0) return 0;
            int radius = WallProximityRadius;
            int minX = Math.Max(0, p.X - radius), maxX = Math.Min(Map.Width - 1, p.X + radius);
            int minY = Math.Max(0, p.Y - radius), maxY = Math.Min(Map.Height - 1, p.Y + radius);
            int minDist = int.MaxValue;
            for (int y = minY; y <= maxY; y++)
            {
                for (int x = minX; x <= maxX; x++)
                {
                    var cell = Map.Cells[x, y];
                    if (cell.Blocking())
                    {
                        int d = Math.Max(Math.Abs(x - p.X), Math.Abs(y - p.Y));
                        if (d < minDist) minDist = d;
                    }
                }
            }
            if (minDist == int.MaxValue) return 0;
            int closeness = Math.Max(0, radius - minDist + 1);
            return closeness * WallProximityWeight;
        }
    }
}

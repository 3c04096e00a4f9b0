/*
 * Holds a navigation graph of nodes and edges that serializes to JSON. Build must run after
 * loading or changing Nodes or Edges, because TryGetNode and Neighbors read private lookup tables
 * that Build fills. Each stored edge is treated as two-way.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Newtonsoft.Json;

namespace Client.Models
{
    public sealed class NavNode
    {
        public int Id { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
        [JsonIgnore]
        public Point Location => new Point(X, Y);
    }

    public sealed class NavEdge
    {
        public int From { get; set; }
        public int To { get; set; }
        public int Cost { get; set; } = 1;
    }

    public sealed class NavGraph
    {
        public List<NavNode> Nodes { get; set; } = new List<NavNode>();
        public List<NavEdge> Edges { get; set; } = new List<NavEdge>();

        private Dictionary<int, NavNode> _idToNode;
        private Dictionary<int, List<NavEdge>> _adj;

        /// <summary>
        /// Duplicate node Ids make ToDictionary throw. Each edge is added in both directions: A→B
        /// with cost 5 gives A the entry A→B (5) and B the entry B→A (5).
        /// </summary>
        public void Build()
        {
            _idToNode = Nodes.ToDictionary(n => n.Id, n => n);
            _adj = new Dictionary<int, List<NavEdge>>();
            foreach (var e in Edges)
            {
                if (!_adj.TryGetValue(e.From, out var l)) _adj[e.From] = l = new List<NavEdge>();
                l.Add(e);
                // undirected
                if (!_adj.TryGetValue(e.To, out l)) _adj[e.To] = l = new List<NavEdge>();
                l.Add(new NavEdge { From = e.To, To = e.From, Cost = e.Cost });
            }
        }

        public bool TryGetNode(int id, out NavNode node) => _idToNode.TryGetValue(id, out node);

        /// <summary>
        /// Edges that point to an Id missing from Nodes are skipped. Costs below 1 are raised to 1,
        /// so a stored 0 or -3 is yielded as 1.
        /// </summary>
        public IEnumerable<(NavNode node, int cost)> Neighbors(NavNode node)
        {
            if (!_adj.TryGetValue(node.Id, out var list)) yield break;
            foreach (var e in list)
            {
                if (_idToNode.TryGetValue(e.To, out var n)) yield return (n, System.Math.Max(1, e.Cost));
            }
        }

        /// <summary>
        /// Linear scan over all nodes. It returns null when Nodes is empty, and on equal distances
        /// the earlier node in the list wins.
        /// </summary>
        public NavNode FindClosest(Point p)
        {
            NavNode best = null;
            int bestD = int.MaxValue;
            foreach (var n in Nodes)
            {
                int d = Library.Functions.Distance(p, n.Location);
                if (d < bestD) { bestD = d; best = n; }
            }
            return best;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Client.Controls
{
    /// <summary>A node of a DXTreeControl: its text, what it stands for (Tag), and its children.</summary>
    public sealed class DXTreeNode
    {
        public string Text { get; }
        public object Tag { get; }
        public List<DXTreeNode> Children { get; } = new List<DXTreeNode>();

        public DXTreeNode(string text, object tag)
        {
            Text = text;
            Tag = tag;
        }
    }

    /// <summary>
    /// A folder tree, one row a shown node, VisibleRows at a time (the wheel scrolls). A click selects the node and opens
    /// or closes its children. Which nodes are open and which is selected is kept by their path of texts across SetNodes.
    /// </summary>
    public class DXTreeControl : DXControl
    {
        private const int RowHeight = 18, Indent = 12;

        public int VisibleRows { get; set; } = 10;
        public DXTreeNode SelectedNode { get; private set; }
        public event EventHandler SelectedNodeChanged;

        private List<DXTreeNode> _nodes = new List<DXTreeNode>();
        private readonly HashSet<string> _expanded = new HashSet<string>();
        private string _selectedPath;
        private int _scroll;

        public DXTreeControl()
        {
            Border = true;
            BackColour = Color.FromArgb(16, 16, 16);
            MouseWheel += (o, e) =>
            {
                _scroll -= Math.Sign(e.Delta);
                Rebuild();
            };
        }

        public void SetNodes(List<DXTreeNode> nodes)
        {
            _nodes = nodes ?? new List<DXTreeNode>();
            SelectedNode = Shown().FirstOrDefault(x => x.Path == _selectedPath).Node;
            Rebuild();
        }

        /// <summary>The nodes shown, in order, with their depth and path: the top ones, and the children of each open node.</summary>
        private IEnumerable<(DXTreeNode Node, int Depth, string Path)> Shown()
        {
            Stack<(DXTreeNode, int, string)> stack = new Stack<(DXTreeNode, int, string)>(_nodes.AsEnumerable().Reverse().Select(x => (x, 0, x.Text)));
            while (stack.Count > 0)
            {
                (DXTreeNode node, int depth, string path) = stack.Pop();
                yield return (node, depth, path);
                if (_expanded.Contains(path))
                    foreach (DXTreeNode child in node.Children.AsEnumerable().Reverse())
                        stack.Push((child, depth + 1, path + "/" + child.Text));
            }
        }

        private void Rebuild()
        {
            foreach (DXControl row in Controls.ToArray())
                row.Dispose();

            List<(DXTreeNode Node, int Depth, string Path)> shown = Shown().ToList();
            _scroll = Math.Max(0, Math.Min(_scroll, shown.Count - VisibleRows));

            int y = 1;
            foreach ((DXTreeNode node, int depth, string path) in shown.Skip(_scroll).Take(VisibleRows))
            {
                DXButton row = new DXButton
                {
                    Parent = this,
                    Border = false,
                    BackColour = node == SelectedNode ? Color.FromArgb(80, 80, 125) : Color.Empty,
                    Location = new Point(1, y),
                    Size = new Size(Size.Width - 2, RowHeight),
                    Label = { Text = (node.Children.Count == 0 ? "  " : _expanded.Contains(path) ? "- " : "+ ") + node.Text, DrawFormat = TextFormatFlags.VerticalCenter },
                };
                row.Label.Location = new Point(3 + depth * Indent, 0);
                row.MouseWheel += (o, e) => OnMouseWheel(e);
                row.MouseClick += (o, e) => Select(node, path);
                y += RowHeight;
            }
        }

        private void Select(DXTreeNode node, string path)
        {
            if (!_expanded.Remove(path) && node.Children.Count > 0) _expanded.Add(path);

            bool changed = SelectedNode != node;
            SelectedNode = node;
            _selectedPath = path;
            Rebuild();
            if (changed) SelectedNodeChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

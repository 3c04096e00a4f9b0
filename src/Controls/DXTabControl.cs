using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Client.Controls
{
    /// <summary>Pages (DXTab) under a row of their buttons; the selected page is shown, the others hidden.</summary>
    public class DXTabControl : DXControl
    {
        public const int HeaderHeight = 22;

        private DXTab _selectedTab;
        public DXTab SelectedTab
        {
            get => _selectedTab;
            set
            {
                if (_selectedTab == value) return;
                _selectedTab = value;
                foreach (DXTab tab in Controls.OfType<DXTab>())
                {
                    tab.Visible = tab == value;
                    tab.TabButton.BackColour = tab == value ? Color.FromArgb(100, 80, 50) : Color.FromArgb(60, 50, 40);
                }
                SelectedTabChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler SelectedTabChanged;

        /// <summary>Sizes a new page to the area under the buttons; the first page is selected.</summary>
        public void AddTab(DXTab tab)
        {
            tab.Location = new Point(0, HeaderHeight);
            tab.Size = new Size(Size.Width, Size.Height - HeaderHeight);
            tab.TabButton.Parent = this;
            tab.Visible = SelectedTab == null;
            if (SelectedTab == null) SelectedTab = tab;
        }

        /// <summary>Lines up the buttons of the pages whose button is shown, each as wide as its label's text needs.</summary>
        public override void Process()
        {
            int x = 0;
            foreach (DXTab tab in Controls.OfType<DXTab>().Where(tab => tab.TabButton.Visible))
            {
                DXLabel label = tab.TabButton.Label;
                tab.TabButton.Size = new Size(TextRenderer.MeasureText(label.Text, label.Font).Width + 10, tab.TabButton.Size.Height);
                tab.TabButton.Location = new Point(x, 0);
                x += tab.TabButton.Size.Width + 2;
            }
            base.Process();
        }
    }

    /// <summary>A page of a DXTabControl, chosen by its TabButton.</summary>
    public class DXTab : DXControl
    {
        public DXButton TabButton { get; }

        public DXTab()
        {
            TabButton = new DXButton { Size = new Size(100, DXTabControl.HeaderHeight - 2) };
            TabButton.MouseClick += (o, e) =>
            {
                if (Parent is DXTabControl tabs) tabs.SelectedTab = this;
            };
        }

        protected override void OnParentChanged()
        {
            base.OnParentChanged();
            (Parent as DXTabControl)?.AddTab(this);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing) TabButton.Dispose();
        }
    }
}

/*
 * Builds a window whose tab control fills the client area and holds a single MilestoneTab labelled
 * Titles.
 */
using System.Drawing;
using Client.Controls;
using Client.UserModels;

namespace Client.Scenes.Views
{
    /// <summary>The milestones window: the character's titles, on a milestone tab.</summary>
    public sealed class MilestoneDialog : DXWindow
    {
        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public DXTabControl Tabs;
        public MilestoneTab Tab;

        public MilestoneDialog()
        {
            TitleLabel.Text = "Milestones";
            Movable = true;
            // The height leaves room for the tab header plus 345 pixels of tab content.
            SetClientSize(new Size(540, DXTabControl.HeaderHeight + 345));

            // This is created after SetClientSize so that it takes the final client area.
            Tabs = new DXTabControl { Parent = this, Location = ClientArea.Location, Size = ClientArea.Size };
            Tab = new MilestoneTab { Parent = Tabs, TabButton = { Label = { Text = "Titles" } } };
        }
    }
}

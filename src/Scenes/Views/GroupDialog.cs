using System.Collections.Generic;
using Client.Controls;
using Client.UserModels;

namespace Client.Scenes.Views
{
    /// <summary>The group window: the names of the character's group members (none while it is in no group).</summary>
    public sealed class GroupDialog : DXWindow
    {
        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public List<string> Members = new List<string>();
    }
}

using System.Collections.Generic;
using Client.Controls;
using Client.UserModels;
using Library;

namespace Client.Scenes.Views
{
    /// <summary>The companion storage: the companions the character keeps, as the server sends them.</summary>
    public sealed class NPCCompanionStorageDialog : DXWindow
    {
        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public List<ClientUserCompanion> Companions = new List<ClientUserCompanion>();
    }
}

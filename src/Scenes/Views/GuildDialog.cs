using Client.Controls;
using Client.UserModels;
using Library;

namespace Client.Scenes.Views
{
    /// <summary>The guild window: the character's guild, as the server sends it.</summary>
    public sealed class GuildDialog : DXWindow
    {
        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public ClientGuildInfo GuildInfo;
    }
}

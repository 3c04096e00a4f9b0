using Client.Controls;
using Library.SystemModels;

namespace Client.Scenes.Views
{
    /// <summary>The map the character is on.</summary>
    public sealed class MapControl : DXControl
    {
        public MapInfo MapInfo { get; set; }
    }
}

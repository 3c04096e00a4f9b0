using System.Drawing;

namespace Client.Models
{
    public class MapObject
    {
        /// <summary>The player's own character, also reached as GameScene.Game.User.</summary>
        public static UserObject User;

        public string Name { get; set; }
        public Point CurrentLocation { get; set; }
    }
}

using System.Drawing;
using Library;

namespace Client.Models
{
    public class MapObject
    {
        /// <summary>The player's own character, also reached as GameScene.Game.User.</summary>
        public static UserObject User;

        public uint ObjectID { get; set; }
        public string Name { get; set; }
        public ObjectType Race { get; set; }
        public bool Dead { get; set; }
        public Point CurrentLocation { get; set; }
    }

    public sealed class NPCObject : MapObject
    {
        public NPCObject() => Race = ObjectType.NPC;
    }

    /// <summary>An action an object is to carry out: what, facing where, from which cell, and its details.</summary>
    public sealed class ObjectAction
    {
        public MirAction Action { get; }
        public MirDirection Direction { get; }
        public Point Location { get; }
        public object[] Extra { get; }

        public ObjectAction(MirAction action, MirDirection direction, Point location, params object[] extra)
        {
            Action = action;
            Direction = direction;
            Location = location;
            Extra = extra;
        }
    }
}

using System;
using System.Drawing;

namespace Library
{
    /// <summary>Something the server places on the character's map: an NPC or a monster.</summary>
    public sealed class ClientMapObject
    {
        public uint ObjectID { get; set; }
        public string Name { get; set; }
        public ObjectType Race { get; set; }
        public Point Location { get; set; }
    }

    /// <summary>A spell the character knows: its cost and when it can next be cast.</summary>
    public sealed class ClientUserMagic
    {
        public int Cost { get; set; }
        public DateTime NextCast { get; set; }
    }
}

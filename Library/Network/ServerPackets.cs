using System.Drawing;

namespace Library.Network.ServerPackets
{
    /// <summary>
    /// Sent once to a client that connects: the character it plays. Its arrival creates the game scene.
    /// </summary>
    public sealed class StartInformation : Packet
    {
        public string Name { get; set; }
        public MirClass Class { get; set; }
        public int Level { get; set; }
        public long Gold { get; set; }
        public long HuntGold { get; set; }
        public long GameGold { get; set; }
        public int MapIndex { get; set; }
        public Point Location { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    /// <summary>A server announcement, shown in the scene's banner for Duration seconds.</summary>
    public sealed class ScrollingMessage : Packet
    {
        public string Message { get; set; }
        public int Duration { get; set; }
    }

    /// <summary>Broadcast when a player reaches a level.</summary>
    public sealed class LevelUpAnnouncement : Packet
    {
        public string Name { get; set; }
        public int Level { get; set; }
        public int FaceIndex { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    public sealed class HelpInfo : Packet
    {
        public System.Collections.Generic.List<ClientHelpCategory> Categories { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    /// <summary>The world events running now; sent at start and whenever one changes.</summary>
    public sealed class WorldEventInfo : Packet
    {
        public System.Collections.Generic.List<ClientWorldEventInfo> Events { get; set; }
    }

    public sealed class CalendarInfo : Packet
    {
        public System.Collections.Generic.List<ClientCalendarEventInfo> Events { get; set; }
    }
}

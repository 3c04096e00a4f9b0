using System;
using System.Collections.Generic;
using MirDB;

namespace Library
{
    /// <summary>A world event: its kill objectives and the time it has left (in the game data, the time it runs for).</summary>
    public sealed class ClientWorldEventInfo : DBObject
    {
        public string EventName { get; set; }
        public string Description { get; set; }
        public TimeSpan TimeRemaining { get; set; }
        public List<ClientWorldEventMonster> Monsters { get; set; }
    }

    public sealed class ClientWorldEventMonster
    {
        public string MonsterName { get; set; }
        public int CurrentKills { get; set; }
        public int RequiredKills { get; set; }
    }
}

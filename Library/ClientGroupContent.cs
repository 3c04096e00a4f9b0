using MirDB;

namespace Library
{
    /// <summary>An instance players teleport into: its levels and party sizes, and (in the game data) its map.</summary>
    public sealed class ClientInstanceInfo : DBObject
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int MinPlayers { get; set; }
        public int MaxPlayers { get; set; }
        public int CurrentPlayers { get; set; }
        public int MinLevel { get; set; }
        public int MaxLevel { get; set; }
        public bool Enabled { get; set; }
        public int MapIndex { get; set; }
    }

    /// <summary>A party looking for members for an instance.</summary>
    public sealed class PartyFinderEntryInfo
    {
        public string LeaderName { get; set; }
        public string InstanceName { get; set; }
        public int SlotsNeeded { get; set; }
        public string Comment { get; set; }
    }

    public enum LFGActivityType : byte
    {
        Questing,
        Leveling,
        Dungeon,
        Other,
    }

    /// <summary>A group looking for members: from what level, for what.</summary>
    public sealed class LFGEntryInfo
    {
        public string LeaderName { get; set; }
        public int RequiredLevel { get; set; }
        public LFGActivityType ActivityType { get; set; }
        public int SlotsNeeded { get; set; }
        public string Comment { get; set; }
    }

    public enum HorseRaceAbilityType
    {
        Dash,
        SlowBomb,
    }
}

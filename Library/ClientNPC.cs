using System;
using System.Collections.Generic;
using MirDB;

namespace Library
{
    public enum GrandCompany
    {
        None,
        OrderOfTheFlame,
        LegionOfTheTide,
        WardensOfTheWild,
    }

    public enum BeastTribe
    {
        None,
        Curaic,
        Aurean,
        Firetech,
        Watertech,
        Wood,
    }

    public enum BeastTribeRank
    {
        None,
        Neutral,
        Recognized,
        Friendly,
        Trusted,
        Respected,
        Honored,
    }

    /// <summary>What a dice bet pays on: three dice are rolled.</summary>
    public enum DiceBetType
    {
        SingleNumber,
        Sum,
        Doubles,
        Triples,
        Even,
        Odd,
        High,
        Low,
        SnakeEyes,
        Boxcars,
        AnySeven,
        AnyEleven,
    }

    [Flags]
    public enum GuildPermission
    {
        None = 0,
        Leader = 1,
        EditNotice = 2,
        AddMember = 4,
        RemoveMember = 8,
        Storage = 16,
        FundsControl = 32,
        All = Leader | EditNotice | AddMember | RemoveMember | Storage | FundsControl,
    }

    /// <summary>A grand company reward: an item for seals, from a company rank.</summary>
    public sealed class CompanyRewardEntry : DBObject
    {
        public int ItemIndex { get; set; }
        public long ItemCount { get; set; }
        public int RequiredRank { get; set; }
        public long CostSeals { get; set; }
    }

    /// <summary>A beast tribe reward: an item for seals, shown with the tribe rank it belongs to.</summary>
    public sealed class BeastTribeRewardEntry : DBObject
    {
        public int ItemIndex { get; set; }
        public long ItemCount { get; set; }
        public BeastTribeRank RequiredRank { get; set; }
        public long CostSeals { get; set; }
    }

    /// <summary>The character's guild, with the rights the character has in it and its territory.</summary>
    public sealed class ClientGuildInfo
    {
        public string GuildName { get; set; }
        public GuildPermission Permission { get; set; }
        public long GuildFunds { get; set; }
        public int GuildTerritory { get; set; }
        public DateTime GuildTerritoryExpiry { get; set; }
        public int GuildTerritoryLevel { get; set; }
        public long GuildTerritoryExperience { get; set; }
        public bool IsRental { get; set; }
        public List<ClientGuildMemberInfo> Members { get; set; } = new List<ClientGuildMemberInfo>();
    }

    /// <summary>A guild member; ObjectID 0 while offline.</summary>
    public sealed class ClientGuildMemberInfo
    {
        public string Name { get; set; }
        public uint ObjectID { get; set; }
    }
}

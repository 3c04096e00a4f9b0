using System;
using System.Collections.Generic;
using MirDB;

namespace Library
{
    /// <summary>A companion the character keeps: its level, its dispatch stats and its battle stats by level.</summary>
    public sealed class ClientUserCompanion
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public int Level { get; set; }
        public int DispatchSpeed { get; set; }
        public int DispatchFortune { get; set; }
        public int DispatchStrength { get; set; }
        public Stats Level3 { get; set; }
        public Stats Level5 { get; set; }
        public Stats Level7 { get; set; }
        public Stats Level10 { get; set; }
        public Stats Level11 { get; set; }
        public Stats Level13 { get; set; }
        public Stats Level15 { get; set; }
        public Stats Level17 { get; set; }
        public Stats Level19 { get; set; }
        public Stats Level21 { get; set; }
        public Stats Level23 { get; set; }
        public Stats Level25 { get; set; }
        public Stats PotStats { get; set; }
    }

    /// <summary>A slot of one of the character's grids, and how many of its item.</summary>
    public sealed class CellLinkInfo
    {
        public GridType GridType { get; set; }
        public int Slot { get; set; }
        public long Count { get; set; }
    }

    /// <summary>A map companions can be sent to: how long it takes, who may go, and what it pays.</summary>
    public sealed class ClientDispatchMap : DBObject
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public TimeSpan Duration { get; set; }
        public int RequiredDispatchLevel { get; set; }
        public int MinCompanionLevel { get; set; }
        public int MinCompanions { get; set; }
        public int MaxCompanions { get; set; }
        public int SuccessRate { get; set; }
        public int BaseGold { get; set; }
        public int BaseExperience { get; set; }
        public string RewardText { get; set; }
    }

    public sealed class ClientDispatchCompanion
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public int Level { get; set; }
        public int Speed { get; set; }
        public int Fortune { get; set; }
        public int Strength { get; set; }
        public string CharacterName { get; set; }
        public bool Dispatched { get; set; }
    }

    /// <summary>An item a dispatch brings back.</summary>
    public sealed class ClientDispatchItem
    {
        public int ItemIndex { get; set; }
        public long Count { get; set; }
    }

    /// <summary>What the character knows of a beast: its kills, and whether it has learned to summon it.</summary>
    public sealed class ClientBeastmasterProgress
    {
        public int MonsterIndex { get; set; }
        public long KillCount { get; set; }
        public bool Learned { get; set; }
    }
}

/*
 * Holds the island sanctuary's status rows: a ten-step pioneer rank, and one class each for gather
 * zones, crop plots, the pasture, daily tasks and workshop recipes. The classes hold no logic.
 * Each Can flag sits beside the facts it relates to, such as an unlocked region, a rank met,
 * standing in place or time remaining, and is set by whoever fills the row rather than worked out
 * here.
 */
using System;

namespace Library
{
    /// <summary>
    /// Pioneer1 has the value 0 and Pioneer10 the value 9, so a rank cast to int is one less than
    /// the number in its name.
    /// </summary>
    public enum IslandSanctuaryRank
    {
        Pioneer1,
        Pioneer2,
        Pioneer3,
        Pioneer4,
        Pioneer5,
        Pioneer6,
        Pioneer7,
        Pioneer8,
        Pioneer9,
        Pioneer10,
    }

    /// <summary>A gather zone of the island: whether it can be reached and gathered now.</summary>
    public sealed class IslandSanctuaryNodeStatus
    {
        public string Label { get; set; }
        public string GatherType { get; set; }
        public bool RegionUnlocked { get; set; }
        public bool RankMet { get; set; }
        public int MinRank { get; set; }
        public TimeSpan CooldownRemaining { get; set; }
        public bool StandingInRegion { get; set; }
        public bool CanGather { get; set; }
    }

    public sealed class IslandSanctuaryCropPlotStatus
    {
        public string Label { get; set; }
        public string CropName { get; set; }
        /// <summary>
        /// Planted, ReadyToHarvest and GrowRemaining are separate values, and nothing here keeps
        /// them in step.
        /// </summary>
        public bool Planted { get; set; }
        public bool ReadyToHarvest { get; set; }
        public TimeSpan GrowRemaining { get; set; }
        public bool StandingInPlot { get; set; }
        public bool CanPlant { get; set; }
        public bool CanHarvest { get; set; }
    }

    public sealed class IslandSanctuaryPastureStatus
    {
        public bool Configured { get; set; }
        public bool Fed { get; set; }
        public bool ReadyToCollect { get; set; }
        public TimeSpan CollectRemaining { get; set; }
        public string FeedItemName { get; set; }
        public bool StandingInPasture { get; set; }
        public bool CanFeed { get; set; }
        public bool CanCollect { get; set; }
    }

    public sealed class IslandSanctuaryDailyTaskStatus
    {
        public int TaskIndex { get; set; }
        public string Description { get; set; }
        public int CurrentCount { get; set; }
        public int RequiredCount { get; set; }
        public long ExpReward { get; set; }
        public bool Claimed { get; set; }
        public bool CanClaim { get; set; }
    }

    public sealed class IslandSanctuaryWorkshopRecipeStatus
    {
        public int RecipeIndex { get; set; }
        public string Label { get; set; }
        public bool CanCraft { get; set; }
    }
}

/*
 * Defines the kinds and states of a kill contract, and the board row that carries one contract
 * with its monster, counts, gold reward and the track records of its poster and accepter.
 */
namespace Library
{
    public enum ContractType
    {
        Normal,
        Boss,
        QuestAssist,
    }

    public enum ContractStatus
    {
        Open,
        Accepted,
        Completed,
        Expired,
    }

    /// <summary>A kill contract on the board, with the standing of who posted it and who took it.</summary>
    public sealed class ContractBoardEntry
    {
        public int ContractIndex { get; set; }
        public ContractType ContractType { get; set; }
        public string MonsterName { get; set; }
        public int Progress { get; set; }
        public int RequiredCount { get; set; }
        public long RewardGold { get; set; }
        public ContractStatus Status { get; set; }
        public bool IsMine { get; set; }
        public bool IsAcceptedByMe { get; set; }
        /// <summary>
        /// CanAccept and CanDelete are plain values here, not worked out from Status or IsMine, so
        /// whoever builds the entry decides them.
        /// </summary>
        public bool CanAccept { get; set; }
        public bool CanDelete { get; set; }
        public string PosterName { get; set; }
        public int PosterHunterCompletions { get; set; }
        public int PosterPosterCompletions { get; set; }
        public int PosterUnfilledExpired { get; set; }
        public string AccepterName { get; set; }
        public int AccepterHunterCompletions { get; set; }
        public int AccepterPosterCompletions { get; set; }
    }
}

using MirDB;

namespace Library
{
    /// <summary>A Triple Triad card: its four side values, its art, and (in the game data) how many of it the character owns.</summary>
    public sealed class ClientTripleTriadCard : DBObject
    {
        public int CardIndex { get; set; }
        public int ImageIndex { get; set; }
        public string CardName { get; set; }
        public int TopValue { get; set; }
        public int RightValue { get; set; }
        public int BottomValue { get; set; }
        public int LeftValue { get; set; }
        public int Quantity { get; set; }
    }

    /// <summary>A card on the Triple Triad board: where, which art, whose, and its side values.</summary>
    public sealed class ClientTripleTriadGridCard
    {
        public int GridX { get; set; }
        public int GridY { get; set; }
        public int CardIndex { get; set; }
        public bool IsPlayer1Card { get; set; }
        public int TopValue { get; set; }
        public int RightValue { get; set; }
        public int BottomValue { get; set; }
        public int LeftValue { get; set; }
    }

    public enum TripleTriadGameResult
    {
        Win,
        Lose,
        Draw,
    }

    public enum CardCollectionLeaderboardType
    {
        TotalCards,
        UniqueCards,
        PlayerWins,
    }

    public sealed class CardCollectionLeaderboardEntry
    {
        public int Rank { get; set; }
        public string CharacterName { get; set; }
        public int Count { get; set; }
        public bool Online { get; set; }
    }
}

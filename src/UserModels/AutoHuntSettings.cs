using MirDB;

namespace Client.UserModels
{
    /// <summary>The auto-hunt settings, kept in the client's settings file (CEnvir.Session); only the first row is used.</summary>
    public sealed class AutoHuntSettings : DBObject
    {
        public bool AutoRevive { get; set; }
        public bool BuyPotions { get; set; }
        public bool BuyAmulets { get; set; }
        public bool BuyPoisons { get; set; }
        public int HpPotionThreshold { get; set; }
        public int MpPotionThreshold { get; set; }
        public int BuyPotionCount { get; set; }
        public int BuyHealingPotionCount { get; set; }
        public int BuyManaPotionCount { get; set; }
        public int BuyAmuletCount { get; set; }
        public int BuyPoisonGreenCount { get; set; }
        public int BuyPoisonRedCount { get; set; }
        /// <summary>The indices of the spells auto-hunt may cast, separated by commas.</summary>
        public string AutoMagicList { get; set; }
    }
}

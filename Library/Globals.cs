using System.IO;
using Library.SystemModels;
using MirDB;

namespace Library
{
    /// <summary>The game data, loaded from one file that client and server share (Data/GameData.json).</summary>
    public static class Globals
    {
        public static DBCollection<ClientHelpCategory> HelpCategoryList = new DBCollection<ClientHelpCategory>();
        public static DBCollection<ClientWorldEventInfo> WorldEventInfoList = new DBCollection<ClientWorldEventInfo>();
        public static DBCollection<ClientCalendarEventInfo> CalendarEventInfoList = new DBCollection<ClientCalendarEventInfo>();
        public static DBCollection<ItemInfo> ItemInfoList = new DBCollection<ItemInfo>();
        public static DBCollection<StoreInfo> StoreInfoList = new DBCollection<StoreInfo>();
        public static DBCollection<ClientDailyLoginReward> DailyLoginRewardList = new DBCollection<ClientDailyLoginReward>();
        public static DBCollection<WeeklyChallengeEntry> WeeklyChallengeList = new DBCollection<WeeklyChallengeEntry>();
        public static DBCollection<ClientSeasonPassInfo> SeasonPassInfoList = new DBCollection<ClientSeasonPassInfo>();

        /// <summary>The slots of a character's inventory.</summary>
        public const int InventorySize = 40;

        public static string DataFile => Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Data", "GameData.json");

        public static void Load(string fileName)
        {
            Session session = new Session(fileName);
            HelpCategoryList = session.GetCollection<ClientHelpCategory>();
            WorldEventInfoList = session.GetCollection<ClientWorldEventInfo>();
            CalendarEventInfoList = session.GetCollection<ClientCalendarEventInfo>();
            ItemInfoList = session.GetCollection<ItemInfo>();
            StoreInfoList = session.GetCollection<StoreInfo>();
            DailyLoginRewardList = session.GetCollection<ClientDailyLoginReward>();
            WeeklyChallengeList = session.GetCollection<WeeklyChallengeEntry>();
            SeasonPassInfoList = session.GetCollection<ClientSeasonPassInfo>();
        }
    }
}

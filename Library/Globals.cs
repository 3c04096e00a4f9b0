/*
 * Keeps each game data collection in a static field and fills them all from one file. Every field
 * starts as an empty collection, so reads before Load find no entries instead of null. Load opens
 * one Session on the given file and assigns each field the collection of its type from that
 * session. Lookups elsewhere, such as ClientUserItem.Info and ClientUserMonster.Info, search these
 * fields by Index, so they see whichever collection the field holds at the time they run.
 */
using System.IO;
using Library.SystemModels;
using MirDB;

namespace Library
{
    /// <summary>The game data, loaded from one file that client and server share (Data/GameData.json).</summary>
    public static class Globals
    {
        /// <summary>
        /// Load assigns each field the session's collection instead of adding to this one, so code
        /// that kept a reference to a field's earlier value does not see the loaded entries.
        /// </summary>
        public static DBCollection<ClientHelpCategory> HelpCategoryList = new DBCollection<ClientHelpCategory>();
        public static DBCollection<ClientWorldEventInfo> WorldEventInfoList = new DBCollection<ClientWorldEventInfo>();
        public static DBCollection<ClientCalendarEventInfo> CalendarEventInfoList = new DBCollection<ClientCalendarEventInfo>();
        public static DBCollection<ItemInfo> ItemInfoList = new DBCollection<ItemInfo>();
        public static DBCollection<StoreInfo> StoreInfoList = new DBCollection<StoreInfo>();
        public static DBCollection<ClientDailyLoginReward> DailyLoginRewardList = new DBCollection<ClientDailyLoginReward>();
        public static DBCollection<WeeklyChallengeEntry> WeeklyChallengeList = new DBCollection<WeeklyChallengeEntry>();
        public static DBCollection<ClientSeasonPassInfo> SeasonPassInfoList = new DBCollection<ClientSeasonPassInfo>();
        public static DBCollection<MonsterInfo> MonsterInfoList = new DBCollection<MonsterInfo>();
        public static DBCollection<AchievementInfo> AchievementInfoList = new DBCollection<AchievementInfo>();
        public static DBCollection<MilestoneInfo> MilestoneInfoList = new DBCollection<MilestoneInfo>();
        public static DBCollection<ParagonInfoStat> ParagonInfoStatList = new DBCollection<ParagonInfoStat>();
        public static DBCollection<ClientUserHuntLog> HuntLogList = new DBCollection<ClientUserHuntLog>();
        public static DBCollection<ClientHeroPathQuest> HeroPathQuestList = new DBCollection<ClientHeroPathQuest>();
        public static DBCollection<ClientHeroPathMilestone> HeroPathMilestoneList = new DBCollection<ClientHeroPathMilestone>();
        public static DBCollection<ClientHeroPathShopItem> HeroPathShopList = new DBCollection<ClientHeroPathShopItem>();
        public static DBCollection<ClientTripleTriadCard> TripleTriadCardList = new DBCollection<ClientTripleTriadCard>();
        public static DBCollection<ClientDispatchMap> DispatchMapList = new DBCollection<ClientDispatchMap>();
        public static DBCollection<CompanyRewardEntry> CompanyRewardList = new DBCollection<CompanyRewardEntry>();
        public static DBCollection<BeastTribeRewardEntry> BeastTribeRewardList = new DBCollection<BeastTribeRewardEntry>();
        public static DBCollection<BrimetixForgeRecipeInfo> BrimetixForgeRecipeInfoList = new DBCollection<BrimetixForgeRecipeInfo>();
        public static DBCollection<MapInfo> MapInfoList = new DBCollection<MapInfo>();
        public static DBCollection<ClientInstanceInfo> InstanceInfoList = new DBCollection<ClientInstanceInfo>();
        public static DBCollection<CraftingRecipeInfo> CraftingRecipeInfoList = new DBCollection<CraftingRecipeInfo>();
        public static DBCollection<CraftingLevelInfo> CraftingLevelInfoList = new DBCollection<CraftingLevelInfo>();
        public static DBCollection<ClientUserRecipe> ProfessionRecipeList = new DBCollection<ClientUserRecipe>();
        public static DBCollection<ClientUserCodex> CodexList = new DBCollection<ClientUserCodex>();

        /// <summary>The slots of a character's inventory.</summary>
        public const int InventorySize = 40;

        /// <summary>
        /// Built from the application's base directory rather than the working directory, so it
        /// points to the same file however the process is started; Load takes any path, and nothing
        /// in it falls back to this one.
        /// </summary>
        public static string DataFile => Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Data", "GameData.json");

        /// <summary>
        /// All twenty-seven fields are assigned from the same session, so one call swaps the whole
        /// data set; a second call opens a new session on the file and replaces them all again.
        /// </summary>
        public static void Load(string fileName)
        {
            Session session = new Session(fileName);
            HelpCategoryList = session.GetCollection<ClientHelpCategory>();
            WorldEventInfoList = session.GetCollection<ClientWorldEventInfo>();
            CalendarEventInfoList = session.GetCollection<ClientCalendarEventInfo>();
            // ClientUserItem.Info caches the ItemInfo it finds, so an item that looked up its info
            // before a reload keeps the old object until Complete clears the cache.
            ItemInfoList = session.GetCollection<ItemInfo>();
            StoreInfoList = session.GetCollection<StoreInfo>();
            DailyLoginRewardList = session.GetCollection<ClientDailyLoginReward>();
            WeeklyChallengeList = session.GetCollection<WeeklyChallengeEntry>();
            SeasonPassInfoList = session.GetCollection<ClientSeasonPassInfo>();
            // ClientUserMonster.Info has no cache and runs a FirstOrDefault search of this list on
            // every read, so it follows a reload straight away; an index with no entry gives null.
            MonsterInfoList = session.GetCollection<MonsterInfo>();
            AchievementInfoList = session.GetCollection<AchievementInfo>();
            MilestoneInfoList = session.GetCollection<MilestoneInfo>();
            ParagonInfoStatList = session.GetCollection<ParagonInfoStat>();
            HuntLogList = session.GetCollection<ClientUserHuntLog>();
            HeroPathQuestList = session.GetCollection<ClientHeroPathQuest>();
            HeroPathMilestoneList = session.GetCollection<ClientHeroPathMilestone>();
            HeroPathShopList = session.GetCollection<ClientHeroPathShopItem>();
            TripleTriadCardList = session.GetCollection<ClientTripleTriadCard>();
            DispatchMapList = session.GetCollection<ClientDispatchMap>();
            CompanyRewardList = session.GetCollection<CompanyRewardEntry>();
            BeastTribeRewardList = session.GetCollection<BeastTribeRewardEntry>();
            BrimetixForgeRecipeInfoList = session.GetCollection<BrimetixForgeRecipeInfo>();
            MapInfoList = session.GetCollection<MapInfo>();
            InstanceInfoList = session.GetCollection<ClientInstanceInfo>();
            CraftingRecipeInfoList = session.GetCollection<CraftingRecipeInfo>();
            CraftingLevelInfoList = session.GetCollection<CraftingLevelInfo>();
            ProfessionRecipeList = session.GetCollection<ClientUserRecipe>();
            CodexList = session.GetCollection<ClientUserCodex>();
        }
    }
}

using System.Drawing;

namespace Library.Network.ServerPackets
{
    /// <summary>
    /// Sent once to a client that connects: the character it plays. Its arrival creates the game scene.
    /// </summary>
    public sealed class StartInformation : Packet
    {
        public string Name { get; set; }
        public MirClass Class { get; set; }
        public int Level { get; set; }
        public long Gold { get; set; }
        public long HuntGold { get; set; }
        public long GameGold { get; set; }
        public int MapIndex { get; set; }
        public Point Location { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    /// <summary>A server announcement, shown in the scene's banner for Duration seconds.</summary>
    public sealed class ScrollingMessage : Packet
    {
        public string Message { get; set; }
        public int Duration { get; set; }
    }

    /// <summary>Broadcast when a player reaches a level.</summary>
    public sealed class LevelUpAnnouncement : Packet
    {
        public string Name { get; set; }
        public int Level { get; set; }
        public int FaceIndex { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    public sealed class HelpInfo : Packet
    {
        public System.Collections.Generic.List<ClientHelpCategory> Categories { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    /// <summary>The world events running now; sent at start and whenever one changes.</summary>
    public sealed class WorldEventInfo : Packet
    {
        public System.Collections.Generic.List<ClientWorldEventInfo> Events { get; set; }
    }

    public sealed class CalendarInfo : Packet
    {
        public System.Collections.Generic.List<ClientCalendarEventInfo> Events { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    /// <summary>A line for the chat log: a result or a refusal.</summary>
    public sealed class Chat : Packet
    {
        public string Text { get; set; }
        public MessageType Type { get; set; }
    }

    /// <summary>Every item the character holds, each at its Slot; sent at start and after every change.</summary>
    public sealed class InventoryInfo : Packet
    {
        public System.Collections.Generic.List<ClientUserItem> Items { get; set; }
    }

    /// <summary>The character's balances, after they change.</summary>
    public sealed class GoldChanged : Packet
    {
        public long Gold { get; set; }
        public long HuntGold { get; set; }
        public long GameGold { get; set; }
    }

    public sealed class GameStoreFavourites : Packet
    {
        public System.Collections.Generic.List<int> Favourites { get; set; }
    }

    public sealed class GameStoreFavourite : Packet
    {
        public int Index { get; set; }
        public bool Favourited { get; set; }
    }

    /// <summary>The best-selling store entries, best first.</summary>
    public sealed class GameStoreTopItems : Packet
    {
        public System.Collections.Generic.List<int> Items { get; set; }
    }

    public sealed class DailyLoginInfo : Packet
    {
        public System.DateTime WeekStart { get; set; }
        public bool[] ClaimedDays { get; set; }
        public int CurrentDay { get; set; }
        public System.Collections.Generic.List<ClientDailyLoginReward> Rewards { get; set; }
    }

    public sealed class WeeklyChallengeInfo : Packet
    {
        public System.DateTime WeekStartDate { get; set; }
        /// <summary>The day after the week's last day.</summary>
        public System.DateTime WeekEndDate { get; set; }
        public System.Collections.Generic.List<WeeklyChallengeEntry> Entries { get; set; }
    }

    public sealed class SeasonPassInfo : Packet
    {
        public ClientSeasonPassInfo SeasonPass { get; set; }
        public ClientUserSeasonPass UserProgress { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    public sealed class HeroPathInfo : Packet
    {
        public string EventName { get; set; }
        public string Description { get; set; }
        public int Coins { get; set; }
        public int CompletedCount { get; set; }
        public System.Collections.Generic.List<ClientHeroPathQuest> Quests { get; set; }
        public System.Collections.Generic.List<ClientHeroPathMilestone> Milestones { get; set; }
        public System.Collections.Generic.List<ClientHeroPathShopItem> Shop { get; set; }
    }

    /// <summary>The character's paragon level and the points spent on each stat; sent at start and after a point is spent.</summary>
    public sealed class ParagonInfo : Packet
    {
        public int ParagonLevel { get; set; }
        public Stats SpentStats { get; set; }
    }

    /// <summary>The character's achievement progress and kill counts; sent at start and after they change.</summary>
    public sealed class AchievementProgressInfo : Packet
    {
        public System.Collections.Generic.List<ClientAchievementProgress> Progress { get; set; }
        public System.Collections.Generic.List<ClientUserMonster> Monsters { get; set; }
    }

    /// <summary>The character's milestones; sent at start and after one changes.</summary>
    public sealed class MilestoneList : Packet
    {
        public System.Collections.Generic.List<ClientUserMilestone> Milestones { get; set; }
    }

    /// <summary>The character has just earned a milestone's title.</summary>
    public sealed class MilestoneAchieved : Packet
    {
        public SystemModels.MilestoneInfo Info { get; set; }
    }

    public sealed class HuntLogInfo : Packet
    {
        public System.Collections.Generic.List<ClientUserHuntLog> HuntLogs { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    /// <summary>
    /// A Triple Triad game: GameState 0 waiting, 1 player 1 to move, 2 player 2 to move, 3 ended. Hands and board cards
    /// carry the cards' image indices.
    /// </summary>
    public sealed class TripleTriadGameState : Packet
    {
        public byte GameState { get; set; }
        public string Player1Name { get; set; }
        public string Player2Name { get; set; }
        public System.Collections.Generic.List<ClientTripleTriadGridCard> Grid { get; set; } = new System.Collections.Generic.List<ClientTripleTriadGridCard>();
        public System.Collections.Generic.List<int> Player1Hand { get; set; }
        public System.Collections.Generic.List<int> Player2Hand { get; set; }
        public int Player1Score { get; set; }
        public int Player2Score { get; set; }
    }

    /// <summary>Every card, with how many the character owns.</summary>
    public sealed class TripleTriadCardList : Packet
    {
        public System.Collections.Generic.List<ClientTripleTriadCard> Cards { get; set; }
    }

    public sealed class TripleTriadDeck : Packet
    {
        public System.Collections.Generic.List<int> CardIndices { get; set; }
    }

    /// <summary>Another player challenges the character.</summary>
    public sealed class TripleTriadInvite : Packet
    {
        public string PlayerName { get; set; }
        public uint ChallengerObjectID { get; set; }
    }

    /// <summary>The end of the character's game, from its side.</summary>
    public sealed class TripleTriadGameEnd : Packet
    {
        public TripleTriadGameResult Result { get; set; }
        public string Message { get; set; }
    }

    public sealed class CardCollectionLeaderboard : Packet
    {
        public int Total { get; set; }
        public CardCollectionLeaderboardType Type { get; set; }
        public int StartIndex { get; set; }
        public System.Collections.Generic.List<CardCollectionLeaderboardEntry> Entries { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    /// <summary>The character's companions and the active one; sent at start and after one changes.</summary>
    public sealed class UserCompanions : Packet
    {
        public System.Collections.Generic.List<ClientUserCompanion> Companions { get; set; }
        public int ActiveIndex { get; set; }
    }

    /// <summary>The dispatch: Status 0 idle, 1 out (Remaining of Duration left), 2 back with the pending rewards.</summary>
    public sealed class CompanionDispatchInfo : Packet
    {
        public System.Collections.Generic.List<ClientDispatchMap> Maps { get; set; }
        public System.Collections.Generic.List<ClientDispatchCompanion> Companions { get; set; }
        public System.Collections.Generic.List<int> SelectedCompanions { get; set; }
        public System.Collections.Generic.List<ClientDispatchItem> PendingItems { get; set; }
        public int Status { get; set; }
        public System.TimeSpan Remaining { get; set; }
        public System.TimeSpan Duration { get; set; }
        public int Level { get; set; }
        public long Experience { get; set; }
        public long RequiredExperience { get; set; }
        public string MapName { get; set; }
        public bool Success { get; set; }
        public long PendingGold { get; set; }
        public int PendingCompanionExperience { get; set; }
        public int PendingDispatchExperience { get; set; }
    }

    /// <summary>A pet in a pet battle.</summary>
    public sealed class ClientPetBattlePet
    {
        public string Name { get; set; }
        public int CurrentHP { get; set; }
        public int MaxHP { get; set; }
        public System.Collections.Generic.List<string> AbilityNames { get; set; }
    }

    /// <summary>A pet battle is offered: the character picks its team.</summary>
    public sealed class PetBattleTeamSelect : Packet
    {
        public int BattleId { get; set; }
    }

    public sealed class PetBattleBegin : Packet
    {
        public int BattleId { get; set; }
        public string OpponentName { get; set; }
        public System.Collections.Generic.List<ClientPetBattlePet> YourTeam { get; set; }
        public System.Collections.Generic.List<ClientPetBattlePet> TheirTeam { get; set; }
        public int ActiveA { get; set; }
        public int ActiveB { get; set; }
        public int Round { get; set; }
    }

    public sealed class PetBattleTurnResult : Packet
    {
        public System.Collections.Generic.List<int> YourTeamHP { get; set; }
        public System.Collections.Generic.List<int> TheirTeamHP { get; set; }
        public int ActiveA { get; set; }
        public int ActiveB { get; set; }
        public string Message { get; set; }
    }

    public sealed class PetBattleTurnStart : Packet
    {
        public int Round { get; set; }
    }

    public sealed class HeroInfo : Packet
    {
        public long Gold { get; set; }
        public bool HasHero { get; set; }
        public MirClass HeroClass { get; set; }
        public bool Summoned { get; set; }
    }

    /// <summary>What the character knows of each beast, and the portrait set for each monster.</summary>
    public sealed class BeastmasterInfo : Packet
    {
        public System.Collections.Generic.List<ClientBeastmasterProgress> Progress { get; set; }
        public System.Collections.Generic.Dictionary<int, int> Portraits { get; set; }
    }

    /// <summary>Whether the character may use the admin tools.</summary>
    public sealed class AdminTools : Packet
    {
        public bool CanUseAdminTools { get; set; }
    }

    public sealed class WardrobeInfo : Packet
    {
        public System.Collections.Generic.List<ClientWardrobeSet> Sets { get; set; }
    }

    /// <summary>A saved outfit.</summary>
    public sealed class ClientWardrobeSet
    {
        public int Slot { get; set; }
        public string Name { get; set; }
        public System.Collections.Generic.List<ClientWardrobeItem> Items { get; set; }
    }

    /// <summary>An item of an outfit, by its (int) EquipmentSlot: its user item index, and the item while the character still has it.</summary>
    public sealed class ClientWardrobeItem
    {
        public int EquipmentSlot { get; set; }
        public int ItemIndex { get; set; }
        public ClientUserItem Item { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    public sealed class CastleTaxInfo : Packet
    {
        public string CastleName { get; set; }
        public long TaxAmount { get; set; }
    }

    /// <summary>The character's class, after it changes.</summary>
    public sealed class ClassChanged : Packet
    {
        public MirClass Class { get; set; }
    }

    /// <summary>The dice table: the last roll, the bet and its target, what it won, and a message.</summary>
    public sealed class DiceInfo : Packet
    {
        public int Dice1 { get; set; }
        public int Dice2 { get; set; }
        public int Dice3 { get; set; }
        public long BetAmount { get; set; }
        public long WinAmount { get; set; }
        public DiceBetType BetType { get; set; }
        public int TargetNumber { get; set; }
        public bool IsActive { get; set; }
        public string Message { get; set; }
    }

    /// <summary>The higher-or-lower table: the number to beat, the stake and the last win.</summary>
    public sealed class GamblingInfo : Packet
    {
        public int CurrentNumber { get; set; }
        public long BetAmount { get; set; }
        public long WinAmount { get; set; }
    }

    public sealed class GuildInfo : Packet
    {
        public ClientGuildInfo Info { get; set; }
    }

    /// <summary>The character's grand company, rank and seals.</summary>
    public sealed class CompanyInfo : Packet
    {
        public GrandCompany GrandCompany { get; set; }
        public int CompanyRank { get; set; }
        public long Company { get; set; }
    }

    public sealed class CompanyRewards : Packet
    {
        public System.Collections.Generic.List<CompanyRewardEntry> Entries { get; set; }
    }

    public sealed class BeastTribeRewards : Packet
    {
        public System.Collections.Generic.List<BeastTribeRewardEntry> Entries { get; set; }
    }

    /// <summary>The character's beast tribe, its rank and reputation there, and today's tribe quests.</summary>
    public sealed class BeastTribeStatus : Packet
    {
        public BeastTribe Tribe { get; set; }
        public BeastTribeRank Rank { get; set; }
        public long Reputation { get; set; }
        public int DailyCompleted { get; set; }
        public int DailyLimit { get; set; }
    }

    public sealed class DiceDuelStart : Packet
    {
        public int DuelId { get; set; }
        public string OpponentName { get; set; }
        public int BetAmount { get; set; }
    }

    public sealed class DiceDuelResult : Packet
    {
        public int YourTotal { get; set; }
        public int TheirTotal { get; set; }
        public string WinnerName { get; set; }
        public int GoldChange { get; set; }
        public bool YouWon { get; set; }
    }

    public sealed class DiceDuelCancelled : Packet
    {
    }
}

namespace Library.Network.ServerPackets
{
    public sealed class NPCBrimetixDismantle : Packet
    {
        public System.Collections.Generic.List<CellLinkInfo> Links { get; set; }
        public bool Success { get; set; }
    }

    /// <summary>
    /// A promote: Processed unless it was refused; then Success (the equipment, UpdatedEquipment, is of the next grade,
    /// described by PromotedSnapshot), a failure (UpdatedEquipment unchanged) or EquipmentDestroyed.
    /// </summary>
    public sealed class NPCBrimetixPromote : Packet
    {
        public bool Processed { get; set; }
        public bool Success { get; set; }
        public bool EquipmentDestroyed { get; set; }
        public CellLinkInfo Equipment { get; set; }
        public CellLinkInfo SpiritMaterial { get; set; }
        public CellLinkInfo SteelMaterial { get; set; }
        public ClientUserItem UpdatedEquipment { get; set; }
        public BrimetixPromotedItemSnapshot PromotedSnapshot { get; set; }
    }

    public sealed class NPCBrimetixCraft : Packet
    {
        public bool Success { get; set; }
    }

    /// <summary>The item info of a promoted item, which the game data does not hold.</summary>
    public sealed class BrimetixPromotedItemSnapshot
    {
        public int InfoIndex { get; set; }
        public string ItemName { get; set; }
        public Rarity Rarity { get; set; }
        public int Image { get; set; }
        public ItemType ItemType { get; set; }
        public int RequiredAmount { get; set; }
        public RequiredClass RequiredClass { get; set; }
        public RequiredGender RequiredGender { get; set; }
        public Stats BaseStats { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    /// <summary>The infos of the promoted items the character holds; sent at start, before the inventory.</summary>
    public sealed class BrimetixSnapshots : Packet
    {
        public System.Collections.Generic.List<BrimetixPromotedItemSnapshot> Snapshots { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    public sealed class InstanceList : Packet
    {
        public System.Collections.Generic.List<ClientInstanceInfo> Instances { get; set; }
    }

    public sealed class PartyFinderList : Packet
    {
        public System.Collections.Generic.List<PartyFinderEntryInfo> Entries { get; set; }
    }

    public sealed class TeleportResult : Packet
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    /// <summary>The character is on another map, or another place of its map.</summary>
    public sealed class MapChanged : Packet
    {
        public int MapIndex { get; set; }
        public System.Drawing.Point Location { get; set; }
    }

    /// <summary>A place the character can return to through the vortex.</summary>
    public sealed class ClientVortexPoint
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public System.Drawing.Point Location { get; set; }
    }

    public sealed class VortexList : Packet
    {
        public System.Collections.Generic.List<ClientVortexPoint> Points { get; set; }
    }

    /// <summary>The rift under way: Progress in percent.</summary>
    public sealed class RiftProgressUpdate : Packet
    {
        public float Progress { get; set; }
        public int RiftLevel { get; set; }
        public System.TimeSpan? TimeRemaining { get; set; }
        public bool GuardianSpawned { get; set; }
    }

    public sealed class RiftGuardianSpawned : Packet
    {
        public string GuardianName { get; set; }
    }

    public sealed class RiftCompleted : Packet
    {
        public bool Success { get; set; }
        public System.TimeSpan CompletionTime { get; set; }
    }

    public sealed class MoBaArenaQueueUpdate : Packet
    {
        public bool ArenaConfigured { get; set; }
        public bool YouAreQueued { get; set; }
        public int QueueCount { get; set; }
        public int RequiredCount { get; set; }
        public int MaxPlayersPerTeam { get; set; }
        public bool MatchInProgress { get; set; }
    }

    public sealed class ChocoboRaceQueueUpdate : Packet
    {
        public bool RaceConfigured { get; set; }
        public bool YouAreQueued { get; set; }
        public bool RaceInProgress { get; set; }
        public int QueueCount { get; set; }
        public int MaxPlayers { get; set; }
        public int RequiredCount { get; set; }
        public int Laps { get; set; }
        public int CheckpointCount { get; set; }
    }

    /// <summary>The character's race as it runs.</summary>
    public sealed class ChocoboRaceState : Packet
    {
        public bool Active { get; set; }
        public bool MovementLocked { get; set; }
        public bool AbilitiesEnabled { get; set; }
        public bool IsPractice { get; set; }
        public System.TimeSpan DashBoostRemaining { get; set; }
        public System.TimeSpan DashCooldownRemaining { get; set; }
        public System.TimeSpan SlowBombCooldownRemaining { get; set; }
        public int Lap { get; set; }
        public int TotalLaps { get; set; }
        public int NextCheckpoint { get; set; }
        public int CheckpointCount { get; set; }
        public int Place { get; set; }
        public int RacersRemaining { get; set; }
        public System.TimeSpan TimeRemaining { get; set; }
    }

    public sealed class ChocoboRaceResult
    {
        public bool DidNotFinish { get; set; }
        public string Name { get; set; }
        public int Place { get; set; }
        public System.TimeSpan FinishTime { get; set; }
    }

    public sealed class ChocoboRaceResults : Packet
    {
        public System.Collections.Generic.List<ChocoboRaceResult> Results { get; set; }
    }

    public sealed class LFGList : Packet
    {
        public System.Collections.Generic.List<LFGEntryInfo> Entries { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    /// <summary>Items the character keeps in storage.</summary>
    public sealed class StorageInfo : Packet
    {
        public System.Collections.Generic.List<ClientUserItem> Items { get; set; }
    }

    public sealed class CraftingState : Packet
    {
        public int Level { get; set; }
        public long Experience { get; set; }
        public int FavouriteRecipeIndex { get; set; }
    }

    public sealed class CraftingStarted : Packet
    {
        public System.TimeSpan Duration { get; set; }
    }

    public sealed class CraftingEnded : Packet
    {
        public int Level { get; set; }
        public long Experience { get; set; }
        public CraftingResult Result { get; set; }
        public bool Interrupted { get; set; }
    }

    public sealed class ProfessionInfo : Packet
    {
        public System.Collections.Generic.List<ClientUserProfession> Professions { get; set; }
        public System.Collections.Generic.List<ClientUserRecipe> Recipes { get; set; }
    }

    public sealed class RecipeLearned : Packet
    {
        public int RecipeIndex { get; set; }
        public string RecipeName { get; set; }
    }

    public sealed class CodexInfo : Packet
    {
        public System.Collections.Generic.List<ClientUserCodex> Codexes { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    public sealed class ContractBoardList : Packet
    {
        public System.Collections.Generic.List<ContractBoardEntry> Entries { get; set; }
    }

    public sealed class ContractBoardSuggestedReward : Packet
    {
        public long SuggestedReward { get; set; }
        public long MinSuggestedReward { get; set; }
        public long MaxSuggestedReward { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    /// <summary>The character's island: rank and experience, where they are, and the state of each zone, plot, task and recipe.</summary>
    public sealed class IslandSanctuaryStatus : Packet
    {
        public bool Configured { get; set; }
        public bool OnIsland { get; set; }
        public IslandSanctuaryRank Rank { get; set; }
        public long Exp { get; set; }
        public long ExpToNext { get; set; }
        public bool PersonalInstance { get; set; }
        public bool IsVisitor { get; set; }
        public System.Collections.Generic.List<IslandSanctuaryNodeStatus> Nodes { get; set; }
        public System.Collections.Generic.List<IslandSanctuaryCropPlotStatus> CropPlots { get; set; }
        public IslandSanctuaryPastureStatus Pasture { get; set; }
        public System.Collections.Generic.List<IslandSanctuaryDailyTaskStatus> DailyTasks { get; set; }
        public System.Collections.Generic.List<IslandSanctuaryWorkshopRecipeStatus> WorkshopRecipes { get; set; }
        public int MaxVisitors { get; set; }
        public int VisitorCount { get; set; }
    }

    public sealed class IslandSanctuaryGatherResult : Packet
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }

    public sealed class IslandSanctuaryActionResult : Packet
    {
        public bool Success { get; set; }
        public string Message { get; set; }
    }
}

namespace Library.Network.ServerPackets
{
    /// <summary>The NPCs and monsters on the character's map.</summary>
    public sealed class MapObjects : Packet
    {
        public System.Collections.Generic.List<ClientMapObject> Objects { get; set; }
    }
}

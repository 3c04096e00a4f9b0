namespace Library.Network.ClientPackets
{
    /// <summary>Asks for the help categories; answered with S.HelpInfo.</summary>
    public sealed class HelpRequestInfo : Packet
    {
    }

    /// <summary>Asks for the calendar events; answered with S.CalendarInfo.</summary>
    public sealed class CalendarRequestInfo : Packet
    {
    }
}

namespace Library.Network.ClientPackets
{
    /// <summary>Buys Count of a game store entry, paid in hunt gold when UseHuntGold and the entry has a hunt gold price, else in game gold.</summary>
    public sealed class MarketPlaceStoreBuy : Packet
    {
        public int Index { get; set; }
        public long Count { get; set; }
        public bool UseHuntGold { get; set; }
    }

    /// <summary>Buys Count of a game store entry for the player named Recipient.</summary>
    public sealed class GameStoreGift : Packet
    {
        public int Index { get; set; }
        public long Count { get; set; }
        public bool UseHuntGold { get; set; }
        public string Recipient { get; set; }
    }

    /// <summary>Adds a game store entry to the favourites, or takes it out; answered with S.GameStoreFavourite.</summary>
    public sealed class GameStoreFavouriteToggle : Packet
    {
        public int Index { get; set; }
    }

    public sealed class DailyLoginRequestInfo : Packet
    {
    }

    public sealed class WeeklyChallengeRequestInfo : Packet
    {
    }

    public sealed class WeeklyChallengeClaimReward : Packet
    {
        public WeeklyChallengeType Type { get; set; }
    }

    public sealed class SeasonPassRequestInfo : Packet
    {
    }

    public sealed class SeasonPassPurchasePremium : Packet
    {
    }

    public sealed class SeasonPassClaimReward : Packet
    {
        public int Tier { get; set; }
        public bool IsPremium { get; set; }
    }
}

namespace Library.Network.ClientPackets
{
    public sealed class HeroPathRequestInfo : Packet
    {
    }

    /// <summary>Claims the hero path reward for RequiredCompletions quests; 0 claims every reward reached.</summary>
    public sealed class HeroPathClaimMilestone : Packet
    {
        public int RequiredCompletions { get; set; }
    }

    public sealed class HeroPathBuyShopItem : Packet
    {
        public int ShopIndex { get; set; }
        public int Amount { get; set; }
    }

    /// <summary>Spends a paragon point on the stat.</summary>
    public sealed class Paragon : Packet
    {
        public Stat Stat { get; set; }
    }

    public sealed class MilestoneClaim : Packet
    {
        public int Index { get; set; }
    }

    /// <summary>Wears the milestone's title (Active), or takes it off.</summary>
    public sealed class MilestoneActive : Packet
    {
        public int Index { get; set; }
        public bool Active { get; set; }
    }

    public sealed class HuntLogRequestInfo : Packet
    {
    }
}

namespace Library.Network.ClientPackets
{
    public sealed class TripleTriadRequestDeck : Packet
    {
    }

    public sealed class TripleTriadRequestCardList : Packet
    {
    }

    /// <summary>The deck: up to five card indices.</summary>
    public sealed class TripleTriadUpdateDeck : Packet
    {
        public System.Collections.Generic.List<int> CardIndices { get; set; }
    }

    public sealed class TripleTriadGameInvite : Packet
    {
        public string PlayerName { get; set; }
    }

    public sealed class TripleTriadGameInviteResponse : Packet
    {
        public uint ChallengerObjectID { get; set; }
        public bool Accepted { get; set; }
    }

    /// <summary>Whether other players may invite the character.</summary>
    public sealed class TripleTriadToggleInvites : Packet
    {
        public bool Enabled { get; set; }
    }

    /// <summary>Plays the card at CardIndex in the hand onto the board cell.</summary>
    public sealed class TripleTriadPlaceCard : Packet
    {
        public int CardIndex { get; set; }
        public int GridX { get; set; }
        public int GridY { get; set; }
    }

    public sealed class TripleTriadForfeit : Packet
    {
    }

    public sealed class CardCollectionLeaderboardRequest : Packet
    {
        public CardCollectionLeaderboardType Type { get; set; }
        public int StartIndex { get; set; }
    }
}

namespace Library.Network.ClientPackets
{
    public sealed class CompanionDispatchRequestInfo : Packet
    {
    }

    /// <summary>Sends the companions to the map.</summary>
    public sealed class CompanionDispatchStart : Packet
    {
        public int MapIndex { get; set; }
        public System.Collections.Generic.List<int> CompanionIndexes { get; set; }
    }

    public sealed class CompanionDispatchClaim : Packet
    {
    }

    /// <summary>Uses the stat pot at Link on the companion.</summary>
    public sealed class UseCompanionStatPot : Packet
    {
        public CellLinkInfo Link { get; set; }
        public int CompanionIndex { get; set; }
    }

    public sealed class PetBattleSubmitTeam : Packet
    {
        public int BattleId { get; set; }
        public System.Collections.Generic.List<int> CompanionIndices { get; set; }
    }

    /// <summary>One turn: the active pet's ability Index, or (IsSwitch) a switch to the team's pet Index.</summary>
    public sealed class PetBattleTurn : Packet
    {
        public int BattleId { get; set; }
        public bool IsSwitch { get; set; }
        public int Index { get; set; }
    }

    public sealed class PetBattleForfeit : Packet
    {
        public int BattleId { get; set; }
    }

    public sealed class HeroManagement : Packet
    {
        public HeroManagementAction Action { get; set; }
        public MirClass Class { get; set; }
    }

    public sealed class BeastmasterSummonPet : Packet
    {
        public int MonsterIndex { get; set; }
    }

    /// <summary>An admin sets the portrait shown for a monster (0: its own image).</summary>
    public sealed class SetBeastmasterPortrait : Packet
    {
        public int MonsterIndex { get; set; }
        public int PortraitIndex { get; set; }
    }

    public sealed class WardrobeRequestInfo : Packet
    {
    }

    /// <summary>Saves what the character wears as the outfit in Slot.</summary>
    public sealed class WardrobeSave : Packet
    {
        public int Slot { get; set; }
        public string Name { get; set; }
    }

    public sealed class WardrobeWear : Packet
    {
        public int Slot { get; set; }
    }

    public sealed class WardrobeClear : Packet
    {
        public int Slot { get; set; }
    }
}

namespace Library.Network.ClientPackets
{
    /// <summary>A chat line; lines that start with @ are commands to the server.</summary>
    public sealed class Chat : Packet
    {
        public string Text { get; set; }
    }

    /// <summary>The character talks to the NPC of that name: its buttons (NPCButton) go to it.</summary>
    public sealed class NPCCall : Packet
    {
        public string NPCName { get; set; }
    }

    /// <summary>A button of the NPC the character talks to.</summary>
    public sealed class NPCButton : Packet
    {
        public int ButtonID { get; set; }
        public string StringParam { get; set; }
    }

    public sealed class RequestCompanyRewards : Packet
    {
    }

    public sealed class RequestBeastTribeRewards : Packet
    {
    }

    public sealed class RequestBeastTribeStatus : Packet
    {
    }

    public sealed class SetBeastTribe : Packet
    {
        public BeastTribe Tribe { get; set; }
    }

    public sealed class CompanyRewardPurchase : Packet
    {
        public int Index { get; set; }
    }

    public sealed class BeastTribeRewardPurchase : Packet
    {
        public int Index { get; set; }
    }

    public sealed class DiceDuelChallenge : Packet
    {
        public string TargetName { get; set; }
        public int BetAmount { get; set; }
    }

    public sealed class DiceDuelRoll : Packet
    {
        public int DuelId { get; set; }
    }
}

namespace Library.Network.ClientPackets
{
    /// <summary>Dismantles the linked items of equipment into Brimetix spirit.</summary>
    public sealed class NPCBrimetixDismantle : Packet
    {
        public System.Collections.Generic.List<CellLinkInfo> Links { get; set; }
    }

    /// <summary>Promotes the equipment one grade, with spirit and steel.</summary>
    public sealed class NPCBrimetixPromote : Packet
    {
        public CellLinkInfo Equipment { get; set; }
        public CellLinkInfo SpiritMaterial { get; set; }
        public CellLinkInfo SteelMaterial { get; set; }
    }

    public sealed class NPCBrimetixCraft : Packet
    {
        public int RecipeIndex { get; set; }
        public CellLinkInfo Material1 { get; set; }
        public CellLinkInfo Material2 { get; set; }
    }
}

namespace Library.Network.ClientPackets
{
    public sealed class RequestInstanceList : Packet
    {
    }

    public sealed class TeleportToInstance : Packet
    {
        public int InstanceId { get; set; }
    }

    public sealed class LeaveInstance : Packet
    {
    }

    public sealed class RequestPartyFinderList : Packet
    {
    }

    public sealed class CreatePartyFinderEntry : Packet
    {
        public int InstanceId { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>Takes down the character's own party finder entry.</summary>
    public sealed class RemovePartyFinderEntry : Packet
    {
    }

    public sealed class PartyFinderApply : Packet
    {
        public string LeaderName { get; set; }
    }

    public sealed class RequestVortexList : Packet
    {
    }

    public sealed class VortexTeleport : Packet
    {
        public int VortexIndex { get; set; }
    }

    public sealed class VortexRemove : Packet
    {
        public int VortexIndex { get; set; }
    }

    public sealed class MoBaArenaQueueRequest : Packet
    {
    }

    public sealed class MoBaArenaQueueJoin : Packet
    {
    }

    public sealed class MoBaArenaQueueLeave : Packet
    {
    }

    public sealed class ChocoboRaceQueueRequest : Packet
    {
    }

    public sealed class ChocoboRaceQueueJoin : Packet
    {
    }

    public sealed class ChocoboRaceQueueLeave : Packet
    {
    }

    public sealed class ChocoboRacePracticeStart : Packet
    {
    }

    public sealed class HorseRaceAbility : Packet
    {
        public HorseRaceAbilityType Ability { get; set; }
    }

    public sealed class RequestLFGList : Packet
    {
    }

    public sealed class CreateLFGEntry : Packet
    {
        public int RequiredLevel { get; set; }
        public byte ActivityType { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>Takes down the character's own group entry.</summary>
    public sealed class RemoveLFGEntry : Packet
    {
    }

    public sealed class LFGApply : Packet
    {
        public string LeaderName { get; set; }
    }
}

namespace Library.Network.ClientPackets
{
    /// <summary>Starts crafting the recipe with the ingredients of its Design (1 to 3).</summary>
    public sealed class CraftingStart : Packet
    {
        public int RecipeIndex { get; set; }
        public int Design { get; set; }
    }

    public sealed class CraftingCancel : Packet
    {
    }

    public sealed class CraftingSetFavourite : Packet
    {
        public int RecipeIndex { get; set; }
    }

    public sealed class ProfessionRequestInfo : Packet
    {
    }

    public sealed class LearnRecipe : Packet
    {
        public int RecipeIndex { get; set; }
    }

    public sealed class CraftItem : Packet
    {
        public int RecipeIndex { get; set; }
        public int Amount { get; set; }
    }

    public sealed class CodexRequestInfo : Packet
    {
    }

    /// <summary>Registers the inventory item (its user item index) in the codex.</summary>
    public sealed class CodexRegisterItem : Packet
    {
        public int ItemIndex { get; set; }
    }
}

namespace Library.Network.ClientPackets
{
    public sealed class ContractBoardRequestInfo : Packet
    {
    }

    /// <summary>Posts a kill contract; the reward is held in escrow until it is done, or refunded when the post is deleted.</summary>
    public sealed class ContractBoardCreate : Packet
    {
        public int MonsterIndex { get; set; }
        public int RequiredCount { get; set; }
        public long RewardGold { get; set; }
        public int DurationHours { get; set; }
        public ContractType ContractType { get; set; }
        public bool AssistQuestProgress { get; set; }
    }

    public sealed class ContractBoardSuggestReward : Packet
    {
        public int MonsterIndex { get; set; }
        public int RequiredCount { get; set; }
        public ContractType ContractType { get; set; }
    }

    public sealed class ContractBoardAccept : Packet
    {
        public int ContractIndex { get; set; }
    }

    public sealed class ContractBoardDelete : Packet
    {
        public int ContractIndex { get; set; }
    }
}

namespace Library.Network.ClientPackets
{
    public sealed class RequestIslandSanctuaryStatus : Packet { }
    public sealed class EnterIslandSanctuary : Packet { }
    public sealed class LeaveIslandSanctuary : Packet { }
    public sealed class IslandSanctuaryGather : Packet { }
    public sealed class IslandSanctuaryPlantCrop : Packet { }
    public sealed class IslandSanctuaryHarvestCrop : Packet { }
    public sealed class IslandSanctuaryPastureFeed : Packet { }
    public sealed class IslandSanctuaryPastureCollect : Packet { }

    public sealed class IslandSanctuaryWorkshopCraft : Packet
    {
        public int RecipeIndex { get; set; }
    }

    public sealed class IslandSanctuaryClaimDaily : Packet
    {
        public int TaskIndex { get; set; }
    }

    public sealed class IslandSanctuaryInviteVisitor : Packet
    {
        public string CharacterName { get; set; }
    }
}

// Part of the stand-in game server (not the real one): the one character it plays the client as.
using System.Collections.Generic;
using System.Drawing;
using Library;

namespace Server
{
    public sealed class Character
    {
        public string Name = "Rowan";
        public MirClass Class = MirClass.Beastmaster;
        public int Level = 12;
        public long Gold = 1250000;
        public long HuntGold = 1500;
        /// <summary>Premium currency, bought with money: none, so purchases that need it are refused as unpaid.</summary>
        public long GameGold;
        public int MapIndex = StandInServer.StartMapIndex;
        public Point Location = new Point(20, 20);
        /// <summary>Company seals, the weekly challenges' reward.</summary>
        public long Company = 5000;
        public GrandCompany GrandCompany = GrandCompany.OrderOfTheFlame;
        public int CompanyRank = 3;
        public BeastTribe Tribe;
        public BeastTribeRank TribeRank;
        public long TribeReputation;

        /// <summary>The items held, each at its slot (Globals.InventorySize slots).</summary>
        public List<ClientUserItem> Inventory = new List<ClientUserItem>
        {
            new ClientUserItem { Index = 1, InfoIndex = 2, Count = 20, Slot = 0 },
            new ClientUserItem { Index = 2, InfoIndex = 4, Count = 5, Slot = 1 },
            new ClientUserItem { Index = 3, InfoIndex = 6, Count = 1, Slot = 2 },
            new ClientUserItem { Index = 4, InfoIndex = 14, Count = 3, Slot = 3 },
            new ClientUserItem { Index = 5, InfoIndex = 16, Count = 2, Slot = 4 },
            new ClientUserItem { Index = 6, InfoIndex = 17, Count = 1, Slot = 5 },
            new ClientUserItem { Index = 7, InfoIndex = 18, Count = 1, Slot = 6 },
            new ClientUserItem { Index = 8, InfoIndex = 19, Count = 1, Slot = 7 },
            new ClientUserItem { Index = 9, InfoIndex = 20, Count = 25, Slot = 8 },
            new ClientUserItem { Index = 12, InfoIndex = 21, Count = 2, Slot = 9 },
            new ClientUserItem { Index = 13, InfoIndex = 25, Count = 20, Slot = 10 },
            new ClientUserItem { Index = 14, InfoIndex = 26, Count = 8, Slot = 11 },
            new ClientUserItem { Index = 15, InfoIndex = 27, Count = 4, Slot = 12 },
            new ClientUserItem { Index = 16, InfoIndex = 29, Count = 3, Slot = 13 },
        };
        /// <summary>The items kept in storage (slots of their own).</summary>
        public List<ClientUserItem> Storage = new List<ClientUserItem>
        {
            new ClientUserItem { Index = 20, InfoIndex = 27, Count = 5, Slot = 0 },
            new ClientUserItem { Index = 21, InfoIndex = 28, Count = 10, Slot = 1 },
            new ClientUserItem { Index = 22, InfoIndex = 25, Count = 10, Slot = 2 },
        };

        public int CraftingLevel = 1;
        public long CraftingExperience;
        public int FavouriteRecipe;

        /// <summary>The character's professions: level and experience toward the next, by profession index.</summary>
        public List<ClientUserProfession> Professions = new List<ClientUserProfession>
        {
            new ClientUserProfession { ProfessionIndex = 1, ProfessionName = "Cooking", Level = 2, Experience = 40, MaxExperience = 200 },
            new ClientUserProfession { ProfessionIndex = 2, ProfessionName = "Mining", Level = 1, MaxExperience = 100 },
            new ClientUserProfession { ProfessionIndex = 3, ProfessionName = "Jewelcrafting", Level = 1, MaxExperience = 100 },
        };
        /// <summary>When each recipe was learned, by recipe index.</summary>
        public Dictionary<int, System.DateTime> LearnedRecipes = new Dictionary<int, System.DateTime> { [1] = new System.DateTime(2026, 11, 1) };
        /// <summary>The item indexes registered in each codex entry, by codex index.</summary>
        public Dictionary<int, List<int>> CodexRegistered = new Dictionary<int, List<int>>();
        /// <summary>The infos of the items promoted at Brimetix's forge, which the game data does not hold.</summary>
        public List<Library.Network.ServerPackets.BrimetixPromotedItemSnapshot> PromotedItems = new List<Library.Network.ServerPackets.BrimetixPromotedItemSnapshot>();
        /// <summary>The items worn.</summary>
        public Dictionary<EquipmentSlot, ClientUserItem> Equipment = new Dictionary<EquipmentSlot, ClientUserItem>
        {
            [EquipmentSlot.Weapon] = new ClientUserItem { Index = 10, InfoIndex = 5, Count = 1 },
            [EquipmentSlot.RingL] = new ClientUserItem { Index = 11, InfoIndex = 7, Count = 1 },
        };
        /// <summary>Saved outfits by wardrobe slot: a name, and the user item index worn in each equipment slot.</summary>
        public Dictionary<int, (string Name, Dictionary<EquipmentSlot, int> Items)> Wardrobe = new Dictionary<int, (string, Dictionary<EquipmentSlot, int>)>
        {
            [1] = ("Traveller", new Dictionary<EquipmentSlot, int> { [EquipmentSlot.Armour] = 3, [EquipmentSlot.Necklace] = 99 }),
        };
        public HashSet<int> StoreFavourites = new HashSet<int>();
        public HashSet<WeeklyChallengeType> WeeklyClaims = new HashSet<WeeklyChallengeType>();

        public int SeasonExperience = 3500;
        public bool SeasonPremium;
        public List<ClientSeasonPassClaim> SeasonClaims = new List<ClientSeasonPassClaim>();

        /// <summary>Kills by monster name.</summary>
        public Dictionary<string, long> Kills = new Dictionary<string, long>(System.StringComparer.OrdinalIgnoreCase) { ["Oma Warrior"] = 50, ["Deer"] = 12, ["Hen"] = 3 };
        public int ParagonLevel = 4;
        public Stats ParagonSpentStats = new Stats();
        public int HeroCoins = 120;
        public HashSet<int> HeroPathClaims = new HashSet<int>();
        /// <summary>Hero path shop items bought, by shop index.</summary>
        public Dictionary<int, int> HeroShopBought = new Dictionary<int, int>();
        /// <summary>When each milestone earned was earned, by milestone index.</summary>
        public Dictionary<int, System.DateTime> MilestonesEarned = new Dictionary<int, System.DateTime>();
        public HashSet<int> MilestonesClaimed = new HashSet<int>();
        public int ActiveMilestone;

        /// <summary>The Triple Triad deck: up to five card indices.</summary>
        public List<int> Deck = new List<int> { 1, 2, 3, 4, 5 };
        public bool TripleTriadInvites = true;
        public int TripleTriadWins;

        public List<ClientUserCompanion> Companions = new List<ClientUserCompanion>
        {
            new ClientUserCompanion { Index = 1, Name = "Biscuit", Level = 12, DispatchSpeed = 5, DispatchFortune = 3, DispatchStrength = 2, PotStats = new Stats(),
                Level3 = new Stats { Values = { [Stat.HP] = 100, [Stat.MinimumDC] = 3, [Stat.MaximumDC] = 8 } }, Level5 = new Stats { Values = { [Stat.MP] = 40, [Stat.MinimumAC] = 2, [Stat.MaximumAC] = 5 } } },
            new ClientUserCompanion { Index = 2, Name = "Pepper", Level = 8, DispatchSpeed = 10, DispatchFortune = 1, DispatchStrength = 4, PotStats = new Stats(),
                Level3 = new Stats { Values = { [Stat.HP] = 80, [Stat.MinimumDC] = 2, [Stat.MaximumDC] = 6 } } },
            new ClientUserCompanion { Index = 3, Name = "Hazel", Level = 15, DispatchSpeed = 2, DispatchFortune = 8, DispatchStrength = 6, PotStats = new Stats(),
                Level3 = new Stats { Values = { [Stat.HP] = 150, [Stat.MinimumDC] = 5, [Stat.MaximumDC] = 12, [Stat.MinimumMC] = 2, [Stat.MaximumMC] = 4 } }, Level7 = new Stats { Values = { [Stat.MinimumMR] = 1, [Stat.MaximumMR] = 3 } } },
            new ClientUserCompanion { Index = 4, Name = "Clover", Level = 5, DispatchSpeed = 1, DispatchFortune = 1, DispatchStrength = 1, PotStats = new Stats(),
                Level3 = new Stats { Values = { [Stat.HP] = 60, [Stat.MinimumDC] = 1, [Stat.MaximumDC] = 4 } } },
        };
        public int ActiveCompanion = 1;

        public int DispatchLevel = 1;
        public long DispatchExperience = 40;
        /// <summary>The dispatch out or back: its map, companions, when it returns and what it brings.</summary>
        public int DispatchMap;
        public List<int> DispatchCompanions = new List<int>();
        public System.DateTime DispatchStart, DispatchReturn;
        public bool DispatchSuccess, DispatchAnnounced;
        public long DispatchGold;
        public int DispatchCompanionExperience, DispatchExperienceGain;

        public bool HasHero, HeroSummoned;
        public MirClass HeroClass;

        public HashSet<int> LearnedBeasts = new HashSet<int> { 1, 3 };
        /// <summary>Portraits set by an admin, by monster index.</summary>
        public Dictionary<int, int> BeastPortraits = new Dictionary<int, int>();
        public bool IsAdmin;

        public string CastleName = "Bichon Castle";
        public long CastleTax = 12345;

        public ClientGuildInfo Guild = new ClientGuildInfo
        {
            GuildName = "Lantern Guild",
            Permission = GuildPermission.All,
            GuildFunds = 8000000,
            Members =
            {
                new ClientGuildMemberInfo { Name = "Rowan", ObjectID = 1 },
                new ClientGuildMemberInfo { Name = "Mira", ObjectID = 2 },
                new ClientGuildMemberInfo { Name = "Kestrel" },
            },
        };
    }
}

// Part of the stand-in game server (not the real one): the one character it plays the client as.
using System.Collections.Generic;
using System.Drawing;
using Library;

namespace Server
{
    public sealed class Character
    {
        public string Name = "Rowan";
        public MirClass Class = MirClass.Warrior;
        public int Level = 12;
        public long Gold = 25000;
        public long HuntGold = 1500;
        /// <summary>Premium currency, bought with money: none, so purchases that need it are refused as unpaid.</summary>
        public long GameGold;
        public int MapIndex = 1;
        public Point Location = new Point(20, 20);
        /// <summary>Company seals, the weekly challenges' reward.</summary>
        public long Company;

        /// <summary>The items held, each at its slot (Globals.InventorySize slots).</summary>
        public List<ClientUserItem> Inventory = new List<ClientUserItem>
        {
            new ClientUserItem { Index = 1, InfoIndex = 2, Count = 20, Slot = 0 },
            new ClientUserItem { Index = 2, InfoIndex = 4, Count = 5, Slot = 1 },
            new ClientUserItem { Index = 3, InfoIndex = 6, Count = 1, Slot = 2 },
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
    }
}

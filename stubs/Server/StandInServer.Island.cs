// Part of the stand-in game server (not the real one): the character's island sanctuary. The island is small, so the
// character on it stands in reach of every gather zone, crop plot and the pasture; each action is checked against the
// island's state, and gathering, farming, crafting and daily tasks earn sanctuary experience toward the next rank.
using System;
using System.Collections.Generic;
using System.Linq;
using Library;
using Library.SystemModels;
using C = Library.Network.ClientPackets;
using S = Library.Network.ServerPackets;

namespace Server
{
    public sealed partial class StandInServer
    {
        /// <summary>The island's layout and timings, and where the character's island stands.</summary>
        public sealed class IslandState
        {
            public const int ExpPerRank = 100;
            public const int MaxVisitors = 2;

            public TimeSpan GatherCooldown = TimeSpan.FromSeconds(30);
            public TimeSpan GrowTime = TimeSpan.FromMinutes(2);
            public TimeSpan PastureTime = TimeSpan.FromMinutes(3);
            public string CropName = "Herb", FeedItemName = "Herb", PastureItemName = "Leather Scrap";

            /// <summary>Gather zones: the item each gives and the rank (0-based) it needs.</summary>
            public readonly (string Label, string GatherType, int MinRank, string ItemName)[] Nodes =
            {
                ("Herb Meadow", "Herb", 0, "Herb"),
                ("Ore Vein", "Ore", 0, "Iron Ore"),
                ("Crystal Cave", "Gem", 2, "Ruby Gem"),
            };
            /// <summary>Workshop recipes: what they take and give.</summary>
            public readonly (string ItemName, int Amount, string ResultName)[] Recipes =
            {
                ("Iron Ore", 2, "Coal"),
                ("Herb", 3, "Health Potion"),
            };
            /// <summary>Daily tasks: what they count and the experience they pay.</summary>
            public readonly (string Description, int Required, long ExpReward)[] Tasks =
            {
                ("Gather 3 times", 3, 50),
                ("Harvest a crop", 1, 40),
            };

            public bool OnIsland;
            public long Exp;
            public readonly DateTime[] NodeReady = new DateTime[3];
            /// <summary>When each plot's crop was planted, or null when it is empty.</summary>
            public readonly DateTime?[] Planted = new DateTime?[2];
            public DateTime? Fed;
            public readonly int[] TaskCounts = new int[2];
            public readonly bool[] TaskClaimed = new bool[2];
            public DateTime TaskDay = DateTime.Today;
            public readonly List<string> Visitors = new List<string>();

            public int Rank => (int)Math.Min(Exp / ExpPerRank, (int)IslandSanctuaryRank.Pioneer10);
        }

        public IslandState Island { get; } = new IslandState();
        private DateTime _islandChecked = DateTime.Now;

        /// <summary>While the character is on the island, sends its status once when a gather zone's cooldown, a crop's growth or the pasture's wait has ended since the last look.</summary>
        private void IslandReady()
        {
            DateTime now = DateTime.Now, last = _islandChecked;
            _islandChecked = now;
            IslandState island = Island;
            IEnumerable<DateTime?> ready = island.NodeReady.Select(x => (DateTime?)x).Concat(island.Planted.Select(x => x + island.GrowTime)).Append(island.Fed + island.PastureTime);
            if (island.OnIsland && ready.Any(x => x > last && x <= now)) Send(IslandStatus());
        }

        private S.IslandSanctuaryStatus IslandStatus()
        {
            IslandState island = Island;
            DateTime now = DateTime.Now;
            if (island.TaskDay != DateTime.Today)
            {
                island.TaskDay = DateTime.Today;
                Array.Clear(island.TaskCounts, 0, island.TaskCounts.Length);
                Array.Clear(island.TaskClaimed, 0, island.TaskClaimed.Length);
            }

            return new S.IslandSanctuaryStatus
            {
                Configured = true,
                OnIsland = island.OnIsland,
                Rank = (IslandSanctuaryRank)island.Rank,
                Exp = island.Exp,
                ExpToNext = island.Rank == (int)IslandSanctuaryRank.Pioneer10 ? 0 : (island.Rank + 1) * IslandState.ExpPerRank - island.Exp,
                PersonalInstance = true,
                Nodes = island.Nodes.Select((node, i) => new IslandSanctuaryNodeStatus
                {
                    Label = node.Label, GatherType = node.GatherType, MinRank = node.MinRank, RegionUnlocked = true, StandingInRegion = island.OnIsland,
                    RankMet = island.Rank >= node.MinRank, CooldownRemaining = island.NodeReady[i] > now ? island.NodeReady[i] - now : TimeSpan.Zero,
                    CanGather = island.OnIsland && island.Rank >= node.MinRank && island.NodeReady[i] <= now,
                }).ToList(),
                CropPlots = island.Planted.Select((planted, i) => new IslandSanctuaryCropPlotStatus
                {
                    Label = i == 0 ? "North plot" : "South plot", CropName = island.CropName, Planted = planted != null, StandingInPlot = island.OnIsland,
                    ReadyToHarvest = planted + island.GrowTime <= now, GrowRemaining = planted + island.GrowTime > now ? planted.Value + island.GrowTime - now : TimeSpan.Zero,
                    CanPlant = island.OnIsland && planted == null, CanHarvest = island.OnIsland && planted + island.GrowTime <= now,
                }).ToList(),
                Pasture = new IslandSanctuaryPastureStatus
                {
                    Configured = true, Fed = island.Fed != null, FeedItemName = island.FeedItemName, StandingInPasture = island.OnIsland,
                    ReadyToCollect = island.Fed + island.PastureTime <= now, CollectRemaining = island.Fed + island.PastureTime > now ? island.Fed.Value + island.PastureTime - now : TimeSpan.Zero,
                    CanFeed = island.OnIsland && island.Fed == null && Held(island.FeedItemName) > 0, CanCollect = island.OnIsland && island.Fed + island.PastureTime <= now,
                },
                DailyTasks = island.Tasks.Select((task, i) => new IslandSanctuaryDailyTaskStatus
                {
                    TaskIndex = i, Description = task.Description, CurrentCount = Math.Min(island.TaskCounts[i], task.Required), RequiredCount = task.Required,
                    ExpReward = task.ExpReward, Claimed = island.TaskClaimed[i], CanClaim = !island.TaskClaimed[i] && island.TaskCounts[i] >= task.Required,
                }).ToList(),
                WorkshopRecipes = island.Recipes.Select((recipe, i) => new IslandSanctuaryWorkshopRecipeStatus
                {
                    RecipeIndex = i, Label = $"{recipe.ResultName} ({recipe.Amount} {recipe.ItemName})", CanCraft = island.OnIsland && Held(recipe.ItemName) >= recipe.Amount,
                }).ToList(),
                MaxVisitors = IslandState.MaxVisitors,
                VisitorCount = island.Visitors.Count,
            };
        }

        private void IslandResult(bool success, string message) => Send(new S.IslandSanctuaryActionResult { Success = success, Message = message });

        /// <summary>Carries out an island action that needs the character on the island: the action returns its message, or null when it is refused with the refusal given.</summary>
        private void IslandAction(Func<string> action, string refusal)
        {
            if (!Island.OnIsland)
            {
                IslandResult(false, "You must be on your island to do that.");
                return;
            }
            string message = action();
            IslandResult(message != null, message ?? refusal);
            if (message != null) Send(InventoryInfo());
        }

        private void Process(C.RequestIslandSanctuaryStatus p) => Send(IslandStatus());

        private void Process(C.EnterIslandSanctuary p)
        {
            if (Island.OnIsland) IslandResult(false, "You are on your island already.");
            else
            {
                Island.OnIsland = true;
                IslandResult(true, "You travel to your island sanctuary.");
            }
        }

        private void Process(C.LeaveIslandSanctuary p)
        {
            if (!Island.OnIsland) IslandResult(false, "You are not on your island.");
            else
            {
                Island.OnIsland = false;
                Island.Visitors.Clear();
                IslandResult(true, "You leave your island.");
            }
        }

        /// <summary>Gathers the first zone that can be gathered: one of its item, 10 experience, and the zone rests for its cooldown.</summary>
        private void Process(C.IslandSanctuaryGather p)
        {
            IslandSanctuaryNodeStatus node = IslandStatus().Nodes.FirstOrDefault(x => x.CanGather);
            if (node == null)
            {
                Send(new S.IslandSanctuaryGatherResult { Success = false, Message = "There is nothing here to gather yet." });
                return;
            }

            int index = Array.FindIndex(Island.Nodes, x => x.Label == node.Label);
            string itemName = Island.Nodes[index].ItemName;
            if (!GiveItem(ItemNamed(itemName), 1))
            {
                Send(new S.IslandSanctuaryGatherResult { Success = false, Message = "There is no room in the inventory." });
                return;
            }
            Island.NodeReady[index] = DateTime.Now + Island.GatherCooldown;
            Island.Exp += 10;
            Island.TaskCounts[0]++;
            Send(new S.IslandSanctuaryGatherResult { Success = true, Message = $"You gather 1 {itemName} at the {node.Label} (+10 exp)." });
            Send(IslandStatus());
        }

        private void Process(C.IslandSanctuaryPlantCrop p) => IslandAction(() =>
        {
            int plot = Array.IndexOf(Island.Planted, null);
            if (plot < 0) return null;
            Island.Planted[plot] = DateTime.Now;
            return $"You plant {Island.CropName}; it will be ready in {Island.GrowTime.TotalMinutes:0.#} minutes.";
        }, "Every plot is planted already.");

        /// <summary>Harvests the first grown plot: three of its crop and 20 experience; a crop still growing is not harvested.</summary>
        private void Process(C.IslandSanctuaryHarvestCrop p) => IslandAction(() =>
        {
            int plot = Array.FindIndex(Island.Planted, planted => planted + Island.GrowTime <= DateTime.Now);
            if (plot < 0 || !GiveItem(ItemNamed(Island.CropName), 3, false)) return null;
            Island.Planted[plot] = null;
            Island.Exp += 20;
            Island.TaskCounts[1]++;
            return $"You harvest 3 {Island.CropName} (+20 exp).";
        }, "No crop is ready to harvest.");

        private void Process(C.IslandSanctuaryPastureFeed p) => IslandAction(() =>
        {
            ItemInfo feed = ItemNamed(Island.FeedItemName);
            if (Island.Fed != null || Held(Island.FeedItemName) < 1) return null;
            Take(feed, 1, Character.Inventory);
            Island.Fed = DateTime.Now;
            return $"You feed the pasture 1 {Island.FeedItemName}.";
        }, $"The pasture needs 1x {Island.FeedItemName} and must not be fed already.");

        private void Process(C.IslandSanctuaryPastureCollect p) => IslandAction(() =>
        {
            if (!(Island.Fed + Island.PastureTime <= DateTime.Now) || !GiveItem(ItemNamed(Island.PastureItemName), 2, false)) return null;
            Island.Fed = null;
            Island.Exp += 15;
            return $"You collect 2 {Island.PastureItemName} from the pasture (+15 exp).";
        }, "There is nothing to collect at the pasture yet.");

        private void Process(C.IslandSanctuaryWorkshopCraft p) => IslandAction(() =>
        {
            if (p.RecipeIndex < 0 || p.RecipeIndex >= Island.Recipes.Length) return null;
            (string itemName, int amount, string resultName) = Island.Recipes[p.RecipeIndex];
            if (Held(itemName) < amount || !GiveItem(ItemNamed(resultName), 1, false)) return null;
            Take(ItemNamed(itemName), amount, Character.Inventory);
            Island.Exp += 10;
            return $"You craft 1 {resultName} in the workshop (+10 exp).";
        }, "You lack the materials for that recipe.");

        private void Process(C.IslandSanctuaryClaimDaily p)
        {
            IslandSanctuaryDailyTaskStatus task = IslandStatus().DailyTasks.FirstOrDefault(x => x.TaskIndex == p.TaskIndex);
            if (task == null || !task.CanClaim)
            {
                IslandResult(false, "That task cannot be claimed.");
                return;
            }
            Island.TaskClaimed[p.TaskIndex] = true;
            Island.Exp += task.ExpReward;
            IslandResult(true, $"Daily task done: {task.Description} (+{task.ExpReward} exp).");
        }

        /// <summary>Invites an online player to the island while it has room for another visitor.</summary>
        private void Process(C.IslandSanctuaryInviteVisitor p) => IslandAction(() =>
        {
            if (Island.Visitors.Count >= IslandState.MaxVisitors || Island.Visitors.Contains(p.CharacterName)) return null;
            if (!string.Equals(p.CharacterName, OtherPlayerName, StringComparison.OrdinalIgnoreCase)) return null;
            Island.Visitors.Add(OtherPlayerName);
            return $"{OtherPlayerName} accepts your invitation and visits your island.";
        }, $"{p.CharacterName} cannot be invited: no such player is online, is visiting already, or the island is full.");
    }
}

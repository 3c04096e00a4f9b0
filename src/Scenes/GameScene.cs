using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Client.Controls;
using Client.Envir;
using Client.Models;
using Client.Scenes.Views;
using Library;
using Library.SystemModels;
using Library.Network;
using MirDB;
using C = Library.Network.ClientPackets;

namespace Client.Scenes
{
    /// <summary>
    /// The scene the player plays in: it holds every window once, hidden until the menu opens it.
    /// </summary>
    public sealed class GameScene : DXControl
    {
        /// <summary>
        /// One scene at a time: the constructor sets this, and Dispose clears it only if it still
        /// points to that scene.
        /// </summary>
        public static GameScene Game;

        public UserObject User
        {
            // The same static as MapObject.User, so setting it here replaces the character
            // everywhere.
            get => MapObject.User;
            set => MapObject.User = value;
        }

        public bool Observer { get; set; }

        public MenuDialog MenuBox;
        public ChatLogDialog ChatBox;

        public HelpDialog HelpBox;
        public ServerTimeDialog ServerTimeBox;
        public ServerInfoDialog ServerInfoBox;
        public ServerUpdatesDialog ServerUpdatesBox;
        public ScrollingMessageDialog ScrollingMessageBox;
        public LevelUpAnnouncementDialog LevelUpAnnouncementBox;
        public WorldEventDialog WorldEventBox;
        public WorldEventTrackerDialog WorldEventTrackerBox;
        public CalendarDialog CalendarBox;
        public InventoryDialog InventoryBox;
        public GameStoreDialog GameStoreBox;
        public DailyLoginDialog DailyLoginBox;
        public WeeklyChallengeDialog WeeklyChallengeBox;
        public SeasonPassDialog SeasonPassBox;
        public HeroPathDialog HeroPathBox;
        public ParagonDialog ParagonBox;
        public AchievementDialog AchievementBox;
        public MilestoneDialog MilestoneBox;
        public MilestoneAchievedDialog MilestoneAchievedBox;
        public HuntLogDialog HuntLogBox;
        public TripleTriadDialog TripleTriadBox;
        public CardCollectionDialog CardCollectionBox;
        /// <summary>Made by the card collection when its leaderboard is first opened.</summary>
        public CardCollectionLeaderboardDialog CardCollectionLeaderboardBox { get; set; }
        public NPCCompanionStorageDialog NPCCompanionStorageBox;
        public CompanionDispatchDialog CompanionDispatchBox;
        public CompanionStatsDialog CompanionStatsBox;
        public CompanionStatPotSelectDialog CompanionStatPotSelectBox;
        public PetBattleTeamSelectDialog PetBattleTeamSelectBox;
        public PetBattleDialog PetBattleBox;
        public HeroManagementDialog HeroManagementBox;
        public BeastmasterPetDialog BeastmasterPetBox;
        public BeastmasterPortraitAdminDialog BeastmasterPortraitAdminBox;
        public WardrobeDialog WardrobeBox;
        public GuildDialog GuildBox;
        public DiceDuelDialog DiceDuelBox;
        public NPCCastleTaxDialog NPCCastleTaxBox;
        public NPCClassChangeDialog NPCClassChangeBox;
        public NPCCompanyDialog NPCCompanyBox;
        public NPCDiceRollingDialog NPCDiceRollingBox;
        public NPCGamblingDialog NPCGamblingBox;
        public NPCGuildPanelDialog NPCGuildPanelBox;
        public NPCGuildTerritoryDialog NPCGuildTerritoryBox;
        public NPCBrimetixForgeDialog NPCBrimetixForgeBox;
        public MapControl MapControl;
        /// <summary>The current map's navigation graph, vendors and kept routes, read when the map is entered.</summary>
        public NavGraph NavGraph;
        public VendorMapFile Vendors;
        public MovementRoutesFile MovementRoutes;
        public AutoHuntDialog AutoHuntBox;

        public bool AutoHunt_Revive, AutoHunt_BuyPotions, AutoHunt_BuyAmulets, AutoHunt_BuyPoisons;
        public bool AutoHunt_AutoEquipTalisman, AutoHunt_AutoEquipGreenPoison, AutoHunt_AutoEquipRedPoison;
        /// <summary>
        /// Defaults, kept when no auto-hunt settings have been saved.
        /// </summary>
        public int AutoHunt_HpPotionThreshold = 50, AutoHunt_MpPotionThreshold = 30, AutoHunt_BuyPotionCount = 50, AutoHunt_BuyHealingPotionCount = 50;
        public int AutoHunt_BuyManaPotionCount = 50, AutoHunt_BuyAmuletCount = 50, AutoHunt_BuyPoisonGreenCount = 20, AutoHunt_BuyPoisonRedCount = 20;
        /// <summary>The spells (by index) auto-hunt may cast.</summary>
        public HashSet<int> AutoHunt_SelectedMagicIndices = new HashSet<int>();
        public GroupDialog GroupBox;
        public InstanceBrowserDialog InstanceBrowserBox;
        public VortexDialog VortexBox;
        public RiftProgressDialog RiftProgressBox;
        public MoBaArenaQueueDialog MoBaArenaQueueBox;
        public ChocoboRaceDialog ChocoboRaceBox;
        public LFGDialog LFGBox;
        public CraftingDialog CraftingBox;
        public ProfessionDialog ProfessionBox;
        public CodexDialog CodexBox;
        public ContractBoardDialog ContractBoardBox;
        public IslandSanctuaryDialog IslandSanctuaryBox;

        /// <summary>While on the island: the button that brings back its hidden window, and the hint that a zone can be gathered.</summary>
        public DXButton IslandReopenButton;
        public DXLabel IslandOverlayLabel;

        /// <summary>The character's active companion.</summary>
        public ClientUserCompanion Companion;
        /// <summary>What the character knows of each beast, and the portrait set for each monster, as the server last sent them.</summary>
        public List<ClientBeastmasterProgress> BeastmasterProgress = new List<ClientBeastmasterProgress>();
        public Dictionary<int, int> BeastmasterPortraits = new Dictionary<int, int>();

        /// <summary>The character's achievement progress and kill counts, as the server last sent them.</summary>
        public IEnumerable<ClientAchievementProgress> AchievementProgress;
        public IEnumerable<ClientUserMonster> UserMonsters;

        /// <summary>The character's items by slot, as the server last sent them.</summary>
        public ClientUserItem[] Inventory = new ClientUserItem[Globals.InventorySize];

        public GameScene(int mapIndex = 0)
        {
            // Windows built below read the scene through Game.
            Game = this;
            // Must be set before any window is placed, because several places are worked out from
            // Size.
            Size = Config.GameSize;
            BackColour = Color.FromArgb(24, 28, 24);
            // Runs before any window is built, so the saved settings are in place first.
            LoadAutoHuntSettings();

            // The map goes first, behind every window.
            MapControl = new MapControl { Parent = this, MapInfo = Globals.MapInfoList.Binding.FirstOrDefault(x => x.Index == mapIndex) };

            ChatBox = new ChatLogDialog { Parent = this };
            // Bottom-left with a 10 px margin: e.g. a 200-high box in a 768-high scene gets Y =
            // 768 - 200 - 10 = 558.
            ChatBox.Location = new Point(10, Size.Height - ChatBox.Size.Height - 10);

            HelpBox = new HelpDialog { Parent = this, Visible = false, Location = new Point(130, 60) };
            ServerTimeBox = new ServerTimeDialog { Parent = this, Visible = false, Location = new Point(450, 20) };
            ServerInfoBox = new ServerInfoDialog { Parent = this, Visible = false, Location = new Point(150, 80) };
            ServerUpdatesBox = new ServerUpdatesDialog { Parent = this, Visible = false, Location = new Point(170, 100) };
            WorldEventBox = new WorldEventDialog { Parent = this, Visible = false, Location = new Point(50, 40) };
            CalendarBox = new CalendarDialog { Parent = this, Visible = false, Location = new Point(110, 60) };
            InventoryBox = new InventoryDialog { Parent = this, Visible = false, Location = new Point(450, 470) };
            // The grid shares the scene's array rather than copying it.
            InventoryBox.Grid.ItemGrid = Inventory;
            GameStoreBox = new GameStoreDialog { Parent = this, Visible = false, Location = new Point(20, 40) };
            DailyLoginBox = new DailyLoginDialog { Parent = this, Visible = false, Location = new Point(150, 80) };
            WeeklyChallengeBox = new WeeklyChallengeDialog { Parent = this, Visible = false, Location = new Point(170, 100) };
            SeasonPassBox = new SeasonPassDialog { Parent = this, Visible = false, Location = new Point(130, 20) };
            // These windows fetch fresh contents each time they open.
            RequestWhenOpened(DailyLoginBox, () => new C.DailyLoginRequestInfo());
            RequestWhenOpened(WeeklyChallengeBox, () => new C.WeeklyChallengeRequestInfo());
            RequestWhenOpened(SeasonPassBox, () => new C.SeasonPassRequestInfo());
            HeroPathBox = new HeroPathDialog { Parent = this, Visible = false, Location = new Point(60, 60) };
            ParagonBox = new ParagonDialog { Parent = this, Visible = false, Location = new Point(300, 120) };
            AchievementBox = new AchievementDialog { Parent = this, Visible = false, Location = new Point(250, 60) };
            MilestoneBox = new MilestoneDialog { Parent = this, Visible = false, Location = new Point(150, 80) };
            MilestoneAchievedBox = new MilestoneAchievedDialog { Parent = this, Visible = false };
            // Placed after creation because the box's own width is needed to centre it
            // horizontally.
            MilestoneAchievedBox.Location = new Point((Size.Width - MilestoneAchievedBox.Size.Width) / 2, 200);
            HuntLogBox = new HuntLogDialog { Parent = this, Visible = false, Location = new Point(10, 10) };
            RequestWhenOpened(HuntLogBox, () => new C.HuntLogRequestInfo());
            TripleTriadBox = new TripleTriadDialog { Parent = this };
            CardCollectionBox = new CardCollectionDialog { Parent = this };
            NPCCompanionStorageBox = new NPCCompanionStorageDialog { Parent = this, Visible = false };
            CompanionDispatchBox = new CompanionDispatchDialog { Parent = this, Visible = false, Location = new Point(40, 60) };
            CompanionStatsBox = new CompanionStatsDialog { Parent = this, Visible = false, Location = new Point(660, 300) };
            CompanionStatPotSelectBox = new CompanionStatPotSelectDialog { Parent = this, Visible = false, Location = new Point(300, 200) };
            PetBattleTeamSelectBox = new PetBattleTeamSelectDialog { Parent = this, Visible = false, Location = new Point(200, 120) };
            PetBattleBox = new PetBattleDialog { Parent = this, Visible = false, Location = new Point(300, 150) };
            HeroManagementBox = new HeroManagementDialog { Parent = this, Visible = false, Location = new Point(250, 150) };
            BeastmasterPetBox = new BeastmasterPetDialog { Parent = this, Visible = false, Location = new Point(200, 100) };
            BeastmasterPortraitAdminBox = new BeastmasterPortraitAdminDialog { Parent = this, Visible = false, Location = new Point(250, 450) };
            WardrobeBox = new WardrobeDialog { Parent = this, Visible = false, Location = new Point(220, 60) };
            GuildBox = new GuildDialog { Parent = this, Visible = false };
            DiceDuelBox = new DiceDuelDialog { Parent = this, Visible = false, Location = new Point(300, 200) };
            NPCCastleTaxBox = new NPCCastleTaxDialog { Parent = this, Visible = false, Location = new Point(200, 120) };
            NPCClassChangeBox = new NPCClassChangeDialog { Parent = this, Visible = false, Location = new Point(220, 120) };
            NPCCompanyBox = new NPCCompanyDialog { Parent = this, Visible = false };
            NPCDiceRollingBox = new NPCDiceRollingDialog { Parent = this, Visible = false, Location = new Point(200, 80) };
            NPCGamblingBox = new NPCGamblingDialog { Parent = this, Visible = false, Location = new Point(240, 120) };
            NPCGuildPanelBox = new NPCGuildPanelDialog { Parent = this, Visible = false, Location = new Point(200, 100) };
            NPCGuildTerritoryBox = new NPCGuildTerritoryDialog { Parent = this, Visible = false, Location = new Point(200, 100) };
            NPCBrimetixForgeBox = new NPCBrimetixForgeDialog { Parent = this, Visible = false, Location = new Point(130, 60) };
            GroupBox = new GroupDialog { Parent = this, Visible = false };
            InstanceBrowserBox = new InstanceBrowserDialog { Parent = this, Visible = false, Location = new Point(100, 80) };
            VortexBox = new VortexDialog { Parent = this, Visible = false, Location = new Point(140, 100) };
            RiftProgressBox = new RiftProgressDialog { Parent = this, Visible = false };
            MoBaArenaQueueBox = new MoBaArenaQueueDialog { Parent = this, Visible = false, Location = new Point(200, 120) };
            ChocoboRaceBox = new ChocoboRaceDialog { Parent = this, Visible = false, Location = new Point(200, 140) };
            LFGBox = new LFGDialog { Parent = this, Visible = false, Location = new Point(120, 90) };
            CraftingBox = new CraftingDialog { Parent = this, Visible = false, Location = new Point(40, 50) };
            ProfessionBox = new ProfessionDialog { Parent = this, Visible = false, Location = new Point(20, 20) };
            CodexBox = new CodexDialog { Parent = this, Visible = false, Location = new Point(10, 30) };
            ContractBoardBox = new ContractBoardDialog { Parent = this, Visible = false, Location = new Point(40, 40) };
            // Run once the window exists and before it is first opened.
            ContractBoardBox.LoadSettings();
            RequestWhenOpened(ContractBoardBox, () => new C.ContractBoardRequestInfo());
            AutoHuntBox = new AutoHuntDialog { Parent = this, Visible = false, Location = new Point(150, 80) };
            IslandSanctuaryBox = new IslandSanctuaryDialog { Parent = this, Visible = false, Location = new Point(100, 60) };
            // Centred horizontally: at a width of 1024 the 110-wide button sits at X = (1024 -
            // 110) / 2 = 457.
            IslandReopenButton = new DXButton { Parent = this, Visible = false, Location = new Point((Size.Width - 110) / 2, 8), Size = new Size(110, 22), ButtonType = ButtonType.SmallButton, Label = { Text = "Island Sanctuary" } };
            IslandReopenButton.MouseClick += (o, e) => IslandSanctuaryBox.ShowPanel();
            // Centred as if 220 wide: at a width of 1024, X = (1024 - 220) / 2 = 402.
            IslandOverlayLabel = new DXLabel { Parent = this, Visible = false, IsControl = false, Location = new Point((Size.Width - 220) / 2, 34), Text = "Press G to gather here.", ForeColour = Color.LightGreen };

            // Added after the windows above, so, following the map-first order, these lie in front
            // of them.
            ScrollingMessageBox = new ScrollingMessageDialog { Parent = this };
            LevelUpAnnouncementBox = new LevelUpAnnouncementDialog { Parent = this };

            MenuBox = new MenuDialog { Parent = this };
            MenuBox.AddButton("Help", HelpBox);
            MenuBox.AddButton("Server Time", ServerTimeBox);
            MenuBox.AddButton("Server Guide", ServerInfoBox);
            MenuBox.AddButton("Companion Stats", ServerUpdatesBox);
            MenuBox.AddButton("World Events", WorldEventBox);
            MenuBox.AddButton("Calendar", CalendarBox);
            MenuBox.AddButton("Inventory", InventoryBox);
            MenuBox.AddButton("Game Store", GameStoreBox);
            MenuBox.AddButton("Daily Login", DailyLoginBox);
            MenuBox.AddButton("Weekly Challenges", WeeklyChallengeBox);
            MenuBox.AddButton("Season Pass", SeasonPassBox);
            MenuBox.AddButton("Hero Path", HeroPathBox);
            MenuBox.AddButton("Paragon", ParagonBox);
            MenuBox.AddButton("Achievements", AchievementBox);
            MenuBox.AddButton("Milestones", MilestoneBox);
            MenuBox.AddButton("Hunt Log", HuntLogBox);
            MenuBox.AddButton("Triple Triad", TripleTriadBox);
            MenuBox.AddButton("Card Collection", CardCollectionBox);
            MenuBox.AddButton("Companion Dispatch", CompanionDispatchBox);
            MenuBox.AddButton("Companion Battle Stats", CompanionStatsBox);
            MenuBox.AddButton("Hero", HeroManagementBox);
            MenuBox.AddButton("Beastmaster", BeastmasterPetBox);
            MenuBox.AddButton("Beast Portraits", BeastmasterPortraitAdminBox);
            MenuBox.AddButton("Wardrobe", WardrobeBox);
            MenuBox.AddButton("Dice Duel", DiceDuelBox);
            MenuBox.AddButton("Instances", InstanceBrowserBox);
            MenuBox.AddButton("Vortex", VortexBox);
            MenuBox.AddButton("MOBA Arena", MoBaArenaQueueBox);
            MenuBox.AddButton("Looking For Group", LFGBox);
            MenuBox.AddButton("Crafting", CraftingBox);
            MenuBox.AddButton("Professions", ProfessionBox);
            MenuBox.AddButton("Codex", CodexBox);
            MenuBox.AddButton("Contract Board", ContractBoardBox);
            MenuBox.AddButton("Island Sanctuary", () => IslandSanctuaryBox.Show());
            MenuBox.AddButton("Auto Hunt", AutoHuntBox);
            // Each NPC button queues an NPCCall before opening its window, so that the server
            // routes the window's requests to that NPC.
            MenuBox.AddHeading("NPCs");
            MenuBox.AddButton("Castle Tax", () => TalkTo("Castle Tax", NPCCastleTaxBox.Show));
            MenuBox.AddButton("Class Change Master", () => TalkTo("Class Change Master", NPCClassChangeBox.Show));
            MenuBox.AddButton("Grand Company", () => TalkTo("Grand Company", NPCCompanyBox.Show));
            MenuBox.AddButton("Dice Rolling Master", () => TalkTo("Dice Rolling Master", NPCDiceRollingBox.Show));
            MenuBox.AddButton("Gambling Master", () => TalkTo("Gambling Master", NPCGamblingBox.Show));
            MenuBox.AddButton("Guild Panel", () => TalkTo("Guild Panel", NPCGuildPanelBox.Show));
            MenuBox.AddButton("Guild Territory", () => TalkTo("Guild Territory", NPCGuildTerritoryBox.Show));
            // Shown by setting Visible directly rather than through Show.
            MenuBox.AddButton("Brimetix's Forge", () => TalkTo("Brimetix's Forge", () => NPCBrimetixForgeBox.Visible = true));
            MenuBox.AddButton("Race Registrar", () => TalkTo("Race Registrar", ChocoboRaceBox.Show));
            // Placed after every button is added, since its position is taken from the menu's
            // width at this point.
            MenuBox.Location = new Point(Size.Width - MenuBox.Size.Width - 10, 90);

            WorldEventTrackerBox = new WorldEventTrackerDialog { Parent = this, Visible = false };
            // Right-aligned, 10 px below the menu, so it must come after the menu is placed.
            WorldEventTrackerBox.Location = new Point(Size.Width - WorldEventTrackerBox.Size.Width - 10, MenuBox.Location.Y + MenuBox.Size.Height + 10);
            WorldEventTrackerBox.LoadSettings();
        }

        /// <summary>
        /// Null when the monster is null or the server has sent no progress for it.
        /// </summary>
        public ClientBeastmasterProgress GetBeastmasterProgress(MonsterInfo monster) => BeastmasterProgress.FirstOrDefault(x => x.MonsterIndex == monster?.Index);

        /// <summary>The portrait set for the monster, or 0 for its own image.</summary>
        public int GetBeastmasterPortraitIndex(MonsterInfo monster) => monster != null && BeastmasterPortraits.TryGetValue(monster.Index, out int portrait) ? portrait : 0;

        /// <summary>Talks to the NPC (so that its buttons reach it) and opens its window; the map has no NPC to click.</summary>
        private static void TalkTo(string npcName, System.Action show)
        {
            // Queued before the window opens, so the call goes out ahead of any packet the window
            // sends.
            CEnvir.Enqueue(new C.NPCCall { NPCName = npcName });
            show();
        }

        /// <summary>The scene's keys: during a horse race, Q dashes and E throws a slow bomb; on the island, G gathers.</summary>
        public void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            // Handled is true only when the window reports that the key was used; otherwise the
            // key is passed on.
            if (e.KeyCode == System.Windows.Forms.Keys.Q) e.Handled = ChocoboRaceBox.TryUseAbility(HorseRaceAbilityType.Dash);
            else if (e.KeyCode == System.Windows.Forms.Keys.E) e.Handled = ChocoboRaceBox.TryUseAbility(HorseRaceAbilityType.SlowBomb);
            else if (e.KeyCode == System.Windows.Forms.Keys.G) e.Handled = IslandSanctuaryBox.TryGather();
        }

        /// <summary>Shows or hides the island window's reopen button; the gather hint follows the island's latest status.</summary>
        public void UpdateIslandReopenButton(bool visible)
        {
            // The gather hint ignores the visible argument and follows only the island window's
            // own state.
            IslandReopenButton.Visible = visible;
            IslandOverlayLabel.Visible = IslandSanctuaryBox.OnIsland && IslandSanctuaryBox.CanGather;
        }

        /// <summary>Reads the current map's navigation graph (made when missing), vendors and routes, and tells what it found.</summary>
        public void LoadMapData()
        {
            // Any loader may return null; the counts below treat a missing file as 0.
            NavGraph = NavGraphLoader.LoadForCurrentMap();
            Vendors = VendorLoader.LoadForCurrentMap();
            MovementRoutes = MovementRoutesLoader.LoadForCurrentMap();
            // With no map, the message starts with an empty name.
            ReceiveChat($"{MapControl.MapInfo?.Description}: a way graph of {NavGraph?.Nodes.Count ?? 0} points, {Vendors?.Vendors.Count ?? 0} vendors and {MovementRoutes?.Routes.Count ?? 0} routes kept.", MessageType.System);
        }

        /// <summary>The auto-hunt settings kept from an earlier game, if any.</summary>
        private void LoadAutoHuntSettings()
        {
            // Only the first saved row is read; with none, the defaults stay.
            UserModels.AutoHuntSettings row = CEnvir.AutoHuntSettings.Binding.FirstOrDefault();
            if (row == null) return;

            AutoHunt_Revive = row.AutoRevive;
            AutoHunt_BuyPotions = row.BuyPotions;
            AutoHunt_BuyAmulets = row.BuyAmulets;
            AutoHunt_BuyPoisons = row.BuyPoisons;
            AutoHunt_HpPotionThreshold = row.HpPotionThreshold;
            AutoHunt_MpPotionThreshold = row.MpPotionThreshold;
            AutoHunt_BuyPotionCount = row.BuyPotionCount;
            AutoHunt_BuyHealingPotionCount = row.BuyHealingPotionCount;
            AutoHunt_BuyManaPotionCount = row.BuyManaPotionCount;
            AutoHunt_BuyAmuletCount = row.BuyAmuletCount;
            AutoHunt_BuyPoisonGreenCount = row.BuyPoisonGreenCount;
            AutoHunt_BuyPoisonRedCount = row.BuyPoisonRedCount;
            // Empty entries are skipped and duplicates collapse, e.g. "3,,7,3" gives {3, 7}; an
            // entry that is not a whole number throws FormatException out of the constructor.
            AutoHunt_SelectedMagicIndices = new HashSet<int>((row.AutoMagicList ?? string.Empty).Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).Select(int.Parse));
        }

        /// <summary>Keeps the spells chosen for auto-hunt with the other auto-hunt settings (the caller writes the settings file).</summary>
        public void SaveAutoHuntSettings()
        {
            DBCollection<UserModels.AutoHuntSettings> settings = CEnvir.AutoHuntSettings;
            // Creates the row on first save; only the spell list is written here.
            UserModels.AutoHuntSettings row = settings.Binding.FirstOrDefault() ?? settings.CreateNewObject();
            // E.g. {3, 7} is kept as "3,7"; the order follows the set's enumeration.
            row.AutoMagicList = string.Join(",", AutoHunt_SelectedMagicIndices);
        }

        public void ClearIslandSanctuaryOverlay()
        {
            // Hides only the hint; the reopen button keeps its state.
            IslandOverlayLabel.Visible = false;
        }

        /// <summary>Asks the server for the window's contents each time it is opened.</summary>
        private static void RequestWhenOpened(DXWindow window, System.Func<Packet> request)
        {
            // Fires on both showing and hiding; only showing sends a request, and each request is
            // built afresh.
            window.VisibleChanged += (o, e) =>
            {
                if (window.Visible) CEnvir.Enqueue(request());
            };
        }

        /// <summary>
        /// Items are accepted but not passed on; only the text and type reach the chat box.
        /// </summary>
        public void ReceiveChat(string message, MessageType type, List<ClientUserItem> items = null)
        {
            ChatBox.ReceiveChat(message, type);
        }

        /// <summary>Leaving the game keeps the windows' settings (places, sizes and remembered choices) in the client's settings file.</summary>
        protected override void Dispose(bool disposing)
        {
            // Only an explicit Dispose of the current scene clears Game and saves; a scene already
            // replaced by a newer one leaves both alone.
            base.Dispose(disposing);
            if (!disposing || Game != this) return;

            Game = null;
            CEnvir.Session.Save(true);
        }
    }
}

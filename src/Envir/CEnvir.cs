/*
 * Static hub of the client that holds the main form, the server connection, the image libraries,
 * the local settings session and the last storage contents. GameLoop runs once per tick. It
 * connects when the connection is missing and due, hands each received packet to packet.Dispatch
 * with this class's type, then processes the active scene and repaints the form. The private
 * Process overloads, none of which is called directly here, each take one server packet type. Most
 * of them pass the packet into a window of GameScene.Game and do nothing when no game scene
 * exists. StartInformation is the one that builds the scene. The Mouse region routes the form's
 * mouse events to controls, and the control pressed captures later moves and the release.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using Client.Controls;
using Client.Models;
using Client.Scenes;
using Library;
using Library.Network;
using MirDB;
using S = Library.Network.ServerPackets;

namespace Client.Envir
{
    public static class CEnvir
    {
        /// <summary>
        /// Local time, used both for reconnect timing and for error timestamps.
        /// </summary>
        public static DateTime Now => DateTime.Now;

        /// <summary>
        /// The main form; DXTextBox places its real text boxes on it and gives it focus back, and
        /// GameLoop repaints it.
        /// </summary>
        public static Form Target;
        public static Connection Connection;
        /// <summary>
        /// The earliest time of the next connection attempt: MinValue means at once, and MaxValue
        /// means no automatic attempt until Disconnect resets it.
        /// </summary>
        private static DateTime _nextConnect;

        /// <summary>
        /// One MirLibrary per LibraryFile value, all created when the class is first used.
        /// </summary>
        public static Dictionary<LibraryFile, MirLibrary> LibraryList = Enum.GetValues(typeof(LibraryFile)).Cast<LibraryFile>().ToDictionary(file => file, file => new MirLibrary());

        /// <summary>The client's own saved settings (window places and sizes), in Settings.json beside the program.</summary>
        public static Session Session = new Session(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.json"));
        /// <summary>
        /// Static initializers run in textual order, so this must stay below Session, or it would
        /// read a null Session.
        /// </summary>
        public static DBCollection<UserModels.AutoHuntSettings> AutoHuntSettings = Session.GetCollection<UserModels.AutoHuntSettings>();

        /// <summary>The items the character keeps in storage, as the server last sent them.</summary>
        public static ClientUserItem[] Storage;

        public static bool TestServer;
        public static string BuyAddress = string.Empty;

        /// <summary>
        /// _mouseControl is the control currently under the cursor, for enter and leave events;
        /// _captureControl is the control that took the last press and receives moves and the
        /// release until the button comes up.
        /// </summary>
        private static DXControl _mouseControl, _captureControl;

        public static string ErrorFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Errors.txt");

        public static void SaveError(string message)
        {
            try
            {
                // Each call appends one timestamped line; an IOException is swallowed so that a
                // failed log write does not break the caller.
                File.AppendAllText(ErrorFile, $"[{Now:yyyy-MM-dd HH:mm:ss}] {message}{Environment.NewLine}");
            }
            catch (IOException) { }
        }

        /// <summary>
        /// The size is returned unchanged, which keeps a single point where font sizes could be
        /// scaled.
        /// </summary>
        public static float FontSize(float size) => size;

        public static void Enqueue(Packet packet)
        {
            // With no connection, the packet is dropped.
            Connection?.Enqueue(packet);
        }

        /// <summary>
        /// One tick: connects when not connected, handles the packets that arrived, processes the active scene and redraws.
        /// </summary>
        public static void GameLoop()
        {
            // At most one attempt per tick, and only once _nextConnect has passed.
            if (Connection == null && Now >= _nextConnect)
                Connect();

            if (Connection != null)
            {
                // Connection is rechecked on every pass because Disconnect sets it to null.
                while (Connection != null && Connection.ReceiveList.TryDequeue(out Packet packet))
                    if (!packet.Dispatch(typeof(CEnvir)))
                        SaveError($"No handler for {packet.GetType().Name}.");

                // The connection is dropped only once it is closed and every packet it received
                // has been handled, so final messages are still processed.
                if (Connection != null && !Connection.Connected && Connection.ReceiveList.IsEmpty)
                {
                    Connection = null;
                    GameScene.Game?.ReceiveChat("Disconnected from the server.", MessageType.System);
                    // Outside the game, a retry follows after one second; inside the game,
                    // reconnection waits until Disconnect resets the timer.
                    _nextConnect = GameScene.Game == null ? Now.AddSeconds(1) : DateTime.MaxValue;
                }
            }

            // The scene is processed after the packets, so it sees this tick's updates.
            DXControl.ActiveScene?.Process();
            Target?.Invalidate();
        }

        private static void Connect()
        {
            try
            {
                TcpClient client = new TcpClient();
                // This blocks the tick until the connection succeeds or fails.
                client.Connect(Config.IPAddress, Config.Port);
                Connection = new Connection(client);
            }
            catch (SocketException ex)
            {
                // Only socket failures are caught here; each is logged and retried one second
                // later.
                SaveError($"Connecting to {Config.IPAddress}:{Config.Port}: {ex.Message}");
                _nextConnect = Now.AddSeconds(1);
            }
        }

        /// <summary>Drops the connection and the game scene.</summary>
        public static void Disconnect()
        {
            Connection?.Disconnect();
            Connection = null;
            // MinValue makes the next GameLoop try to connect at once.
            _nextConnect = DateTime.MinValue;
            // Routing is cleared so that no mouse event reaches a control of the scene being
            // disposed.
            _mouseControl = _captureControl = null;

            GameScene.Game?.Dispose();
            DXControl.ActiveScene = null;
        }

        private static void Process(S.StartInformation p)
        {
            // Any previous game scene is disposed and the item snapshot cache emptied before the
            // new character's state is built.
            GameScene.Game?.Dispose();
            BrimetixItemInfoCache.Clear();

            MapObject.User = new UserObject
            {
                Name = p.Name,
                Class = p.Class,
                Level = p.Level,
                Gold = p.Gold,
                HuntGold = p.HuntGold,
                GameGold = p.GameGold,
                CurrentLocation = p.Location,
            };
            // The new scene is both made active and stored in GameScene.Game before chat and map
            // data are loaded into it.
            DXControl.ActiveScene = GameScene.Game = new GameScene(p.MapIndex);
            GameScene.Game.ReceiveChat($"{p.Name}, level {p.Level} {p.Class}, has entered the game.", MessageType.System);
            GameScene.Game.LoadMapData();
        }

        private static void Process(S.ScrollingMessage p)
        {
            GameScene.Game?.ScrollingMessageBox.ShowScrollingMessage(p.Message, p.Duration);
        }

        private static void Process(S.LevelUpAnnouncement p)
        {
            if (GameScene.Game == null) return;

            // The user's own level is updated only when the announced name matches; the
            // announcement itself is shown for anyone.
            if (p.Name == GameScene.Game.User.Name) GameScene.Game.User.Level = p.Level;
            GameScene.Game.LevelUpAnnouncementBox.ShowAnnouncement(p.Name, p.Level, p.FaceIndex);
        }

        private static void Process(S.HelpInfo p)
        {
            GameScene.Game?.HelpBox.UpdateHelpInfo(p.Categories);
        }

        private static void Process(S.WorldEventInfo p)
        {
            if (GameScene.Game == null) return;

            // The event data is stored in WorldEventBox first, and only then is the tracker
            // repopulated.
            GameScene.Game.WorldEventBox.UpdateWorldEventInfo(p.Events);
            GameScene.Game.WorldEventTrackerBox.PopulateEvents();
        }

        private static void Process(S.CalendarInfo p)
        {
            GameScene.Game?.CalendarBox.UpdateCalendarEvents(p.Events);
        }

        private static void Process(S.Chat p)
        {
            GameScene.Game?.ReceiveChat(p.Text, p.Type);
        }

        private static void Process(S.InventoryInfo p)
        {
            if (GameScene.Game == null) return;

            // Snapshots are applied to the packet's items before they are placed in the grid.
            BrimetixItemInfoCache.ApplySnapshotsToItems(p.Items);
            // The whole array is cleared first, so slots missing from the packet become empty;
            // each item then lands at its Slot, a duplicate slot keeps the last item, and a Slot
            // outside the array throws.
            Array.Clear(GameScene.Game.Inventory, 0, GameScene.Game.Inventory.Length);
            foreach (ClientUserItem item in p.Items)
                GameScene.Game.Inventory[item.Slot] = item;
            GameScene.Game.InventoryBox.Grid.ItemGrid = GameScene.Game.Inventory;
            GameScene.Game.CraftingBox.RefreshMaterials();
        }

        private static void Process(S.StorageInfo p)
        {
            // Storage is kept here even when no game scene exists; crafting materials are
            // refreshed only when one does.
            Storage = p.Items.ToArray();
            GameScene.Game?.CraftingBox.RefreshMaterials();
        }

        private static void Process(S.CraftingState p)
        {
            GameScene.Game?.CraftingBox.UpdateState(p);
        }

        private static void Process(S.CraftingStarted p)
        {
            GameScene.Game?.CraftingBox.CraftStarted(p);
        }

        private static void Process(S.CraftingEnded p)
        {
            GameScene.Game?.CraftingBox.CraftEnded(p);
        }

        private static void Process(S.ProfessionInfo p)
        {
            GameScene.Game?.ProfessionBox.UpdateProfessionInfo(p.Professions, p.Recipes);
        }

        private static void Process(S.RecipeLearned p)
        {
            GameScene.Game?.ProfessionBox.OnRecipeLearned(p.RecipeIndex, p.RecipeName);
        }

        private static void Process(S.CodexInfo p)
        {
            GameScene.Game?.CodexBox.UpdateCodexInfo(p.Codexes);
        }

        private static void Process(S.GoldChanged p)
        {
            if (GameScene.Game == null) return;

            // The three currencies are replaced together, then the store's currency display is
            // refreshed.
            GameScene.Game.User.Gold = p.Gold;
            GameScene.Game.User.HuntGold = p.HuntGold;
            GameScene.Game.User.GameGold = p.GameGold;
            GameScene.Game.GameStoreBox.RefreshCurrency();
        }

        private static void Process(S.GameStoreFavourites p)
        {
            GameScene.Game?.GameStoreBox.SetFavourites(p.Favourites);
        }

        private static void Process(S.GameStoreFavourite p)
        {
            GameScene.Game?.GameStoreBox.SetFavourite(p.Index, p.Favourited);
        }

        private static void Process(S.GameStoreTopItems p)
        {
            GameScene.Game?.GameStoreBox.SetTopItems(p.Items);
        }

        private static void Process(S.DailyLoginInfo p)
        {
            GameScene.Game?.DailyLoginBox.UpdateDailyLoginInfo(p.WeekStart, p.ClaimedDays, p.CurrentDay, p.Rewards);
        }

        private static void Process(S.WeeklyChallengeInfo p)
        {
            GameScene.Game?.WeeklyChallengeBox.UpdateInfo(p);
        }

        private static void Process(S.SeasonPassInfo p)
        {
            GameScene.Game?.SeasonPassBox.UpdateSeasonPassInfo(p.SeasonPass, p.UserProgress);
        }

        private static void Process(S.HeroPathInfo p)
        {
            GameScene.Game?.HeroPathBox.UpdateInfo(p);
        }

        private static void Process(S.ParagonInfo p)
        {
            if (GameScene.Game == null) return;

            GameScene.Game.User.ParagonLevel = p.ParagonLevel;
            // A missing stat set becomes an empty Stats, so ParagonBox never reads null.
            GameScene.Game.User.ParagonSpentStats = p.SpentStats ?? new Stats();
            GameScene.Game.ParagonBox.Refresh();
        }

        private static void Process(S.AchievementProgressInfo p)
        {
            if (GameScene.Game == null) return;

            GameScene.Game.AchievementProgress = p.Progress;
            GameScene.Game.UserMonsters = p.Monsters;
            GameScene.Game.AchievementBox.UpdateCells();
        }

        private static void Process(S.MilestoneList p)
        {
            GameScene.Game?.MilestoneBox.Tab.Update(p.Milestones);
        }

        private static void Process(S.MilestoneAchieved p)
        {
            GameScene.Game?.MilestoneAchievedBox.Show(p.Info);
        }

        private static void Process(S.HuntLogInfo p)
        {
            GameScene.Game?.HuntLogBox.UpdateHuntLogInfo(p.HuntLogs);
        }

        private static void Process(S.TripleTriadCardList p)
        {
            if (GameScene.Game == null) return;

            // The same card list feeds both the game box and the collection box.
            GameScene.Game.TripleTriadBox.UpdateCardInfo(p.Cards);
            GameScene.Game.CardCollectionBox.UpdateCardCollection(p.Cards);
        }

        private static void Process(S.TripleTriadDeck p)
        {
            GameScene.Game?.TripleTriadBox.UpdateDeck(p.CardIndices);
        }

        private static void Process(S.TripleTriadGameState p)
        {
            GameScene.Game?.TripleTriadBox.UpdateGameState(p);
        }

        private static void Process(S.TripleTriadGameEnd p)
        {
            GameScene.Game?.TripleTriadBox.OnGameEnd(p.Result, p.Message);
        }

        private static void Process(S.TripleTriadInvite p)
        {
            GameScene.Game?.TripleTriadBox.ShowInvite(p.PlayerName, p.ChallengerObjectID);
        }

        private static void Process(S.CardCollectionLeaderboard p)
        {
            // The leaderboard box itself may be null, so the call is skipped then as well.
            GameScene.Game?.CardCollectionLeaderboardBox?.Update(p);
        }

        private static void Process(S.UserCompanions p)
        {
            if (GameScene.Game == null) return;

            GameScene.Game.NPCCompanionStorageBox.Companions = p.Companions;
            // The active companion is the one whose Index matches, or null if none does.
            GameScene.Game.Companion = p.Companions.FirstOrDefault(x => x.Index == p.ActiveIndex);
            GameScene.Game.CompanionStatsBox.RefreshStats();
        }

        private static void Process(S.CompanionDispatchInfo p)
        {
            GameScene.Game?.CompanionDispatchBox.UpdateInfo(p);
        }

        private static void Process(S.PetBattleTeamSelect p)
        {
            if (GameScene.Game == null) return;

            // The battle is set before the box is shown, so the box opens with this battle's id.
            GameScene.Game.PetBattleTeamSelectBox.SetBattle(p.BattleId);
            GameScene.Game.PetBattleTeamSelectBox.Visible = true;
        }

        private static void Process(S.PetBattleBegin p)
        {
            if (GameScene.Game == null) return;

            GameScene.Game.PetBattleBox.SetBattleBegin(p.BattleId, p.OpponentName, p.YourTeam, p.TheirTeam, p.ActiveA, p.ActiveB, p.Round);
            GameScene.Game.PetBattleBox.Visible = true;
        }

        private static void Process(S.PetBattleTurnResult p)
        {
            GameScene.Game?.PetBattleBox.SetTurnResult(p.YourTeamHP, p.TheirTeamHP, p.ActiveA, p.ActiveB, p.Message);
        }

        private static void Process(S.PetBattleTurnStart p)
        {
            GameScene.Game?.PetBattleBox.SetTurnStart(p.Round);
        }

        private static void Process(S.HeroInfo p)
        {
            GameScene.Game?.HeroManagementBox.UpdateHeroInfo(p.Gold, p.HasHero, p.HeroClass, p.Summoned);
        }

        private static void Process(S.BeastmasterInfo p)
        {
            if (GameScene.Game == null) return;

            // Progress and portraits are stored on the scene before both boxes refresh from them.
            GameScene.Game.BeastmasterProgress = p.Progress;
            GameScene.Game.BeastmasterPortraits = p.Portraits;
            GameScene.Game.BeastmasterPetBox.RefreshPortraitRows();
            GameScene.Game.BeastmasterPortraitAdminBox.RefreshFromServer();
        }

        private static void Process(S.AdminTools p)
        {
            // The flag is kept only while a game scene exists.
            if (GameScene.Game != null) GameScene.Game.User.CanUseAdminTools = p.CanUseAdminTools;
        }

        private static void Process(S.WardrobeInfo p)
        {
            GameScene.Game?.WardrobeBox.UpdateInfo(p);
        }

        private static void Process(S.CastleTaxInfo p)
        {
            GameScene.Game?.NPCCastleTaxBox.UpdateTaxInfo(p.CastleName, p.TaxAmount);
        }

        private static void Process(S.ClassChanged p)
        {
            if (GameScene.Game == null) return;

            // The class is stored on the user before the class-change box reads it back.
            GameScene.Game.User.Class = p.Class;
            GameScene.Game.NPCClassChangeBox.UpdateCurrentClass();
        }

        private static void Process(S.DiceInfo p)
        {
            GameScene.Game?.NPCDiceRollingBox.UpdateDiceInfo(p.Dice1, p.Dice2, p.Dice3, p.BetAmount, p.WinAmount, p.BetType, p.TargetNumber, p.IsActive, p.Message);
        }

        private static void Process(S.GamblingInfo p)
        {
            GameScene.Game?.NPCGamblingBox.UpdateCurrentNumber(p.CurrentNumber, p.BetAmount, p.WinAmount);
        }

        private static void Process(S.GuildInfo p)
        {
            if (GameScene.Game == null) return;

            // The guild info is stored in GuildBox first; the panel and territory boxes then
            // update without arguments.
            GameScene.Game.GuildBox.GuildInfo = p.Info;
            GameScene.Game.NPCGuildPanelBox.UpdateInfo();
            GameScene.Game.NPCGuildTerritoryBox.UpdateInfo();
        }

        private static void Process(S.CompanyInfo p)
        {
            if (GameScene.Game == null) return;

            // Only the user's fields change here; no window is refreshed.
            GameScene.Game.User.GrandCompany = p.GrandCompany;
            GameScene.Game.User.CompanyRank = p.CompanyRank;
            GameScene.Game.User.Company = p.Company;
        }

        private static void Process(S.CompanyRewards p)
        {
            GameScene.Game?.NPCCompanyBox.SetRewards(p.Entries);
        }

        private static void Process(S.BeastTribeRewards p)
        {
            GameScene.Game?.NPCCompanyBox.SetBeastTribeRewards(p.Entries);
        }

        private static void Process(S.BeastTribeStatus p)
        {
            GameScene.Game?.NPCCompanyBox.SetBeastTribeStatus(p);
        }

        private static void Process(S.DiceDuelStart p)
        {
            GameScene.Game?.DiceDuelBox.SetDuel(p.DuelId, p.OpponentName, p.BetAmount);
        }

        private static void Process(S.DiceDuelResult p)
        {
            GameScene.Game?.DiceDuelBox.SetResult(p.YourTotal, p.TheirTotal, p.WinnerName, p.GoldChange, p.YouWon);
        }

        private static void Process(S.DiceDuelCancelled p)
        {
            GameScene.Game?.DiceDuelBox.SetCancelled();
        }

        private static void Process(S.BrimetixSnapshots p)
        {
            // Snapshots are registered even without a game scene; StartInformation clears the
            // cache when a new scene starts.
            BrimetixItemInfoCache.RegisterSnapshots(p.Snapshots);
        }

        private static void Process(S.NPCBrimetixDismantle p)
        {
            // Dismantle and promote results share one handler method on the forge box.
            GameScene.Game?.NPCBrimetixForgeBox.ProcessResult(p);
        }

        private static void Process(S.NPCBrimetixPromote p)
        {
            GameScene.Game?.NPCBrimetixForgeBox.ProcessResult(p);
        }

        private static void Process(S.NPCBrimetixCraft p)
        {
            GameScene.Game?.NPCBrimetixForgeBox.ProcessCraftResult(p);
        }

        private static void Process(S.MapChanged p)
        {
            if (GameScene.Game == null) return;

            // The location and map info are set before LoadMapData; an unknown MapIndex leaves
            // MapInfo null.
            GameScene.Game.User.CurrentLocation = p.Location;
            GameScene.Game.MapControl.MapInfo = Globals.MapInfoList.Binding.FirstOrDefault(x => x.Index == p.MapIndex);
            GameScene.Game.LoadMapData();
            GameScene.Game.InstanceBrowserBox.UpdateButtonStates();
        }

        private static void Process(S.InstanceList p)
        {
            GameScene.Game?.InstanceBrowserBox.UpdateInstanceList(p.Instances);
        }

        private static void Process(S.PartyFinderList p)
        {
            GameScene.Game?.InstanceBrowserBox.UpdatePartyFinderList(p.Entries);
        }

        private static void Process(S.TeleportResult p)
        {
            GameScene.Game?.InstanceBrowserBox.ShowTeleportResult(p.Success, p.Message);
        }

        private static void Process(S.VortexList p)
        {
            GameScene.Game?.VortexBox.UpdateVortexList(p.Points);
        }

        private static void Process(S.RiftProgressUpdate p)
        {
            GameScene.Game?.RiftProgressBox.UpdateProgress(p);
        }

        private static void Process(S.RiftGuardianSpawned p)
        {
            GameScene.Game?.RiftProgressBox.OnGuardianSpawned(p);
        }

        private static void Process(S.RiftCompleted p)
        {
            GameScene.Game?.RiftProgressBox.OnRiftCompleted(p);
        }

        private static void Process(S.MoBaArenaQueueUpdate p)
        {
            GameScene.Game?.MoBaArenaQueueBox.ApplyUpdate(p);
        }

        private static void Process(S.ChocoboRaceQueueUpdate p)
        {
            GameScene.Game?.ChocoboRaceBox.ApplyQueueUpdate(p);
        }

        private static void Process(S.ChocoboRaceState p)
        {
            GameScene.Game?.ChocoboRaceBox.ApplyRaceState(p);
        }

        private static void Process(S.ChocoboRaceResults p)
        {
            GameScene.Game?.ChocoboRaceBox.ApplyResults(p);
        }

        private static void Process(S.LFGList p)
        {
            GameScene.Game?.LFGBox.UpdateLFGList(p.Entries);
        }

        private static void Process(S.ContractBoardList p)
        {
            GameScene.Game?.ContractBoardBox.UpdateContracts(p.Entries);
        }

        private static void Process(S.ContractBoardSuggestedReward p)
        {
            GameScene.Game?.ContractBoardBox.ApplySuggestedReward(p.SuggestedReward, p.MinSuggestedReward, p.MaxSuggestedReward);
        }

        private static void Process(S.MapObjects p)
        {
            // With no game scene, the null-conditional call skips its argument too, so no object
            // is created; NPCs become NPCObject without a Race, and every other race becomes a
            // MapObject with its Race.
            foreach (ClientMapObject ob in p.Objects)
                GameScene.Game?.MapControl.AddObject(ob.Race == ObjectType.NPC
                    ? new NPCObject { ObjectID = ob.ObjectID, Name = ob.Name, CurrentLocation = ob.Location }
                    : new MapObject { ObjectID = ob.ObjectID, Name = ob.Name, Race = ob.Race, CurrentLocation = ob.Location });
        }

        private static void Process(S.IslandSanctuaryStatus p)
        {
            GameScene.Game?.IslandSanctuaryBox.ApplyStatus(p);
        }

        private static void Process(S.IslandSanctuaryGatherResult p)
        {
            GameScene.Game?.IslandSanctuaryBox.ApplyGatherResult(p);
        }

        private static void Process(S.IslandSanctuaryActionResult p)
        {
            GameScene.Game?.IslandSanctuaryBox.ApplyActionResult(p);
        }

        #region Mouse

        // The main form's mouse, in form coordinates, routed to the top-most control under it that takes the mouse.
        private static DXControl ControlAt(MouseEventArgs e) => DXControl.ActiveScene?.GetControl(e.Location);

        public static void MouseDown(MouseEventArgs e)
        {
            // The control under a press becomes the capture control and receives the press in its
            // own coordinates.
            _captureControl = ControlAt(e);
            _captureControl?.OnMouseDown(_captureControl.ToLocal(e));
        }

        public static void MouseUp(MouseEventArgs e)
        {
            // The release goes to the capture control in form coordinates, unlike press, click and
            // wheel, and ends the capture.
            _captureControl?.OnMouseUp(e);
            _captureControl = null;
        }

        public static void MouseMove(MouseEventArgs e)
        {
            // Captured moves stay in form coordinates, which DXWindow's drag and resize rely on;
            // hover tracking below runs independently.
            _captureControl?.OnMouseMove(e);

            DXControl control = ControlAt(e);
            // When the control under the cursor changes, the old one gets leave before the new one
            // gets enter; an unchanged control gets neither.
            if (control == _mouseControl) return;

            _mouseControl?.OnMouseLeave();
            _mouseControl = control;
            _mouseControl?.OnMouseEnter();
        }

        public static void MouseClick(MouseEventArgs e)
        {
            DXControl control = ControlAt(e);
            // A click goes to the control under the cursor at click time, not to the capture
            // control.
            control?.OnMouseClick(control.ToLocal(e));
        }

        public static void MouseWheel(MouseEventArgs e)
        {
            DXControl control = ControlAt(e);
            // The wheel goes to the control under the cursor; DXTreeControl rows pass it on to
            // their tree.
            control?.OnMouseWheel(control.ToLocal(e));
        }

        #endregion
    }
}

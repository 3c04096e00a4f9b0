/*
 * Shows the player's island sanctuary state in a movable window and sends the island action
 * packets chosen there. Server status packets go through ApplyStatus, which rebuilds every label,
 * recomputes which buttons are enabled or visible and, through UpdateIslandPanelVisibility, shows
 * or hides the window when the player arrives on or leaves the island. The button handlers read
 * the recipe and task indexes and the flags that the last status left behind. Action results are
 * echoed to chat and trigger a fresh status request, so each action is followed by a redraw from
 * the server's view.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.Scenes;
using Client.UserModels;
using Library;
using Library.Network;
using Library.Network.ClientPackets;
using Library.Network.ServerPackets;

namespace Client.Scenes.Views
{
    public sealed class IslandSanctuaryDialog : DXWindow
    {
        private readonly DXLabel _rankLabel;
        private readonly DXLabel _expLabel;
        private readonly DXLabel _statusLabel;
        private readonly DXLabel _nodesLabel;
        private readonly DXLabel _activitiesLabel;
        private readonly DXTextBox _inviteNameBox;
        private readonly DXButton _gatherButton;
        private readonly DXButton _enterButton;
        private readonly DXButton _leaveButton;
        private readonly DXButton _plantButton;
        private readonly DXButton _harvestButton;
        private readonly DXButton _feedButton;
        private readonly DXButton _collectButton;
        private readonly DXButton _craftButton;
        private readonly DXButton _claimDailyButton;
        private readonly DXButton _inviteButton;
        private readonly DXButton _closeButton;
        /// <summary>
        /// -1 means nothing is currently craftable; ApplyActivitiesStatus sets it to the first
        /// craftable recipe, and the Craft click does nothing while it stays negative.
        /// </summary>
        private int _craftRecipeIndex = -1;
        /// <summary>
        /// Same rule as the recipe index, but for the first daily task that can be claimed.
        /// </summary>
        private int _claimDailyIndex = -1;
        /// <summary>
        /// Once set, EnsureScreenPosition leaves the window where the player moved it; leaving the
        /// island clears this so the next arrival places it again.
        /// </summary>
        private bool _screenPositionSet;
        /// <summary>
        /// Marks that the window is acting as the on-island panel; it decides whether Close hides
        /// it and whether the reopen button is kept in sync.
        /// </summary>
        private bool _onIslandVisible;
        /// <summary>
        /// On-island state from the previous status, compared with the new one so the window reacts
        /// only when the player arrives or leaves.
        /// </summary>
        private bool _wasOnIsland;
        public bool OnIsland { get; private set; }
        /// <summary>
        /// True only if some node in the last status reported CanGather; TryGather refuses to send
        /// anything otherwise.
        /// </summary>
        public bool CanGather { get; private set; }
        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public IslandSanctuaryDialog()
        {
            TitleLabel.Text = "Island Sanctuary";
            HasFooter = true;
            Movable = true;
            SetClientSize(new Size(420, 480));

            _rankLabel = new DXLabel { Parent = this, Location = new Point(15, 40), Size = new Size(390, 20), ForeColour = Color.FromArgb(198, 166, 99) };
            _expLabel = new DXLabel { Parent = this, Location = new Point(15, 62), Size = new Size(390, 20), ForeColour = Color.LightGray };
            _statusLabel = new DXLabel { Parent = this, Location = new Point(15, 88), Size = new Size(390, 32), ForeColour = Color.White, DrawFormat = TextFormatFlags.WordBreak };
            _nodesLabel = new DXLabel { Parent = this, Location = new Point(15, 124), Size = new Size(390, 88), ForeColour = Color.White, DrawFormat = TextFormatFlags.WordBreak };
            _activitiesLabel = new DXLabel { Parent = this, Location = new Point(15, 218), Size = new Size(390, 140), ForeColour = Color.FromArgb(200, 220, 200), DrawFormat = TextFormatFlags.WordBreak };

            // Hidden until ApplyActivitiesStatus finds the player can invite, together with the
            // Invite button.
            _inviteNameBox = new DXTextBox { Parent = this, Location = new Point(15, 368), Size = new Size(140, 20), Visible = false };

            // Two rows of 22-pixel buttons; row2 at 428 leaves a 6-pixel gap under row1 at 400.
            int row1 = 400;
            _gatherButton = CreateActionButton(this, "Gather", 15, row1, 70);
            _gatherButton.MouseClick += (o, e) => EnqueueIfAllowed(new IslandSanctuaryGather());

            _enterButton = CreateActionButton(this, "Travel", 90, row1, 70);
            _enterButton.MouseClick += (o, e) => EnqueueIfAllowed(new EnterIslandSanctuary());

            _leaveButton = CreateActionButton(this, "Leave", 165, row1, 70);
            _leaveButton.MouseClick += (o, e) => EnqueueIfAllowed(new LeaveIslandSanctuary());

            _plantButton = CreateActionButton(this, "Plant", 240, row1, 60);
            _plantButton.MouseClick += (o, e) => EnqueueIfAllowed(new IslandSanctuaryPlantCrop());

            _harvestButton = CreateActionButton(this, "Harvest", 305, row1, 50);
            _harvestButton.MouseClick += (o, e) => EnqueueIfAllowed(new IslandSanctuaryHarvestCrop());

            int row2 = 428;
            _feedButton = CreateActionButton(this, "Feed", 15, row2, 60);
            _feedButton.MouseClick += (o, e) => EnqueueIfAllowed(new IslandSanctuaryPastureFeed());

            _collectButton = CreateActionButton(this, "Collect", 80, row2, 65);
            _collectButton.MouseClick += (o, e) => EnqueueIfAllowed(new IslandSanctuaryPastureCollect());

            _craftButton = CreateActionButton(this, "Craft", 150, row2, 60);
            _craftButton.MouseClick += (o, e) =>
            {
                // The index comes from the last status and is -1 when no recipe was craftable.
                if (_craftRecipeIndex < 0 || GameScene.Game.Observer) return;
                EnqueueIfAllowed(new IslandSanctuaryWorkshopCraft { RecipeIndex = _craftRecipeIndex });
            };

            _claimDailyButton = CreateActionButton(this, "Claim Daily", 215, row2, 85);
            _claimDailyButton.MouseClick += (o, e) =>
            {
                if (_claimDailyIndex < 0 || GameScene.Game.Observer) return;
                EnqueueIfAllowed(new IslandSanctuaryClaimDaily { TaskIndex = _claimDailyIndex });
            };

            _inviteButton = CreateActionButton(this, "Invite", 305, row2, 70);
            _inviteButton.MouseClick += (o, e) =>
            {
                if (GameScene.Game.Observer) return;
                // Whitespace-only input trims to empty and gets the chat prompt instead of a
                // packet.
                string name = _inviteNameBox.TextBox?.Text?.Trim();
                if (string.IsNullOrEmpty(name))
                {
                    GameScene.Game?.ReceiveChat("Enter a character name to invite.", MessageType.System);
                    return;
                }
                EnqueueIfAllowed(new IslandSanctuaryInviteVisitor { CharacterName = name });
            };

            _closeButton = new DXButton
            {
                Parent = this,
                Location = new Point(360, row1),
                Size = new Size(55, 22),
                ButtonType = ButtonType.SmallButton,
            };
            _closeButton.Label.Text = "Close";
            // Labelled Hide on the island and Close elsewhere; either way the window is made
            // invisible, and VisibleChanged then updates the reopen button.
            _closeButton.MouseClick += (o, e) =>
            {
                if (_onIslandVisible)
                    HidePanel();
                else
                    Visible = false;
            };

            // While on the island, hiding the window shows the reopen button and showing the
            // window hides it; off the island the button is left alone.
            VisibleChanged += (o, e) =>
            {
                if (_onIslandVisible || OnIsland)
                    GameScene.Game?.UpdateIslandReopenButton(!Visible);
            };
        }

        /// <summary>
        /// Every action button shares the small style and a height of 22; only position, width and
        /// caption differ.
        /// </summary>
        private static DXButton CreateActionButton(DXControl parent, string label, int x, int y, int width)
        {
            DXButton btn = new DXButton
            {
                Parent = parent,
                Location = new Point(x, y),
                Size = new Size(width, 22),
                ButtonType = ButtonType.SmallButton,
            };
            btn.Label.Text = label;
            return btn;
        }

        /// <summary>
        /// Packets are dropped without notice for observers or when there is no connection, so
        /// every button is inert in those cases.
        /// </summary>
        private void EnqueueIfAllowed(Packet packet)
        {
            if (GameScene.Game.Observer || CEnvir.Connection == null) return;
            CEnvir.Enqueue(packet);
        }

        public void Show()
        {
            ShowPanel();
        }

        /// <summary>
        /// A status request is sent only when the window goes from hidden to shown, so calling this
        /// while it is open sends nothing new. The screen position is fixed only for the on-island
        /// panel.
        /// </summary>
        public void ShowPanel()
        {
            bool onIsland = _onIslandVisible || OnIsland;
            if (onIsland)
            {
                _onIslandVisible = true;
                EnsureScreenPosition();
            }
            if (!Visible && CEnvir.Connection != null)
                CEnvir.Enqueue(new RequestIslandSanctuaryStatus());
            Visible = true;
            BringToFront();
            GameScene.Game?.UpdateIslandReopenButton(false);
        }

        public void HidePanel()
        {
            Visible = false;
        }

        private void EnsureScreenPosition()
        {
            if (_screenPositionSet || GameScene.Game == null) return;
            // Pins the window 10 pixels from the right edge at y 60; for example a 1024-wide game
            // and a 430-wide window give x 584, and a game narrower than the window clamps x to
            // 10.
            Location = new Point(Math.Max(10, GameScene.Game.Size.Width - Size.Width - 10), 60);
            _screenPositionSet = true;
        }

        /// <summary>Try to gather the node you are standing on. Returns true if a gather was attempted.</summary>
        public bool TryGather()
        {
            // Relies on OnIsland and CanGather from the last status, so it returns false until a
            // status with a gatherable node has arrived.
            if (!OnIsland || !CanGather || GameScene.Game.Observer) return false;
            CEnvir.Enqueue(new IslandSanctuaryGather());
            return true;
        }

        public void ApplyStatus(IslandSanctuaryStatus p)
        {
            if (p == null) return;

            // Both indices are reset on every status, so the Craft and Claim Daily buttons never
            // send a recipe or task picked from an older status. ApplyActivitiesStatus sets them again
            // only if something is currently available.
            OnIsland = p.OnIsland;
            // Reset here and recomputed from the node list further down.
            CanGather = false;
            _craftRecipeIndex = -1;
            _claimDailyIndex = -1;
            // An unconfigured island disables every action, hides the invite controls and is
            // treated as being off the island, which hides the panel if the player had been on it.
            if (!p.Configured)
            {
                OnIsland = false;
                CanGather = false;
                _rankLabel.Text = "Island Sanctuary is not configured.";
                _expLabel.Text = "";
                _statusLabel.Text = "Ask an admin to set the island map and regions.";
                _nodesLabel.Text = "";
                _activitiesLabel.Text = "";
                SetActivityButtonsEnabled(false);
                _gatherButton.Enabled = false;
                _enterButton.Enabled = false;
                _leaveButton.Enabled = false;
                _inviteNameBox.Visible = false;
                _inviteButton.Visible = false;
                UpdateIslandPanelVisibility(false);
                return;
            }

            _rankLabel.Text = "Pioneer rank: " + FormatRank(p.Rank);
            // ExpToNext of zero or less is shown as max rank. N0 adds group separators without
            // decimals, so 12345 prints as 12,345 in an English culture.
            _expLabel.Text = p.ExpToNext > 0
                ? $"Sanctuary exp: {p.Exp:N0}  ({p.ExpToNext:N0} to next rank)"
                : $"Sanctuary exp: {p.Exp:N0}  (max rank)";

            string instanceLabel = p.PersonalInstance
                ? (p.IsVisitor ? " (visiting another island)" : " (your personal island)")
                : " (shared island)";
            _statusLabel.Text = p.OnIsland
                ? "You are on your island" + instanceLabel + ". Use the panel or stand in zones to interact."
                : "Travel to your island to gather, farm, craft, and raise your Pioneer rank.";
            _enterButton.Enabled = !GameScene.Game.Observer && !p.OnIsland;
            _leaveButton.Enabled = !GameScene.Game.Observer && p.OnIsland;

            bool anyCanGather = false;
            StringBuilder nodes = new StringBuilder("Gather zones:");
            if (p.Nodes != null)
            {
                foreach (IslandSanctuaryNodeStatus n in p.Nodes)
                {
                    // The first matching check decides the text: locked region, then rank too low,
                    // then cooldown, then ready. Rank is shown as MinRank + 1, so a MinRank of 2
                    // reads "rank 3+". The mm\:ss format drops hours, so 90 seconds reads "CD
                    // 01:30".
                    string state;
                    if (!n.RegionUnlocked)
                        state = "locked";
                    else if (!n.RankMet)
                        state = $"rank {n.MinRank + 1}+";
                    else if (n.CooldownRemaining > TimeSpan.Zero)
                        state = $"CD {n.CooldownRemaining:mm\\:ss}";
                    else
                        state = n.StandingInRegion ? "READY" : "ready";

                    // The line break goes before each entry, so the header stays on the first line
                    // and the text has no trailing newline.
                    nodes.AppendLine().Append("  ").Append(n.Label).Append(" [").Append(n.GatherType).Append("] — ").Append(state);
                    // Gathering depends on the server's CanGather flag, not on the state text
                    // worked out above.
                    if (n.CanGather) anyCanGather = true;
                }
            }

            CanGather = anyCanGather;
            // A null node list makes the comparison false, so the placeholder text is shown.
            _nodesLabel.Text = p.Nodes?.Count > 0 ? nodes.ToString() : "No gather nodes configured yet.";
            // Visitors can see the nodes but cannot gather on someone else's island.
            _gatherButton.Enabled = !GameScene.Game.Observer && p.OnIsland && anyCanGather && !p.IsVisitor;
            ApplyActivitiesStatus(p);
            UpdateIslandPanelVisibility(p.OnIsland);
        }

        /// <summary>
        /// Arriving places and shows the window once. After that a player who hid it keeps it
        /// hidden across further statuses. Leaving hides it, clears the remembered position and the
        /// island overlay, and removes the reopen button.
        /// </summary>
        private void UpdateIslandPanelVisibility(bool onIsland)
        {
            if (onIsland)
            {
                if (!_wasOnIsland)
                {
                    EnsureScreenPosition();
                    Visible = true;
                    GameScene.Game?.UpdateIslandReopenButton(false);
                }
            }
            else if (_wasOnIsland)
            {
                Visible = false;
                _screenPositionSet = false;
                _closeButton.Label.Text = "Close";
                GameScene.Game?.ClearIslandSanctuaryOverlay();
                GameScene.Game?.UpdateIslandReopenButton(false);
            }

            _onIslandVisible = onIsland;
            OnIsland = onIsland;
            _wasOnIsland = onIsland;

            // On the island the close button becomes Hide, and the reopen button tracks whether
            // the panel is currently hidden.
            if (onIsland)
            {
                _closeButton.Visible = true;
                _closeButton.Label.Text = "Hide";
                GameScene.Game?.UpdateIslandReopenButton(!Visible);
            }
            else if (!_wasOnIsland)
            {
                _closeButton.Visible = true;
                _closeButton.Label.Text = "Close";
            }
        }

        /// <summary>
        /// Builds the crop, pasture, task, workshop and visitor text and sets the remaining
        /// buttons. The craft and claim indexes were reset to -1 by ApplyStatus, so the first
        /// eligible entry in each list wins. For example, if tasks 2 and 4 can both be claimed,
        /// Claim Daily sends task 2.
        /// </summary>
        private void ApplyActivitiesStatus(IslandSanctuaryStatus p)
        {
            StringBuilder activities = new StringBuilder();
            bool anyCanPlant = false;
            bool anyCanHarvest = false;
            bool anyPastureFeedable = false;
            bool anyPastureCollectable = false;
            bool anyCanCraft = false;
            bool anyClaimable = false;
            // Only the owner of a personal island with free slots can invite; for example
            // MaxVisitors 3 with VisitorCount 3 hides the invite controls.
            bool canInvite = p.OnIsland
                && p.PersonalInstance
                && !p.IsVisitor
                && p.MaxVisitors > 0
                && p.VisitorCount < p.MaxVisitors;

            if (p.CropPlots != null && p.CropPlots.Count > 0)
            {
                activities.AppendLine("Crop plots:");
                foreach (IslandSanctuaryCropPlotStatus plot in p.CropPlots)
                {
                    string state;
                    // An empty plot prompts planting only when the player stands in it; a planted
                    // plot shows its crop name, then READY or a grow countdown.
                    if (!plot.Planted)
                        state = plot.StandingInPlot ? "empty — plant here" : "empty";
                    else if (plot.ReadyToHarvest)
                        state = plot.StandingInPlot ? "READY" : "ready";
                    else
                        state = $"growing {plot.GrowRemaining:mm\\:ss}";

                    activities.Append("  ").Append(plot.Label).Append(": ");
                    if (plot.Planted) activities.Append(plot.CropName).Append(" — ");
                    activities.AppendLine(state);
                    if (plot.CanPlant) anyCanPlant = true;
                    if (plot.CanHarvest) anyCanHarvest = true;
                }
            }

            // Collecting takes priority over fed, then the feed item is named if one is set;
            // uppercase READY and "stand here" appear only while the player is inside the pasture.
            if (p.Pasture != null && p.Pasture.Configured)
            {
                activities.Append("Pasture: ");
                if (p.Pasture.ReadyToCollect)
                    activities.AppendLine(p.Pasture.StandingInPasture ? "READY to collect" : "ready to collect");
                else if (p.Pasture.Fed)
                    activities.AppendLine($"fed — {p.Pasture.CollectRemaining:mm\\:ss} remaining");
                else if (!string.IsNullOrEmpty(p.Pasture.FeedItemName))
                    activities.AppendLine(p.Pasture.StandingInPasture
                        ? "stand here — need 1x " + p.Pasture.FeedItemName + " to feed"
                        : "not fed — need 1x " + p.Pasture.FeedItemName);
                else
                    activities.AppendLine(p.Pasture.StandingInPasture ? "stand here to feed" : "not fed");

                if (p.Pasture.CanFeed) anyPastureFeedable = true;
                if (p.Pasture.CanCollect) anyPastureCollectable = true;
            }

            if (p.DailyTasks != null && p.DailyTasks.Count > 0)
            {
                activities.AppendLine("Daily tasks (each claim once per day, reset at midnight):");
                foreach (IslandSanctuaryDailyTaskStatus task in p.DailyTasks)
                {
                    // A claimed task shows "claimed" with no exp reward; otherwise it shows
                    // progress, such as 3/5 and "(+50 exp)".
                    string taskProgress = task.Claimed
                        ? "claimed"
                        : $"{task.CurrentCount}/{task.RequiredCount}";
                    activities.Append("  ").Append(task.Description).Append(" — ").Append(taskProgress);
                    if (!task.Claimed)
                        activities.Append(" (+").Append(task.ExpReward).Append(" exp)");
                    activities.AppendLine();

                    if (task.CanClaim && _claimDailyIndex < 0)
                        _claimDailyIndex = task.TaskIndex;
                    if (task.CanClaim) anyClaimable = true;
                }
            }

            if (p.WorkshopRecipes != null && p.WorkshopRecipes.Count > 0)
            {
                activities.AppendLine("Workshop:");
                foreach (IslandSanctuaryWorkshopRecipeStatus recipe in p.WorkshopRecipes)
                {
                    activities.Append("  ").Append(recipe.Label).Append(recipe.CanCraft ? " — craft ready" : "").AppendLine();
                    if (recipe.CanCraft && _craftRecipeIndex < 0) _craftRecipeIndex = recipe.RecipeIndex;
                    if (recipe.CanCraft) anyCanCraft = true;
                }
            }

            if (p.PersonalInstance && !p.IsVisitor && p.MaxVisitors > 0)
                activities.AppendLine($"Visitors: {p.VisitorCount}/{p.MaxVisitors}");
            else if (canInvite && p.VisitorCount > 0)
                activities.AppendLine($"Visitors on island: {p.VisitorCount}");

            // TrimEnd removes the final newline left by AppendLine; no sections at all gives the
            // placeholder text.
            _activitiesLabel.Text = activities.Length > 0 ? activities.ToString().TrimEnd() : "Phase 2 features not configured yet.";

            // Planting, harvesting, pasture and crafting need the player on the island and not
            // visiting; claiming a daily task needs neither.
            bool baseAllowed = !GameScene.Game.Observer && p.OnIsland && !p.IsVisitor;
            _plantButton.Enabled = baseAllowed && anyCanPlant;
            _harvestButton.Enabled = baseAllowed && anyCanHarvest;
            _feedButton.Enabled = baseAllowed && anyPastureFeedable;
            _collectButton.Enabled = baseAllowed && anyPastureCollectable;
            _craftButton.Enabled = baseAllowed && anyCanCraft;
            _claimDailyButton.Enabled = !GameScene.Game.Observer && anyClaimable;
            _inviteButton.Visible = canInvite;
            _inviteNameBox.Visible = canInvite;
            _inviteButton.Enabled = !GameScene.Game.Observer && canInvite;
        }

        /// <summary>
        /// Used only for an unconfigured island; the gather, travel and leave buttons are set
        /// separately by the caller.
        /// </summary>
        private void SetActivityButtonsEnabled(bool enabled)
        {
            _plantButton.Enabled = enabled;
            _harvestButton.Enabled = enabled;
            _feedButton.Enabled = enabled;
            _collectButton.Enabled = enabled;
            _craftButton.Enabled = enabled;
            _claimDailyButton.Enabled = enabled;
            _inviteButton.Enabled = enabled;
        }

        /// <summary>
        /// Gather results only go to chat; unlike ApplyActionResult no status refresh is requested
        /// here.
        /// </summary>
        public void ApplyGatherResult(IslandSanctuaryGatherResult p)
        {
            if (p == null || string.IsNullOrEmpty(p.Message)) return;
            GameScene.Game?.ReceiveChat(p.Message, p.Success ? MessageType.Hint : MessageType.System);
        }

        public void ApplyActionResult(IslandSanctuaryActionResult p)
        {
            if (p == null) return;
            if (!string.IsNullOrEmpty(p.Message))
                GameScene.Game?.ReceiveChat(p.Message, p.Success ? MessageType.Hint : MessageType.System);
            // Requests new status after every action result, successful or not, so labels and
            // buttons catch up with the server.
            if (CEnvir.Connection != null)
                CEnvir.Enqueue(new RequestIslandSanctuaryStatus());
        }

        /// <summary>
        /// Ranks 1 to 10 map to Roman numerals; any other enum value falls back to its name.
        /// </summary>
        private static string FormatRank(IslandSanctuaryRank rank)
        {
            switch (rank)
            {
                case IslandSanctuaryRank.Pioneer1: return "Pioneer I";
                case IslandSanctuaryRank.Pioneer2: return "Pioneer II";
                case IslandSanctuaryRank.Pioneer3: return "Pioneer III";
                case IslandSanctuaryRank.Pioneer4: return "Pioneer IV";
                case IslandSanctuaryRank.Pioneer5: return "Pioneer V";
                case IslandSanctuaryRank.Pioneer6: return "Pioneer VI";
                case IslandSanctuaryRank.Pioneer7: return "Pioneer VII";
                case IslandSanctuaryRank.Pioneer8: return "Pioneer VIII";
                case IslandSanctuaryRank.Pioneer9: return "Pioneer IX";
                case IslandSanctuaryRank.Pioneer10: return "Pioneer X";
                default: return rank.ToString();
            }
        }
    }
}

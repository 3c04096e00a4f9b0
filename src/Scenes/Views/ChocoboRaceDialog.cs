/*
 * Drives the race event window. The buttons and the window opening send queue, practice and
 * status-request packets, and the server's replies come back through three entry points.
 * ApplyQueueUpdate rewrites the status text and which buttons are enabled. ApplyRaceState
 * refreshes the HUD line and the three public race flags. ApplyResults clears those flags and
 * lists the finishers. TryUseAbility only reads the flags, so no ability packet is sent until a
 * race state with movement unlocked and abilities enabled has been applied.
 */
using System;
using System.Drawing;
using System.Text;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using Library.Network.ServerPackets;


namespace Client.Scenes.Views
{
    /// <summary>
    /// Packets are only queued by this window when the client is not an observer; observers still
    /// see the status text and HUD.
    /// </summary>
    public sealed class ChocoboRaceDialog : DXWindow
    {
        private readonly DXLabel _statusLabel;
        /// <summary>
        /// Shares one label between the live HUD line and the post-race results list. Its area
        /// starts at y 95, inside the status label's 40 to 120 span.
        /// </summary>
        private readonly DXLabel _raceHudLabel;
        private readonly DXButton _joinButton;
        private readonly DXButton _leaveButton;
        private readonly DXButton _practiceButton;

        /// <summary>True while a server race event is relevant (practice or race).</summary>
        public bool RaceActive { get; private set; }

        /// <summary>True until GO! — local lock, mirrored from server.</summary>
        public bool RaceMovementLocked { get; private set; }

        /// <summary>True when speed abilities are allowed (from server).</summary>
        public bool RaceAbilitiesEnabled { get; private set; }

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => true;

        public ChocoboRaceDialog()
        {
            TitleLabel.Text = "Horse Racing";
            HasFooter = true;
            SetClientSize(new Size(400, 220));

            _statusLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(15, 40),
                Size = new Size(370, 80),
                ForeColour = Color.White,
                Text = "Talk to the race registrar NPC to join."
            };

            _raceHudLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(15, 95),
                Size = new Size(370, 40),
                ForeColour = Color.Gold,
                Text = ""
            };

            _joinButton = new DXButton
            {
                Parent = this,
                Location = new Point(15, 150),
                Size = new Size(110, 22),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Join queue" }
            };
            // Observers get the button but no packet; the same guard is repeated on every action
            // button.
            _joinButton.MouseClick += (o, e) =>
            {
                if (!GameScene.Game.Observer)
                    CEnvir.Enqueue(new ChocoboRaceQueueJoin());
            };

            _leaveButton = new DXButton
            {
                Parent = this,
                Location = new Point(135, 150),
                Size = new Size(110, 22),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Leave queue" }
            };
            _leaveButton.MouseClick += (o, e) =>
            {
                if (!GameScene.Game.Observer)
                    CEnvir.Enqueue(new ChocoboRaceQueueLeave());
            };

            _practiceButton = new DXButton
            {
                Parent = this,
                Location = new Point(255, 150),
                Size = new Size(115, 22),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Practice lap" }
            };
            _practiceButton.MouseClick += (o, e) =>
            {
                if (!GameScene.Game.Observer)
                    CEnvir.Enqueue(new ChocoboRacePracticeStart());
            };

            var closeButton = new DXButton
            {
                Parent = this,
                Location = new Point(270, 180),
                Size = new Size(100, 22),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Close" }
            };
            closeButton.MouseClick += (o, e) => Visible = false;

            // Each time the window becomes visible while connected, a fresh queue snapshot is
            // requested so the text and buttons catch up with the server.
            VisibleChanged += (o, e) =>
            {
                if (Visible && CEnvir.Connection != null)
                    CEnvir.Enqueue(new ChocoboRaceQueueRequest());
            };
        }

        /// <summary>
        /// Shows the window and, when connected, asks for the current queue status.
        /// </summary>
        public void Show()
        {
            Visible = true;
            if (CEnvir.Connection != null)
                CEnvir.Enqueue(new ChocoboRaceQueueRequest());
        }

        /// <summary>
        /// Rebuilds the status text from one server snapshot. It does not read the previous state,
        /// so each update fully replaces the earlier one.
        /// </summary>
        public void ApplyQueueUpdate(ChocoboRaceQueueUpdate p)
        {
            if (p == null)
                return;

            // When racing is off, every action button is disabled and the method returns before
            // any queue field is read.
            if (!p.RaceConfigured)
            {
                _statusLabel.Text = "Horse racing is not configured on this server.";
                _joinButton.Enabled = false;
                _leaveButton.Enabled = false;
                _practiceButton.Enabled = false;
                return;
            }

            // Join and Practice share one rule: not queued and no race running. Leave needs only a
            // queue spot. Observers get all three disabled.
            _joinButton.Enabled = !GameScene.Game.Observer && !p.YouAreQueued && !p.RaceInProgress;
            _leaveButton.Enabled = !GameScene.Game.Observer && p.YouAreQueued;
            _practiceButton.Enabled = !GameScene.Game.Observer && !p.RaceInProgress && !p.YouAreQueued;

            var youLine = p.YouAreQueued ? "You are in the queue." : "You are not in the queue.";
            var infoLine = $"Queue: {p.QueueCount}/{p.MaxPlayers}  |  Need {p.RequiredCount}  |  Laps: {p.Laps}  |  CPs: {p.CheckpointCount}";
            // Example: with QueueCount 3 and RequiredCount 5 the line reads "Need 2 more
            // racer(s)."; at 5 of 5 it switches to "Starting soon!".
            var matchLine = p.RaceInProgress
                ? "Race in progress…"
                : (p.QueueCount >= p.RequiredCount
                    ? "Starting soon!"
                    : $"Need {Math.Max(0, p.RequiredCount - p.QueueCount)} more racer(s).");

            _statusLabel.Text = youLine + Environment.NewLine + infoLine + Environment.NewLine + matchLine;
        }

        /// <summary>
        /// Returns true only when an ability packet was enqueued. It is refused while there is no
        /// race, during the pre-GO lock, when abilities are off, or for observers.
        /// </summary>
        public bool TryUseAbility(HorseRaceAbilityType ability)
        {
            if (!RaceActive || RaceMovementLocked || !RaceAbilitiesEnabled)
                return false;

            if (GameScene.Game.Observer)
                return false;

            CEnvir.Enqueue(new HorseRaceAbility { Ability = ability });
            return true;
        }

        /// <summary>
        /// A null or inactive state clears all three flags and blanks the HUD, which also turns off
        /// TryUseAbility.
        /// </summary>
        public void ApplyRaceState(ChocoboRaceState p)
        {
            if (p == null || !p.Active)
            {
                RaceActive = false;
                RaceMovementLocked = false;
                RaceAbilitiesEnabled = false;
                _raceHudLabel.Text = "";
                return;
            }

            // The flags are stored before the lock check, so during the countdown TryUseAbility
            // already sees MovementLocked and refuses.
            RaceActive = true;
            RaceMovementLocked = p.MovementLocked;
            RaceAbilitiesEnabled = p.AbilitiesEnabled;

            if (p.MovementLocked)
            {
                _raceHudLabel.Text = p.IsPractice
                    ? "Practice — get ready (cannot move until GO!)"
                    : "Get ready — you cannot move until GO!";
                return;
            }

            var modeLabel = p.IsPractice ? "Practice" : "Race";

            var abilityLabel = "";
            if (p.AbilitiesEnabled)
            {
                // Dash shows, in order of priority: an active boost in capitals, then the
                // cooldown, then "ready". The "ss" format prints only the seconds part, so 1 min
                // 15 s left shows as "15s".
                var dashLabel = p.DashBoostRemaining > TimeSpan.Zero
                    ? $"DASH {p.DashBoostRemaining:ss}s"
                    : (p.DashCooldownRemaining > TimeSpan.Zero ? $"Dash {p.DashCooldownRemaining:ss}s" : "Dash ready");
                var bombLabel = p.SlowBombCooldownRemaining > TimeSpan.Zero
                    ? $"Bomb {p.SlowBombCooldownRemaining:ss}s"
                    : "Bomb ready";
                // The ability part is appended to the HUD only when abilities are enabled;
                // otherwise it stays empty.
                abilityLabel = $"  |  [Q] {dashLabel}  |  [E] {bombLabel}";
            }

            // "mm\\:ss" prints the minutes and seconds parts, for example 2 min 5 s as "02:05";
            // any hours part is not shown.
            _raceHudLabel.Text =
                $"{modeLabel}  |  Lap {p.Lap}/{p.TotalLaps}  |  CP {p.NextCheckpoint}/{p.CheckpointCount}  |  " +
                $"Place ~{p.Place}  |  Left: {p.RacersRemaining}  |  {p.TimeRemaining:mm\\:ss}{abilityLabel}";
        }

        /// <summary>
        /// The race flags are reset before the input is checked, so an empty results packet still
        /// ends the race locally but leaves the previous HUD text in place.
        /// </summary>
        public void ApplyResults(ChocoboRaceResults p)
        {
            RaceActive = false;
            RaceMovementLocked = false;
            RaceAbilitiesEnabled = false;
            if (p?.Results == null || p.Results.Count == 0)
                return;

            // One line per racer in packet order: "DNF" with the name, or "#place name (m:ss.ff)".
            // For example, 83.456 s becomes "1:23.45".
            var sb = new StringBuilder("Race results:");
            foreach (var r in p.Results)
            {
                if (r.DidNotFinish)
                    sb.AppendLine().Append("  DNF — ").Append(r.Name);
                else
                    sb.AppendLine().Append("  #").Append(r.Place).Append(" ").Append(r.Name)
                        .Append(" (").Append(r.FinishTime.ToString("m\\:ss\\.ff")).Append(")");
            }
            _raceHudLabel.Text = sb.ToString();
        }
    }
}

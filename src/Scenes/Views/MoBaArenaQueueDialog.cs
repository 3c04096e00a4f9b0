/*
 * Drives the arena matchmaking queue window. Join and Leave send queue packets, except for
 * observers. Each time the window becomes visible while connected it requests a status snapshot.
 * ApplyUpdate turns each server update into three status lines and sets which buttons are enabled.
 * Until the first update arrives, the label keeps its "requesting" text.
 */
using System;
using System.Drawing;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library.Network.ClientPackets;


namespace Client.Scenes.Views
{
    public sealed class MoBaArenaQueueDialog : DXWindow
    {
        private readonly DXLabel _statusLabel;
        private readonly DXButton _joinButton;
        private readonly DXButton _leaveButton;

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => true;

        public MoBaArenaQueueDialog()
        {
            TitleLabel.Text = "MOBA Arena";
            HasFooter = true;
            SetClientSize(new Size(380, 160));

            _statusLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(15, 40),
                Size = new Size(350, 70),
                ForeColour = Color.White,
                Text = "Requesting queue status…"
            };

            _joinButton = new DXButton
            {
                Parent = this,
                Location = new Point(15, 118),
                Size = new Size(100, 22),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Join queue" }
            };
            _joinButton.MouseClick += (o, e) =>
            {
                if (!GameScene.Game.Observer)
                    CEnvir.Enqueue(new MoBaArenaQueueJoin());
            };

            _leaveButton = new DXButton
            {
                Parent = this,
                Location = new Point(125, 118),
                Size = new Size(100, 22),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Leave queue" }
            };
            _leaveButton.MouseClick += (o, e) =>
            {
                if (!GameScene.Game.Observer)
                    CEnvir.Enqueue(new MoBaArenaQueueLeave());
            };

            var closeButton = new DXButton
            {
                Parent = this,
                Location = new Point(260, 118),
                Size = new Size(100, 22),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Close" }
            };
            closeButton.MouseClick += (o, e) => Visible = false;

            // Each time the window is shown while connected, fresh queue status is requested,
            // replacing the placeholder text.
            VisibleChanged += (o, e) =>
            {
                if (Visible && CEnvir.Connection != null)
                    CEnvir.Enqueue(new MoBaArenaQueueRequest());
            };
        }

        /// <summary>
        /// Rebuilds the status text and button states from one snapshot; a null packet changes
        /// nothing.
        /// </summary>
        public void ApplyUpdate(Library.Network.ServerPackets.MoBaArenaQueueUpdate p)
        {
            if (p == null)
                return;

            // When the arena is not set up, both buttons are disabled and the method returns
            // before any queue counts are read.
            if (!p.ArenaConfigured)
            {
                _statusLabel.Text = "The MOBA arena is not configured on this server.";
                _joinButton.Enabled = false;
                _leaveButton.Enabled = false;
                return;
            }

            // Joining is allowed even while a match runs. Only being queued or being an observer
            // disables Join.
            _joinButton.Enabled = !GameScene.Game.Observer && !p.YouAreQueued;
            _leaveButton.Enabled = !GameScene.Game.Observer && p.YouAreQueued;

            var youLine = p.YouAreQueued
                ? "You are in the queue."
                : "You are not in the queue.";

            var countLine =
                $"Players in queue: {p.QueueCount}  |  Needed to start: {p.RequiredCount}  |  Max per team: {p.MaxPlayersPerTeam}";

            // Example: QueueCount 4 with RequiredCount 6 shows "(2 more needed)"; at 6 or more it
            // reports that the match starts shortly.
            var matchLine = p.MatchInProgress
                ? "A match is running — new matches start when it ends and the queue has enough players."
                : (p.QueueCount >= p.RequiredCount
                    ? "Enough players are ready — the match will start shortly."
                    : $"Waiting for more players ({Math.Max(0, p.RequiredCount - p.QueueCount)} more needed).");

            _statusLabel.Text = youLine + Environment.NewLine + countLine + Environment.NewLine + matchLine;
        }
    }
}

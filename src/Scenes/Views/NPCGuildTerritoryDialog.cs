/*
 * Shows the guild's territory state and offers territory actions. UpdateInfo reads
 * GameScene.Game.GuildBox.GuildInfo and fills the status, funds, level, unlock, time-left and
 * expiry labels. It also enables each button from guild-master permission, fixed fund thresholds
 * and territory level. Every button click only queues an NPCButton packet carrying a fixed
 * ButtonID, so the action itself is carried out by whatever handles that packet. Show refreshes
 * through UpdateInfo, and no other code in the class calls it, so the panel stays as it was until
 * UpdateInfo runs again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.Models;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;

namespace Client.Scenes.Views
{
    /// <summary>
    /// Fixed-size, non-movable window with a footer; every action button starts disabled and only
    /// UpdateInfo turns buttons on.
    /// </summary>
    public sealed class NPCGuildTerritoryDialog : DXWindow
    {
        #region Controls

        /// <summary>
        /// All action buttons are disabled at construction and get their state only from
        /// UpdateInfo.
        /// </summary>
        private DXButton BuyTerritoryButton;
        private DXButton RentTerritoryButton;
        private DXButton TeleportButton;
        /// <summary>
        /// Status, funds, info, time and expiry labels are rewritten by UpdateInfo; CostLabel keeps
        /// its constructor text.
        /// </summary>
        private DXLabel StatusLabel;
        private DXLabel GuildFundsLabel;
        private DXLabel TerritoryInfoLabel;
        private DXLabel TimeRemainingLabel;
        private DXLabel ExpiryDateLabel;
        private DXLabel CostLabel;
        private DXLabel TerritoryLevelLabel;
        private DXLabel UnlocksLabel;
        private DXButton UpgradeTerritoryButton;
        private DXButton QuartermasterButton;
        private DXButton StrategistButton;

        #endregion

        /// <summary>
        /// These overrides tell the base window this one has no window type, no custom size and no
        /// automatic visibility.
        /// </summary>
        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        /// <summary>
        /// Builds the controls at positions measured from the window's top-left corner, then shifts
        /// them together with OffsetToClientArea after the last one.
        /// </summary>
        public NPCGuildTerritoryDialog()
        {
            TitleLabel.Text = "Guild Territory";
            HasFooter = true;
            Movable = false;
            SetClientSize(new Size(250, 300));

            // Status information
            StatusLabel = new DXLabel
            {
                Location = new Point(10, 10),
                Size = new Size(230, 20),
                Parent = this,
                Text = "Status: Loading...",
                ForeColour = Color.Yellow
            };

            GuildFundsLabel = new DXLabel
            {
                Location = new Point(10, 30),
                Size = new Size(230, 20),
                Parent = this,
                Text = "Guild Funds: 0",
                ForeColour = Color.White
            };

            // Word-wrapped and 40 tall so that the longer no-territory messages can take two
            // lines.
            TerritoryInfoLabel = new DXLabel
            {
                Location = new Point(10, 50),
                Size = new Size(230, 40),
                Parent = this,
                Text = "Territory: None",
                ForeColour = Color.Lime,
                DrawFormat = TextFormatFlags.WordBreak
            };

            // Starts empty and only gets text while the guild holds an unexpired territory.
            TimeRemainingLabel = new DXLabel
            {
                Location = new Point(10, 90),
                Size = new Size(230, 20),
                Parent = this,
                Text = "",
                ForeColour = Color.Cyan
            };

            ExpiryDateLabel = new DXLabel
            {
                Location = new Point(10, 110),
                Size = new Size(230, 20),
                Parent = this,
                Text = "",
                ForeColour = Color.Cyan
            };

            // These prices are plain text and are not tied to the fund checks in UpdateInfo
            // (6000000, 1000000 and 500000), so changing a price means editing both places.
            CostLabel = new DXLabel
            {
                Location = new Point(10, 130),
                Size = new Size(230, 20),
                Parent = this,
                Text = "Buy: 6,000,000 | Rent: 1,000,000 | Upgrade: 500,000",
                ForeColour = Color.Orange
            };

            TerritoryLevelLabel = new DXLabel
            {
                Location = new Point(10, 150),
                Size = new Size(230, 20),
                Parent = this,
                Text = "Territory Level: 1",
                ForeColour = Color.LightBlue
            };

            // Word-wrapped because at level 5 and above the unlock list has four entries.
            UnlocksLabel = new DXLabel
            {
                Location = new Point(10, 170),
                Size = new Size(230, 55),
                Parent = this,
                Text = "Unlocks: Basic Territory Access",
                ForeColour = Color.PaleTurquoise,
                DrawFormat = TextFormatFlags.WordBreak
            };

            // Action buttons
            BuyTerritoryButton = new DXButton
            {
                Location = new Point(10, 210),
                Size = new Size(75, DefaultHeight),
                Parent = this,
                Label = { Text = "Buy (30d)" },
                Enabled = false
            };
            BuyTerritoryButton.MouseClick += (o, e) => BuyTerritory();

            RentTerritoryButton = new DXButton
            {
                Location = new Point(90, 210),
                Size = new Size(75, DefaultHeight),
                Parent = this,
                Label = { Text = "Rent (7d)" },
                Enabled = false
            };
            RentTerritoryButton.MouseClick += (o, e) => RentTerritory();

            UpgradeTerritoryButton = new DXButton
            {
                Location = new Point(170, 210),
                Size = new Size(70, DefaultHeight),
                Parent = this,
                Label = { Text = "Upgrade" },
                Enabled = false
            };
            UpgradeTerritoryButton.MouseClick += (o, e) => UpgradeTerritory();

            // Sits one row below the Strategist button in the same x column, DefaultHeight + 5
            // down from y 240.
            TeleportButton = new DXButton
            {
                Location = new Point(130, 240 + DefaultHeight + 5),
                Size = new Size(110, DefaultHeight),
                Parent = this,
                Label = { Text = "Teleport" },
                Enabled = false
            };
            TeleportButton.MouseClick += (o, e) => TeleportToTerritory();

            // Quartermaster and Strategist share the row at y 240, in the left and right columns.
            QuartermasterButton = new DXButton
            {
                Location = new Point(10, 240),
                Size = new Size(115, DefaultHeight),
                Parent = this,
                Label = { Text = "Quartermaster" },
                Hint = "Level 3 unlock: daily supply package",
                Enabled = false
            };
            QuartermasterButton.MouseClick += (o, e) => ClaimQuartermasterSupply();

            StrategistButton = new DXButton
            {
                Location = new Point(130, 240),
                Size = new Size(110, DefaultHeight),
                Parent = this,
                Label = { Text = "Strategist" },
                Hint = "Level 5 unlock: daily territory training",
                Enabled = false
            };
            StrategistButton.MouseClick += (o, e) => UseStrategistTraining();

            // The controls above are placed from the window's corner; they belong under the title.
            OffsetToClientArea();
        }

        /// <summary>
        /// Makes the window visible, then refreshes it, so each opening shows the current guild
        /// data.
        /// </summary>
        public void Show()
        {
            Visible = true;
            UpdateInfo();
        }

        /// <summary>
        /// Returns without touching any control when there is no user, which leaves the previous
        /// text and button states in place.
        /// </summary>
        public void UpdateInfo()
        {
            if (MapObject.User == null) return;

            ClientGuildInfo guildInfo = GameScene.Game.GuildBox?.GuildInfo;
            // Level is clamped to at least 1 and XP to at least 0; with no guild info both fall
            // back to their defaults.
            int territoryLevel = Math.Max(1, guildInfo?.GuildTerritoryLevel ?? 1);
            long territoryExperience = Math.Max(0, guildInfo?.GuildTerritoryExperience ?? 0);
            // Picks the longest list whose level is reached; for example level 4 gives three
            // entries, and any level of 5 or above gives the same four.
            string unlocksText = territoryLevel >= 5
                ? "L2 Recall Member | L3 Quartermaster | L4 Recall All | L5 Strategist"
                : territoryLevel >= 4
                    ? "L2 Recall Member | L3 Quartermaster | L4 Recall All"
                    : territoryLevel >= 3
                        ? "L2 Recall Member | L3 Quartermaster"
                        : territoryLevel >= 2
                            ? "L2 Recall Member"
                            : "Basic Territory Access";

            // With no guild, every button is disabled and the labels explain why.
            if (guildInfo == null)
            {
                StatusLabel.Text = "Status: Not in a guild";
                StatusLabel.ForeColour = Color.Red;
                GuildFundsLabel.Text = "Guild Funds: N/A";
                TerritoryInfoLabel.Text = "You must be in a guild to use this feature.";
                TimeRemainingLabel.Text = "";
                TerritoryLevelLabel.Text = "Territory Level: N/A";
                UnlocksLabel.Text = "Unlocks: N/A";

                BuyTerritoryButton.Enabled = false;
                RentTerritoryButton.Enabled = false;
                UpgradeTerritoryButton.Enabled = false;
                TeleportButton.Enabled = false;
                QuartermasterButton.Enabled = false;
                StrategistButton.Enabled = false;
            }
            else
            {
                TerritoryLevelLabel.Text = $"Territory Level: {territoryLevel} (XP: {territoryExperience:N0})";
                UnlocksLabel.Text = "Unlocks: " + unlocksText;
                // Funds are shown with N0 grouping in the current culture, for example 6000000 as
                // "6,000,000" under en-US.
                GuildFundsLabel.Text = $"Guild Funds: {guildInfo.GuildFunds:N0}";

                // Check permissions
                bool isGuildMaster = guildInfo.Permission.HasFlag(GuildPermission.All);

                // Check if guild owns a territory
                int guildTerritory = guildInfo.GuildTerritory;
                DateTime territoryExpiry = guildInfo.GuildTerritoryExpiry;
                bool isRental = guildInfo.IsRental;

                // A territory counts only with a positive id and an expiry later than local
                // DateTime.Now; an expired record is shown the same as having none.
                bool hasTerritory = guildTerritory > 0 && territoryExpiry > DateTime.Now;

                if (hasTerritory)
                {
                    TimeSpan timeRemaining = territoryExpiry - DateTime.Now;
                    string timeRemainingText = "";

                    // Shows only the largest nonzero unit using the component values, not the
                    // totals. For example, 1 day 5 hours shows "1 day", 3 hours 20 minutes shows
                    // "3 hours", and under a minute shows "0 minutes".
                    if (timeRemaining.Days > 0)
                        timeRemainingText = $"{timeRemaining.Days} day{(timeRemaining.Days != 1 ? "s" : "")}";
                    else if (timeRemaining.Hours > 0)
                        timeRemainingText = $"{timeRemaining.Hours} hour{(timeRemaining.Hours != 1 ? "s" : "")}";
                    else
                        timeRemainingText = $"{timeRemaining.Minutes} minute{(timeRemaining.Minutes != 1 ? "s" : "")}";

                    StatusLabel.Text = $"Status: Owns Territory {guildTerritory} ({(isRental ? "Rental" : "Purchased")})";
                    // When less than a whole day remains (TotalDays < 1, for example 23 hours),
                    // the status, time and expiry lines all turn orange-red.
                    StatusLabel.ForeColour = timeRemaining.TotalDays < 1 ? Color.OrangeRed : Color.Lime;

                    TerritoryInfoLabel.Text = $"Your guild owns Guild Territory {guildTerritory}.";

                    // Display time remaining and expiry date
                    TimeRemainingLabel.Text = $"Time Remaining: {timeRemainingText}";
                    TimeRemainingLabel.ForeColour = timeRemaining.TotalDays < 1 ? Color.OrangeRed : Color.Cyan;

                    // Shows the date only, such as "Expires: 05 Mar 2025", with the month name
                    // taken from the current culture.
                    ExpiryDateLabel.Text = $"Expires: {territoryExpiry:dd MMM yyyy}";
                    ExpiryDateLabel.ForeColour = timeRemaining.TotalDays < 1 ? Color.OrangeRed : Color.Cyan;
                    ExpiryDateLabel.Visible = true;

                    // Buttons
                    BuyTerritoryButton.Enabled = false; // Can't buy if already own one
                    // Renting stays available while a territory is held, under the same master and
                    // 1000000-funds conditions as when none is held.
                    RentTerritoryButton.Enabled = isGuildMaster && guildInfo.GuildFunds >= 1000000;
                    // Upgrading needs the master, at least 500000 in funds, and a level below 10.
                    UpgradeTerritoryButton.Enabled = isGuildMaster && guildInfo.GuildFunds >= 500000 && territoryLevel < 10;
                    TeleportButton.Enabled = true;
                    // Quartermaster needs only level 3, so any member can use it, while Strategist
                    // also needs the master.
                    QuartermasterButton.Enabled = territoryLevel >= 3;
                    StrategistButton.Enabled = isGuildMaster && territoryLevel >= 5;
                }
                else
                {
                    StatusLabel.Text = "Status: No territory owned";
                    StatusLabel.ForeColour = Color.Yellow;

                    TerritoryInfoLabel.Text = isGuildMaster ?
                        "Your guild does not own a territory. Purchase or rent one to gain access to your own map!" :
                        "Your guild does not own a territory. Only the guild master can purchase or rent one.";

                    TimeRemainingLabel.Text = "";
                    ExpiryDateLabel.Text = "";
                    ExpiryDateLabel.Visible = false;

                    // Buttons
                    BuyTerritoryButton.Enabled = isGuildMaster && guildInfo.GuildFunds >= 6000000;
                    RentTerritoryButton.Enabled = isGuildMaster && guildInfo.GuildFunds >= 1000000;
                    UpgradeTerritoryButton.Enabled = false;
                    TeleportButton.Enabled = false;
                    QuartermasterButton.Enabled = false;
                    StrategistButton.Enabled = false;
                }
            }
        }

        private void BuyTerritory()
        {
            CEnvir.Enqueue(new NPCButton { ButtonID = 1 }); // Button ID 1 for buying
        }

        private void RentTerritory()
        {
            CEnvir.Enqueue(new NPCButton { ButtonID = 3 }); // Button ID 3 for renting
        }

        private void TeleportToTerritory()
        {
            CEnvir.Enqueue(new NPCButton { ButtonID = 2 }); // Button ID 2 for teleporting
        }

        /// <summary>
        /// The ButtonID is the only payload, so the action is known by its number alone and these
        /// values must match whatever handles NPCButton.
        /// </summary>
        private void UpgradeTerritory()
        {
            CEnvir.Enqueue(new NPCButton { ButtonID = 6 });
        }

        /// <summary>
        /// Quartermaster supply is requested with ID 7; the button is enabled by UpdateInfo from
        /// level 3.
        /// </summary>
        private void ClaimQuartermasterSupply()
        {
            CEnvir.Enqueue(new NPCButton { ButtonID = 7 });
        }

        /// <summary>
        /// Strategist training is requested with ID 8; the button is enabled by UpdateInfo only for
        /// the master at level 5 or above.
        /// </summary>
        private void UseStrategistTraining()
        {
            CEnvir.Enqueue(new NPCButton { ButtonID = 8 });
        }

        #region Disposable

        /// <summary>
        /// Runs the base dispose first, then for each listed control disposes it unless it is
        /// already disposed and clears its field. A later UpdateInfo on this instance would then
        /// throw a NullReferenceException.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (BuyTerritoryButton != null)
                {
                    if (!BuyTerritoryButton.IsDisposed)
                        BuyTerritoryButton.Dispose();

                    BuyTerritoryButton = null;
                }

                if (TeleportButton != null)
                {
                    if (!TeleportButton.IsDisposed)
                        TeleportButton.Dispose();

                    TeleportButton = null;
                }

                if (UpgradeTerritoryButton != null)
                {
                    if (!UpgradeTerritoryButton.IsDisposed)
                        UpgradeTerritoryButton.Dispose();

                    UpgradeTerritoryButton = null;
                }

                if (QuartermasterButton != null)
                {
                    if (!QuartermasterButton.IsDisposed)
                        QuartermasterButton.Dispose();

                    QuartermasterButton = null;
                }

                if (StrategistButton != null)
                {
                    if (!StrategistButton.IsDisposed)
                        StrategistButton.Dispose();

                    StrategistButton = null;
                }

                if (TimeRemainingLabel != null)
                {
                    if (!TimeRemainingLabel.IsDisposed)
                        TimeRemainingLabel.Dispose();

                    TimeRemainingLabel = null;
                }

                if (ExpiryDateLabel != null)
                {
                    if (!ExpiryDateLabel.IsDisposed)
                        ExpiryDateLabel.Dispose();

                    ExpiryDateLabel = null;
                }

                if (StatusLabel != null)
                {
                    if (!StatusLabel.IsDisposed)
                        StatusLabel.Dispose();

                    StatusLabel = null;
                }

                if (GuildFundsLabel != null)
                {
                    if (!GuildFundsLabel.IsDisposed)
                        GuildFundsLabel.Dispose();

                    GuildFundsLabel = null;
                }

                if (TerritoryInfoLabel != null)
                {
                    if (!TerritoryInfoLabel.IsDisposed)
                        TerritoryInfoLabel.Dispose();

                    TerritoryInfoLabel = null;
                }

                if (CostLabel != null)
                {
                    if (!CostLabel.IsDisposed)
                        CostLabel.Dispose();

                    CostLabel = null;
                }

                if (TerritoryLevelLabel != null)
                {
                    if (!TerritoryLevelLabel.IsDisposed)
                        TerritoryLevelLabel.Dispose();

                    TerritoryLevelLabel = null;
                }

                if (UnlocksLabel != null)
                {
                    if (!UnlocksLabel.IsDisposed)
                        UnlocksLabel.Dispose();

                    UnlocksLabel = null;
                }
            }
        }

        #endregion
    }
}

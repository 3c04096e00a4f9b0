/*
 * Support management window that shows the player's gold and hero status, enables the buttons that
 * fit that state, and sends HeroManagement packets to the server. The dialog keeps no state
 * fields: UpdateHeroInfo writes the gold and status into the two labels, and UpdateButtonStates
 * parses those label texts back to decide which buttons are enabled. A hero can be created only
 * when there is no hero and at least 1,000,000 gold; summon, despawn and release need an existing
 * hero. Buttons only queue requests, and the labels change only when UpdateHeroInfo is called
 * again.
 */
using System;
using System.Drawing;
using System.Linq;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;

namespace Client.Scenes.Views
{
    public sealed class HeroManagementDialog : DXWindow
    {
        #region Properties
        public Client.Controls.DXButton Support1Button;
        public Client.Controls.DXButton Support2Button;
        public Client.Controls.DXButton Support3Button;
        public Client.Controls.DXButton SummonButton;
        public Client.Controls.DXButton DespawnButton;
        public Client.Controls.DXButton ReleaseButton;
        public Client.Controls.DXLabel GoldLabel;
        public Client.Controls.DXLabel HeroStatusLabel;

        /// <summary>
        /// Window settings passed to the DXWindow base: the window type it registers as, a fixed
        /// size, and no automatic visibility.
        /// </summary>
        public override WindowType Type => WindowType.HeroManagementBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;
        #endregion

        #region Constructor
        public HeroManagementDialog()
        {
            TitleLabel.Text = "Support Management";
            HasFooter = true;

            SetClientSize(new Size(400, 300));

            // Gold display
            GoldLabel = new Client.Controls.DXLabel
            {
                Parent = this,
                Location = new Point(20, 45),
                Text = "Gold: 0",
                ForeColour = Color.Gold
            };

            // Current hero status
            HeroStatusLabel = new Client.Controls.DXLabel
            {
                Parent = this,
                Location = new Point(20, 70),
                Text = "No Hero",
                ForeColour = Color.White,
                Size = new Size(360, 40)
            };

            // Button row 1: Class selection for new hero
            Support1Button = new Client.Controls.DXButton
            {
                Parent = this,
                Location = new Point(20, 120),
                Size = new Size(100, 30),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Support 1" }
            };
            Support1Button.MouseClick += Support1Button_MouseClick;

            Support2Button = new Client.Controls.DXButton
            {
                Parent = this,
                Location = new Point(150, 120),
                Size = new Size(100, 30),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Support 2" }
            };
            Support2Button.MouseClick += Support2Button_MouseClick;

            Support3Button = new Client.Controls.DXButton
            {
                Parent = this,
                Location = new Point(280, 120),
                Size = new Size(100, 30),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Support 3" }
            };
            Support3Button.MouseClick += Support3Button_MouseClick;

            // Button row 2: Actions for existing hero
            SummonButton = new Client.Controls.DXButton
            {
                Parent = this,
                Location = new Point(20, 170),
                Size = new Size(100, 30),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Summon" }
            };
            SummonButton.MouseClick += SummonButton_MouseClick;

            DespawnButton = new Client.Controls.DXButton
            {
                Parent = this,
                Location = new Point(150, 170),
                Size = new Size(100, 30),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Despawn" }
            };
            DespawnButton.MouseClick += DespawnButton_MouseClick;

            ReleaseButton = new Client.Controls.DXButton
            {
                Parent = this,
                Location = new Point(280, 170),
                Size = new Size(100, 30),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Release" }
            };
            ReleaseButton.MouseClick += ReleaseButton_MouseClick;

            // Close button
            var closeButton = new Client.Controls.DXButton
            {
                Parent = this,
                Location = new Point(160, 220),
                Size = new Size(80, 30),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Close" }
            };
            // Close only hides the window, so the labels and button states are kept for the next
            // time it is shown.
            closeButton.MouseClick += (o, e) => Visible = false;

            // Set initial button states
            UpdateButtonStates();
        }
        #endregion

        #region Methods
        /// <summary>
        /// This is the only place that changes the status texts, and it must be called again after
        /// the server acts on any request.
        /// </summary>
        public void UpdateHeroInfo(long gold, bool hasHero, MirClass heroClass, bool heroSummoned)
        {
            // Dispose sets the labels to null, so calls made after disposal do nothing.
            if (!IsDisposed && GoldLabel != null && HeroStatusLabel != null)
            {
                // The "Gold: " prefix and the culture's digit grouping must stay in step with the
                // parsing in UpdateButtonStates. For example, 1234567 becomes "Gold: 1,234,567".
                GoldLabel.Text = string.Format("Gold: {0:N0}", gold);

                if (hasHero)
                {
                    // The class is printed with the enum's name. For example, a summoned Taoist
                    // gives "Hero: Taoist (Summoned)" in light green, and an unsummoned one shows
                    // in yellow.
                    HeroStatusLabel.Text = string.Format("Hero: {0} {1}", heroClass,
                        heroSummoned ? "(Summoned)" : "(Not Summoned)");
                    HeroStatusLabel.ForeColour = heroSummoned ? Color.LightGreen : Color.Yellow;
                }
                else
                {
                    HeroStatusLabel.Text = "No Hero";
                    HeroStatusLabel.ForeColour = Color.White;
                }

                UpdateButtonStates();
            }
        }

        /// <summary>
        /// Decides state only from the label texts, so it must run after those texts change.
        /// UpdateHeroInfo calls it at its end for this reason.
        /// </summary>
        private void UpdateButtonStates()
        {
            if (HeroStatusLabel == null || GoldLabel == null) return;

            // "(Not Summoned)" does not contain the substring "(Summoned)", because its opening
            // bracket comes before "Not", so an unsummoned hero gives false here.
            bool hasHero = !HeroStatusLabel.Text.Contains("No Hero");
            bool heroSummoned = HeroStatusLabel.Text.Contains("(Summoned)");

            // Parse gold safely
            bool hasEnoughGold = false;
            try
            {
                if (GoldLabel.Text.Contains("Gold: "))
                {
                    // The prefix and commas are removed, and the culture's own group separator,
                    // which the label's format used, is accepted too.
                    string goldText = GoldLabel.Text.Replace("Gold: ", "").Replace(",", "");
                    // For example, "Gold: 1,234,567" becomes "1234567" and parses to 1234567. That
                    // meets the 1,000,000 threshold, so hasEnoughGold is true.
                    if (long.TryParse(goldText, System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.CurrentCulture, out long gold))
                    {
                        hasEnoughGold = gold >= 1000000;
                    }
                }
            }
            catch
            {
                // A text that cannot be parsed, or any exception, leaves the Create buttons
                // disabled.
                hasEnoughGold = false;
            }

            // Class selection buttons are only enabled when no hero exists
            Support1Button.Enabled = !hasHero && hasEnoughGold;
            Support2Button.Enabled = !hasHero && hasEnoughGold;
            Support3Button.Enabled = !hasHero && hasEnoughGold;

            // Action buttons are only available when hero exists
            SummonButton.Enabled = hasHero && !heroSummoned;
            DespawnButton.Enabled = hasHero && heroSummoned;
            ReleaseButton.Enabled = hasHero;
        }

        private void Support1Button_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only left clicks act; this same check opens every button handler in the dialog.
            if (e.Button != System.Windows.Forms.MouseButtons.Left) return;

            // The request carries no gold amount; the client's only gold check is that the button
            // is enabled.
            CEnvir.Enqueue(new HeroManagement
            {
                Action = HeroManagementAction.Create,
                Class = MirClass.Warrior
            });
        }

        private void Support2Button_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left) return;

            CEnvir.Enqueue(new HeroManagement
            {
                Action = HeroManagementAction.Create,
                Class = MirClass.Taoist
            });
        }

        private void Support3Button_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left) return;

            CEnvir.Enqueue(new HeroManagement
            {
                Action = HeroManagementAction.Create,
                Class = MirClass.Wizard
            });
        }

        private void SummonButton_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left) return;

            // Summon and Despawn send just the action and no class, so they act on the existing
            // hero.
            CEnvir.Enqueue(new HeroManagement { Action = HeroManagementAction.Summon });
        }

        private void DespawnButton_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left) return;

            CEnvir.Enqueue(new HeroManagement { Action = HeroManagementAction.Despawn });
        }

        private void ReleaseButton_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Button != System.Windows.Forms.MouseButtons.Left) return;

            // Show confirmation dialog for releasing hero
            var confirmBox = new DXMessageBox("Are you sure you want to release your hero? This action cannot be undone!", "Confirm Release", DXMessageBoxButtons.YesNo);
            confirmBox.YesButton.MouseClick += (o1, e1) =>
            {
                // The Release button sends the Dismiss action.
                CEnvir.Enqueue(new HeroManagement { Action = HeroManagementAction.Dismiss });
            };
        }
        #endregion

        #region IDispose
        protected override void Dispose(bool disposing)
        {
            // The base is disposed first. Each control is then disposed only if it is not already
            // disposed, and its field is set to null so later UpdateHeroInfo calls hit the null
            // guard.
            base.Dispose(disposing);
            if (disposing)
            {
                // Dispose of buttons
                if (Support1Button != null) { if (!Support1Button.IsDisposed) Support1Button.Dispose(); Support1Button = null; }
                if (Support2Button != null) { if (!Support2Button.IsDisposed) Support2Button.Dispose(); Support2Button = null; }
                if (Support3Button != null) { if (!Support3Button.IsDisposed) Support3Button.Dispose(); Support3Button = null; }
                if (SummonButton != null) { if (!SummonButton.IsDisposed) SummonButton.Dispose(); SummonButton = null; }
                if (DespawnButton != null) { if (!DespawnButton.IsDisposed) DespawnButton.Dispose(); DespawnButton = null; }
                if (ReleaseButton != null) { if (!ReleaseButton.IsDisposed) ReleaseButton.Dispose(); ReleaseButton = null; }
                if (GoldLabel != null) { if (!GoldLabel.IsDisposed) GoldLabel.Dispose(); GoldLabel = null; }
                if (HeroStatusLabel != null) { if (!HeroStatusLabel.IsDisposed) HeroStatusLabel.Dispose(); HeroStatusLabel = null; }
            }
        }
        #endregion
    }
}

/*
 * Builds a fixed-position NPC window that offers a class change to one of six classes. It shows
 * the player's current class and a reset warning. Each of the six buttons queues an NPCButton
 * packet whose ButtonID is fixed by the button's order. Show makes the window visible and reads
 * the current class from GameScene.Game.User, which disables the button for the class already
 * held. Nothing is read back after a click; the label and buttons change only when
 * UpdateCurrentClass runs again.
 */
using Client.Controls;
using Client.Envir;
using Library;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Client.Scenes.Views
{
    public sealed class NPCClassChangeDialog : DXWindow
    {
        /// <summary>
        /// The six buttons are fields so UpdateCurrentClass can toggle them and Dispose can release
        /// them.
        /// </summary>
        private DXButton WarriorButton;
        private DXButton WizardButton;
        private DXButton TaoistButton;
        private DXButton AssassinButton;
        private DXButton BlueMageButton;
        private DXButton BeastMasterButton;
        private DXLabel CurrentClassLabel;
        private DXLabel WarningLabel;

        public override UserModels.WindowType Type
        {
            get { return UserModels.WindowType.None; }
        }

        public override bool CustomSize
        {
            get { return false; }
        }

        public override bool AutomaticVisiblity
        {
            get { return false; }
        }

        public NPCClassChangeDialog()
        {
            TitleLabel.Text = "Class Change Master";
            HasFooter = true;
            Movable = false;
            // The height of 225 holds the two labels plus six buttons, placed at 25-pixel steps
            // from y = 75 to y = 200.
            SetClientSize(new Size(200, 225));

            // Create current class label
            CurrentClassLabel = new DXLabel
            {
                Location = new Point(10, 10),
                Size = new Size(180, 20),
                Parent = this,
                Text = "Current Class: Loading...",
                ForeColour = Color.Yellow
            };

            // Create warning label
            WarningLabel = new DXLabel
            {
                Location = new Point(10, 30),
                Size = new Size(180, 40),
                Parent = this,
                Text = "Warning: Changing your class will reset all your skills!",
                ForeColour = Color.Red,
                DrawFormat = TextFormatFlags.WordBreak
            };

            // Create class buttons
            WarriorButton = new DXButton
            {
                Location = new Point(10, 75),
                Size = new Size(180, DefaultHeight),
                Parent = this,
                Label = { Text = "Change to Warrior" }
            };
            // Button IDs run 1 to 6 in the order the buttons are stacked: Warrior 1, Wizard 2,
            // Taoist 3, Assassin 4, BlueMage 5, BeastMaster 6. They are literals here, not read
            // from the MirClass values.
            WarriorButton.MouseClick += (o, e) => ChangeClass(1);

            WizardButton = new DXButton
            {
                Location = new Point(10, 100),
                Size = new Size(180, DefaultHeight),
                Parent = this,
                Label = { Text = "Change to Wizard" }
            };
            WizardButton.MouseClick += (o, e) => ChangeClass(2);

            TaoistButton = new DXButton
            {
                Location = new Point(10, 125),
                Size = new Size(180, DefaultHeight),
                Parent = this,
                Label = { Text = "Change to Taoist" }
            };
            TaoistButton.MouseClick += (o, e) => ChangeClass(3);

            AssassinButton = new DXButton
            {
                Location = new Point(10, 150),
                Size = new Size(180, DefaultHeight),
                Parent = this,
                Label = { Text = "Change to Assassin" }
            };
            AssassinButton.MouseClick += (o, e) => ChangeClass(4);

            BlueMageButton = new DXButton
            {
                Location = new Point(10, 175),
                Size = new Size(180, DefaultHeight),
                Parent = this,
                Label = { Text = "Change to BlueMage" }
            };
            BlueMageButton.MouseClick += (o, e) => ChangeClass(5);

            BeastMasterButton = new DXButton
            {
                Location = new Point(10, 200),
                Size = new Size(180, DefaultHeight),
                Parent = this,
                Label = { Text = "Change to BeastMaster" }
            };
            BeastMasterButton.MouseClick += (o, e) => ChangeClass(6);

            // The controls above are placed from the window's corner; they belong under the title.
            OffsetToClientArea();
        }

        public void Show()
        {
            Visible = true;
            // The refresh reads local state only; unlike the tax dialog, no request is sent on
            // opening.
            UpdateCurrentClass();
        }

        /// <summary>
        /// Public, so code outside the window can call it again after the class changes, to keep
        /// the label and buttons in step.
        /// </summary>
        public void UpdateCurrentClass()
        {
            // When there is no user, the label keeps its last text, "Loading..." at first. The
            // buttons also keep their last state, which is enabled, as constructed.
            if (GameScene.Game.User != null)
            {
                // The MirClass value is printed through its name, for example "Current Class:
                // Taoist".
                CurrentClassLabel.Text = $"Current Class: {GameScene.Game.User.Class}";

                // Enable/disable buttons based on current class
                WarriorButton.Enabled = GameScene.Game.User.Class != MirClass.Warrior;
                // Only the button for the current class is disabled. A Wizard sees Wizard off and
                // the other five on. A class outside these six leaves all six enabled.
                WizardButton.Enabled = GameScene.Game.User.Class != MirClass.Wizard;
                TaoistButton.Enabled = GameScene.Game.User.Class != MirClass.Taoist;
                AssassinButton.Enabled = GameScene.Game.User.Class != MirClass.Assassin;
                BlueMageButton.Enabled = GameScene.Game.User.Class != MirClass.BlueMage;
                BeastMasterButton.Enabled = GameScene.Game.User.Class != MirClass.Beastmaster;
            }
        }

        private void ChangeClass(int classId)
        {
            // Only the numeric ID is sent; no class name or confirmation step goes with it, and a
            // click sends at once despite the warning label.
            CEnvir.Enqueue(new Library.Network.ClientPackets.NPCButton { ButtonID = classId });
        }

        /// <summary>
        /// Disposal follows the same order as the other NPC dialogs: the base first, then each of
        /// the eight controls. Each is disposed only if not already disposed, and its field is
        /// nulled.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (WarriorButton != null)
                {
                    if (!WarriorButton.IsDisposed)
                        WarriorButton.Dispose();

                    WarriorButton = null;
                }

                if (WizardButton != null)
                {
                    if (!WizardButton.IsDisposed)
                        WizardButton.Dispose();

                    WizardButton = null;
                }

                if (TaoistButton != null)
                {
                    if (!TaoistButton.IsDisposed)
                        TaoistButton.Dispose();

                    TaoistButton = null;
                }

                if (AssassinButton != null)
                {
                    if (!AssassinButton.IsDisposed)
                        AssassinButton.Dispose();

                    AssassinButton = null;
                }

                if (BlueMageButton != null)
                {
                    if (!BlueMageButton.IsDisposed)
                        BlueMageButton.Dispose();

                    BlueMageButton = null;
                }

                if (BeastMasterButton != null)
                {
                    if (!BeastMasterButton.IsDisposed)
                        BeastMasterButton.Dispose();

                    BeastMasterButton = null;
                }

                if (CurrentClassLabel != null)
                {
                    if (!CurrentClassLabel.IsDisposed)
                        CurrentClassLabel.Dispose();

                    CurrentClassLabel = null;
                }

                if (WarningLabel != null)
                {
                    if (!WarningLabel.IsDisposed)
                        WarningLabel.Dispose();

                    WarningLabel = null;
                }
            }
        }
    }
}

/*
 * Shows an editable panel of auto-hunt options: revive, restocking of potions, amulets and
 * poisons, talisman and poison equipping, HP/MP thresholds and restock counts. Each time the
 * window becomes visible, SyncFromGame copies the current values from GameScene.Game into the
 * controls, so edits left unsaved on an earlier opening are overwritten. The Save button runs
 * SaveSettings. It writes the controls back to the game object and mirrors those values into the
 * first AutoHuntSettings row, creating that row when the binding is empty. It then calls the
 * game's own save, saves the session and hides the window. Each step of the session save, and any
 * failure, is logged through CEnvir.SaveError and not shown to the player.
 */
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using System;
using System.Drawing;
using System.Windows.Forms;
using Size = System.Drawing.Size;

namespace Client.Scenes.Views
{
    public sealed class AutoHuntDialog : DXWindow
    {
        #region Properties

        /// <summary>
        /// Each control mirrors one AutoHunt_ property on GameScene.Game, so adding a control means
        /// updating both SyncFromGame and SaveSettings in step.
        /// </summary>
        private DXCheckBox _autoRevive;
        private DXCheckBox _autoBuyPotions;
        private DXCheckBox _autoBuyAmulets;
        private DXCheckBox _autoBuyPoisons;
        /// <summary>
        /// Percent thresholds limited by the boxes to 1–100; SaveSettings casts their Value to int.
        /// </summary>
        private DXNumberBox _hpPotionThreshold;
        private DXNumberBox _mpPotionThreshold;
        /// <summary>
        /// Restock counts go up to 999; the general potion and amulet counts start at 1, while the
        /// healing, mana and poison counts accept 0.
        /// </summary>
        private DXNumberBox _buyPotionCount;
        private DXNumberBox _buyHealingPotionCount;
        private DXNumberBox _buyManaPotionCount;
        private DXNumberBox _buyAmuletCount;
        private DXNumberBox _buyPoisonGreenCount;
        private DXNumberBox _buyPoisonRedCount;
        private DXCheckBox _autoEquipTalisman;
        private DXCheckBox _autoEquipGreenPoison;
        private DXCheckBox _autoEquipRedPoison;

        /// <summary>
        /// Controls are refreshed from the game before the base handler runs, and only when the
        /// window becomes visible (nValue true); hiding leaves the controls as they are.
        /// </summary>
        public override void OnIsVisibleChanged(bool oValue, bool nValue)
        {
            if (nValue)
            {
                SyncFromGame();
            }
            base.OnIsVisibleChanged(oValue, nValue);
        }

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;
        #endregion

        public AutoHuntDialog()
        {
            TitleLabel.Text = "Auto Hunt Settings";

            // The client area is sized before any child is placed, because every position below is
            // an offset from ClientArea.
            SetClientSize(new Size(520, 360));

            _autoRevive = new DXCheckBox { Parent = this, Location = new Point(ClientArea.X + 10, ClientArea.Y + 10) };
            _autoRevive.Label.Text = "Auto Revive";

            _autoBuyPotions = new DXCheckBox { Parent = this, Location = new Point(ClientArea.X + 10, ClientArea.Y + 40) };
            _autoBuyPotions.Label.Text = "Auto Buy Potions";

            _autoBuyAmulets = new DXCheckBox { Parent = this, Location = new Point(ClientArea.X + 10, ClientArea.Y + 70) };
            _autoBuyAmulets.Label.Text = "Auto Buy Amulets";

            _autoBuyPoisons = new DXCheckBox { Parent = this, Location = new Point(ClientArea.X + 10, ClientArea.Y + 100) };
            _autoBuyPoisons.Label.Text = "Auto Buy Poisons";

            // The three auto-equip boxes sit at X+30, indented 20 pixels to the right of the
            // toggles above.
            _autoEquipTalisman = new DXCheckBox { Parent = this, Location = new Point(ClientArea.X + 30, ClientArea.Y + 125) };
            _autoEquipTalisman.Label.Text = "Auto Equip Talisman";

            _autoEquipGreenPoison = new DXCheckBox { Parent = this, Location = new Point(ClientArea.X + 30, ClientArea.Y + 150) };
            _autoEquipGreenPoison.Label.Text = "Auto Equip Green Poison";

            _autoEquipRedPoison = new DXCheckBox { Parent = this, Location = new Point(ClientArea.X + 30, ClientArea.Y + 175) };
            _autoEquipRedPoison.Label.Text = "Auto Equip Red Poison";

            // One local variable is reused for every caption; the earlier labels remain children
            // of the dialog through their Parent, so reassigning it does not remove them.
            var label = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 170, ClientArea.Y + 10) };
            label.Text = "HP% <";

            // The defaults set here only show until SyncFromGame replaces them when the window is
            // shown.
            _hpPotionThreshold = new DXNumberBox { Parent = this, Location = new Point(ClientArea.X + 210, ClientArea.Y + 8), Size = new Size(80, 18), Value = 50, MinValue = 1, MaxValue = 100 };

            label = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 170, ClientArea.Y + 40) };
            label.Text = "MP% <";

            _mpPotionThreshold = new DXNumberBox { Parent = this, Location = new Point(ClientArea.X + 210, ClientArea.Y + 38), Size = new Size(80, 18), Value = 30, MinValue = 1, MaxValue = 100 };

            // Regular Potions
            label = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 170, ClientArea.Y + 70) };
            label.Text = "Buy Pots";

            // Each box is placed 2 pixels higher than its label, e.g. Y+68 against the label's
            // Y+70.
            _buyPotionCount = new DXNumberBox { Parent = this, Location = new Point(ClientArea.X + 230, ClientArea.Y + 68), Size = new Size(60, 18), Value = 50, MinValue = 1, MaxValue = 999 };

            // Healing Potions
            label = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 170, ClientArea.Y + 95) };
            label.Text = "Healing";

            _buyHealingPotionCount = new DXNumberBox { Parent = this, Location = new Point(ClientArea.X + 230, ClientArea.Y + 93), Size = new Size(60, 18), Value = 50, MinValue = 0, MaxValue = 999 };

            // Mana Potions
            label = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 170, ClientArea.Y + 120) };
            label.Text = "Mana";

            _buyManaPotionCount = new DXNumberBox { Parent = this, Location = new Point(ClientArea.X + 230, ClientArea.Y + 118), Size = new Size(60, 18), Value = 50, MinValue = 0, MaxValue = 999 };

            // Amulet
            label = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 170, ClientArea.Y + 210) };
            label.Text = "Buy Amu";

            _buyAmuletCount = new DXNumberBox { Parent = this, Location = new Point(ClientArea.X + 230, ClientArea.Y + 208), Size = new Size(60, 18), Value = 50, MinValue = 1, MaxValue = 999 };

            // Poisons
            label = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 170, ClientArea.Y + 240) };
            label.Text = "Green";
            // Green and red counts share one row with 40-pixel boxes, so both fit between X+210
            // and X+325 (285 + 40).
            _buyPoisonGreenCount = new DXNumberBox { Parent = this, Location = new Point(ClientArea.X + 210, ClientArea.Y + 238), Size = new Size(40, 18), Value = 20, MinValue = 0, MaxValue = 999 };

            label = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 255, ClientArea.Y + 240) };
            label.Text = "Red";
            _buyPoisonRedCount = new DXNumberBox { Parent = this, Location = new Point(ClientArea.X + 285, ClientArea.Y + 238), Size = new Size(40, 18), Value = 20, MinValue = 0, MaxValue = 999 };

            HasFooter = true;

            // The Save button is placed from the dialog's full Size, 100 pixels in from the right
            // edge and 43 up from the bottom, inside the footer enabled just above.
            var saveButton = new DXButton { Parent = this, Label = { Text = "Save" }, Size = new Size(80, DefaultHeight), Location = new Point(Size.Width - 100, Size.Height - 43) };

            // Without pressing Save, edits stay only in the controls and are overwritten by
            // SyncFromGame the next time the window is shown.
            saveButton.MouseClick += (o, e) => SaveSettings();
        }

        /// <summary>
        /// Copies every auto-hunt value from GameScene.Game into its control, then logs the revive
        /// and three buy toggles through CEnvir.SaveError. It reads GameScene.Game without a null
        /// check, so it needs the game scene to exist when the window is shown.
        /// </summary>
        public void SyncFromGame()
        {
            var game = GameScene.Game;
            _autoRevive.Checked = game.AutoHunt_Revive;
            _autoBuyPotions.Checked = game.AutoHunt_BuyPotions;
            _autoBuyAmulets.Checked = game.AutoHunt_BuyAmulets;
            _autoBuyPoisons.Checked = game.AutoHunt_BuyPoisons;
            _autoEquipTalisman.Checked = game.AutoHunt_AutoEquipTalisman;
            _autoEquipGreenPoison.Checked = game.AutoHunt_AutoEquipGreenPoison;
            _autoEquipRedPoison.Checked = game.AutoHunt_AutoEquipRedPoison;
            _hpPotionThreshold.Value = game.AutoHunt_HpPotionThreshold;
            _mpPotionThreshold.Value = game.AutoHunt_MpPotionThreshold;
            _buyPotionCount.Value = game.AutoHunt_BuyPotionCount;
            _buyHealingPotionCount.Value = game.AutoHunt_BuyHealingPotionCount;
            _buyManaPotionCount.Value = game.AutoHunt_BuyManaPotionCount;
            _buyAmuletCount.Value = game.AutoHunt_BuyAmuletCount;
            _buyPoisonGreenCount.Value = game.AutoHunt_BuyPoisonGreenCount;
            _buyPoisonRedCount.Value = game.AutoHunt_BuyPoisonRedCount;
            CEnvir.SaveError($"AUTOHUNT_SYNC: AutoRevive={game.AutoHunt_Revive}, BuyPotions={game.AutoHunt_BuyPotions}, BuyAmulets={game.AutoHunt_BuyAmulets}, BuyPoisons={game.AutoHunt_BuyPoisons}");
        }

        /// <summary>
        /// Writes the controls into the game object first, then fills the stored row from the game
        /// object, not from the controls, so both end up with the same values. Number box values
        /// are cast to int, and the boxes' ranges keep them within 0–999 or 1–100.
        /// </summary>
        private void SaveSettings()
        {
            var game = GameScene.Game;
            game.AutoHunt_Revive = _autoRevive.Checked;
            game.AutoHunt_BuyPotions = _autoBuyPotions.Checked;
            game.AutoHunt_BuyAmulets = _autoBuyAmulets.Checked;
            game.AutoHunt_BuyPoisons = _autoBuyPoisons.Checked;
            game.AutoHunt_AutoEquipTalisman = _autoEquipTalisman.Checked;
            game.AutoHunt_AutoEquipGreenPoison = _autoEquipGreenPoison.Checked;
            game.AutoHunt_AutoEquipRedPoison = _autoEquipRedPoison.Checked;
            game.AutoHunt_HpPotionThreshold = (int)_hpPotionThreshold.Value;
            game.AutoHunt_MpPotionThreshold = (int)_mpPotionThreshold.Value;
            game.AutoHunt_BuyPotionCount = (int)_buyPotionCount.Value;
            game.AutoHunt_BuyAmuletCount = (int)_buyAmuletCount.Value;
            game.AutoHunt_BuyPoisonGreenCount = (int)_buyPoisonGreenCount.Value;
            game.AutoHunt_BuyPoisonRedCount = (int)_buyPoisonRedCount.Value;
            game.AutoHunt_BuyHealingPotionCount = (int)_buyHealingPotionCount.Value;
            game.AutoHunt_BuyManaPotionCount = (int)_buyManaPotionCount.Value;

            // Only the first row of the binding is used; with an empty list a new row comes from
            // CreateNewObject and is filled in below.
            var list = CEnvir.AutoHuntSettings.Binding;
            UserModels.AutoHuntSettings row = list.Count > 0 ? list[0] : CEnvir.AutoHuntSettings.CreateNewObject();

            row.AutoRevive = game.AutoHunt_Revive;
            row.BuyPotions = game.AutoHunt_BuyPotions;
            row.BuyAmulets = game.AutoHunt_BuyAmulets;
            row.BuyPoisons = game.AutoHunt_BuyPoisons;
            row.HpPotionThreshold = game.AutoHunt_HpPotionThreshold;
            row.MpPotionThreshold = game.AutoHunt_MpPotionThreshold;
            row.BuyPotionCount = game.AutoHunt_BuyPotionCount;
            row.BuyAmuletCount = game.AutoHunt_BuyAmuletCount;
            row.BuyPoisonGreenCount = game.AutoHunt_BuyPoisonGreenCount;
            row.BuyPoisonRedCount = game.AutoHunt_BuyPoisonRedCount;
            row.BuyHealingPotionCount = game.AutoHunt_BuyHealingPotionCount;
            row.BuyManaPotionCount = game.AutoHunt_BuyManaPotionCount;
            // The selected magic list is kept: SaveAutoHuntSettings writes it to the stored row.
            game.SaveAutoHuntSettings();

            // The session save is wrapped so that any exception is logged with SaveError rather
            // than escaping the click handler; the window is hidden afterwards in either case.
            try
            {
                CEnvir.SaveError("AUTOHUNT_DB_SAVE: Attempting to save AutoHuntSettings to database");
                CEnvir.SaveError($"AUTOHUNT_DB_SAVE: AutoHuntSettings.Binding.Count = {CEnvir.AutoHuntSettings?.Binding?.Count ?? -1}");
                CEnvir.SaveError($"AUTOHUNT_DB_SAVE: Session initialized = {CEnvir.Session != null}");
                
                // This relative path is only checked for the log lines before and after the save;
                // the save itself does not use it.
                var dbFile = ".\\Data\\AutoHuntSettings.db";
                CEnvir.SaveError($"AUTOHUNT_DB_SAVE: Database file exists at {dbFile} = {System.IO.File.Exists(dbFile)}");
                
                if (CEnvir.Session != null)
                {
                    // When Session is null nothing is written to disk, and only an error line is
                    // logged in the else branch.
                    CEnvir.Session.Save(true);
                    CEnvir.SaveError("AUTOHUNT_DB_SAVE: Database save completed successfully");
                    CEnvir.SaveError($"AUTOHUNT_DB_SAVE: After save - AutoHuntSettings.Binding.Count = {CEnvir.AutoHuntSettings?.Binding?.Count ?? -1}");
                    CEnvir.SaveError($"AUTOHUNT_DB_SAVE: Database file exists after save = {System.IO.File.Exists(dbFile)}");
                }
                else
                {
                    CEnvir.SaveError("AUTOHUNT_DB_SAVE: ERROR - CEnvir.Session is null!");
                }
            }
            catch (Exception ex)
            {
                CEnvir.SaveError($"AUTOHUNT_DB_SAVE_ERROR: Exception during database save: {ex}");
            }

            // Hiding comes last, after the game values are set and the session save has been
            // attempted.
            Visible = false;
        }
    }
}

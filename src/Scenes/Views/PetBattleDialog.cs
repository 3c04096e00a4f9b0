/*
 * Shows a turn-based pet battle between the player's team and an opponent's team, and turns button
 * clicks into PetBattleTurn and PetBattleForfeit packets sent through CEnvir.Enqueue.
 * SetBattleBegin stores both teams and the active slots, then SetTurnStart redraws the labels and
 * unlocks input. Each ability or switch click sends one turn and locks input again until the next
 * SetTurnStart. SetTurnResult writes new HP values into the team lists and redraws without
 * unlocking. While BattleId is zero, every click handler returns without sending anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library.Network.ClientPackets;
using Library.Network.ServerPackets;

namespace Client.Scenes.Views
{
    public sealed class PetBattleDialog : DXWindow
    {
        #region Properties

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public int BattleId { get; set; }

        public List<ClientPetBattlePet> YourTeam { get; private set; } = new List<ClientPetBattlePet>();
        public List<ClientPetBattlePet> TheirTeam { get; private set; } = new List<ClientPetBattlePet>();

        /// <summary>
        /// ActivePetA indexes YourTeam and ActivePetB indexes TheirTeam; an out-of-range value is
        /// tolerated everywhere below and shows placeholder text instead of throwing.
        /// </summary>
        public int ActivePetA { get; private set; }
        public int ActivePetB { get; private set; }

        public string OpponentName { get; private set; }

        /// <summary>
        /// Changed only through SetInputEnabled, so the flag and the buttons' enabled states stay
        /// in step.
        /// </summary>
        public bool InputEnabled { get; private set; }

        #endregion

        #region Controls

        private DXLabel _yourPetName, _yourPetHP;
        private DXLabel _theirPetName, _theirPetHP;
        private DXLabel _roundLabel;
        private DXLabel _messageLabel;
        private readonly List<DXButton> _abilityButtons = new List<DXButton>();
        private readonly List<DXButton> _switchButtons = new List<DXButton>();

        #endregion

        public PetBattleDialog()
        {
            TitleLabel.Text = "Pet Battle";
            SetClientSize(new Size(380, 260));
            Movable = false;

            _roundLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 8),
                Text = "Round 1",
                ForeColour = Color.FromArgb(198, 166, 99),
            };

            new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 20, ClientArea.Y + 35),
                Text = "Your pet:",
                ForeColour = Color.White,
            };
            _yourPetName = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 90, ClientArea.Y + 35),
                Text = "—",
                ForeColour = Color.White,
            };
            _yourPetHP = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 20, ClientArea.Y + 55),
                Text = "HP: 0/0",
                ForeColour = Color.LightGreen,
            };

            new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 200, ClientArea.Y + 35),
                Text = "Opponent:",
                ForeColour = Color.White,
            };
            _theirPetName = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 280, ClientArea.Y + 35),
                Text = "—",
                ForeColour = Color.White,
            };
            _theirPetHP = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 200, ClientArea.Y + 55),
                Text = "HP: 0/0",
                ForeColour = Color.Orange,
            };

            // The three ability buttons sit 118 pixels apart, so the third starts at ClientArea.X
            // + 20 + 2 * 118 = ClientArea.X + 256; all start disabled until input is unlocked.
            int abilityY = ClientArea.Y + 90;
            for (int i = 0; i < 3; i++)
            {
                var btn = new DXButton
                {
                    Parent = this,
                    Location = new Point(ClientArea.X + 20 + i * 118, abilityY),
                    Size = new Size(110, 24),
                    ButtonType = ButtonType.SmallButton,
                    Label = { Text = $"Ability {i + 1}" },
                    Enabled = false,
                };
                // A for loop shares one variable across iterations, so each handler gets its own
                // copy and sends index 0, 1 or 2 rather than the final loop value.
                int idx = i;
                btn.MouseClick += (o, e) =>
                {
                    // Rechecks the flag inside the handler, so a click that arrives after input
                    // was locked sends nothing.
                    if (!InputEnabled || BattleId == 0) return;
                    CEnvir.Enqueue(new PetBattleTurn { BattleId = BattleId, IsSwitch = false, Index = idx });
                    // Locks input straight after sending so a second click cannot queue another
                    // turn for the same round; only SetTurnStart unlocks it.
                    SetInputEnabled(false);
                };
                _abilityButtons.Add(btn);
            }

            int y = abilityY + 32;
            for (int i = 0; i < 3; i++)
            {
                var sw = new DXButton
                {
                    Parent = this,
                    Location = new Point(ClientArea.X + 20 + i * 100, y),
                    Size = new Size(90, 24),
                    ButtonType = ButtonType.SmallButton,
                    Label = { Text = $"Pet {i + 1}" },
                    Enabled = false,
                };
                int slot = i;
                sw.MouseClick += (o, e) =>
                {
                    if (!InputEnabled || BattleId == 0) return;
                    // Same test SetInputEnabled uses for the button state: the slot must exist,
                    // must not be the active pet, and its pet must have HP above zero; a failing
                    // click sends nothing and leaves input unlocked.
                    if (slot >= 0 && slot < YourTeam.Count && slot != ActivePetA && YourTeam[slot].CurrentHP > 0)
                    {
                        CEnvir.Enqueue(new PetBattleTurn { BattleId = BattleId, IsSwitch = true, Index = slot });
                        SetInputEnabled(false);
                    }
                };
                _switchButtons.Add(sw);
            }

            _messageLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, Size.Height - 50),
                Size = new Size(360, 36),
                Text = "",
                ForeColour = Color.Gray,
                DrawFormat = TextFormatFlags.WordBreak,
            };

            var cancel = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.Right - 90, Size.Height - 40),
                Size = new Size(80, 24),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "Cancel" },
            };
            // Sends a forfeit whether or not input is enabled; it neither hides the dialog nor
            // locks the buttons.
            cancel.MouseClick += (o, e) =>
            {
                if (BattleId == 0) return;
                CEnvir.Enqueue(new PetBattleForfeit { BattleId = BattleId });
            };
        }

        /// <summary>
        /// Every ability button follows the flag, but a switch button is enabled only when its slot
        /// holds a living pet other than the active one; with a two-pet team, for example, the
        /// third switch button stays disabled.
        /// </summary>
        public void SetInputEnabled(bool enabled)
        {
            InputEnabled = enabled;
            foreach (var b in _abilityButtons)
                b.Enabled = enabled;
            for (int i = 0; i < _switchButtons.Count; i++)
            {
                bool canSwitch = enabled && i < YourTeam.Count && i != ActivePetA && YourTeam[i].CurrentHP > 0;
                _switchButtons[i].Enabled = canSwitch;
            }
        }

        /// <summary>
        /// Null arguments are replaced with defaults so later indexing needs no null checks; input
        /// stays locked until SetTurnStart is called.
        /// </summary>
        public void SetBattleBegin(int battleId, string opponentName, List<ClientPetBattlePet> yourTeam,
            List<ClientPetBattlePet> theirTeam, int activeA, int activeB, int roundNumber)
        {
            BattleId = battleId;
            OpponentName = opponentName ?? "Opponent";
            YourTeam = yourTeam ?? new List<ClientPetBattlePet>();
            TheirTeam = theirTeam ?? new List<ClientPetBattlePet>();
            ActivePetA = activeA;
            ActivePetB = activeB;

            // Renames only as many switch buttons as there are pets; any extra buttons keep their
            // current label text.
            for (int i = 0; i < _switchButtons.Count && i < YourTeam.Count; i++)
                _switchButtons[i].Label.Text = YourTeam[i].Name ?? $"Pet {i + 1}";

            UpdateAbilityNames();
            UpdateDisplay(roundNumber);
        }

        /// <summary>
        /// Labels the ability buttons from the active pet's AbilityNames; if fewer than three names
        /// are listed, the remaining buttons keep their earlier text, and nothing changes when
        /// ActivePetA is out of range.
        /// </summary>
        private void UpdateAbilityNames()
        {
            if (ActivePetA >= 0 && ActivePetA < YourTeam.Count)
            {
                var p = YourTeam[ActivePetA];
                for (int i = 0; i < _abilityButtons.Count && i < (p.AbilityNames?.Count ?? 0); i++)
                    _abilityButtons[i].Label.Text = p.AbilityNames[i] ?? $"Ability {i + 1}";
            }
        }

        /// <summary>
        /// Reads names and HP from the team lists at the active indices, so it must run after those
        /// lists or indices change to show the new state.
        /// </summary>
        public void UpdateDisplay(int roundNumber)
        {
            _roundLabel.Text = $"Round {roundNumber}";
            if (ActivePetA >= 0 && ActivePetA < YourTeam.Count)
            {
                _yourPetName.Text = YourTeam[ActivePetA].Name ?? "—";
                _yourPetHP.Text = $"HP: {YourTeam[ActivePetA].CurrentHP}/{YourTeam[ActivePetA].MaxHP}";
            }
            else
            {
                _yourPetName.Text = "—";
                _yourPetHP.Text = "HP: 0/0";
            }
            if (ActivePetB >= 0 && ActivePetB < TheirTeam.Count)
            {
                _theirPetName.Text = TheirTeam[ActivePetB].Name ?? "—";
                _theirPetHP.Text = $"HP: {TheirTeam[ActivePetB].CurrentHP}/{TheirTeam[ActivePetB].MaxHP}";
            }
            else
            {
                _theirPetName.Text = "—";
                _theirPetHP.Text = "HP: 0/0";
            }
        }

        /// <summary>
        /// HP lists are matched to the teams by position; if a list is shorter or null, the pets
        /// past its end keep their old HP.
        /// </summary>
        public void SetTurnResult(List<int> yourTeamHP, List<int> theirTeamHP, int activeA, int activeB, string message)
        {
            for (int i = 0; i < YourTeam.Count && i < (yourTeamHP?.Count ?? 0); i++)
                YourTeam[i].CurrentHP = yourTeamHP[i];
            for (int i = 0; i < TheirTeam.Count && i < (theirTeamHP?.Count ?? 0); i++)
                TheirTeam[i].CurrentHP = theirTeamHP[i];
            ActivePetA = activeA;
            ActivePetB = activeB;
            // An empty or null message leaves the previous message on screen.
            if (!string.IsNullOrEmpty(message))
                _messageLabel.Text = message;
            // The active pet may have changed through a switch, so the ability labels are rebuilt
            // before redrawing.
            UpdateAbilityNames();
            // Passing 0 makes the round label read "Round 0" until the next SetTurnStart supplies
            // the real number.
            UpdateDisplay(0);
        }

        /// <summary>
        /// Redraws with the new round number and unlocks input, which also re-evaluates which
        /// switch buttons are allowed.
        /// </summary>
        public void SetTurnStart(int roundNumber)
        {
            UpdateDisplay(roundNumber);
            SetInputEnabled(true);
        }
    }
}

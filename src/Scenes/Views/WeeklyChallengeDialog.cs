/*
 * A window with four fixed rows that shows weekly challenges from a WeeklyChallengeInfo packet and
 * lets the player refresh or claim rewards. The constructor builds each row's name, progress and
 * reward labels and a claim button, and UpdateInfo fills them. Each claim button sends the
 * challenge type stored in _types for its row, so a claim only carries a real type after
 * UpdateInfo has filled that row. The buttons start disabled, so none can be clicked before that
 * happens. Refresh only enqueues a request, and the rows change only when UpdateInfo is called
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using Library.Network.ServerPackets;

namespace Client.Scenes.Views
{
    public sealed class WeeklyChallengeDialog : DXWindow
    {
        public DXLabel WeekLabel;
        public DXButton RefreshButton;

        public override WindowType Type => WindowType.WeeklyChallengeBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        /// <summary>
        /// These parallel arrays are indexed by row 0–3. Entry i of the info list always lands in
        /// row i, and any entries past the fourth are not shown.
        /// </summary>
        private readonly DXLabel[] _nameLabels = new DXLabel[4];
        private readonly DXLabel[] _progressLabels = new DXLabel[4];
        private readonly DXLabel[] _rewardLabels = new DXLabel[4];
        private readonly DXButton[] _claimButtons = new DXButton[4];
        /// <summary>
        /// Holds the challenge type for each row, read when that row's claim button is clicked. A
        /// row with no entry keeps the type from an earlier update, but its button is disabled.
        /// </summary>
        private readonly WeeklyChallengeType[] _types = new WeeklyChallengeType[4];

        public WeeklyChallengeDialog()
        {
            TitleLabel.Text = "Weekly Challenges";
            SetClientSize(new System.Drawing.Size(520, 290));
            Movable = true;

            WeekLabel = new DXLabel
            {
                Parent = this,
                Location = new System.Drawing.Point(ClientArea.X + 10, ClientArea.Y + 10),
                ForeColour = System.Drawing.Color.Gold,
                Text = "Week: -"
            };

            RefreshButton = new DXButton
            {
                Parent = this,
                Location = new System.Drawing.Point(ClientArea.Right - 90, ClientArea.Y + 6),
                Size = new System.Drawing.Size(80, 24),
                Label =
                {
                    Text = "Refresh"
                },
                ButtonType = ButtonType.SmallButton
            };
            RefreshButton.MouseClick += (o, e) => CEnvir.Enqueue(new WeeklyChallengeRequestInfo());

            // Rows start 32 pixels below the week label and are spaced 58 pixels apart, so row 3
            // begins at startY + 174.
            int startY = WeekLabel.Location.Y + 32;
            for (int i = 0; i < 4; i++)
            {
                int y = startY + (i * 58);

                _nameLabels[i] = new DXLabel
                {
                    Parent = this,
                    Location = new System.Drawing.Point(ClientArea.X + 10, y),
                    ForeColour = System.Drawing.Color.White,
                    Text = "Challenge",
                    IsControl = false
                };

                _progressLabels[i] = new DXLabel
                {
                    Parent = this,
                    Location = new System.Drawing.Point(ClientArea.X + 10, y + 18),
                    ForeColour = System.Drawing.Color.LightGray,
                    Text = "0 / 0",
                    IsControl = false
                };

                _rewardLabels[i] = new DXLabel
                {
                    Parent = this,
                    Location = new System.Drawing.Point(ClientArea.X + 180, y + 18),
                    ForeColour = System.Drawing.Color.LightSkyBlue,
                    Text = "Reward: 0 seals",
                    IsControl = false
                };

                // A per-iteration copy of i, so each click handler captures its own row and not
                // the final value of the loop counter.
                int index = i;
                _claimButtons[i] = new DXButton
                {
                    Parent = this,
                    Location = new System.Drawing.Point(ClientArea.Right - 100, y + 6),
                    Size = new System.Drawing.Size(90, 30),
                    Label =
                    {
                        Text = "Claim"
                    },
                    ButtonType = ButtonType.SmallButton,
                    Enabled = false
                };
                _claimButtons[i].MouseClick += (o, e) =>
                {
                    // _types is read at click time, not when the handler is built, so the type
                    // sent follows the latest UpdateInfo.
                    CEnvir.Enqueue(new WeeklyChallengeClaimReward { Type = _types[index] });
                };
            }
        }

        public void UpdateInfo(WeeklyChallengeInfo info)
        {
            // A null info resets every row to placeholders and disables all claim buttons.
            if (info == null)
            {
                WeekLabel.Text = "Week: -";
                for (int i = 0; i < 4; i++)
                {
                    _nameLabels[i].Text = "-";
                    _progressLabels[i].Text = "-";
                    _rewardLabels[i].Text = "-";
                    _claimButtons[i].Enabled = false;
                    _claimButtons[i].Label.Text = "Claim";
                }
                return;
            }

            // One day is subtracted from the end date, so a WeekEndDate that falls one day after
            // the last day is shown as that last day.
            WeekLabel.Text = $"Week: {info.WeekStartDate:yyyy-MM-dd} to {info.WeekEndDate.AddDays(-1):yyyy-MM-dd}";

            // A null Entries list is treated as empty, so all four rows take the placeholder
            // branch below.
            List<WeeklyChallengeEntry> entries = info.Entries?.ToList() ?? Enumerable.Empty<WeeklyChallengeEntry>().ToList();

            for (int i = 0; i < 4; i++)
            {
                // A row with no matching entry is blanked and its button disabled, the same as the
                // null case.
                if (i >= entries.Count)
                {
                    _nameLabels[i].Text = "-";
                    _progressLabels[i].Text = "-";
                    _rewardLabels[i].Text = "-";
                    _claimButtons[i].Enabled = false;
                    _claimButtons[i].Label.Text = "Claim";
                    continue;
                }

                WeeklyChallengeEntry entry = entries[i];
                _types[i] = entry.Type;
                _nameLabels[i].Text = entry.Name;
                _progressLabels[i].Text = $"{entry.Progress:N0} / {entry.Target:N0}";
                _rewardLabels[i].Text = $"Reward: {entry.RewardCompanySeals:N0} company seals";

                // The button is enabled only when the target is reached and the reward is
                // unclaimed. At 10/10 unclaimed it is enabled, at 12/10 claimed it shows "Claimed"
                // and is disabled, and at 9/10 it shows "Claim" but is disabled.
                bool ready = entry.Progress >= entry.Target;
                _claimButtons[i].Enabled = ready && !entry.Claimed;
                _claimButtons[i].Label.Text = entry.Claimed ? "Claimed" : "Claim";
            }
        }
    }
}

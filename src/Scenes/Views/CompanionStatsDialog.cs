/*
 * Shows the active companion's battle stats as seven read-only rows: HP, MP and the DC, MC, SC, AC
 * and MR ranges. Each time the window becomes visible, RefreshStats reads GameScene.Game.Companion
 * and walks its per-level stat buckets from Level3 up to Level25. For each stat it takes the value
 * from the first bucket where that stat is nonzero and then adds the companion's PotStats. Values
 * are not summed across levels, and a stat with nothing to show displays a dash.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.Envir;
using Client.UserModels;
using Library;

namespace Client.Scenes.Views
{
    /// <summary>
    /// Companion battle stats dialog (HP, MP, DC, MC, SC, AC, MR).
    /// </summary>
    public sealed class CompanionStatsDialog : Controls.DXWindow
    {
        private Controls.DXLabel _titleLabel;
        /// <summary>
        /// Value labels returned by CreateStatRow; the matching caption labels are not kept as
        /// fields.
        /// </summary>
        private Controls.DXLabel _hpLabel;
        private Controls.DXLabel _mpLabel;
        private Controls.DXLabel _dcLabel;
        private Controls.DXLabel _mcLabel;
        private Controls.DXLabel _scLabel;
        private Controls.DXLabel _acLabel;
        private Controls.DXLabel _mrLabel;

        public override WindowType Type => WindowType.None;

        public override bool CustomSize => false;

        public override bool AutomaticVisiblity => true;

        public CompanionStatsDialog()
        {
            TitleLabel.Text = "Companion Stats";
            SetClientSize(new Size(180, 220));
            Movable = false;

            _titleLabel = new Controls.DXLabel
            {
                Parent = this,
                Outline = true,
                Font = new Font(Config.FontName, CEnvir.FontSize(9F), FontStyle.Bold),
                ForeColour = Color.FromArgb(198, 166, 99),
                OutlineColour = Color.Black,
                IsControl = false,
                Text = "Battle Stats",
                Location = new Point(ClientArea.X + 8, ClientArea.Y + 8)
            };

            // Rows start 28 pixels below the top of the client area and step 18 pixels, so the
            // seventh row (MR) sits at ClientArea.Y + 136.
            int y = ClientArea.Y + 28;
            int rowHeight = 18;

            _hpLabel = CreateStatRow("HP:", y);
            y += rowHeight;
            _mpLabel = CreateStatRow("MP:", y);
            y += rowHeight;
            _dcLabel = CreateStatRow("DC:", y);
            y += rowHeight;
            _mcLabel = CreateStatRow("MC:", y);
            y += rowHeight;
            _scLabel = CreateStatRow("SC:", y);
            y += rowHeight;
            _acLabel = CreateStatRow("AC:", y);
            y += rowHeight;
            _mrLabel = CreateStatRow("MR:", y);

            VisibleChanged += (o, e) =>
            {
                // Stats are read when the window is shown or when RefreshStats is called again;
                // nothing else updates the labels.
                if (Visible) RefreshStats();
            };
        }

        /// <summary>
        /// Adds a caption label at x+10 and a value label at x+70 on the same row, and returns only
        /// the value label, which RefreshStats later overwrites.
        /// </summary>
        private Controls.DXLabel CreateStatRow(string caption, int y)
        {
            var nameLbl = new Controls.DXLabel
            {
                Parent = this,
                ForeColour = Color.FromArgb(198, 166, 99),
                Outline = true,
                OutlineColour = Color.Black,
                IsControl = false,
                Text = caption,
                Location = new Point(ClientArea.X + 10, y)
            };

            // Starts as a dash until the first refresh fills it.
            var valueLbl = new Controls.DXLabel
            {
                Parent = this,
                ForeColour = Color.White,
                Outline = true,
                OutlineColour = Color.Black,
                IsControl = false,
                Text = "—",
                Location = new Point(ClientArea.X + 70, y)
            };

            return valueLbl;
        }

        /// <summary>
        /// Yields the non-null level buckets in ascending level order, and that order decides which
        /// bucket wins in the lookups below. A null companion yields nothing.
        /// </summary>
        private static IEnumerable<Stats> GetAllLevelBuckets(ClientUserCompanion companion)
        {
            if (companion == null) yield break;
            if (companion.Level3 != null) yield return companion.Level3;
            if (companion.Level5 != null) yield return companion.Level5;
            if (companion.Level7 != null) yield return companion.Level7;
            if (companion.Level10 != null) yield return companion.Level10;
            if (companion.Level11 != null) yield return companion.Level11;
            if (companion.Level13 != null) yield return companion.Level13;
            if (companion.Level15 != null) yield return companion.Level15;
            if (companion.Level17 != null) yield return companion.Level17;
            if (companion.Level19 != null) yield return companion.Level19;
            if (companion.Level21 != null) yield return companion.Level21;
            if (companion.Level23 != null) yield return companion.Level23;
            if (companion.Level25 != null) yield return companion.Level25;
        }

        /// <summary>
        /// Returns the stat from the first bucket where it is nonzero, so a negative value also
        /// counts. Example: Level3 HP 0, Level5 HP 120 and Level7 HP 200 give 120. If no bucket
        /// holds the stat, the result is 0.
        /// </summary>
        private static int GetMergedStat(ClientUserCompanion companion, Library.Stat stat)
        {
            foreach (var bucket in GetAllLevelBuckets(companion))
            {
                int val = bucket[stat];
                if (val != 0) return val;
            }
            return 0;
        }

        /// <summary>
        /// Takes both bounds from the same bucket, the first where either bound is nonzero, so min
        /// and max never come from different levels. Example: Level3 DC 0-0, Level5 DC 2-5 and
        /// Level7 DC 4-9 give 2-5.
        /// </summary>
        private static void GetMergedMinMax(ClientUserCompanion companion, Library.Stat minStat, Library.Stat maxStat, out int min, out int max)
        {
            min = max = 0;
            foreach (var bucket in GetAllLevelBuckets(companion))
            {
                int valMin = bucket[minStat];
                int valMax = bucket[maxStat];
                if (valMin != 0 || valMax != 0)
                {
                    min = valMin;
                    max = valMax;
                    return;
                }
            }
        }

        private static int GetStatWithPots(ClientUserCompanion companion, Library.Stat stat)
        {
            int merged = GetMergedStat(companion, stat);
            // A missing companion or PotStats adds nothing. Example: a merged HP of 120 plus a pot
            // bonus of 15 gives 135.
            int potBonus = companion?.PotStats != null ? companion.PotStats[stat] : 0;
            return merged + potBonus;
        }

        private static void GetMinMaxWithPots(ClientUserCompanion companion, Library.Stat minStat, Library.Stat maxStat, out int min, out int max)
        {
            GetMergedMinMax(companion, minStat, maxStat, out min, out max);
            // Pot bonuses are added to each bound separately, so a pot on only the maximum widens
            // the range: 2-5 with a +3 maximum pot becomes 2-8.
            if (companion?.PotStats != null)
            {
                min += companion.PotStats[minStat];
                max += companion.PotStats[maxStat];
            }
        }

        /// <summary>
        /// Updates displayed stats from the first level bucket that holds each stat,
        /// plus permanent pot bonuses.
        /// </summary>
        public void RefreshStats()
        {
            var companion = GameScene.Game?.Companion;
            // With no active companion every value is reset to a dash, so numbers from an earlier
            // refresh are not left showing.
            if (companion == null)
            {
                _hpLabel.Text = _mpLabel.Text = _dcLabel.Text = _mcLabel.Text = _scLabel.Text = _acLabel.Text = _mrLabel.Text = "—";
                return;
            }

            int hp = GetStatWithPots(companion, Library.Stat.HP);
            int mp = GetStatWithPots(companion, Library.Stat.MP);
            // HP and MP show a dash unless positive, so a total of zero or below hides the number.
            _hpLabel.Text = hp > 0 ? hp.ToString() : "—";
            _mpLabel.Text = mp > 0 ? mp.ToString() : "—";

            // DC (Attack)
            GetMinMaxWithPots(companion, Library.Stat.MinimumDC, Library.Stat.MaximumDC, out int dcMin, out int dcMax);
            // A range shows whenever either bound is nonzero: bounds of 0 and 3 display "0-3".
            _dcLabel.Text = (dcMin != 0 || dcMax != 0) ? $"{dcMin}-{dcMax}" : "—";

            // MC (Mag)
            GetMinMaxWithPots(companion, Library.Stat.MinimumMC, Library.Stat.MaximumMC, out int mcMin, out int mcMax);
            _mcLabel.Text = (mcMin != 0 || mcMax != 0) ? $"{mcMin}-{mcMax}" : "—";

            // SC (Tao)
            GetMinMaxWithPots(companion, Library.Stat.MinimumSC, Library.Stat.MaximumSC, out int scMin, out int scMax);
            _scLabel.Text = (scMin != 0 || scMax != 0) ? $"{scMin}-{scMax}" : "—";

            GetMinMaxWithPots(companion, Library.Stat.MinimumAC, Library.Stat.MaximumAC, out int acMin, out int acMax);
            _acLabel.Text = (acMin != 0 || acMax != 0) ? $"{acMin}-{acMax}" : "—";

            // MR (Magic Resist)
            GetMinMaxWithPots(companion, Library.Stat.MinimumMR, Library.Stat.MaximumMR, out int mrMin, out int mrMax);
            _mrLabel.Text = (mrMin != 0 || mrMax != 0) ? $"{mrMin}-{mrMax}" : "—";
        }
    }
}

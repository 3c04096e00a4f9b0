/*
 * Draws one row of the paragon stat panel: the stat's display name, the Amount it gains, the
 * points spent out of the stat's Maximum, and a button to spend a point. The constructor shows
 * "Spent: 0" and hides the button, so Refresh must be called before the row shows real values. A
 * click sends a Paragon packet for the stat through CEnvir.Enqueue when the user still has points
 * left. The spent text and button state only change on later Refresh calls.
 */
using Client.Controls;
using Client.Envir;
using Library;
using Library.Network.ClientPackets;
using System;
using System.Drawing;
using System.Windows.Forms;
using Size = System.Drawing.Size;

namespace Client.Scenes.Views
{
    public sealed class ParagonRow : DXControl
    {
        private string StatName;
        private DXLabel StatLabel;
        private DXLabel GainLabel;
        private DXLabel SpentLabel;
        private DXButton SpendButton;

        /// <summary>
        /// The stat definition this row displays and sends with each click; it is set to null on
        /// dispose.
        /// </summary>
        public Library.SystemModels.ParagonInfoStat Info { get; set; }

        public ParagonRow(Library.SystemModels.ParagonInfoStat info)
        {
            Info = info;

            Size = new Size(225, 20);

            DrawTexture = true;
            BackColour = Color.FromArgb(25, 20, 0);

            // Stat enum names beginning with Min or Max get that word put in front of the
            // Stats.GetName text, e.g. a name starting with Max shows as "Max " followed by its
            // GetName text.
            string suffix = string.Empty;
            if (Info.Stat.ToString().StartsWith("Min")) suffix = "Min ";
            if (Info.Stat.ToString().StartsWith("Max")) suffix = "Max ";
            string statName = suffix + Stats.GetName(Info.Stat);

            StatName = statName;

            StatLabel = new DXLabel
            {
                AutoSize = false,
                Size = new Size(220, 20),
                ForeColour = Color.FromArgb(222, 255, 222),
                Outline = false,
                Parent = this,
                Font = new Font(Config.FontName, CEnvir.FontSize(8)),
                DrawFormat = TextFormatFlags.VerticalCenter,
                Text = StatName,
                Location = new Point(0, 0),
                PassThrough = true,
            };

            GainLabel = new DXLabel
            {
                AutoSize = false,
                Size = new Size(140, 20),
                ForeColour = Color.FromArgb(222, 255, 222),
                Outline = false,
                Parent = this,
                Font = new Font(Config.FontName, CEnvir.FontSize(8)),
                DrawFormat = TextFormatFlags.VerticalCenter,
                Text = string.Format("Gain +{0}", Info.Amount),
                Location = new Point(80, 0),
                PassThrough = true,
            };

            // This label spans 220 pixels from X -15, so its right-aligned text ends at 205, clear
            // of the spend button at X 210.
            SpentLabel = new DXLabel
            {
                AutoSize = false,
                Size = new Size(220, 20),
                ForeColour = Color.FromArgb(222, 255, 222),
                Outline = false,
                Parent = this,
                Font = new Font(Config.FontName, CEnvir.FontSize(8)),
                DrawFormat = TextFormatFlags.Right | TextFormatFlags.VerticalCenter,
                Text = "Spent: 0",
                Location = new Point(-15, 0),
                PassThrough = true,
            };

            SpendButton = new DXButton
            {
                Parent = this,
                Location = new Point(210, 4),
                LibraryFile = LibraryFile.GameInter,
                Index = 44,
                Hint = "Increase " + StatName,
                Visible = false,
            };

            // Points left are ParagonLevel minus ParagonSpentStats.Count, e.g. level 10 with Count
            // 7 leaves 3; at zero or below no packet is sent. The per-stat maximum is not checked
            // in this handler, only through Refresh hiding the button.
            SpendButton.MouseClick += (o, e) =>
            {
                int pointsLeft = GameScene.Game.User.ParagonLevel - GameScene.Game.User.ParagonSpentStats.Count;
                if (pointsLeft <= 0) return;

                CEnvir.Enqueue(new Paragon { Stat = Info.Stat });
            };
        }

        public void Refresh()
        {
            // With no user the method returns early, and the previous text and button state stay
            // as they were.
            if (GameScene.Game.User == null) return;

            // Shows spent against maximum, e.g. "Spent: 3/10" for three points spent on a stat
            // whose Maximum is 10.
            SpentLabel.Text = string.Format("Spent: {0}/{1}", GameScene.Game.User.ParagonSpentStats[Info.Stat], Info.Maximum);

            int points = GameScene.Game.User.ParagonLevel - GameScene.Game.User.ParagonSpentStats.Count;
            // The button hides when no points are left, or when the stat is at its maximum.
            SpendButton.Visible = points > 0 && GameScene.Game.User.ParagonSpentStats[Info.Stat] < Info.Maximum;
        }

        /// <summary>
        /// Base disposal runs first. Each child is then disposed only if it is not already
        /// disposed, since disposing the parent may already have done so, and each field is set to
        /// null afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                Info = null;
                StatName = null;

                if (StatLabel != null)
                {
                    if (!StatLabel.IsDisposed)
                        StatLabel.Dispose();

                    StatLabel = null;
                }

                if (GainLabel != null)
                {
                    if (!GainLabel.IsDisposed)
                        GainLabel.Dispose();

                    GainLabel = null;
                }

                if (SpentLabel != null)
                {
                    if (!SpentLabel.IsDisposed)
                        SpentLabel.Dispose();

                    SpentLabel = null;
                }

                if (SpendButton != null)
                {
                    if (!SpendButton.IsDisposed)
                        SpendButton.Dispose();

                    SpendButton = null;
                }
            }
        }
    }
}

/*
 * Shows a fixed window titled Companion Stats that lists, by level, the stat bonuses in its text,
 * spread over four labels placed side by side. Each label is built in the constructor with white
 * text on black and word wrapping, and is held only through its Parent link to the window. The
 * window reports WindowType.ServerUpdatesBox and sets AutomaticVisiblity to true.
 */
using System.Drawing;
using System.Windows.Forms;
using Client.Controls;
using Client.UserModels;

namespace Client.Scenes.Views
{
    public sealed class ServerUpdatesDialog : DXWindow
    {
        public override WindowType Type => WindowType.ServerUpdatesBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => true;
        private DXLabel textLabel;

        /// <summary>
        /// Builds all four columns at once; their text never changes after construction.
        /// </summary>
        public ServerUpdatesDialog()
        {
            TitleLabel.Text = "Companion Stats";
            SetClientSize(new Size(600, 400));

            // The first column, at x 50, holds the level 3, 5 and 7 entries, with blank lines
            // separating the levels.
            new DXLabel
            {
                Parent = this,
                Location = new Point(50, 50),
                Size = new Size(400, 200),
                Text = "LVL 3\n"
                         + "MaxAC 10\n"
                        + "MaxMR 10\n"
                       + "Max DC 10\n"
                       + "Max MC 10\n"
                       + "Max SC 10\n"
                        + "Health 200\n"
                        + "Mana 100\n\n"
                        +"LVL 5\n"
                       + "Accuracy 10\n"
                        + "Aliglity 10\n"
                       + "Exp Rate 10\n"
                       + "Gold Rate 10\n"
                        + "Drop Rate 10\n"
                       + "Attack Speed 5\n\n"
                        +"LVL7\n"
                       + "Health 300\n"
                        + "Mana 150\n"
                        + "MaxAC 15\n"
                        + "Max MR 15 \n"
                        + "Max DC 20\n"
                        + "Max MC 20 \n"
                        + "Max SC 20",
                ForeColour = Color.White,
                BackColour = Color.Black,
                DrawFormat = TextFormatFlags.WordBreak
            };
            // The second column, at x 150, holds the level 10 and level 11 entries.
            DXLabel secondColumnLabel = new DXLabel();
            secondColumnLabel.Parent = this;
            secondColumnLabel.Location = new Point(150, 50);
            secondColumnLabel.Size = new Size(400, 200);
            secondColumnLabel.Text = "LVL 10\n"
            + "CriticalChance 10\n"
            + "LifeSteal 5\n"
           + "Fire Resistance 5\n"
           + "Ice Resistance 5\n"
           + "Lightning Resistance 5\n"
           + "Wind Resistance 5\n"
           + "Holy Resistance 5\n"
            + "Dark Resistance 5\n"
           + "Phantam Resistance 5\n"
           + "Physical Resistance 5\n\n"
            + "LVL 11\n"
            + "Fire Attack 10\n"
            + "Ice Attack 10\n"
            + "Lightning attack 10\n"
           + "Wind Attack 10\n"
           + "Holy Attack 10\n"
           + " Dark Attack 10\n"
            + "Phantom Attack 10";
            secondColumnLabel.ForeColour = Color.White;
            secondColumnLabel.BackColour = Color.Black;
            secondColumnLabel.DrawFormat = TextFormatFlags.WordBreak;
            // The third column, at x 300, holds the level 13, 15, 17 and 19 entries.
            DXLabel thirdColumnLabel = new DXLabel();
            thirdColumnLabel.Parent = this;
            thirdColumnLabel.Location = new Point(300, 50);
            thirdColumnLabel.Size = new Size(400, 200);
            thirdColumnLabel.Text = "LVL 13\n"
             + "Block Chance 7\n"
            + " Evasion Chance 7\n"
            + " Health % 10\n"
            + "Health 750\n"
           + "Critical Damage 25\n\n"
           + "LVL 15\n"
            + "Paralysis Chance 5\n"
            + " Silence Chance 5 \n"
            + "Slow Chance 5\n"
            + "LVL 17\n"
            + "Health 600\n"
            + "Mana 600\n"
           + "Max DC 20\n"
            + "Max SC 20\n"
            + "Max MC 20\n\n"
            + "LVL 19\n"
            + " Max SC 20\n"
            + "Max DC 20\n"
            + "Max MC 20";
            thirdColumnLabel.ForeColour = Color.White;
            thirdColumnLabel.BackColour = Color.Black;
            thirdColumnLabel.DrawFormat = TextFormatFlags.WordBreak;
            // The fourth column, at x 450, holds the level 21, 23 and 25 entries.
            DXLabel fourthColumnLabel = new DXLabel();
            fourthColumnLabel.Parent = this;
            fourthColumnLabel.Location = new Point(450, 50);
            fourthColumnLabel.Size = new Size(400, 200);
            fourthColumnLabel.Text = "LVL 21\n"
            + " Mana 500\n"
           + "Algility 5\n"
           + "Attack Speed 5\n"
          + " Health 1000\n\n"
           + "LVL 23\n"
           + " Max AC 15\n"
           + "Max MR 15\n"
           + "Fire Attack 15\n"
           + "IceAttack 15\n"
            + "Lightning Attack 15\n\n"
            + "LVL 25\n"
            +"Wind Attack 15\n"
            + "Holy Attack 15\n"
            + "Dark attack 15\n"
            + "Phantom Attack 15\n"
            + "Luck 1"; 
            fourthColumnLabel.ForeColour = Color.White;
            fourthColumnLabel.BackColour = Color.Black;
            // WordBreak wraps any line that is longer than the label's width instead of clipping
            // it.
            fourthColumnLabel.DrawFormat = TextFormatFlags.WordBreak;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (textLabel != null)
                {
                    if (!textLabel.IsDisposed)
                        textLabel.Dispose();

                    textLabel = null;
                }
            }
        }

    }
}

/*
 * Shows a fixed help window whose one label lists the game's systems, where they are found and
 * rough level ranges for caves. The label is created in the constructor with word wrapping on a
 * black background, and is held only through its Parent link to the window. The window reports
 * WindowType.ServerUpdatesBox and sets AutomaticVisiblity to true.
 */
using System.Drawing;
using System.Windows.Forms;
using Client.Controls;
using Client.UserModels;

namespace Client.Scenes.Views
{
    public sealed class ServerInfoDialog : DXWindow
    {
        public override WindowType Type => WindowType.ServerUpdatesBox;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => true;
        
        private DXLabel textLabel;

        /// <summary>
        /// Builds the whole window at once; nothing in the text changes after construction.
        /// </summary>
        public ServerInfoDialog()
        {
            TitleLabel.Text = "Server Guide";
            // Fixes the client area at 600 by 400, which holds the 400 by 200 label placed at (50,
            // 50).
            SetClientSize(new Size(600, 400));

            // The label is not stored in a field; setting Parent is what attaches it to the window
            // and keeps it drawn.
            new DXLabel
            {
                Parent = this,
                Location = new Point(50, 50),
                Size = new Size(400, 200),
                Text = "Title System. When you Earn a title there are NPCs you can use.Title NPC is in Border Town Town Hall.\n" +
                        "Warrior Pet System. some mobs will drop a scroll which learns the mob and can be call in battle.Town Hall for more info\n" +
                        "Bounty System. every hour someone will have a bounty, kill them for gold and huntgold rewards.\n" +
                        "Fate System. Fates will spawn on maps, and will have quests for them. use the Currency for rewards\n" +
                        "Fame from quests can be exchanged for rewards\n" +
                        "Mini games in Battle Map in Border Town\n" +
                        "Crafting Map on Teleport stones\n" +
                        "There are Cave teleport quests to open the teleport on Teleport stones\n" +
                        "Fishing System added, Fishing shop in Lost Lands\n" +
                        "Comapanys added,Pick a company and get company island can fish and grather on.\n" +
                        "Caves and Levels\n" +
                        "Border Town,  Dead Cave, Flea Cave, Skelly Cave for around 15 - 20,  Border Cave - 25-30\n" +
                        "Outer Woods, Womma Temple, Carved Stone Tomb around 20-25, Vipers 40 \n" +
                        "Outer Town, Temple of Anguish around 45 -50,Banyo Mine 50, Ant Cave North 20-25\n" +
                        "Bichon Prov, Minotaur Temple and Red Moon Valley around 30\n" +
                        "Phantom Forest Caves Around 30\n" +
                        "Outer Island  Caves 40 +\n" +
                        "There is a lot more Caves but its more fun to find as you Play.\n" +
                        "Treasure Map System. Treasure Maps can be found from Mineing.Open the map\n" +
                        "and some will give you the cords on where to Click Open map,\n" +
                        "Others will give you Clues.\n WHEN YOU OPEN MAP CLICK OPEN MAP SO DONT LOOSE MAP IF YOU NOT ON CORDS....",
                ForeColour = Color.White,
                BackColour = Color.Black,
                DrawFormat = TextFormatFlags.WordBreak
            };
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

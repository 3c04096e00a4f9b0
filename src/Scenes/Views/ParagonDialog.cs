using System.Collections.Generic;
using System.Drawing;
using Client.Controls;
using Client.UserModels;
using Library;
using Library.SystemModels;

namespace Client.Scenes.Views
{
    /// <summary>The paragon window: one row a paragon stat of the game data, to spend the character's paragon points on.</summary>
    public sealed class ParagonDialog : DXWindow
    {
        private const int RowHeight = 22;

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => false;
        public override bool AutomaticVisiblity => false;

        public List<ParagonRow> Rows = new List<ParagonRow>();

        public ParagonDialog()
        {
            TitleLabel.Text = "Paragon";
            Movable = true;

            foreach (ParagonInfoStat info in Globals.ParagonInfoStatList.Binding)
                Rows.Add(new ParagonRow(info) { Parent = this, Location = new Point(ClientArea.X + 5, ClientArea.Y + 5 + Rows.Count * RowHeight) });
            SetClientSize(new Size(235, Rows.Count * RowHeight + 10));
        }

        /// <summary>Shows the user's paragon level and spent points again.</summary>
        public void Refresh()
        {
            foreach (ParagonRow row in Rows)
                row.Refresh();
        }
    }
}

/*
 * A small fixed-size popup that announces an earned milestone title. It shows a gold title line, a
 * wrapped description, and an OK button that hides it again. Callers pass either raw strings or a
 * MilestoneInfo. The MilestoneInfo overload falls back to the task text when the description is
 * blank; both paths then fill the labels, make the window visible and bring it to the front.
 */
using Client.Controls;
using Client.Envir;
using Library.SystemModels;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Client.Scenes.Views
{
    public sealed class MilestoneAchievedDialog : DXWindow
    {
        public DXLabel TitleInfoLabel, DescriptionLabel;

        public override Client.UserModels.WindowType Type { get { return Client.UserModels.WindowType.None; } }
        public override bool CustomSize { get { return false; } }
        public override bool AutomaticVisiblity { get { return false; } }

        public MilestoneAchievedDialog()
        {
            TitleLabel.Text = "Title Achieved";
            SetClientSize(new Size(320, 140));
            Movable = true;

            TitleInfoLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 16, ClientArea.Y + 16),
                ForeColour = Color.Gold,
                Font = new Font(Config.FontName, 12F, FontStyle.Bold),
                Text = "",
                IsControl = false
            };

            DescriptionLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 16, ClientArea.Y + 48),
                AutoSize = false,
                Size = new Size(ClientArea.Width - 32, 70),
                ForeColour = Color.White,
                IsControl = false
            };

            DXButton ok = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.Right - 90, ClientArea.Bottom - 30),
                Size = new Size(80, 22),
                ButtonType = ButtonType.SmallButton,
                Label = { Text = "OK" }
            };
            // OK only hides the window. The labels keep their text until the next Show overwrites
            // them.
            ok.MouseClick += (o, e) => Visible = false;
        }

        public void Show(string title, string description)
        {
            // A null or blank title leaves the dialog untouched, so nothing pops up for an unnamed
            // milestone. A null description is shown as empty.
            if (string.IsNullOrWhiteSpace(title)) return;

            TitleInfoLabel.Text = title;
            DescriptionLabel.Text = description ?? "";
            Visible = true;
            BringToFront();
        }

        public void Show(MilestoneInfo info)
        {
            if (info == null) return;
            // Example: with Description "  " and Task "Kill 10 wolves", the popup shows "Kill 10
            // wolves".
            Show(info.Title, string.IsNullOrWhiteSpace(info.Description) ? info.Task : info.Description);
        }
    }
}

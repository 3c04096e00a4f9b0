/*
 * Checks the help dialog against the shared help category list: one button per category in list
 * order, a category's text scrolled through to its end, and a null list clearing the dialog. One
 * test runs the scroll bar alone, with no session, to check its value limits.
 */
using System.Collections.Generic;
using System.Linq;
using Client.Controls;
using Client.Scenes;
using Client.Scenes.Views;
using Library;
using Xunit;

namespace Client.Tests
{
    public class HelpTests
    {
        [Fact]
        public void OpeningHelpListsTheServersCategoriesAndTheLastSectionCanBeReached()
        {
            using (new GameSession())
            {
                HelpDialog help = GameScene.Game.HelpBox;
                GameSession.Click(GameSession.MenuButton("Help"));
                GameSession.PumpUntil(() => help.Categories.Count > 0);

                // The close button is left out, so only the category buttons are compared.
                List<DXButton> buttons = help.Controls.OfType<DXButton>().Where(b => b != help.CloseButton).ToList();
                // The titles are compared as sequences, so order matters as well as content.
                Assert.Equal(Globals.HelpCategoryList.Binding.Select(c => c.Title), buttons.Select(b => b.Label.Text));
                Assert.Contains("Walking", GameSession.Texts(help));

                GameSession.Click(buttons.Single(b => b.Label.Text == "Commands"));
                // The visible bar lower than y = 100 is taken as the scroll bar of the section
                // text.
                DXVScrollBar bar = help.Controls.OfType<DXVScrollBar>().Single(b => b.Visible && b.Location.Y > 100);
                // A delta of -120 × 20 = -2400 is twenty wheel notches downward, enough to reach
                // the end of the section.
                bar.DoMouseWheel(bar, new System.Windows.Forms.MouseEventArgs(System.Windows.Forms.MouseButtons.None, 0, 0, 0, -120 * 20));
                List<string> texts = GameSession.Texts(help);
                Assert.Contains("@TIME", texts);
                Assert.DoesNotContain("@ALLOWTRADE", texts);
            }
        }

        [Fact]
        public void ScrollBarClampsAtBothEnds()
        {
            // With MaxValue 10 and VisibleSize 4 the highest value is 10 − 4 = 6, so -5 becomes 0
            // and 50 becomes 6; lowering MaxValue to 3 gives 3 − 4 = -1, which clamps to 0.
            DXVScrollBar bar = new DXVScrollBar { MaxValue = 10, VisibleSize = 4 };
            bar.Value = -5;
            Assert.Equal(0, bar.Value);
            bar.Value = 50;
            Assert.Equal(6, bar.Value);
            bar.MaxValue = 3;
            Assert.Equal(0, bar.Value);
        }

        [Fact]
        public void NullHelpListClearsTheCategoriesAndShowsTheEmptyText()
        {
            using (new GameSession())
            {
                HelpDialog help = GameScene.Game.HelpBox;
                // The list is filled first so that the null update has category buttons to clear;
                // disposed buttons may still sit in Controls, hence the IsDisposed check.
                help.UpdateHelpInfo(Globals.HelpCategoryList.Binding);
                help.UpdateHelpInfo(null);

                Assert.Empty(help.Categories);
                Assert.DoesNotContain(help.Controls.OfType<DXButton>(), b => b.Label.Text == "Commands" && !b.IsDisposed);
                Assert.Contains("No help content available.", GameSession.Texts(help));
            }
        }
    }
}

/*
 * Shows a help window whose content arrives as a list of categories, each with pages that hold
 * titled sections. When the window becomes visible it queues a request, and UpdateHelpInfo later
 * takes the category list. From that list it rebuilds three layers in order: category buttons on
 * the left, page tabs across the top, then a scrolled column of HelpSectionRow controls. Each
 * layer disposes and recreates its controls on every refresh rather than reusing them. If the
 * selected page has no sections, the category description is word-wrapped into lines and each line
 * is shown as its own row.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;

namespace Client.Scenes.Views
{
    /// <summary>
    /// The dialog has a fixed size, and the window system does not show or hide it by itself.
    /// </summary>
    public sealed class HelpDialog : DXWindow
    {
        #region Properties

        public override WindowType Type => WindowType.HelpBox;

        public override bool CustomSize => false;

        public override bool AutomaticVisiblity => false;

        #region Help

        /// <summary>
        /// Its value is the index of the first category button shown, and it is read in
        /// UpdateCategoryButtons.
        /// </summary>
        private DXVScrollBar CategoryScrollBar;
        private DXControl PageTabPanel;
        private DXControl ContentPanel;
        private DXVScrollBar ContentScrollBar;
        /// <summary>
        /// When true, UpdateSectionDisplay draws FallbackLines instead of the selected page's
        /// sections. UpdateContent sets it on every refresh.
        /// </summary>
        private bool ShowingFallbackText;

        /// <summary>
        /// The lists below own the controls built from Categories; every rebuild disposes and
        /// clears them first.
        /// </summary>
        public List<ClientHelpCategory> Categories = new();

        private readonly List<DXButton> CategoryButtons = new();
        private readonly List<DXButton> PageTabButtons = new();
        private readonly List<HelpSectionRow> SectionRows = new();
        /// <summary>
        /// Holds the wrapped lines of the category description, and is filled only when the
        /// selected page has no sections.
        /// </summary>
        private readonly List<string> FallbackLines = new();
        private DXLabel CategoryDescriptionLabel;
        private DXLabel EmptyLabel;
        private ClientHelpCategory SelectedCategory;
        private ClientHelpPage SelectedPage;

        // Layout constants
        private const int SectionRowHeight = 52;
        /// <summary>
        /// Seven rows of 52 pixels fill 364 pixels of the content panel, and this count is also the
        /// content scroll bar's visible size.
        /// </summary>
        private const int MaxVisibleSections = 7;
        /// <summary>
        /// Fallback text is wrapped at this many characters, not at a pixel width.
        /// </summary>
        private const int FallbackLineWrapLength = 95;
        /// <summary>
        /// The category column width that every x position and content width in the constructor is
        /// derived from.
        /// </summary>
        private int categoryPanelWidth = 140;
        private int categoryPanelX;
        private int contentX;
        private int contentWidth;

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Lays out a 720x480 client area split into a category column and a content area. The
        /// content area holds tabs, then a description, then a bordered section panel with its own
        /// scroll bar.
        /// </summary>
        public HelpDialog()
        {
            TitleLabel.Text = "Help";
            SetClientSize(new Size(720, 480));

            Movable = true;

            categoryPanelX = ClientArea.X + 5;
            int contentY = ClientArea.Y + 5;
            int contentHeight = ClientArea.Height - 10;

            // The content area starts 8 pixels right of the category column, and its width leaves
            // room for the column plus margins.
            contentX = categoryPanelX + categoryPanelWidth + 8;
            contentWidth = ClientArea.Width - categoryPanelWidth - 18;

            // Category scroll bar
            CategoryScrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(categoryPanelX + categoryPanelWidth - 14, contentY + 5),
                Size = new Size(14, contentHeight - 10),
                VisibleSize = 12,
                MaxValue = 0,
                MinValue = 0,
                Change = 1,
            };
            // Scrolling the category list rebuilds the buttons so the window shows categories from
            // the new offset.
            CategoryScrollBar.ValueChanged += (_, _) => UpdateCategoryButtons();

            // Page tabs
            PageTabPanel = new DXControl
            {
                Parent = this,
                Location = new Point(contentX, contentY),
                Size = new Size(contentWidth, 32),
                Border = false,
                BackColour = Color.Transparent
            };

            // Sits between the page tabs and the section panel and shows the selected category's
            // description even when pages exist.
            CategoryDescriptionLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(contentX, contentY + 36),
                Size = new Size(contentWidth, 36),
                ForeColour = Color.LightGray,
                Font = new Font(Config.FontName, 8.5F),
                AutoSize = false,
                DrawFormat = TextFormatFlags.WordBreak,
                IsControl = false,
            };

            // Content panel
            ContentPanel = new DXControl
            {
                Parent = this,
                Location = new Point(contentX, contentY + 76),
                Size = new Size(contentWidth - 16, contentHeight - 81),
                Border = true,
                BorderColour = Color.FromArgb(80, 70, 50),
                BackColour = Color.FromArgb(25, 20, 15)
            };

            // Content scroll bar
            ContentScrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(contentX + contentWidth - 14, contentY + 76),
                Size = new Size(14, contentHeight - 81),
                VisibleSize = MaxVisibleSections,
                MaxValue = 0,
                MinValue = 0,
                Change = 1,
            };
            // Scrolling re-renders only the visible rows; the section or line list itself is not
            // rebuilt.
            ContentScrollBar.ValueChanged += (_, _) => UpdateSectionDisplay();

            // Child of ContentPanel, so its location is relative to the panel. UpdateContent shows
            // it only when there are neither sections nor a description.
            EmptyLabel = new DXLabel
            {
                Parent = ContentPanel,
                Location = new Point(10, 10),
                Size = new Size(contentWidth - SectionRowHeight, contentHeight - 105),
                ForeColour = Color.Gray,
                Text = "No help content available.",
                AutoSize = false,
                DrawFormat = TextFormatFlags.WordBreak,
                IsControl = false,
                Visible = false,
            };
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Each time the dialog becomes visible, a HelpRequestInfo packet is queued, so the content
        /// is asked for again on every opening; hiding it sends nothing.
        /// </summary>
        public override void OnIsVisibleChanged(bool oValue, bool nValue)
        {
            base.OnIsVisibleChanged(oValue, nValue);

            if (nValue)
                CEnvir.Enqueue(new HelpRequestInfo());
        }

        /// <summary>
        /// A null list is treated as empty. Selection resets to the first category and its first
        /// page, or null if either is missing. The rebuild order matters: UpdatePageTabs can
        /// replace SelectedPage, and UpdateContent reads it.
        /// </summary>
        public void UpdateHelpInfo(List<ClientHelpCategory> categories)
        {
            Categories = categories ?? new List<ClientHelpCategory>();
            SelectedCategory = Categories.FirstOrDefault();
            SelectedPage = SelectedCategory?.Pages?.FirstOrDefault();

            UpdateCategoryButtons();
            UpdatePageTabs();
            UpdateContent();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Only the categories in the visible window starting at the scroll value get buttons. The
        /// selected one is coloured orange, matched by Index rather than by reference.
        /// </summary>
        private void UpdateCategoryButtons()
        {
            foreach (DXButton button in CategoryButtons)
                button.Dispose();

            CategoryButtons.Clear();

            if (Categories.Count == 0)
            {
                CategoryScrollBar.MaxValue = 0;
                return;
            }

            int scrollValue = CategoryScrollBar.Value;
            int buttonY = ClientArea.Y + 8;
            int buttonHeight = 28;
            // The number of 28-pixel buttons that fit, never less than 1. For example, a 480-pixel
            // client area gives (480 - 16) / 28 = 16 buttons.
            int visibleButtons = Math.Max(1, (ClientArea.Height - 16) / buttonHeight);

            CategoryScrollBar.VisibleSize = visibleButtons;
            CategoryScrollBar.MaxValue = Categories.Count;
            // The scroll bar is hidden while all categories fit. For example, 10 categories with
            // 16 slots leave it hidden.
            CategoryScrollBar.Visible = Categories.Count > visibleButtons;

            for (int i = 0; i < visibleButtons && (scrollValue + i) < Categories.Count; i++)
            {
                ClientHelpCategory category = Categories[scrollValue + i];
                bool isSelected = SelectedCategory != null && SelectedCategory.Index == category.Index;

                var button = new DXButton
                {
                    Parent = this,
                    Location = new Point(categoryPanelX, buttonY + (i * buttonHeight)),
                    Size = new Size(categoryPanelWidth - 18, buttonHeight - 2),
                    Label = { Text = category.Title ?? "Untitled" },
                    ButtonType = ButtonType.SmallButton,
                    ForeColour = isSelected ? Color.Orange : Color.White
                };

                // Each button's handler keeps its own category. The click resets the page to that
                // category's first page and rebuilds all three layers.
                ClientHelpCategory captured = category;
                button.MouseClick += (_, _) =>
                {
                    SelectedCategory = captured;
                    SelectedPage = captured.Pages?.FirstOrDefault();
                    UpdateCategoryButtons();
                    UpdatePageTabs();
                    UpdateContent();
                };

                CategoryButtons.Add(button);
            }
        }

        /// <summary>
        /// Rebuilds the tabs for the selected category's pages. With no pages, the tab panel is
        /// hidden and only the description is set.
        /// </summary>
        private void UpdatePageTabs()
        {
            foreach (DXButton tab in PageTabButtons)
                tab.Dispose();
            PageTabButtons.Clear();

            List<ClientHelpPage> pages = SelectedCategory?.Pages;
            if (pages == null || pages.Count == 0)
            {
                PageTabPanel.Visible = false;
                CategoryDescriptionLabel.Text = SelectedCategory?.Description ?? string.Empty;
                return;
            }

            PageTabPanel.Visible = true;
            CategoryDescriptionLabel.Text = SelectedCategory?.Description ?? string.Empty;

            // Keeps the current page if its Index is still among the pages, and otherwise falls
            // back to the first page.
            if (SelectedPage == null || !pages.Any(p => p.Index == SelectedPage.Index))
                SelectedPage = pages.First();

            int tabX = 0;
            int tabHeight = 26;
            int tabSpacing = 4;

            foreach (ClientHelpPage page in pages)
            {
                bool isSelected = SelectedPage != null && SelectedPage.Index == page.Index;
                string pageTitle = page.Title ?? "Page";
                int textWidth;
                // Measures the title with the same font family and size as the description. The
                // width is clamped to 70–120 pixels, so a 30-pixel title gets a 70-pixel tab and a
                // 150-pixel title gets 120.
                using (Font titleFont = new Font(Config.FontName, 8.5F))
                    textWidth = TextRenderer.MeasureText(pageTitle, titleFont).Width;
                int tabWidth = Math.Min(120, Math.Max(70, textWidth + 16));

                var tab = new DXButton
                {
                    Parent = PageTabPanel,
                    Location = new Point(tabX, 2),
                    Size = new Size(tabWidth, tabHeight),
                    Label = { Text = pageTitle },
                    ButtonType = ButtonType.SmallButton,
                    ForeColour = isSelected ? Color.Orange : Color.White
                };

                ClientHelpPage captured = page;
                // Selecting a tab returns the content to its top before the tabs are recoloured
                // and the content is rebuilt.
                tab.MouseClick += (_, _) =>
                {
                    SelectedPage = captured;
                    ContentScrollBar.Value = 0;
                    UpdatePageTabs();
                    UpdateContent();
                };

                PageTabButtons.Add(tab);
                tabX += tabWidth + tabSpacing;

                // Tabs stop once the next x position passes 60 pixels short of the panel's right
                // edge. Pages beyond that point get no tab.
                if (tabX > PageTabPanel.Size.Width - 60)
                    break;
            }
        }

        /// <summary>
        /// Chooses one of three modes for the content panel: the empty label, fallback description
        /// lines, or section rows. It sets ShowingFallbackText and the scroll range to match before
        /// drawing rows.
        /// </summary>
        private void UpdateContent()
        {
            foreach (HelpSectionRow row in SectionRows)
                row.Dispose();
            SectionRows.Clear();

            List<ClientHelpSection> sections = SelectedPage?.Sections;

            // A page with no sections falls back to the category description. Only when that is
            // also blank does the "No help content available." label show.
            if (sections == null || sections.Count == 0)
            {
                string category = SelectedCategory?.Description;
                if (string.IsNullOrWhiteSpace(category))
                {
                    ShowingFallbackText = false;
                    FallbackLines.Clear();
                    string text = "No help content available.";
                    EmptyLabel.Text = text;
                    EmptyLabel.Visible = true;
                    ContentScrollBar.Visible = false;
                    ContentScrollBar.MaxValue = 0;
                    return;
                }

                ShowingFallbackText = true;
                EmptyLabel.Visible = false;
                FallbackLines.Clear();
                // The description is also shown above in CategoryDescriptionLabel; here it is
                // wrapped into lines so it can scroll row by row.
                FallbackLines.AddRange(SplitForDisplay(category));

                ContentScrollBar.Value = 0;
                // Each wrapped line takes one row. With 20 lines and 7 rows visible, the scroll
                // runs from 0 to 13.
                ContentScrollBar.MaxValue = FallbackLines.Count;
                ContentScrollBar.Visible = FallbackLines.Count > MaxVisibleSections;

                UpdateSectionDisplay();
                return;
            }

            // Clears the fallback state so a later scroll draws sections instead of stale
            // description lines.
            ShowingFallbackText = false;
            FallbackLines.Clear();
            EmptyLabel.Text = "No help content available.";
            EmptyLabel.Visible = false;

            ContentScrollBar.Value = 0;
            ContentScrollBar.MaxValue = sections.Count;
            ContentScrollBar.Visible = sections.Count > MaxVisibleSections;

            UpdateSectionDisplay();
        }

        /// <summary>
        /// Draws at most MaxVisibleSections rows, starting at the scroll value, from either
        /// FallbackLines or the selected page's sections. Rows are stacked 52 pixels apart inside
        /// ContentPanel.
        /// </summary>
        private void UpdateSectionDisplay()
        {
            foreach (HelpSectionRow row in SectionRows)
                row.Dispose();
            SectionRows.Clear();

            if (ShowingFallbackText)
            {
                int fallbackOffset = ContentScrollBar.Value;
                int fallbackWidth = ContentPanel.Size.Width - 10;
                for (int i = 0; i < MaxVisibleSections && (fallbackOffset + i) < FallbackLines.Count; i++)
                {
                    var row = new HelpSectionRow
                    {
                        Parent = ContentPanel,
                        Location = new Point(5, 5 + (i * SectionRowHeight)),
                        Size = new Size(fallbackWidth, SectionRowHeight - 4)
                    };
                    // A fallback line becomes a section with an empty title, so HelpSectionRow
                    // hides the title column and the line uses the full row width.
                    row.UpdateSection(new ClientHelpSection
                    {
                        Title = string.Empty,
                        Content = FallbackLines[fallbackOffset + i]
                    });
                    SectionRows.Add(row);
                }
                return;
            }

            List<ClientHelpSection> sections = SelectedPage?.Sections;
            if (sections == null || sections.Count == 0)
                return;

            int offset = ContentScrollBar.Value;
            int width = ContentPanel.Size.Width - 10;

            for (int i = 0; i < MaxVisibleSections && (offset + i) < sections.Count; i++)
            {
                ClientHelpSection section = sections[offset + i];
                var row = new HelpSectionRow
                {
                    Parent = ContentPanel,
                    Location = new Point(5, 5 + (i * SectionRowHeight)),
                    Size = new Size(width, SectionRowHeight - 4)
                };
                row.UpdateSection(section);
                SectionRows.Add(row);
            }
        }

        /// <summary>
        /// Splits text on any line-break style and turns null characters into spaces. Blank source
        /// lines are kept as empty entries so paragraph gaps still take a row. Each remaining line
        /// is trimmed and wrapped to at most FallbackLineWrapLength characters.
        /// </summary>
        private static List<string> SplitForDisplay(string text)
        {
            var lines = new List<string>();
            if (string.IsNullOrWhiteSpace(text))
                return lines;

            var normalized = text.Replace("\r\n", "\n").Replace('\r', '\n').Replace('\0', ' ');
            string[] splitLines = normalized.Split(new[] { '\n' }, StringSplitOptions.None);

            foreach (string rawLine in splitLines)
            {
                if (string.IsNullOrWhiteSpace(rawLine))
                {
                    lines.Add(string.Empty);
                    continue;
                }

                string line = rawLine.Trim();
                while (line.Length > FallbackLineWrapLength)
                {
                    // Breaks at the last space at or before index 95. If none is found, or the
                    // only one is at index 0, it cuts hard at 95. For example, a 200-character
                    // line with no spaces yields pieces of 95, 95 and 10 characters.
                    int split = line.LastIndexOf(' ', FallbackLineWrapLength);
                    if (split <= 0)
                        split = FallbackLineWrapLength;

                    lines.Add(line.Substring(0, split).Trim());
                    // The remainder drops the leading spaces left by a space break before the next
                    // pass.
                    line = line.Substring(split).TrimStart();
                }

                if (line.Length > 0)
                    lines.Add(line);
            }

            return lines;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// After the base disposal, the dynamically built buttons and rows are released. The
        /// IsDisposed checks skip any that are already disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
                return;

            foreach (DXButton button in CategoryButtons)
            {
                if (button != null && !button.IsDisposed)
                    button.Dispose();
            }
            CategoryButtons.Clear();

            foreach (DXButton button in PageTabButtons)
            {
                if (button != null && !button.IsDisposed)
                    button.Dispose();
            }
            PageTabButtons.Clear();

            foreach (HelpSectionRow row in SectionRows)
            {
                if (row != null && !row.IsDisposed)
                    row.Dispose();
            }
            SectionRows.Clear();
        }

        #endregion
    }

    /// <summary>
    /// One row of the help content: an optional bold title column on the left, wrapped body text on
    /// the right, and a one-pixel line along the bottom.
    /// </summary>
    public sealed class HelpSectionRow : DXControl
    {
        #region Properties

        private DXLabel TitleLabel;
        private DXLabel ContentLabel;
        private DXControl Separator;

        #endregion

        #region Constructors

        /// <summary>
        /// Labels get fixed placeholder sizes here. UpdateSection resizes them once the row's real
        /// Size, set after construction, is known.
        /// </summary>
        public HelpSectionRow()
        {
            TitleLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(8, 4),
                Size = new Size(180, 40),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 8.5F, FontStyle.Bold),
                AutoSize = false,
                DrawFormat = TextFormatFlags.WordBreak,
                IsControl = false,
            };

            ContentLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(195, 4),
                Size = new Size(300, 40),
                ForeColour = Color.LightGray,
                Font = new Font(Config.FontName, 8.5F),
                AutoSize = false,
                DrawFormat = TextFormatFlags.WordBreak,
                IsControl = false,
            };

            // Placed from the control's size during construction, which is not yet the row's final
            // size. UpdateSection moves and resizes it.
            Separator = new DXControl
            {
                Parent = this,
                Location = new Point(4, Size.Height - 2),
                Size = new Size(Size.Width - 8, 1),
                BackColour = Color.FromArgb(60, 55, 45),
                DrawTexture = true,
                IsControl = false,
            };
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Null sections or fields show as empty text. A blank title hides the title column, and
        /// the content then spans the whole row.
        /// </summary>
        public void UpdateSection(ClientHelpSection section)
        {
            TitleLabel.Text = section?.Title ?? string.Empty;
            ContentLabel.Text = section?.Content ?? string.Empty;

            int width = Size.Width;
            bool hasTitle = !string.IsNullOrWhiteSpace(TitleLabel.Text);

            if (hasTitle)
            {
                TitleLabel.Visible = true;
                // The title takes a third of the row, capped at 190 pixels. For example, a
                // 536-pixel row gives a 178-pixel title, content starting at x 190, and content
                // 338 pixels wide.
                TitleLabel.Size = new Size(Math.Min(190, width / 3), Size.Height - 8);
                ContentLabel.Location = new Point(TitleLabel.Size.Width + 12, 4);
                ContentLabel.Size = new Size(width - TitleLabel.Size.Width - 20, Size.Height - 8);
            }
            else
            {
                TitleLabel.Visible = false;
                ContentLabel.Location = new Point(8, 4);
                ContentLabel.Size = new Size(width - 16, Size.Height - 8);
            }

            Separator.Size = new Size(width - 8, 1);
            Separator.Location = new Point(4, Size.Height - 2);
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Releases the three child controls after the base disposal and clears the fields so they
        /// cannot be used afterwards.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
                return;

            if (TitleLabel != null && !TitleLabel.IsDisposed)
                TitleLabel.Dispose();
            TitleLabel = null;

            if (ContentLabel != null && !ContentLabel.IsDisposed)
                ContentLabel.Dispose();
            ContentLabel = null;

            if (Separator != null && !Separator.IsDisposed)
                Separator.Dispose();
            Separator = null;
        }

        #endregion
    }
}

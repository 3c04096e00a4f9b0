/*
 * Shows a window with a paged leaderboard of card collection rankings that the server supplies,
 * chosen by one of three measures. The constructor lays out a fixed pool of row controls, and any
 * change of measure, scroll position or visibility sends a request for the page that starts at the
 * scroll value. The server's reply comes back through Update, which resizes the scrollbar,
 * relabels the header's count column and fills the rows. Update fills rows only when the reply's
 * start index still matches the scrollbar, so a reply that arrives after the user has scrolled on
 * is not drawn. Each row shows one entry and hides itself when it has none.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using Library.Network.ServerPackets;

namespace Client.Scenes.Views
{
    /// <summary>
    /// The fields are created once in the constructor and reused for every page; only their
    /// contents change between replies.
    /// </summary>
    public sealed class CardCollectionLeaderboardDialog : DXWindow
    {
        private DXLabel _titleLabel;
        private DXComboBox _typeComboBox;
        private DXVScrollBar _scrollBar;
        private CardCollectionLeaderboardRow[] _rows;
        private CardCollectionLeaderboardRow _headerRow;
        private DXButton _closeButton;
        
        /// <summary>
        /// Sets how many row controls are built and caps _visibleRowCount, so rows are never
        /// indexed past this count.
        /// </summary>
        private const int MaxVisibleRows = 20;
        private int _visibleRowCount;

        public override WindowType Type => WindowType.None;
        public override bool CustomSize => true;
        public override bool AutomaticVisiblity => false;

        public CardCollectionLeaderboardDialog()
        {
            TitleLabel.Text = "Card Collection Leaderboard";
            Size = new Size(500, 500);
            Location = new Point((Config.GameSize.Width - Size.Width) / 2, (Config.GameSize.Height - Size.Height) / 2);
            
            HasFooter = false;
            Movable = true;

            // Title
            _titleLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 10),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 12F, FontStyle.Bold),
                Text = "Card Collection Leaderboard"
            };

            // Type selection
            _typeComboBox = new DXComboBox
            {
                Parent = this,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 35),
                Size = new Size(200, 20)
            };

            // Each list item's Item holds the enum value that RequestLeaderboard reads back from
            // SelectedItem.
            new DXListBoxItem {Parent = _typeComboBox.ListBox, Label = { Text = "Total Cards" }, Item = CardCollectionLeaderboardType.TotalCards};
            new DXListBoxItem {Parent = _typeComboBox.ListBox, Label = { Text = "Unique Cards" }, Item = CardCollectionLeaderboardType.UniqueCards};
            new DXListBoxItem {Parent = _typeComboBox.ListBox, Label = { Text = "Player Wins" }, Item = CardCollectionLeaderboardType.PlayerWins};
            // Selecting the default here, before the handler below is attached, means construction
            // does not send a request.
            _typeComboBox.ListBox.SelectItem(CardCollectionLeaderboardType.TotalCards);

            // The handler reads _scrollBar, which is assigned further down; it is safe because the
            // handler only runs on selection changes made after construction.
            _typeComboBox.SelectedItemChanged += (o, e) =>
            {
                // A new measure starts again from the top, so the scroll position is reset before
                // asking for the page at index 0.
                _scrollBar.Value = 0;
                RequestLeaderboard(0);
            };

            // 95 pixels are kept for the title, combo box, header and close button.
            int visibleHeight = Math.Max(50, ClientArea.Height - 95);
            // Rows start 82 pixels down and end above the 30-pixel close button row; with a
            // client area of, say, 470, rows = 358 / 22 = 16. Clamped to 1..MaxVisibleRows so a
            // very short window still shows one row and a tall one never indexes past _rows.
            _visibleRowCount = Math.Max(1, Math.Min(MaxVisibleRows, (ClientArea.Height - 112) / 22));

            // Scrollbar
            _scrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(ClientArea.X + ClientArea.Width - MaxVisibleRows, ClientArea.Y + 60),
                Size = new Size(16, visibleHeight),
                VisibleSize = _visibleRowCount,
                MaxValue = 0,
                MinValue = 0,
                Change = 1
            };
            // Each scroll step asks for the page whose first entry is the new scroll value, so
            // with Change = 1 every wheel notch moves the list by one rank.
            _scrollBar.ValueChanged += (o, e) => RequestLeaderboard(_scrollBar.Value);

            _headerRow = new CardCollectionLeaderboardRow
            {
                Parent = this,
                Header = true,
                Location = new Point(ClientArea.X + 10, ClientArea.Y + 60)
            };

            // All MaxVisibleRows rows are built even when fewer fit, and they start hidden; Update
            // clears the ones past _visibleRowCount.
            _rows = new CardCollectionLeaderboardRow[MaxVisibleRows];
            for (int i = 0; i < MaxVisibleRows; i++)
            {
                _rows[i] = new CardCollectionLeaderboardRow
                {
                    Parent = this,
                    Location = new Point(ClientArea.X + 10, ClientArea.Y + 82 + i * 22),
                    Visible = false
                };
                // Rows cover most of the dialog, so wheel events over them are passed to the
                // scrollbar or scrolling would stop while the pointer is over a row.
                _rows[i].MouseWheel += _scrollBar.DoMouseWheel;
            }

            _closeButton = new DXButton
            {
                Parent = this,
                Location = new Point(ClientArea.X + ClientArea.Width - 80, ClientArea.Y + ClientArea.Height - 30),
                Size = new Size(70, 25),
                Label = { Text = "Close" }
            };
            // Closing only hides the dialog, so it can be shown again and will reload from the top
            // through OnVisibleChanged.
            _closeButton.MouseClick += (o, e) => Visible = false;

            _scrollBar.BringToFront();
            _headerRow.MouseWheel += _scrollBar.DoMouseWheel;

            // Wheel events on the window itself scroll only when the pointer is in the band from
            // the header down to just above the close button row.
            MouseWheel += (o, e) =>
            {
                if (e.Location.Y >= ClientArea.Y + 60 && e.Location.Y < ClientArea.Y + ClientArea.Height - 30)
                    _scrollBar.DoMouseWheel(o, e);
            };

            Visible = false;
        }

        /// <summary>
        /// Sends one request for the current measure starting at startIndex; the reply is handled
        /// asynchronously by Update.
        /// </summary>
        private void RequestLeaderboard(int startIndex)
        {
            // Returns without sending while the combo box has not been created yet.
            if (_typeComboBox == null) return;
            // With no selection the request falls back to TotalCards rather than failing the cast.
            CardCollectionLeaderboardType type = (CardCollectionLeaderboardType)(_typeComboBox.SelectedItem ?? CardCollectionLeaderboardType.TotalCards);
            CEnvir.Enqueue(new CardCollectionLeaderboardRequest
            {
                Type = type,
                StartIndex = startIndex
            });
        }

        /// <summary>
        /// Applies a server reply; the scrollbar range and header label are updated even for a
        /// stale reply, but the rows are not.
        /// </summary>
        public void Update(CardCollectionLeaderboard p)
        {
            if (p == null) return;

            // The scroll range is the total number of ranked entries; for example a total of 50
            // with 16 visible rows shows the bar, while a total of 10 hides it.
            _scrollBar.MaxValue = p.Total;
            _scrollBar.VisibleSize = _visibleRowCount;
            _scrollBar.Visible = p.Total > _visibleRowCount;

            if (_headerRow != null)
            {
                // TotalCards, and any type not matched below, keeps the default heading.
                string countLabel = "Card Count";
                if (p.Type == CardCollectionLeaderboardType.PlayerWins)
                    countLabel = "Player Wins";
                else if (p.Type == CardCollectionLeaderboardType.UniqueCards)
                    countLabel = "Unique Cards";

                _headerRow.SetHeaderCountLabel(countLabel);
            }

            // Drops rows from a reply for an earlier position: if page 0 was requested and the
            // user has since scrolled to 3, this reply is ignored and the reply for 3 fills the
            // rows.
            if (p.StartIndex != _scrollBar.Value) return;

            // Rows past the visible count, or past the entries in the reply, are given null so
            // they hide and do not keep data from an earlier page.
            for (int i = 0; i < _rows.Length; i++)
            {
                if (i >= _visibleRowCount)
                {
                    _rows[i].Entry = null;
                    continue;
                }

                _rows[i].Entry = i >= p.Entries.Count ? null : p.Entries[i];
            }
        }
        
        /// <summary>
        /// Each time the dialog is shown it reloads from the top; hiding it sends nothing.
        /// </summary>
        public override void OnVisibleChanged(bool oValue, bool nValue)
        {
            base.OnVisibleChanged(oValue, nValue);
            
            if (nValue && _typeComboBox != null)
            {
                _scrollBar.Value = 0;
                RequestLeaderboard(0);
            }
        }
    }

    /// <summary>
    /// One line of the leaderboard, used either as the fixed column header or as a data row that
    /// mirrors its Entry.
    /// </summary>
    public sealed class CardCollectionLeaderboardRow : DXControl
    {
        private CardCollectionLeaderboardEntry _Entry;
        private DXLabel _rankLabel;
        private DXLabel _nameLabel;
        private DXLabel _countLabel;
        private bool _Header;

        /// <summary>
        /// Only switching Header on applies the header style; switching it off leaves the header
        /// text and colours in place.
        /// </summary>
        public bool Header
        {
            get => _Header;
            set
            {
                if (_Header == value) return;
                _Header = value;
                if (_Header) ApplyHeaderStyle();
            }
        }

        /// <summary>
        /// Setting the same entry again does nothing; any other value, including null, redraws or
        /// hides the row.
        /// </summary>
        public CardCollectionLeaderboardEntry Entry
        {
            get => _Entry;
            set
            {
                if (_Entry == value) return;
                _Entry = value;
                UpdateDisplay();
            }
        }

        /// <summary>
        /// Three columns in a 460-pixel row: rank from x 5 to 55, name from 60 to 310, and count
        /// from 315 to 455.
        /// </summary>
        public CardCollectionLeaderboardRow()
        {
            Size = new Size(460, 20);
            Border = true;
            BorderColour = Color.Gray;

            _rankLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(5, 0),
                Size = new Size(50, 20),
                ForeColour = Color.White,
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter
            };

            _nameLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(60, 0),
                Size = new Size(250, 20),
                ForeColour = Color.White,
                DrawFormat = TextFormatFlags.VerticalCenter
            };

            _countLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(315, 0),
                Size = new Size(140, 20),
                ForeColour = Color.White,
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter
            };
        }

        /// <summary>
        /// Fixed heading texts and gold text; the count heading is later replaced through
        /// SetHeaderCountLabel according to the measure shown.
        /// </summary>
        private void ApplyHeaderStyle()
        {
            _rankLabel.Text = "Rank";
            _nameLabel.Text = "Character Name";
            _countLabel.Text = "Card Count";
            _rankLabel.ForeColour = Color.Gold;
            _nameLabel.ForeColour = Color.Gold;
            _countLabel.ForeColour = Color.Gold;
            BackColour = Color.FromArgb(0x64323232);
        }

        /// <summary>
        /// A header row stays visible whatever its Entry; a data row is hidden when it has no
        /// entry.
        /// </summary>
        private void UpdateDisplay()
        {
            if (Header)
            {
                Visible = true;
                return;
            }

            if (Entry == null)
            {
                Visible = false;
                return;
            }

            Visible = true;
            _rankLabel.Text = Entry.Rank.ToString();
            _nameLabel.Text = Entry.CharacterName;
            _countLabel.Text = Entry.Count.ToString();

            // The name colour is set in both branches because rows are reused across pages, and an
            // online player's green would otherwise carry over to the next entry.
            if (Entry.Online)
            {
                _nameLabel.ForeColour = Color.Lime;
            }
            else
            {
                _nameLabel.ForeColour = Color.White;
            }
        }

        /// <summary>
        /// Ignored on data rows, so only the header's count heading can be renamed this way.
        /// </summary>
        public void SetHeaderCountLabel(string text)
        {
            if (!Header) return;
            _countLabel.Text = text;
        }
    }
}

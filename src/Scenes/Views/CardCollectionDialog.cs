/*
 * Shows the player's Triple Triad card collection in a movable window, as a grid of cells five
 * wide and two tall, paged by a vertical scrollbar whose value is a card index rather than a row.
 * Each time the window becomes visible it enqueues a card-list request. UpdateCardCollection takes
 * a card list and rebuilds one CardCollectionCell per card, then calls UpdateCardDisplay, which
 * shows only the ten cells starting at the scrollbar value and re-places them into the visible
 * grid. Scrolling with the bar or the mouse wheel reruns UpdateCardDisplay. Clicking an owned card
 * passes its image index to the open TripleTriadBox, and the Leaderboard button opens a shared
 * leaderboard dialog and requests its first page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.Scenes;
using Client.UserModels;
using Library;
using Library.Network.ClientPackets;
using Library.Network.ServerPackets;

namespace Client.Scenes.Views
{
    public sealed class CardCollectionDialog : DXWindow
    {
        public override WindowType Type => WindowType.None;
        public override bool CustomSize => true;
        public override bool AutomaticVisiblity => false;

        private DXVScrollBar _scrollBar;
        private DXLabel _titleLabel;
        private DXButton _closeButton;
        private DXButton _leaderboardButton;
        private List<CardCollectionCell> _cardCells = new List<CardCollectionCell>();
        private const int CardsPerRow = 5;
        private const int VisibleRows = 2;
        /// <summary>
        /// Ten cells are on screen at once (5 × 2). This is both the scrollbar's visible span and
        /// the number of cells UpdateCardDisplay shows.
        /// </summary>
        private const int VisibleCards = CardsPerRow * VisibleRows;
        /// <summary>
        /// Cell size in pixels. With the 10-pixel spacing, each column step is 110 pixels and each
        /// row step is 150, so a row of five spans 550 pixels and two rows span 300.
        /// </summary>
        private const int CardCellWidth = 100;
        private const int CardCellHeight = 140;
        /// <summary>
        /// The pixel gap between cells and the margin from the client area's edge.
        /// </summary>
        private const int CardSpacing = 10;

        /// <summary>
        /// Row index of the scroll position, set in UpdateCardCollection as the scrollbar value
        /// divided by CardsPerRow; a value of 10 gives row 2.
        /// </summary>
        private int _scrollIndex = 0;

        public CardCollectionDialog()
        {
            TitleLabel.Text = "Card Collection";
            Size = new Size(600, 400);
            // Centres the 600x400 window in the game area; for example, a 1024x768 game gives a
            // location of (212, 184).
            Location = new Point((Config.GameSize.Width - Size.Width) / 2,
                                (Config.GameSize.Height - Size.Height) / 2);

            HasFooter = false;
            Movable = true;

            // Title
            _titleLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(ClientArea.X + CardSpacing, ClientArea.Y + CardSpacing),
                ForeColour = Color.Gold,
                Font = new Font(Config.FontName, 12F, FontStyle.Bold),
                Text = "Card Collection"
            };

            // Leaderboard button
            _leaderboardButton = new DXButton
            {
                Parent = this,
                Label = { Text = "Leaderboard" },
                Location = new Point(ClientArea.X + ClientArea.Width - 120, ClientArea.Y + CardSpacing),
                Size = new Size(CardCellWidth, 25)
            };
            // Creates the leaderboard dialog only on the first click and keeps it on
            // GameScene.Game so that later clicks reuse it. It is then shown and brought forward,
            // and the server is asked for the first page ranked by total cards.
            _leaderboardButton.MouseClick += (o, e) =>
            {
                if (GameScene.Game.CardCollectionLeaderboardBox == null)
                {
                    GameScene.Game.CardCollectionLeaderboardBox = new CardCollectionLeaderboardDialog();
                }
                GameScene.Game.CardCollectionLeaderboardBox.Visible = true;
                GameScene.Game.CardCollectionLeaderboardBox.BringToFront();
                
                // Request leaderboard data
                Envir.CEnvir.Enqueue(new CardCollectionLeaderboardRequest 
                { 
                    Type = CardCollectionLeaderboardType.TotalCards,
                    StartIndex = 0 
                });
            };

            // Scrollbar (adjusted for 2-row display)
            _scrollBar = new DXVScrollBar
            {
                Parent = this,
                Location = new Point(ClientArea.X + ClientArea.Width - 20, ClientArea.Y + 50),
                Size = new Size(16, ClientArea.Height - 70),
                VisibleSize = VisibleCards,
                MaxValue = 0,
                MinValue = 0,
                Change = CardsPerRow // Scroll 1 row at a time
            };
            // Any change of scroll position re-evaluates which cells are shown, treating the value
            // as the index of the first visible card.
            _scrollBar.ValueChanged += (o, e) =>
            {
                UpdateCardDisplay();
            };
            
            // Add mouse wheel scrolling
            MouseWheel += (o, e) =>
            {
                // Wheel events scroll only while the pointer is over the card area, from 50 pixels
                // below the client top to 30 pixels above its bottom. This keeps the header row
                // and the close-button row out.
                if (e.Location.Y >= ClientArea.Y + 50 && e.Location.Y < ClientArea.Bottom - 30)
                {
                    _scrollBar.DoMouseWheel(o, e);
                }
            };

            // Close button
            _closeButton = new DXButton
            {
                Parent = this,
                Label = { Text = "Close" },
                Location = new Point(ClientArea.X + ClientArea.Width - 80,
                                    ClientArea.Y + ClientArea.Height - 30),
                Size = new Size(70, 25)
            };
            // Closing only hides the window; the dialog and its cells stay alive for the next
            // opening.
            _closeButton.MouseClick += (o, e) => Visible = false;

            // The window starts hidden. Showing it later runs OnVisibleChanged, which asks for the
            // card list.
            Visible = false;
        }

        /// <summary>
        /// Rebuilds the grid from scratch. The old cells are disposed and the list is cleared
        /// before new cells are made, so repeated calls do not pile up controls or their wheel
        /// handlers. A null or empty list leaves no cells and a scroll range of zero.
        /// </summary>
        public void UpdateCardCollection(List<ClientTripleTriadCard> cards)
        {
            // Clear existing cells
            foreach (var cell in _cardCells)
                cell.Dispose();
            _cardCells.Clear();

            if (cards == null || cards.Count == 0)
            {
                _scrollBar.MaxValue = 0;
                return;
            }

            // Calculate starting position
            int startX = ClientArea.X + CardSpacing;
            // The grid starts 50 pixels below the client top, leaving room for the title and the
            // Leaderboard button. UpdateCardDisplay uses the same offset, and both must change
            // together.
            int startY = ClientArea.Y + 50;

            // Create all card cells (we'll show/hide them based on scroll)
            // For 2-row display: show 5 cards per row, 2 rows = 10 cards visible
            for (int i = 0; i < cards.Count; i++)
            {
                // This is the initial placement from the card's absolute position; for example,
                // card 7 lands at row 1, column 2, which is 220 pixels right and 150 pixels down.
                // Cells beyond the second row fall outside the window until UpdateCardDisplay
                // re-places or hides them.
                int row = i / CardsPerRow;
                int col = i % CardsPerRow;

                var cell = new CardCollectionCell
                {
                    Parent = this,
                    Location = new Point(startX + col * (CardCellWidth + CardSpacing),
                                        startY + row * (CardCellHeight + CardSpacing)),
                    Size = new Size(CardCellWidth, CardCellHeight),
                    Card = cards[i]
                };
                _cardCells.Add(cell);
            }

            // The range counts cards, not rows. With VisibleSize 10 and Change 5, one scroll step
            // moves a full row; 23 cards give a range of 23 with 10 in view.
            _scrollBar.MaxValue = cards.Count; // Scroll by individual cards
            _scrollBar.VisibleSize = VisibleCards;
            
            // Reset scroll to start if needed
            if (_scrollBar.Value + VisibleCards > cards.Count)
            {
                _scrollBar.Value = Math.Max(0, cards.Count - VisibleCards);
            }
            
            // Update scroll index based on scrollbar value
            _scrollIndex = _scrollBar.Value / CardsPerRow; // Convert card index to row index
            
            // Show scrollbar if we have more cards than visible
            _scrollBar.Visible = cards.Count > VisibleCards;

            // This runs after the scroll value has been settled, so the first visible card matches
            // the clamped position.
            UpdateCardDisplay();
            
            // Set mouse wheel handlers for all cards
            foreach (var cell in _cardCells)
            {
                // Card cells will pass mouse wheel events to the dialog
                cell.MouseWheel += (o, e) => _scrollBar.DoMouseWheel(o, e);
            }
        }

        /// <summary>
        /// Shows the cards from the scrollbar value up to ten after it, placing each one by its
        /// position within that window; every other cell is hidden. For example, with a value of 5,
        /// cards 5 to 14 are shown; card 5 goes to row 0, column 0, and card 12, at visible
        /// position 7, goes to row 1, column 2.
        /// </summary>
        private void UpdateCardDisplay()
        {
            // Update visibility and position of card cells based on scroll (2-row scrolling)
            int startX = ClientArea.X + CardSpacing;
            int startY = ClientArea.Y + 50;
            
            // Calculate start and end indices based on scrollbar value
            int startIndex = _scrollBar.Value;
            int endIndex = startIndex + VisibleCards;
            
            // Show/hide cards based on scroll
            for (int i = 0; i < _cardCells.Count; i++)
            {
                var cell = _cardCells[i];
                bool shouldBeVisible = i >= startIndex && i < endIndex;
                
                if (shouldBeVisible)
                {
                    int visiblePosition = i - startIndex;
                    int row = visiblePosition / CardsPerRow;
                    int col = visiblePosition % CardsPerRow;
                    
                    cell.Location = new Point(
                        startX + col * (CardCellWidth + CardSpacing),
                        startY + row * (CardCellHeight + CardSpacing)
                    );
                    cell.Visible = true;
                }
                else
                {
                    cell.Visible = false;
                }
            }
        }

        /// <summary>
        /// Only the change to visible sends a request; hiding the window does not. The card list is
        /// therefore fetched again on every opening.
        /// </summary>
        public override void OnVisibleChanged(bool oValue, bool nValue)
        {
            base.OnVisibleChanged(oValue, nValue);
            if (nValue)
            {
                // Request card list
                Envir.CEnvir.Enqueue(new TripleTriadRequestCardList());
            }
        }
    }

    /// <summary>
    /// A single collection cell showing the card image, the owned count, the name above the cell
    /// and the four side values. Assigning Card refreshes all of these, and clicking tries to add
    /// the card to the deck.
    /// </summary>
    public sealed class CardCollectionCell : DXControl
    {
        private ClientTripleTriadCard _card;
        private DXImageControl _cardImage;
        private DXLabel _quantityLabel;
        private DXLabel _nameLabel;
        private DXLabel _topLabel;
        private DXLabel _rightLabel;
        private DXLabel _bottomLabel;
        private DXLabel _leftLabel;

        /// <summary>
        /// Every assignment, null included, runs UpdateCard, so the cell always shows the current
        /// value.
        /// </summary>
        public ClientTripleTriadCard Card
        {
            get => _card;
            set
            {
                _card = value;
                UpdateCard();
            }
        }

        public CardCollectionCell()
        {
            Border = true;
            BorderColour = Color.Gray;
            BackColour = Color.FromArgb(30, 30, 30);
            MouseClick += OnCardClick;

            // Card image sized to fit the 100x140 cell
            _cardImage = new DXImageControl
            {
                Parent = this,
                Location = new Point(5, 5),
                Size = new Size(90, 120),
                LibraryFile = LibraryFile.GameInter,
                Index = 0,
                IsControl = false
            };

            // Placed at the bottom of the cell; OnSizeChanged keeps it there once the dialog sets
            // the 100x140 cell size.
            _quantityLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(5, Size.Height - 20),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 8F),
                Text = "x0",
                DrawFormat = TextFormatFlags.Bottom
            };

            // Sits at y = −15, just above the cell's top edge, as wide as a 100-pixel cell, with
            // centred text.
            _nameLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(0, -15),
                Size = new Size(100, 15),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 8F),
                Text = "",
                DrawFormat = TextFormatFlags.HorizontalCenter
            };

            // Attack value labels
            _topLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(45, 0),
                Size = new Size(20, 15),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 8F, FontStyle.Bold),
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                Outline = true,
                OutlineColour = Color.Black,
                IsControl = false,
                Visible = false
            };

            // The four side values sit at the midpoints of the cell's edges: top at (45, 0), right
            // at (90, 55), bottom at (45, 120) and left at (0, 55).
            _rightLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(90, 55),
                Size = new Size(20, 15),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 8F, FontStyle.Bold),
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                Outline = true,
                OutlineColour = Color.Black,
                IsControl = false,
                Visible = false
            };

            _bottomLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(45, 120),
                Size = new Size(20, 15),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 8F, FontStyle.Bold),
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                Outline = true,
                OutlineColour = Color.Black,
                IsControl = false,
                Visible = false
            };

            _leftLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(0, 55),
                Size = new Size(20, 15),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 8F, FontStyle.Bold),
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                Outline = true,
                OutlineColour = Color.Black,
                IsControl = false,
                Visible = false
            };
        }

        public override void OnSizeChanged(Size oValue, Size nValue)
        {
            base.OnSizeChanged(oValue, nValue);
            // The move is skipped while the label does not exist yet. Otherwise the label is kept
            // 20 pixels above the new bottom, so a 140-pixel cell puts it at y = 120.
            if (_quantityLabel != null) _quantityLabel.Location = new Point(5, nValue.Height - 20);
        }

        /// <summary>
        /// A null card blanks the cell: the image is hidden, the count is reset to x0, the name is
        /// cleared and all four values are hidden. Otherwise the image index and the name come from
        /// the card, the count is shown as, for example, x3, and the count's colour shows whether
        /// the card is owned.
        /// </summary>
        private void UpdateCard()
        {
            if (_card == null)
            {
                _cardImage.Visible = false;
                _quantityLabel.Text = "x0";
                _nameLabel.Text = "";
                if (_topLabel != null) _topLabel.Visible = false;
                if (_rightLabel != null) _rightLabel.Visible = false;
                if (_bottomLabel != null) _bottomLabel.Visible = false;
                if (_leftLabel != null) _leftLabel.Visible = false;
                return;
            }

            _cardImage.Index = _card.ImageIndex;
            _cardImage.Visible = true;
            _quantityLabel.Text = $"x{_card.Quantity}";
            _nameLabel.Text = _card.CardName;

            // Update attack values
            if (_topLabel != null)
            {
                _topLabel.Text = _card.TopValue.ToString();
                _topLabel.Visible = true;
            }
            if (_rightLabel != null)
            {
                _rightLabel.Text = _card.RightValue.ToString();
                _rightLabel.Visible = true;
            }
            if (_bottomLabel != null)
            {
                _bottomLabel.Text = _card.BottomValue.ToString();
                _bottomLabel.Visible = true;
            }
            if (_leftLabel != null)
            {
                _leftLabel.Text = _card.LeftValue.ToString();
                _leftLabel.Visible = true;
            }

            // Highlight if collected
            if (_card.Quantity > 0)
            {
                _quantityLabel.ForeColour = Color.Lime;
            }
            else
            {
                _quantityLabel.ForeColour = Color.Gray;
            }
        }

        private void OnCardClick(object sender, MouseEventArgs e)
        {
            // Empty cells and cards with a quantity of zero or less ignore clicks, so only owned
            // cards can be added to a deck.
            if (_card == null || _card.Quantity <= 0) return;

            // Add card to current deck if TripleTriadDialog is open
            if (GameScene.Game?.TripleTriadBox != null)
            {
                // The card is identified by its ImageIndex. Nothing happens unless a game scene
                // and a TripleTriadBox both exist.
                GameScene.Game.TripleTriadBox.AddCardToDeck(_card.ImageIndex);
            }
        }
    }
}

/*
 * Defines three card controls for the Triple Triad view: deck slots, cells on the 3x3 board, and
 * cards in the hand. Each one shows a card by using its card index directly as the image index in
 * the GameInter library. Each also draws the card's top, right, bottom and left values as outlined
 * labels placed around the image. SetCard, or the CardIndex setter on hand cards, sets the
 * picture, while SetCardInfo fills in the four values separately from a ClientTripleTriadCard.
 * Deck slots report removals to a parent TripleTriadDialog, and board cells colour their border by
 * the owning player.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Client.Controls;
using Client.Envir;
using Client.Scenes;
using Library;
using Library.Network.ClientPackets;
using Library.Network.ServerPackets;

namespace Client.Scenes.Views
{
    // Individual card slot in deck (clickable to remove)
    public sealed class TripleTriadDeckCard : DXControl
    {
        /// <summary>
        /// The image and all four labels are created up front, hidden, so the other methods can use
        /// them without creating anything.
        /// </summary>
        private DXImageControl _cardImage;
        private DXButton _removeButton;
        private DXLabel _topLabel;
        private DXLabel _rightLabel;
        private DXLabel _bottomLabel;
        private DXLabel _leftLabel;

        /// <summary>
        /// The slot's position in the deck; it is handed back to the dialog when this slot's card
        /// is removed.
        /// </summary>
        public int SlotIndex { get; set; }
        public bool HasCard { get; private set; }
        /// <summary>
        /// Keeps its last value after ClearCard; HasCard is what tells whether the slot is filled.
        /// </summary>
        public int CardIndex { get; private set; }

        public TripleTriadDeckCard()
        {
            Border = true;
            BorderColour = Color.Gray;
            BackColour = Color.FromArgb(30, 30, 30);

            _cardImage = new DXImageControl
            {
                Parent = this,
                Location = new Point(5, 5),
                Size = new Size(60, 90),
                LibraryFile = LibraryFile.GameInter,
                Index = 0,
                IsControl = false,
                Visible = false
            };

            // The remove button sits in the top-right corner (OnSizeChanged keeps it there once the
            // dialog sets the slot's size); it is only shown while the slot holds a card.
            _removeButton = new DXButton
            {
                Parent = this,
                Label = { Text = "X" },
                Location = new Point(Size.Width - 20, 0),
                Size = new Size(20, 20)
            };
            // Ignores clicks on an empty slot. Otherwise the slot clears itself first and then
            // reports its SlotIndex, but only when its direct parent is a TripleTriadDialog; any
            // other parent gets no notice.
            _removeButton.MouseClick += (o, e) =>
            {
                if (HasCard)
                {
                    ClearCard();
                    if (Parent is TripleTriadDialog dialog)
                        dialog.RemoveCardFromDeck(SlotIndex);
                }
            };
            _removeButton.Visible = false;

            // Attack value labels
            _topLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(30, 0),
                Size = new Size(25, 18),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 11F, FontStyle.Bold),
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                Outline = true,
                OutlineColour = Color.Black,
                IsControl = false,
                Visible = false
            };

            _rightLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(50, 40),
                Size = new Size(25, 18),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 11F, FontStyle.Bold),
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                Outline = true,
                OutlineColour = Color.Black,
                IsControl = false,
                Visible = false
            };

            _bottomLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(30, 80),
                Size = new Size(25, 18),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 11F, FontStyle.Bold),
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                Outline = true,
                OutlineColour = Color.Black,
                IsControl = false,
                Visible = false
            };

            _leftLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(0, 40),
                Size = new Size(25, 18),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 11F, FontStyle.Bold),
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
            // Keeps the 20x20 remove button in the top-right corner; for example, a slot 70 pixels
            // wide puts it at x = 50. The null check skips this while the button does not exist
            // yet.
            if (_removeButton != null) _removeButton.Location = new Point(nValue.Width - 20, 0);
        }

        /// <summary>
        /// Marks the slot as filled and shows the image and the remove button with a gold border.
        /// The side values are not touched and keep whatever they last showed until SetCardInfo
        /// runs.
        /// </summary>
        public void SetCard(int cardIndex)
        {
            HasCard = true;
            CardIndex = cardIndex;
            _cardImage.Index = cardIndex;
            _cardImage.Visible = true;
            _removeButton.Visible = true;
            BorderColour = Color.Gold;
        }

        public void SetCardInfo(ClientTripleTriadCard cardInfo)
        {
            // A null card changes nothing, leaving any previous values on screen.
            if (cardInfo == null) return;

            _topLabel.Text = cardInfo.TopValue.ToString();
            _topLabel.Visible = true;
            _rightLabel.Text = cardInfo.RightValue.ToString();
            _rightLabel.Visible = true;
            _bottomLabel.Text = cardInfo.BottomValue.ToString();
            _bottomLabel.Visible = true;
            _leftLabel.Text = cardInfo.LeftValue.ToString();
            _leftLabel.Visible = true;
        }

        /// <summary>
        /// Hides the image, the remove button and all four values, and sets the border back to
        /// gray. CardIndex is left unchanged.
        /// </summary>
        public void ClearCard()
        {
            HasCard = false;
            _cardImage.Visible = false;
            _removeButton.Visible = false;
            if (_topLabel != null) _topLabel.Visible = false;
            if (_rightLabel != null) _rightLabel.Visible = false;
            if (_bottomLabel != null) _bottomLabel.Visible = false;
            if (_leftLabel != null) _leftLabel.Visible = false;
            BorderColour = Color.Gray;
        }
    }

    // Individual cell in 3x3 game grid
    public sealed class TripleTriadGridCell : DXControl
    {
        private DXImageControl _cardImage;
        private DXLabel _topLabel;
        private DXLabel _rightLabel;
        private DXLabel _bottomLabel;
        private DXLabel _leftLabel;

        /// <summary>
        /// The cell's column and row on the 3x3 board; this class only stores them.
        /// </summary>
        public int GridX { get; set; }
        public int GridY { get; set; }
        public bool HasCard { get; private set; }
        public int CardIndex { get; private set; }
        public bool IsPlayer1Card { get; private set; }

        public TripleTriadGridCell()
        {
            Border = true;
            BorderColour = Color.Gray;
            BackColour = Color.FromArgb(50, 50, 50);
        }

        /// <summary>
        /// The first call creates a 90x90 image that starts visible. Later calls reuse it and show
        /// it again after ClearCard hid it. The border is blue for player 1's cards and red
        /// otherwise.
        /// </summary>
        public void SetCard(int cardIndex, bool isPlayer1Card)
        {
            HasCard = true;
            CardIndex = cardIndex;
            IsPlayer1Card = isPlayer1Card;
            
            if (_cardImage == null)
            {
                _cardImage = new DXImageControl
                {
                    Parent = this,
                    Location = new Point(5, 5),
                    Size = new Size(90, 90),
                    LibraryFile = LibraryFile.GameInter,
                    Index = cardIndex,
                    IsControl = false
                };
            }
            else
            {
                _cardImage.Index = cardIndex;
                _cardImage.Visible = true;
            }
            
            // Set border color based on player: Player 1 = Blue, Player 2 = Red
            BorderColour = isPlayer1Card ? Color.Blue : Color.Red;
        }

        /// <summary>
        /// A null card is ignored. The first call creates all four labels together, so checking
        /// _topLabel alone shows whether the others exist. Each call then writes and shows all four
        /// values.
        /// </summary>
        public void SetCardInfo(ClientTripleTriadCard cardInfo)
        {
            if (cardInfo == null) return;

            // Create attack value labels if they don't exist
            if (_topLabel == null)
            {
                _topLabel = new DXLabel
                {
                    Parent = this,
                    Location = new Point(40, 0),
                    Size = new Size(25, 18),
                    ForeColour = Color.White,
                    Font = new Font(Config.FontName, 11F, FontStyle.Bold),
                    DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                    Outline = true,
                    OutlineColour = Color.Black,
                    IsControl = false
                };

                _rightLabel = new DXLabel
                {
                    Parent = this,
                    Location = new Point(75, 40),
                    Size = new Size(25, 18),
                    ForeColour = Color.White,
                    Font = new Font(Config.FontName, 11F, FontStyle.Bold),
                    DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                    Outline = true,
                    OutlineColour = Color.Black,
                    IsControl = false
                };

                _bottomLabel = new DXLabel
                {
                    Parent = this,
                    Location = new Point(40, 75),
                    Size = new Size(25, 18),
                    ForeColour = Color.White,
                    Font = new Font(Config.FontName, 11F, FontStyle.Bold),
                    DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                    Outline = true,
                    OutlineColour = Color.Black,
                    IsControl = false
                };

                _leftLabel = new DXLabel
                {
                    Parent = this,
                    Location = new Point(0, 40),
                    Size = new Size(25, 18),
                    ForeColour = Color.White,
                    Font = new Font(Config.FontName, 11F, FontStyle.Bold),
                    DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                    Outline = true,
                    OutlineColour = Color.Black,
                    IsControl = false
                };
            }

            _topLabel.Text = cardInfo.TopValue.ToString();
            _topLabel.Visible = true;
            _rightLabel.Text = cardInfo.RightValue.ToString();
            _rightLabel.Visible = true;
            _bottomLabel.Text = cardInfo.BottomValue.ToString();
            _bottomLabel.Visible = true;
            _leftLabel.Text = cardInfo.LeftValue.ToString();
            _leftLabel.Visible = true;
        }

        /// <summary>
        /// Each control is null-checked because a cell that never received a card or card values
        /// has none. CardIndex and IsPlayer1Card keep their last values; only HasCard and the
        /// border reset.
        /// </summary>
        public void ClearCard()
        {
            HasCard = false;
            if (_cardImage != null)
                _cardImage.Visible = false;
            if (_topLabel != null) _topLabel.Visible = false;
            if (_rightLabel != null) _rightLabel.Visible = false;
            if (_bottomLabel != null) _bottomLabel.Visible = false;
            if (_leftLabel != null) _leftLabel.Visible = false;
            BorderColour = Color.Gray;
        }
    }

    // Individual card in hand (for hand display) - card image cell
    public sealed class TripleTriadHandCard : DXControl
    {
        /// <summary>
        /// Backing field for Selected; the setter also recolours the border.
        /// </summary>
        private bool _selected;
        private DXImageControl _cardImage;
        private DXLabel _topLabel;
        private DXLabel _rightLabel;
        private DXLabel _bottomLabel;
        private DXLabel _leftLabel;
        /// <summary>
        /// Backing field for CardIndex, which also drives the image's index and visibility.
        /// </summary>
        private int _cardIndex; // Track current card index

        /// <summary>
        /// The card's position in the hand; this class only stores it.
        /// </summary>
        public int HandIndex { get; set; }
        public bool Selected
        {
            get => _selected;
            set
            {
                _selected = value;
                // A selected card gets a gold border and an unselected one a gray border, with no
                // other change of state.
                BorderColour = value ? Color.Gold : Color.Gray;
            }
        }

        /// <summary>
        /// A negative index hides the image, so −1 empties the position; any value of 0 or above
        /// shows the image at that index. The value is stored either way.
        /// </summary>
        public int CardIndex
        {
            get => _cardIndex;
            set
            {
                _cardIndex = value;
                if (_cardImage != null)
                {
                    _cardImage.Index = value;
                    _cardImage.Visible = value >= 0;
                }
            }
        }

        /// <summary>
        /// Unlike a board cell, a hand card creates its image and labels right away, all hidden.
        /// The image stays hidden until CardIndex is set to 0 or above.
        /// </summary>
        public TripleTriadHandCard()
        {
            Border = true;
            BorderColour = Color.Gray;
            BackColour = Color.FromArgb(30, 30, 30);

            // Create card image control
            _cardImage = new DXImageControl
            {
                Parent = this,
                Location = new Point(5, 5),
                Size = new Size(60, 90),
                LibraryFile = LibraryFile.GameInter,
                Index = 0,
                IsControl = false,
                Visible = false
            };

            // Create attack value labels
            _topLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(35, 0),
                Size = new Size(25, 18),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 11F, FontStyle.Bold),
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                Outline = true,
                OutlineColour = Color.Black,
                IsControl = false,
                Visible = false
            };

            _rightLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(55, 45),
                Size = new Size(25, 18),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 11F, FontStyle.Bold),
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                Outline = true,
                OutlineColour = Color.Black,
                IsControl = false,
                Visible = false
            };

            _bottomLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(35, 75),
                Size = new Size(25, 18),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 11F, FontStyle.Bold),
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                Outline = true,
                OutlineColour = Color.Black,
                IsControl = false,
                Visible = false
            };

            _leftLabel = new DXLabel
            {
                Parent = this,
                Location = new Point(0, 45),
                Size = new Size(25, 18),
                ForeColour = Color.White,
                Font = new Font(Config.FontName, 11F, FontStyle.Bold),
                DrawFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter,
                Outline = true,
                OutlineColour = Color.Black,
                IsControl = false,
                Visible = false
            };
        }

        /// <summary>
        /// A null card is ignored. Otherwise all four values are written and shown only when every
        /// label exists.
        /// </summary>
        public void SetCardInfo(ClientTripleTriadCard cardInfo)
        {
            if (cardInfo == null) return;

            if (_topLabel != null && _rightLabel != null && _bottomLabel != null && _leftLabel != null)
            {
                _topLabel.Text = cardInfo.TopValue.ToString();
                _topLabel.Visible = true;

                _rightLabel.Text = cardInfo.RightValue.ToString();
                _rightLabel.Visible = true;

                _bottomLabel.Text = cardInfo.BottomValue.ToString();
                _bottomLabel.Visible = true;

                _leftLabel.Text = cardInfo.LeftValue.ToString();
                _leftLabel.Visible = true;
            }
        }
    }
}

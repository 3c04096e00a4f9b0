/*
 * Runs the client side of a two-player Triple Triad card game window. The window holds a five-slot
 * deck editor, a 3×3 board, the player's hand, invite controls and an elapsed-time clock. Player
 * actions only enqueue packets through CEnvir. The board, hand, scores and turn text change when
 * the public update methods are called with server data, chiefly UpdateGameState, UpdateDeck,
 * UpdateCardInfo and OnGameEnd. All of them share the numeric _gameState: 0 waiting, 1 Player 1's
 * turn, 2 Player 2's turn, 3 ended. That state gates clicks, button visibility, the clock and the
 * music, while card details come from a cache filled by UpdateCardInfo and searched through
 * fallback lookups whenever a slot, hand card or cell is drawn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Client.Controls;
using Client.Models;
using Library;
using Library.Network.ClientPackets;
using Library.Network.ServerPackets;
using Client.UserModels;
using Client.Envir;

namespace Client.Scenes.Views
{
    /// <summary>
    /// The constructor builds the whole layout at fixed pixel offsets from ClientArea. Afterwards
    /// only the hand cards are created and removed, which UpdateHand does on every state update.
    /// </summary>
    public sealed class TripleTriadDialog : DXWindow
    {
        public override WindowType Type => WindowType.TripleTriad;
        public override bool CustomSize => true;
        /// <summary>
        /// This dialog sets Visible itself: it opens in UpdateGameState once a game is under way
        /// and hides from the Close button or from the timer armed in OnGameEnd.
        /// </summary>
        public override bool AutomaticVisiblity => false;
        
        private DXLabel _player1Label;
        private DXLabel _player2Label;
        private DXLabel _scoreLabel;
        private DXLabel _turnLabel;
        private DXLabel _deckLabel;
        private DXLabel _timerLabel;
        /// <summary>
        /// Indexed [column, row]: the first index is GridX, the horizontal position, matching the
        /// constructor's x/y loops and the GridX/GridY carried by placed cards in the state packet.
        /// </summary>
        private TripleTriadGridCell[,] _gridCells = new TripleTriadGridCell[3, 3];
        private List<TripleTriadHandCard> _handCards = new List<TripleTriadHandCard>();
        private List<TripleTriadDeckCard> _deckCards = new List<TripleTriadDeckCard>();
        /// <summary>
        /// Position in _handCards of the selected hand card, or -1 for none. It is a hand slot, not
        /// a card id, and OnGridCellClick sends it as the placed card; every state update clears it
        /// because the hand is rebuilt.
        /// </summary>
        private int _selectedCardIndex = -1;
        private DXButton _closeButton;
        private DXButton _giveUpButton;
        private DXButton _inviteButton;
        private DXButton _toggleInvitesButton;
        private DXTextBox _invitePlayerTextBox;
        /// <summary>
        /// Decided anew on every UpdateGameState by comparing the user's name with Player1Name. It
        /// picks which hand is shown and which turn state counts as ours.
        /// </summary>
        private bool _isPlayer1 = false;
        /// <summary>
        /// 0 waiting for players, 1 Player 1 to move, 2 Player 2 to move, 3 ended; the value is
        /// taken straight from the packet's GameState.
        /// </summary>
        private byte _gameState = 0;
        private bool _invitesEnabled = true; // Track invite toggle state
        /// <summary>
        /// Card indices of the saved deck in slot order, at most five entries; deck slot i shows
        /// entry i.
        /// </summary>
        private List<int> _selectedDeck = new List<int>();
        /// <summary>
        /// Each card is keyed by both its CardIndex and its ImageIndex, so the two key spaces share
        /// one dictionary. When one card's ImageIndex equals another card's CardIndex, whichever
        /// was stored later owns that key.
        /// </summary>
        private Dictionary<int, ClientTripleTriadCard> _cardInfoCache = new Dictionary<int, ClientTripleTriadCard>();
        /// <summary>
        /// MinValue means no game clock has been started; it is set when a game first becomes
        /// active and cleared by ResetGame.
        /// </summary>
        private DateTime _gameStartTime = DateTime.MinValue;
        private System.Windows.Forms.Timer _gameTimer;
        /// <summary>
        /// Guards Play and Stop so the music starts once per game and is stopped only when it was
        /// started.
        /// </summary>
        private bool _musicPlaying = false;

        public TripleTriadDialog()
        {
            TitleLabel.Text = "Triple Triad";
            Size = new Size(600, 650);
            Location = new Point((Config.GameSize.Width - Size.Width) / 2, (Config.GameSize.Height - Size.Height) / 2);
            HasFooter = false;

            _deckLabel = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 20, ClientArea.Y + 10), ForeColour = Color.Gold, Font = new Font(Config.FontName, 9F, FontStyle.Bold), Text = "Deck (0/5):" };

            // Five deck slots sit side by side at 75-pixel steps: slot 4 starts at ClientArea.X +
            // 100 + 4 × 75 = ClientArea.X + 400.
            int deckStartX = ClientArea.X + 100;
            int deckY = ClientArea.Y + 10;
            int deckSlotWidth = 70;
            int deckSlotHeight = 100;
            int deckSpacing = 5;
            for (int i = 0; i < 5; i++)
            {
                var deckCard = new TripleTriadDeckCard { Parent = this, Location = new Point(deckStartX + i * (deckSlotWidth + deckSpacing), deckY), Size = new Size(deckSlotWidth, deckSlotHeight), SlotIndex = i };
                // The lambda captures this iteration's own deckCard, so each slot passes itself to
                // the handler.
                deckCard.MouseClick += (o, e) => OnDeckCardClick(deckCard);
                _deckCards.Add(deckCard);
            }

            // Cells are 100 pixels with a 5-pixel gap, so cell (2, 1) sits at ClientArea.X + 230
            // and ClientArea.Y + 130 + 105 = ClientArea.Y + 235.
            int gridStartX = ClientArea.X + 20;
            int gridStartY = ClientArea.Y + 130;
            int cellSize = 100;
            int cellSpacing = 5;
            
            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    var cell = new TripleTriadGridCell
                    {
                        Parent = this,
                        Location = new Point(gridStartX + x * (cellSize + cellSpacing), gridStartY + y * (cellSize + cellSpacing)),
                        Size = new Size(cellSize, cellSize),
                        GridX = x,
                        GridY = y
                    };
                    // Each cell's handler captures that cell, whose GridX and GridY become the
                    // placement coordinates.
                    cell.MouseClick += (o, e) => OnGridCellClick(cell);
                    _gridCells[x, y] = cell;
                }
            }

            _player1Label = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 20, ClientArea.Y + 130), ForeColour = Color.White, Font = new Font(Config.FontName, 10F, FontStyle.Bold), Text = "You" };
            _player2Label = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 200, ClientArea.Y + 130), ForeColour = Color.White, Font = new Font(Config.FontName, 10F, FontStyle.Bold), Text = "Opponent" };
            _scoreLabel = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 380, ClientArea.Y + 130), ForeColour = Color.Gold, Font = new Font(Config.FontName, 10F, FontStyle.Bold), Text = "Score: 0 - 0" };
            _turnLabel = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 20, ClientArea.Y + 500), ForeColour = Color.Yellow, Font = new Font(Config.FontName, 10F, FontStyle.Bold), Text = "Waiting..." };

            // Timer label (under score, top right)
            _timerLabel = new DXLabel { Parent = this, Location = new Point(ClientArea.X + 450, ClientArea.Y + 160), ForeColour = Color.Cyan, Font = new Font(Config.FontName, 10F, FontStyle.Bold), Text = "Time: 00:00" };
            
            // The invite text box, invite button and toggle are stacked down the right side at 25-
            // and 30-pixel steps. The Give Up button shares the invite button's row further left
            // and starts hidden.
            int buttonY = ClientArea.Y + 190;
            _invitePlayerTextBox = new DXTextBox { Parent = this, Location = new Point(ClientArea.X + 450, buttonY), Size = new Size(120, 20), Border = true, BorderColour = Color.Gray, Visible = true, IsControl = true, Enabled = true };
            _invitePlayerTextBox.TextBox.TextChanged += (o, e) => { };
            int inviteButtonY = buttonY + 25;
            _inviteButton = new DXButton { Parent = this, Label = { Text = "Invite Player" }, Location = new Point(ClientArea.X + 450, inviteButtonY), Size = new Size(90, 25), Visible = true, IsControl = true, Enabled = true };
            _inviteButton.MouseClick += (o, e) => OnInvitePlayerClick();

            int toggleButtonY = inviteButtonY + 30;
            _toggleInvitesButton = new DXButton { Parent = this, Label = { Text = "Invites: ON" }, Location = new Point(ClientArea.X + 450, toggleButtonY), Size = new Size(90, 25), Visible = true, IsControl = true, Enabled = true };
            _toggleInvitesButton.MouseClick += (o, e) => OnToggleInvitesClick();

            _giveUpButton = new DXButton { Parent = this, Label = { Text = "Give Up" }, Location = new Point(ClientArea.X + 350, inviteButtonY), Size = new Size(70, 25), Visible = false };
            _giveUpButton.MouseClick += (o, e) => OnGiveUpClick();

            // Close only hides the window; no state is reset and no packet is sent, so reopening
            // shows the same game.
            int closeButtonY = Size.Height - 50;
            _closeButton = new DXButton { Parent = this, Label = { Text = "Close" }, Location = new Point(Size.Width - 90, closeButtonY), Size = new Size(70, 25), Visible = true };
            _closeButton.MouseClick += (o, e) => Visible = false;

            // Initialize game timer (updates every second)
            _gameTimer = new System.Windows.Forms.Timer();
            _gameTimer.Interval = 1000; // 1 second
            // Ticks arrive on the thread running the message loop; each one redraws the elapsed
            // time while a game is active.
            _gameTimer.Tick += (o, e) => UpdateTimer();

            _gameState = 0; // Initialize game state to Waiting for Players
            Visible = false;
        }

        public override void OnVisibleChanged(bool oValue, bool nValue)
        {
            base.OnVisibleChanged(oValue, nValue);
            
            // Each time the window is shown it asks the server for the saved deck and the card
            // list. It then syncs the controls to the current _gameState, so reopening mid-game
            // hides the invite controls and shows Give Up.
            if (nValue)
            {
                CEnvir.Enqueue(new TripleTriadRequestDeck());
                // Request card list to get up-to-date images
                CEnvir.Enqueue(new TripleTriadRequestCardList());
                
                // Ensure buttons are visible and positioned correctly when dialog is shown
                if (_inviteButton != null && _invitePlayerTextBox != null && _giveUpButton != null && _toggleInvitesButton != null)
                {
                    bool isWaiting = _gameState == 0;
                    _inviteButton.Visible = isWaiting;
                    _invitePlayerTextBox.Visible = isWaiting;
                    _toggleInvitesButton.Visible = isWaiting;
                    // In state 3 isWaiting is false and the turn test fails, so all four controls
                    // end up hidden here.
                    _giveUpButton.Visible = !isWaiting && (_gameState == 1 || _gameState == 2);
                    
                    // Ensure buttons are on top (bring to front)
                    if (isWaiting)
                    {
                        _inviteButton.BringToFront();
                        _invitePlayerTextBox.BringToFront();
                        _toggleInvitesButton.BringToFront();
                    }
                }
                
                // Update button visibility and toggle text
                UpdateButtonVisibility();
                UpdateToggleInvitesButton();
            }
        }

        /// <summary>
        /// Shows the invite box, invite button and toggle only while waiting (state 0) and Give Up
        /// only during a turn (1 or 2). All four are hidden after a game ends; nothing happens
        /// unless all four controls exist.
        /// </summary>
        private void UpdateButtonVisibility()
        {
            if (_inviteButton != null && _invitePlayerTextBox != null && _giveUpButton != null && _toggleInvitesButton != null)
            {
                bool isWaiting = _gameState == 0;
                _inviteButton.Visible = isWaiting;
                _invitePlayerTextBox.Visible = isWaiting;
                _toggleInvitesButton.Visible = isWaiting;
                _giveUpButton.Visible = !isWaiting && (_gameState == 1 || _gameState == 2);
                
                // Ensure buttons are on top (bring to front)
                if (isWaiting)
                {
                    _inviteButton.BringToFront();
                    _invitePlayerTextBox.BringToFront();
                    _toggleInvitesButton.BringToFront();
                }
            }
        }

        /// <summary>
        /// Shows the time since _gameStartTime. In states 0 and 3 the label is left as other code
        /// set it, so a final time written at game end is not overwritten by a late tick.
        /// </summary>
        private void UpdateTimer()
        {
            if (_gameState == 0 || _gameState == 3)
            {
                // Waiting or Ended - nothing to update
                return;
            }
            
            TimeSpan elapsed = DateTime.Now - _gameStartTime;
            // Whole minutes come from TotalMinutes and seconds from the Seconds component: 75
            // seconds gives 01:15, and past 99 minutes the minute field grows to three digits.
            int minutes = (int)elapsed.TotalMinutes;
            int seconds = elapsed.Seconds;
            _timerLabel.Text = $"Time: {minutes:D2}:{seconds:D2}";
        }

        /// <summary>
        /// Ends the game locally. It stops the clock and music and clears the board through
        /// ResetGame, then writes the final time and the result over the cleared labels and arms a
        /// one-shot close timer.
        /// </summary>
        public void OnGameEnd(TripleTriadGameResult result, string message)
        {
            // Stop timer when game ends
            if (_gameTimer != null && _gameTimer.Enabled)
            {
                _gameTimer.Stop();
            }
            
            // Stop music when game ends
            if (_musicPlaying)
            {
                DXSoundManager.Stop(SoundIndex.Armoury);
                _musicPlaying = false;
            }
            
            _giveUpButton.Visible = false; // Hide give up button when game ends
            _inviteButton.Visible = true; // Show invite player button when game ends
            _invitePlayerTextBox.Visible = true; // Show text box when game ends
            // State 3 is set only briefly, because ResetGame below sets it back to 0, and 0 is the
            // value the close timer checks.
            _gameState = 3; // GameEnded
            
            // The reset clears _gameStartTime to MinValue, so the start time is kept for the final
            // time shown below.
            DateTime gameStartTime = _gameStartTime;
            ResetGame();
            
            // Show final time
            if (gameStartTime != DateTime.MinValue)
            {
                TimeSpan elapsed = DateTime.Now - gameStartTime;
                int minutes = (int)elapsed.TotalMinutes;
                int seconds = elapsed.Seconds;
                _timerLabel.Text = $"Final Time: {minutes:D2}:{seconds:D2}";
                // ResetGame has just hidden the timer label, so it is made visible again to show
                // the final time.
                _timerLabel.Visible = true;
            }
            
            Color resultColor = Color.White;
            // Any result outside the three cases leaves the text that ResetGame cleared and paints
            // it white.
            switch (result)
            {
                case TripleTriadGameResult.Win:
                    resultColor = Color.Lime;
                    _turnLabel.Text = "You Win!";
                    break;
                case TripleTriadGameResult.Lose:
                    resultColor = Color.Red;
                    _turnLabel.Text = "You Lose!";
                    break;
                case TripleTriadGameResult.Draw:
                    resultColor = Color.Yellow;
                    _turnLabel.Text = "Draw!";
                    break;
            }
            _turnLabel.ForeColour = resultColor;

            // Close and reset the dialog after 5 seconds
            System.Windows.Forms.Timer closeTimer = new System.Windows.Forms.Timer { Interval = 5000 };
            // This is a one-shot timer that stops and disposes itself on its first tick. After 5
            // seconds it hides the window and resets again, wiping whatever result text was shown,
            // unless a new game has started by then.
            closeTimer.Tick += (o, e) =>
            {
                closeTimer.Stop();
                closeTimer.Dispose();
                if (_gameState != 0) return;
                Visible = false;
                ResetGame();
            };
            closeTimer.Start();
            
        }
        
        /// <summary>
        /// Returns the dialog to waiting: state 0, no hand, empty board, default labels, hidden
        /// timer and a visible deck. _selectedDeck and the card cache are kept, so the deck slots
        /// still show the saved cards.
        /// </summary>
        private void ResetGame()
        {
            _gameState = 0;
            _isPlayer1 = false;
            _selectedCardIndex = -1;
            _gameStartTime = DateTime.MinValue; // Reset timer
            
            // Hand cards are disposed, not just hidden, because UpdateHand creates fresh controls
            // for each new hand.
            foreach (var c in _handCards) c.Dispose();
            _handCards.Clear();
            for (int x = 0; x < 3; x++) for (int y = 0; y < 3; y++) _gridCells[x, y].ClearCard();
            _player1Label.Text = "Player 1";
            _player2Label.Text = "Player 2";
            _scoreLabel.Text = "Score: 0 - 0";
            _inviteButton.Visible = true; // Show invite button when waiting
            _invitePlayerTextBox.Visible = true; // Show text box when waiting
            _giveUpButton.Visible = false; // Hide give up button when waiting
            _turnLabel.Text = "";
            _turnLabel.ForeColour = Color.White;
            _timerLabel.Text = "Time: 00:00";
            _timerLabel.Visible = false; // Hide timer when waiting
            
            // Ensure music stops if it's still playing
            if (_musicPlaying)
            {
                DXSoundManager.Stop(SoundIndex.Armoury);
                _musicPlaying = false;
            }
            
            // Show deck when reset
            _deckLabel.Visible = true;
            foreach (var deckCard in _deckCards)
            {
                deckCard.Visible = true;
            }
        }

        /// <summary>
        /// Only the game timer is stopped and disposed here; each close timer from OnGameEnd
        /// disposes itself on its first tick.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _gameTimer?.Stop();
                _gameTimer?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Merges card data into the cache, then refreshes every filled deck slot, every hand card
        /// and every occupied cell. Each control is looked up by direct key, then by a card whose
        /// ImageIndex matches, then by one whose CardIndex matches, and the first hit wins.
        /// </summary>
        public void UpdateCardInfo(List<ClientTripleTriadCard> cards)
        {
            // Add/update cards in cache - support both CardIndex and ImageIndex lookups
            foreach (var card in cards)
            {
                // Cards later in the list overwrite earlier ones that share a key.
                _cardInfoCache[card.CardIndex] = card;
                // Also cache by ImageIndex for direct image lookups
                if (card.ImageIndex != card.CardIndex)
                {
                    _cardInfoCache[card.ImageIndex] = card;
                }
                else
                {
                    _cardInfoCache[card.ImageIndex] = card;
                }
            }
            
            // Also update existing cards in deck, hand, and grid if their info is now available
            foreach (var deckCard in _deckCards)
            {
                if (deckCard.HasCard)
                {
                    ClientTripleTriadCard info = null;
                    if (!_cardInfoCache.TryGetValue(deckCard.CardIndex, out info))
                    {
                        info = _cardInfoCache.Values.FirstOrDefault(c => c.ImageIndex == deckCard.CardIndex);
                    }
                    if (info == null)
                    {
                        info = _cardInfoCache.Values.FirstOrDefault(c => c.CardIndex == deckCard.CardIndex);
                    }
                    if (info != null)
                    {
                        deckCard.SetCardInfo(info);
                    }
                }
            }
            
            // Hand cards need no HasCard check because UpdateHand gives every hand control a
            // CardIndex when it creates it.
            foreach (var handCard in _handCards)
            {
                ClientTripleTriadCard info = null;
                if (!_cardInfoCache.TryGetValue(handCard.CardIndex, out info))
                {
                    info = _cardInfoCache.Values.FirstOrDefault(c => c.ImageIndex == handCard.CardIndex);
                }
                if (info == null)
                {
                    info = _cardInfoCache.Values.FirstOrDefault(c => c.CardIndex == handCard.CardIndex);
                }
                if (info != null)
                {
                    handCard.SetCardInfo(info);
                }
            }
            
            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    var cell = _gridCells[x, y];
                    if (cell.HasCard)
                    {
                        ClientTripleTriadCard info = null;
                        if (!_cardInfoCache.TryGetValue(cell.CardIndex, out info))
                        {
                            info = _cardInfoCache.Values.FirstOrDefault(c => c.ImageIndex == cell.CardIndex);
                        }
                        if (info == null)
                        {
                            info = _cardInfoCache.Values.FirstOrDefault(c => c.CardIndex == cell.CardIndex);
                        }
                        if (info != null)
                        {
                            cell.SetCardInfo(info);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies a full state snapshot: board, hand, scores, turn text, button visibility, and
        /// starting or stopping the clock and music. Every call rebuilds the board and hand from
        /// the packet alone, so each packet fully replaces what the previous one drew.
        /// </summary>
        public void UpdateGameState(TripleTriadGameState packet)
        {
            _gameState = packet.GameState;

            if (!string.IsNullOrEmpty(packet.Player1Name)) _player1Label.Text = packet.Player1Name;
            if (!string.IsNullOrEmpty(packet.Player2Name)) _player2Label.Text = packet.Player2Name;
            
            string myName = GameScene.Game?.User?.Name ?? "";
            if (!string.IsNullOrEmpty(myName))
            {
                // Names are matched case-insensitively. If our own name is unknown, the dialog
                // assumes we are Player 1 and shows Player1Hand.
                _isPlayer1 = myName.Equals(packet.Player1Name, StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                _isPlayer1 = true;
            }

            // Cell info is built from the packet's own edge values rather than the cache, so the
            // board shows the numbers the server sent. CardIndex is left at its default on these
            // objects.
            foreach (var card in packet.Grid)
            {
                var cell = _gridCells[card.GridX, card.GridY];
                int cardIndex = card.CardIndex;
                
                // Set the card with player ownership (isPlayer1Card determines color)
                cell.SetCard(cardIndex, card.IsPlayer1Card);
                
                // Set card info created from the placed card's values
                var cardInfo = new ClientTripleTriadCard
                {
                    ImageIndex = cardIndex,
                    TopValue = card.TopValue,
                    RightValue = card.RightValue,
                    BottomValue = card.BottomValue,
                    LeftValue = card.LeftValue
                };
                cell.SetCardInfo(cardInfo);
            }

            for (int x = 0; x < 3; x++)
            {
                for (int y = 0; y < 3; y++)
                {
                    var cell = _gridCells[x, y];
                    // Any cell absent from the packet's Grid is cleared, so cards the server no
                    // longer lists disappear here too.
                    if (!packet.Grid.Any(p => p.GridX == x && p.GridY == y))
                    {
                        cell.ClearCard();
                    }
                }
            }

            // The selection is dropped before UpdateHand disposes the old hand, so no hand
            // position from the previous hand can be sent afterwards.
            _selectedCardIndex = -1;
            foreach (var card in _handCards)
                if (card != null)
                    card.Selected = false;

            if (_isPlayer1)
            {
                UpdateHand(packet.Player1Hand);
            }
            else     
            {
                UpdateHand(packet.Player2Hand);
            }
            // Scores always read Player 1 first, whichever side we are on.
            _scoreLabel.Text = $"Score: {packet.Player1Score} - {packet.Player2Score}";

            // In state 3 the winner is named from the label texts by comparing scores; for
            // example, 6 to 4 puts Player 1's label text before " Wins!".
            if (_gameState == 3) // GameEnded
            {
                // Show game end result (scores are already shown in _scoreLabel)
                if (packet.Player1Score > packet.Player2Score)
                    _turnLabel.Text = _player1Label.Text + " Wins!";
                else if (packet.Player2Score > packet.Player1Score)
                    _turnLabel.Text = _player2Label.Text + " Wins!";
                else
                    _turnLabel.Text = "Draw!";
                _turnLabel.ForeColour = Color.Gold;
            }
            else if ((_gameState == 1 && _isPlayer1) || (_gameState == 2 && !_isPlayer1))
            {
                _turnLabel.Text = "Your Turn";
                _turnLabel.ForeColour = Color.Lime;
            }
            else if (_gameState == 1 || _gameState == 2)
            {
                string opponentName = _isPlayer1 ? _player2Label.Text : _player1Label.Text;
                _turnLabel.Text = opponentName + "'s Turn";
                _turnLabel.ForeColour = Color.Yellow;
            }
            else
            {
                _turnLabel.Text = "Waiting for game to start...";
                _turnLabel.ForeColour = Color.Yellow;
            }

            
            // The window opens itself for any state other than waiting, so a game in progress
            // appears without the user opening the dialog.
            if (!Visible && _gameState != 0)
            {
                Visible = true;
                BringToFront();
            }
            
            // Update button visibility after game state update
            UpdateButtonVisibility();

            // Start timer when game transitions to active state (from waiting to active)
            if ((_gameState == 1 || _gameState == 2) && !_gameTimer.Enabled)
            {
                _gameStartTime = DateTime.Now;
                _gameTimer.Start();
                _timerLabel.Visible = true;
                
                // Play armoury music when game starts and timer begins
                if (!_musicPlaying)
                {
                    DXSoundManager.Play(SoundIndex.Armoury);
                    _musicPlaying = true;
                }
            }

            // Stop timer if game ended
            if (_gameState == 3)
            {
                if (_gameTimer.Enabled)
                {
                    _gameTimer.Stop();
                }
                
                // Stop music if game ended
                if (_musicPlaying)
                {
                    DXSoundManager.Stop(SoundIndex.Armoury);
                    _musicPlaying = false;
                }
                
                // Show final time
                if (_gameStartTime != DateTime.MinValue)
                {
                    TimeSpan elapsed = DateTime.Now - _gameStartTime;
                    int minutes = (int)elapsed.TotalMinutes;
                    int seconds = elapsed.Seconds;
                    _timerLabel.Text = $"Final Time: {minutes:D2}:{seconds:D2}";
                }
            }
            else if (_gameState == 0)
            {
                // Waiting for players - hide timer
                _timerLabel.Text = "Time: 00:00";
                _timerLabel.Visible = false;
                if (_gameTimer.Enabled)
                {
                    _gameTimer.Stop();
                }
            }
        }

        /// <summary>
        /// Replaces the hand with new controls, one per card index, and hides the deck editor in
        /// states 1 to 3. In state 0, or with a null or empty list, the hand stays empty.
        /// </summary>
        private void UpdateHand(List<int> cardIndices)
        {
            foreach (var card in _handCards) card.Dispose();
            _handCards.Clear();
            
            // Hide the deck during an active game (gameState 1 or 2) or after it ended
            bool hideHandAndDeck = (_gameState == 1 || _gameState == 2) || _gameState == 3;
            _deckLabel.Visible = !hideHandAndDeck;
            foreach (var deckCard in _deckCards)
            {
                deckCard.Visible = !hideHandAndDeck;
            }
            
            // Only show hand cards while in a game
            if (hideHandAndDeck && cardIndices != null && cardIndices.Count > 0)
            {
                // Position hand cards above the grid, in place of the deck
                int handStartX = ClientArea.X + 50;
                int handY = ClientArea.Y + 5;
                int cardSize = 80;
                int cardSpacing = 8;
                int cardHeight = 120;

            for (int i = 0; i < cardIndices.Count; i++)
            {
                var handCard = new TripleTriadHandCard
                {
                    Parent = this,
                    Location = new Point(handStartX + i * (cardSize + cardSpacing), handY),
                    Size = new Size(cardSize, cardHeight),
                    CardIndex = cardIndices[i],
                    HandIndex = i,
                    Visible = true
                };
                
                // Each handler captures its own handCard, whose HandIndex is i.
                handCard.MouseClick += (o, e) => OnHandCardClick(handCard);
                
                // Set card info if available in cache - check multiple lookup methods
                ClientTripleTriadCard cardInfo = null;
                // The lookup uses the same three steps as UpdateCardInfo. A card with no match is
                // drawn without info until a later UpdateCardInfo supplies it.
                if (!_cardInfoCache.TryGetValue(cardIndices[i], out cardInfo))
                {
                    // Try to find by image index match
                    cardInfo = _cardInfoCache.Values.FirstOrDefault(c => c.ImageIndex == cardIndices[i]);
                }
                if (cardInfo == null)
                {
                    // Try to find by card index match
                    cardInfo = _cardInfoCache.Values.FirstOrDefault(c => c.CardIndex == cardIndices[i]);
                }
                if (cardInfo != null)
                {
                    handCard.SetCardInfo(cardInfo);
                }
                
                _handCards.Add(handCard);
            }
            }
        }

        /// <summary>
        /// Sends a challenge by name, only while waiting; the only local check is that the trimmed
        /// name is not empty.
        /// </summary>
        private void OnInvitePlayerClick()
        {
            if (_gameState != 0) return; // Can only invite when waiting for players
            
            string playerName = _invitePlayerTextBox.TextBox.Text?.Trim();
            if (string.IsNullOrEmpty(playerName))
            {
                DXMessageBox.Show("Please enter a player name to challenge.", "Triple Triad", DialogAction.None);
                return;
            }
            
            CEnvir.Enqueue(new TripleTriadGameInvite { PlayerName = playerName });
            
            _invitePlayerTextBox.TextBox.Text = ""; // Clear the textbox after sending invite
        }
        
        /// <summary>
        /// The local flag and label change at once, and the packet carries the new value rather
        /// than a toggle command.
        /// </summary>
        private void OnToggleInvitesClick()
        {
            if (_gameState != 0) return;
            
            _invitesEnabled = !_invitesEnabled;
            UpdateToggleInvitesButton();
            
            CEnvir.Enqueue(new TripleTriadToggleInvites { Enabled = _invitesEnabled });
        }
        
        private void UpdateToggleInvitesButton()
        {
            if (_toggleInvitesButton != null)
            {
                _toggleInvitesButton.Label.Text = _invitesEnabled ? "Invites: ON" : "Invites: OFF";
            }
        }

        /// <summary>
        /// Only the Yes button sends TripleTriadForfeit; either button disposes the box, and the
        /// board stays as it is until a later update arrives.
        /// </summary>
        private void OnGiveUpClick()
        {
            if (_gameState == 0 || _gameState == 3) return; // Can't give up when waiting or when game ended
            
            DXMessageBox confirmBox = new DXMessageBox("Are you sure you want to give up?", "Give Up Game", DXMessageBoxButtons.YesNo);
            confirmBox.YesButton.MouseClick += (o, e) =>
            {
                confirmBox.Dispose();
                CEnvir.Enqueue(new TripleTriadForfeit { });
            };
            confirmBox.NoButton.MouseClick += (o, e) =>
            {
                confirmBox.Dispose();
            };
        }

        /// <summary>
        /// Selection is allowed only on our turn. Exactly one hand card is marked selected, and its
        /// hand position is remembered for placement.
        /// </summary>
        private void OnHandCardClick(TripleTriadHandCard card)
        {
            if (_gameState == 3) return; // Can't select cards when game ended
            
            bool isMyTurn = (_gameState == 1 && _isPlayer1) || (_gameState == 2 && !_isPlayer1);
            if (!isMyTurn)
            {
                return;
            }

            foreach (var c in _handCards) c.Selected = false;
            card.Selected = true;
            _selectedCardIndex = card.HandIndex;
        }

        /// <summary>
        /// Places the selected hand card on an empty cell by sending its hand position and the
        /// cell's grid coordinates. The screen changes only when a later UpdateGameState redraws
        /// the board.
        /// </summary>
        private void OnGridCellClick(TripleTriadGridCell cell)
        {
            if (_gameState == 3) return; // Can't place cards when game ended
            
            bool isMyTurn = (_gameState == 1 && _isPlayer1) || (_gameState == 2 && !_isPlayer1);
            if (!isMyTurn)
            {
                return;
            }

            if (_selectedCardIndex < 0)
            {
                return;
            }
            
            if (cell.HasCard) return;

            // Stops a selection index that points past the end of the current hand from being
            // used.
            if (_selectedCardIndex >= _handCards.Count) return;
            
            var selectedCard = _handCards[_selectedCardIndex];
            if (selectedCard == null) return;

            CEnvir.Enqueue(new TripleTriadPlaceCard 
            { 
                CardIndex = _selectedCardIndex,
                GridX = cell.GridX,
                GridY = cell.GridY
            });
        }

        /// <summary>
        /// Yes, No and the close button each send a response, so a box dismissed by closing counts
        /// as a decline.
        /// </summary>
        public void ShowInvite(string playerName, uint challengerObjectID)
        {
            // Each box answers its own challenger, even when a second invite arrives before the
            // first is answered.
            DXMessageBox inviteBox = new DXMessageBox(
                playerName + " has challenged you to a game of Triple Triad!",
                "Triple Triad Challenge", 
                DXMessageBoxButtons.YesNo
            );
        
            inviteBox.YesButton.MouseClick += (o, e) => 
            {
                CEnvir.Enqueue(new TripleTriadGameInviteResponse { ChallengerObjectID = challengerObjectID, Accepted = true });
            };
            inviteBox.NoButton.MouseClick += (o, e) => 
            {
                CEnvir.Enqueue(new TripleTriadGameInviteResponse { ChallengerObjectID = challengerObjectID, Accepted = false });
            };
            inviteBox.CloseButton.MouseClick += (o, e) => 
            {
                CEnvir.Enqueue(new TripleTriadGameInviteResponse { ChallengerObjectID = challengerObjectID, Accepted = false });
            };
        }

        /// <summary>
        /// Maps an image index to a card index through the cache, checks capacity and duplicates,
        /// then appends the card and sends the whole deck.
        /// </summary>
        public void AddCardToDeck(int imageIndex)
        {
            // Find the actual cardIndex for the image; when multiple cards share an imageIndex, use the first one found
            int cardIndex = imageIndex;
            var matchingCard = _cardInfoCache.Values.FirstOrDefault(c => c.ImageIndex == imageIndex);
            if (matchingCard != null)
            {
                cardIndex = matchingCard.CardIndex;
            }
            else if (_cardInfoCache.TryGetValue(imageIndex, out var card))
            {
                cardIndex = card.CardIndex;
            }
            
            // The capacity check runs before the duplicate check, so a full deck always gives the
            // "full" message.
            if (_selectedDeck.Count >= 5)
            {
                DXMessageBox.Show("Your deck is full! Remove a card first.", "Triple Triad", DialogAction.None);
                return;
            }
            
            // A duplicate is either the same card index or any deck entry whose cached card has
            // this image. Deck entries missing from the cache can never match the second test.
            if (_selectedDeck.Contains(cardIndex) || _selectedDeck.Any(idx => 
                _cardInfoCache.TryGetValue(idx, out var c) && c.ImageIndex == imageIndex))
            {
                DXMessageBox.Show("This card is already in your deck!", "Triple Triad", DialogAction.None);
                return;
            }
            
            _selectedDeck.Add(cardIndex);
            UpdateDeckDisplay();
            
            // ToList sends a copy of the deck list, not _selectedDeck itself.
            CEnvir.Enqueue(new TripleTriadUpdateDeck { CardIndices = _selectedDeck.ToList() });
        }

        /// <summary>
        /// Slot index equals list position because UpdateDeckDisplay fills slots in order. Removing
        /// shifts later cards one slot left: removing slot 1 of [a, b, c] leaves [a, c].
        /// </summary>
        public void RemoveCardFromDeck(int slotIndex)
        {
            if (slotIndex < 0 || slotIndex >= _selectedDeck.Count) return;
            
            _selectedDeck.RemoveAt(slotIndex);
            UpdateDeckDisplay();
            
            CEnvir.Enqueue(new TripleTriadUpdateDeck { CardIndices = _selectedDeck.ToList() });
        }

        public void UpdateDeck(List<int> cardIndices)
        {
            // The given list itself becomes the deck, so later adds and removes change that list;
            // null becomes an empty deck.
            _selectedDeck = cardIndices ?? new List<int>();
            UpdateDeckDisplay();
        }

        /// <summary>
        /// Redraws all five slots: slot i shows deck entry i when there is one and is cleared
        /// otherwise. With cache info the slot gets the card's ImageIndex and values; without it,
        /// the raw deck index goes to SetCard.
        /// </summary>
        private void UpdateDeckDisplay()
        {
            _deckLabel.Text = $"Deck ({_selectedDeck.Count}/5):";
            
            for (int i = 0; i < 5; i++)
            {
                var deckCard = _deckCards[i];
                if (i < _selectedDeck.Count)
                {
                    // Try to find card info by cache key first, then by CardIndex
                    ClientTripleTriadCard cardInfo = null;
                    if (!_cardInfoCache.TryGetValue(_selectedDeck[i], out cardInfo))
                    {
                        cardInfo = _cardInfoCache.Values.FirstOrDefault(c => c.CardIndex == _selectedDeck[i]);
                    }
                    if (cardInfo != null)
                    {
                        deckCard.SetCard(cardInfo.ImageIndex);
                        deckCard.SetCardInfo(cardInfo);
                    }
                    else
                    {
                        deckCard.SetCard(_selectedDeck[i]);
                    }
                }
                else
                {
                    deckCard.ClearCard();
                }
            }
        }

        /// <summary>
        /// Clicking a filled slot removes that card and resends the deck; clicks on empty slots do
        /// nothing.
        /// </summary>
        private void OnDeckCardClick(TripleTriadDeckCard card)
        {
            if (card.HasCard)
            {
                RemoveCardFromDeck(card.SlotIndex);
            }
        }
    }
}

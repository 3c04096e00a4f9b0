// Part of the stand-in game server (not the real one): the character's Triple Triad cards and deck, the collection
// leaderboard, and games against the one other player the stand-in knows, whom it plays itself.
using System;
using System.Collections.Generic;
using System.Linq;
using Library;
using C = Library.Network.ClientPackets;
using S = Library.Network.ServerPackets;

namespace Server
{
    public sealed partial class StandInServer
    {
        public const int DeckSize = 5;
        /// <summary>The other player's object id, named in the invites it sends.</summary>
        public const uint OtherPlayerObjectID = 2;
        private static readonly List<int> OtherPlayerDeck = new List<int> { 6, 7, 8, 9, 10 };

        /// <summary>The other players of the collection leaderboard: total cards, unique cards, wins.</summary>
        private static readonly (string Name, int Total, int Unique, int Wins, bool Online)[] LeaderboardPlayers =
        {
            (OtherPlayerName, 14, 9, 6, true), ("Kestrel", 25, 11, 2, false), ("Bram", 6, 4, 9, false), ("Odile", 9, 7, 0, true),
        };

        /// <summary>A game on the 3x3 board: each cell holds a card index and whether player 1 owns it.</summary>
        private sealed class TripleTriadGame
        {
            public string Player1, Player2;
            public List<int> Hand1, Hand2;
            public (int Card, bool Player1)?[,] Board = new (int, bool)?[3, 3];
            public byte State = 1;
        }

        private TripleTriadGame _game;

        private static ClientTripleTriadCard Card(int cardIndex) => Globals.TripleTriadCardList.Binding.FirstOrDefault(x => x.CardIndex == cardIndex);

        private void Process(C.TripleTriadRequestCardList p) => Send(new S.TripleTriadCardList { Cards = Globals.TripleTriadCardList.Binding });

        private void Process(C.TripleTriadRequestDeck p) => Send(new S.TripleTriadDeck { CardIndices = Character.Deck.ToList() });

        /// <summary>Keeps a deck of at most five different cards the character owns; another is refused.</summary>
        private void Process(C.TripleTriadUpdateDeck p)
        {
            List<int> deck = p.CardIndices ?? new List<int>();
            if (deck.Count > DeckSize || deck.Distinct().Count() != deck.Count || deck.Any(x => (Card(x)?.Quantity ?? 0) <= 0))
                Chat($"A deck holds up to {DeckSize} different cards you own.");
            else
                Character.Deck = deck.ToList();
            Send(new S.TripleTriadDeck { CardIndices = Character.Deck.ToList() });
        }

        private void Process(C.TripleTriadToggleInvites p) => Character.TripleTriadInvites = p.Enabled;

        /// <summary>The character challenges a player: only the other player is known, and it accepts.</summary>
        private void Process(C.TripleTriadGameInvite p)
        {
            if (!string.Equals(p.PlayerName, OtherPlayerName, StringComparison.OrdinalIgnoreCase))
                Chat($"There is no player named {p.PlayerName}.");
            else if (_game != null)
                Chat("You are already in a game.");
            else if (Character.Deck.Count < DeckSize)
                Chat($"A game needs a full deck of {DeckSize} cards.");
            else
                StartTripleTriad(Character.Name, Character.Deck, OtherPlayerName, OtherPlayerDeck);
        }

        /// <summary>The other player challenges the character (operator command invite).</summary>
        public string TripleTriadInvite()
        {
            lock (this)
            {
                if (!Character.TripleTriadInvites) return $"{Character.Name} takes no invites.";
                if (_game != null) return $"{Character.Name} is in a game.";
            }
            Send(new S.TripleTriadInvite { PlayerName = OtherPlayerName, ChallengerObjectID = OtherPlayerObjectID });
            return $"{OtherPlayerName} challenged {Character.Name}.";
        }

        private void Process(C.TripleTriadGameInviteResponse p)
        {
            if (p.ChallengerObjectID != OtherPlayerObjectID || _game != null) return;

            if (!p.Accepted) Chat($"You declined {OtherPlayerName}'s challenge.");
            else if (Character.Deck.Count < DeckSize) Chat($"A game needs a full deck of {DeckSize} cards.");
            else StartTripleTriad(OtherPlayerName, OtherPlayerDeck, Character.Name, Character.Deck);
        }

        /// <summary>Deals each player's deck as its hand; player 1 moves first.</summary>
        private void StartTripleTriad(string player1, List<int> deck1, string player2, List<int> deck2)
        {
            _game = new TripleTriadGame { Player1 = player1, Player2 = player2, Hand1 = deck1.ToList(), Hand2 = deck2.ToList() };
            Send(GameState());
            PlayOtherPlayer();
        }

        private bool CharacterIsPlayer1 => _game.Player1 == Character.Name;

        /// <summary>A player's score: the board cells it owns and the cards left in its hand.</summary>
        private int Score(bool player1) =>
            _game.Board.Cast<(int Card, bool Player1)?>().Count(x => x?.Player1 == player1) + (player1 ? _game.Hand1 : _game.Hand2).Count;

        private S.TripleTriadGameState GameState()
        {
            S.TripleTriadGameState state = new S.TripleTriadGameState
            {
                GameState = _game.State,
                Player1Name = _game.Player1,
                Player2Name = _game.Player2,
                Player1Hand = _game.Hand1.Select(x => Card(x).ImageIndex).ToList(),
                Player2Hand = _game.Hand2.Select(x => Card(x).ImageIndex).ToList(),
                Player1Score = Score(true),
                Player2Score = Score(false),
            };
            for (int x = 0; x < 3; x++)
                for (int y = 0; y < 3; y++)
                {
                    if (_game.Board[x, y] is (int cardIndex, bool player1))
                    {
                        ClientTripleTriadCard card = Card(cardIndex);
                        state.Grid.Add(new ClientTripleTriadGridCard
                        {
                            GridX = x, GridY = y, CardIndex = card.ImageIndex, IsPlayer1Card = player1,
                            TopValue = card.TopValue, RightValue = card.RightValue, BottomValue = card.BottomValue, LeftValue = card.LeftValue,
                        });
                    }
                }
            return state;
        }

        /// <summary>The cards of the other side that a card placed at (x, y) would take: each neighbour whose touching side is lower.</summary>
        private List<(int X, int Y)> Captures(ClientTripleTriadCard card, int x, int y, bool player1)
        {
            List<(int X, int Y)> captures = new List<(int X, int Y)>();
            void Check(int nx, int ny, int side, Func<ClientTripleTriadCard, int> facing)
            {
                if (nx < 0 || ny < 0 || nx > 2 || ny > 2 || !(_game.Board[nx, ny] is (int neighbour, bool owner)) || owner == player1) return;
                if (side > facing(Card(neighbour))) captures.Add((nx, ny));
            }
            Check(x, y - 1, card.TopValue, c => c.BottomValue);
            Check(x + 1, y, card.RightValue, c => c.LeftValue);
            Check(x, y + 1, card.BottomValue, c => c.TopValue);
            Check(x - 1, y, card.LeftValue, c => c.RightValue);
            return captures;
        }

        /// <summary>Places a card of the hand whose turn it is, takes what it captures, and ends the game when the board is full.</summary>
        private void Place(int handIndex, int x, int y)
        {
            bool player1 = _game.State == 1;
            List<int> hand = player1 ? _game.Hand1 : _game.Hand2;
            ClientTripleTriadCard card = Card(hand[handIndex]);

            foreach ((int X, int Y) captured in Captures(card, x, y, player1))
                _game.Board[captured.X, captured.Y] = (_game.Board[captured.X, captured.Y].Value.Card, player1);
            _game.Board[x, y] = (card.CardIndex, player1);
            hand.RemoveAt(handIndex);

            _game.State = _game.Board.Cast<(int, bool)?>().All(cell => cell != null) ? (byte)3 : player1 ? (byte)2 : (byte)1;
            Send(GameState());
            if (_game.State == 3) EndTripleTriad(null);
        }

        private void Process(C.TripleTriadPlaceCard p)
        {
            if (_game == null || _game.State != (CharacterIsPlayer1 ? 1 : 2)) return;

            List<int> hand = CharacterIsPlayer1 ? _game.Hand1 : _game.Hand2;
            if (p.CardIndex < 0 || p.CardIndex >= hand.Count || p.GridX < 0 || p.GridX > 2 || p.GridY < 0 || p.GridY > 2)
                Chat("That is no move.");
            else if (_game.Board[p.GridX, p.GridY] != null)
                Chat("That cell is taken.");
            else
            {
                Place(p.CardIndex, p.GridX, p.GridY);
                PlayOtherPlayer();
            }
        }

        /// <summary>On the other player's turn, plays the card and cell that capture the most (the first such, in hand and board order).</summary>
        private void PlayOtherPlayer()
        {
            if (_game == null || _game.State != (CharacterIsPlayer1 ? 2 : 1)) return;

            List<int> hand = CharacterIsPlayer1 ? _game.Hand2 : _game.Hand1;
            (int Hand, int X, int Y, int Captures) best = (-1, 0, 0, -1);
            for (int i = 0; i < hand.Count; i++)
                for (int y = 0; y < 3; y++)
                    for (int x = 0; x < 3; x++)
                    {
                        if (_game.Board[x, y] != null) continue;
                        int captures = Captures(Card(hand[i]), x, y, !CharacterIsPlayer1).Count;
                        if (captures > best.Captures) best = (i, x, y, captures);
                    }
            Place(best.Hand, best.X, best.Y);
        }

        private void Process(C.TripleTriadForfeit p)
        {
            if (_game == null || _game.State == 3) return;

            _game.State = 3;
            Send(GameState());
            EndTripleTriad(TripleTriadGameResult.Lose);
        }

        /// <summary>Tells the character its result (by the scores, unless it gave up) and ends the game.</summary>
        private void EndTripleTriad(TripleTriadGameResult? forfeit)
        {
            int mine = Score(CharacterIsPlayer1), theirs = Score(!CharacterIsPlayer1);
            TripleTriadGameResult result = forfeit ?? (mine > theirs ? TripleTriadGameResult.Win : mine < theirs ? TripleTriadGameResult.Lose : TripleTriadGameResult.Draw);
            if (result == TripleTriadGameResult.Win) Character.TripleTriadWins++;

            string message = forfeit != null ? $"You gave up against {OtherPlayerName}." : $"{result} against {OtherPlayerName}, {mine} to {theirs}.";
            Send(new S.TripleTriadGameEnd { Result = result, Message = message });
            Chat(message);
            _game = null;
        }

        /// <summary>A page of the players ranked by the measure, the character among them with its own counts.</summary>
        private void Process(C.CardCollectionLeaderboardRequest p)
        {
            List<ClientTripleTriadCard> cards = Globals.TripleTriadCardList.Binding;
            (string Name, int Total, int Unique, int Wins, bool Online) character =
                (Character.Name, cards.Sum(x => x.Quantity), cards.Count(x => x.Quantity > 0), Character.TripleTriadWins, true);

            List<CardCollectionLeaderboardEntry> ranking = LeaderboardPlayers.Concat(new[] { character })
                .Select(x => new CardCollectionLeaderboardEntry
                {
                    CharacterName = x.Name,
                    Count = p.Type == CardCollectionLeaderboardType.PlayerWins ? x.Wins : p.Type == CardCollectionLeaderboardType.UniqueCards ? x.Unique : x.Total,
                    Online = x.Online,
                })
                .OrderByDescending(x => x.Count).ThenBy(x => x.CharacterName).ToList();
            for (int i = 0; i < ranking.Count; i++) ranking[i].Rank = i + 1;

            Send(new S.CardCollectionLeaderboard
            {
                Total = ranking.Count,
                Type = p.Type,
                StartIndex = p.StartIndex,
                Entries = ranking.Skip(Math.Max(0, p.StartIndex)).ToList(),
            });
        }
    }
}

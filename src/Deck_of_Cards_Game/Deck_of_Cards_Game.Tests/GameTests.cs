/*
 * Checks the recorded War game against its rules, using one PlayedGame that xUnit builds once and
 * shares across these tests. The checks cover a full shuffled deal, plain flips won by the higher
 * card, wars that take wagers until a later flip wins the spoils, and the ending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace WarCardGame.Tests
{
    public class GameTests : IClassFixture<PlayedGame>
    {
        static readonly string[] Ranks = { "TWO", "THREE", "FOUR", "FIVE", "SIX", "SEVEN", "EIGHT", "NINE", "TEN", "JACK", "QUEEN", "KING", "ACE" };
        static readonly string[] Suits = { "Spades", "Hearts", "Clubs", "Diamonds" };

        readonly PlayedGame game;

        public GameTests(PlayedGame game)
        {
            this.game = game;
        }

        /// <summary>
        /// Index of the card's first word in Ranks, so "KING (Hearts)" gives 11 and ACE gives 12;
        /// an unknown word gives -1.
        /// </summary>
        static int Rank(string card)
        {
            return Array.IndexOf(Ranks, card.Split(' ')[0]);
        }

        [Fact]
        public void SetsUpAShuffledDeckSplitInTwo()
        {
            List<string> player, opponent;
            PlayedGame.ReadTable(game.Setup, out player, out opponent);
            Assert.Equal(26, player.Count);
            Assert.Equal(26, opponent.Count);
            // All 52 names in the game's "RANK (Suit)" form; sorting both lists shows no card is
            // missing or doubled.
            var fullDeck = Ranks.SelectMany(rank => Suits.Select(suit => rank + " (" + suit + ")")).ToList();
            var dealt = player.Concat(opponent).ToList();
            Assert.Equal(fullDeck.OrderBy(c => c), dealt.OrderBy(c => c));
            Assert.NotEqual(fullDeck, dealt);
            // The ready message must come after the deck table.
            Assert.Contains("Game is set up and ready to play.", game.Setup.Substring(game.Setup.IndexOf("Opponent Deck:")));
        }

        [Fact]
        public void TheHigherCardWinsBothCardsToTheBottomOfItsDeck()
        {
            // Keeps plain flips only: a war, and the flip that settles one, move more than two
            // cards.
            var flips = game.Flips.Where((flip, i) => !flip.War && (i == 0 || !game.Flips[i - 1].War)).ToList();
            Assert.NotEmpty(flips);
            foreach (Flip flip in flips)
            {
                bool playerWins = Rank(flip.PlayerCard) > Rank(flip.OpponentCard);
                Assert.Equal(playerWins ? "Player" : "Opponent", flip.Better);
                Assert.Equal(52, flip.PlayerCount + flip.OpponentCount);
                List<string> winnerDeck = playerWins ? flip.PlayerDeck : flip.OpponentDeck;
                // The printed count must match the cards read from the player's column.
                Assert.Equal(flip.PlayerCount, flip.PlayerDeck.Count);
                // The winner's deck must end with the loser's card, then its own.
                Assert.Equal(new[] { playerWins ? flip.OpponentCard : flip.PlayerCard, playerWins ? flip.PlayerCard : flip.OpponentCard },
                    winnerDeck.Skip(winnerDeck.Count - 2));
            }
        }

        [Fact]
        public void EqualCardsStartAWarWhoseNextWinnerTakesTheSpoils()
        {
            Assert.Contains(game.Flips, flip => flip.War);
            for (int i = 0; i < game.Flips.Count; i++)
            {
                Flip flip = game.Flips[i];
                Assert.Equal(Rank(flip.PlayerCard) == Rank(flip.OpponentCard), flip.War);
                if (flip.War)
                {
                    List<string> player, opponent;
                    if (i == 0) PlayedGame.ReadTable(game.Setup, out player, out opponent);
                    else { player = game.Flips[i - 1].PlayerDeck; opponent = game.Flips[i - 1].OpponentDeck; }
                    // Each side wagers its flipped card and, while it has more than one card left, one face-down card.
                    Assert.Contains(flip.PlayerCard, flip.Wager);
                    Assert.Contains(flip.OpponentCard, flip.Wager);
                    // A side with 10 cards before the war has 8 after it, its flipped card and one
                    // face-down; with 2 it keeps 1.
                    Assert.Equal(player.Count > 2 ? player.Count - 2 : player.Count - 1, flip.PlayerDeck.Count);
                    Assert.Equal(opponent.Count > 2 ? opponent.Count - 2 : opponent.Count - 1, flip.OpponentDeck.Count);
                    // No card may vanish during a war.
                    Assert.Equal(52, flip.Wager.Count + flip.PlayerDeck.Count + flip.OpponentDeck.Count);
                }
                else
                {
                    // Only a flip right after a war names a spoils winner, and that must be the
                    // side with the better card.
                    Assert.Equal(i > 0 && game.Flips[i - 1].War ? flip.Better : null, flip.Spoils);
                    Assert.Equal(52, flip.PlayerCount + flip.OpponentCount);
                }
            }
        }

        [Fact]
        public void AnEmptyDeckEndsTheGameAndOnlyEscapeExits()
        {
            Flip last = game.Flips.Last();
            // The last flip must leave one side empty; the other side is the winner.
            Assert.Contains(0, new[] { last.PlayerDeck.Count, last.OpponentDeck.Count });
            string winner = last.PlayerDeck.Count > 0 ? "Player" : "Opponent";
            string end = game.Output.Substring(game.Output.LastIndexOf("The game is over!"));
            Assert.StartsWith("The game is over!\nThe " + winner + " wins!\nPress Escape to Exit.", end);
            // Another key must not end the game, and Escape must end it with code 0.
            Assert.True(game.RunningAfterOtherKey);
            Assert.Equal(0, game.ExitCode);
        }
    }
}

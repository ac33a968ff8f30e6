/*
 * Runs a two-player console game of War between the user and a computer opponent. StartGame builds
 * a 52-card deck of rank-and-suit strings, shuffles it, splits it into two halves and passes them
 * to PlayGame. PlayGame flips each deck's top card, compares ranks through RateCards and moves
 * both cards to the bottom of the winner's deck. Each turn is a recursive call to PlayGame made
 * after a key press, until CheckForWinCondition finds an empty deck. Equal ranks start a war:
 * cards go into two wager lists kept as fields, which persist across the recursive calls and go to
 * whoever wins the next non-tied flip.
 */
using System;
using System.Collections.Generic;

namespace WarCardGame
{
    public class DeckManager
    {
        /// <summary>
        /// Filled by CreateDeck with strings such as "TWO (Spades)"; ShuffleDeck removes every card
        /// from it, so it is empty once StartGame has split the deck.
        /// </summary>
        public List<string> Deck = new List<string>();

        /// <summary>
        /// The order here sets rank: RateCards scores a card by its index in this array, so TWO
        /// scores 0 and ACE scores 12, and suits never affect the outcome.
        /// </summary>
        string[] CardTypes = { "TWO", "THREE", "FOUR", "FIVE", "SIX", "SEVEN", "EIGHT", "NINE", "TEN", "JACK", "QUEEN", "KING", "ACE" };
        string[] Suits = { "Spades", "Hearts", "Clubs", "Diamonds" };

        /// <summary>
        /// Cards staked during a war. They are fields rather than locals so they survive the
        /// recursive PlayGame calls until a non-tied flip awards them.
        /// </summary>
        List<string> PlayerWarWager = new List<string>();
        List<string> OpponentWarWager = new List<string>();

        /// <summary>
        /// Each step consumes the previous step's list: ShuffleDeck empties Deck and SplitDeck
        /// empties the shuffled list, so only the two halves hold cards when play begins.
        /// </summary>
        public void StartGame()
        {
            // Set Window Properties.
            Console.SetWindowSize(55, Console.LargestWindowHeight);

            // Create the 52-Card Deck.
            CreateDeck();

            // Shuffle the Deck.
            var ShuffledDeck = ShuffleDeck(Deck);

            // Split the Deck; One for the Player, One for the Opponent.
            var SplitDecks = SplitDeck(ShuffledDeck);

            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine("\nGame is set up and ready to play.\nPress any key to flip over a card.");
            Console.ResetColor();
            // Waits for any key without echoing it, then clears the setup output before the first
            // turn.
            Console.ReadKey(true);
            Console.Clear();

            // Start the Game!
            PlayGame(SplitDecks[0], SplitDecks[1], false);
        }

        void CreateDeck()
        {
            Console.WriteLine("Creating Deck....");
            // Rank-major order: all four suits of TWO come first, then THREE, and so on, giving 13
            // × 4 = 52 entries appended to Deck.
            for (int i = 0; i < CardTypes.Length; i++)
            {
                // One of each Suit.
                for (int j = 0; j < Suits.Length; j++)
                {
                    Deck.Add(CardTypes[i] + " (" +Suits[j] +")"); 
                }
            }

        }

        /// <summary>
        /// Each pass picks a random index among the cards still left in InitialDeck, appends that
        /// card to the result and removes it from the input. After 52 passes the input is empty and
        /// the result holds every card exactly once.
        /// </summary>
        List<string> ShuffleDeck(List<string> InitialDeck)
        {
            Console.WriteLine("Shuffling deck....");
            List<string> ShuffledDeck = new List<string>();

            // Shuffle the Deck
            Random RandomNumber = new Random();
            int RandomIndex = 0;
            // The counter only sets the number of passes; the index range shrinks with
            // InitialDeck.Count, which is also the exclusive upper bound given to Next.
            for (int i = InitialDeck.Count; i > 0; i--)
            {
                // Select a random Index from the list.
                RandomIndex = RandomNumber.Next(0, InitialDeck.Count);

                // Add it to the new list.
                ShuffledDeck.Add(InitialDeck[RandomIndex]);

                // Remove it from the input list.
                InitialDeck.RemoveAt(RandomIndex);
            }

            return ShuffledDeck;
        }

        List<string>[] SplitDeck(List<string> InitialDeck)
        {
            Console.WriteLine("Splitting deck into Player Deck and Opponent Deck....");
            // Split the deck in half.
            List<string> PlayerDeck = new List<string>();
            List<string> OpponentDeck = new List<string>();
            // Integer division puts the first Count / 2 cards in the player's half and the rest in
            // the opponent's: 52 gives 26 each, while an odd count would give the opponent the
            // extra card.
            for (int i = 0; i < InitialDeck.Count / 2; i++)
            {
                PlayerDeck.Add(InitialDeck[i]);
            }
            for (int i = InitialDeck.Count / 2; i < InitialDeck.Count; i++)
            {
                OpponentDeck.Add(InitialDeck[i]);
            }
            // Empties the shuffled list passed in; the two halves are separate new lists, so they
            // keep their cards.
            InitialDeck.Clear();

            Console.ResetColor();
            PrintGameState(PlayerDeck, OpponentDeck);
            Console.ResetColor();

            // Store the Player's and Opponent's decks.
            List<string>[] SplitDecks = new List<string>[2];
            SplitDecks[0] = PlayerDeck;
            SplitDecks[1] = OpponentDeck;

            return SplitDecks;
        }

        /// <summary>
        /// Prints both decks side by side, one card per row, player in blue on the left and
        /// opponent in red on the right, for as many rows as the longer deck.
        /// </summary>
        void PrintGameState(List<string> PlayerDeck, List<string> OpponentDeck)
        {
            Console.ResetColor();
            Console.Write("\nPlayer Deck:");
            Console.Write("            ");
            Console.WriteLine("Opponent Deck:");
            // The bound is the sum of both counts, more rows than needed; rows past the longer
            // deck print nothing, because every branch below checks its index first.
            for (int i = 0; (i < PlayerDeck.Count + OpponentDeck.Count); i++)
            {
                int PlayerLength = 0;
                if (i < PlayerDeck.Count)
                {
                    // Print the player's card.
                    Console.ForegroundColor = ConsoleColor.Blue;
                    Console.Write(PlayerDeck[i]);
                    PlayerLength = PlayerDeck[i].Length;
                }
                // Pads so the opponent column starts 24 characters in. For example, "QUEEN
                // (Hearts)" is 14 characters, so 10 spaces follow it, and a row with no player
                // card gets all 24. Padding is written only when the opponent has a card on that
                // row.
                if (i < OpponentDeck.Count)
                {
                    // Add buffer to make columns
                    for (int j = 0; j < 24 - PlayerLength; j++)
                    {
                        Console.Write(" ");
                    }
                }
                if (i < OpponentDeck.Count)
                {
                    // Print the opponent's card.
                    Console.ForegroundColor = ConsoleColor.Red;
                    Console.Write(OpponentDeck[i]);
                }

                // Only print a new line if either list still has a card at this index.
                if (i < PlayerDeck.Count || i < OpponentDeck.Count)
                {
                    Console.WriteLine();
                }
            }
        }

        /// <summary>
        /// Checks the player first, so if both decks were empty the opponent would be named winner.
        /// On a win it blocks until Escape is pressed and then returns true; otherwise it returns
        /// false at once.
        /// </summary>
        bool CheckForWinCondition(List<string> PlayerDeck, List<string> OpponentDeck)
        {
            if (PlayerDeck.Count == 0)
            {
                Console.Clear();
                Console.ForegroundColor = ConsoleColor.Red;        
                Console.WriteLine("The game is over!");
                Console.WriteLine("The Opponent wins!");
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("Press Escape to Exit.");
                while (Console.ReadKey().Key != ConsoleKey.Escape) { };
                return true;
            }
            else if (OpponentDeck.Count == 0)
            {
                Console.Clear();
                Console.ForegroundColor = ConsoleColor.Blue;
                Console.WriteLine("The game is over!");
                Console.WriteLine("The Player wins!");
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("Press Escape to Exit.");
                while (Console.ReadKey().Key != ConsoleKey.Escape) { };
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the index of the better card (Player, Opponent). If equal, return 2 (War).
        /// </summary>
        int RateCards(List<string> PlayerDeck, List<string> OpponentDeck)
        {
            // A card scores the index of the last CardTypes entry found in its text. No upper-case
            // rank name occurs inside another or inside a suit name, so only the card's own rank
            // matches. For example, "KING (Clubs)" scores 11 and "ACE (Spades)" 12, giving 1. Both
            // decks must have a card at index 0, which PlayGame ensures by checking for a win
            // first.
            int PlayerCardRating = 0;
            int OpponentCardRating = 0;

            // Player Card
            for (int i = 0; i < CardTypes.Length; i++)
            {
                if (PlayerDeck[0].Contains(CardTypes[i]))
                {
                    PlayerCardRating = i;
                }
            }
            for (int i = 0; i < CardTypes.Length; i++)
            {
                if (OpponentDeck[0].Contains(CardTypes[i]))
                {
                    OpponentCardRating = i;
                }
            }

            // If the Player Rating is greater...
            if (PlayerCardRating > OpponentCardRating)
            {
                return 0;
            }
            // If the Opponent Rating is Greater...
            else if (OpponentCardRating > PlayerCardRating)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }

        /// <summary>
        /// Plays one flip and then calls itself for the next, so each turn adds a nested call that
        /// only unwinds when the game ends. isWar tells the flip that the wagers hold cards to
        /// award.
        /// </summary>
        public void PlayGame(List<string> PlayerDeck, List<string> OpponentDeck, bool isWar)
        {

            // Runs before index 0 of either deck is read; an empty deck here, including one
            // emptied by a war wager, ends the game.
            if (CheckForWinCondition(PlayerDeck, OpponentDeck))
            {
                return;
            }

            // Print both cards for the player and opponent
            Console.ResetColor();
            Console.Write("Player flips:");
            Console.Write("           ");
            Console.WriteLine("Opponent flips:");
            Console.ForegroundColor = ConsoleColor.Blue;
            Console.Write(PlayerDeck[0]);
            int PlayerNameLength = PlayerDeck[0].Length;
            // Uses the same 24-character column as PrintGameState, so the opponent's flip lines up
            // with the opponent column.
            for (int j = 0; j < 24 - PlayerNameLength; j++)
            {
                Console.Write(" ");
            }
            Console.ForegroundColor = ConsoleColor.Red;
            Console.Write(OpponentDeck[0] + "\n");

            // Determine which one is higher, if at all.
            int HighestScoringWins;
            HighestScoringWins = RateCards(PlayerDeck, OpponentDeck);
            // Player wins.
            if (HighestScoringWins == 0)
            {
                // The loser's card goes to the bottom of the winner's deck first, then the
                // winner's own card moves from top to bottom. The winner's deck grows by one and
                // the loser's shrinks by one.
                PlayerDeck.Add(OpponentDeck[0]);
                OpponentDeck.RemoveAt(0);

                PlayerDeck.Add(PlayerDeck[0]);
                PlayerDeck.RemoveAt(0);

                Console.ForegroundColor = ConsoleColor.Blue;
                Console.WriteLine("\nPlayer has the better card!");

                // If this is a war game, award the spoils.
                if (isWar)
                {
                    // Spoils go to the bottom in wager order, all of the player's wagered cards
                    // and then all of the opponent's. The loops already leave both wagers empty
                    // before the Clear calls.
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    Console.WriteLine("Player wins the War spoils!\n");
                    while (PlayerWarWager.Count > 0)
                    {
                        PlayerDeck.Add(PlayerWarWager[0]);
                        PlayerWarWager.RemoveAt(0);
                    }
                    while (OpponentWarWager.Count > 0)
                    {
                        PlayerDeck.Add(OpponentWarWager[0]);
                        OpponentWarWager.RemoveAt(0);
                    }

                    // Clear the Wagers for future war games.
                    PlayerWarWager.Clear();
                    OpponentWarWager.Clear();
                }

                PrintGameState(PlayerDeck, OpponentDeck);
                Console.ResetColor();
                // The totals count only the two decks; after a win the wagers are empty, so the
                // total shown is the full 52.
                Console.WriteLine("\n\nPlayer has (" + PlayerDeck.Count + "/" + (PlayerDeck.Count + OpponentDeck.Count) + ") cards.");
                Console.WriteLine("Opponent has (" + OpponentDeck.Count + "/" + (PlayerDeck.Count + OpponentDeck.Count) + ") cards.");
            }
            // Opponent wins.
            else if (HighestScoringWins == 1)
            {
                // Mirrors the player branch: the player's card, then the opponent's own top card,
                // go to the bottom of the opponent's deck.
                OpponentDeck.Add(PlayerDeck[0]);
                PlayerDeck.RemoveAt(0);

                OpponentDeck.Add(OpponentDeck[0]);
                OpponentDeck.RemoveAt(0);

                Console.ForegroundColor = ConsoleColor.Red;
                Console.WriteLine("\nOpponent has the better card!");

                // If this is a war game, award the spoils.
                if (isWar)
                {
                    Console.ForegroundColor = ConsoleColor.Yellow;
                    Console.WriteLine("Opponent wins the War spoils!\n");
                    while (PlayerWarWager.Count > 0)
                    {
                        OpponentDeck.Add(PlayerWarWager[0]);
                        PlayerWarWager.RemoveAt(0);
                    }
                    while (OpponentWarWager.Count > 0)
                    {
                        OpponentDeck.Add(OpponentWarWager[0]);
                        OpponentWarWager.RemoveAt(0);
                    }

                    // Clear the Wagers for future war games.
                    PlayerWarWager.Clear();
                    OpponentWarWager.Clear();
                }

                PrintGameState(PlayerDeck, OpponentDeck);
                Console.ResetColor();
                Console.WriteLine("\n\nPlayer has (" + PlayerDeck.Count + "/" + (PlayerDeck.Count + OpponentDeck.Count) + ") cards.");
                Console.WriteLine("Opponent has (" + OpponentDeck.Count + "/" + (PlayerDeck.Count + OpponentDeck.Count) + ") cards.");
            }
            // War!
            else if (HighestScoringWins == 2)
            {
                // Both tied cards go into the wagers. After RemoveAt(0), index 1 holds the card
                // that was third from the top, so that card is staked face down while the old
                // second card stays on top as the next flip. With one card or none left, no
                // face-down card is taken.
                PlayerWarWager.Add(PlayerDeck[0]);
                PlayerDeck.RemoveAt(0);
                if (PlayerDeck.Count > 1)
                {
                    PlayerWarWager.Add(PlayerDeck[1]);
                    PlayerDeck.RemoveAt(1);
                }

                OpponentWarWager.Add(OpponentDeck[0]);
                OpponentDeck.RemoveAt(0);
                if(OpponentDeck.Count > 1)
                {
                    OpponentWarWager.Add(OpponentDeck[1]);
                    OpponentDeck.RemoveAt(1);
                }

                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine("\nThe cards are equal, it's WAR!");
                Console.WriteLine("Both players wager an additional face-down card!");
                Console.WriteLine("\nCurrent wager:");
                // Lists the whole wager so far, which grows with each consecutive tie, since the
                // wagers are only emptied when a flip is won.
                PlayerWarWager.ForEach(Console.WriteLine);
                OpponentWarWager.ForEach(Console.WriteLine);
                PrintGameState(PlayerDeck, OpponentDeck);
                

                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("\nPress a key to flip another card.");
                Console.ResetColor();
                Console.ReadKey(true);
                Console.Clear();
                // Plays the deciding flip with isWar set; a further tie comes back here and adds
                // more cards to the same wagers. The return stops the code below from running a
                // second check and prompt.
                PlayGame(PlayerDeck, OpponentDeck, true);
                return;
            }


            // Continue the game, unless the win condition has been reached.
            Console.ResetColor();
            // Checked again after the transfer, since the loser may just have given up their last
            // card. If the game is over, the message and the Escape wait have already happened, so
            // the method simply returns.
            if (!CheckForWinCondition(PlayerDeck, OpponentDeck))
            {
                Console.ForegroundColor = ConsoleColor.Green;
                Console.WriteLine("Press a key to flip another card.");
                Console.ReadKey(true);
                Console.Clear();
                PlayGame(PlayerDeck, OpponentDeck, false);
            }
        }
    }
}

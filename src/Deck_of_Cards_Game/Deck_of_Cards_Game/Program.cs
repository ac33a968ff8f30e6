/*
 * Entry point: creates a DeckManager and runs one game of War.
 */
namespace WarCardGame
{
    public class Program
    {
        static void Main(string[] args)
        {
            // Create Deck.
            DeckManager Deck = new DeckManager();
            Deck.StartGame();
        }
    }
}

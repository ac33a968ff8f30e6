/*
 * Runs the built game under a pseudo-terminal, answers its prompts with key presses, and turns
 * what it prints into data for the tests. Play drives one game: a reader thread collects output
 * and answers each flip prompt, while the calling thread waits for the final prompt, checks that
 * another key leaves the game running, and sends Escape. The constructor cuts the cleaned output
 * at each "Player flips:" into the setup text and one Flip per section. Parse fills each Flip by
 * matching the printed lines, and ReadTable splits the two deck columns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace WarCardGame.Tests
{
    /// <summary>
    /// One flip as the game printed it: the two flipped cards and what followed them.
    /// </summary>
    public class Flip
    {
        /// <summary>
        /// Better and Spoils name the winning side, or stay null when the section has no such line.
        /// </summary>
        public string PlayerCard, OpponentCard, Better, Spoils;
        public bool War;
        /// <summary>
        /// -1 means the section printed no card counts.
        /// </summary>
        public int PlayerCount = -1, OpponentCount = -1;
        public List<string> PlayerDeck, OpponentDeck, Wager;
    }

    /// <summary>
    /// Plays whole games of the built Deck_of_Cards_Game.exe in a pseudo-terminal, the way a player does,
    /// until one of them has a war, and keeps what that game printed.
    /// </summary>
    public class PlayedGame
    {
        /// <summary>
        /// Matches both flip prompts and the final Escape prompt.
        /// </summary>
        static readonly Regex Prompt = new Regex(@"flip (over a|another) card\.|Press Escape to Exit\.");
        /// <summary>
        /// Removes terminal control sequences and every carriage return, so the terminal's \r\n
        /// line ends become the \n the parsers expect.
        /// </summary>
        static readonly Regex Escapes = new Regex(@"\x1b(\[[0-9;?]*[ -/]*[@-~]|[()][0-9A-Za-z]|[^\[()])|\r");

        public string Output, Setup;
        public List<Flip> Flips = new List<Flip>();
        public bool RunningAfterOtherKey;
        public int ExitCode = -1;

        public PlayedGame()
        {
            // Plays up to five games until one has a war; each try replaces Output, Setup and
            // Flips, so the last game played is kept.
            for (int game = 0; game < 5 && !Flips.Any(f => f.War); game++)
            {
                Play();
                // Text before the first marker is the setup; each later piece holds one flip and
                // what followed it.
                string[] parts = Output.Split(new[] { "Player flips:" }, StringSplitOptions.None);
                Setup = parts[0];
                Flips = parts.Skip(1).Select(Parse).ToList();
            }
        }

        void Play()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Deck_of_Cards_Game.exe");
            // script gives the game a terminal; -e passes the game's exit code through and -f
            // flushes output as it comes.
            var start = new ProcessStartInfo("script", "-qefc \"mono '" + exe + "'\" /dev/null")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            start.EnvironmentVariables["TERM"] = "xterm";
            var output = new StringBuilder();
            var over = new ManualResetEvent(false);
            using (Process game = Process.Start(start))
            {
                // Press a key for each flip prompt the game shows, until it asks for Escape or ends.
                var reader = new Thread(() =>
                {
                    var buffer = new char[4096];
                    // scanned marks how much of output was already searched for prompts, so each
                    // prompt is answered once.
                    int read, scanned = 0;
                    while ((read = game.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Append(buffer, 0, read);
                        int seen = 0;
                        // Searches only the unsearched tail; scanned moves just past the last
                        // match, so a prompt split across two reads is found on the next pass.
                        foreach (Match m in Prompt.Matches(output.ToString(scanned, output.Length - scanned)))
                        {
                            seen = m.Index + m.Length;
                            if (m.Value.StartsWith("Press Escape")) over.Set();
                            else Press(game, "a");
                        }
                        scanned += seen;
                    }
                    // End of output also releases the waiting thread, so a game that stops without
                    // the Escape prompt does not hold it for the full minute.
                    over.Set();
                });
                reader.Start();
                // The key checks run only when the Escape prompt came within a minute and the game
                // is still alive.
                if (over.WaitOne(TimeSpan.FromMinutes(1)) && !game.HasExited)
                {
                    Thread.Sleep(500);
                    // x stands for any key but Escape; if the game still runs half a second later,
                    // Escape is sent.
                    Press(game, "x");
                    Thread.Sleep(500);
                    RunningAfterOtherKey = !game.HasExited;
                    if (RunningAfterOtherKey) Press(game, "\x1b");
                }
                // Kills a game that has not exited within ten seconds; the reader thread ends once
                // the output closes.
                if (!game.WaitForExit(10000)) game.Kill();
                game.WaitForExit();
                reader.Join();
                ExitCode = game.ExitCode;
            }
            Output = Escapes.Replace(output.ToString(), "");
        }

        static void Press(Process game, string key)
        {
            game.StandardInput.Write(key);
            game.StandardInput.Flush();
        }

        static Flip Parse(string text)
        {
            // The card line holds the two flipped cards, separated by spaces; without one, both
            // cards are empty strings.
            Match cards = Regex.Match(text, @"\n(\w+ \(\w+\)) +(\w+ \(\w+\))\n");
            Match better = Regex.Match(text, @"\n(\w+) has the better card!");
            Match spoils = Regex.Match(text, @"\n(\w+) wins the War spoils!");
            Match counts = Regex.Match(text, @"Player has \((\d+)/52\) cards\.\nOpponent has \((\d+)/52\) cards\.");
            var flip = new Flip
            {
                PlayerCard = cards.Groups[1].Value,
                OpponentCard = cards.Groups[2].Value,
                War = text.Contains("it's WAR!"),
                Better = better.Success ? better.Groups[1].Value : null,
                Spoils = spoils.Success ? spoils.Groups[1].Value : null,
            };
            if (counts.Success)
            {
                flip.PlayerCount = int.Parse(counts.Groups[1].Value);
                flip.OpponentCount = int.Parse(counts.Groups[2].Value);
            }
            // ReadTable uses the first deck table in the section; without one both lists stay
            // empty.
            ReadTable(text, out flip.PlayerDeck, out flip.OpponentDeck);
            int wager = text.IndexOf("Current wager:\n");
            // 15 skips "Current wager:\n"; the wager is the lines below it up to the first blank
            // line, or null when absent.
            flip.Wager = wager < 0 ? null : text.Substring(wager + 15).Split('\n').TakeWhile(l => l != "").ToList();
            return flip;
        }

        /// <summary>
        /// Reads the two columns under "Player Deck:" and "Opponent Deck:"; the Opponent's starts at column 24.
        /// </summary>
        public static void ReadTable(string text, out List<string> player, out List<string> opponent)
        {
            player = new List<string>();
            opponent = new List<string>();
            int start = text.IndexOf("Opponent Deck:\n");
            if (start < 0) return;
            // Rows end at the first blank line; where one column is longer, the other's cells are
            // blank and skipped.
            foreach (string line in text.Substring(start + 15).Split('\n').TakeWhile(l => l.Trim() != ""))
            {
                // Text up to column 24 is the Player's card, so a line shorter than that has no
                // Opponent card.
                string left = line.Substring(0, Math.Min(24, line.Length)).Trim();
                string right = line.Length > 24 ? line.Substring(24).Trim() : "";
                if (left != "") player.Add(left);
                if (right != "") opponent.Add(right);
            }
        }
    }
}

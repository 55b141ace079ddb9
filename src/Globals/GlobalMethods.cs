/*
 * Reversibly shuffles a string. scramble appends a fixed marker and swaps characters using
 * positions drawn from a Random seeded with 259. unscramble regenerates those positions from the
 * same seed and undoes the swaps, then strips the marker. Both methods must keep the same seed and
 * marker for a round trip to work.
 */
using System;
using System.Collections.Generic;

namespace BranoVex.Globals
{
    public static class GlobalMethods
    {
        public static string scramble(string unscrambledinput)
        {
            //random appender
            string ra = "SCRAMBLE_APPENDER_PLACEHOLDER";
            // Concatenating onto null yields just the marker, so a null input scrambles the marker
            // alone.
            unscrambledinput += ra;

            char[] charArray = unscrambledinput.ToCharArray();
            Random r = new Random(259);
            int location;
            char holder;

            for (int i = 0; i < charArray.Length; i++)
            {
                // Each target depends only on the seed and the array length; unscramble sees the
                // same length, so it draws the same targets.
                location = r.Next(0, charArray.Length);
                holder = charArray[location];
                charArray[location] = charArray[i];
                charArray[i] = holder;
            }

            string scrambledresult;
            scrambledresult = new string(charArray);

            return scrambledresult;
        }

        public static string unscramble(string scrambledinput)
        {
            //random appender
            string ra = "SCRAMBLE_APPENDER_PLACEHOLDER";

            Random r = new Random(259);
            char[] charArray = scrambledinput.ToCharArray();

            List<int> randomLocation = new List<int>();
            for (int i = 0; i < charArray.Length; i++)
            {
                randomLocation.Add(r.Next(0, charArray.Length));
            }

            char holder;
            // Each swap is its own inverse, so undoing them last to first restores the text. For
            // example, targets [2,0,1] are applied as 0↔2, 1↔0, 2↔1 and undone as 2↔1, 1↔0, 0↔2.
            for (int i = charArray.Length - 1; i >= 0; i--)
            {
                holder = charArray[randomLocation[i]];
                charArray[randomLocation[i]] = charArray[i];
                charArray[i] = holder;
            }

            string scrambledresult;
            scrambledresult = new string(charArray);

            // Replace removes every occurrence of the marker, including any inside the original
            // text.
            scrambledresult = scrambledresult.Replace(ra, "");

            return scrambledresult;
        }
    }
}

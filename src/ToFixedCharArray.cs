/*
 * Turns a string into a char array of exactly the requested length, cutting longer text and
 * padding shorter text with spaces. Characters are kept as they are, with no encoding step.
 */
using System;
using System.Linq;

namespace PlateDraw_Pxml
{
    public static class ToFixedCharArray
    {
        private static char[] spaces;

        static ToFixedCharArray()
        {
            spaces = new char[128];
            for (int i = 0; i < 128; i++)
                spaces[i] = ' ';
        }

        public static char[] toFixedCharArray(this string value, int len)
        {
            char[] rtnVal = new char[len];
            int charcnt = value == null ? 0 : value.Length;
            charcnt = Math.Min(charcnt, len);
            if (charcnt > 0)
            {
                // Only the first charcnt characters are taken from the string, so long input is
                // cut without copying it all; a null string leaves the whole array as spaces.
                Array.Copy(value.ToCharArray(0, charcnt), 0, rtnVal, 0, charcnt);
            }
            // The space buffer holds 128, so longer padding is copied from it in parts.
            for (int spaceCnt = len - charcnt; spaceCnt > 0; spaceCnt -= spaces.Length)
                Array.Copy(spaces, 0, rtnVal, len - spaceCnt, Math.Min(spaceCnt, spaces.Length));
            return rtnVal;
        }
    }
}

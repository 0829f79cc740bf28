/*
 * Turns a string into an ASCII byte array of exactly the requested length, for fixed-width fields.
 * Longer text is cut off and shorter text is padded with spaces; the ASCII encoder replaces
 * non-ASCII characters.
 */
using System;
using System.Linq;
using System.Text;

namespace PlateDraw_Pxml
{
    public static class ToFixedByteArray
    {
        private static byte[] spaces;
        static ToFixedByteArray()
        {
            spaces = new byte[128];
            for (int i = 0; i < 128; i++)
                spaces[i] = (byte)' ';
        }

        public static byte[] toFixedByteArray(this string value, int len)
        {
            byte[] rtnVal = new byte[len];
            int charcnt = value == null ? 0 : value.Length;
            // Null counts as empty. "AB" with len 5 yields A, B and three spaces, and "ABCDEF"
            // with len 4 yields ABCD.
            charcnt = Math.Min(charcnt, len);
            if (charcnt > 0)
            {
                Array.Copy(System.Text.Encoding.ASCII.GetBytes(value), 0, rtnVal, 0, charcnt);
            }
            // The space buffer holds 128, so longer padding is copied from it in parts.
            for (int spaceCnt = len - charcnt; spaceCnt > 0; spaceCnt -= spaces.Length)
                Array.Copy(spaces, 0, rtnVal, len - spaceCnt, Math.Min(spaceCnt, spaces.Length));
            return rtnVal;
        }
    }
}

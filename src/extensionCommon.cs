using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Autodesk.Revit.DB;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// String, number, point and list helpers, used both as extension methods and as
    /// extensionCommon.x(...).
    /// </summary>
    public static class extensionCommon
    {
        public static bool startsWithI(this string text, string value)
        {
            return text.StartsWith(value, StringComparison.OrdinalIgnoreCase);
        }

        public static bool endsWithI(this string text, string value)
        {
            return text.EndsWith(value, StringComparison.OrdinalIgnoreCase);
        }

        public static bool equalI(this string text, string value)
        {
            return string.Equals(text, value, StringComparison.OrdinalIgnoreCase);
        }

        public static bool containsI(this string text, string value)
        {
            return text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static int ToInt32(this string text)
        {
            return ToInt32(text, 0);
        }

        /// <summary>
        /// The whole number (optional sign, then digits) that begins at start, 0 when there is none.
        /// For example "ITC_ELWP_T_3" from 11 gives 3, "2017" from 0 gives 2017.
        /// </summary>
        public static int ToInt32(this string text, int start)
        {
            if (text == null || start < 0 || start >= text.Length) return 0;
            Match m = Regex.Match(text.Substring(start), @"^\s*[+-]?\d+");
            int value;
            if (!m.Success || !int.TryParse(m.Value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out value)) return 0;
            return value;
        }

        /// <summary>
        /// The number at the start of the text, with a point or a comma as decimal separator, 0 when
        /// there is none.
        /// </summary>
        public static double ToDouble(this string text)
        {
            if (text == null) return 0;
            Match m = Regex.Match(text, @"^\s*[+-]?(\d+([.,]\d*)?|[.,]\d+)([eE][+-]?\d+)?");
            if (!m.Success) return 0;
            return double.Parse(m.Value.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public static int ToInt32(this double value)
        {
            return Convert.ToInt32(value);
        }

        public static string toStringNeutral(this double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        public static string toStringNeutral(this double value, string format)
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }

        /// <summary>Base64 of the text's UTF-8 bytes; lineBreaks breaks lines every 76 characters as MIME does.</summary>
        public static string encodeMIME(this string text, bool lineBreaks)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text),
                lineBreaks ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None);
        }

        public static bool pointAlmostEqual(this XYZ p1, XYZ p2, double tolerance)
        {
            return Math.Abs(p1.X - p2.X) <= tolerance && Math.Abs(p1.Y - p2.Y) <= tolerance && Math.Abs(p1.Z - p2.Z) <= tolerance;
        }

        public static XYZ pointWorldToLocal(this Transform transform, XYZ point)
        {
            return transform.Inverse.OfPoint(point);
        }

        public static XYZ pointLocalToWorld(this Transform transform, XYZ point)
        {
            return transform.OfPoint(point);
        }

        /// <summary>Fills the list up to its capacity with new objects.</summary>
        public static void InitClass<T>(this List<T> list) where T : new()
        {
            while (list.Count < list.Capacity) list.Add(new T());
        }

        /// <summary>Fills the list up to its capacity with default values.</summary>
        public static void InitValues<T>(this List<T> list)
        {
            while (list.Count < list.Capacity) list.Add(default(T));
        }

        /// <summary>
        /// Splits text at any of the separator characters into items, at most items.Length fields;
        /// unused items become "". trim trims every field; keepQuoted leaves separators inside
        /// double quotes alone. Returns the number of fields found.
        /// </summary>
        public static int splitString(string text, string separators, string[] items, bool trim, bool keepQuoted)
        {
            int count = 0;
            bool inQuote = false;
            StringBuilder field = new StringBuilder();
            for (int i = 0; i <= text.Length && count < items.Length; i++)
            {
                if (i < text.Length && keepQuoted && text[i] == '"') inQuote = !inQuote;
                if (i == text.Length || (!inQuote && separators.IndexOf(text[i]) >= 0))
                {
                    items[count++] = trim ? field.ToString().Trim() : field.ToString();
                    field.Clear();
                }
                else
                    field.Append(text[i]);
            }
            for (int i = count; i < items.Length; i++) items[i] = "";
            return count;
        }

        /// <summary>Trims the text and removes one pair of surrounding double quotes.</summary>
        public static string unquoteAndTrim(string text)
        {
            text = text.Trim();
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
                text = text.Substring(1, text.Length - 2).Trim();
            return text;
        }

        public static bool EqualArray(byte[] a, byte[] b)
        {
            if (a == null || b == null) return a == b;
            if (a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++)
                if (a[i] != b[i]) return false;
            return true;
        }

        /// <summary>Runs the action on the control's thread.</summary>
        public static void invoke(Control control, MethodInvoker action)
        {
            if (control.InvokeRequired)
                control.Invoke(action);
            else
                action();
        }
    }
}

using System;

namespace RalneVio.Classes
{
    public static class EspressoExtensions
    {
        /// <summary>
        /// Index of the first item, from startIndex on, that matches; -1 when none does.
        /// </summary>
        public static int IndexOf<T>(this T[] items, int startIndex, Func<T, bool> predicate)
        {
            return Array.FindIndex(items, startIndex, x => predicate(x));
        }

        public static int IndexOf<T>(this T[] items, Func<T, bool> predicate)
        {
            return items.IndexOf(0, predicate);
        }

        /// <summary>
        /// The text of a C# string literal without its quotes: "General" gives General.
        /// </summary>
        public static string UnQuote(this string value)
        {
            return value.Substring(1, value.Length - 2);
        }

        /// <summary>
        /// The first line of the text, trimmed: " A.B\r\n&lt;div" gives A.B.
        /// </summary>
        public static string AsCleanString(this string value)
        {
            return value.Split('\n')[0].Trim();
        }
    }
}

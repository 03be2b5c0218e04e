/*
 * Helpers used around the JavaScript model: converting double-quoted literals to single-quoted
 * ones, generating short variable names from integers, filling queues, and wrapping functions and
 * error lists as XML.
 */
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Collections.Generic;

namespace RalneVio.Classes.Javascript
{
    public static class JsExtensions
    {
        /// <summary>
        /// The first character of a generated name comes from these 52 letters, so a name never
        /// starts with a digit or underscore.
        /// </summary>
        static readonly char[] StartChars = "eijkabcxyzmnorstuvwfghpqldEIJKABCXYZMNORSTUVWFGHPQLD".ToArray();
        /// <summary>
        /// Later characters may also be digits or underscore, giving 63 choices.
        /// </summary>
        static readonly char[] EndChars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789_".ToArray();

        public static string GetSingleQuoteString(this string value)
        {
            var output = value;
            // Only double-quoted literals are rewritten; the escaped inner quotes are unescaped
            // and single quotes not already escaped are escaped.
            if (value.StartsWith("\""))
            {
                // Drops both outer quotes on the assumption that the value also ends with one.
                value = value.Substring(1, value.Length - 2);
                // Example: the literal "a'b" becomes 'a\'b'. The regex matches whole escape
                // sequences first, so an existing \' passes through unchanged.
                output = "'" + Regex.Replace(value.Replace("\\\"", "\""), @"\\.|'", m => m.Value == "'" ? "\\'" : m.Value) + "'";
            }
            return output;
        }

        /// <summary>
        /// Expects a non-negative number. 0 gives "e", 51 gives "D", 52 gives "ea" (index 0, then
        /// (1-1)%63 = 0 gives 'a'), and 53 gives "ia".
        /// </summary>
        public static string GetVarName(this int i)
        {
            var index = i % StartChars.Length;
            i /= StartChars.Length;
            var value = StartChars[index].ToString(CultureInfo.InvariantCulture);
            while (i > 0)
            {
                index = (i - 1) % EndChars.Length;
                i /= EndChars.Length;
                value += EndChars[index];
            }
            return value;
        }

        public static Queue<TValue> ToQueue<TValue>(this IEnumerable<TValue> values)
        {
            var queue = new Queue<TValue>();
            foreach (var value in values)
            {
                queue.Enqueue(value);
            }
            return queue;
        }

        public static XElement ToXml(this JsFunction function)
        {
            return new XElement("Javascript", function.ToString());
        }

        public static XElement ToXml(this JsErrors errors)
        {
            var output = new XElement("Errors");
            // With no entries it returns a Status element reading Success instead of an empty
            // Errors element. Otherwise errors are listed before warnings.
            if (!errors.Errors.Any() && !errors.Warnings.Any()) return new XElement("Status", "Success");
            foreach (var error in errors.Errors)
            {
                output.Add(new XElement("Error", error));
            }
            foreach (var warning in errors.Warnings)
            {
                output.Add(new XElement("Warning", warning));
            }
            return output;
        }
    }
}

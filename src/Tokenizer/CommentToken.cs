using System;
using System.Text.RegularExpressions;

namespace RalneVio.Classes.Tokenizer
{
    /// <summary>
    /// Comment delimiters stored in regex-escaped form, so they can be placed directly into the
    /// tokenizer pattern.
    /// </summary>
    public class CommentToken
    {
        public string Start { get; set; }
        public string End { get; set; }

        /// <summary>
        /// A start marker alone makes a single-line comment that ends at a newline.
        /// </summary>
        public CommentToken(string start)
        {
            Start = RegexEscape(start);
            End = "\n";
        }

        public CommentToken(string start, string end)
        {
            Start = RegexEscape(start);
            End = RegexEscape(end);
        }

        public static string RegexEscape(string value) {
            return Regex.Escape(value);
        }

    }
}

/*
 * Flag tests for TokenType: Is is true when any bit is shared, so (WhiteSpace |
 * NewLine).Is(NewLine) is true, and IsNot is true when none is. Args is a shorthand for
 * string.Format.
 */
namespace RalneVio.Classes.Tokenizer
{
    public static class TokenExts
    {
        public static bool Is(this TokenType self, TokenType token)
        {
            return (self & token) > 0;
        }

        public static bool IsNot(this TokenType self, TokenType token)
        {
            return (self & token) == 0;
        }

        public static string Args(this string self, params object[] args)
        {
            return string.Format(self, args);
        }
    }
}

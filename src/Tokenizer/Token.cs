/*
 * One token with its type, text, line and column. Equality uses type and text only, and the ==
 * operator compares a token with a string by its text.
 */
namespace RalneVio.Classes.Tokenizer
{
    public class Token
    {
        public int LineNumber { get; set; }
        public int StartIndex { get; set; }
        public int Length { get; set; }
        
        public TokenType Type { get; set; }
        public string Value { get; set; }

        public Token(TokenType type, string value, int lineNumber, int startIndex)
        {
            Type = type;
            Value = value;
            LineNumber = lineNumber;
            StartIndex = startIndex;
            // Length is taken from the value, so a null value throws here.
            Length = value.Length;
        }

        public override string ToString()
        {
            return string.Format("Token Type[{0}] Value[{1}]", Type, Value);
        }

        /// <summary>
        /// Only defined for a token and a string, so comparing two tokens with == uses reference
        /// equality.
        /// </summary>
        public static bool operator ==(Token token, string value)
        {
            if (ReferenceEquals(token, null))
                return (value == null);

            return token.Value == value;
        }
        
        public static bool operator !=(Token token, string value)
        {
            return !(token == value);
        }

        /// <summary>
        /// Position is ignored, so the same text of the same type at two places counts as equal.
        /// </summary>
        protected bool Equals(Token other)
        {
            return Type == other.Type && string.Equals(Value, other.Value);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((Token) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the same two members Equals uses, which keeps equal tokens hashing
                // alike.
                return ((int)Type * 397) ^ (Value != null ? Value.GetHashCode() : 0);
            }
        }
    }
}

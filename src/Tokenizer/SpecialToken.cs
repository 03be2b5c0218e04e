/*
 * Named regex alternative that the tokenizer adds as a group of that name; a match of it gets
 * Type.
 */
namespace RalneVio.Classes.Tokenizer
{
    public class SpecialToken
    {
        public string Name { get; set; }
        public TokenType Type { get; set; }
        public string Regex { get; set; }

        public SpecialToken(string name, TokenType type, string regex)
        {
            Name = name;
            Type = type;
            Regex = regex;
        }
    }
}

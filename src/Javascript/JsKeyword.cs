using RalneVio.Classes.Tokenizer;

namespace RalneVio.Classes.Javascript
{
    /// <summary>
    /// Wraps a keyword token and renders its text unchanged. It is neither symbol nor string, so
    /// the renderers separate it from neighbouring words with spaces.
    /// </summary>
    public class JsKeyword : IJsAtom
    {
        public Token Token { get; set; }
        public string Value { get { return Token.Value; } }

        public bool IsSymbol { get { return false; } }
        public bool IsString { get { return false; } }

        public JsKeyword(Token token)
        {
            Token = token;
        }

        public override string ToString()
        {
            return Value;
        }
    }
}

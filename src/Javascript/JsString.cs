using RalneVio.Classes.Tokenizer;

namespace RalneVio.Classes.Javascript
{
    /// <summary>
    /// A string-literal atom whose Value starts as the token text. Once Variable is set, it renders
    /// as that variable's name and stops counting as a string, so spacing treats it like a word.
    /// </summary>
    public class JsString : IJsAtom
    {
        public Token Token { get; set; }
        public string Value { get; set; }

        public JsVariable Variable { get; set; }

        public bool IsSymbol { get { return false; } }
        public bool IsString { get { return Variable == null; } }

        public JsString(Token token)
        {
            Token = token;
            Value = token.Value;
        }

        public override string ToString()
        {
            if (Variable != null)
                return Variable.ToString();
            return Value;
        }
    }
}

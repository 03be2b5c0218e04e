using RalneVio.Classes.Tokenizer;

namespace RalneVio.Classes.Javascript
{
    /// <summary>
    /// An identifier atom whose Name starts as the token text but can be reassigned. Value and
    /// ToString always follow the current Name. IsMinified stores a flag that this class never
    /// reads.
    /// </summary>
    public class JsVariable : IJsAtom
    {
        public Token Token { get; set; }
        public string Name { get; set; }
        public string Value { get { return Name; } }

        public bool IsMinified { get; set; }

        public bool IsSymbol { get { return false; } }
        public bool IsString { get { return false; } }

        public JsVariable(Token token)
        {
            Token = token;
            Name = token.Value;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}

/*
 * Wraps one Token as a plain tree atom, reading its text and kind from that token.
 */
using RalneVio.Classes.Tokenizer;
using System;

namespace RalneVio.Classes.Javascript
{
    public class JsAtom : IJsAtom
    {
        public Token Token { get; set; }
        /// <summary>
        /// Read from Token each time, so JoinDeclarations turning ";" into "," shows up here.
        /// </summary>
        public string Value
        {
            get
            {
                return Token.Value;
            }
        }

        public bool IsSymbol
        {
            get
            {
                return Token.Type.Is(TokenType.Symbol);
            }
        }

        public bool IsString
        {
            get
            {
                return Token.Type.Is(TokenType.Quoted);
            }
        }

        public JsAtom(Token token)
        {
            Token = token;
        }

        public override string ToString()
        {
            return Token.Value;
        }
    }
}

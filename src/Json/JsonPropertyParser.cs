/*
 * Reads one "name": value pair from the front of the token list, removing each token it uses. The
 * token after the colon picks the parser, and each parser consumes its own tokens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneVio.Classes.Tokenizer;

namespace RalneVio.Classes.Json
{
    public static class JsonPropertyParser
    {
        public static JsonProperty Parse(List<Token> tokens)
        {
            var name = tokens.First();
            tokens.RemoveAt(0);
            if (name.Type != TokenType.Quoted)
            {
                throw new System.Exception("Expected quoted name");
            }

            if (tokens.First().Value != ":")
            {
                throw new System.Exception("Expected quoted name");
            }
            tokens.RemoveAt(0);
            IJson val;
            switch (tokens.First().Value)
            {
                case "{":
                    val = JsonObjectParser.Parse(tokens);
                    break;
                case "[":
                    val = JsonArrayParser.Parse(tokens);
                    break;
                default:
                    val = JsonValueParser.Parse(tokens);
                    break;
            }

            // The quoted token keeps its quotes, so one character is cut from each end, turning
            // "\"age\"" into age.
            var prop = new JsonProperty(name.Value.Substring(1, name.Value.Length - 2), val);
            
            return prop;
        }
    }
}

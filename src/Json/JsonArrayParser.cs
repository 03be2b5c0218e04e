/*
 * Builds a JsonArray from a token list or from XML elements, recursing into itself and into the
 * object and value parsers for nested children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RalneVio.Classes.Tokenizer;

namespace RalneVio.Classes.Json
{
    public static class JsonArrayParser
    {
        /// <summary>
        /// Expects the list to start at '['. It removes every token through the matching ']', so
        /// the caller continues at the next token: for [ 1 , 2 ] , the list is left starting at
        /// ",".
        /// </summary>
        public static JsonArray Parse(List<Token> tokens)
        {
            var output = new JsonArray();
            if (tokens.First().Value != "[") throw new Exception("Expected openning '['");
            tokens.RemoveAt(0);
            if (tokens.First().Value == "]")
            {
                tokens.RemoveAt(0);
                return output;
            }
            string peek;
            while (true)
            {
                IJson temp;
                peek = tokens.First().Value;
                switch (peek)
                {
                    case "[":
                        temp = Parse(tokens);
                        break;
                    case "{":
                        temp = JsonObjectParser.Parse(tokens);
                        break;
                    default:
                        temp = JsonValueParser.Parse(tokens);
                        break;
                }
                output.Children.Add(temp);
                // The token after each element must be ',' to continue; any other token ends the
                // list and must be ']'.
                var token = tokens.First();
                tokens.RemoveAt(0);
                peek = token.Value;
                if (peek != ",") break;
            }
            if (peek != "]") throw new Exception("Expected closing ']' or ','");
            return output;
        }

        /// <summary>
        /// Elements without children are values, unless marked array="Y" or object="Y". Elements
        /// marked array="Y" are nested arrays; anything else is an object.
        /// </summary>
        public static JsonArray Parse(XElement[] xmls)
        {
            var output = new JsonArray();
            foreach (var xml in xmls)
            {
                IJson temp;
                if (!xml.HasElements && xml.Attribute("array") == null && xml.Attribute("object") == null)
                {
                    temp = JsonValueParser.Parse(xml);
                }
                else
                {
                    // An array attribute with any value other than "Y" sends the element to the
                    // object parser.
                    if (xml.Attribute("array") != null && xml.Attribute("array").Value == "Y")
                        temp = Parse(xml.Elements().ToArray());
                    else
                        temp = JsonObjectParser.Parse(xml);
                }
                output.Children.Add(temp);
            }
            return output;
        }
    }
}

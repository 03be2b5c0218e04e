/*
 * Holds a JSON scalar as raw text plus a flag that tells literals (numbers, true, false, null)
 * from quoted strings. It also parses scalars, either from tokens or from the XML elements that
 * JsonProperty writes. ToJson writes the text back, adding quotes only to non-literals, and CValue
 * turns literals into CLR values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using RalneVio.Classes.Tokenizer;

namespace RalneVio.Classes.Json
{
    public class JsonValue : IJson
    {
        /// <summary>
        /// True for an unquoted literal; false for a string whose surrounding quotes have already
        /// been removed.
        /// </summary>
        public bool IsValue { get; private set; }
        public string Value { get; private set; }

        public JsonValue(string value, bool isValue)
        {
            Value = value;
            IsValue = isValue;
        }

        public string ToJson()
        {
            if (IsValue)
            {
                // Lowercasing leaves parsed keywords unchanged and turns an exponent such as 1E5
                // into 1e5.
                return Value.ToLower();
            }
            return "\"" + Value + "\"";
        }

        public object Dynamic
        {
            get { throw new NotImplementedException("JsonValue does not support the Dynamic property."); }
        }

        /// <summary>
        /// Returns the string for quoted values and null, bool, double, int or, past the int range,
        /// long for literals. Numbers are read in the invariant culture, as JSON writes them.
        /// </summary>
        public object CValue()
        {
            if (!IsValue)
            {
                return Value;
            }

            switch (Value)
            {
                case ("null"):
                    return null;
                case ("true"):
                    return true;
                case ("false"):
                    return false;

                default:
                    // The leading minus is trimmed so the tokenizer classifies a bare number, e.g.
                    // "-2.5" is examined as "2.5".
                    var type = new Tokenizer.Tokenizer(Value.TrimStart('-')).Next().Type;
                    if (type.Is(TokenType.Float))
                    {
                        return double.Parse(Value, CultureInfo.InvariantCulture);
                    }
                    int intValue;
                    // Whole numbers that fit an int come back as int; a larger one such as
                    // 3000000000 falls through to long.Parse.
                    if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue)) return intValue;
                    return long.Parse(Value, CultureInfo.InvariantCulture);
                
            }
        }

    }
    public static class JsonValueParser
    {
        public static JsonValue Parse(List<Token> tokens)
        {
            var token = tokens.First();
            tokens.RemoveAt(0);

            switch (token.Type)
            {
                case TokenType.Text:
                    // Bare words match case-insensitively and are stored lowercase, so TRUE
                    // becomes true; any other bare word throws.
                    var lowerCase = token.Value.ToLower();
                    if (lowerCase == "true" || lowerCase == "false" || lowerCase == "null")
                    {
                        return new JsonValue(lowerCase, true);

                    }
                    throw new System.Exception("Unexpected keyword value");
                case TokenType.Quoted:
                    // The quotes are stripped, so the token "\"hi\"" becomes the string hi.
                    return new JsonValue(token.Value.Substring(1, token.Value.Length - 2), false);

                default:
                    
                    // Number is tested as a bit flag, so any token type sharing a bit with it
                    // counts as a number.
                    if ((token.Type & TokenType.Number) != 0)
                    {
                        return new JsonValue(token.Value, true);
                    }
                    // A minus sign is a token of its own, so it is joined to the number after it.
                    if (token.Value == "-" && (tokens.First().Type & TokenType.Number) != 0)
                    {
                        var number = tokens.First();
                        tokens.RemoveAt(0);
                        return new JsonValue("-" + number.Value, true);
                    }
                    throw new System.Exception("Unexpected value");
            }
        }

        public static JsonValue Parse(XElement xml)
        {
            var isValueAttr = xml.Attribute("value");
            // Only value="Y" marks a literal; a missing or different attribute yields a string,
            // and xml.Value joins all descendant text.
            var isValue = isValueAttr != null && isValueAttr.Value == "Y";
            return new JsonValue(xml.Value, isValue);
        }
    }
}

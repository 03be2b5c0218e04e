/*
 * Converts between JSON text, the JsonArray/JsonObject model and XML. Parse tokenizes the text,
 * drops whitespace tokens, and hands the token list to the array or object parser according to the
 * first token. The XML methods mark arrays with array="Y" so the model can be rebuilt.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using RalneVio.Classes.Tokenizer;

namespace RalneVio.Classes.Json
{
    public static class Json
    {
        public static IJson Parse(string json)
        {
            var tokenizer = new Tokenizer.Tokenizer(json);
            var tokens = tokenizer
                .Tokens()
                .Where(x => !x.Type.Is(TokenType.WhiteSpace))
                .ToList();
            // First() throws on an empty token list, so empty or whitespace-only input fails here.
            // Tokens after the root's closing bracket are not examined.
            switch (tokens.First().Value)
            {
                case "[":
                    return JsonArrayParser.Parse(tokens);
                case "{":
                    return JsonObjectParser.Parse(tokens);
                default:
                    throw new Exception("Unexpected starting character");
            }
        }

        public static JsonObject JsonFromXml(XDocument xml)
        {
            return JsonObjectParser.Parse(xml);
        }

        /// <summary>
        /// Create XML from the given json
        /// </summary>
        /// <param name="root">The name of the root element</param>
        /// <param name="json">Json value</param>
        /// <param name="arrayName">If it's an array then name the repeating elements. Default is 'Item'</param>
        /// <returns></returns>
        public static XDocument XmlFromJson(string root, IJson json, string arrayName = "Item")
        {
            // A value that is neither an array nor an object adds nothing, which gives an empty
            // root element.
            var xml = new XElement(root);
            var jsonArray = json as JsonArray;
            if (jsonArray != null)
            {
                xml.SetAttributeValue("array", "Y");
                xml.Add(jsonArray.GetElements(arrayName));
            }
            var jsonObject = json as JsonObject;
            if (jsonObject != null) xml.Add(jsonObject.GetElements());
            return new XDocument(xml);
        }
    }
}

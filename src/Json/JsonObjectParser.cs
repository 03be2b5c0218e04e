/*
 * Builds a JsonObject either from a token list or from an XML container. The token overload
 * consumes tokens from the front of the shared list. It hands each name/value pair to
 * JsonPropertyParser and stops just past the closing brace, so the caller's list resumes at the
 * next token. The XML overload walks child elements, picks array, object or value parsing from
 * their attributes and children, and decodes element names back to property names.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using RalneVio.Classes.Tokenizer;

namespace RalneVio.Classes.Json
{
    public static class JsonObjectParser
    {
        public static JsonObject Parse(List<Token> tokens)
        {
            var obj = new JsonObject();
            if (tokens.First().Value != "{")
            {
                throw new System.Exception("Expected openning '{'");
            }
            // The brace is removed before property parsing begins, because JsonPropertyParser
            // expects the list to start at a quoted name.
            tokens.RemoveAt(0);

            //no values
            if (tokens.First().Value == "}")
            {
                tokens.RemoveAt(0);
                return obj;
            }

            while (true)
            {
                var jp = JsonPropertyParser.Parse(tokens);
                obj.Children[jp.Name] = jp;
                var next = tokens.First();
                // The separator is consumed whichever branch follows, so after '}' the list starts
                // at whatever comes after this object.
                tokens.RemoveAt(0);
                if (next.Value == ",")
                {
                    continue;
                }
                else if (next.Value == "}")
                {
                    return obj;
                }
                else
                {
                    throw new System.Exception("Expected closing '}' or ','");
                }
            }
        }
        public static JsonObject Parse(XContainer xml)
        {
            var obj = new JsonObject();
            // Elements sharing a name are grouped and only the last of each is kept, so
            // <a>1</a><a>2</a> yields one property a with the text 2.
            foreach (var e in xml.Elements().GroupBy(x => x.Name).Select(x=>x.Last()))
            {
                IJson value;
                // The array attribute takes priority; an array element with no children still
                // becomes an array rather than a value, as an object="Y" element becomes an object.
                if (e.Attribute("array") != null && e.Attribute("array").Value == "Y")
                {
                    value = JsonArrayParser.Parse(e.Elements().ToArray());
                } else if (e.HasElements || e.Attribute("object") != null)
                {
                    // Any object attribute, whatever its value, makes a childless element a nested
                    // object, as does having child elements.
                    value = JsonObjectParser.Parse(e);
                }
                else
                {
                    value = JsonValueParser.Parse(e);
                }
                var prop = new JsonProperty(XmlConvert.DecodeName(e.Name.LocalName), value);
                obj.Children[prop.Name] = prop;
            }
            return obj;
        }
    }

}

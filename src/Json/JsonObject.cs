/*
 * JSON object stored as a dictionary of properties keyed by name. Serializes to JSON text and to
 * one XML element per property, and supports lookup by name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace RalneVio.Classes.Json
{
    public class JsonObject : IJson, IEnumerable<JsonProperty>
    {
        public Dictionary<string, JsonProperty> Children { get; private set; }

        public JsonObject()
        {
            Children = new Dictionary<string, JsonProperty>();
        }

        public IEnumerable<XElement> GetElements()
        {
            return Children.Values
                .Select(x => x.GetElement())
                .ToArray();
        }
        public string ToJson()
        {
            // Each property is written as "name":value followed by a comma, and the last comma is
            // trimmed: {"a":1,"b":[]}. No properties gives {}.
            var json = "";
                foreach (var child in Children.Values)
                {
                    var part = string.Format("\"{0}\":{1}", child.Name, child.Value.ToJson());
                    json += part + ",";
                }
               return "{" + json.TrimEnd(',') + "}";
        }

        /// <summary>
        /// Lookup uses the dictionary's default case-sensitive string comparison. A name mapped to
        /// a null property counts as missing.
        /// </summary>
        public bool TryGetValue(string name, out IJson value)
        {
            JsonProperty property;
            Children.TryGetValue(name, out property);

            if (property == null)
            {
                value = null;
                return false;
            }
            
            value = property.Value;
            return true;
        }

        public dynamic Dynamic {
            get { return new JsonDynamic("", this); }
        }



        public IEnumerator<JsonProperty> GetEnumerator()
        {
            return Children.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

}

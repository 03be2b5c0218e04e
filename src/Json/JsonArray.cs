/*
 * JSON array held as a mutable list of children that the parsers fill. Serializes to JSON text or
 * to XML elements, and exposes a dynamic view.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace RalneVio.Classes.Json
{
    public class JsonArray : IJson, IEnumerable<IJson>
    {
        public List<IJson> Children { get; private set; }

        public JsonArray()
        {
            Children = new List<IJson>();
        }

        /// <summary>
        /// Each child becomes an element named name. Nested arrays are marked array="Y", and their
        /// own items use the default "Item" name. Empty objects are marked object="Y".
        /// </summary>
        public IEnumerable<XElement> GetElements(string name = "Item")
        {
            var elements = new List<XElement>();
            foreach (var child in Children)
            {
                var value = child as JsonValue;
                if (value != null)
                {
                    // value="Y" is set only when the child's IsValue flag is true.
                    var element = new XElement(name, value.Value);
                    if (value.IsValue)
                        element.SetAttributeValue("value", "Y");
                    elements.Add(element);
                }
                var array = child as JsonArray;
                if (array != null)
                {
                    var element = new XElement(name, array.GetElements());
                    element.SetAttributeValue("array", "Y");
                    elements.Add(element);
                }
                var obj = child as JsonObject;
                if (obj != null)
                {
                    var element = new XElement(name, obj.GetElements());
                    if (!obj.Children.Any()) element.SetAttributeValue("object", "Y");
                    elements.Add(element);
                }
            }
            return elements;
        }

        public string ToJson()
        {
            // Aggregate throws on an empty sequence, which is why the empty case returns "[]"
            // separately. Children 1 and "a" give [1,"a"].
            return Children.Any() 
                ? "[" + Children.Select(x => x.ToJson()).Aggregate((x, y) => x + "," + y) + "]" 
                : "[]";
        }


        public IEnumerator<IJson> GetEnumerator()
        {
            return Children.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The wrapper has an empty name, so item names in its messages read "[0]", "[1]" and so
        /// on.
        /// </summary>
        public dynamic Dynamic {
            get { return new JsonDynamic("", this); }
        }
    }
}

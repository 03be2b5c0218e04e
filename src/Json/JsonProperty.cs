using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace RalneVio.Classes.Json
{
    public class JsonProperty
    {
        public string Name { get; private set; }
        public IJson Value { get; private set; }
        public JsonProperty(string name, IJson value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Values keep their raw text and are marked value="Y" when they are literals, so the XML
        /// parser can tell 5 from "5". A name that is not a valid XML name is encoded, as "first
        /// name" becomes "first_x0020_name".
        /// </summary>
        public XElement GetElement()
        {
            var name = XmlConvert.EncodeLocalName(Name);
            var valueT = Value as JsonValue;
            if (valueT != null)
            {
                var element = new XElement(name, valueT.Value);
                if (valueT.IsValue) element.SetAttributeValue("value", "Y");
                return element;
            }
            var arrayT = Value as JsonArray;
            if (arrayT != null)
            {
                // Array items are rendered through the property name so they can be read back as
                // child elements of this element.
                var element = new XElement(name, arrayT.GetElements(name));
                element.SetAttributeValue("array", "Y");
                return element;
            }
            var objectT = Value as JsonObject;
            if (objectT != null)
            {
                // An empty object is marked object="Y" so it is not read back as an empty value.
                var element = new XElement(name, objectT.GetElements());
                if (!objectT.Children.Any()) element.SetAttributeValue("object", "Y");
                return element;
            }
            // Only the three known IJson kinds can be written; any other implementation fails
            // here.
            throw new Exception("Unknown json type");
        }

        /// <summary>
        /// Nested objects and arrays are shown as "{}" and "[]" so the text stays one line.
        /// </summary>
        public override string ToString()
        {
            string val;
            if (Value is JsonObject)
            {
                val = "{}";
            }
            else if (Value is JsonArray)
            {
                val = "[]";
            }
            else
            {
                val = Value.ToJson();
            }
            return Name + ": " + val;
        }
        /// <summary>
        /// Equality and hash use only the name, so two properties with the same name and different
        /// values are equal.
        /// </summary>
        protected bool Equals(JsonProperty other)
        {
            return string.Equals(Name, other.Name);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((JsonProperty) obj);
        }

        public override int GetHashCode()
        {
            return Name != null ? Name.GetHashCode() : 0;
        }
    }
}

/*
 * Dynamic view over the JSON model that makes missing members safe to probe. Member access always
 * succeeds, giving a wrapper with no value instead of throwing, so d.a.b.Exists() can be tested.
 * Errors are raised only when Value, ToJson or enumeration is used on a missing or wrong-kind
 * node; the stored name is used in those messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

namespace RalneVio.Classes.Json
{
    public class JsonDynamic : DynamicObject, IEnumerable<JsonDynamic>, IJson
    {
        private readonly string _name;
        private readonly IJson _value;
        private readonly JsonType _type;

        public JsonDynamic(string name, IJson value)
        {
            _name = name;
            _value = value;
            if (value == null) _type = JsonType.None;
            else if (value is JsonObject) _type = JsonType.Object;
            else if (value is JsonArray) _type = JsonType.Array;
            else if (value is JsonValue) _type = JsonType.Value;
        }

        public bool Exists() { return _value != null; }

        public JsonType Type() { return _type; }

        public object Value()
        {
            if (!Exists()) throw new Exception(string.Format("{0} does not exist", _name));
            if (_type != JsonType.Value) throw new Exception(string.Format("{0} is not a value type", _name));
            return ((JsonValue) _value).CValue();
        }

        /// <summary>
        /// Always returns true, so the runtime never reports a missing member. Absent members, and
        /// members read from non-objects, yield an empty wrapper named after the member alone.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            IJson value;
            if (Exists() && _type == JsonType.Object && ((JsonObject)_value).TryGetValue(binder.Name, out value))
                result = new JsonDynamic(binder.Name, value);
            else
                result = new JsonDynamic(binder.Name, null);
            return true;
        }

        /// <summary>
        /// Objects enumerate their properties as wrappers named after each property. Arrays name
        /// each item parent[index], such as items[2]. Values and missing nodes throw.
        /// </summary>
        public IEnumerator<JsonDynamic> GetEnumerator()
        {
            switch (_type)
            {
                case JsonType.Object:
                    return ((JsonObject) _value)
                        .Children.Values
                        .Select((x, i) => new JsonDynamic(x.Name, x.Value))
                        .GetEnumerator();
                case JsonType.Array:
                    return ((JsonArray)_value)
                        .Select((x, i) => new JsonDynamic(string.Format("{0}[{1}]", _name, i), x))
                        .GetEnumerator();
                default: throw new ArgumentOutOfRangeException();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public string ToJson()
        {
            if (_type == JsonType.None) throw new Exception(string.Format("{0} does not exist", _name));
            return _value.ToJson();
        }

        public dynamic Dynamic {
            get { return this; }
        }
    }
}

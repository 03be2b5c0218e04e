using System;

namespace RalneVio.Classes.Json
{
    public enum JsonType
    {
        Object,
        Array,
        Value,

        /// <summary>
        /// Marks a value that is none of object, array or plain value.
        /// </summary>
        None
    }
}

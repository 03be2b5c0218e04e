using System;

namespace RalneVio.Classes.Json
{
    public enum JsonType
    {
        Object,
        Array,
        Value,

        /// <summary>
        /// Marks a member that does not exist, so there is no value to wrap.
        /// </summary>
        None
    }
}

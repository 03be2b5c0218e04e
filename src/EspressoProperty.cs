/*
 * Holds a property's name and type plus extra attribute strings, with the list starting empty
 * rather than null.
 */
using System.Collections.Generic;

namespace RalneVio.Classes
{
    public class EspressoProperty
    {
        public string PropertyName { get; set; }
        public string PropertyType { get; set; }
        public List<string> OtherAttributes { get; set; }

        public EspressoProperty()
        {
            this.OtherAttributes = new List<string>(); 
        }

    }
}

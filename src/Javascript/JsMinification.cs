using System.Collections.Generic;

namespace RalneVio.Classes.Javascript
{
    /// <summary>
    /// Groups a function, a name and a variable list that starts empty. It only holds these values
    /// and has no behaviour of its own.
    /// </summary>
    public class JsMinification
    {
        public JsFunction Function { get; set; }
        public string Name { get; set; }
        public List<JsVariable> Variables { get; set; }

        public JsMinification(JsFunction function, string name)
        {
            Function = function;
            Name = name;
            Variables = new List<JsVariable>();
        }
    }
}

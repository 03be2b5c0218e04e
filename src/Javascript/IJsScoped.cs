/*
 * Settable JsFunction and JsClause references plus read-only First and Last JsLink accessors.
 */
using RalneVio.Classes.Javascript;

namespace RalneVio.Classes.Javascript
{
    public interface IJsScoped
    {
        JsFunction Function { get; set; }

        JsClause Clause { get; set; }

        JsLink First { get; }

        JsLink Last { get; }
    }
}

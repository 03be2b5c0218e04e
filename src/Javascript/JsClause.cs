/*
 * A block of JavaScript held as an ordered list of children, each a single token link or a nested
 * clause, together with its enclosing function and clause. First and Last descend through nested
 * children to the outermost token links. ToString joins the children with only the spaces needed
 * to keep words apart.
 */
using System.Collections.Generic;
using System.Linq;
using RalneVio.Classes.Tokenizer;

namespace RalneVio.Classes.Javascript
{
    public class JsClause : IJsScoped
    {
        public JsFunction Function { get; set; }
        public JsClause Clause { get; set; }
        public List<IJsScoped> Expressions { get; set; }

        /// <summary>
        /// Descends until an item returns itself as First, which must be a JsLink. An empty
        /// Expressions list makes LINQ First throw.
        /// </summary>
        public JsLink First { get { var scoped = Expressions.First(); while (scoped.First != scoped) scoped = scoped.First; return (JsLink)scoped; } }
        public JsLink Last { get { var scoped = Expressions.Last(); while (scoped.Last != scoped) scoped = scoped.Last; return (JsLink)scoped; } }

        public JsClause(JsFunction function, JsClause clause)
        {
            Clause = clause;
            Function = function;
            Expressions = new List<IJsScoped>();
        }

        public override string ToString()
        {
            var output = "";
            var first = true;
            foreach (var item in Expressions)
            {
                // No space goes before the first child, after a child ending in a symbol, or
                // before a child starting with a symbol or string. For example, "return" then "x"
                // gives "return x", but "x" then "(" gives "x(".
                var space = first || item.First.Atom.IsSymbol || item.First.Atom.IsString ? "" : " ";
                output += space + item;
                first = item.Last.Atom.IsSymbol;
            }
            return output;
        }
    }
}

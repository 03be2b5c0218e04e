/*
 * A clause that is also a function scope. Depth counts nesting from 0 at the outermost function.
 * Variables holds at most one entry per name. ToString renders the token chain from this
 * function's First link by following Next to the end of the chain, inserting spaces only where
 * needed and breaking long output into lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalneVio.Classes.Javascript
{
    public class JsFunction : JsClause
    {
        public readonly int Depth;
        public string Name { get; set; }
        public List<JsVariable> Variables { get; set; }

        public JsFunction(JsFunction function, JsClause clause) : base(function, clause)
        {
            Depth = function == null ? 0 : function.Depth + 1;
            Variables = new List<JsVariable>();
        }

        /// <summary>
        /// Returns true when this function is an ancestor at any level, not only the direct parent.
        /// It climbs from the given function's parent until reaching this depth, then compares
        /// references. For example, a depth-1 function tested against a depth-3 one climbs from
        /// depth 2 to depth 1. A function at the same or a greater depth returns false.
        /// </summary>
        public bool IsParentOf(JsFunction function)
        {
            if (Depth >= function.Depth) return false;
            var func = function.Function;
            while (func.Depth > Depth) func = func.Function;
            return this == func;
        }

        public void AddVariable(JsVariable variable)
        {
            // A second variable with an existing name is ignored, keeping the first one.
            if (Variables.Any(x => x.Name == variable.Name)) return;
            Variables.Add(variable);
        }

        public override string ToString()
        {
            var nlBreak = "{ ; } . , || &&".Split(' ');
            var operators = new[] { '+', '-' };
            var output = new StringBuilder();
            var first = true;
            var last = " ";
            var link = First;
            var length = 0;
            while (link != null)
            {
                var value = link.Atom.ToString();
                // Two word-like atoms in a row need a space, as in "var a".
                if (!first && !link.Atom.IsSymbol && !link.Atom.IsString)
                {
                    output.Append(" ");
                    length++;
                }
                else if (last.Last() == value.First() && operators.Contains(value.First()))
                {
                    output.Append(" ");
                    length++;
                }
                output.Append(value);
                length += value.Length;
                // Once a line passes 480 characters, a newline is added after the next brace,
                // semicolon, dot, comma, || or &&.
                if (length > 480 && nlBreak.Contains(value))
                {
                    output.AppendLine();
                    length = 0;
                }
                // The name first is reused here: it is true when the atom just written was a
                // symbol or string, which suppresses the next space.
                first = link.Atom.IsSymbol || link.Atom.IsString;
                last = value;
                link = link.Next;
            }
            return output.ToString();
        }
    }
}

/*
 * A single atom in a doubly linked token chain that is also a child in its clause's Expressions.
 * Its First and Last return itself, which ends the descent in JsClause. The constructor appends
 * the link after prev.
 */
namespace RalneVio.Classes.Javascript
{
    public class JsLink : IJsScoped
    {
        public JsFunction Function { get; set; }
        public JsClause Clause { get; set; }
        public IJsAtom Atom { get; set; }

        public string Value { get { return Atom.Value; } }
        public JsLink Prev { get; set; }
        public JsLink Next { get; set; }

        public JsLink First { get { return this; } }
        public JsLink Last { get { return this; } }

        public JsLink(JsFunction function, JsClause clause, IJsAtom atom, JsLink prev)
        {
            Clause = clause;
            Function = function;
            Atom = atom;
            Prev = prev;
            if (prev != null) prev.Next = this;
        }

        public override string ToString()
        {
            return Atom.ToString();
        }

        /// <summary>
        /// Unlinks this node from both the clause list and the chain by joining its neighbours. The
        /// node's own Prev and Next are left as they were.
        /// </summary>
        public void Remove()
        {
            Clause.Expressions.Remove(this);
            if (Prev != null) Prev.Next = Next;
            if (Next != null) Next.Prev = Prev;
        }
    }
}

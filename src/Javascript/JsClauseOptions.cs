/*
 * Three switches for how a clause is handled, all false after construction because the constructor
 * sets nothing.
 */
namespace RalneVio.Classes.Javascript
{
    public class JsClauseOptions
    {
        public bool IsVariableDeclaration { get; set; }
        public bool IsParameterDeclaration { get; set; }
        public bool SearchForVariable { get; set; }

        public JsClauseOptions()
        {
        }
    }
}

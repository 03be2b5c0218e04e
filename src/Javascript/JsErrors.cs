/*
 * Collects warning and error messages in two lists that both start empty, so callers can add to
 * them at once.
 */
using System.Collections.Generic;

namespace RalneVio.Classes.Javascript
{
    public class JsErrors
    {
        public List<string> Warnings { get; set; }
        public List<string> Errors { get; set; }

        public JsErrors()
        {
            Warnings = new List<string>();
            Errors = new List<string>();
        }
    }
}

/*
 * Collects, during one parse, string literals grouped by value and each declared variable with its
 * function. FindCommonStrings reads Strings, and MinifyVariables takes its rename groups from
 * GetMinifications.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalneVio.Classes.Javascript
{
    public class JsBase
    {
        public List<Tuple<JsFunction, JsVariable>> Variables { get; set; }
        public Dictionary<string, List<JsString>> Strings { get; set; }

        public JsBase()
        {
            this.Variables = new List<Tuple<JsFunction, JsVariable>>();
            this.Strings = new Dictionary<string, List<JsString>>();
        }

        /// <summary>
        /// The JsString's value becomes its GetSingleQuoteString form before grouping, so key and
        /// stored value match.
        /// </summary>
        public void AddString(JsString jsString)
        {
            var value = jsString.Value.GetSingleQuoteString();
            jsString.Value = value;
            if (!this.Strings.ContainsKey(value))
            {
                this.Strings[value] = new List<JsString>();
            }

            this.Strings[value].Add(jsString);
        }

        public void AddVariable(JsFunction function, JsVariable variable)
        {
            this.Variables.Add(Tuple.Create(function, variable));
        }

        /// <summary>
        /// Groups variables still to rename so one name shared by nested functions is renamed
        /// together. A variable joins a group whose function IsParentOf its own, or takes over a
        /// group whose function its own IsParentOf; otherwise it opens a new group. "a" in f and in
        /// g nested in f gives one group for f; two sibling functions give two groups.
        /// </summary>
        public List<JsMinification> GetMinifications()
        {
            Dictionary<string, List<JsMinification>> minificationGroups = new Dictionary<string, List<JsMinification>>();
            foreach (var item in this.Variables)
            {
                var function = item.Item1;
                var variable = item.Item2;
                if (!variable.IsMinified)
                {
                    if (!minificationGroups.ContainsKey(variable.Name))
                    {
                        var minification = new JsMinification(function, variable.Name);
                        minification.Variables.Add(variable);
                        minificationGroups[variable.Name] = new List<JsMinification>() { minification };
                    }
                    else
                    {
                        foreach (var minification in minificationGroups[variable.Name])
                        {
                            if (minification.Function.IsParentOf(function))
                            {
                                minification.Variables.Add(variable);
                                goto skip;
                            }
                            else if (function.IsParentOf(minification.Function))
                            {
                                minification.Function = function;
                                minification.Variables.Add(variable);
                                goto skip;
                            }
                        }
                        var newMinification = new JsMinification(function, variable.Name);
                        newMinification.Variables.Add(variable);
                        minificationGroups[variable.Name].Add(newMinification);
                    }
                    skip:;
                }
            }

            var result = new List<JsMinification>();
            // Names are ordered by their groups' smallest Depth, largest first.
            foreach (var kvp in minificationGroups.OrderByDescending(x => x.Value.Min(y => y.Function.Depth)))
            {
                result.AddRange(kvp.Value);
            }
            return result;
        }
    }
}

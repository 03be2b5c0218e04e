/*
 * Checks the JavaScript minifier and validator on short scripts. Minify takes the source, an out
 * JsErrors and three flags. The tests show that the second flag adds missing semicolons and the
 * third also renames outer variables and merges their declarations. Repeated strings move into a
 * shared variable and locals get short names. Unbalanced brackets give a null script and errors,
 * while a missing semicolon gives only a warning.
 */
using RalneVio.Classes.Javascript;
using Xunit;

namespace RalneVio.Tests
{
    public class JavaScriptTests
    {
        /// <summary>
        /// The message line lacks its semicolon, and 'Hello ' appears twice with different quote
        /// marks, yet Minify treats both as the same string.
        /// </summary>
        private const string Greet = "function greet(person) {\n    var message = 'Hello ' + person\n    alert(message);\n    return \"Hello \";\n}";

        [Fact]
        public void MinifySharesStringsShortensLocalsAndAddsSemicolons()
        {
            JsErrors errors;
            var script = JavaScript.Minify(Greet, out errors, false, true, false);

            // Traced: 'Hello ' becomes the variable a, the parameter person becomes e and the
            // local message becomes i, while the function name greet is kept. ToXml wraps the
            // script in a Javascript element, and a run without problems reports Success.
            Assert.Equal("<Javascript>var a='Hello ';function greet(e){var i=a+e;alert(i);return a}</Javascript>", script.ToXml().ToString());
            Assert.Equal("<Status>Success</Status>", errors.ToXml().ToString());
        }

        [Fact]
        public void MinifyWithoutFixingKeepsTheWarning()
        {
            JsErrors errors;
            var script = JavaScript.Minify(Greet, out errors, false, false, false);

            // With fixing off, the missing semicolon stays missing in the output and is reported
            // as a warning. As both warnings in these tests show, lines count from 1 and rows
            // count from 0.
            Assert.Equal("var a='Hello ';function greet(e){var i=a+e alert(i);return a}", script.ToString());
            Assert.Equal("Unexpected token 'alert' line 3, row 4", Assert.Single(errors.Warnings));
        }

        [Fact]
        public void MinifyOuterScopeJoinsDeclarationsAndShortensGlobals()
        {
            JsErrors errors;
            var script = JavaScript.Minify("var total = 0;\nvar flag = true;\nfunction add(value) { var result = total + value; return result; }", out errors, false, true, true);

            // With the third flag, the globals total and flag become a and b in a single var
            // statement, and true is written as !0. The function name add is kept.
            Assert.Equal("var a=0,b=!0;function add(e){var i=a+e;return i}", script.ToString());
        }

        /// <summary>
        /// These are cases where shortening must not change meaning: a for header keeps its
        /// semicolons, an escaped quote survives the switch to single quotes, a line break after an
        /// object literal gets a semicolon, and a / b / c is not read as a regular expression.
        /// </summary>
        [Theory]
        [InlineData("for (var i = 0; i < 2; i++) a.pop();", "for(var i=0;i<2;i++)a.pop();")]
        [InlineData("var a = \"it\\'s\";", "var a='it\\'s';")]
        [InlineData("var o = {a: 1}\nfoo();", "var o={a:1};foo();")]
        [InlineData("var x = a / b / c;", "var x=a/b/c;")]
        public void MinifyKeepsWhatTheScriptMeans(string javascript, string expected)
        {
            JsErrors errors;

            Assert.Equal(expected, JavaScript.Minify(javascript, out errors, false, true, false).ToString());
        }

        [Fact]
        public void UnbalancedBracketsStopMinify()
        {
            JsErrors errors;
            var script = JavaScript.Minify("function f() { if (a) { b(); }", out errors, false, true, false);

            Assert.Null(script);
            // An unclosed { is reported as an Error rather than a Warning, and Minify returns
            // null.
            Assert.Equal("<Errors><Error>Unmatched opening bracket {</Error></Errors>", errors.ToXml().ToString(System.Xml.Linq.SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// Each script holds one bracket fault and gives exactly one error: a ( closed by ], a )
        /// with no opener, and a } before anything was opened.
        /// </summary>
        [Theory]
        [InlineData("a(b];", "Unmatched oppening bracket (")]
        [InlineData("a);", "Unmatched closing bracket )")]
        [InlineData("}a", "Unmatched closing bracket }")]
        public void MismatchedBracketsAreErrors(string script, string error)
        {
            Assert.Equal(error, Assert.Single(JavaScript.Validate(script).Errors));
        }

        [Fact]
        public void ValidateWarnsOfAMissingSemicolon()
        {
            var errors = JavaScript.Validate("var a = 1\nvar b = 2");

            Assert.Equal("<Errors><Warning>Unexpected token 'var' line 2, row 0</Warning></Errors>", errors.ToXml().ToString(System.Xml.Linq.SaveOptions.DisableFormatting));
        }

        [Fact]
        public void ValidateAcceptsClausesWithoutSemicolons()
        {
            // Blocks after if, else and for end in } with no semicolon, and they must not raise a
            // warning.
            var errors = JavaScript.Validate("var a = [1, 2];\nif (a.length > 1) { a.push(3); } else { a = null; }\nfor (var i = 0; i < 2; i++) { a.pop(); }");

            Assert.Equal("<Status>Success</Status>", errors.ToXml().ToString());
        }
    }
}

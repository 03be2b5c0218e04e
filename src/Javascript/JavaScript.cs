/*
 * Minifies or checks JavaScript in a fixed order. The source is tokenized without whitespace or
 * comments and its brackets are checked, and only when they balance does BuildExpressions build a
 * tree of clauses and links. BuildExpressions can also warn about or insert missing semicolons.
 * Minify then binds names to declarations (FindVariables), hoists repeated strings
 * (FindCommonStrings), merges adjacent var statements (JoinDeclarations) and shortens names
 * (MinifyVariables). A JsBase instance collects strings and declared variables during the build
 * for the later steps. Validate stops after the build and returns only what was reported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalneVio.Classes.Tokenizer;

namespace RalneVio.Classes.Javascript
{
    public static class JavaScript
    {
        /// <summary>
        /// Every token whose text is listed here becomes a JsKeyword, and MinifyVariables never
        /// hands out a name from this list.
        /// </summary>
        public static readonly string[] Keywords = {
			"do", "if", "in", "for", "let", "new", "try", "var", "case", "else", "enum", "eval", "void", "with",
			"await", "break", "catch", "class", "const", "super", "throw", "while", "yield", "delete", "export",
			"import", "public", "return", "static", "switch", "typeof", "default", "extends", "finally", "package",
			"private", "continue", "debugger", "function", "arguments", "interface", "protected", "implements",
			"instanceof"
		};
        /// <summary>
        /// A name right after one of these is not taken by ValidateToken as a new statement, so
        /// "return x" or "new Foo" get no semicolon.
        /// </summary>
        public static readonly string[] UnaryKeywords = {
			"let", "new", "var", "case", "else", "void", "break", "class", "const", "throw", "yield", "delete",
			"export", "import", "return", "typeof", "extends", "finally", "continue", "function"
		};
        /// <summary>
        /// A token from this list skips ValidateToken, and a name after one is not flagged either,
        /// as in "a in b".
        /// </summary>
        public static readonly string[] BinaryKeywords = { "in", "extends", "instanceof" };
        /// <summary>
        /// Each of these starts a new clause in BuildExpressions; a name after the ")" of such a
        /// header, as in "if (a) b", is not treated as a missing semicolon.
        /// </summary>
        public static readonly string[] ClauseKeywords = { "if", "for", "while", "with", "try", "catch", "finally", "switch", "else" };

        /// <summary>
        /// Checks nesting with a stack of open brackets and records at most one error, stopping at
        /// the first fault. For "(]" the "(" is pushed, then "]" pops it, finds it is not "[" and
        /// reports "(". Callers skip tree building when Errors is not empty, so BuildExpressions
        /// can assume every closer has an opener.
        /// </summary>
        private static void MatchBrackets(List<Token> tokens, JsErrors jsErrors)
        {
            var stack = new Stack<string>();
            var match = default(string);
            foreach (var token in tokens.Where(x => x.Type.Is(TokenType.Bracket)))
            {
                switch (token.Value)
                {
                    case "(":
                    case "{":
                    case "[":
                        stack.Push(token.Value);
                        break;
                    case ")":
                        if (!stack.Any())
                        {
                            jsErrors.Errors.Add("Unmatched closing bracket )");
                            return;
                        }
                        match = stack.Pop();
                        if (match != "(")
                        {
                            jsErrors.Errors.Add("Unmatched oppening bracket " + match);
                            return;
                        }
                        break;
                    case "}":
                        if (!stack.Any())
                        {
                            jsErrors.Errors.Add("Unmatched closing bracket }");
                            return;
                        }
                        match = stack.Pop();
                        if (match != "{")
                        {
                            jsErrors.Errors.Add("Unmatched oppening bracket " + match);
                            return;
                        }
                        break;
                    case "]":
                        if (!stack.Any())
                        {
                            jsErrors.Errors.Add("Unmatched closing bracket ]");
                            return;
                        }
                        match = stack.Pop();
                        if (match != "[")
                        {
                            jsErrors.Errors.Add("Unmatched oppening bracket " + match);
                            return;
                        }
                        break;
                }
            }

            // Leftover openers are unclosed; only the most recently opened one is named.
            if (stack.Any())
            {
                jsErrors.Errors.Add("Unmatched opening bracket " + stack.Pop());
            }
        }

        /// <summary>
        /// Adds a warning, not an error, so tree building still goes on.
        /// </summary>
        private static void UnexpectedToken(Token token, JsErrors jsErrors)
        {
            jsErrors.Warnings.Add(string.Format("Unexpected token '{0}' line {1}, row {2}", token.Value, token.LineNumber, token.StartIndex));
            return;
        }

        /// <summary>
        /// Walks back from a closing bracket link inside its own clause. BuildExpressions adds
        /// opener, inner clause and closer to the same list, so the opener sits one slot before the
        /// closer. If that slot holds a clause, it is the nearest link before it: a for header
        /// split at ";" leaves several clauses there.
        /// </summary>
        private static JsLink GetMatchingBracket(JsLink link)
        {
            if (link.Atom.Token.Type.IsNot(TokenType.Bracket))
            {
                throw new Exception("Cannot match none bracket");
            }
            var clause = link.Clause;
            var index = clause.Expressions.IndexOf(link) - 1;
            var matchLink = clause.Expressions[index] as JsLink;
            if (matchLink != null)
            {
                return matchLink;
            }
            else
            {
                // For "for (a; b; c)" the list holds "(", three clauses and ")", so Take(index)
                // ends before the last clause and its last link is "(".
                return clause.Expressions.Take(index).OfType<JsLink>().Last();
            }
        }

        /// <summary>
        /// Returns a fresh ";" token at position 0,0 when a text token needs a separator before it
        /// and FixWarnings is set; otherwise it reports the token and returns null. A separator is
        /// needed after a ")" that does not close a clause header, after any "]", after some "}"
        /// and after a word that is not a unary or binary keyword, as in "a b" or "f() g".
        /// </summary>
        private static Token ValidateToken(Token token, JsLink prev, JsParseOptions jsParseOptions, JsErrors jsErrors)
        {
            // IgnoreWarnings turns off both the warning and the inserted semicolon.
            if (jsParseOptions.IgnoreWarnings)
            {
                return null;
            }
            if (BinaryKeywords.Contains(token.Value))
            {
                return null;
            }

            if (prev != null && token.Type.Is(TokenType.Text))
            {
                if (prev.Atom.IsSymbol)
                {
                    switch (prev.Value)
                    {
                        case ")":
                            var matchingBracket = GetMatchingBracket(prev);
                            // The predecessor of the matching "(" tells whether this was a header
                            // such as "while (x)".
                            if ((matchingBracket.Prev == null || !ClauseKeywords.Contains(matchingBracket.Prev.Value)))
                            {
                                if (jsParseOptions.FixWarnings)
                                {
                                    return new Token(TokenType.Symbol, ";", 0, 0);
                                }
                                else
                                {
                                    UnexpectedToken(token, jsErrors);
                                }
                            }
                            break;
                        case "]":
                            if (jsParseOptions.FixWarnings)
                            {
                                return new Token(TokenType.Symbol, ";", 0, 0);
                            }
                            UnexpectedToken(token, jsErrors);
                            break;
                        case "}":
                            // prev.Clause equals prev.Function when this "}" closes a function
                            // body, because a body is built inside its JsFunction. A named
                            // function body, a block of a clause keyword or one right after "else"
                            // needs no ";".
                            if (!(prev.Clause == prev.Function && !string.IsNullOrEmpty(prev.Function.Name)) &&
                                !(ClauseKeywords.Contains(prev.Clause.First.Value)) &&
                                !(prev.Clause.First.Prev != null && prev.Clause.First.Prev.Value == "else"))
                            {
                                if (jsParseOptions.FixWarnings)
                                {
                                    return new Token(TokenType.Symbol, ";", 0, 0);
                                }
                                else
                                {
                                    UnexpectedToken(token, jsErrors);
                                }
                            }
                            break;
                        default:
                            break;
                    }
                }
                else if (!UnaryKeywords.Contains(prev.Value) && !BinaryKeywords.Contains(prev.Value))
                {
                    if (jsParseOptions.FixWarnings)
                    {
                        return new Token(TokenType.Symbol, ";", 0, 0);
                    }
                    else
                    {
                        UnexpectedToken(token, jsErrors);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Recursive descent that appends links and nested clauses to clause until a closing
        /// bracket, the end of a function body or the end of input. Each bracket pair is built by a
        /// recursive call into a new inner clause. Statements are split at ";" into sibling
        /// clauses. prev is shared by ref, so each new link is created with the last link built at
        /// any depth as its predecessor.
        /// </summary>
        private static void BuildExpressions(JsBase @base, JsFunction function, JsClause clause, ref JsLink prev, Queue<Token> tokens, JsParseOptions jsParseOptions, JsErrors jsErrors)
        {
            var bprev = prev == null ? null : prev.Prev;
            // Names inside a function's parameter parentheses, or inside "catch (...)" two links
            // back, are declarations of this function.
            var isParameterDeclaration = clause.Clause is JsFunction && prev != null && prev.Value == "(";
            var isCatch = bprev != null && bprev.Value == "catch";
            // options belongs to this call, so a comma in nested brackets, as in "var a = f(b,
            // c)", does not start a new declared name.
            var options = new JsClauseOptions
            {
                IsParameterDeclaration = isParameterDeclaration || isCatch,
                IsVariableDeclaration = false,
                SearchForVariable = false
            };
            while (tokens.Any())
            {
                var token = tokens.Peek();
                // When a ";" comes back, the real token stays queued and is read again next pass,
                // after the inserted ";", which then causes no further check.
                var validatedToken = ValidateToken(token, prev, jsParseOptions, jsErrors);
                if (validatedToken != null)
                {
                    token = validatedToken;
                }
                else
                {
                    tokens.Dequeue();
                }

                IJsAtom atom;

                if (Keywords.Contains(token.Value))
                {
                    atom = new JsKeyword(token);
                }
                else if (token.Type.Is(TokenType.Quoted))
                {
                    var jsString = new JsString(token);
                    atom = jsString;
                    @base.AddString(jsString);
                }
                else
                {
                    if (options.IsParameterDeclaration || options.SearchForVariable)
                    {
                        if (token.Type.Is(TokenType.Text))
                        {
                            // Looking up the name first means a name declared twice in one
                            // function shares one JsVariable.
                            var jsVariable = function.Variables.FirstOrDefault(x => x.Name == token.Value);
                            if (jsVariable == null)
                            {
                                // Top-level variables start as minified, which keeps their names
                                // out of renaming unless MinifyOuterScope is set.
                                jsVariable = new JsVariable(token)
                                {
                                    IsMinified = function.Function == null && !jsParseOptions.MinifyOuterScope
                                };
                                function.AddVariable(jsVariable);
                                @base.AddVariable(function, jsVariable);
                            }
                            atom = jsVariable;
                            // One name per var or comma is declared, so in "var a = b" the b stays
                            // a plain atom; a parameter list keeps declaring because
                            // IsParameterDeclaration stays set.
                            options.SearchForVariable = false;
                            goto skipAtom;
                        }
                    }
                    atom = new JsAtom(token);
                }
                skipAtom:;

                var link = new JsLink(function, clause, atom, prev);
                prev = link;
                switch (token.Value)
                {
                    case "(":
                    case "[":
                    case "{":
                        clause.Expressions.Add(link);
                        var innerClause = new JsClause(function, clause);
                        clause.Expressions.Add(innerClause);
                        BuildExpressions(@base, function, innerClause, ref prev, tokens, jsParseOptions, jsErrors);
                        // The recursion ends at the matching closer and leaves it in prev; it was
                        // created under the inner clause, so it is moved here.
                        link = prev;
                        link.Clause = clause;
                        clause.Expressions.Add(link);
                        // A "{" directly in a JsFunction opens its body, so once the body closes
                        // this call returns to the "function" case that started it.
                        if (token.Value == "{" && clause is JsFunction)
                        {
                            goto endBuild;
                        }
                        break;
                    case ")":
                    case "]":
                    case "}":
                        // An empty pair such as "()" leaves no empty inner clause.
                        if (!clause.Expressions.Any())
                        {
                            clause.Clause.Expressions.Remove(clause);
                        }
                        // "{a;}" becomes "{a}" and "[1,2,]" becomes "[1,2]"; the ";" had opened a
                        // new clause, which is the empty one removed just above.
                        if (token.Value == "}" && link.Prev.Value == ";")
                        {
                            link.Prev.Remove();
                        }
                        if ((token.Value == "}" || token.Value == "]") && link.Prev.Value == ",")
                        {
                            link.Prev.Remove();
                        }
                        goto endBuild;
                    case "var":
                        // Each var statement starts its own clause with "var" first, which
                        // JoinDeclarations relies on.
                        if (clause.Expressions.Any())
                        {
                            clause = new JsClause(clause.Function, clause.Clause);
                            link.Clause = clause;
                            clause.Clause.Expressions.Add(clause);
                        }
                        clause.Expressions.Add(link);
                        options.IsVariableDeclaration = options.SearchForVariable = true;
                        break;
                    case ",":
                        // In a var statement a comma announces another declared name, as in "var a
                        // = 1, b".
                        if (options.IsVariableDeclaration)
                        {
                            options.SearchForVariable = true;
                        }
                        clause.Expressions.Add(link);
                        break;
                    case ";":
                        // A repeated ";" is dropped except in a for header, where "for (;;)" needs
                        // both; prev steps back so the dropped link is not the next link's
                        // predecessor.
                        if (link.Prev != null && link.Prev.Value == ";" && clause.Clause.First.Value != "for")
                        {
                            link.Remove();
                            prev = link.Prev;
                        }
                        else
                        {
                            // The statement ends: declaration mode is reset and what follows goes
                            // into a new sibling clause.
                            options.IsVariableDeclaration = options.SearchForVariable = false;
                            clause.Expressions.Add(link);
                            var nclause = new JsClause(function, clause.Clause);
                            clause.Clause.Expressions.Add(nclause);
                            clause = nclause;
                        }
                        break;
                    case "function":
                        // The function is its own clause placed in the current one; the call reads
                        // its name, parameters and body and returns after the body's "}".
                        var innerFunction = new JsFunction(function, clause);
                        clause.Expressions.Add(innerFunction);
                        innerFunction.Expressions.Add(link);
                        BuildExpressions(@base, innerFunction, innerFunction, ref prev, tokens, jsParseOptions, jsErrors);
                        // A named function is treated as ending the statement, so later links go
                        // into a new sibling clause.
                        if (!string.IsNullOrEmpty(innerFunction.Name))
                        {
                            clause = new JsClause(function, clause.Clause);
                            clause.Clause.Expressions.Add(clause);
                        }
                        break;
                    default:
                        var func = clause as JsFunction;
                        // The first token after "function" names the function; for "function(" the
                        // "(" takes the bracket case and Name stays empty.
                        if (func != null && func.Expressions.Count == 1)
                        {
                            func.Name = token.Value;
                        }
                        // A clause keyword starts a new sibling clause unless the current one is
                        // still empty.
                        if (ClauseKeywords.Contains(link.Value) && clause.Expressions.Any())
                        {
                            clause = new JsClause(clause.Function, clause.Clause);
                            link.Clause = clause;
                            clause.Clause.Expressions.Add(clause);
                        }
                        clause.Expressions.Add(link);
                        break;
                }
            }
            endBuild:

            if (!clause.Expressions.Any())
            {
                clause.Clause.Expressions.Remove(clause);
            }
        }

        /// <summary>
        /// Replaces each plain name's atom with the JsVariable it refers to, so one rename later
        /// changes every use. It runs after the whole tree is built, so a use before its
        /// declaration is bound too; undeclared names keep their text.
        /// </summary>
        private static void FindVariables(JsClause clause)
        {
            // Lookup starts in this clause's function and walks outward; the first match wins, so
            // an inner declaration shadows an outer one.
            var function = clause as JsFunction;
            if (function == null)
            {
                function = clause.Function;
            }
            foreach (var clauseExpression in clause.Expressions)
            {
                var link = clauseExpression as JsLink;
                if (link != null)
                {
                    var atom = link.Atom as JsAtom;
                    if (atom != null && atom.Token.Type.Is(TokenType.Text))
                    {
                        var prev = link.Prev == null ? "" : link.Prev.Value;
                        var next = link.Next == null ? "" : link.Next.Value;
                        var currentFunction = function;
                        // Property names after "." and object keys such as the a in "{a: 1}" are
                        // not variable uses.
                        if (prev != "." && ((prev != "{" && prev != ",") || next != ":"))
                        {
                            while (currentFunction != null)
                            {
                                var variable = currentFunction.Variables.FirstOrDefault(x => x.Name == atom.Token.Value);
                                if (variable != null)
                                {
                                    link.Atom = variable;
                                    break;
                                }
                                currentFunction = currentFunction.Function;
                            }
                        }
                    }
                }
                else
                {
                    FindVariables((JsClause)clauseExpression);
                }
            }
        }

        private static void FindCommonStrings(JsBase @base, JsFunction main)
        {
            // Read before inserting, so the last new ";" can be linked to it.
            var firstLink = main.First;
            JsLink currentLink = null;
            var i = 0;
            foreach (var kvp in @base.Strings.Where(x => x.Value.Count > 1).OrderBy(x => x.Key.Length))
            {
                var value = kvp.Key;

                var jsClause = new JsClause(main, main);
                var variableName = Guid.NewGuid().ToString();
                var jsVariable = new JsVariable(new Token(TokenType.Text, variableName, 0, 0));
                main.AddVariable(jsVariable);
                @base.AddVariable(main, jsVariable);

                // Add var
                currentLink = new JsLink(main, jsClause, new JsKeyword(new Token(TokenType.Text, "var", 0, 0)), currentLink);
                jsClause.Expressions.Add(currentLink);

                // Add strName
                currentLink = new JsLink(main, jsClause, jsVariable, currentLink);
                jsClause.Expressions.Add(currentLink);

                // Add =
                currentLink = new JsLink(main, jsClause, new JsAtom(new Token(TokenType.Symbol, "=", 0, 0)), currentLink);
                jsClause.Expressions.Add(currentLink);

                // Add string
                currentLink = new JsLink(main, jsClause, new JsAtom(new Token(TokenType.Quoted, value, 0, 0)), currentLink);
                jsClause.Expressions.Add(currentLink);

                // Add ;
                currentLink = new JsLink(main, jsClause, new JsAtom(new Token(TokenType.Symbol, ";", 0, 0)), currentLink);
                jsClause.Expressions.Add(currentLink);

                foreach (var jsString in kvp.Value)
                {
                    jsString.Variable = jsVariable;
                }
                // Increasing indexes keep the sorted order ahead of the existing clauses: two
                // repeated strings give clauses at 0 and 1.
                main.Expressions.Insert(i++, jsClause);
            }

            if (currentLink != null)
            {
                currentLink.Next = firstLink;
                firstLink.Prev = currentLink;
            }
        }

        /// <summary>
        /// Merges a var statement into the var statement right before it: "var a=1;var b=2;"
        /// becomes "var a=1,b=2;". The earlier ";" turns into "," and the second "var" is removed;
        /// with no ";" between them the "var" atom itself becomes ",". Returns true when the clause
        /// was merged away.
        /// </summary>
        private static bool JoinDeclarations(JsClause clause)
        {
            var link = clause.Expressions[0] as JsLink;
            if (link != null && link.Prev != null && link.Value == "var")
            {
                var prevFirst = link.Prev.Clause.Expressions[0] as JsLink;

                if (prevFirst != null && prevFirst.Value == "var")
                {
                    var prevSemiColon = link.Prev;
                    var curClause = link.Clause;
                    var prevClause = prevFirst.Clause;

                    if (prevSemiColon.Value == ";")
                    {
                        link.Remove();
                        prevSemiColon.Atom.Token.Value = ",";
                    }
                    else
                    {
                        link.Atom = new JsAtom(new Token(TokenType.Symbol, ",", 0, 0));
                    }

                    foreach (var jsScoped in curClause.Expressions)
                    {
                        jsScoped.Clause = prevClause;
                        prevClause.Expressions.Add(jsScoped);
                    }
                    curClause.Clause.Expressions.Remove(curClause);
                    return true;
                }
            }
            for (int i = 0; i < clause.Expressions.Count; i++)
            {
                var subClause = clause.Expressions[i] as JsClause;
                if (subClause != null)
                {
                    if (JoinDeclarations(subClause))
                    {
                        // The merged clause left Expressions, so the next sibling now sits at
                        // index i.
                        i--;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns false if any link in the clause or its nested clauses already holds a JsVariable
        /// with that name, including outer variables used inside and names already given in nested
        /// functions.
        /// </summary>
        private static bool CanRenameVariable(JsClause clause, string name)
        {
            foreach (var jsScoped in clause.Expressions)
            {
                var jsLink = jsScoped as JsLink;
                if (jsLink != null)
                {
                    var jsVariable = jsLink.Atom as JsVariable;
                    if (jsVariable != null && jsVariable.Name == name)
                    {
                        return false;
                    }
                }
                else
                {
                    var jsInnerClause = jsScoped as JsClause;
                    if (jsInnerClause != null)
                    {
                        if (!CanRenameVariable(jsInnerClause, name))
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Gives each group from GetMinifications a short name from a per-function counter,
        /// skipping keywords and names in use in the group's function. Groups with one-character
        /// names are left alone, and a group is renamed only if the counter's name is shorter.
        /// Sibling functions may reuse the same names. Groups come in descending Depth, so names
        /// already chosen in nested functions are in place and avoided.
        /// </summary>
        private static void MinifyVariables(JsBase @base)
        {
            var nextNames = new Dictionary<JsFunction, int>();
            foreach (var jsMinification in @base.GetMinifications().Where(x => x.Name.Length > 1))
            {
                if (!nextNames.ContainsKey(jsMinification.Function))
                {
                    nextNames[jsMinification.Function] = 0;
                }
                var i = nextNames[jsMinification.Function];

                var name = i.GetVarName();
                if (name.Length < jsMinification.Name.Length)
                {
                    do
                    {
                        name = i.GetVarName();
                        // i ends one past the accepted name, so this function's next group
                        // continues from there.
                        i++;
                    } while (Keywords.Contains(name) || !CanRenameVariable(jsMinification.Function, name));
                    nextNames[jsMinification.Function] = i;
                    jsMinification.Variables.ForEach(x =>
                    {
                        x.Name = name;
                        x.IsMinified = true;
                    });
                }
            }
        }

        private static List<Token> CreateTokens(string javascript)
        {
            var tokenizer = new Tokenizer.Tokenizer(javascript, new TokenizerOptions
            {
                SingleLineComment = new CommentToken("//"),
                MultiLineComment = new CommentToken("/*", "*/"),
                SpecialTokens = new List<SpecialToken>
                {
                    // A regex literal cannot follow a name, number or closing bracket, save a
                    // keyword such as return; a "/" there is a division.
                    new SpecialToken("regex", TokenType.Text | TokenType.Symbol, @"(?:(?<![\w\$\)\]]\s*)|(?<=\b(?:return|typeof|case|throw|in|void|delete|yield|else)\s*))/(\\.|[^\n/\\])+/"),
                    new SpecialToken("num", TokenType.Number, @"0x[a-f0-9]+|(\d+(\.\d*)?|\.\d+)(e[+-]?\d+)?"),
                    new SpecialToken("inc", TokenType.Symbol, @"\+\+|--"),
                    new SpecialToken("variable", TokenType.Text, @"[a-z\$_][\w\$_]*")
                }
            });

            var tokens = tokenizer.Tokens();

            return tokens
                .Where(x => x.Type.IsNot(TokenType.WhiteSpace | TokenType.Comment))
                .ToList();
        }

        public static JsErrors Validate(string javascript)
        { 
            // Warnings are neither ignored nor answered with an inserted ";", so each one is
            // reported.
            var options = new JsParseOptions(false, false, true);

            var tokens = CreateTokens(javascript);

            var errors = new JsErrors();
            MatchBrackets(tokens, errors);

            // As in Minify, a tree is not built from unbalanced brackets.
            if (errors.Errors.Any())
            {
                return errors;
            }

            var queue = tokens.ToQueue();
            var prev = default(JsLink);
            var @base = new JsBase();
            var main = new JsFunction(null, null);
            var mainClause = new JsClause(main, main);
            main.Expressions.Add(mainClause);
            BuildExpressions(@base, main, mainClause, ref prev, queue, options, errors);
            return errors;
        }

        /// <summary>
        /// Returns the root JsFunction, or null with errors filled in when brackets do not match.
        /// </summary>
        public static JsFunction Minify(string javascript, out JsErrors errors, bool ignoreWarnings, bool fixWarnings, bool minifyOuterScope)
        {
            var options = new JsParseOptions(ignoreWarnings, fixWarnings, minifyOuterScope);

            errors = new JsErrors();

            var tokens = CreateTokens(javascript);

            MatchBrackets(tokens, errors);

            if (errors.Errors.Any())
            {
                return null;
            }

            var queue = tokens.ToQueue();
            var prev = default(JsLink);
            var @base = new JsBase();
            var main = new JsFunction(null, null);

            // true and false are declared so FindVariables binds their uses; after MinifyVariables
            // they are renamed to "!0" and "!1", replacing any name given there.
            var @true = new JsVariable(new Token(TokenType.Text, "true", 0, 0));
            var @false = new JsVariable(new Token(TokenType.Text, "false", 0, 0));

            main.AddVariable(@true);
            @base.AddVariable(main, @true);
            main.AddVariable(@false);
            @base.AddVariable(main, @false);

            // These are declared in main but not in @base, so uses bind to them but they never
            // enter renaming.
            main.AddVariable(new JsVariable(new Token(TokenType.Text, "this", 0, 0)));
            main.AddVariable(new JsVariable(new Token(TokenType.Text, "null", 0, 0)));
            main.AddVariable(new JsVariable(new Token(TokenType.Text, "undefined", 0, 0)));

            var mainClause = new JsClause(main, main);
            main.Expressions.Add(mainClause);
            BuildExpressions(@base, main, mainClause, ref prev, queue, options, errors);
            // MinifyVariables renames through these bindings and also covers the string variables
            // FindCommonStrings adds, so it runs last.
            FindVariables(main);
            FindCommonStrings(@base, main);
            JoinDeclarations(main);
            MinifyVariables(@base);

            @true.Name = "!0";
            @false.Name = "!1";
            return main;
        }
    }
}

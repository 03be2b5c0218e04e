/*
 * Parses Razor view text and rebuilds the form layout it declares. GetForm runs the Razor parser
 * and collects code spans in document order through PopulateCodeSpans, which also turns the @model
 * type into symbols. It then drops whitespace and newline symbols so that BuildForm can treat
 * neighbouring tokens as adjacent entries of one array. BuildForm reads the model type, the form
 * name and the display groups with their field paths. Each EspressoGroup adds itself to its parent
 * form when constructed, so groups keep the order in which they were found, and both ToString
 * methods write the result back out as Razor-like text.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Razor.Parser;
using System.Web.Razor.Parser.SyntaxTree;
using System.Web.Razor.Text;
using System.Web.Razor.Tokenizer;
using System.Web.Razor.Tokenizer.Symbols;

namespace RalneVio.Classes
{
    public class EspressoForm
    {
        public static EspressoForm GetForm(string cshtmlContent)
        {
            // The C# code parser reads the code inside the view and the HTML markup parser reads
            // the rest, which suits .cshtml content.
            var host = new RazorParser(new CSharpCodeParser(), new HtmlMarkupParser());

            // Parse takes a TextReader, so the string is encoded as UTF-8 bytes and read back
            // through a StreamReader.
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(cshtmlContent)))
            using (var reader = new StreamReader(stream))
            {
                var parserResults = host.Parse(reader);

                var codeSpans = new List<Span>();
                PopulateCodeSpans(parserResults.Document.Children, codeSpans);

                // After filtering, "@model A.B" gives the adjacent symbols "model", "A", ".", "B",
                // which the index arithmetic in BuildForm depends on.
                var symbols = codeSpans.SelectMany(x => x.Symbols).OfType<CSharpSymbol>().Where(x => x.Type != CSharpSymbolType.WhiteSpace).Where(x => x.Type != CSharpSymbolType.NewLine).ToArray();
                return BuildForm(symbols);

            }
        }

        /// <summary>
        /// Depth-first walk that appends each code span and recurses into blocks, so the list
        /// follows the order of the source text.
        /// </summary>
        private static void PopulateCodeSpans(IEnumerable<SyntaxTreeNode> children, List<Span> codeSpans)
        {
            foreach (var child in children)
            {
                var s = child as Span;
                if (s != null && s.Kind == SpanKind.Code)
                {
                    codeSpans.Add(s);
                    // The @model directive's type arrives in the markup span that follows, not as
                    // symbols, so that span's first line is split on dots and rebuilt as identifier
                    // and dot symbols. "A.B.C" gives A, ".", B, ".", C at positions 0, 1, 2, 3, 4.
                    if (s.Content == "model" && s.Next != null && s.Next.Kind == SpanKind.Markup)
                    {
                        var def = s.Next.Content.AsCleanString();
                        var defs = def.Split('.');
                        var b = new SpanBuilder();
                        b.Accept(new CSharpSymbol(0, 0, 0, defs[0], CSharpSymbolType.Identifier));
                        var startPos = defs[0].Length;
                        for (int i = 1; i < defs.Length; i++)
                        {
                            b.Accept(new CSharpSymbol(0, 0, startPos, ".", CSharpSymbolType.Dot));
                            b.Accept(new CSharpSymbol(0, 0, startPos+1, defs[i], CSharpSymbolType.Identifier));
                            startPos += 1 + defs[i].Length;
                        }

                        // The built span is added straight after the "model" span, so its symbols
                        // directly follow the keyword in the flattened array.
                        codeSpans.Add(b.Build());
                    }
                }

                else
                {
                    var block = child as Block;
                    if (block != null)
                    {
                        PopulateCodeSpans(block.Children, codeSpans);
                    }
                }

            }
        }

        private static EspressoForm BuildForm(CSharpSymbol[] symbols)
        {
            var depth = 0;
            var index = symbols.IndexOf(x => x.Content == "model") + 1;
            string modelName = symbols[index].Content;

            // Joins identifier-dot pairs until the next symbol is not a dot, so "A", ".", "B",
            // ".", "C" becomes "A.B.C" and leaves index on "C".
            while (symbols[index + 1].Type == CSharpSymbolType.Dot)
            {
                index += 2;
                modelName += "." + symbols[index].Content;
            }
            // The search starts after the model type; if the form call is absent (-1), the form
            // keeps a null Name and has no groups.
            index = symbols.IndexOf(index, x => x.Content == "EspressoBeginDataBoundQueryForm");
            if (index == -1)
            {
                return new EspressoForm(null, modelName);
            }

            // The first string literal after the call is the form name, with its quotes removed.
            var stringindex = symbols.IndexOf(index, x => x.Type == CSharpSymbolType.StringLiteral);
            var result = new EspressoForm(symbols[stringindex].Content.UnQuote(), modelName);

            // The first "{" after the call opens the form body; depth starts at 1 so the loop
            // stops at its matching "}".
            index = symbols.IndexOf(index, x => x.Content == "{");
            depth++;

            EspressoGroup currentGroup = null;
            for (int i = index + 1; i < symbols.Length && depth > 0; i++)
            {
                switch (symbols[i].Content)
                {
                    case "{":
                        depth++;
                        continue;
                    case "}":
                        depth--;
                        continue;
                    // The first two string literals after the call are the group name and the
                    // description. Moving i onto the description makes scanning resume after it,
                    // and later fields go into this group until another one begins.
                    case "EspressoBeginDisplayGroup":
                        i = symbols.IndexOf(i, x => x.Type == CSharpSymbolType.StringLiteral);
                        var groupName = symbols[i].Content.UnQuote();
                        i = symbols.IndexOf(i + 1, x => x.Type == CSharpSymbolType.StringLiteral);
                        var groupDescription = symbols[i].Content.UnQuote();

                        currentGroup = new EspressoGroup(result, groupName, groupDescription);
                        continue;
                    case "EspressoDisplayItemPairFor":
                    case "EspressoEditableItemPairFor":
                        // The first "(" and the first ")" after the call mark the lambda, whose
                        // symbols are joined without spaces, e.g. "m=>m.Address.City".
                        var lambdaStartIndex = symbols.IndexOf(i, x => x.Content == "(");
                        var lambdaEndIndex = symbols.IndexOf(i, x => x.Content == ")");
                        var lambdaText = symbols.Skip(lambdaStartIndex + 1).Take(lambdaEndIndex - lambdaStartIndex - 1).Select(x => x.Content).Aggregate((x, y) => x + y);

                        // The pattern requires the parameter name to be repeated after "=>", so
                        // "m=>m.Address.City" becomes "Address.City"; text that does not match is
                        // kept unchanged.
                        var fieldName = Regex.Replace(lambdaText, @"^(\w+)=>\1\.((\w+\.)*\w+)", "$2");

                        // A field that comes before any display group gets a group with no name
                        // or description, so it is not lost.
                        if (currentGroup == null)
                            currentGroup = new EspressoGroup(result, null, null);
                        currentGroup.Members.Add(fieldName);

                        // Moves to ")" so the loop's increment resumes just past the lambda.
                        i = lambdaEndIndex;
                        continue;
                }
            }

            return result;
        }

        public string Name { get; set; }
        public string ModelName { get; set; }
        public List<EspressoGroup> Groups { get; set; }

        /// <summary>
        /// Groups starts empty and is filled by the EspressoGroup constructor.
        /// </summary>
        public EspressoForm(string name, string modelName)
        {
            Name = name;
            ModelName = modelName;
            Groups = new List<EspressoGroup>();
        }

        /// <summary>
        /// Writes "model X", the form's using line with the name in single quotes, every group, and
        /// a closing brace, with CRLF line endings.
        /// </summary>
        public override string ToString()
        {
            var result = new StringBuilder();
            result.AppendFormat("model {0}\r\n", ModelName);
            result.AppendFormat("using (Html.EspressoBeginDataBoundQueryForm('{0}'))\r\n{{\r\n", Name);

            foreach (var group in Groups)
            {
                result.Append(group);
            }

            result.Append("}");
            return result.ToString();
        }
    }

    /// <summary>
    /// A named group of field paths that belongs to one form.
    /// </summary>
    public class EspressoGroup
    {
        public EspressoForm Parent {get;set;}
        public string Name { get; set; }
        public string Description { get; set; }
        public List<string> Members { get; set; } 

        /// <summary>
        /// Adds itself to parent.Groups, so parent must not be null, or a NullReferenceException is
        /// thrown.
        /// </summary>
        public EspressoGroup(EspressoForm parent, string name, string description)
        {
            Parent = parent;
            Name = name;
            Description = description;
            Members = new List<string>();
            parent.Groups.Add(this);
        }

        public override string ToString()
        {
            var result = new StringBuilder();
            // A null name or description is written as empty text between the quotes.
            result.AppendFormat("\tusing (Html.EspressoBeginDisplayGroup('{0}', '{1}'))\r\n\t{{\r\n", Name, Description);
            foreach (var member in Members)
            {
                // Every member is written as EspressoItemPairFor, whether it came from a display
                // call or an editable call.
                result.AppendFormat("\t\tHtml.EspressoItemPairFor(m => m.{0})\r\n", member);

            }
            result.Append("\t}\r\n\r\n");
            return result.ToString();
        }
    }
  
}

/*
 * Splits text into tokens with one regex anchored by \G, so each match must start exactly at the
 * current index. The alternatives are comments, special tokens, whitespace, numbers, quoted
 * strings and generic tokens, in that order. FetchToken advances the index and tracks line and
 * column. GetTokenType classifies a match by its named group, falling back to a table of single
 * characters. Tokens() re-tokenizes from the start independently of this instance's position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace RalneVio.Classes.Tokenizer
{
    public class Tokenizer
    {
        #region Regex Variables
        // Pull out all of the whitespace by themselves
        private const string WhiteRegex = @"(?<ws>([^\S\r\n]+|(?<line>\r?\n|\r)))";
        // Break up numbers and decimals
        private const string NumberRegex = @"(?<num>(?<dbl>\d*\.)?\d+)";
        // Grab strings inside "" by themselves
        private const string QuotesRegex = @"(?<quote>(?:""(?:[^""\\]|\\.)*"")|(?:'(?:[^'\\]|\\.)*'))";
        // Group that catch 'Some' or 'Text*'
        private const string TokensRegex = @"(?<token>([^\s](?!(\b|\B(?<!\w))))*[^\s])(?<text>(?<=\w))?";

        // The ultimate regex to rule them all
        private readonly Regex _tokenizer;
        #endregion
        
        /// <summary>
        /// The line number starts at 1, the column at 0 within the line, and _index is the offset
        /// into the content.
        /// </summary>
        private int _lineNumber;
        private int _lineIndex;
        private int _index;
        private bool _hasNext;

        private readonly string _content;
        private readonly TokenizerOptions _options;
        
        private TokenType GetTokenType(Match match, string value)
        {
            // Check for whitespace
            if (match.Groups["ws"].Success)
            {
                if (!match.Groups["line"].Success) return TokenType.WhiteSpace;
                return TokenType.WhiteSpace | TokenType.NewLine;
            }

            // Check for numbers
            if (match.Groups["num"].Success)
            {
                if (!match.Groups["dbl"].Success) return TokenType.Number;
                return TokenType.Number | TokenType.Float;
            }

            if (match.Groups["comment"].Success) return TokenType.Comment;
            if (match.Groups["quote"].Success) return TokenType.Quoted;
            if (match.Groups["text"].Success) return TokenType.Text;

            // Check for dynamic groups
            foreach (SpecialToken special in _options.SpecialTokens) {
                if (match.Groups[special.Name].Success) return special.Type;
            }
            
            // Anything reaching the symbol table must be one character; a longer non-text match
            // throws.
            if (value.Length != 1) throw new Exception("Unexpeted length");
            switch (value[0])
            {
                case '[':
                case ']':
                case '(':
                case ')':
                case '{':
                case '}':
                    return TokenType.Symbol | TokenType.Bracket;
                // A lone quote reaches here only when no closing quote lets the quoted-string
                // alternative match.
                case '\'':
                case ',':
                case '.':
                case ':':
                case ';':
                case '?':
                case '`':
                    return TokenType.Symbol | TokenType.Punctuation;
                case '&':
                case '|':
                    return TokenType.Symbol | TokenType.Logic;
                case '%':
                case '*':
                case '-':
                case '+':
                case '/':
                case '=':
                case '~':
                    return TokenType.Symbol | TokenType.Math;
                case '^':
                    return TokenType.Symbol | TokenType.Math | TokenType.Logic;
                case '!':
                    return TokenType.Symbol | TokenType.Punctuation | TokenType.Logic;
                case '<':
                case '>':
                    return TokenType.Symbol | TokenType.Math | TokenType.Bracket;
                // Other single characters, such as # or @, are plain symbols.
                default:
                    return TokenType.Symbol;
            }
        }


        

        public Tokenizer(string content) 
            : this(content, new TokenizerOptions())
        { }

        /// <summary>
        /// Builds the comment group as the first alternative, or null when no comment kinds are
        /// set. A single-line comment runs up to, but not including, the newline. A multi-line
        /// comment runs to its end delimiter or to the end of input, so an unterminated one takes
        /// the rest of the content. "//" gives (?&lt;comment&gt;(?:(?://[^\n]*(?=\n|\Z))))|.
        /// </summary>
        private static string GetCommentRegex(TokenizerOptions options) {
            if (options.SingleLineComment == null && options.MultiLineComment == null) return null;

            var outcome = "(?<comment>(?:";
            if (options.SingleLineComment != null) {
                outcome += @"(?:" +
                    options.SingleLineComment.Start +
                    @"[^\n]*(?=\n|\Z))|";
            }
            if (options.MultiLineComment != null) {
                outcome += @"(?:" +
                    options.MultiLineComment.Start +
                    @"(?:(?:.|\s)(?!" +
                    options.MultiLineComment.End +
                    @"|\Z))*(?:.|\s)?" +
                    @"(?:" + options.MultiLineComment.End + @"|\Z))|";
            }
            return outcome.Substring(0, outcome.Length - 1) + @"))|";
        }

        public Tokenizer(string content, TokenizerOptions options) {
            options = options ?? new TokenizerOptions();
            var commentRegex = GetCommentRegex(options) ?? "";
            // Passing "{0}" as the first argument keeps a placeholder in the pattern, so comment
            // and special-token text can be inserted later ahead of the whitespace alternative.
            // None of the built-in patterns contain braces, so the second format call leaves them
            // intact.
            var finalRegex = @"\G(?:{0}{1}|{2}|{3}|{4})".Args("{0}", WhiteRegex, NumberRegex, QuotesRegex, TokensRegex);

            // A special token such as => is therefore tried before the number and generic-token
            // alternatives at the same position.
            foreach (var tk in options.SpecialTokens) { // Add in the symboles now so they have the correct precendace
                commentRegex += @"(?<{0}>(?:{1}))|".Args(tk.Name, tk.Regex);
            }
            
            // IgnoreCase also applies to letters in comment and special-token patterns. Each
            // Tokenizer compiles its own regex, including the one created by each Tokens() call.
            _tokenizer = new Regex(finalRegex.Args(commentRegex), RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

            Reset();

            _content = content;
            _options = options;
        }

        public bool HasNext()
        {
            // Once false, this stays false until Reset.
            return _hasNext ? _hasNext = _index < _content.Length : false;
        }

        private Token FetchToken()
        {
            // The \G anchor makes the match begin exactly at _index, so tokens are contiguous and
            // cover the content in order.
            var match = _tokenizer.Match(_content, _index);
            _index += match.Length;

            var value = match.Value;
            // StartIndex receives the column within the line, not the offset into the content.
            var token = new Token(GetTokenType(match, value), value, _lineNumber, _lineIndex);

            if (token.Type.Is(TokenType.NewLine))
            {
                _lineNumber++;
                _lineIndex = 0;
            } 
            else if (token.Type.Is(TokenType.Comment) && value.Contains('\n')) {
                 int index = value.LastIndexOf('\n');
                _lineNumber += value.Count(x => x == '\n'); 
                _lineIndex = value.Length - index - 1;
            }
            else
            {
                _lineIndex += match.Length;
            }


            return token;
        }

        /// <summary>
        /// Throws at the end of input, whereas TryGetNext reports the end by returning false.
        /// </summary>
        public Token Next()
        {
            if (!HasNext()) 
                throw new Exception("End of tokens reached");
            return FetchToken();
        }

        public bool TryGetNext(out Token token)
        {
            if (!HasNext())
            {
                token = null;
                return false;
            }
            token = FetchToken();
            return true;
        }

        /// <summary>
        /// Rewinds to the start; the content and options are unchanged.
        /// </summary>
        public void Reset()
        {
            _lineNumber = 1;
            _lineIndex = _index = 0;
            _hasNext = true;
        }
        
        /// <summary>
        /// Builds a new collection with its own tokenizer, so this instance's position is neither
        /// used nor moved.
        /// </summary>
        public IEnumerable<Token> Tokens()
        {
            return new TokenCollection(_content, _options);
        }
    }
}

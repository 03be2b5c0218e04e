/*
 * Exercises the tokenizer through its constructor, optional comment options, Tokens(), Next(),
 * HasNext() and Reset(). Each test builds a fresh Tokenizer over a literal string and checks token
 * values, combined type flags, 1-based line numbers and StartIndex as a column within the line.
 */
using System;
using System.Linq;
using RalneVio.Classes.Tokenizer;
using Xunit;

namespace RalneVio.Tests
{
    public class TokenizerTests
    {
        [Fact]
        public void CommentsAreTokensAndLinesAdvancePastThem()
        {
            var options = new TokenizerOptions
            {
                SingleLineComment = new CommentToken("//"),
                MultiLineComment = new CommentToken("/*", "*/")
            };
            // Whitespace tokens are dropped so the expected list holds only the other tokens; the
            // newline inside the block comment stays in its value.
            var tokens = new Tokenizer("a = 1.5; // note\n/* one\ntwo */ b(\"x y\")", options).Tokens()
                .Where(x => x.Type.IsNot(TokenType.WhiteSpace)).ToList();

            Assert.Equal(new[] { "a", "=", "1.5", ";", "// note", "/* one\ntwo */", "b", "(", "\"x y\"", ")" }, tokens.Select(x => x.Value));
            Assert.Equal(TokenType.Text, tokens[0].Type);
            // Type is a flags value, so '=' carries both Symbol and Math, and '1.5' both Number
            // and Float.
            Assert.Equal(TokenType.Symbol | TokenType.Math, tokens[1].Type);
            Assert.Equal(TokenType.Number | TokenType.Float, tokens[2].Type);
            Assert.Equal(TokenType.Comment, tokens[4].Type);
            Assert.Equal(TokenType.Comment, tokens[5].Type);
            Assert.Equal(TokenType.Quoted, tokens[8].Type);
            Assert.Equal(2, tokens[5].LineNumber);
            Assert.Equal(3, tokens[6].LineNumber);
            Assert.Equal(7, tokens[6].StartIndex);
        }

        [Fact]
        public void AMultiLineCommentMayCloseRightAfterANewline()
        {
            // Nothing is filtered here, so the space between the comment and 'b' appears as its
            // own token.
            var tokens = new Tokenizer("/* one\n*/ b", new TokenizerOptions { MultiLineComment = new CommentToken("/*", "*/") }).Tokens().ToList();

            Assert.Equal(new[] { "/* one\n*/", " ", "b" }, tokens.Select(x => x.Value));
            Assert.Equal(TokenType.Comment, tokens[0].Type);
        }

        [Fact]
        public void WithoutCommentOptionsSlashesAreSymbols()
        {
            var tokens = new Tokenizer("a // b").Tokens().Where(x => x.Type.IsNot(TokenType.WhiteSpace)).Select(x => x.Value);

            // With no comment options, each slash becomes a separate symbol.
            Assert.Equal(new[] { "a", "/", "/", "b" }, tokens);
        }

        [Fact]
        public void NextPastTheEndThrows()
        {
            var tokenizer = new Tokenizer("x");

            Assert.Equal("x", tokenizer.Next().Value);
            // Assert.Throws needs exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => tokenizer.Next());
        }

        [Fact]
        public void ResetReadsTheTextAgainFromLineOne()
        {
            var tokenizer = new Tokenizer("total = price;\n  * 1.15;");
            Func<string[]> read = () =>
            {
                var tokens = new System.Collections.Generic.List<string>();
                while (tokenizer.HasNext())
                {
                    var token = tokenizer.Next();
                    // Each entry is formatted as value@line:column.
                    tokens.Add(token.Value + "@" + token.LineNumber + ":" + token.StartIndex);
                }
                return tokens.ToArray();
            };

            var first = read();
            tokenizer.Reset();

            Assert.Equal("total@1:0", first[0]);
            Assert.Equal("*@2:2", first.Single(x => x.StartsWith("*")));
            // After Reset, a second read must give identical values, lines and columns.
            Assert.Equal(first, read());
        }
    }
}

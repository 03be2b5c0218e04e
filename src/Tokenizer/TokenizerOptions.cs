/*
 * Settings read by the Tokenizer constructor: leaving both comment kinds null adds no comment
 * group, and SpecialTokens starts empty because the constructor iterates it.
 */
using System.Collections.Generic;

namespace RalneVio.Classes.Tokenizer {
    public class TokenizerOptions {
        public CommentToken SingleLineComment { get; set; }
        public CommentToken MultiLineComment { get; set; }
        public List<SpecialToken> SpecialTokens { get; set; }

        public TokenizerOptions() {
            SpecialTokens = new List<SpecialToken>();
        }
    }
}

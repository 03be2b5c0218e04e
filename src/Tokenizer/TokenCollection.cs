/*
 * Runs its own tokenizer to the end at construction and stores every token, so each enumeration
 * replays the same list.
 */
using System.Collections;
using System.Collections.Generic;

namespace RalneVio.Classes.Tokenizer
{
    public class TokenCollection : IEnumerable<Token>
    {
        private readonly List<Token> _tokens;

        internal TokenCollection(string content, TokenizerOptions options)
        {
            var tokenizer = new Tokenizer(content, options);
            Token token;
            _tokens = new List<Token>();
            while (tokenizer.TryGetNext(out token))
                _tokens.Add(token);
        }

        public IEnumerator<Token> GetEnumerator()
        {
            return _tokens.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}

/*
 * Read-only contract exposing a token, its text value, and symbol/string kind flags.
 */
using RalneVio.Classes.Tokenizer;

namespace RalneVio.Classes.Javascript
{
	public interface IJsAtom
	{
		Token Token { get; }
		string Value { get; }
		bool IsSymbol { get; }
		bool IsString { get; }
	}

}

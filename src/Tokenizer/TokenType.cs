/*
 * Token categories as distinct single-bit flags, so values can be OR-combined and tested with
 * bitwise masks.
 */
using System;

namespace RalneVio.Classes.Tokenizer
{
	[Flags]
	public enum TokenType
	{
		WhiteSpace			= 1 << 0,
		NewLine				= 1 << 1,
		Text				= 1 << 2,
		Quoted				= 1 << 3,
		Number				= 1 << 4,
		Float				= 1 << 5,
		Symbol				= 1 << 6,
		Math				= 1 << 7,
		Punctuation			= 1 << 8,
		Bracket				= 1 << 9,
		Logic				= 1 << 10,
		Comment				= 1 << 11,
	}
}

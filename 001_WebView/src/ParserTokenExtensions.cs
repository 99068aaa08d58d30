/// <summary>
/// Gives a short text for each parser token, mostly the characters that produce it, with
/// placeholders for the empty and unknown cases.
/// </summary>
public static class ParserTokenExtensions
{
	public static string ToShortString(this ParserToken token)
	{
		switch (token)
		{
			case ParserToken.NoteC: return "C";
			case ParserToken.NoteD: return "D";
			case ParserToken.NoteE: return "E";
			case ParserToken.NoteF: return "F";
			case ParserToken.NoteG: return "G";
			case ParserToken.NoteA: return "A";
			case ParserToken.NoteB: return "B";
			case ParserToken.NoteLowerC: return "c";
			case ParserToken.NoteLowerD: return "d";
			case ParserToken.NoteLowerE: return "e";
			case ParserToken.NoteLowerF: return "f";
			case ParserToken.NoteLowerG: return "g";
			case ParserToken.NoteLowerA: return "a";
			// NoteLowerB and Flatten both print "b", so printed output alone can't tell them
			// apart; the same holds for Major ("M") against the 'M' note text.
			case ParserToken.NoteLowerB: return "b";
			case ParserToken.Natural: return "♮";
			case ParserToken.Sharpen: return "#";
			case ParserToken.Flatten: return "b";
			case ParserToken.DoubleSharpen: return "##";
			case ParserToken.DoubleFlatten: return "bb";
			case ParserToken.Major: return "M";
			case ParserToken.Minor: return "m";
			case ParserToken.Augmented: return "aug";
			case ParserToken.Diminished: return "dim";
			case ParserToken.HalfDiminished: return "ø";
			// Ambiguous tokens print both readings joined by a slash, so "m/b" in a printed list
			// is one token and not a Slash.
			case ParserToken.MinorOrFlatten: return "m/b";
			case ParserToken.AugmentedOrSharpen: return "aug/#";
			case ParserToken.Suspended: return "sus";
			case ParserToken.Altered: return "alt";
			case ParserToken.Dominant: return "dom";
			// Major7 prints "M7" even though the tokenizer makes it from the Δ sign.
			case ParserToken.Major7: return "M7";
			case ParserToken.Remove: return "no";
			case ParserToken.Add: return "add";
			case ParserToken.Number2: return "2";
			case ParserToken.Number3: return "3";
			case ParserToken.Number4: return "4";
			case ParserToken.Number5: return "5";
			case ParserToken.Number6: return "6";
			case ParserToken.Number7: return "7";
			case ParserToken.Number9: return "9";
			case ParserToken.Number11: return "11";
			case ParserToken.Number13: return "13";
			case ParserToken.Slash: return "/";
			case ParserToken.Comma: return ",";
			case ParserToken.OpenParenthesis: return "(";
			case ParserToken.CloseParenthesis: return ")";
			// Space prints as an underscore, although the tokenizer reads '_' as Minor and not as
			// Space.
			case ParserToken.Space: return "_";
			// None is what GetToken returns past the end of the list. Any value not listed prints
			// "<invalid>" instead of throwing, unlike the other extension switches here.
			case ParserToken.None: return "<none>";
			default: return "<invalid>";
		}
	}
}

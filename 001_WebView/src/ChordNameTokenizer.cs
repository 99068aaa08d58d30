/*
 * Scans a chord name one character at a time into a flat list of parser tokens, without checking
 * any grammar. Most characters map straight to one token. Words such as "aug", "dim", "maj",
 * "min", "omit" and "sus" are matched by looking ahead with GetChar and then skipping the
 * characters they used. Unknown characters, and some partial words, produce no token at all. After
 * the scan, FixLowercaseTokens turns a 'b' at the start or after a slash back into the note B, and
 * only then does CompactFlattens merge adjacent flats. That order matters, because merging first
 * would hide the lone flats the fix-up looks for.
 */
using System;
using System.Collections.Generic;

public class ChordNameTokenizer
{
	/// <summary>
	/// An empty name gives an empty list. Each branch that consumes extra characters advances i
	/// past them, and the loop's own ++i then moves past the first.
	/// </summary>
	public static List<ParserToken> ParseChordNameIntoTokens(string chordName)
	{
		var tokens = new List<ParserToken>();
		for (int i = 0; i < chordName.Length; ++i)
		{
			char c = chordName[i];
			if (c >= 'A' && c <= 'G')
			{
				// An uppercase A is a note only at the start or right after a slash or an open
				// parenthesis. Anywhere else it is read as augmented, so "CA" gives NoteC,
				// Augmented while "C/A" gives NoteC, Slash, NoteA.
				if (c == 'A' && tokens.Count > 0)
				{
					var lastToken = tokens[tokens.Count - 1];
					switch (lastToken)
					{
						case ParserToken.Slash:
						case ParserToken.OpenParenthesis:
							break;
						default:
							tokens.Add(ParserToken.Augmented);
							continue;
					}
				}

				switch (c)
				{
					case 'A':
						tokens.Add(ParserToken.NoteA);
						break;
					case 'B':
						tokens.Add(ParserToken.NoteB);
						break;
					case 'C':
						tokens.Add(ParserToken.NoteC);
						break;
					case 'D':
						tokens.Add(ParserToken.NoteD);
						break;
					case 'E':
						tokens.Add(ParserToken.NoteE);
						break;
					case 'F':
						tokens.Add(ParserToken.NoteF);
						break;
					case 'G':
						tokens.Add(ParserToken.NoteG);
						break;
				}
			}
			else if (c == 'a')
			{
				// When 'a' is followed by u, d or l but the word isn't completed, nothing is
				// emitted and only the 'a' is consumed. For example, "adx" drops the 'a' and then
				// reads 'd' on its own.
				char nc = GetChar(chordName, i + 1);
				if (nc == 'u')
				{
					// "aug"
					if (GetChar(chordName, i + 2) == 'g')
					{
						tokens.Add(ParserToken.Augmented);
						i += 2;
					}
				}
				else if (nc == 'd')
				{
					// "add"
					if (GetChar(chordName, i + 2) == 'd')
					{
						tokens.Add(ParserToken.Add);
						i += 2;
					}
				}
				else if (nc == 'l')
				{
					// "alt"
					if (GetChar(chordName, i + 2) == 't')
					{
						tokens.Add(ParserToken.Altered);
						i += 2;
					}
				}
				else
				{
					tokens.Add(ParserToken.NoteLowerA);
				}
			}
			else if (c == 'b' || c == '♭')
			{
				// A 'b' is always read as a flat here. Whether it is really the note B is decided
				// afterwards in FixLowercaseTokens.
				tokens.Add(ParserToken.Flatten);
			}
			else if (c == 'c')
			{
				tokens.Add(ParserToken.NoteLowerC);
			}
			else if (c == 'd')
			{
				char nc = GetChar(chordName, i + 1);
				if (nc == 'i')
				{
					// "dim"
					if (GetChar(chordName, i + 2) == 'm')
					{
						tokens.Add(ParserToken.Diminished);
						i += 2;
					}
				}
				else if (nc == 'o')
				{
					// "dom"
					if (GetChar(chordName, i + 2) == 'm')
					{
						tokens.Add(ParserToken.Dominant);
						i += 2;
					}
				}
				else
				{
					tokens.Add(ParserToken.NoteLowerD);
				}
			}
			else if (c == 'e')
			{
				tokens.Add(ParserToken.NoteLowerE);
			}
			else if (c == 'f')
			{
				tokens.Add(ParserToken.NoteLowerF);
			}
			else if (c == 'g')
			{
				tokens.Add(ParserToken.NoteLowerG);
			}
			else if (c == '♮')
			{
				tokens.Add(ParserToken.Natural);
			}
			else if (c == '#' || c == '♯')
			{
				// Two sharps fuse into DoubleSharpen right away. Flats are instead merged later by
				// CompactFlattens, after the note fix-up.
				char nc = GetChar(chordName, i + 1);
				if (nc == '#' || nc == '♯')
				{
					tokens.Add(ParserToken.DoubleSharpen);
					++i;
				}
				else
					tokens.Add(ParserToken.Sharpen);
			}
			else if (c == 'm' || c == 'M')
			{
				// Matches "maj", "majo" and "major" in any case as Major. "mad" and "mau" yield
				// Minor ("Mad" and "Mau" Major) without advancing, so the following "add" or "aug"
				// is read on the next pass.
				char nc = GetChar(chordName, i + 1);
				if (nc == 'a' || nc == 'A')
				{
					char nnc = GetChar(chordName, i + 2);
					if (nnc == 'j' || nnc == 'J')
					{
						char nnnc = GetChar(chordName, i + 3);
						if (nnnc == 'o' || nnnc == 'O')
						{
							char nnnnc = GetChar(chordName, i + 4);
							if (nnnnc == 'r' || nnnnc == 'R')
							{
								tokens.Add(ParserToken.Major);
								i += 4;
							}
							else
							{
								tokens.Add(ParserToken.Major);
								i += 3;
							}
						}
						else
						{
							tokens.Add(ParserToken.Major);
							i += 2;
						}
					}
					else
					{
						// The fourth character is read before the branch, and the "add"/"aug"
						// cases emit a token without advancing i. The 'a' is then met next pass as
						// the start of the word.
						char nnnc = GetChar(chordName, i + 3);
						if (nnc == 'd' && nnnc == 'd')
						{
							tokens.Add(c == 'm' ? ParserToken.Minor : ParserToken.Major);
						}
						else if (nnc == 'u' && nnnc == 'g')
						{
							tokens.Add(c == 'm' ? ParserToken.Minor : ParserToken.Major);
						}
						else
						{
							// Any other "ma" gives Major even from a lowercase 'm', and the 'a' is
							// skipped. So "Cma7" yields NoteC, Major, Number7.
							tokens.Add(ParserToken.Major);
							++i;
						}
					}
				}
				else if (nc == 'i' || nc == 'I')
				{
					char nnc = GetChar(chordName, i + 2);
					if (nnc == 'n' || nnc == 'N')
					{
						char nnnc = GetChar(chordName, i + 3);
						if (nnnc == 'o' || nnnc == 'O')
						{
							char nnnnc = GetChar(chordName, i + 4);
							if (nnnnc == 'r' || nnnnc == 'R')
							{
								tokens.Add(ParserToken.Minor);
								i += 4;
							}
							else
							{
								tokens.Add(ParserToken.Minor);
								i += 3;
							}
						}
						else
						{
							tokens.Add(ParserToken.Minor);
							i += 2;
						}
					}
					else
					{
						tokens.Add(ParserToken.Minor);
						++i;
					}
				}
				else if (c == 'm')
				{
					tokens.Add(ParserToken.Minor);
				}
				else
				{
					tokens.Add(ParserToken.Major);
				}
			}
			else if (c == 'j')
			{
				tokens.Add(ParserToken.Major);
			}
			else if (c == 'Δ')
			{
				tokens.Add(ParserToken.Major7);
			}
			else if (c == '_')
			{
				tokens.Add(ParserToken.Minor);
			}
			else if (c == '−' || c == '–' || c == '‒' || c == '-')
			{
				// Each of these dash characters is ambiguous between a minor chord and a flattened
				// degree, so one combined token is emitted.
				tokens.Add(ParserToken.MinorOrFlatten);
			}
			else if (c == '°' || c == 'º')
			{
				tokens.Add(ParserToken.Diminished);
			}
			else if (c == 'o')
			{
				// An 'o' that begins "om" but not "omit" produces nothing, while any other 'o'
				// counts as the diminished sign.
				char nc = GetChar(chordName, i + 1);
				if (nc == 'm')
				{
					// "omit"
					if (GetChar(chordName, i + 2) == 'i' && GetChar(chordName, i + 3) == 't')
					{
						tokens.Add(ParserToken.Remove);
						i += 3;
					}
				}
				else
				{
					tokens.Add(ParserToken.Diminished);
				}
			}
			else if (c == '+')
			{
				tokens.Add(ParserToken.AugmentedOrSharpen);
			}
			else if (c == 's')
			{
				// An 's' not followed by "us" is dropped.
				if (GetChar(chordName, i + 1) == 'u' && GetChar(chordName, i + 2) == 's')
				{
					tokens.Add(ParserToken.Suspended);
					i += 2;
				}
			}
			else if (c == 'ø' || c == 'Ø')
			{
				tokens.Add(ParserToken.HalfDiminished);
			}
			else if (c == 'n')
			{
				// "no" marks a removed degree, and a lone 'n' is dropped.
				if (GetChar(chordName, i + 1) == 'o')
				{
					tokens.Add(ParserToken.Remove);
					++i;
				}
			}
			else if (c == '/' || c == '\\')
			{
				tokens.Add(ParserToken.Slash);
			}
			else if (c == ',')
			{
				tokens.Add(ParserToken.Comma);
			}
			else if (c == '(')
			{
				tokens.Add(ParserToken.OpenParenthesis);
			}
			else if (c == ')')
			{
				tokens.Add(ParserToken.CloseParenthesis);
			}
			else if (c == '1')
			{
				// A '1' counts only as the start of 11 or 13; otherwise it is dropped. The digits
				// 0 and 8 have no branch, so "10" leaves no token.
				char nc = GetChar(chordName, i + 1);
				if (nc == '1')
				{
					tokens.Add(ParserToken.Number11);
					++i;
				}
				else if (nc == '3')
				{
					tokens.Add(ParserToken.Number13);
					++i;
				}
			}
			else if (c == '2')
			{
				tokens.Add(ParserToken.Number2);
			}
			else if (c == '3')
			{
				tokens.Add(ParserToken.Number3);
			}
			else if (c == '4')
			{
				tokens.Add(ParserToken.Number4);
			}
			else if (c == '5')
			{
				tokens.Add(ParserToken.Number5);
			}
			else if (c == '6')
			{
				tokens.Add(ParserToken.Number6);
			}
			else if (c == '7')
			{
				tokens.Add(ParserToken.Number7);
			}
			else if (c == '9')
			{
				tokens.Add(ParserToken.Number9);
			}
		}

		// Both passes are skipped when nothing was tokenized.
		if (tokens.Count > 0)
		{
			FixLowercaseTokens(tokens);
			CompactFlattens(tokens);
		}

		return tokens;
	}

	private static void FixLowercaseTokens(List<ParserToken> tokens)
	{
		if (tokens.Count == 0)
			return;

		// If something single-lowercase is at the start, it's a note, not a modifier
		if (tokens[0] == ParserToken.Flatten)
		{
			tokens[0] = ParserToken.NoteLowerB;
		}

		// Look for invalid tokens after a slash, and make them into notes
		for (int i = tokens.IndexOf(ParserToken.Slash); i != -1; i = tokens.IndexOf(ParserToken.Slash, i + 1))
		{
			if (i + 1 == tokens.Count)
				break;

			if (tokens[i + 1] == ParserToken.OpenParenthesis)
				++i;

			// Three flats after a slash, followed by the end or another slash, become B
			// double-flat: "/bbb" turns into NoteLowerB, DoubleFlatten. The first token is now a
			// note, so the two checks below no longer match.
			if (GetToken(tokens, i + 1) == ParserToken.Flatten && GetToken(tokens, i + 2) == ParserToken.Flatten &&
			    GetToken(tokens, i + 3) == ParserToken.Flatten)
			{
				// Double-flatten, as a group of three
				if (i + 4 == tokens.Count || GetToken(tokens, i + 4) == ParserToken.Slash)
				{
					tokens[i + 1] = ParserToken.NoteLowerB;
					tokens[i + 2] = ParserToken.DoubleFlatten;
					tokens.RemoveAt(i + 3);
				}
			}

			// "/bb" at the end, or before another slash, becomes NoteLowerB followed by a flat,
			// i.e. B flat. Flats followed by anything else, as in "/bb7", are left as flats.
			if (GetToken(tokens, i + 1) == ParserToken.Flatten && GetToken(tokens, i + 2) == ParserToken.Flatten)
			{
				// Double-flatten, as a pair
				if (i + 3 == tokens.Count || GetToken(tokens, i + 3) == ParserToken.Slash)
				{
					tokens[i + 1] = ParserToken.NoteLowerB;
				}
			}

			// A single "/b" before the end or another slash is the note B.
			if (GetToken(tokens, i + 1) == ParserToken.Flatten)
			{
				if (i + 2 == tokens.Count || GetToken(tokens, i + 2) == ParserToken.Slash)
				{
					tokens[i + 1] = ParserToken.NoteLowerB;
				}
			}
		}
	}

	// If there are two flatten tokens in a row, combine them together into a double flatten token.
	private static void CompactFlattens(List<ParserToken> tokens)
	{
		// Pairs are taken from left to right. Three flats become DoubleFlatten, Flatten, and four
		// become two DoubleFlatten tokens.
		for (int i = 0; i < tokens.Count - 1; ++i)
		{
			if (tokens[i] == ParserToken.Flatten && tokens[i + 1] == ParserToken.Flatten)
			{
				tokens[i] = ParserToken.DoubleFlatten;
				tokens.RemoveAt(i + 1);
			}
		}
	}

	/// <summary>
	/// Past the end it returns the NUL character, which matches no branch, so a lookahead at the
	/// end of the name simply fails. Callers only pass indices at or after the current one, which
	/// is never negative.
	/// </summary>
	private static char GetChar(string name, int index)
	{
		if (index >= name.Length)
			return '\x00';
		return name[index];
	}

	/// <summary>
	/// Past the end it returns None, so lookahead checks in the fix-up never need bounds tests of
	/// their own.
	/// </summary>
	private static ParserToken GetToken(List<ParserToken> tokens, int index)
	{
		if (index >= tokens.Count)
			return ParserToken.None;
		return tokens[index];
	}
}

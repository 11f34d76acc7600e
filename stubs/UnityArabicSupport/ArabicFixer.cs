// Stand-in for the ArabicSupport library: ArabicFixer.Fix shapes Arabic letters into their
// contextual presentation forms (Unicode Arabic Presentation Forms-B) with lam-alef ligatures, and
// reverses the Arabic runs of each line for left-to-right drawing (Latin and number runs keep their order).
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
	public class ArabicFixer
	{
		// Letters U+0621..U+064A in Unicode order; the forms block U+FE80.. lists each letter's
		// isolated, final, initial, medial forms in the same order (hamza: isolated only;
		// right-joining letters: isolated and final only).
		const string RightJoining = "\u0622\u0623\u0624\u0625\u0627\u0629\u062F\u0630\u0631\u0632\u0648\u0649";
		const string Alefs = "\u0622\u0623\u0625\u0627"; // lam + these: ligatures U+FEF5, FEF7, FEF9, FEFB
		const char Hamza = '\u0621', Lam = '\u0644', Tatweel = '\u0640';
		static readonly Dictionary<char, int> forms = new Dictionary<char, int>();

		static ArabicFixer()
		{
			int f = 0xFE80;
			for (char c = Hamza; c <= '\u064A'; c++)
			{
				if (c > '\u063A' && c < '\u0641')
					continue;
				forms[c] = f;
				f += c == Hamza ? 1 : RightJoining.IndexOf(c) >= 0 ? 2 : 4;
			}
		}

		public static string Fix(string text)
		{
			if (string.IsNullOrEmpty(text))
				return text;
			string[] lines = text.Split('\n');
			for (int i = 0; i < lines.Length; i++)
				lines[i] = FixLine(lines[i]);
			return string.Join("\n", lines);
		}

		static bool IsMark(char c) { return (c >= '\u064B' && c <= '\u065F') || c == '\u0670'; }
		static bool JoinsNext(char c) { return c == Tatweel || (forms.ContainsKey(c) && c != Hamza && RightJoining.IndexOf(c) < 0); }
		static bool JoinsPrev(char c) { return c == Tatweel || (forms.ContainsKey(c) && c != Hamza); }
		static bool IsArabic(char c) { return (c >= '\u0600' && c <= '\u06FF') || (c >= '\uFB50' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF'); }
		static bool IsLtr(char c) { return char.IsDigit(c) || (char.IsLetter(c) && !IsArabic(c)); }

		static char Letter(string s, int i, int step)
		{
			for (i += step; i >= 0 && i < s.Length; i += step)
				if (!IsMark(s[i]))
					return s[i];
			return '\0';
		}

		static string FixLine(string s)
		{
			bool arabic = false;
			foreach (char c in s)
				arabic |= IsArabic(c);
			if (!arabic)
				return s;
			StringBuilder shaped = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				if (!forms.ContainsKey(c))
				{
					shaped.Append(c);
					continue;
				}
				bool prev = JoinsNext(Letter(s, i, -1));
				if (c == Lam && i + 1 < s.Length && Alefs.IndexOf(s[i + 1]) >= 0)
				{
					shaped.Append((char)(0xFEF5 + 2 * Alefs.IndexOf(s[++i]) + (prev ? 1 : 0)));
					continue;
				}
				bool next = JoinsNext(c) && JoinsPrev(Letter(s, i, 1));
				int form = c == Hamza ? 0 : !JoinsNext(c) ? (prev ? 1 : 0) : prev ? (next ? 3 : 1) : (next ? 2 : 0);
				shaped.Append((char)(forms[c] + form));
			}
			// Right-to-left line drawn left to right: pieces in reverse order, a Latin/number run
			// (with the neutrals inside it) stays one piece in its own order.
			string t = shaped.ToString();
			List<string> pieces = new List<string>();
			for (int i = 0; i < t.Length; )
			{
				int end = i;
				if (IsLtr(t[i]))
					for (int j = i; j < t.Length && !IsArabic(t[j]); j++)
						if (IsLtr(t[j]))
							end = j;
				pieces.Add(end > i ? t.Substring(i, end - i + 1) : Mirror(t[i]));
				i = end + 1;
			}
			pieces.Reverse();
			return string.Concat(pieces);
		}

		static string Mirror(char c)
		{
			int k = "()[]{}<>".IndexOf(c);
			return k < 0 ? c.ToString() : "()[]{}<>"[k ^ 1].ToString();
		}
	}
}

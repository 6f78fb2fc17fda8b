// Stands in for the RTL text plugin (RTLService.RTL): turns right-to-left text (Arabic, Hebrew) from
// reading order into display order for a renderer that draws characters left to right, with word wrap
// and digit conversion. A simple reordering, not the full Unicode bidirectional algorithm; no shaping.
using System;
using System.Collections.Generic;
using System.Text;

namespace RTLService
{
	public class RTL
	{
		/// <summary>
		/// ENGLISH: digits 0-9; ARABIC: Arabic-Indic digits; PERSIAN: Extended Arabic-Indic digits;
		/// CONTEXT: Arabic-Indic digits where the nearest letter (before, else after) is Arabic, else as given.
		/// </summary>
		public enum NumberFormat { ENGLISH, CONTEXT, ARABIC, PERSIAN }

		/// <summary>
		/// Converts one paragraph (no new lines). Lines longer than wordWrapBias characters are wrapped at
		/// spaces and returned top line first, joined by new lines. label is the label the real plugin
		/// measures widths with; here lengths are counted in characters. With isLtrText the paragraph reads
		/// left to right and only its right-to-left runs are reversed.
		/// </summary>
		public static string ConvertWordWrap(string text, int wordWrapBias, UnityEngine.UI.Text label, NumberFormat numberFormat, bool isLtrText)
		{
			char[] chars = convert_digits(text, numberFormat);
			List<string> lines = new List<string>();
			StringBuilder line = null;
			foreach (string word in new string(chars).Split(' ')) {
				if (line == null) {
					line = new StringBuilder(word);
				} else if (line.Length + 1 + word.Length > wordWrapBias) {
					lines.Add(line.ToString());
					line = new StringBuilder(word);
				} else {
					line.Append(' ').Append(word);
				}
			}
			lines.Add(line.ToString());
			for (int i = 0; i < lines.Count; i++) {
				char[] a = lines[i].ToCharArray();
				char[] cls = classes(a, !isLtrText);
				if (isLtrText) {
					for (int start = 0; start < a.Length; start++) {
						if (cls[start] == 'R') {
							int end = run_end(cls, start, a.Length, "RD", "L");
							reorder(a, cls, start, end);
							start = end - 1;
						}
					}
				} else {
					reorder(a, cls, 0, a.Length);
				}
				lines[i] = new string(a);
			}
			return string.Join("\n", lines);
		}

		static bool is_rtl(char c)
		{
			return !char.IsDigit(c) && !char.IsPunctuation(c) && (c >= 0x0590 && c <= 0x08FF || c >= 0xFB1D && c <= 0xFDFF || c >= 0xFE70 && c <= 0xFEFF);
		}

		static bool is_arabic(char c)
		{
			return c >= 0x0600 && c <= 0x08FF || c >= 0xFB50 && c <= 0xFDFF || c >= 0xFE70 && c <= 0xFEFF;
		}

		/// <summary>
		/// Direction of each character: 'L' or 'R' letters, 'D' a number in right-to-left context (a number after
		/// a left-to-right letter counts as 'L'), 'N' neutral. A bracket pair takes the paragraph's direction if
		/// it holds text of that direction, else the other direction if it holds that and follows it, else 'N'.
		/// </summary>
		static char[] classes(char[] a, bool rtl)
		{
			char[] cls = new char[a.Length];
			char paragraph = rtl ? 'R' : 'L', other = rtl ? 'L' : 'R', last = paragraph;
			for (int i = 0; i < a.Length; i++) {
				cls[i] = is_rtl(a[i]) ? 'R' : char.IsLetter(a[i]) ? 'L' : char.IsDigit(a[i]) ? (last == 'L' ? 'L' : 'D') : 'N';
				last = cls[i] == 'N' || cls[i] == 'D' ? last : cls[i];
			}
			List<int> open = new List<int>();
			for (int i = 0; i < a.Length; i++) {
				if ("([{<".IndexOf(a[i]) >= 0) {
					open.Add(i);
					continue;
				}
				int k = ")]}>".IndexOf(a[i]);
				int o = k < 0 ? -1 : open.FindLastIndex(j => a[j] == "([{<"[k]);
				if (o < 0) {
					continue;
				}
				int from = open[o];
				open.RemoveRange(o, open.Count - o);
				string inside = new string(cls, from + 1, i - from - 1).Replace('D', 'R');
				char before = paragraph;
				for (int j = from - 1; j >= 0; j--) {
					if (cls[j] != 'N') {
						before = cls[j] == 'D' ? 'R' : cls[j];
						break;
					}
				}
				cls[from] = cls[i] = inside.IndexOf(paragraph) >= 0 ? paragraph : inside.IndexOf(other) >= 0 && before == other ? other : inside.IndexOf(other) >= 0 ? paragraph : 'N';
			}
			return cls;
		}

		/// <summary>
		/// End (exclusive) of the run starting at start: through the last character whose class is in take
		/// before one in stop; neutrals between are taken, trailing ones are not.
		/// </summary>
		static int run_end(char[] cls, int start, int to, string take, string stop)
		{
			int end = start + 1;
			for (int j = start; j < to && stop.IndexOf(cls[j]) < 0; j++) {
				if (take.IndexOf(cls[j]) >= 0) {
					end = j + 1;
				}
			}
			return end;
		}

		/// <summary>
		/// Puts a[from..to) in right-to-left display order: reversed, with left-to-right runs and numbers kept
		/// in reading order and the other brackets mirrored.
		/// </summary>
		static void reorder(char[] a, char[] cls, int from, int to)
		{
			Array.Reverse(a, from, to - from);
			Array.Reverse(cls, from, to - from);
			for (int i = from; i < to; ) {
				int end = cls[i] == 'L' ? run_end(cls, i, to, "L", "RD") : cls[i] == 'D' ? number_end(a, cls, i, to) : i;
				if (end > i) {
					Array.Reverse(a, i, end - i);
					i = end;
				} else {
					int m = "()[]{}<>".IndexOf(a[i]);
					a[i] = m < 0 ? a[i] : ")(][}{><"[m];
					i++;
				}
			}
		}

		/// <summary>End of a number: digits and single separators between digits, as in 3.14 or 1,000.</summary>
		static int number_end(char[] a, char[] cls, int i, int to)
		{
			while (i < to && (cls[i] == 'D' || i + 1 < to && cls[i + 1] == 'D' && i > 0 && cls[i - 1] == 'D' && ".,:/\u066B\u066C".IndexOf(a[i]) >= 0)) {
				i++;
			}
			return i;
		}

		static char[] convert_digits(string text, NumberFormat format)
		{
			char[] a = text.ToCharArray();
			for (int i = 0; i < a.Length; i++) {
				int value = a[i] >= '0' && a[i] <= '9' ? a[i] - '0' : a[i] >= 0x0660 && a[i] <= 0x0669 ? a[i] - 0x0660 : a[i] >= 0x06F0 && a[i] <= 0x06F9 ? a[i] - 0x06F0 : -1;
				if (value < 0 || format == NumberFormat.CONTEXT && !arabic_context(a, i)) {
					continue;
				}
				int zero = format == NumberFormat.ENGLISH ? '0' : format == NumberFormat.PERSIAN ? 0x06F0 : 0x0660;
				a[i] = (char)(zero + value);
			}
			return a;
		}

		static bool arabic_context(char[] a, int i)
		{
			for (int j = i - 1; j >= 0; j--) {
				if (char.IsLetter(a[j])) {
					return is_arabic(a[j]);
				}
			}
			for (int j = i + 1; j < a.Length; j++) {
				if (char.IsLetter(a[j])) {
					return is_arabic(a[j]);
				}
			}
			return false;
		}
	}
}

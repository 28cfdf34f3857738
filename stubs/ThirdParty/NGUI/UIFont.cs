// Stands in for NGUI's UIFont (2.x): glyph metrics for labels. No glyph art here: a narrow glyph advances half
// an em and a wide (CJK, full-width) glyph a whole em; a line is one em high. Sizes are in ems (times the label scale).
using System.Text;
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public enum SymbolStyle { None, Uncolored, Colored }

	[SerializeField] UIFont mReplacement;

	static UIFont mDefault;

	public UIFont replacement
	{
		get { return mReplacement; }
		set { mReplacement = (value == this) ? null : value; }
	}

	/// <summary>The font a label uses when none was assigned (the art is not on this machine).</summary>
	internal static UIFont defaultFont
	{
		get
		{
			if (mDefault == null)
			{
				GameObject go = new GameObject("NGUI default font");
				Object.DontDestroyOnLoad(go);
				mDefault = go.AddComponent<UIFont>();
			}
			return mDefault;
		}
	}

	static float Advance(char c)
	{
		return (c >= 0x1100 && (c <= 0x115F || (c >= 0x2E80 && c <= 0xA4CF) || (c >= 0xAC00 && c <= 0xD7A3) ||
			(c >= 0xF900 && c <= 0xFAFF) || (c >= 0xFF00 && c <= 0xFF60) || (c >= 0xFFE0 && c <= 0xFFE6))) ? 1f : 0.5f;
	}

	/// <summary>Length of an NGUI colour tag ([rrggbb] or [-]) at i, or 0.</summary>
	internal static int ParseSymbol(string text, int i)
	{
		if (text[i] != '[') return 0;
		if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']') return 3;
		if (i + 7 < text.Length && text[i + 7] == ']')
		{
			for (int k = 1; k < 7; ++k)
				if (!System.Uri.IsHexDigit(text[i + k])) return 0;
			return 8;
		}
		return 0;
	}

	/// <summary>Width of the widest line and the height of all lines, in ems.</summary>
	public Vector2 CalculatePrintedSize(string text, bool encoding, SymbolStyle symbolStyle)
	{
		if (mReplacement != null) return mReplacement.CalculatePrintedSize(text, encoding, symbolStyle);
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		float x = 0f, maxX = 0f;
		int lines = 1;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (c == '\n') { maxX = Mathf.Max(maxX, x); x = 0f; ++lines; continue; }
			if (c < ' ') continue;
			int skip = encoding ? ParseSymbol(text, i) : 0;
			if (skip > 0) { i += skip - 1; continue; }
			x += Advance(c);
		}
		return new Vector2(Mathf.Max(maxX, x), lines);
	}

	/// <summary>Breaks text into lines no wider than maxWidth ems, at spaces where it can and between glyphs
	/// where it must. A break replaces the space it falls on. maxLineCount above 0 keeps only that many lines.</summary>
	public string WrapText(string text, float maxWidth, int maxLineCount)
	{
		if (mReplacement != null) return mReplacement.WrapText(text, maxWidth, maxLineCount);
		if (string.IsNullOrEmpty(text)) return string.Empty;
		StringBuilder sb = new StringBuilder(text);
		float x = 0f;
		int lineStart = 0, lastSpace = -1, lines = 1;
		for (int i = 0; i < sb.Length; ++i)
		{
			char c = sb[i];
			if (c == '\n')
			{
				if (maxLineCount > 0 && lines == maxLineCount) return sb.ToString(0, i);
				++lines; x = 0f; lineStart = i + 1; lastSpace = -1;
				continue;
			}
			int skip = ParseSymbol(sb.ToString(i, Mathf.Min(8, sb.Length - i)), 0);
			if (skip > 0) { i += skip - 1; continue; }
			if (c == ' ') lastSpace = i;
			x += Advance(c);
			if (maxWidth > 0f && x > maxWidth && i > lineStart)
			{
				int brk;
				if (lastSpace > lineStart) { brk = lastSpace; sb[brk] = '\n'; }
				else if (c == ' ') { brk = i; sb[brk] = '\n'; }
				else { brk = i; sb.Insert(i, '\n'); }
				if (maxLineCount > 0 && lines == maxLineCount) return sb.ToString(0, brk);
				++lines;
				i = brk;
				x = 0f; lineStart = brk + 1; lastSpace = -1;
			}
		}
		return sb.ToString();
	}
}

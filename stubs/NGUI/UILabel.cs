// Stand-in for the NGUI toolkit: UILabel (text kept with its [rrggbb] codes, sized by a simple text measure), NGUIText and UIFont.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>A text widget. The text is kept as set; its size follows the overflow method.</summary>
public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline, Outline8, EXILE }
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
	[SerializeField] Effect mEffectStyle = Effect.None;
	[SerializeField] Color mEffectColor = Color.black;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] int mOverflowWidth = 0;
	[SerializeField] UIFont mFont;

	float mPrintedHeight = 0f;

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = "";
			if (mText == value) return;
			mText = value;
			ProcessText();
		}
	}

	public int fontSize { get { return mFontSize; } set { if (mFontSize != value) { mFontSize = Mathf.Max(1, value); ProcessText(); } } }
	public Overflow overflowMethod { get { return mOverflow; } set { if (mOverflow != value) { mOverflow = value; ProcessText(); } } }
	public int overflowWidth { get { return mOverflowWidth; } set { if (mOverflowWidth != value) { mOverflowWidth = value; ProcessText(); } } }
	public int maxLineCount { get { return mMaxLineCount; } set { if (mMaxLineCount != value) { mMaxLineCount = Mathf.Max(0, value); ProcessText(); } } }
	public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }
	public Effect effectStyle { get { return mEffectStyle; } set { mEffectStyle = value; } }
	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
	public UIFont bitmapFont { get { return mFont; } set { mFont = value; } }

	public override int width
	{
		get { return base.width; }
		set { base.width = value; if (mOverflow == Overflow.ResizeHeight) ProcessText(); }
	}

	/// <summary>The box the text is printed in: a text shorter than a fixed box takes its top part.</summary>
	public override Vector4 drawingDimensions
	{
		get
		{
			Vector4 c = localCorners;
			if (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) return c;
			float h = Mathf.Min(mPrintedHeight, mHeight);
			return new Vector4(c.x, c.w - h, c.z, c.w);
		}
	}

	/// <summary>Measures the text (colour codes left out) and resizes the widget as the overflow method asks.</summary>
	void ProcessText ()
	{
		int lineHeight = mFontSize;
		int wrapWidth = mOverflow == Overflow.ResizeFreely ? mOverflowWidth : mWidth;
		List<string> lines = NGUIText.WrapLines(NGUIText.StripSymbols(mText), wrapWidth, mFontSize);
		if (mMaxLineCount > 0 && lines.Count > mMaxLineCount) lines.RemoveRange(mMaxLineCount, lines.Count - mMaxLineCount);

		float w = 0f;
		foreach (string l in lines) w = Mathf.Max(w, NGUIText.MeasureLine(l, mFontSize));
		float h = lines.Count * lineHeight;

		if (mOverflow == Overflow.ResizeFreely) SetSize(Mathf.CeilToInt(w), Mathf.CeilToInt(h));
		else if (mOverflow == Overflow.ResizeHeight) SetSize(mWidth, Mathf.CeilToInt(h));
		// Clamped text is cut at the box; shrunk text is scaled down into it.
		else h = Mathf.Min(h, mHeight);
		mPrintedHeight = h;
		MarkAsChanged();
	}
}

/// <summary>A bitmap font; the stand-in measures text itself, so it holds nothing to draw.</summary>
public class UIFont : MonoBehaviour { }

/// <summary>Text helpers: alignment, colour-code handling and a simple text measure.</summary>
public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }

	/// <summary>The text without NGUI's inline codes: [rrggbb], [rrggbbaa], [-], [b], [i], [u], [s], [sub], [sup], [url=..] and their ends.</summary>
	internal static string StripSymbols (string text)
	{
		if (string.IsNullOrEmpty(text)) return text ?? "";
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; )
		{
			int len = SymbolLength(text, i);
			if (len > 0) { i += len; continue; }
			sb.Append(text[i]);
			++i;
		}
		return sb.ToString();
	}

	static int SymbolLength (string text, int i)
	{
		if (text[i] != '[') return 0;
		int close = text.IndexOf(']', i);
		if (close < 0) return 0;
		string inner = text.Substring(i + 1, close - i - 1);
		switch (inner)
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
			case "sub": case "/sub": case "sup": case "/sup": case "/url":
				return close - i + 1;
		}
		if (inner.StartsWith("url=")) return close - i + 1;
		if ((inner.Length == 6 || inner.Length == 8) && IsHex(inner)) return close - i + 1;
		return 0;
	}

	static bool IsHex (string s)
	{
		foreach (char c in s) if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F'))) return false;
		return true;
	}

	/// <summary>Width of one character: full width for wide (CJK) characters, half for the rest.</summary>
	static float CharWidth (char c, int fontSize)
	{
		return c < 0x1100 || (c >= 0xff61 && c <= 0xff9f) ? fontSize * 0.5f : fontSize;
	}

	internal static float MeasureLine (string line, int fontSize)
	{
		float w = 0f;
		foreach (char c in line) w += CharWidth(c, fontSize);
		return w;
	}

	/// <summary>Splits text on new lines and wraps each line at the width (0 = no wrapping).</summary>
	internal static List<string> WrapLines (string text, int width, int fontSize)
	{
		List<string> lines = new List<string>();
		foreach (string raw in (text ?? "").Replace("\r\n", "\n").Split('\n'))
		{
			if (width <= 0) { lines.Add(raw); continue; }
			StringBuilder sb = new StringBuilder();
			float w = 0f;
			foreach (char c in raw)
			{
				float cw = CharWidth(c, fontSize);
				if (w + cw > width && sb.Length > 0)
				{
					lines.Add(sb.ToString());
					sb.Length = 0;
					w = 0f;
				}
				sb.Append(c);
				w += cw;
			}
			lines.Add(sb.ToString());
		}
		return lines;
	}
}

/*
 * Draws and measures one line of text on a GDI device context, taking colour and selection spans
 * from a FormatEnumeratorBase. DrawText and the measuring methods select the owned font handle
 * into the context and restore the previous font afterwards. When the font is fixed pitch and
 * IsSimpleText agrees, positions come from plain arithmetic on the width of a space and drawing
 * goes through ExtTextOut. Otherwise each call analyses the string with ScriptStringAnalyse, reads
 * positions or size from the analysis and frees it. The runs list is scratch state shared by every
 * draw call on the instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

internal sealed class ComplexTextRenderer
{
	/// <summary>
	/// Font last assigned through RenderFont; fontHandle is derived from it.
	/// </summary>
	private Font font;

	/// <summary>
	/// GDI font handle made by ToHfont and owned by this instance; it is the object selected into
	/// the context before measuring or drawing.
	/// </summary>
	private IntPtr fontHandle;

	/// <summary>
	/// True when a narrow and a wide letter measure the same; together with IsSimpleText it
	/// switches every method to fixed-cell arithmetic.
	/// </summary>
	private bool isFixedPitch;

	/// <summary>
	/// Called only with a single space, giving the cell width for fixed-pitch layout and the base
	/// of the tab width.
	/// </summary>
	[DllImport("Gdi32.dll")]
	private static extern bool GetTextExtentPoint32W(IntPtr hdc, [MarshalAs(UnmanagedType.LPWStr)] string text, int length, out UniscribeNative.StringSize size);

	/// <summary>
	/// String overload whose dx array sets each character's advance, letting fixed-pitch drawing
	/// force every glyph into one cell.
	/// </summary>
	[DllImport("Gdi32.dll", CharSet = CharSet.Auto)]
	internal static extern short ExtTextOut(IntPtr hdc, int x, int y, UniscribeNative.TextOutOptions options, ref UniscribeNative.NativeRect rect, [MarshalAs(UnmanagedType.LPWStr)] string text, uint count, int[] dx);

	[DllImport("Gdi32.dll")]
	private static extern bool DeleteObject(IntPtr hObject);

	public Font RenderFont
	{
		get
		{
			return font;
		}
		set
		{
			font = value;
			// ToHfont creates a GDI font handle; the previous handle is deleted once the new one
			// exists.
			IntPtr newHandle = value.ToHfont();
			if (fontHandle != IntPtr.Zero)
			{
				DeleteObject(fontHandle);
			}
			fontHandle = newHandle;
			// A throwaway 1x1 bitmap supplies a Graphics to measure with; equal widths for 'i' and
			// 'w' are taken as fixed pitch.
			using (Image image = new Bitmap(1, 1))
			{
				using (Graphics graphics = Graphics.FromImage(image))
				{
					SizeF narrowSize = graphics.MeasureString("i", font);
					SizeF wideSize = graphics.MeasureString("w", font);
					isFixedPitch = narrowSize.Width == wideSize.Width;
				}
			}
		}
	}

	private IList<FormatRun> runs = new List<FormatRun>();

	/// <summary>
	/// Tab layout for the measuring paths: no explicit stops and origin 0, so tabs count from the
	/// string start; DrawRun builds its own with a shifted origin.
	/// </summary>
	private UniscribeNative.ScriptTabInfo tabInfo = new UniscribeNative.ScriptTabInfo(0, 4, 0);

	/// <summary>
	/// Assigning through the property rather than the field creates the font handle and sets
	/// isFixedPitch.
	/// </summary>
	public ComplexTextRenderer(Font font)
	{
		this.RenderFont = font;
	}

	/// <summary>
	/// Precondition: text is non-empty, since its last character is read. A trailing carriage
	/// return is left out of the check, and strings over 1000 characters count as simple without
	/// asking Uniscribe. ScriptIsComplex returns S_OK only when complex processing is needed, so
	/// any other result means simple.
	/// </summary>
	private bool IsSimpleText(string text)
	{
		int length = text.Length;
		if (text[length - 1] == '\r')
		{
			length = text.Length - 1;
		}
		if (length > 1000)
		{
			return true;
		}
		return UniscribeNative.ScriptIsComplex(text, length, UniscribeNative.ComplexFlags.Complex) != UniscribeNative.ScriptResult.Ok;
	}

	/// <summary>
	/// Splits the text into format runs, shapes and draws each with DrawRun from left to right,
	/// advances by the width each run reports, and stops once the pen passes clip.Right. The
	/// fixed-pitch simple case goes to DrawTextComplex instead. With fillToEnd, the rest of the
	/// line up to clip.Right gets the last run's back colour.
	/// </summary>
	public void DrawText(IntPtr hdc, string text, FormatEnumeratorBase formats, int x, int y, int height, Rectangle clip, bool fillToEnd)
	{
		if (text.Length == 0)
		{
			return;
		}
		IntPtr oldFont = UniscribeNative.SelectObject(hdc, fontHandle);
		try
		{
			if (isFixedPitch && IsSimpleText(text))
			{
				DrawTextComplex(hdc, text, formats, x, y, height, clip, fillToEnd);
				return;
			}
			// Tabs span eight space widths, e.g. a 7-pixel space gives 56.
			int tabWidth = GetSpaceWidth(hdc) * 8;
			BuildRuns(text, formats);
			int left = x;
			for (int i = 0; i < runs.Count; i++)
			{
				FormatRun run = runs[i];
				if (run.length <= 0)
				{
					continue;
				}
				long width;
				// x goes in as the line origin so tab stops in later runs align to the line start,
				// not the run start.
				DrawRun(hdc, clip, left, y, text.Substring(run.start, run.length), run, x, tabWidth, out width);
				left += (int)width;
				// Runs past the right clip edge would be invisible, so shaping them is skipped.
				if (left > clip.Right)
				{
					break;
				}
			}
			if (fillToEnd && left < clip.Right)
			{
				Color color = runs[runs.Count - 1].format.BackColor;
				FillBackground(hdc, clip, color, left, y, clip.Right - left, height);
			}
		}
		finally
		{
			UniscribeNative.SelectObject(hdc, oldFont);
		}
	}

	/// <summary>
	/// Measures a space in whatever font is selected in hdc, so callers select fontHandle first.
	/// </summary>
	private int GetSpaceWidth(IntPtr hdc)
	{
		UniscribeNative.StringSize size;
		GetTextExtentPoint32W(hdc, " ", 1, out size);
		return size.Width;
	}

	/// <summary>
	/// Fixed-pitch drawing: each character takes charWidth pixels, so only characters overlapping
	/// clip are formatted and drawn. With x=0, charWidth=7 and clip from 35 to 140, first is 4 and
	/// last is 21, one extra cell each side, clamped to 0 and text.Length-1, and the pen starts at
	/// 28. It uses whatever font hdc holds; DrawText selects fontHandle before calling it.
	/// </summary>
	public void DrawTextComplex(IntPtr hdc, string text, FormatEnumeratorBase formats, int x, int y, int height, Rectangle clip, bool fillToEnd)
	{
		int charWidth = GetSpaceWidth(hdc);
		if (text.Length == 0)
		{
			return;
		}
		UniscribeNative.NativeRect rect = new UniscribeNative.NativeRect(clip);
		int first = (clip.Left - x) / charWidth - 1;
		int last = (clip.Right - x) / charWidth + 1;
		if (first < 0)
		{
			first = 0;
		}
		if (last >= text.Length)
		{
			last = text.Length - 1;
		}
		int count = last - first + 1;
		int left = x + charWidth * first;
		if (count > 0)
		{
			runs.Clear();
			formats.MoveTo(first);
			// Collects spans up to the last visible character; each run reaches the next run's
			// start and the final run stops at last, e.g. starts 4 and 10 with last 21 give
			// lengths 6 and 12.
			while (formats.GetNextFormat(last))
			{
				ColorRange currentFormat = formats.CurrentFormat;
				runs.Add(new FormatRun(currentFormat.Start, currentFormat));
			}
			for (int i = 0; i < runs.Count; i++)
			{
				FormatRun run = runs[i];
				if (i >= runs.Count - 1)
				{
					run.length = last + 1 - run.start;
				}
				else
				{
					FormatRun next = runs[i + 1];
					run.length = next.start - run.start;
				}
			}
			foreach (FormatRun item in runs)
			{
				if (item.length <= 0)
				{
					continue;
				}
				ColorRange characterFormat = item.format;
				UniscribeNative.ColorRef backColor;
				UniscribeNative.ColorRef foreColor;
				// Selected text uses the system highlight colours in place of the span's own.
				if (characterFormat.Selected)
				{
					backColor = new UniscribeNative.ColorRef(SystemColors.Highlight);
					foreColor = new UniscribeNative.ColorRef(SystemColors.HighlightText);
				}
				else
				{
					backColor = new UniscribeNative.ColorRef(characterFormat.BackColor);
					foreColor = new UniscribeNative.ColorRef(characterFormat.ForeColor);
				}
				UniscribeNative.ColorRef savedBackColor = UniscribeNative.SetBkColor(hdc, backColor);
				UniscribeNative.ColorRef savedForeColor = UniscribeNative.SetTextColor(hdc, foreColor);
				UniscribeNative.BackgroundMode savedMode = UniscribeNative.BackgroundMode.Opaque;
				// Color.Transparent would become white as a COLORREF, so the background mode is
				// switched instead and restored after drawing.
				if (characterFormat.BackColor == Color.Transparent)
				{
					savedMode = UniscribeNative.SetBkMode(hdc, UniscribeNative.BackgroundMode.Transparent);
				}
				string part = text.Substring(item.start, item.length);
				// Line-break characters become spaces so each still fills one blank cell.
				part = part.Replace('\r', ' ');
				part = part.Replace('\n', ' ');
				// Keeps the painted rectangle within this run's cells: the left edge moves up to
				// the pen, the right edge is the run end or clip.Right, whichever is nearer, and
				// it collapses to empty when the left edge already lies past the run.
				if (rect.Left < left)
				{
					rect.Left = left;
				}
				int width = item.length * charWidth;
				if (rect.Left + width > clip.Right)
				{
					rect.Right = clip.Right;
				}
				else if (rect.Left > left + width)
				{
					rect.Right = rect.Left;
				}
				else
				{
					rect.Right = left + width;
				}
				// A fixed advance per character keeps glyphs on the grid even where a glyph's own
				// width differs.
				int[] dx = new int[part.Length];
				for (int i = 0; i < dx.Length; i++)
				{
					dx[i] = charWidth;
				}
				UniscribeNative.TextOutOptions options;
				// Without ETO_OPAQUE only glyphs are drawn, so a transparent unselected span keeps
				// the existing background; selected spans are always filled.
				if (characterFormat.BackColor == Color.Transparent && !characterFormat.Selected)
				{
					options = UniscribeNative.TextOutOptions.Clipped;
				}
				else
				{
					options = UniscribeNative.TextOutOptions.Opaque | UniscribeNative.TextOutOptions.Clipped;
				}
				ExtTextOut(hdc, left, y, options, ref rect, part, (uint)item.length, dx);
				UniscribeNative.SetBkColor(hdc, savedBackColor);
				UniscribeNative.SetTextColor(hdc, savedForeColor);
				if (characterFormat.BackColor == Color.Transparent)
				{
					UniscribeNative.SetBkMode(hdc, savedMode);
				}
				left += width;
			}
		}
		// The fill starts after the whole text, not after the last drawn run, e.g. 30 characters
		// at 7 pixels from x=0 start it at 210.
		left = x + text.Length * charWidth;
		if (fillToEnd)
		{
			// The fill colour is the back colour of the span covering the last character.
			formats.MoveTo(text.Length - 1);
			if (formats.GetNextFormat(text.Length))
			{
				ColorRange lastFormat = formats.CurrentFormat;
				Color color = lastFormat.BackColor;
				FillBackground(hdc, clip, color, left, y, clip.Right - left, height);
			}
		}
	}

	/// <summary>
	/// Reads spans from the enumerator's current position up to text.Length and sets each run's
	/// length to the gap before the next run's start, the last one running to the text end. Starts
	/// 0, 5 and 9 in a 12-character text give lengths 5, 4 and 3.
	/// </summary>
	private void BuildRuns(string text, FormatEnumeratorBase formats)
	{
		runs.Clear();
		while (formats.GetNextFormat(text.Length))
		{
			ColorRange currentFormat = formats.CurrentFormat;
			runs.Add(new FormatRun(currentFormat.Start, currentFormat));
		}
		for (int i = 0; i < runs.Count; i++)
		{
			FormatRun run = runs[i];
			if (i >= runs.Count - 1)
			{
				run.length = text.Length - run.start;
			}
			else
			{
				FormatRun next = runs[i + 1];
				run.length = next.start - run.start;
			}
		}
	}

	/// <summary>
	/// Paints a rectangle clipped to clip, doing nothing when the intersection is empty. ExtTextOut
	/// with ETO_OPAQUE and no text fills it with the back colour, which is set only for this call.
	/// </summary>
	private void FillBackground(IntPtr hdc, Rectangle clip, Color color, int x, int y, int width, int height)
	{
		Rectangle area = Rectangle.Intersect(clip, new Rectangle(x, y, width, height));
		UniscribeNative.NativeRect rect = new UniscribeNative.NativeRect(area);
		if (area.Width <= 0 || area.Height <= 0)
		{
			return;
		}
		UniscribeNative.ColorRef backColor = new UniscribeNative.ColorRef(color);
		UniscribeNative.ColorRef savedColor = UniscribeNative.SetBkColor(hdc, backColor);
		UniscribeNative.ExtTextOut(hdc, 0, 0, UniscribeNative.TextOutOptions.Opaque, ref rect, IntPtr.Zero, 0u, IntPtr.Zero);
		UniscribeNative.SetBkColor(hdc, savedColor);
	}

	/// <summary>
	/// Shapes and draws one run with Uniscribe and returns its advance width. The clip's left edge
	/// is raised to x so the run cannot paint left of its own start. Colours and background mode
	/// come from the run's format and are restored after the analysis is freed.
	/// </summary>
	private void DrawRun(IntPtr hdc, Rectangle clip, int x, int y, string text, FormatRun run, int origin, int tabWidth, out long width)
	{
		UniscribeNative.NativeRect rect = new UniscribeNative.NativeRect(clip);
		if (x > rect.Left)
		{
			rect.Left = x;
		}
		UniscribeNative.ColorRef foreColor = new UniscribeNative.ColorRef(run.format.ForeColor);
		UniscribeNative.ColorRef backColor = new UniscribeNative.ColorRef(run.format.BackColor);
		UniscribeNative.ColorRef savedForeColor = UniscribeNative.SetTextColor(hdc, foreColor);
		UniscribeNative.ColorRef savedBackColor = UniscribeNative.SetBkColor(hdc, backColor);
		UniscribeNative.BackgroundMode savedMode = UniscribeNative.BackgroundMode.Opaque;
		if (run.format.BackColor == Color.Transparent)
		{
			savedMode = UniscribeNative.SetBkMode(hdc, UniscribeNative.BackgroundMode.Transparent);
		}
		int selectionStart = 0;
		int selectionEnd = 0;
		// A selected run is highlighted as a whole through the range 0..length; 0..0 selects
		// nothing.
		if (run.format.Selected)
		{
			selectionStart = 0;
			selectionEnd = run.length;
		}
		// The run's offset from the line origin, reduced to one tab cell, becomes the tab origin
		// so stops follow the line, e.g. origin 10, x 75 and tabWidth 56 give 65 % 56 = 9.
		int tabOrigin = (x - origin) % tabWidth;
		UniscribeNative.ScriptTabInfo runTabInfo = new UniscribeNative.ScriptTabInfo(0, 4, tabOrigin);
		UniscribeNative.ScriptStringHandle handle;
		// The glyph buffer holds one and a half glyphs per character plus one, e.g. 10 characters
		// allow 16; charset -1 marks the text as Unicode.
		UniscribeNative.ScriptResult result = UniscribeNative.ScriptStringAnalyse(hdc, text, text.Length, text.Length * 3 / 2 + 1, -1, UniscribeNative.StringAnalyseFlags.Tab | UniscribeNative.StringAnalyseFlags.Fallback | UniscribeNative.StringAnalyseFlags.Glyphs | UniscribeNative.StringAnalyseFlags.Link, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref runTabInfo, IntPtr.Zero, out handle);
		if (result != UniscribeNative.ScriptResult.Ok)
		{
			throw new Exception("ScriptStringAnalyse error:" + result);
		}
		UniscribeNative.ScriptStringOut(handle, x, y, UniscribeNative.TextOutOptions.Clipped, ref rect, selectionStart, selectionEnd, false);
		// The SIZE belongs to the analysis, so it is copied out before ScriptStringFree releases
		// it.
		IntPtr source = UniscribeNative.ScriptString_pSize(handle);
		UniscribeNative.StringSize size = (UniscribeNative.StringSize)Marshal.PtrToStructure(source, typeof(UniscribeNative.StringSize));
		width = size.Width;
		result = UniscribeNative.ScriptStringFree(ref handle);
		if (result != UniscribeNative.ScriptResult.Ok)
		{
			throw new Exception("ScriptStringFree error:" + result);
		}
		UniscribeNative.SetBkColor(hdc, savedBackColor);
		UniscribeNative.SetTextColor(hdc, savedForeColor);
		if (run.format.BackColor == Color.Transparent)
		{
			UniscribeNative.SetBkMode(hdc, savedMode);
		}
	}

	/// <summary>
	/// Hit-tests pixel x against text and returns the nearest caret index and its pixel position;
	/// empty text gives 0 for both.
	/// </summary>
	public void GetOffsets(IntPtr hdc, string text, int x, out int charX, out int charIndex)
	{
		if (text.Length == 0)
		{
			charX = 0;
			charIndex = 0;
			return;
		}
		IntPtr oldFont = UniscribeNative.SelectObject(hdc, fontHandle);
		try
		{
			if (isFixedPitch && IsSimpleText(text))
			{
				int charWidth = GetSpaceWidth(hdc);
				// Rounds to the nearest cell boundary: with charWidth 7, x=17 has remainder 3, not
				// above 3, so index 2; x=18 has remainder 4 and gives 3.
				charIndex = x / charWidth;
				if (x % charWidth > charWidth / 2)
				{
					charIndex++;
				}
				int length;
				// Trailing CR and LF are not caret positions, so the index is capped at the length
				// without them, e.g. 3 for "abc" followed by CR LF.
				for (length = text.Length; length > 0 && (text[length - 1] == '\r' || text[length - 1] == '\n'); length--)
				{
				}
				if (charIndex > length)
				{
					charIndex = length;
				}
				charX = charIndex * charWidth;
			}
			else
			{
				UniscribeNative.ScriptStringHandle handle;
				UniscribeNative.ScriptResult result = UniscribeNative.ScriptStringAnalyse(hdc, text, text.Length, text.Length * 3 / 2 + 1, -1, UniscribeNative.StringAnalyseFlags.Tab | UniscribeNative.StringAnalyseFlags.Fallback | UniscribeNative.StringAnalyseFlags.Glyphs | UniscribeNative.StringAnalyseFlags.Link, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref tabInfo, IntPtr.Zero, out handle);
				if (result != UniscribeNative.ScriptResult.Ok)
				{
					throw new Exception("ScriptStringAnalyse error:" + result);
				}
				int trailing;
				result = UniscribeNative.ScriptStringXtoCP(handle, x, out charIndex, out trailing);
				if (result != UniscribeNative.ScriptResult.Ok)
				{
					throw new Exception("ScriptStringXtoCP error:" + result);
				}
				int cp = charIndex;
				bool isTrailing = trailing != 0;
				// A trailing-edge hit means the caret sits after the character; the index moves past
				// it while cp and the trailing flag measure that same boundary.
				if (isTrailing)
				{
					charIndex++;
				}
				// CPtoX needs an existing character, so a caret past the end is measured as the
				// trailing edge of the last one.
				if (charIndex >= text.Length)
				{
					isTrailing = true;
					cp = text.Length - 1;
				}
				result = UniscribeNative.ScriptStringCPtoX(handle, cp, isTrailing, out charX);
				if (result != UniscribeNative.ScriptResult.Ok)
				{
					throw new Exception("ScriptStringCPtoX error:" + result);
				}
				result = UniscribeNative.ScriptStringFree(ref handle);
				if (result != UniscribeNative.ScriptResult.Ok)
				{
					throw new Exception("ScriptStringFree error:" + result);
				}
			}
		}
		finally
		{
			UniscribeNative.SelectObject(hdc, oldFont);
		}
	}

	/// <summary>
	/// Returns the caret's pixel offset from the start of text before character index; an index at
	/// or past the end yields the end of the text.
	/// </summary>
	public int GetXFromCharIndex(IntPtr hdc, string text, int index)
	{
		if (text.Length == 0)
		{
			return 0;
		}
		IntPtr oldFont = UniscribeNative.SelectObject(hdc, fontHandle);
		int result;
		try
		{
			if (isFixedPitch && IsSimpleText(text))
			{
				int charWidth = GetSpaceWidth(hdc);
				int length;
				for (length = text.Length; length > 0 && (text[length - 1] == '\r' || text[length - 1] == '\n'); length--)
				{
				}
				// The cap is the last position before trailing line breaks, e.g. index 10 in "abc"
				// plus CR LF gives 3 cells.
				if (index > length)
				{
					index = length;
				}
				result = index * charWidth;
			}
			else
			{
				bool trailing = false;
				// An index at or past the end becomes the trailing edge of the last character,
				// since CPtoX needs an existing one.
				if (index >= text.Length)
				{
					index = text.Length - 1;
					trailing = true;
				}
				UniscribeNative.ScriptStringHandle handle;
				UniscribeNative.ScriptResult status = UniscribeNative.ScriptStringAnalyse(hdc, text, text.Length, text.Length * 3 / 2 + 1, -1, UniscribeNative.StringAnalyseFlags.Tab | UniscribeNative.StringAnalyseFlags.Fallback | UniscribeNative.StringAnalyseFlags.Glyphs | UniscribeNative.StringAnalyseFlags.Link, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref tabInfo, IntPtr.Zero, out handle);
				if (status != UniscribeNative.ScriptResult.Ok)
				{
					throw new Exception("ScriptStringAnalyse error:" + status);
				}
				int x;
				UniscribeNative.ScriptStringCPtoX(handle, index, trailing, out x);
				status = UniscribeNative.ScriptStringFree(ref handle);
				if (status != UniscribeNative.ScriptResult.Ok)
				{
					throw new Exception("ScriptStringFree error:" + status);
				}
				result = x;
			}
		}
		finally
		{
			UniscribeNative.SelectObject(hdc, oldFont);
		}
		return result;
	}

	/// <summary>
	/// Pixel width of the whole text; on the fixed-pitch path every character, line breaks
	/// included, counts as one cell.
	/// </summary>
	public int MeasureWidth(IntPtr hdc, string text)
	{
		if (text.Length == 0)
		{
			return 0;
		}
		IntPtr oldFont = UniscribeNative.SelectObject(hdc, fontHandle);
		int result;
		try
		{
			if (isFixedPitch && IsSimpleText(text))
			{
				int charWidth = GetSpaceWidth(hdc);
				result = charWidth * text.Length;
			}
			else
			{
				UniscribeNative.ScriptStringHandle handle;
				UniscribeNative.ScriptResult status = UniscribeNative.ScriptStringAnalyse(hdc, text, text.Length, text.Length * 3 / 2 + 1, -1, UniscribeNative.StringAnalyseFlags.Tab | UniscribeNative.StringAnalyseFlags.Fallback | UniscribeNative.StringAnalyseFlags.Glyphs | UniscribeNative.StringAnalyseFlags.Link, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref tabInfo, IntPtr.Zero, out handle);
				if (status != UniscribeNative.ScriptResult.Ok)
				{
					throw new Exception("ScriptStringAnalyse error:" + status);
				}
				IntPtr source = UniscribeNative.ScriptString_pSize(handle);
				UniscribeNative.StringSize size = (UniscribeNative.StringSize)Marshal.PtrToStructure(source, typeof(UniscribeNative.StringSize));
				int width = size.Width;
				status = UniscribeNative.ScriptStringFree(ref handle);
				if (status != UniscribeNative.ScriptResult.Ok)
				{
					throw new Exception("ScriptStringFree error:" + status);
				}
				result = width;
			}
		}
		finally
		{
			UniscribeNative.SelectObject(hdc, oldFont);
		}
		return result;
	}

	/// <summary>
	/// Height of the shaped letter A in this font, as the analysis reports it; the result depends
	/// only on font and context.
	/// </summary>
	public int GetLineHeight(IntPtr hdc)
	{
		string text = "A";
		IntPtr oldFont = UniscribeNative.SelectObject(hdc, fontHandle);
		UniscribeNative.ScriptStringHandle handle;
		UniscribeNative.ScriptResult status = UniscribeNative.ScriptStringAnalyse(hdc, text, text.Length, text.Length * 3 / 2 + 1, -1, UniscribeNative.StringAnalyseFlags.Tab | UniscribeNative.StringAnalyseFlags.Fallback | UniscribeNative.StringAnalyseFlags.Glyphs | UniscribeNative.StringAnalyseFlags.Link, 0, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, ref tabInfo, IntPtr.Zero, out handle);
		if (status != UniscribeNative.ScriptResult.Ok)
		{
			throw new Exception("ScriptStringAnalyse error:" + status);
		}
		IntPtr source = UniscribeNative.ScriptString_pSize(handle);
		UniscribeNative.StringSize size = (UniscribeNative.StringSize)Marshal.PtrToStructure(source, typeof(UniscribeNative.StringSize));
		int height = size.Height;
		status = UniscribeNative.ScriptStringFree(ref handle);
		if (status != UniscribeNative.ScriptResult.Ok)
		{
			throw new Exception("ScriptStringFree error:" + status);
		}
		UniscribeNative.SelectObject(hdc, oldFont);
		return height;
	}

	/// <summary>
	/// One format span: start and format come from the enumerator, and length is filled in later by
	/// BuildRuns or DrawTextComplex. A zero or negative length means the run is not drawn.
	/// </summary>
	internal class FormatRun
	{
		public int start;

		public int length;

		public ColorRange format;

		public FormatRun(int start, ColorRange characterFormat)
		{
			this.start = start;
			this.length = 0;
			format = characterFormat;
		}
	}
}

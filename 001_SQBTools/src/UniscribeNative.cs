/*
 * Declares the Uniscribe (usp10.dll), GDI and user32 entry points and the structs and enums they
 * marshal, for ComplexTextRenderer's shaping, measuring and drawing. The class holds only static
 * members behind a private constructor. The structs mirror native layouts field by field, so their
 * order and types must not change. ColorRef converts a managed Color into native byte order.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

internal sealed partial class UniscribeNative
{
	/// <summary>
	/// Opaque pointer to a ScriptStringAnalyse result; it passes by value to the query and output
	/// calls and is released with ScriptStringFree.
	/// </summary>
	internal struct ScriptStringHandle
	{
		public IntPtr Handle;

		public ScriptStringHandle(IntPtr ptr)
		{
			this.Handle = ptr;
		}
	}

	/// <summary>
	/// Same layout as the Win32 RECT; Right and Bottom are exclusive edges, as in Rectangle.
	/// </summary>
	internal struct NativeRect
	{
		public int Left;

		public int Top;

		public int Right;

		public int Bottom;

		internal NativeRect(Rectangle r)
			: this()
		{
			this.Left = r.Left;
			this.Top = r.Top;
			this.Right = r.Right;
			this.Bottom = r.Bottom;
		}

		internal NativeRect(int left, int top, int right, int bottom)
			: this()
		{
			this.Left = left;
			this.Top = top;
			this.Right = right;
			this.Bottom = bottom;
		}

		/// <summary>
		/// Casting truncates toward zero, e.g. 3.9 becomes 3 and -3.9 becomes -3.
		/// </summary>
		internal NativeRect(float left, float top, float right, float bottom)
			: this()
		{
			this.Left = (int)left;
			this.Top = (int)top;
			this.Right = (int)right;
			this.Bottom = (int)bottom;
		}
	}

	/// <summary>
	/// COLORREF value: red in the low byte, then green, then blue, with the top byte zero.
	/// </summary>
	internal struct ColorRef
	{
		public readonly uint Value;

		internal ColorRef(Color c)
			: this()
		{
			// Alpha is dropped and red and blue swap places: Color.Red, ARGB 0xFFFF0000, gives
			// 0x000000FF. Color.Transparent is ARGB 0x00FFFFFF and so becomes white, which is why
			// callers switch the background mode for it.
			uint rgb = (uint)(c.ToArgb() & 0xFFFFFF);
			this.Value = (rgb & 0xFFu) << 16;
			this.Value |= rgb & 0xFF00u;
			this.Value |= (rgb & 0xFF0000u) >> 16;
		}
	}

	/// <summary>
	/// Mirrors SCRIPT_TABDEF; Reserved fills the pointer slot for explicit tab stops and stays
	/// zero, matching a stop count of zero.
	/// </summary>
	internal struct ScriptTabInfo
	{
		public int TabStopCount;

		public int Scale;

		public IntPtr Reserved;

		public int TabOrigin;

		public ScriptTabInfo(int cTabStops, int iScale, int iTabOrigin)
			: this()
		{
			this.TabStopCount = cTabStops;
			this.Scale = iScale;
			Reserved = IntPtr.Zero;
			TabOrigin = iTabOrigin;
		}
	}

	/// <summary>
	/// Layout of the Win32 SIZE, filled by GetTextExtentPoint32W and read from ScriptString_pSize.
	/// </summary>
	internal struct StringSize
	{
		public int Width;

		public int Height;
	}

	internal struct ScriptItem
	{
		public ScriptAnalysis Analysis;

		public ScriptState ItemFlags;
	}

	internal struct CacheHandle
	{
		public IntPtr Handle;
	}

	internal struct DcHandle
	{
		public IntPtr Handle;
	}

	internal struct BrushHandle
	{
		public IntPtr Handle;
	}

	internal struct LongRange
	{
		public long Low;

		public long High;
	}

	/// <summary>
	/// Three 32-bit fields, passed by reference to ScriptPlace.
	/// </summary>
	internal struct ScriptVisualPlace
	{
		public int Offset;

		public uint Flags;

		public int Advance;
	}

	internal struct ScriptItemEntry
	{
		public int Index;

		public ScriptItem Item;
	}

	private UniscribeNative()
	{
	}

	/// <summary>
	/// Success comes back as ScriptResult.Ok; any other HRESULT arrives as an unnamed enum value
	/// and prints as a number in the exception messages.
	/// </summary>
	[DllImport("usp10.dll")]
	internal static extern ScriptResult ScriptStringAnalyse(IntPtr hdc, [MarshalAs(UnmanagedType.LPWStr)] string text, int length, int glyphs, int charset, StringAnalyseFlags flags, int reqWidth, IntPtr control, IntPtr state, IntPtr dx, ref ScriptTabInfo tabInfo, IntPtr inClass, out ScriptStringHandle handle);

	[DllImport("usp10.dll")]
	internal static extern IntPtr ScriptString_pSize(ScriptStringHandle handle);

	[DllImport("usp10.dll")]
	internal static extern ScriptResult ScriptStringCPtoX(ScriptStringHandle handle, int cp, bool trailing, out int x);

	[DllImport("usp10.dll")]
	internal static extern ScriptResult ScriptStringXtoCP(ScriptStringHandle handle, int x, out int cp, out int trailing);

	[DllImport("usp10.dll")]
	internal static extern ScriptResult ScriptStringFree(ref ScriptStringHandle handle);

	/// <summary>
	/// Returns S_OK when the text needs complex processing and S_FALSE otherwise, so IsSimpleText
	/// treats anything but Ok as simple.
	/// </summary>
	[DllImport("usp10.dll")]
	internal static extern ScriptResult ScriptIsComplex([MarshalAs(UnmanagedType.LPWStr)] string text, int length, ComplexFlags flags);

	/// <summary>
	/// Returns the previously selected object, which callers select back when they are done.
	/// </summary>
	[DllImport("Gdi32.dll")]
	internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);

	/// <summary>
	/// SetTextColor and SetBkColor return the previous colour so callers can restore it.
	/// </summary>
	[DllImport("Gdi32.dll")]
	internal static extern ColorRef SetTextColor(IntPtr hdc, ColorRef color);

	[DllImport("Gdi32.dll")]
	internal static extern ColorRef SetBkColor(IntPtr hdc, ColorRef color);

	[DllImport("Gdi32.dll")]
	internal static extern bool DeleteObject(IntPtr obj);

	[DllImport("usp10.dll")]
	internal static extern ScriptResult ScriptStringOut(ScriptStringHandle handle, int x, int y, TextOutOptions options, ref NativeRect clip, int minSel, int maxSel, bool disabled);

	[DllImport("usp10.dll")]
	internal static extern int ScriptItemize([In] [MarshalAs(UnmanagedType.LPWStr)] string text, int length, int maxItems, [In] ScriptControl control, [In] ScriptState state, IntPtr items, ref int itemCount);

	[DllImport("usp10.dll")]
	internal static extern int ScriptShape(IntPtr hdc, ref IntPtr cache, [In] [MarshalAs(UnmanagedType.LPWStr)] string chars, int charCount, int maxGlyphs, ref ScriptItem analysis, IntPtr glyphs, IntPtr clusters, IntPtr visualAttributes, ref int glyphCount);

	[DllImport("usp10.dll")]
	internal static extern int ScriptPlace(IntPtr hdc, ref IntPtr cache, IntPtr glyphs, int glyphCount, IntPtr visualAttributes, ref ScriptItem analysis, IntPtr advances, IntPtr offsets, ref ScriptVisualPlace place);

	[DllImport("usp10.dll")]
	internal static extern int ScriptTextOut(IntPtr hdc, ref IntPtr cache, int x, int y, TextOutOptions options, ref NativeRect clip, ref ScriptItem analysis, IntPtr reserved, int reserved2, IntPtr glyphs, int glyphCount, IntPtr advances, IntPtr justify, IntPtr offsets);

	[DllImport("usp10.dll")]
	internal static extern int ScriptXtoCP(int x, int charCount, int glyphCount, IntPtr clusters, IntPtr visualAttributes, IntPtr advances, ref ScriptItem analysis, ref int cp, ref int trailing);

	[DllImport("usp10.dll")]
	internal static extern int ScriptCPtoX(int cp, bool trailing, int charCount, int glyphCount, IntPtr clusters, IntPtr visualAttributes, IntPtr advances, ref ScriptItem analysis, ref int x);

	/// <summary>
	/// Returns the previous mode, which is restored after transparent drawing.
	/// </summary>
	[DllImport("Gdi32.dll")]
	internal static extern BackgroundMode SetBkMode(IntPtr hdc, BackgroundMode mode);

	/// <summary>
	/// The brush handle sits in a one-field struct and is marshalled as the bare handle.
	/// </summary>
	[DllImport("user32.dll")]
	internal static extern int FillRect(IntPtr hdc, ref NativeRect rect, BrushHandle brush);

	[DllImport("Gdi32.dll")]
	internal static extern BrushHandle CreateSolidBrush(ColorRef color);

	[DllImport("usp10.dll")]
	internal static extern int ScriptBreak([MarshalAs(UnmanagedType.LPWStr)] string text, int length, ref ScriptItem analysis, ScriptLogAttr[] attributes);

	[DllImport("usp10.dll")]
	internal static extern int ScriptFreeCache(ref IntPtr cache);

	/// <summary>
	/// Overload with a null text pointer and zero count; FillBackground uses it with ETO_OPAQUE
	/// just to fill the rectangle.
	/// </summary>
	[DllImport("Gdi32.dll")]
	internal static extern short ExtTextOut(IntPtr hdc, int x, int y, TextOutOptions options, ref NativeRect rect, IntPtr text, uint count, IntPtr dx);

	[DllImport("usp10.dll")]
	internal static extern int ScriptLayout(int runCount, byte[] levels, IntPtr visualToLogical, [Out] int[] logicalToVisual);
}

internal sealed partial class UniscribeNative
{
	/// <summary>
	/// ETO_OPAQUE and ETO_CLIPPED.
	/// </summary>
	[Flags]
	internal enum TextOutOptions
	{
		Opaque = 2,
		Clipped = 4
	}

	/// <summary>
	/// The HRESULT of a Uniscribe call; S_OK is success.
	/// </summary>
	internal enum ScriptResult
	{
		Ok = 0
	}

	/// <summary>
	/// TRANSPARENT and OPAQUE, as SetBkMode accepts and returns them.
	/// </summary>
	internal enum BackgroundMode
	{
		Transparent = 1,
		Opaque = 2
	}

	/// <summary>
	/// SIC_COMPLEX for ScriptIsComplex.
	/// </summary>
	[Flags]
	internal enum ComplexFlags
	{
		Complex = 1
	}

	/// <summary>
	/// SSA_TAB, SSA_FALLBACK, SSA_GLYPHS and SSA_LINK for ScriptStringAnalyse.
	/// </summary>
	[Flags]
	internal enum StringAnalyseFlags
	{
		Tab = 0x2,
		Fallback = 0x20,
		Glyphs = 0x80,
		Link = 0x1000
	}

	/// <summary>
	/// SCRIPT_ANALYSIS: the eScript/fRTL/... bit fields in one WORD, then the SCRIPT_STATE.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct ScriptAnalysis
	{
		public ushort Flags;

		public ScriptState State;
	}

	/// <summary>
	/// SCRIPT_STATE: uBidiLevel and the override flags in one WORD.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct ScriptState
	{
		public ushort Flags;
	}

	/// <summary>
	/// SCRIPT_CONTROL: uDefaultLanguage and the flags in one DWORD.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct ScriptControl
	{
		public uint Flags;
	}

	/// <summary>
	/// SCRIPT_LOGATTR: the break flags in one BYTE.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct ScriptLogAttr
	{
		public byte Flags;
	}
}

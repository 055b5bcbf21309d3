/*
 * Provides draw-engine helpers that read TraceStruct fields at fixed byte offsets, classify a
 * trace from the integer code at offset 128 and the unit fields at offsets 132 and 136, and edit
 * null-terminated byte strings in place. The unit-name helpers convert the BSTR held at offset
 * 1404 or 1408 to ANSI on first use and cache the pointer in the string's data block at offset 4,
 * so later calls reuse that buffer. Several predicates build on one another; for example,
 * IsPlainMode calls IsAveragingWithoutData, which repeats the IsAveraging test. The Alt and 2
 * variants repeat the logic of their counterparts. A keyboard hook turns selected keys into posted
 * messages for the focused control and keeps modifier bits in shared static state.
 */
using System;
using System.Runtime.InteropServices;
namespace Agilent.SA.Graph.DrawEngine{
internal unsafe partial class Module1 {
	/// <summary>
	/// Returns 1.0 for every trace, so values scaled by this factor are unchanged.
	/// </summary>
	internal static double CtlOnUnitFactor(TraceStruct* trc)
	{
		return 1.0;
	}

	internal static void CtlRemovePaint(TraceStruct* trc)
	{
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool CtlPostPaint(TraceStruct* trc)
	{
		// Treats the int at offset 12 as the handle of the owning control; when no DrawEngineCtl
		// maps to it, the paint is reported as not handled.
		DrawEngineCtl theCtl = DrawEngineCtl.CtlFromThis((IntPtr)(*(int*)((int)trc + 12)));
		if (theCtl == null)
		{
			return false;
		}
		// Starts the control's refresh timer rather than painting here, then reports success.
		theCtl.TimerRefreshStart();
		return true;
	}

	/// <summary>
	/// Processing runs only when code is non-negative, a control has focus and bit 29 of lParam is
	/// clear; any other event goes straight to the previous hook.
	/// </summary>
	internal static int KeyboardHookProc(int code, uint wParam, int lParam)
	{
		if (code >= 0 && DrawEngineCtl.s_focusCtl != null && (lParam & 536870912) == 0)
		{
			switch (wParam)
			{
				// Key code 9 becomes 131, and codes 37 to 40 add 95 to become 132 to 135, so the
				// five keys form one contiguous range.
				case 9u:
				case 37u:
				case 38u:
				case 39u:
				case 40u:
					if (wParam == 9u)
					{
						wParam = 131u;
					}
					else
					{
						wParam += 95u;
					}
					// Only with code 0 is the remapped key, OR'ed with the current modifier bits,
					// posted as s_iOnKey and the event consumed by returning 1. Other codes reach
					// the previous hook with the remapped wParam.
					if (code == 0)
					{
						PostMessageA(0, DrawEngineCtl.s_iOnKey, ((uint)DrawEngineCtl.s_keyModifier | wParam), lParam);
						return 1;
					}
					break;
				// Key code 16 maintains bit 65536 of s_keyModifier: a negative lParam (top bit
				// set) clears it, otherwise it is set. Key code 17 does the same with 131072;
				// -65537 and -131073 are the complements of those bits.
				case 16u:
					if (lParam < 0)
					{
						DrawEngineCtl.s_keyModifier &= -65537;
					}
					else
					{
						DrawEngineCtl.s_keyModifier |= 65536;
					}
					break;
				case 17u:
					if (lParam < 0)
					{
						DrawEngineCtl.s_keyModifier &= -131073;
					}
					else
					{
						DrawEngineCtl.s_keyModifier |= 131072;
					}
					break;
			}
		}
		// Events not consumed above are passed on to s_oldKeyboard when one is set; otherwise 0 is
		// returned.
		if (DrawEngineCtl.s_oldKeyboard != null)
		{
			return CallNextHookEx(DrawEngineCtl.s_oldKeyboard, code, wParam, lParam);
		}
		return 0;
	}

	/// <summary>
	/// The first int of the _bstr_t points to its data block, whose offset 0 holds the wide string
	/// and offset 4 the cached ANSI pointer. Conversion runs only while that cache is 0, so
	/// repeated calls return the same pointer; null is returned when there is no data block.
	/// </summary>
	internal static sbyte* BstrToAnsi(_bstr_t* b)
	{
		_bstr_t.Data_t* bs;
		uint tempRefParam = (uint)(*(int*)b);
		if (tempRefParam == 0)
		{
			return null;
		}
		bs = (_bstr_t.Data_t*)tempRefParam;
		if (*(int*)((int)bs + 4) == 0)
		{
			*(int*)((int)bs + 4) = (int)ConvertBstrToAnsi((char*)(*(int*)bs));
		}
		return (sbyte*)(*(int*)((int)bs + 4));
	}

	internal static sbyte ToUpperAscii(sbyte c)
	{
		if (islower(c) != 0)
		{
			return (sbyte)toupper(c);
		}
		return c;
	}

	/// <summary>
	/// Compares exactly cnt bytes case-insensitively and does not stop at a terminator; a cnt of 0
	/// or less returns true. Example: "abc" and "ABD" with cnt 2 compare a/A and b/B and return
	/// true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EqualsIgnoreCaseN(sbyte* s, sbyte* p, int cnt)
	{
		while (--cnt >= 0)
		{
			sbyte dc;
			sbyte sc;
			dc = *p;
			sc = *s;
			if ((((islower(sc) != 0) ? ((sbyte)toupper(sc)) : sc) != (((islower(dc) != 0) ? ((sbyte)toupper(dc)) : dc))))
			{
				return false;
			}
			p++;
			s++;
		}
		return true;
	}

	/// <summary>
	/// Advances while s1 has a character and both uppercased bytes match, then compares the bytes
	/// where it stopped. The strings are equal only when both reached the terminator together, so
	/// "ab" vs "AB" is true and "ab" vs "abc" is false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EqualsIgnoreCase(sbyte* s, sbyte* p)
	{
		sbyte* s1, s2;
		s1 = s;
		s2 = p;
		for (; ; )
		{
			sbyte s1c, s2c;
			s1c = *s1;
			s2c = *s2;
			if (s1c != 0)
			{
				if (s2c == 0 || (((islower(s1c) != 0) ? ((sbyte)toupper(s1c)) : s1c) != (((islower(s2c) != 0) ? ((sbyte)toupper(s2c)) : s2c))))
				{
					break;
				}
				s2++;
				s1++;
			}
			else
			{
				break;
			}
		}
		// After a mismatch the uppercased bytes differ, giving false; when both stopped at 0 they
		// compare equal, giving true.
		return (((islower(*s1) != 0) ? ((sbyte)toupper(*s1)) : *s1) == (((islower(*s2) != 0) ? ((sbyte)toupper(*s2)) : *s2))) ? true : false;
	}

	/// <summary>
	/// Moves the string and its terminator nCnt bytes to the right, then fills the opened gap with
	/// ch. The buffer must hold length + nCnt + 1 bytes. Example: "ab" with nCnt 2 moves three
	/// bytes into indexes 2 to 4, then writes ch at indexes 1 and 0.
	/// </summary>
	internal static void InsertLeadingChars(sbyte* dst, sbyte ch, int nCnt)
	{
		int iDst, iDN;
		sbyte* pb, pw;
		sbyte* dm1 = dst;
		if (*dst != 0)
		{
			while (*dm1 != 0)
			{
				dm1++;
			}
		}
		// iDst counts the characters plus the terminator. The copy runs from the end backward, so
		// overlapping bytes are read before they are overwritten.
		iDst = (int)(dm1 - dst + 1);
		pw = dst + iDst;
		pb = pw + nCnt;
		for (iDN = iDst - 1; iDN >= 0; iDN--)
		{
			pw--;
			pb--;
			*pb = *pw;
		}
		for (; nCnt > 0; --nCnt)
		{
			pb--;
			*pb = ch;
		}
	}

	/// <summary>
	/// Pads s on the left with byte 32 up to nLen characters. When s is already nLen or longer and
	/// bTrunc is set, a terminator goes at index nLen - 1. Example: length 3 with nLen 5 inserts 2
	/// bytes; length 7 with nLen 5 keeps 4 characters.
	/// </summary>
	internal static void PadLeftTo(sbyte* s, int nLen, [MarshalAs(UnmanagedType.U1)]bool bTrunc)
	{
		sbyte* se = s;
		if (*s != 0)
		{
			while (*se != 0)
			{
				se++;
			}
		}
		int iLen, n;
		iLen = (int)(se - s);
		n = nLen - iLen;
		if (n > 0)
		{
			InsertLeadingChars(s, 32, n);
		}
		else if (bTrunc)
		{
			*(s + nLen - 1) = 0;
		}
	}

	/// <summary>
	/// Works like PadLeftTo but adds the bytes at the end through AppendTrailingChars; the
	/// truncation rule is the same.
	/// </summary>
	internal static void PadRightTo(sbyte* s, int nLen, [MarshalAs(UnmanagedType.U1)]bool bTrunc)
	{
		sbyte* se = s;
		if (*s != 0)
		{
			while (*se != 0)
			{
				se++;
			}
		}
		int iLen, n;
		iLen = (int)(se - s);
		n = nLen - iLen;
		if (n > 0)
		{
			AppendTrailingChars(s, 32, n);
		}
		else if (bTrunc)
		{
			*(s + nLen - 1) = 0;
		}
	}

	/// <summary>
	/// Divides *dVal by a power of 1000 chosen from its magnitude and writes that band's one-byte
	/// code to *sMetric, leaving 0 when no scaling applies. It returns false with *dVal unchanged
	/// when the scaled magnitude is 1e12 or more. Example: 2.5e6 with dFudge 1 falls in the 1e6
	/// band and becomes 2.5.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool ScaleToMetric(double* dVal, sbyte* sMetric, double dFudge)
	{
		*sMetric = 0;
		double dMag, dScale = 1;
		// dFudge affects only the choice of band; the division uses the unscaled value. With
		// dFudge 10, a value of 150 is treated as 1500 and becomes 0.15.
		dMag = Math.Abs(*dVal) * dFudge;
		if (dMag >= 1E+12)
		{
			return false;
		}
		if (dMag >= 1E+09)
		{
			dScale = 1E+09;
			*sMetric = 71;
		}
		else if (dMag >= 1E+06)
		{
			dScale = 1E+06;
			*sMetric = 77;
		}
		else if (dMag >= 1E+03)
		{
			dScale = 1E+03;
			*sMetric = 107;
		}
		else if (dMag >= 1E+00)
		{
		}
		else if (dMag >= 1E-03)
		{
			dScale = 1E-03;
			*sMetric = 109;
		}
		else if (dMag >= 1E-06)
		{
			dScale = 1E-06;
			*sMetric = 117;
		}
		else if (dMag >= 1E-09)
		{
			dScale = 1E-09;
			*sMetric = 110;
		}
		else if (dMag >= 1E-12)
		{
			dScale = 1E-12;
			*sMetric = 112;
		}
		else if (dMag != 0.0)
		{
			// Nonzero magnitudes below 1e-12 fail. Zero falls through with scale 1 and code 0 and
			// succeeds unchanged.
			return false;
		}
		*dVal = *dVal / dScale;
		return true;
	}

	internal static sbyte* strchr(sbyte* _Str, int _Ch)
	{
		return FindChar(_Str, _Ch);
	}

	internal static sbyte* strrchr(sbyte* _Str, int _Ch)
	{
		return FindLastChar(_Str, _Ch);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsCord8To11(int cord)
	{
		switch (cord)
		{
			case 8:
			case 9:
			case 10:
			case 11:
				return true;
			default:
				return false;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsCord8Or10(int cord)
	{
		switch (cord)
		{
			case 8:
			case 10:
				return true;
			default:
				return false;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsCord2To5Or16(int cord)
	{
		switch (cord)
		{
			case 2:
			case 3:
			case 4:
			case 5:
			case 16:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Reads the float at offset 184: 0 or less gives 0, values between 0 and 1 give 1, and
	/// anything else goes through double2Short. Example: 0.5 gives 1.
	/// </summary>
	internal static short AverageCount(TraceStruct* trc)
	{
		if (*(float*)((int)trc + 184) <= 0)
		{
			return 0;
		}
		else if (*(float*)((int)trc + 184) < 1)
		{
			return 1;
		}
		else
		{
			return double2Short(*(float*)((int)trc + 184));
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsAveraging(TraceStruct* trc)
	{
		// True when the short at offset 824 is at least 1 and the float at offset 184 is positive,
		// and either below 1 or converted by double2Short to at least 1.
		return *(short*)((int)trc + 824) >= 1 && !(*(float*)((int)trc + 184) <= 0) && (*(float*)((int)trc + 184) < 1 || double2Short(*(float*)((int)trc + 184)) >= 1);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsCord12To14(int cord)
	{
		switch (cord)
		{
			case 12:
			case 13:
			case 14:
				return true;
			default:
				return false;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasDataCount(TraceStruct* trc, int iData)
	{
		return (*(int*)((int)DataTraceAt(trc, iData) + 24) > 0);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsDataPartial(TraceStruct* trc, int iData)
	{
		DataTrace* t;
		t = DataTraceAt(trc, iData);
		// Partial means 0 < count at offset 24 < tracePoints for the same data index.
		return (*(int*)((int)t + 24) > 0 && *(int*)((int)t + 24) < tracePoints(trc, iData));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsAveragingWithoutData(TraceStruct* trc)
	{
		// Adds two conditions to the IsAveraging test: DataTraceAt(trc, -1) has no positive count,
		// and the code at offset 128 is 12, 13 or 14.
		if ((*(short*)((int)trc + 824) >= 1 && !(*(float*)((int)trc + 184) <= 0) && (*(float*)((int)trc + 184) < 1 || double2Short(*(float*)((int)trc + 184)) >= 1)) && !((*(int*)((int)DataTraceAt(trc, -1) + 24) > 0)) && (*(int*)((int)trc + 128) == 12 || *(int*)((int)trc + 128) == 13 || *(int*)((int)trc + 128) == 14))
		{
			return true;
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsPlainMode(TraceStruct* trc)
	{
		// Requires the int at offset 112 to equal 1, a code at offset 128 other than 8 or 10, and
		// IsAveragingWithoutData to be false.
		return (*(int*)((int)trc + 112) == 1 && !((*(int*)((int)trc + 128) == 8 || *(int*)((int)trc + 128) == 10)) && !IsAveragingWithoutData(trc));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsExtendedMode(TraceStruct* trc)
	{
		return false;
	}

	/// <summary>
	/// Selects the object saved at offset 72 back into the handle at offset 56, then zeroes the
	/// saved value, so a second call does nothing.
	/// </summary>
	internal static void AnnotEnd(TraceStruct* trc)
	{
		IntPtr oldFont;
		oldFont = (IntPtr)(*(int*)((int)trc + 72));
		if (oldFont != (IntPtr)(0))
		{
			SelectObject(*(int*)((int)trc + 56), oldFont);
			*(int*)((int)trc + 72) = 0;
		}
	}

	internal static int markerLines(TraceStruct* trc)
	{
		return markerLinesTrace(trc);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool emptyGrid(TraceStruct* trc)
	{
		// Non-empty only when offset 296 < offset 308 and offset 336 < offset 324; equal values
		// count as empty.
		if (*(int*)((int)trc + 296) < *(int*)((int)trc + 308) && *(int*)((int)trc + 336) < *(int*)((int)trc + 324))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Copies at most 11 characters of the cached x-unit string into dst, which must hold 12 bytes.
	/// A missing BSTR or a null conversion result leaves dst empty.
	/// </summary>
	internal static void xUnitName(TraceStruct* trc, sbyte* dst)
	{
		_bstr_t.Data_t* bs;
		sbyte* src;
		uint tempRefParam = (uint)(*(int*)((int)trc + 1404));
		if (tempRefParam == 0)
		{
			*dst = 0;
			return;
		}
		bs = (_bstr_t.Data_t*)tempRefParam;
		if (*(int*)((int)bs + 4) == 0)
		{
			*(int*)((int)bs + 4) = (int)ConvertBstrToAnsi((char*)(*(int*)bs));
		}
		src = (sbyte*)(*(int*)((int)bs + 4));
		if (src == null)
		{
			*dst = 0;
			return;
		}
		strncpy(dst, src, 12);
		// strncpy writes no terminator when the source has 12 or more bytes, so element 11 is set
		// to 0 here.
		dst[12 - 1] = 0;
	}

	/// <summary>
	/// Same as xUnitName but reads the BSTR at offset 1408.
	/// </summary>
	internal static void yUnitName(TraceStruct* trc, sbyte* dst)
	{
		_bstr_t.Data_t* bs;
		sbyte* src;
		uint tempRefParam = (uint)(*(int*)((int)trc + 1408));
		if (tempRefParam == 0)
		{
			*dst = 0;
			return;
		}
		bs = (_bstr_t.Data_t*)tempRefParam;
		if (*(int*)((int)bs + 4) == 0)
		{
			*(int*)((int)bs + 4) = (int)ConvertBstrToAnsi((char*)(*(int*)bs));
		}
		src = (sbyte*)(*(int*)((int)bs + 4));
		if (src == null)
		{
			*dst = 0;
			return;
		}
		strncpy(dst, src, 12);
		dst[12 - 1] = 0;
	}

	internal static sbyte ToUpperAscii2(sbyte c)
	{
		if (islower(c) != 0)
		{
			return (sbyte)toupper(c);
		}
		return c;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EqualsIgnoreCase2(sbyte* s, sbyte* p)
	{
		sbyte* s1, s2;
		s1 = s;
		s2 = p;
		for (; ; )
		{
			sbyte s1c, s2c;
			s1c = *s1;
			s2c = *s2;
			if (s1c != 0)
			{
				if (s2c == 0 || (((islower(s1c) != 0) ? ((sbyte)toupper(s1c)) : s1c) != (((islower(s2c) != 0) ? ((sbyte)toupper(s2c)) : s2c))))
				{
					break;
				}
				s2++;
				s1++;
			}
			else
			{
				break;
			}
		}
		return (((islower(*s1) != 0) ? ((sbyte)toupper(*s1)) : *s1) == (((islower(*s2) != 0) ? ((sbyte)toupper(*s2)) : *s2))) ? true : false;
	}

	/// <summary>
	/// Returns the cached pointer itself, so callers share the buffer held in the BSTR data block.
	/// </summary>
	internal static sbyte* XUnitString(TraceStruct* trc)
	{
		_bstr_t.Data_t* bs;
		uint tempRefParam = (uint)(*(int*)((int)trc + 1404));
		if (tempRefParam == 0)
		{
			return null;
		}
		bs = (_bstr_t.Data_t*)tempRefParam;
		if (*(int*)((int)bs + 4) == 0)
		{
			*(int*)((int)bs + 4) = (int)ConvertBstrToAnsi((char*)(*(int*)bs));
		}
		return (sbyte*)(*(int*)((int)bs + 4));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isCodeDomain(TraceStruct* trc)
	{
		_bstr_t.Data_t* bs;
		sbyte* src;
		uint tempRefParam = (uint)(*(int*)((int)trc + 1404));
		if (tempRefParam == 0)
		{
			src = null;
		}
		else
		{
			bs = (_bstr_t.Data_t*)tempRefParam;
			if (*(int*)((int)bs + 4) == 0)
			{
				*(int*)((int)bs + 4) = (int)ConvertBstrToAnsi((char*)(*(int*)bs));
			}
			src = (sbyte*)(*(int*)((int)bs + 4));
		}
		// Passes null to IsCodeDomainUnit when offset 1404 holds no string.
		return IsCodeDomainUnit(src);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasXUnits(TraceStruct* trc)
	{
		return (freqUnits(trc) || AltUnits(trc));
	}

	/// <summary>
	/// Checks run in this order: kind 3 at offset 136 without isVolt gives 2; a unitless trace
	/// gives 0; codes 6, 7, 14 and 15 at offset 128 give 0; otherwise the kind at offset 136 is
	/// returned.
	/// </summary>
	internal static int YUnitKind(TraceStruct* trc)
	{
		if ((*(int*)((int)trc + 136) == 3 && !isVolt(trc)))
		{
			return 2;
		}
		else if (isUnitless(trc))
		{
			return 0;
		}
		else
		{
			switch (*(int*)((int)trc + 128))
			{
				case 6:
				case 7:
				case 14:
				case 15:
					return 0;
				default:
					return *(int*)((int)trc + 136);
			}
		}
	}

	/// <summary>
	/// The first test that passes decides: a nonzero byte at offset 188 gives 4, isRmsUnitless
	/// gives 1, and a nonzero unit at offset 132 is returned as is. A zero unit gives 3 with
	/// HasXUnits and 1 without.
	/// </summary>
	internal static int YUnitScale(TraceStruct* trc)
	{
		if (*(byte*)((int)trc + 188) != 0)
		{
			return 4;
		}
		else if (isRmsUnitless(trc))
		{
			return 1;
		}
		else
		{
			int unit;
			unit = *(int*)((int)trc + 132);
			if (unit != 0)
			{
				return unit;
			}
			else if (!HasXUnits(trc))
			{
				return 1;
			}
			else
			{
				return 3;
			}
		}
	}

	/// <summary>
	/// Returns 1000 only when the byte at offset 188 is 0, the trace is not RMS unitless, the unit
	/// at offset 132 is 5, the code is 4, 5, 9 or 16, and isYDBm is false. Every other case gives
	/// 1.
	/// </summary>
	internal static double chooseYScalar(TraceStruct* trc)
	{
		if (*(byte*)((int)trc + 188) == 0 && !isRmsUnitless(trc))
		{
			int unit;
			unit = *(int*)((int)trc + 132);
			if (unit == 0)
			{
				HasXUnits(trc);
			}
			else if (unit == 5)
			{
				switch (*(int*)((int)trc + 128))
				{
					case 4:
					case 5:
					case 9:
					case 16:
						if (!isYDBm(trc))
						{
							return 1000;
						}
						break;
				}
			}
		}
		return 1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isYDB(TraceStruct* trc)
	{
		switch (*(int*)((int)trc + 128))
		{
			case 4:
			case 5:
			case 9:
			case 16:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Code 5 needs isVolt plus frequency or alternate x units. Code 16 depends on the kind at
	/// offset 136: kind 0 also requires HasXUnits and unit 0 at offset 132, while kind 3 needs only
	/// isVolt.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isYDBm(TraceStruct* trc)
	{
		switch (*(int*)((int)trc + 128))
		{
			case 5:
				return (isVolt(trc) && (freqUnits(trc) || AltUnits(trc)));
			case 16:
				switch (*(int*)((int)trc + 136))
				{
					case 0:
						return (isVolt(trc) && HasXUnits(trc) && *(int*)((int)trc + 132) == 0);
					case 3:
						return isVolt(trc);
					default:
						return false;
				}
			default:
				return false;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isYPhase(TraceStruct* trc)
	{
		switch (*(int*)((int)trc + 128))
		{
			case 6:
			case 7:
			case 14:
			case 15:
				return true;
			default:
				return false;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isPascal(TraceStruct* trc)
	{
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isOrbit(TraceStruct* trc)
	{
		return false;
	}

	internal static double toXUnit(TraceStruct* trc, double val)
	{
		return val;
	}

	internal static void chooseXunitLabel(TraceStruct* trc, sbyte* xUnit)
	{
		_bstr_t.Data_t* bs;
		sbyte* src;
		uint tempRefParam = (uint)(*(int*)((int)trc + 1404));
		if (tempRefParam == 0)
		{
			*xUnit = 0;
			return;
		}
		bs = (_bstr_t.Data_t*)tempRefParam;
		if (*(int*)((int)bs + 4) == 0)
		{
			*(int*)((int)bs + 4) = (int)ConvertBstrToAnsi((char*)(*(int*)bs));
		}
		src = (sbyte*)(*(int*)((int)bs + 4));
		if (src == null)
		{
			*xUnit = 0;
			return;
		}
		strncpy(xUnit, src, 12);
		xUnit[12 - 1] = 0;
	}

	internal static double LineLevel1(TraceStruct* trc)
	{
		double dLineLvl;
		dLineLvl = *(double*)((int)trc + 512);
		return dLineLvl;
	}

	internal static double LineLevel2(TraceStruct* trc)
	{
		double dLineLvl;
		dLineLvl = *(double*)((int)trc + 520);
		return dLineLvl;
	}

	internal static void chanResultName(TraceStruct* trc, sbyte* p)
	{
		*p = 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool plotAnyAnnotation(TraceStruct* trc)
	{
		// The flag bytes at offsets 697 and 698 are tested first, so anyTracesData runs only when
		// one of them is nonzero.
		return ((*(byte*)((int)trc + 697) != 0 || *(byte*)((int)trc + 698) != 0) && anyTracesData(trc));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsCord8To11Alt(int cord)
	{
		switch (cord)
		{
			case 8:
			case 9:
			case 10:
			case 11:
				return true;
			default:
				return false;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsCord8Or10Alt(int cord)
	{
		switch (cord)
		{
			case 8:
			case 10:
				return true;
			default:
				return false;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsCord2To5Or16Alt(int cord)
	{
		switch (cord)
		{
			case 2:
			case 3:
			case 4:
			case 5:
			case 16:
				return true;
			default:
				return false;
		}
	}

	internal static short AverageCountAlt(TraceStruct* trc)
	{
		if (*(float*)((int)trc + 184) <= 0)
		{
			return 0;
		}
		else if (*(float*)((int)trc + 184) < 1)
		{
			return 1;
		}
		else
		{
			return double2Short(*(float*)((int)trc + 184));
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsAveragingAlt(TraceStruct* trc)
	{
		return *(short*)((int)trc + 824) >= 1 && !(*(float*)((int)trc + 184) <= 0) && (*(float*)((int)trc + 184) < 1 || double2Short(*(float*)((int)trc + 184)) >= 1);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsCord12To14Alt(int cord)
	{
		switch (cord)
		{
			case 12:
			case 13:
			case 14:
				return true;
			default:
				return false;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasDataCountAlt(TraceStruct* trc, int iData)
	{
		return (*(int*)((int)DataTraceAt(trc, iData) + 24) > 0);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsAveragingWithoutDataAlt(TraceStruct* trc)
	{
		return (*(short*)((int)trc + 824) >= 1 && !(*(float*)((int)trc + 184) <= 0) && (*(float*)((int)trc + 184) < 1 || double2Short(*(float*)((int)trc + 184)) >= 1) && !((*(int*)((int)DataTraceAt(trc, -1) + 24) > 0)) && (*(int*)((int)trc + 128) == 12 || *(int*)((int)trc + 128) == 13 || *(int*)((int)trc + 128) == 14));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsPlainModeAlt(TraceStruct* trc)
	{
		return (*(int*)((int)trc + 112) == 1 && !((*(int*)((int)trc + 128) == 8 || *(int*)((int)trc + 128) == 10)) && !IsAveragingWithoutDataAlt(trc));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsCord12Or13(TraceStruct* trc)
	{
		return (*(int*)((int)trc + 128) == 12 || *(int*)((int)trc + 128) == 13);
	}

	/// <summary>
	/// Clamps the short at offset 824 to at least 1, so 0 or negative counts return 1.
	/// </summary>
	internal static int AverageCountAtLeastOne(TraceStruct* trc)
	{
		short x;
		x = *(short*)((int)trc + 824);
		if (x < 1)
		{
			return 1;
		}
		return x;
	}

	/// <summary>
	/// Returns log10 clamped to [-300, 300]. Inputs at or below 1e-38, including zero and
	/// negatives, give -300 without calling Math.Log10. Example: 1e-20 gives -20, and NaN passes
	/// through as NaN.
	/// </summary>
	internal static double myLog10(double x)
	{
		if (x <= 1e-38)
		{
			x = -300;
		}
		else
		{
			x = Math.Log10(x);
			if (x > 300)
			{
				x = 300;
			}
		}
		if (x < -300)
		{
			x = -300;
		}
		return x;
	}
}
}

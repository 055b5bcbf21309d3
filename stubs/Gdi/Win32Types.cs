// Stand-in for the Win32/COM types of the graph control's native code (windef.h, wingdi.h, oaidl.h,
// comutil.h): opaque handle types and the records the code reads. Pointers inside these records are
// 4-byte slots, as in the 32-bit original; the low arena (LowMemory.cs) keeps addresses below 2 GiB.
using System.Runtime.InteropServices;

namespace Agilent.SA.Graph.DrawEngine
{
	/// <summary>Device context handle: a small integer from the GDI handle table.</summary>
	internal struct HDC__ { }
	internal struct HRGN__ { }
	internal struct HFONT__ { }
	internal struct HPEN__ { }
	internal struct HBRUSH__ { }
	internal struct HHOOK__ { }

	/// <summary>Win32 POINT.</summary>
	internal struct tagPOINT { internal int x; internal int y; }

	/// <summary>Win32 TEXTMETRICA (the fields the code reads first).</summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct tagTEXTMETRICA
	{
		internal int tmHeight, tmAscent, tmDescent, tmInternalLeading, tmExternalLeading, tmAveCharWidth, tmMaxCharWidth,
			tmWeight, tmOverhang, tmDigitizedAspectX, tmDigitizedAspectY;
		internal byte tmFirstChar, tmLastChar, tmDefaultChar, tmBreakChar, tmItalic, tmUnderlined, tmStruckOut, tmPitchAndFamily, tmCharSet;
	}

	/// <summary>OLE VARIANT: vt at 0, value at 8.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 16)]
	internal unsafe struct tagVARIANT
	{
		[FieldOffset(0)] internal ushort vt;
		[FieldOffset(8)] internal int lVal;
		[FieldOffset(8)] internal double dblVal;
		[FieldOffset(8)] internal uint parray;
	}

	[StructLayout(LayoutKind.Explicit, Size = 16)]
	internal struct _variant_t { [FieldOffset(0)] internal tagVARIANT v; }

	/// <summary>BITMAPV4HEADER (108 bytes) followed by the palette.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 108)]
	internal struct BITMAPV4INFO
	{
		[FieldOffset(0)] internal int bV4Size;
		[FieldOffset(4)] internal int bV4Width;
		[FieldOffset(8)] internal int bV4Height;
		[FieldOffset(12)] internal short bV4Planes;
		[FieldOffset(14)] internal short bV4BitCount;
	}

	/// <summary>comutil.h _bstr_t: one 4-byte slot holding a Data_t*.</summary>
	[StructLayout(LayoutKind.Explicit, Size = 4)]
	internal unsafe struct _bstr_t
	{
		[FieldOffset(0)] internal uint m_Data;

		/// <summary>The shared string record: BSTR at 0, narrow copy at 4, reference count at 8.</summary>
		[StructLayout(LayoutKind.Explicit, Size = 12)]
		internal struct Data_t
		{
			[FieldOffset(0)] internal int m_wstring;
			[FieldOffset(4)] internal uint m_strSlot;
			[FieldOffset(8)] internal int RefCount;

			internal char* bstr
			{
				get { return (char*)(uint)m_wstring; }
				set { m_wstring = (int)value; }
			}

			internal sbyte* m_str
			{
				get { return (sbyte*)m_strSlot; }
				set { m_strSlot = (uint)value; }
			}
		}
	}
}

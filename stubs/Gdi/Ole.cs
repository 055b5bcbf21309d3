// Stand-in for the Win32 kernel and OLE Automation calls of the graph control's native code:
// BSTR allocation (4-byte length, UTF-16 text, terminator, in the low arena), VARIANT and SAFEARRAY
// helpers (a VARIANT's array slot points at a block: element count, then the elements), mutex
// handles, thread id, interlocked counters and _com_issue_error.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Agilent.SA.Graph.DrawEngine
{
	internal unsafe partial class Module1
	{
		internal static char* SysAllocStringLen(char* s, uint len)
		{
			byte* block = (byte*)malloc(4 + len * 2 + 2);
			if (block == null) return null;
			*(uint*)block = len * 2;
			char* str = (char*)(block + 4);
			for (uint i = 0; i < len; i++) str[i] = s == null ? '\0' : s[i];
			str[len] = '\0';
			return str;
		}

		internal static char* SysAllocString(char* s)
		{
			if (s == null) return null;
			uint n = 0;
			while (s[n] != 0) n++;
			return SysAllocStringLen(s, n);
		}

		internal static char* SysAllocStringByteLen(sbyte* s, uint len)
		{
			byte* block = (byte*)malloc(4 + len + 2);
			if (block == null) return null;
			*(uint*)block = len;
			byte* str = block + 4;
			for (uint i = 0; i < len; i++) str[i] = s == null ? (byte)0 : (byte)s[i];
			str[len] = 0; str[len + 1] = 0;
			return (char*)str;
		}

		internal static uint SysStringByteLen(char* s) { return s == null ? 0 : *(uint*)((byte*)s - 4); }
		internal static uint SysStringLen(char* s) { return SysStringByteLen(s) / 2; }
		internal static uint SysStringLen(int s) { return SysStringLen((char*)(uint)s); }
		internal static void SysFreeString(char* s) { if (s != null) free((byte*)s - 4); }

		/// <summary>A managed string as a BSTR.</summary>
		internal static char* BstrFromString(string s)
		{
			if (s == null) return null;
			fixed (char* p = s) return SysAllocStringLen(p, (uint)s.Length);
		}

		internal static void VariantInit(tagVARIANT* v) { v->vt = 0; v->dblVal = 0; }
		/// <summary>
		/// Only resets vt and the value in this stub; OLE's VariantClear also frees a held BSTR or
		/// array and releases an interface.
		/// </summary>
		internal static int VariantClear(tagVARIANT* v) { v->vt = 0; v->dblVal = 0; return 0; }
		/// <summary>
		/// A bitwise copy here; OLE's VariantCopy duplicates a BSTR or array and adds a reference
		/// to an interface.
		/// </summary>
		internal static int VariantCopy(tagVARIANT* dst, tagVARIANT* src) { *dst = *src; return 0; }

		/// <summary>Converts between the numeric VARIANT types (2 short, 3 int, 4 float, 5 double).</summary>
		internal static int VariantChangeType(tagVARIANT* dst, tagVARIANT* src, ushort flags, ushort vt)
		{
			double value;
			// Only the four numeric types convert here, and the casts below truncate and do not
			// check range; OLE rounds and reports overflow.
			switch (src->vt)
			{
				case 2: value = *(short*)((byte*)src + 8); break;
				case 3: value = src->lVal; break;
				case 4: value = *(float*)((byte*)src + 8); break;
				case 5: value = src->dblVal; break;
				default: return unchecked((int)0x80020005); // DISP_E_TYPEMISMATCH
			}
			tagVARIANT r = default(tagVARIANT);
			r.vt = vt;
			switch (vt)
			{
				case 2: *(short*)((byte*)&r + 8) = (short)value; break;
				case 3: r.lVal = (int)value; break;
				case 4: *(float*)((byte*)&r + 8) = (float)value; break;
				case 5: r.dblVal = value; break;
				default: return unchecked((int)0x80020005);
			}
			*dst = r;
			return 0;
		}

		internal static void _com_issue_error(int hr) { throw new COMException("COM error", hr); }

		/// <summary>Elements of the array held by a VARIANT (count first, elements from offset 8).</summary>
		internal static void* MyArrayLockPtr(tagVARIANT* v) { return v->parray == 0 ? null : (void*)(v->parray + 8); }
		internal static int MyArraySize(tagVARIANT* v) { return v->parray == 0 ? 0 : *(int*)v->parray; }
		internal static void MyArrayUnlock(tagVARIANT* v) { }

		/// <summary>Copies count elements of type vtSrc into dst as vtDst (numbers only).</summary>
		internal static void MyArrayCopy(void* dst, short vtDst, uint src, int vtSrc, int count, int unused)
		{
			MyArrayCopy(dst, vtDst, (void*)src, (short)vtSrc, count, unused);
		}

		internal static void MyArrayCopy(void* dst, short vtDst, void* src, short vtSrc, int count, int unused)
		{
			for (int i = 0; i < count; i++)
			{
				double v;
				switch (vtSrc)
				{
					case 2: v = ((short*)src)[i]; break;
					case 4: v = ((float*)src)[i]; break;
					case 5: v = ((double*)src)[i]; break;
					default: v = ((int*)src)[i]; break;
				}
				switch (vtDst)
				{
					case 2: ((short*)dst)[i] = (short)v; break;
					case 4: ((float*)dst)[i] = (float)v; break;
					case 5: ((double*)dst)[i] = v; break;
					default: ((int*)dst)[i] = (int)v; break;
				}
			}
		}

		private static readonly System.Collections.Generic.Dictionary<int, Mutex> s_mutexes = new System.Collections.Generic.Dictionary<int, Mutex>();

		internal static int CloseHandle(int h)
		{
			object o = GdiGet(h);
			Mutex m = o as Mutex;
			if (m != null) { m.Dispose(); DeleteHandle(h); return 1; }
			return 0;
		}

		private static void DeleteHandle(int h)
		{
			lock (s_gdiObjects) { int i = h - 16; if (i >= 0 && i < s_gdiObjects.Count) s_gdiObjects[i] = null; }
		}

		internal static int CreateMutexHandle() { return GdiAlloc(new Mutex()); }

		internal static uint WaitForSingleObject(void* h, uint ms)
		{
			Mutex m = GdiGet((int)h) as Mutex;
			// Reports success even after a timed-out wait or for an unknown handle, unlike Win32,
			// which returns WAIT_TIMEOUT or WAIT_FAILED.
			if (m != null) m.WaitOne(ms == 0xffffffffu ? Timeout.Infinite : (int)ms);
			return 0;
		}

		internal static int ReleaseMutex(void* h)
		{
			Mutex m = GdiGet((int)h) as Mutex;
			if (m == null) return 0;
			m.ReleaseMutex();
			return 1;
		}

		internal static uint GetCurrentThreadId() { return (uint)Thread.CurrentThread.ManagedThreadId; }
		internal static int InterlockedIncrement(int* p) { return Interlocked.Increment(ref *p); }
		internal static int InterlockedDecrement(int* p) { return Interlocked.Decrement(ref *p); }
	}
}

/*
 * Keeps the native trace records that the graph control paints from. TraceInit sets defaults and
 * allocates one data trace. DataTraceAlloc and DataTraceStore manage the unmanaged value buffers,
 * and convertTrace turns the raw values into plotted points in the chosen Y coordinate. The query
 * and conversion helpers map between point indices, axis values and pixels using scale factors
 * stored in the trace record, and yFullScale and roundLinearYScale derive the Y limits from the
 * converted points. Pen, fill and text helpers draw into the device context in ps.hdc, while the
 * Ctl helpers reach the owning DrawEngineCtl through trc->cntl and return zero or defaults when no
 * control or scan source is attached.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Agilent.SA.Graph.DrawEngine
{
	/// <summary>
	/// The draw engine's functions that the module's callers use and that are not in the other
	/// Module1 slices: trace set-up, data storage and conversion, the paint pipeline
	/// (TraceRefreshRaw), pens and text, markers and their peak search, conversions between
	/// pixels, points and axis values, and the scan callbacks to the control.
	/// </summary>
	internal unsafe partial class Module1
	{
		// Phase-unwrap state (vf, vg, vh / vi, vj, vk) and the saved background mode (vv).
		internal static int vf, vi, vv;
		internal static double vg, vh, vj, vk;
		internal static bool s_bPlotting;
		internal static bool debugFlag;

		// Pen types of getPenColor/getPenWidth.
		private const int PenGrid = 0, PenBorder = 1, PenMarker = 2, PenAnnX = 3, PenAnnY = 4, PenBack = 5, PenCtlBack = 6,
			PenFore = 7, PenAvg = 8, PenData = 9, PenMarkerLine = 0x10;

		#region --- set-up and memory ---
		/// <summary>Default state of a new trace record (already zero-filled).</summary>
		internal static void TraceInit(TraceStruct* trc)
		{
			// The record arrives zero-filled, so only non-zero defaults are set here; mouse and
			// key input start enabled and each trace gets its own mutex handle.
			trc->isMouseEnable = 1;
			trc->isKeyEnable = 1;
			trc->hMutex = CreateMutexHandle();
			trc->fontScale = 1.0;
			trc->bVisible = 1;
			trc->xLineType = (int)GridDrawType.Line;
			trc->yLineType = (int)GridDrawType.Line;
			trc->xTicks = 10;
			trc->yTicks = 10;
			trc->maxXDecades = 10;
			// Line widths are kept in tenths of a pixel, so 10 means one pixel: getPenWidth turns
			// it into (10 + 5) / 10 = 1.
			trc->gridLineWidth = 10;
			trc->boxLineWidth = 10;
			trc->mkrLineWidth = 10;
			trc->AvgLineWidth = 10;
			trc->xStyle = (int)XAxisType.Auto;
			trc->yStyle = (int)YAxisType.Auto;
			// yMin and yMax are also the fallback range yFullScale uses when no trace has a finite
			// value, so an empty graph spans 0 to 1.
			trc->yMax = 1.0;
			trc->yMin = 0.0;
			trc->m_Xann.m_visible = 1;
			trc->m_Yann.m_visible = 1;
			trc->isAnnotVisible = 1;
			trc->shapeSize = 8;
			trc->projectorXIndex = 0;
			trc->currentTextType = -1;
			trc->Perim.unit = (int)PerimeterUnit.Pixel;
			trc->m_Ximage.m_perim.unit = (int)PerimeterUnit.LineColumn;
			// One data trace is allocated so index 0 exists before any data arrives. mapColorCount
			// is still 0 here, so newColors sets it to 64 when it builds the palette.
			DataTraceAlloc(trc, 1);
			plotColorDataInit(trc);
		}

		/// <summary>Resizes the DataTrace array to n entries (n = 0 frees it); kept entries keep their data.</summary>
		internal static void DataTraceAlloc(TraceStruct* trc, int n)
		{
			// Asking for the current count returns at once and leaves every buffer as it is.
			int old = trc->m_dataTraceCount;
			if (n == old)
				return;
			// The array pointer is held in an int field and cast through uint, the same way every
			// buffer pointer in the record is stored.
			DataTrace* oldArr = (DataTrace*)(uint)trc->m_dataTraces;
			DataTrace* arr = null;
			if (n > 0)
			{
				// Kept entries are copied by value, so their buffer pointers move into the new
				// array unchanged. New entries get a unit x step (x = xFirst + i) and take part in
				// the Y auto range.
				arr = (DataTrace*)malloc((uint)(n * sizeof(DataTrace)));
				for (int i = 0; i < n; i++)
				{
					if (i < old)
						arr[i] = oldArr[i];
					else
					{
						arr[i].m_xDelta = 1.0;
						arr[i].m_plotThisTraceInSweepAutoRange = 1;
					}
				}
			}
			// Entries past the new count are dropped, so their buffers are freed before the old
			// array goes. Shrinking from 3 to 1, for example, clears entries 1 and 2.
			for (int i = n; i < old; i++)
				DataTraceClear(oldArr + i);
			if (oldArr != null)
				free(oldArr);
			trc->m_dataTraces = (int)arr;
			trc->m_dataTraceCount = n;
			// setBlockTrc runs only after the new pointer and count are in the record, so it sees
			// the resized array.
			setBlockTrc(trc, *(int*)((byte*)trc + 804));
			// Markers that pointed at a removed data trace fall back to trace 0, which keeps each
			// marker's iTrace inside the new array.
			for (int i = 0; i < trc->numMarkers; i++)
				if (trc->mkr[i].iTrace >= n)
					trc->mkr[i].iTrace = 0;
		}

		/// <summary>Frees a data trace's buffers and sets it to no points.</summary>
		internal static void DataTraceClear(DataTrace* d)
		{
			// All three buffers are released and every count is zeroed. tracePoints then reports
			// 0, and the next DataTraceStore reallocates, because nAlloc 0 differs from any
			// positive total.
			free((void*)(uint)d->pData);
			free((void*)(uint)d->pPoints);
			free((void*)(uint)d->pX);
			d->pData = 0;
			d->pPoints = 0;
			d->pX = 0;
			d->nAlloc = 0;
			d->NumberOfPoints = 0;
			d->DataPoints = 0;
			d->iBinStart = 0;
			d->iBinCount = 0;
			d->isComplex = 0;
			d->isX = 0;
		}

		/// <summary>
		/// Stores nCnt points from nOffset: the data buffer (+36) holds the Y (or real) block, then the
		/// imaginary block; X values go to their own buffer; the points (+44) are converted next paint.
		/// </summary>
		internal static void DataTraceStore(TraceStruct* trc, DataTrace* d, double* x, double* re, double* im, int nCnt, int nOffset)
		{
			// A negative offset is treated as 0, which makes the call replace the whole trace.
			if (nOffset < 0)
				nOffset = 0;
			bool complex = im != null;
			bool hasX = x != null;
			// With offset 0 the trace becomes exactly nCnt points. Otherwise it grows to cover
			// offset + count but never shrinks: 100 points stored, then 20 at offset 90, gives
			// total = max(100, 110) = 110.
			int total = nOffset == 0 ? nCnt : Math.Max(d->NumberOfPoints, nOffset + nCnt);
			// Buffers are rebuilt only when the size changes or imaginary or X values appear or
			// vanish; otherwise the new values are written over the old buffers in place.
			if (total != d->nAlloc || (d->isComplex != 0) != complex || (d->isX != 0) != hasX)
			{
				double* oldData = (double*)(uint)d->pData;
				double* oldX = (double*)(uint)d->pX;
				int oldN = d->NumberOfPoints;
				bool oldComplex = d->isComplex != 0;
				// The data buffer holds 3 * total doubles (at least one entry). The real block
				// starts at 0 and the imaginary block starts at total.
				double* data = (double*)malloc((uint)(Math.Max(1, total) * 3 * sizeof(double)));
				double* xs = hasX ? (double*)malloc((uint)(Math.Max(1, total) * sizeof(double))) : null;
				// Old values up to min(oldN, total) are carried over. The imaginary block starts
				// at the point count, so its entries move: with oldN 100 and total 110, the old
				// imaginary value at oldData[105] goes to data[115].
				for (int i = 0; i < Math.Min(oldN, total) && oldData != null; i++)
				{
					data[i] = oldData[i];
					if (complex && oldComplex)
						data[total + i] = oldData[oldN + i];
					if (xs != null && oldX != null)
						xs[i] = oldX[i];
				}
				free(oldData);
				free(oldX);
				free((void*)(uint)d->pPoints);
				d->pData = (int)data;
				d->pX = (int)xs;
				// The point buffer is reallocated to match, one point per stored value.
				d->pPoints = (int)malloc((uint)(Math.Max(1, total) * sizeof(point)));
				d->nAlloc = total;
			}
			double* buf = (double*)(uint)d->pData;
			double* xbuf = (double*)(uint)d->pX;
			// New values go to nOffset onward; the imaginary part of value i is written at total +
			// nOffset + i.
			for (int i = 0; i < nCnt; i++)
			{
				buf[nOffset + i] = re[i];
				if (complex)
					buf[total + nOffset + i] = im[i];
				if (hasX)
					xbuf[nOffset + i] = x[i];
			}
			d->isComplex = (byte)(complex ? 1 : 0);
			d->isX = (byte)(hasX ? 1 : 0);
			d->NumberOfPoints = total;
			// DataPoints counts the points that hold data. Offset 0 resets it to nCnt; otherwise
			// it is the larger of the old count and the last written index + 1. yFullScale scans
			// only this many points.
			d->DataPoints = Math.Max(d->DataPoints, nOffset + nCnt);
			if (nOffset == 0)
				d->DataPoints = nCnt;
			// After each store the bin window and the first/last point span the whole buffer.
			d->iBinStart = 0;
			d->iBinCount = total;
			d->firstPoint = 0;
			d->lastPoint = total;
			// Conversion runs before returning, so pPoints already reflects the new values.
			convertTrace(trc, d);
		}

		/// <summary>Fills the point buffer (+44): x from the X values or xFirst + i*xDelta, y in the Y coordinate.</summary>
		internal static void convertTrace(TraceStruct* trc, DataTrace* d)
		{
			// Without a point or data buffer, which is the case for a cleared trace, nothing is
			// converted.
			point* pts = (point*)(uint)d->pPoints;
			double* buf = (double*)(uint)d->pData;
			double* xbuf = (double*)(uint)d->pX;
			int n = d->NumberOfPoints;
			if (pts == null || buf == null)
				return;
			int cord = trc->yCord.cordTyp;
			bool complex = d->isComplex != 0;
			// unwrapFirst starts true for each pass and cordValue clears it after the first
			// unwrapped value, so phase unwrapping restarts at the start of every trace.
			bool unwrapFirst = true;
			for (int i = 0; i < n; i++)
			{
				double re = buf[i];
				double im = complex ? buf[n + i] : 0.0;
				// X comes from the X buffer when there is one, else from xFirst + i * xDelta: for
				// example xFirst 1e6, xDelta 1e3 and i = 5 give 1.005e6. Fixed style without an X
				// buffer plots against the index.
				double x = xbuf != null ? xbuf[i] : d->m_xFirst + i * d->m_xDelta;
				if (trc->xStyle == (int)XAxisType.Fixed && xbuf == null)
					x = i;
				// For Y coordinate types 8 and 10 a point holds the raw (real, imaginary) pair
				// instead of (x, value).
				if (cord == 8 || cord == 10)
				{
					pts[i].x = re;
					pts[i].y = im;
				}
				else
				{
					pts[i].x = x;
					pts[i].y = cordValue(trc, re, im, complex, ref unwrapFirst);
				}
			}
		}

		/// <summary>One value in the Y coordinate (YCoordType) from its real and imaginary parts.</summary>
		private static double cordValue(TraceStruct* trc, double re, double im, bool complex, ref bool unwrapFirst)
		{
			// Types 1 to 7 and 16 are handled; any other type returns the real part. For real-only
			// data, the phase types return 0, the magnitude types return |re| and the dB types
			// pass re through. Type 5 passes 10.0 to myDb where types 4 and 16 pass 0.0.
			switch (trc->yCord.cordTyp)
			{
				case 1: return im;
				case 2:
				case 3: return complex ? myMag(re, im) : Math.Abs(re);
				case 4:
				case 5:
				case 16: return complex ? myDb(re, im, trc->powerData, trc->yCord.cordTyp == 5 ? 10.0 : 0.0) : re;
				case 6: return complex ? myPhase(re, im) : 0.0;
				case 7:
				{
					// myPhsUnwrap gets true only on the first unwrapped value of a pass.
					double v = complex ? myPhsUnwrap(re, im, unwrapFirst) : 0.0;
					unwrapFirst = false;
					return v;
				}
				default: return re;
			}
		}

		/// <summary>
		/// Converts one real value as non-complex data: dB types pass it through, phase types give
		/// 0, and the unwrap flag is local so no pass state is touched.
		/// </summary>
		internal static double coordYVal(TraceStruct* trc, double y)
		{
			bool first = true;
			return cordValue(trc, y, 0.0, false, ref first);
		}

		/// <summary>
		/// Only the buffers are freed; the array and m_dataTraceCount stay, so the entries remain
		/// addressable and empty.
		/// </summary>
		internal static void DataFree(TraceStruct* trc)
		{
			for (int i = 0; i < trc->m_dataTraceCount; i++)
				DataTraceClear((DataTrace*)(uint)trc->m_dataTraces + i);
		}

		internal static void CordFree(TraceStruct* trc)
		{
			AvgCordFree(trc);
		}

		internal static void BitmapFree(TraceStruct* trc)
		{
			// The handle at 1084 maps to a GdiDC; its Graphics and Bitmap are disposed before the
			// handle is deleted. The palette buffer at 1096 is freed and zeroed, so newColors
			// allocates a new one next time.
			int hdc = *(int*)((byte*)trc + 1084);
			if (hdc != 0)
			{
				GdiDC dc = GdiGet(hdc) as GdiDC;
				if (dc != null) { dc.g.Dispose(); dc.bitmap.Dispose(); }
				DeleteHandle(hdc);
			}
			*(int*)((byte*)trc + 1084) = 0;
			free((void*)(uint)*(int*)((byte*)trc + 1096));
			*(int*)((byte*)trc + 1096) = 0;
		}

		/// <summary>The font for the plot: a handle table copy of the control's font.</summary>
		internal static HFONT__* NewMyFont(int hdc, HFONT__* hFont)
		{
			// When the handle does not map to a Font it is returned unchanged. Otherwise a new
			// handle to the same Font replaces it and the old handle is deleted, so callers must
			// store the returned handle.
			Font f = GdiGet((int)hFont) as Font;
			if (f == null)
				return hFont;
			int h = CreateFontHandle(f);
			DeleteObject(hFont);
			return (HFONT__*)h;
		}

		internal static void ReleaseFonts() { }

		/// <summary>
		/// Ten inches in device pixels from the DC's logical resolution: at 96 pixels per inch this
		/// gives 960.
		/// </summary>
		internal static int tenInchesWide(TraceStruct* trc) { return GetDeviceCaps(trc->ps.hdc, LOGPIXELSX) * 10; }
		internal static int tenInchesHigh(TraceStruct* trc) { return GetDeviceCaps(trc->ps.hdc, LOGPIXELSY) * 10; }

		internal static void InitScans(TraceStruct* trc, int iScan, int nScans, bool bClear)
		{
			*(int*)((byte*)trc + 1168) = iScan;
			*(int*)((byte*)trc + 1176) = nScans;
		}

		/// <summary>Builds the map palette (BITMAPV4 header + 4 bytes a colour) for mapColorType.</summary>
		internal static void newColors(TraceStruct* trc, bool bForce)
		{
			// Counts under 2 are forced to 64, which also keeps n - 1 in the ramp division from
			// being zero.
			int n = trc->mapColorCount;
			if (n < 2)
				n = trc->mapColorCount = 64;
			byte* info = (byte*)(uint)*(int*)((byte*)trc + 1096);
			if (info == null)
			{
				// The buffer holds the 108-byte header, 8 more bytes and 256 four-byte entries, so
				// at most 256 palette entries are written whatever mapColorCount is.
				info = (byte*)malloc(108 + 8 + 256 * 4);
				*(int*)((byte*)trc + 1096) = (int)info;
			}
			// Palette entries are RGBQUADs (blue, green, red, reserved) after the header.
			byte* colors = info + 108 + 8;
			int* user = (int*)(uint)*(int*)((byte*)trc + 1052);
			int nUser = *(int*)((byte*)trc + 1056);
			for (int i = 0; i < n && i < 256; i++)
			{
				if (trc->mapColorType == (int)MapColorType.User && user != null && nUser > 0)
				{
					// User colours are stretched over the palette by index i * nUser / n: with 4
					// user colours and n = 64, entries 0 to 15 use user[0] and 16 to 31 use
					// user[1]. A COLORREF holds blue in bits 16 to 23, which is why c >> 16 goes
					// first.
					int c = user[i * nUser / n];
					colors[i * 4] = (byte)(c >> 16);
					colors[i * 4 + 1] = (byte)(c >> 8);
					colors[i * 4 + 2] = (byte)c;
					continue;
				}
				// t runs from 0 to 1 across the palette; types 1 and 3 reverse it. Types 2 and up
				// give a grey ramp. The others go blue, then red, then yellow: t = 0 is (0, 0,
				// 255), t = 0.5 is (255, 0, 0) and t = 1 is (255, 255, 0) as r, g, b.
				double t = (double)i / (n - 1);
				if (trc->mapColorType == 1 || trc->mapColorType == 3)
					t = 1.0 - t;
				byte r, g, b;
				if (trc->mapColorType >= 2)
				{
					r = g = b = (byte)(255 * t);
				}
				else
				{
					r = (byte)(255 * Math.Min(1.0, 2 * t));
					g = (byte)(255 * Math.Max(0.0, 2 * t - 1));
					b = (byte)(255 * Math.Max(0.0, 1 - 2 * t));
				}
				colors[i * 4] = b;
				colors[i * 4 + 1] = g;
				colors[i * 4 + 2] = r;
			}
			// The flag is cleared once the palette matches the current settings;
			// TraceSetMapUserColorArr sets it again.
			trc->mapColorChanged = 0;
		}

		internal static void plotColorDataInit(TraceStruct* trc)
		{
			newColors(trc, true);
		}

		internal static void TraceGetMapColorArr(TraceStruct* trc, void* pDst, int nCnt, short vtType)
		{
			// At most mapColorCount colours are returned, each read through getMapColor and
			// converted to the caller's vtType by MyArrayCopy.
			int n = Math.Min(nCnt, trc->mapColorCount);
			int* c = stackalloc int[Math.Max(1, n)];
			for (int i = 0; i < n; i++)
				c[i] = getMapColor(trc, i);
			MyArrayCopy(pDst, vtType, c, 3, n, 3);
		}

		/// <summary>User palette of the map: the colours are kept in the buffer at 1052 (count at 1056).</summary>
		internal static void TraceSetMapUserColorArr(TraceStruct* trc, void* pSrc, int nCnt, short vtType)
		{
			// The old user palette is freed first. A count of 0 or less stores no palette, and
			// newColors then falls back to the computed ramps.
			free((void*)(uint)*(int*)((byte*)trc + 1052));
			int* c = nCnt > 0 ? (int*)malloc((uint)(nCnt * 4)) : null;
			if (c != null)
				MyArrayCopy(c, 3, pSrc, vtType, nCnt, 3);
			*(int*)((byte*)trc + 1052) = (int)c;
			*(int*)((byte*)trc + 1056) = nCnt;
			trc->mapColorChanged = 1;
		}

		/// <summary>State symbols: n floats as (x, y) pairs, kept at 732 (pair count at 736).</summary>
		internal static void TraceSetStateData(TraceStruct* trc, float* p, int n)
		{
			// Any earlier buffer is freed first. The count is stored in pairs, so an odd n leaves
			// the last float undrawn: n = 7 gives 3 pairs.
			StateFree(trc);
			*(int*)((byte*)trc + 732) = (int)copyFloats(p, n);
			*(int*)((byte*)trc + 736) = p == null ? 0 : n / 2;
			trc->bChanged = 1;
		}

		/// <summary>Pilot symbols: n floats as (x, y) pairs, kept at 740 (pair count at 744).</summary>
		internal static void TraceSetPilotData(TraceStruct* trc, float* p, int n)
		{
			PilotFree(trc);
			*(int*)((byte*)trc + 740) = (int)copyFloats(p, n);
			*(int*)((byte*)trc + 744) = p == null ? 0 : n / 2;
			trc->bChanged = 1;
		}

		private static float* copyFloats(float* p, int n)
		{
			// A null or empty source stores a null pointer, so the pointer and the pair count are
			// both zero together.
			if (p == null || n <= 0)
				return null;
			float* c = (float*)malloc((uint)(n * sizeof(float)));
			for (int i = 0; i < n; i++)
				c[i] = p[i];
			return c;
		}

		internal static int markerLinesTrace(TraceStruct* trc) { return trc->numMarkers > 0 ? 1 : 0; }
		#endregion

		#region --- data queries ---
		internal static int tracePoints(TraceStruct* trc, int iData)
		{
			// NumberOfPoints is the size of the buffers; pointsData reports DataPoints, the number
			// of values actually written.
			DataTrace* d = DataTraceAt(trc, iData);
			return d == null ? 0 : d->NumberOfPoints;
		}

		internal static int pointsData(TraceStruct* trc, int iData)
		{
			DataTrace* d = DataTraceAt(trc, iData);
			return d == null ? 0 : d->DataPoints;
		}

		internal static bool isComplexData(TraceStruct* trc, int iData)
		{
			DataTrace* d = DataTraceAt(trc, iData);
			return d != null && d->isComplex != 0;
		}

		/// <summary>Index of the point nearest to x (clamped to the trace).</summary>
		internal static int x2inx(TraceStruct* trc, double x, int iData)
		{
			DataTrace* d = DataTraceAt(trc, iData);
			if (d == null || d->NumberOfPoints < 1)
				return 0;
			int n = d->NumberOfPoints;
			point* pts = (point*)(uint)d->pPoints;
			int inx;
			// With an X buffer the nearest point is found by a linear search of the converted x
			// values. Fixed style rounds x as an index, and the remaining case inverts xFirst + i
			// * xDelta: xFirst 100, xDelta 2 and x 107 give 3.5, which Math.Round makes 4.
			if (d->pX != 0 && pts != null)
			{
				inx = 0;
				double best = double.MaxValue;
				for (int i = 0; i < n; i++)
				{
					double dist = Math.Abs(pts[i].x - x);
					if (dist < best) { best = dist; inx = i; }
				}
			}
			else if (trc->xStyle == (int)XAxisType.Fixed)
				inx = (int)Math.Round(x);
			else
				inx = d->m_xDelta == 0 ? 0 : (int)Math.Round((x - d->m_xFirst) / d->m_xDelta);
			// The result is clamped to 0..n-1, so x values off either end map to the first or last
			// point.
			return inx < 0 ? 0 : (inx >= n ? n - 1 : inx);
		}

		internal static double inx2x(TraceStruct* trc, int inx, int iData)
		{
			DataTrace* d = DataTraceAt(trc, iData);
			if (d == null)
				return 0.0;
			// inx2x is the inverse of x2inx. An index outside the X buffer falls through to the
			// index or the linear formula, which extrapolates past the trace.
			double* xbuf = (double*)(uint)d->pX;
			if (xbuf != null && inx >= 0 && inx < d->NumberOfPoints)
				return xbuf[inx];
			if (trc->xStyle == (int)XAxisType.Fixed)
				return inx;
			return d->m_xFirst + inx * d->m_xDelta;
		}

		internal static int rawxSeg2inx(TraceStruct* trc, double x, double seg)
		{
			return x2inx(trc, x, -1);
		}

		/// <summary>The next data trace after iData that has data, or -1.</summary>
		internal static int nextTracesData(TraceStruct* trc, int iData, bool bWithData)
		{
			// The scan starts after iData, so -1 starts at trace 0. With bWithData false it
			// returns iData + 1 whenever that index exists.
			for (int i = iData + 1; i < trc->m_dataTraceCount; i++)
				if (!bWithData || hasTraceData(trc, i))
					return i;
			return -1;
		}

		/// <summary>Pixel x of each of nCnt points (every nIncr-th).</summary>
		internal static void xScalePointBlock(TraceStruct* trc, point* pt, tagPOINT* phy, int nCnt, int nIncr)
		{
			// Every nIncr-th source point is read, but the results are written to consecutive
			// entries: nIncr 2 and nCnt 3 read pt[0], pt[2] and pt[4] into phy[0..2]. Only x is
			// written.
			for (int i = 0; i < nCnt; i++)
			{
				short xs;
				scaleXVal(trc, pt[i * nIncr].x, &xs);
				phy[i].x = xs;
			}
		}

		/// <summary>Pixel y of each of nCnt points; flags[0] counts the points clipped.</summary>
		internal static void yScalePointBlock(TraceStruct* trc, point* pt, tagPOINT* phy, int nCnt, int nIncr, int* flags)
		{
			// Each point for which scale returns true is counted. Only the y member of phy is
			// written.
			int clipped = 0;
			for (int i = 0; i < nCnt; i++)
			{
				short xs, ys;
				if (scale(trc, pt[i * nIncr].x, pt[i * nIncr].y, &xs, &ys))
					clipped++;
				phy[i].y = ys;
			}
			if (flags != null)
				*flags = clipped;
		}

		/// <summary>Y range of all traces' plotted points: sets the Y scale limits (528 low, 536 high).</summary>
		internal static void yFullScale(TraceStruct* trc, bool bInit)
		{
			// Covers the first DataPoints converted y values of each trace that is included in the
			// auto range, skipping NaN and infinities.
			double lo = double.MaxValue, hi = double.MinValue;
			for (int t = 0; t < trc->m_dataTraceCount; t++)
			{
				DataTrace* d = DataTraceAt(trc, t);
				point* pts = (point*)(uint)d->pPoints;
				if (pts == null || d->m_plotThisTraceInSweepAutoRange == 0)
					continue;
				for (int i = 0; i < d->DataPoints; i++)
				{
					double y = pts[i].y;
					if (double.IsNaN(y) || double.IsInfinity(y))
						continue;
					if (y < lo) lo = y;
					if (y > hi) hi = y;
				}
			}
			// With no finite value, lo stays above hi and the configured yMin..yMax is used
			// instead.
			if (lo > hi)
			{
				lo = trc->yMin;
				hi = trc->yMax;
			}
			// AutoUp only widens after the first scale: a previous 0..10 with new data from -2 to
			// 5 becomes -2..10.
			if (!bInit && trc->yStyle == (int)YAxisType.AutoUp)
			{
				lo = Math.Min(lo, trc->yScaleMin);
				hi = Math.Max(hi, trc->yScaleMax);
			}
			trc->yScaleMin = lo;
			trc->yScaleMax = hi;
		}

		/// <summary>Rounds the linear Y scale outward to whole divisions of a 1-2-5 step.</summary>
		internal static void roundLinearYScale(TraceStruct* trc)
		{
			// The range is widened to divs equal steps of 1, 2 or 5 times a power of ten. For
			// 3..47 with 10 divisions, mag is 1; steps 1 and 2 cannot reach 47, and step 5 gives
			// 0..50. If no listed step fits, the last one tried (50 * mag) is kept.
			double lo = trc->yScaleMin, hi = trc->yScaleMax;
			int divs = trcYDiv(trc);
			double span = hi - lo;
			// A zero or inverted span is left as it is.
			if (span <= 0)
				return;
			double mag = Math.Pow(10.0, Math.Floor(Math.Log10(span / divs)));
			double[] steps = { 1, 2, 5, 10, 20, 50 };
			double step = 0, start = lo;
			foreach (double k in steps)
			{
				step = k * mag;
				start = Math.Floor(lo / step) * step;
				if (start + step * divs >= hi)
					break;
			}
			trc->yScaleMin = start;
			trc->yScaleMax = start + step * divs;
		}

		/// <summary>True when there is data to take an AutoOnce scale from.</summary>
		internal static bool autoOnceReady(TraceStruct* trc) { return anyTracesData(trc); }

		/// <summary>X axis logarithmic.</summary>
		internal static bool isXLogCoord(TraceStruct* trc) { return trc->tType == (int)XCoordType.Log; }

		/// <summary>Drawing mode from the graph type (GraphDrawType, Auto = Lines).</summary>
		internal static int graphDrawMode(TraceStruct* trc)
		{
			int g = trc->graphType;
			// Graph type 0 (Auto) draws as Lines; any other value is returned unchanged.
			return g == 0 ? (int)GraphDrawType.Lines : g;
		}

		internal static int yCordBaseType(TraceStruct* trc) { return trc->yCord.baseType; }
		internal static int yCordUnit(TraceStruct* trc) { return trc->yCord.unit; }
		internal static bool hasHardXIncrement(TraceStruct* trc) { return trc->hardXincrement > 0; }
		internal static bool isVectorOrPolar(TraceStruct* trc) { return trc->yCord.cordTyp == 8 || trc->yCord.cordTyp == 10; }
		internal static bool isXAutoDelta(TraceStruct* trc) { return trc->xStyle == (int)XAxisType.AutoDelta; }

		internal static short xbar_activeChan(TraceStruct* trc, int inx) { return TraceBarPnt(trc, inx); }

		internal static short TraceBarPnt(TraceStruct* trc, int inx)
		{
			// A short array at 832 with its count at 836; a missing array or an out-of-range index
			// reads as 0. TraceSegPnt works the same way with 848 and 852.
			int n = *(int*)((byte*)trc + 836);
			short* bars = (short*)(uint)*(int*)((byte*)trc + 832);
			return (bars == null || inx < 0 || inx >= n) ? (short)0 : bars[inx];
		}

		internal static short TraceSegPnt(TraceStruct* trc, int inx)
		{
			int n = *(int*)((byte*)trc + 852);
			short* segs = (short*)(uint)*(int*)((byte*)trc + 848);
			return (segs == null || inx < 0 || inx >= n) ? (short)0 : segs[inx];
		}

		internal static int TraceSegColor(TraceStruct* trc, int inx)
		{
			// Without segment colours the data pen colour of trace 0 is used. Otherwise the index
			// wraps in both directions: n = 3 and inx = -1 give ((-1 % 3) + 3) % 3 = 2.
			int n = trc->nSegColors;
			if (n <= 0)
				return getPenColor(trc, 0, PenData);
			return ((int*)(uint)trc->pSegColors)[((inx % n) + n) % n];
		}

		private static void setColorArr(int* slot, int* count, int* src, int n)
		{
			// The array is replaced as a whole. A count of 0 or less leaves a null pointer and a
			// count of 0.
			free((void*)(uint)*slot);
			int* c = n > 0 ? (int*)malloc((uint)(n * 4)) : null;
			for (int i = 0; i < n; i++)
				c[i] = src[i];
			*slot = (int)c;
			*count = n;
		}

		private static void getColorArr(int slot, int count, int* dst, int n)
		{
			// At most min(n, count) colours are copied; the rest of dst is left as it was.
			for (int i = 0; i < n && i < count; i++)
				dst[i] = ((int*)(uint)slot)[i];
		}

		internal static void TraceSetBarColorArr(TraceStruct* trc, int* colors, int n) { setColorArr(&trc->pBarColors, &trc->nBarColors, colors, n); }
		internal static void TraceGetBarColorArr(TraceStruct* trc, int* colors, int n) { getColorArr(trc->pBarColors, trc->nBarColors, colors, n); }
		internal static int TraceGetBarColorLength(TraceStruct* trc) { return trc->nBarColors; }
		internal static void TraceSetSegColorArr(TraceStruct* trc, int* colors, int n) { setColorArr(&trc->pSegColors, &trc->nSegColors, colors, n); }
		internal static void TraceGetSegColorArr(TraceStruct* trc, int* colors, int n) { getColorArr(trc->pSegColors, trc->nSegColors, colors, n); }
		internal static int TraceGetSegColorLength(TraceStruct* trc) { return trc->nSegColors; }
		#endregion

		#region --- conversions ---
		internal static double TraceZSegPnt(TraceStruct* trc, int inx) { return inx2seg(trc, inx, -1); }
		internal static double TraceZPnt(TraceStruct* trc, int inx, int iTrace) { return inx2x(trc, inx, iTrace); }
		internal static double TraceXPnt(TraceStruct* trc, int inx, int iTrace) { return inx2x(trc, inx, iTrace); }

		internal static double TraceYPnt(TraceStruct* trc, int inx, int iTrace)
		{
			// Returns the converted y of the point, or 0 when there are no points or the index is
			// out of range.
			point* pts = cordTrace(trc, iTrace);
			return (pts == null || inx < 0 || inx >= tracePoints(trc, iTrace)) ? 0.0 : pts[inx].y;
		}

		/// <summary>Index of the point of trace iTrace under pixel column x.</summary>
		internal static int TraceXYPixToPnt(TraceStruct* trc, int x, int y, int iTrace)
		{
			// The pixel column is turned into an axis value, then into the nearest point index.
			return x2inx(trc, TraceXPixToAxis(trc, x), iTrace);
		}

		internal static int TraceXAxisToPnt(TraceStruct* trc, double x, int iTrace) { return x2inx(trc, x, iTrace); }

		internal static int TraceXAxisToPix(TraceStruct* trc, double x, bool bGridLimit)
		{
			// The axis value is scaled together with yScaleMin and only the x result is kept.
			// bGridLimit clamps it to gridXMin..gridXMax.
			double px = x, py = trc->yScaleMin;
			scalePart(trc, &px, &py);
			int pix = (int)Math.Round(px);
			if (bGridLimit)
				pix = Math.Max(trc->gridXMin, Math.Min(trc->gridXMax, pix));
			return pix;
		}

		internal static int TraceYAxisToPix(TraceStruct* trc, double y, bool bGridLimit)
		{
			double px = trc->xScaleMin, py = y;
			scalePart(trc, &px, &py);
			int pix = (int)Math.Round(py);
			if (bGridLimit)
				pix = Math.Max(trc->gridYMax, Math.Min(trc->gridYMin, pix));
			return pix;
		}

		internal static double TraceXPixToAxis(TraceStruct* trc, int x)
		{
			// A zero scale returns 0 rather than dividing. Otherwise v = (x - origin at 592) /
			// scale at 576 + offset at 584: scale 2, origin 50 and offset 0 turn pixel 70 into 10,
			// or 1e10 on a log axis.
			double scl = *(double*)((byte*)trc + 576);
			if (scl == 0)
				return 0.0;
			double v = (x - *(short*)((byte*)trc + 592)) / scl + *(double*)((byte*)trc + 584);
			return trc->xLog ? Math.Pow(10.0, v) : v;
		}

		internal static double TraceYPixToAxis(TraceStruct* trc, int y)
		{
			double scl = *(double*)((byte*)trc + 600);
			if (scl == 0)
				return 0.0;
			// Same inversion with the scale at 600, the offset at 608 and a double origin at 616.
			// Y coordinate type 3 returns 10^v.
			double v = (y - *(double*)((byte*)trc + 616)) / scl + *(double*)((byte*)trc + 608);
			return trc->yCord.cordTyp == 3 ? Math.Pow(10.0, v) : v;
		}

		internal static bool TraceInGrid(TraceStruct* trc, int x, int y)
		{
			return x >= trc->gridXMin && x <= trc->gridXMax && y >= trc->gridYMax && y <= trc->gridYMin;
		}

		internal static bool TraceInData(TraceStruct* trc, int x, int y)
		{
			// dataRect.bottom is the lower bound here and top the upper, so bottom holds the
			// smaller pixel value.
			return x >= trc->dataRect.left && x <= trc->dataRect.right && y >= trc->dataRect.bottom && y <= trc->dataRect.top;
		}

		internal static int xRngData(TraceStruct* trc, int x) { return (int)dblLimit(x, trc->dataRect.left, trc->dataRect.right); }
		internal static int yRngData(TraceStruct* trc, int y) { return (int)dblLimit(y, trc->dataRect.bottom, trc->dataRect.top); }

		/// <summary>Pixels for n tenths of a character width in the DC's font.</summary>
		internal static short xToPix(int hdc, short n, int tenths)
		{
			// Measures the width of "0", multiplies by n and tenths, and divides last: width 8, n
			// 2 and tenths 15 give 8 * 2 * 15 / 10 = 24.
			return (short)(TextExtent(hdc, "0").Width * n * tenths / 10);
		}
		#endregion

		#region --- pens, fills and text ---
		internal static void drawMove(TraceStruct* trc, int x, int y)
		{
			MoveToEx(trc->ps.hdc, x, y);
		}

		/// <summary>Colour (COLORREF) of a pen type; data pens take the trace's colour.</summary>
		internal static int getPenColor(TraceStruct* trc, int iTrc, int penType)
		{
			// When m_annXYIsForeColor is set, the annotation pens take the foreground colour at
			// 1232; the control background colour is read from 1228.
			DrawEngineCtl ctl = CtlOf(trc);
			switch (penType)
			{
				case PenGrid: return trc->gridColor;
				case PenBorder: return trc->boxColor;
				case PenAnnX: return trc->m_annXYIsForeColor != 0 ? *(int*)((byte*)trc + 1232) : trc->m_annXColor;
				case PenAnnY: return trc->m_annXYIsForeColor != 0 ? *(int*)((byte*)trc + 1232) : trc->m_annYColor;
				case PenBack: return trc->bkColor;
				case PenCtlBack: return *(int*)((byte*)trc + 1228);
				case PenFore: return *(int*)((byte*)trc + 1232);
				case PenAvg: return trc->avgColor;
				case PenMarker:
				case PenMarkerLine:
					// Marker pens use the marker's own colour when iTrc is a valid marker index,
					// then the control's first marker colour, and finally 0x0000FF, which is red
					// as a COLORREF.
					if (trc->numMarkers > 0 && iTrc >= 0 && iTrc < trc->numMarkers)
						return trc->mkr[iTrc].color;
					return ctl != null && ctl.m_markerColors.Length > 0 ? Markers.ColorRef(ctl.m_markerColors[0]) : 0x0000FF;
				default:
					// Data and any other pen types cycle through the control's draw colours by
					// trace index, with negative indices using entry 0. Without a control the
					// colour is 0xFF0000, which is blue as a COLORREF.
					if (ctl == null || ctl.m_drawColor.Length == 0)
						return 0xFF0000;
					return Markers.ColorRef(ctl.m_drawColor[(iTrc < 0 ? 0 : iTrc) % ctl.m_drawColor.Length]);
			}
		}

		/// <summary>Width in pixels of a pen type (widths are kept in tenths).</summary>
		internal static int getPenWidth(TraceStruct* trc, int iTrc, int penType)
		{
			switch (penType)
			{
				// Tenths are rounded to whole pixels as (w + 5) / 10: 10 and 14 give 1, 15 gives
				// 2. Only the grid pen may come out 0 wide; the others are at least 1.
				case PenGrid: return Math.Max(0, (trc->gridLineWidth + 5) / 10);
				case PenBorder: return Math.Max(1, (trc->boxLineWidth + 5) / 10);
				case PenMarker:
				case PenMarkerLine: return Math.Max(1, (trc->mkrLineWidth + 5) / 10);
				case PenAvg: return Math.Max(1, (trc->AvgLineWidth + 5) / 10);
				case PenData:
				{
					DrawEngineCtl ctl = CtlOf(trc);
					if (ctl == null || ctl.m_drawLineWidth.Length == 0)
						return 1;
					// Data widths are floats on the control, cycled by trace index and rounded,
					// with a minimum of 1.
					float w = ctl.m_drawLineWidth[(iTrc < 0 ? 0 : iTrc) % ctl.m_drawLineWidth.Length];
					return Math.Max(1, (int)Math.Round(w));
				}
				default: return 1;
			}
		}

		internal static int getPenWidth(TraceStruct* trc, int penType) { return getPenWidth(trc, 0, penType); }

		/// <summary>Selects the pen of marker mkr for a pen type.</summary>
		internal static void selectMarkerPen(TraceStruct* trc, int mkr, int penType)
		{
			// The marker index is passed where a trace index goes, so getPenColor returns
			// mkr[mkr].color when that marker exists.
			drawPenColorWidth(trc, getPenColor(trc, mkr, penType), getPenWidth(trc, mkr, penType));
		}

		/// <summary>Selects the grid pen (0) or the border pen (1).</summary>
		internal static void selectGridPen(TraceStruct* trc, int which)
		{
			int pen = which == 0 ? PenGrid : PenBorder;
			drawPenColorWidth(trc, getPenColor(trc, 0, pen), getPenWidth(trc, 0, pen));
		}

		/// <summary>Fills (l, t)-(r, b) with the colour of a pen type.</summary>
		internal static void fillRectPenColor(TraceStruct* trc, int penType, int l, int t, int r, int b)
		{
			FillRectColor(trc->ps.hdc, l, t, r, b, getPenColor(trc, 0, penType));
		}

		/// <summary>Selects the step pen of a DRAW_INFO.</summary>
		internal static void selectDrawPen(TraceStruct* trc, DRAW_INFO* drw, int lPenColor)
		{
			drawPenColorWidth(trc, lPenColor, drw->penWidth);
		}

		/// <summary>Draws one step segment to x, horizontal at the current level.</summary>
		internal static void drawStepTo(TraceStruct* trc, int x, DRAW_INFO* drw, int order)
		{
			// The step runs horizontally at the current level ps.y, and its end is kept in
			// drw->lastX.
			drawLine(trc, x, trc->ps.y);
			drw->lastX = x;
		}

		internal static bool aht(TraceStruct* trc) { return false; }
		internal static bool isGridSuppressed(TraceStruct* trc) { return false; }
		internal static bool useXLogGrid(TraceStruct* trc) { return trc->tType == (int)XCoordType.Log; }
		internal static void drawXPerDivGrid(TraceStruct* trc, int y, int y2) { drawXLinearGrid(trc, y, y2); }
		internal static void aie(TraceStruct* trc, int y, int y2) { drawXLinearGrid(trc, y, y2); }
		internal static void drawYPerDivGrid(TraceStruct* trc, int x, int x2) { drawYLinearGrid(trc, x, x2, false); }
		internal static void ain(TraceStruct* trc) { }

		/// <summary>Circle of radius r around (x, y) in data units (polar grid).</summary>
		internal static void drawCircle(TraceStruct* trc, double x, double y, double r, bool dashed, bool fill)
		{
			// 72 segments of 5 degrees; point 72 repeats point 0 and closes the loop. Points are
			// in data units, so the circle comes out as an ellipse when the X and Y scales differ.
			const int steps = 72;
			for (int i = 0; i <= steps; i++)
			{
				double a = 2 * Math.PI * i / steps;
				short xs, ys;
				scale(trc, x + r * Math.Cos(a), y + r * Math.Sin(a), &xs, &ys);
				if (i == 0) drawMove(trc, xs, ys); else drawLine(trc, xs, ys);
			}
		}

		/// <summary>Radial lines every step degrees from (x, y).</summary>
		internal static void drawRadialLines(TraceStruct* trc, double x, double y, double step)
		{
			// A step of 0 or less returns before the loop could run forever. The radius is the
			// larger absolute Y limit; a step of 30 draws 12 lines, at 0 to 330 degrees.
			if (step <= 0)
				return;
			short x0, y0;
			scale(trc, x, y, &x0, &y0);
			double r = Math.Max(Math.Abs(trc->yScaleMax), Math.Abs(trc->yScaleMin));
			for (double a = 0; a < 360; a += step)
			{
				short xs, ys;
				scale(trc, x + r * Math.Cos(a * Math.PI / 180), y + r * Math.Sin(a * Math.PI / 180), &xs, &ys);
				drawMove(trc, x0, y0);
				drawLine(trc, xs, ys);
			}
		}

		/// <summary>State/pilot symbols: a cross or circle of the given size at each (x, y) float pair.</summary>
		internal static void drawSymbols(TraceStruct* trc, float size, int shape, int ptr, int count)
		{
			float* p = (float*)(uint)ptr;
			// A null buffer or shape 0 draws nothing. Shape 1 draws a cross s pixels in size; any
			// other shape draws a circle whose radius is size percent of the Y span, so size 2
			// with a span of 50 gives a radius of 1 data unit.
			if (p == null || shape == 0)
				return;
			int s = Math.Max(1, (int)size);
			for (int i = 0; i < count; i++)
			{
				short xs, ys;
				scale(trc, p[2 * i], p[2 * i + 1], &xs, &ys);
				if (shape == 1)
					drawCross(trc, xs, ys, s, false);
				else
					drawCircle(trc, p[2 * i], p[2 * i + 1], size * Math.Abs(trc->yScaleMax - trc->yScaleMin) / 100.0, false, false);
			}
		}

		internal static void aix(TraceStruct* trc) { }

		/// <summary>Draws the Grid.Text lines inside the top left of the grid.</summary>
		internal static void drawGridText(TraceStruct* trc)
		{
			DrawEngineCtl ctl = CtlOf(trc);
			if (ctl == null || ctl.m_gridText.Length == 0)
				return;
			SetTextColor(trc->ps.hdc, getPenColor(trc, 0, PenFore));
			// The first line starts 2 pixels below the grid top (gridYMax) and 4 pixels right of
			// its left edge; each line moves down by the height of "0", and null lines print as
			// empty text.
			int y = trc->gridYMax + 2;
			foreach (string line in ctl.m_gridText)
			{
				TextOut(trc->ps.hdc, trc->gridXMin + 4, y, line ?? "");
				y += TextExtent(trc->ps.hdc, "0").Height;
			}
		}

		/// <summary>Begins a group of texts of one type (earlier blocks of the type are freed).</summary>
		internal static void startTextGroup(TraceStruct* trc, int textType) { beginTextGroup(trc, textType); }

		internal static TEXT_BLOCK* textBlockOfType(TraceStruct* trc, int textType) { return findTextType(trc, textType); }

		/// <summary>Registers a drawn text's rectangle for hit tests (reusing a freed block).</summary>
		internal static bool addTextBlock(TraceStruct* trc, int textType, short l, short r, short t, short b)
		{
			// A block whose type is -1 is reused before a new one is allocated. New blocks go at
			// the head of trc->text, and a failed allocation returns false.
			TEXT_BLOCK* blk = findTextType(trc, -1);
			if (blk == null)
			{
				blk = allocTextBlock();
				if (blk == null)
					return false;
				blk->next = trc->text;
				trc->text = blk;
			}
			blk->textType = textType;
			blk->left = l;
			blk->right = r;
			blk->top = t;
			blk->bottom = b;
			// The text origin is stored as the top-left corner of the rectangle.
			blk->m_textX = l;
			blk->m_textY = t;
			return true;
		}

		/// <summary>Draws s at the text position (ps.x, ps.y) and registers it; advances ps.x.</summary>
		internal static bool drawTextAtPos(TraceStruct* trc, sbyte* s, int textType)
		{
			// The ANSI string is measured, drawn and registered. ps.x then moves right by its
			// width, so consecutive calls continue along the same line.
			string text = new string(s);
			Size sz = TextExtent(trc->ps.hdc, text);
			TextOut(trc->ps.hdc, trc->ps.x, trc->ps.y, text);
			trc->ps.textHeight = (short)sz.Height;
			bool ok = addTextBlockAtPos(trc, textType, (short)sz.Width, (short)sz.Height);
			trc->ps.x = (short)(trc->ps.x + sz.Width);
			return ok;
		}

		/// <summary>Like drawTextAtPos, but the text ends at ps.x (right aligned).</summary>
		internal static bool drawTextRightAtPos(TraceStruct* trc, sbyte* s, int textType)
		{
			string text = new string(s);
			Size sz = TextExtent(trc->ps.hdc, text);
			// ps.x is moved left by the width before drawing, so it ends where it started: with
			// ps.x at 200 and width 30, the text is drawn at 170 and ps.x returns to 200.
			trc->ps.x = (short)(trc->ps.x - sz.Width);
			return drawTextAtPos(trc, s, textType);
		}

		/// <summary>Draws a managed string through drawTextAtPos/drawTextRightAtPos.</summary>
		private static void textAt(TraceStruct* trc, int x, int y, string s, int textType, bool right)
		{
			// The string is copied to an ANSI buffer in unmanaged memory, which is freed in
			// finally even if drawing throws. right selects drawTextAtAlt.
			IntPtr p = Marshal.StringToHGlobalAnsi(s);
			try
			{
				if (right) drawTextAtAlt(trc, x, y, (sbyte*)p, textType);
				else drawTextAt(trc, x, y, (sbyte*)p, textType);
			}
			finally { Marshal.FreeHGlobal(p); }
		}

		internal static void AnnotBegin(TraceStruct* trc)
		{
			// The font handle that SelectObject returns is kept at offset 72, and text is drawn
			// with a transparent background.
			int hdc = trc->ps.hdc;
			*(int*)((byte*)trc + 72) = SelectObject(hdc, trc->hFont);
			SetBkMode(hdc, TRANSPARENT);
		}
		#endregion

		#region --- the control ---
		internal static DrawEngineCtl CtlOf(TraceStruct* trc)
		{
			// The control is looked up from the cntl value on each call and may be null; each
			// caller here checks for that.
			return DrawEngineCtl.CtlFromThis(new IntPtr(trc->cntl));
		}

		internal static int CtlMultiScans(TraceStruct* trc)
		{
			DrawEngineCtl ctl = CtlOf(trc);
			// Without a control or a scan source, these scan queries all return 0.
			return (ctl == null || ctl.DataScan == null) ? 0 : ctl.DataScan.Scans;
		}

		internal static int CtlCurrentScan(TraceStruct* trc)
		{
			DrawEngineCtl ctl = CtlOf(trc);
			return (ctl == null || ctl.DataScan == null) ? 0 : ctl.DataScan.Scan;
		}

		internal static int CtlCurrentScanId(TraceStruct* trc)
		{
			DrawEngineCtl ctl = CtlOf(trc);
			return (ctl == null || ctl.DataScan == null) ? 0 : ctl.DataScan.ScanId;
		}

		internal static int CtlScanAtScanId(TraceStruct* trc, int id)
		{
			DrawEngineCtl ctl = CtlOf(trc);
			return (ctl == null || ctl.DataScan == null) ? 0 : ctl.DataScan.ScanAtId(id);
		}

		internal static int CtlScanAtTimeNear(TraceStruct* trc, double t, int first, int last, int near)
		{
			DrawEngineCtl ctl = CtlOf(trc);
			return (ctl == null || ctl.DataScan == null) ? 0 : ctl.DataScan.ScanAtTimeNear(t, first, last, near);
		}

		internal static int CtlScanAtDuration(TraceStruct* trc, double* dur, int iScan, int nMax)
		{
			DrawEngineCtl ctl = CtlOf(trc);
			if (ctl == null || ctl.DataScan == null)
				return 0;
			// The duration is passed to the scan source by reference, and whatever value it leaves
			// is written back through the pointer.
			double d = *dur;
			int r = ctl.DataScan.ScanAtDuration(ref d, iScan, nMax);
			*dur = d;
			return r;
		}

		internal static double CtlTimeAtScan(TraceStruct* trc, int iScan)
		{
			DrawEngineCtl ctl = CtlOf(trc);
			return (ctl == null || ctl.DataScan == null) ? 0.0 : ctl.DataScan.TimeAtScan(iScan);
		}

		/// <summary>Loads the data of a scan from the control's IDataScan into trace 0 at the offset.</summary>
		internal static bool LoadTrcDataAtScanId(TraceStruct* trc, int iScanId, int iOffset)
		{
			DrawEngineCtl ctl = CtlOf(trc);
			if (ctl == null || ctl.DataScan == null)
				return false;
			// The scan id is first turned into a scan index. Only double[] and float[] results are
			// loaded; any other array type returns false without storing anything.
			Array data = ctl.DataScan.DataAtScan(ctl.DataScan.ScanAtId(iScanId));
			double[] d = data as double[];
			float[] f = data as float[];
			if (d != null) ctl.CData.DataSet(d, false, false, d.Length, iOffset);
			else if (f != null) ctl.CData.DataSet(f, false, false, f.Length, iOffset);
			else return false;
			return true;
		}

		internal static bool CtlAutoDrawn(TraceStruct* trc)
		{
			// True only when the trace has no control.
			return CtlOf(trc) == null;
		}

		internal static void CtlOnUnitConvert(TraceStruct* trc, double* y)
		{
			DrawEngineCtl ctl = CtlOf(trc);
			if (ctl != null && ctl.UnitConvert != null)
			{
				// The value is converted in place only when a UnitConvert handler is attached;
				// otherwise it is left unchanged.
				double v = *y;
				ctl.UnitConvert.ConvertReal(ref v);
				*y = v;
			}
		}

		internal static void CtlOnUnitConvert(TraceStruct* trc, double* re, double* im)
		{
			DrawEngineCtl ctl = CtlOf(trc);
			if (ctl != null && ctl.UnitConvert != null)
			{
				double r = *re, i = *im;
				ctl.UnitConvert.ConvertComplex(ref r, ref i);
				*re = r;
				*im = i;
			}
		}
		#endregion
	}

	/// <summary>The native module under the name the Draw and Grid wrappers use.</summary>
	internal unsafe static class drawngen
	{
		/// <summary>
		/// Each member forwards directly to the Module1 method of the same name, and no state is
		/// kept here.
		/// </summary>
		internal static void* @new(uint size) { return Module1.@new(size); }
		internal static void delete(void* p) { Module1.delete(p); }
		internal static int getPenWidth(TraceStruct* trc, int iTrc, int penType) { return Module1.getPenWidth(trc, iTrc, penType); }
		internal static int TraceSegColor(TraceStruct* trc, int inx) { return Module1.TraceSegColor(trc, inx); }
		internal static void TraceSetBarColorArr(TraceStruct* trc, int* c, int n) { Module1.TraceSetBarColorArr(trc, c, n); }
		internal static void TraceGetBarColorArr(TraceStruct* trc, int* c, int n) { Module1.TraceGetBarColorArr(trc, c, n); }
		internal static int TraceGetBarColorLength(TraceStruct* trc) { return Module1.TraceGetBarColorLength(trc); }
		internal static void TraceSetSegColorArr(TraceStruct* trc, int* c, int n) { Module1.TraceSetSegColorArr(trc, c, n); }
		internal static void TraceGetSegColorArr(TraceStruct* trc, int* c, int n) { Module1.TraceGetSegColorArr(trc, c, n); }
		internal static int TraceGetSegColorLength(TraceStruct* trc) { return Module1.TraceGetSegColorLength(trc); }
		internal static bool TraceInGrid(TraceStruct* trc, int x, int y) { return Module1.TraceInGrid(trc, x, y); }
		internal static bool TraceInData(TraceStruct* trc, int x, int y) { return Module1.TraceInData(trc, x, y); }
	}
}

/*
 * Releases, tests and updates a trace record through fixed byte offsets into TraceStruct. The scan
 * helpers share the fields at 1152 to 1196: RefreshScans arms a refresh, RefreshScansCount and
 * DisplayScans measure it, MoveScans shifts the stored rows, and the pixel functions map rows to
 * screen positions. PlotDataNotify updates the change flag that ScanWindowInit reads.
 * TraceUpdateBegin and TraceUpdateEnd must be called as a pair, because Begin obtains the drawing
 * DC at 56 that the draw helpers use and End releases it.
 */
namespace Agilent.SA.Graph.DrawEngine {
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Calls the specialised free helpers, then frees each raw pointer slot when it is non-zero and
	/// zeroes both the pointer and its companion field, so a second call finds nothing to free. The
	/// slots at 1096, 1100, 1136, 1128 and 1052 are released with MyFree and the other slots with
	/// free.
	/// </summary>
	internal unsafe static void TraceFree(TraceStruct* trc)
	{
		DataFree(trc);
		uint mem = (uint)(*(int*)((byte*)trc + 832));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 832) = 0;
		*(int*)((byte*)trc + 836) = 0;
		mem = (uint)(*(int*)((byte*)trc + 840));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 840) = 0;
		*(int*)((byte*)trc + 844) = 0;
		DispRgnDataFree(trc);
		AltRgnDataFree(trc);
		MgnRgnDataFree(trc);
		mem = (uint)(*(int*)((byte*)trc + 848));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 848) = 0;
		*(int*)((byte*)trc + 852) = 0;
		CordFree(trc);
		mem = (uint)(*(int*)((byte*)trc + 192));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 192) = 0;
		*(int*)((byte*)trc + 196) = 0;
		mem = (uint)(*(int*)((byte*)trc + 200));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 200) = 0;
		*(int*)((byte*)trc + 204) = 0;
		// The pointers at 948 and 952 share a single trailing field at 956, so both are freed
		// before any of the three fields is zeroed.
		mem = (uint)(*(int*)((byte*)trc + 948));
		if (mem != 0)
		{
			free(mem);
		}
		mem = (uint)(*(int*)((byte*)trc + 952));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 948) = 0;
		*(int*)((byte*)trc + 952) = 0;
		*(int*)((byte*)trc + 956) = 0;
		freeMarker(trc);
		BitmapFree(trc);
		mem = (uint)(*(int*)((byte*)trc + 732));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 732) = 0;
		*(int*)((byte*)trc + 736) = 0;
		mem = (uint)(*(int*)((byte*)trc + 740));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 740) = 0;
		*(int*)((byte*)trc + 744) = 0;
		freeText(trc);
		// This slot holds the color-table header that getMapColor reads, so once it is zeroed
		// getMapColor returns 0.
		mem = (uint)(*(int*)((byte*)trc + 1096));
		if (mem != 0)
		{
			MyFree(mem);
		}
		*(int*)((byte*)trc + 1096) = 0;
		mem = (uint)(*(int*)((byte*)trc + 1100));
		if (mem != 0)
		{
			MyFree(mem);
		}
		*(int*)((byte*)trc + 1100) = 0;
		*(int*)((byte*)trc + 1104) = 0;
		mem = (uint)(*(int*)((byte*)trc + 1368));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 1368) = 0;
		*(int*)((byte*)trc + 1372) = 0;
		mem = (uint)(*(int*)((byte*)trc + 1376));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 1376) = 0;
		*(int*)((byte*)trc + 1380) = 0;
		// This pointer has two companion fields, 1140 and 1144, and both are cleared with it.
		mem = (uint)(*(int*)((byte*)trc + 1136));
		if (mem != 0)
		{
			MyFree(mem);
		}
		*(int*)((byte*)trc + 1136) = 0;
		*(int*)((byte*)trc + 1144) = 0;
		*(int*)((byte*)trc + 1140) = 0;
		mem = (uint)(*(int*)((byte*)trc + 1128));
		if (mem != 0)
		{
			MyFree(mem);
		}
		*(int*)((byte*)trc + 1128) = 0;
		*(int*)((byte*)trc + 1132) = 0;
		mem = (uint)(*(int*)((byte*)trc + 1052));
		if (mem != 0)
		{
			MyFree(mem);
		}
		*(int*)((byte*)trc + 1052) = 0;
		*(int*)((byte*)trc + 1056) = 0;
		// From here on the companion field sits below the pointer (pointer 1300, companion 1296),
		// unlike the earlier pairs where it follows the pointer.
		mem = (uint)(*(int*)((byte*)trc + 1300));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 1300) = 0;
		*(int*)((byte*)trc + 1296) = 0;
		mem = (uint)(*(int*)((byte*)trc + 1252));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 1252) = 0;
		*(int*)((byte*)trc + 1248) = 0;
		mem = (uint)(*(int*)((byte*)trc + 1268));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 1268) = 0;
		*(int*)((byte*)trc + 1264) = 0;
		mem = (uint)(*(int*)((byte*)trc + 1260));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 1260) = 0;
		*(int*)((byte*)trc + 1256) = 0;
		mem = (uint)(*(int*)((byte*)trc + 1392));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 1392) = 0;
		*(int*)((byte*)trc + 1388) = 0;
		mem = (uint)(*(int*)((byte*)trc + 872));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 872) = 0;
		*(int*)((byte*)trc + 868) = 0;
		mem = (uint)(*(int*)((byte*)trc + 904));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 904) = 0;
		*(int*)((byte*)trc + 900) = 0;
		mem = (uint)(*(int*)((byte*)trc + 964));
		if (mem != 0)
		{
			free(mem);
		}
		*(int*)((byte*)trc + 964) = 0;
		*(int*)((byte*)trc + 960) = 0;
	}

	/// <summary>
	/// True when the fields at 988, 996, 1000 and 1008 are all non-zero and the fields at 1004 and
	/// 992 agree in being zero or non-zero. Only zero-ness is compared, so values 3 and 7 count as
	/// equal.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool allGrid(TraceStruct* trc)
	{
		return *(int*)((byte*)trc + 988) != 0 && *(int*)((byte*)trc + 996) != 0 && *(int*)((byte*)trc + 1000) != 0 && *(int*)((byte*)trc + 1008) != 0 && ((*(int*)((byte*)trc + 1004) != 0) ? 1 : 0) == ((*(int*)((byte*)trc + 992) != 0) ? 1 : 0);
	}

	/// <summary>
	/// Returns false only when allGrid holds, the byte at 984 equals the 0/1 form of both 1004 and
	/// 992, and the pair at 1012/1016 equals the pair at 88/92; every other case reports a change.
	/// A byte value of 2 at 984 never matches, so it always reports a change.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool changedGrid(TraceStruct* trc)
	{
		if (allGrid(trc))
		{
			byte gridFlag = *((byte*)trc + 984);
			if (gridFlag == ((*(int*)((byte*)trc + 1004) != 0) ? 1 : 0))
			{
				int otherFlag = (*(int*)((byte*)trc + 992) != 0) ? 1 : 0;
				if (gridFlag == otherFlag && *(int*)((byte*)trc + 1012) == *(int*)((byte*)trc + 88) && *(int*)((byte*)trc + 1016) == *(int*)((byte*)trc + 92))
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Creates a memory DC compatible with the drawing DC at 56 and stores it at 1084. No bitmap is
	/// selected into it here.
	/// </summary>
	internal unsafe static void createClrBitmap(TraceStruct* trc)
	{
		*(int*)((byte*)trc + 1084) = CreateCompatibleDC(*(int*)((byte*)trc + 56));
	}

	/// <summary>
	/// Clamps the index to 0..count-1, where count is the short at 1034, and calls newColors first
	/// when the byte at 1081 is set. It then reads four-byte entries that begin 116 bytes into the
	/// header (108 plus 8). The first byte ends up highest: bytes 0x12, 0x34, 0x56 give 0x123456.
	/// With a count of 0 the upper clamp gives -1 and the lower clamp raises it to 0.
	/// </summary>
	internal unsafe static int getMapColor(TraceStruct* trc, int iColor)
	{
		BITMAPV4INFO* info = (BITMAPV4INFO*)(*(int*)((byte*)trc + 1096));
		byte* colors = (byte*)info + 108;
		int maxColor = *(short*)((byte*)trc + 1034) - 1;
		if (iColor > maxColor)
		{
			iColor = maxColor;
		}
		if (iColor < 0)
		{
			iColor = 0;
		}
		if (info == null)
		{
			return 0;
		}
		if (*((byte*)trc + 1081) != 0)
		{
			newColors(trc, false);
		}
		byte* rgb = colors + iColor * 4 + 8;
		return (rgb[0] << 8 | rgb[1]) << 8 | rgb[2];
	}

	/// <summary>
	/// Ends a refresh pass by clearing the active byte at 1157, the limit at 1176 and the start at
	/// 1168, then removes the pending paint. RefreshScans does the same reset before it arms a new
	/// pass.
	/// </summary>
	internal unsafe static void RefreshScansFinished(TraceStruct* trc)
	{
		*((sbyte*)trc + 1157) = 0;
		*(int*)((byte*)trc + 1176) = 0;
		*(int*)((byte*)trc + 1168) = 0;
		CtlRemovePaint(trc);
	}

	/// <summary>
	/// Takes the scans available up to the id at 1192 (zero when CtlMultiScans is not positive),
	/// subtracts the offset at 1196 and the refresh start at 1168, and caps the result at a
	/// positive limit from 1176. A fixed count at 1172 that is zero or more replaces the result
	/// outright. Example: id 50, current id 48 and current scan 10 give 13 available; offset 2 and
	/// start 3 leave 8; a limit of 5 gives 5.
	/// </summary>
	internal unsafe static int RefreshScansCount(TraceStruct* trc)
	{
		int scanId = *(int*)((byte*)trc + 1192);
		int available;
		if (CtlMultiScans(trc) <= 0)
		{
			available = 0;
		}
		else
		{
			// Turns the stored id into a scan index relative to the current scan, then adds one to
			// get a count.
			available = scanId - CtlCurrentScanId(trc) + CtlCurrentScan(trc) + 1;
		}
		int count = available - *(int*)((byte*)trc + 1196) - *(int*)((byte*)trc + 1168);
		int maxScans = *(int*)((byte*)trc + 1176);
		if (maxScans > 0)
		{
			int limited;
			if (maxScans < count)
			{
				limited = maxScans;
			}
			else
			{
				limited = count;
			}
			count = limited;
		}
		int fixedCount = *(int*)((byte*)trc + 1172);
		// RefreshScans sets 1172 to -1 before measuring, so this override is skipped during that
		// call. The value measured then is stored back into 1172.
		if (fixedCount >= 0)
		{
			count = fixedCount;
		}
		return count;
	}

	/// <summary>
	/// Returns the scan index for the id at 1192 shifted back by the offset at 1196.
	/// </summary>
	internal unsafe static int DisplayScanBottom(TraceStruct* trc)
	{
		return CtlScanAtScanId(trc, *(int*)((byte*)trc + 1192) - *(int*)((byte*)trc + 1196));
	}

	/// <summary>
	/// Uses the same availability figure as RefreshScansCount minus only the offset at 1196, capped
	/// at the row count at 1152. The result has no floor at zero, so a positive offset with no
	/// scans gives a negative value.
	/// </summary>
	internal unsafe static int DisplayScans(TraceStruct* trc)
	{
		int scanId = *(int*)((byte*)trc + 1192);
		int available;
		if (CtlMultiScans(trc) <= 0)
		{
			available = 0;
		}
		else
		{
			available = scanId - CtlCurrentScanId(trc) + CtlCurrentScan(trc) + 1;
		}
		int count = available - *(int*)((byte*)trc + 1196);
		int rows = *(int*)((byte*)trc + 1152);
		if (count > rows)
		{
			count = rows;
		}
		return count;
	}

	/// <summary>
	/// Spreads the rows evenly from the bottom edge at 356 up to the top edge at 360 and clamps the
	/// fractional row to 0..shown-1. The row is then counted back from the last scan, less the
	/// offset at 1196. Example: bottom 399, top 0, 100 rows: y 399 gives row 0, and y 0 gives
	/// 39900/400 = 99.75, truncated to 99.
	/// </summary>
	internal unsafe static int DisplayScanAtPix(TraceStruct* trc, int yPix)
	{
		int shown = DisplayScans(trc);
		int total = CtlMultiScans(trc);
		CtlScanAtScanId(trc, *(int*)((byte*)trc + 1192) - *(int*)((byte*)trc + 1196));
		int rows = *(int*)((byte*)trc + 1152);
		// When no rows are laid out, scan 0 is returned without any mapping.
		if (rows <= 0)
		{
			return 0;
		}
		int bottom = *(int*)((byte*)trc + 356);
		double row = (bottom - yPix) * (double)rows / (bottom - *(int*)((byte*)trc + 360) + 1);
		if (row < 0.0)
		{
			row = 0.0;
		}
		double maxRow = shown - 1;
		if (row > maxRow)
		{
			row = maxRow;
		}
		return total - (int)row - *(int*)((byte*)trc + 1196) - 1;
	}

	/// <summary>
	/// Works in the opposite direction to DisplayScanAtPix and returns the pixel at the centre of
	/// the scan's row. It returns -1 when there are no rows or the scan falls outside rows
	/// 0..rows-1. Example: bottom 399, top 0, 100 rows, row 0 gives 399 - 4*0.5 + 0.5 = 397.5,
	/// which dblLimit bounds by the edges and the cast truncates to 397.
	/// </summary>
	internal unsafe static int DisplayPixAtScan(TraceStruct* trc, int iScan)
	{
		DisplayScans(trc);
		int total = CtlMultiScans(trc);
		CtlScanAtScanId(trc, *(int*)((byte*)trc + 1192) - *(int*)((byte*)trc + 1196));
		int rows = *(int*)((byte*)trc + 1152);
		if (rows <= 0)
		{
			return -1;
		}
		int row = total - iScan - *(int*)((byte*)trc + 1196) - 1;
		if (row < 0)
		{
			return -1;
		}
		if (row > rows - 1)
		{
			return -1;
		}
		double bottom = *(int*)((byte*)trc + 356);
		int top = *(int*)((byte*)trc + 360);
		double pix = bottom - (*(int*)((byte*)trc + 356) - top + 1) / (double)rows * (row + 0.5) + 0.5;
		return (int)dblLimit(pix, top, bottom);
	}

	/// <summary>
	/// Looks for the scan nearest dTime only within the shown window, lastScan-shown+1 through
	/// lastScan, and converts it to a pixel row. It returns -1 when nothing is shown or there are
	/// no rows.
	/// </summary>
	internal unsafe static short ScaleScanTime(TraceStruct* trc, double dTime)
	{
		int lastScan = CtlScanAtScanId(trc, *(int*)((byte*)trc + 1192) - *(int*)((byte*)trc + 1196));
		int rows = *(int*)((byte*)trc + 1152);
		int shown = DisplayScans(trc);
		if (shown >= 1 && rows >= 1)
		{
			int iScan = CtlScanAtTimeNear(trc, dTime, lastScan - shown + 1, lastScan, CtlCurrentScan(trc));
			return (short)DisplayPixAtScan(trc, iScan);
		}
		return -1;
	}

	/// <summary>
	/// Computes the same value as RefreshScansCount from the same fields.
	/// </summary>
	internal unsafe static int TraceScansCount(TraceStruct* trc)
	{
		int scanId = *(int*)((byte*)trc + 1192);
		int available;
		if (CtlMultiScans(trc) <= 0)
		{
			available = 0;
		}
		else
		{
			available = scanId - CtlCurrentScanId(trc) + CtlCurrentScan(trc) + 1;
		}
		int count = available - *(int*)((byte*)trc + 1196) - *(int*)((byte*)trc + 1168);
		int maxScans = *(int*)((byte*)trc + 1176);
		if (maxScans > 0)
		{
			int limited;
			if (maxScans < count)
			{
				limited = maxScans;
			}
			else
			{
				limited = count;
			}
			count = limited;
		}
		int fixedCount = *(int*)((byte*)trc + 1172);
		if (fixedCount >= 0)
		{
			count = fixedCount;
		}
		return count;
	}

	/// <summary>
	/// Moves nScans rows in two parallel stores. The first is the bitmap at 1092, whose row stride
	/// is the width at 1148 rounded up to a multiple of four, so width 301 gives 304. The second is
	/// the four-byte-per-scan table at 1120. memmove is used because the source and destination
	/// ranges can overlap.
	/// </summary>
	internal unsafe static void MoveScans(TraceStruct* trc, int iScanDst, int iScanSrc, int nScans)
	{
		byte* bits = (byte*)(*(int*)((byte*)trc + 1092));
		int stride = *(int*)((byte*)trc + 1148) + 3 & -4;
		// While a refresh is active, the anchors at 1164 and 1168 move by the same shift so they
		// keep pointing at the same scans.
		if (*((byte*)trc + 1157) != 0)
		{
			int shift = iScanDst - iScanSrc;
			*(int*)((byte*)trc + 1164) = *(int*)((byte*)trc + 1164) + shift;
			*(int*)((byte*)trc + 1168) = *(int*)((byte*)trc + 1168) + shift;
		}
		// A negative destination is clipped by dropping the leading scans: dst -2, src 5, n 10
		// becomes dst 0, src 7, n 8.
		if (iScanDst < 0)
		{
			iScanSrc -= iScanDst;
			nScans += iScanDst;
			iScanDst = 0;
		}
		int rowsLeft = *(int*)((byte*)trc + 1152) - iScanDst;
		if (nScans > rowsLeft)
		{
			nScans = rowsLeft;
		}
		if (bits != null && nScans > 0)
		{
			memmove(stride * iScanDst + bits, stride * iScanSrc + bits, (uint)(stride * nScans));
		}
		// The table has its own length at 1124, so the count already clipped for the bitmap is
		// clipped again, and the smaller limit applies to the table move.
		int entriesLeft = *(int*)((byte*)trc + 1124) - iScanDst;
		if (nScans > entriesLeft)
		{
			nScans = entriesLeft;
		}
		uint table = (uint)(*(int*)((byte*)trc + 1120));
		if (table != 0 && nScans > 0)
		{
			memmove((void*)(iScanDst * 4 + (int)table), (void*)(iScanSrc * 4 + (int)table), (uint)(nScans << 2));
		}
	}

	/// <summary>
	/// When a refresh is already running, the new range is merged with the pending start at 1168 so
	/// that pending scans stay covered. The old state is then cleared and the start is stored, with
	/// a negative start becoming 0. The count is measured with the fixed count disabled and stored
	/// in 1172, and the anchor at 1164 becomes the id at 1192 minus the offset at 1196.
	/// </summary>
	internal unsafe static void RefreshScans(TraceStruct* trc, int iRefreshScan, int nRefreshMaxScans)
	{
		byte refreshing = *((byte*)trc + 1157);
		if (refreshing != 0 && nRefreshMaxScans > 0)
		{
			int pending = *(int*)((byte*)trc + 1168);
			if (pending < iRefreshScan)
			{
				// Extends the range down to the pending start: pending 3 with a request of 4 scans
				// from 7 becomes 8 scans from 3, covering 3..10.
				nRefreshMaxScans = iRefreshScan - pending + nRefreshMaxScans;
				iRefreshScan = pending;
			}
			// When the pending refresh reaches past the merged end, the count becomes the pending
			// end position, which is its remaining count plus its start.
			if (RefreshScansCount(trc) + *(int*)((byte*)trc + 1168) > iRefreshScan + nRefreshMaxScans)
			{
				nRefreshMaxScans = RefreshScansCount(trc) + *(int*)((byte*)trc + 1168);
			}
		}
		else if (refreshing != 0)
		{
			int pending = *(int*)((byte*)trc + 1168);
			if (pending < iRefreshScan)
			{
				iRefreshScan = pending;
			}
		}
		*((sbyte*)trc + 1157) = 0;
		*(int*)((byte*)trc + 1176) = 0;
		*(int*)((byte*)trc + 1168) = 0;
		CtlRemovePaint(trc);
		int firstScan;
		if (0 <= iRefreshScan)
		{
			firstScan = iRefreshScan;
		}
		else
		{
			firstScan = 0;
		}
		*(int*)((byte*)trc + 1168) = firstScan;
		*(int*)((byte*)trc + 1172) = -1;
		*(int*)((byte*)trc + 1176) = nRefreshMaxScans;
		// 1172 was just set to -1, so RefreshScansCount uses the limit in 1176 and not a stale
		// fixed count.
		int count = RefreshScansCount(trc);
		*(int*)((byte*)trc + 1172) = count;
		*(int*)((byte*)trc + 1164) = *(int*)((byte*)trc + 1192) - *(int*)((byte*)trc + 1196);
		// A negative maximum means RefreshScansCount applies no cap, so the rows after the
		// refreshed range are reinitialised through InitScans.
		if (nRefreshMaxScans < 0)
		{
			int endScan = *(int*)((byte*)trc + 1168) + count;
			InitScans(trc, endScan, *(int*)((byte*)trc + 1152) - endScan, false);
		}
		int active;
		// The refresh stays active only when the field at 1020 equals 1 and at least one scan is
		// left; an active refresh resets 1112.
		if (*(int*)((byte*)trc + 1020) == 1 && count > 0)
		{
			active = 1;
		}
		else
		{
			active = 0;
		}
		byte flag = (byte)active;
		*((byte*)trc + 1157) = flag;
		if (flag != 0)
		{
			*(int*)((byte*)trc + 1112) = 0;
		}
	}

	/// <summary>
	/// Turns the position counted from the end into a forward index, passes -nMaxScans to
	/// CtlScanAtDuration, and turns the result back into a position from the end. Example: with 100
	/// scans, from-end 0 becomes forward 99, and a result of 90 returns 9.
	/// </summary>
	internal unsafe static int ScanFromEndAtDuration(TraceStruct* trc, double* dDuration, int iScanFromEnd, int nMaxScans)
	{
		int total = CtlMultiScans(trc);
		return total - CtlScanAtDuration(trc, dDuration, total - iScanFromEnd - 1, -nMaxScans) - 1;
	}

	/// <summary>
	/// Clears the byte at 1072 only when PlotDataNotify has set the change flag at 1156.
	/// </summary>
	internal unsafe static void ScanWindowInit(TraceStruct* trc)
	{
		if (*((byte*)trc + 1156) != 0)
		{
			*((sbyte*)trc + 1072) = 0;
		}
	}

	/// <summary>
	/// When the field at 1020 is not 1, both ids are set to -1 and the change flag is forced on.
	/// Otherwise the last scan index, floored at 0, goes into 1180 and its id into 1184. The change
	/// flag at 1156 is set when these differ from the pair at 1192/1188. Example: 20 scans with
	/// current scan 19 at id 119 give last 19 and id 119.
	/// </summary>
	internal unsafe static void PlotDataNotify(TraceStruct* trc)
	{
		if (*(int*)((byte*)trc + 1020) != 1)
		{
			*(int*)((byte*)trc + 1188) = -1;
			*(int*)((byte*)trc + 1192) = -1;
			*((sbyte*)trc + 1156) = 1;
			return;
		}
		int current = CtlCurrentScan(trc);
		int lastScan = CtlMultiScans(trc) - 1;
		*(int*)((byte*)trc + 1180) = lastScan;
		if (lastScan < 0)
		{
			*(int*)((byte*)trc + 1180) = 0;
		}
		int newLast = *(int*)((byte*)trc + 1180);
		int newId = newLast - current + CtlCurrentScanId(trc);
		*(int*)((byte*)trc + 1184) = newId;
		int changed;
		if (newId != *(int*)((byte*)trc + 1192) || newLast != *(int*)((byte*)trc + 1188))
		{
			changed = 1;
		}
		else
		{
			changed = 0;
		}
		byte b = (byte)changed;
		*((byte*)trc + 1156) = b;
		// plotColorDataInit runs on a change when the last index is 0, which covers both one scan
		// and no scans because the index is floored.
		if (b != 0 && newLast == 0)
		{
			plotColorDataInit(trc);
		}
	}

	/// <summary>
	/// Derives the plot edges from the rectangle at 80..92. Left and top are copied, while right
	/// and bottom are the far coordinates minus one, so all four are inclusive: 0,0,640,480 gives
	/// right 639 and bottom 479. Each edge is then copied into several fields, including the
	/// 356/360 edges that the scan pixel mapping reads.
	/// </summary>
	internal unsafe static void TraceChanged(TraceStruct* trc)
	{
		*(int*)((byte*)trc + 296) = *(int*)((byte*)trc + 80);
		*(int*)((byte*)trc + 308) = *(int*)((byte*)trc + 80 + 8) - 1;
		*(int*)((byte*)trc + 336) = *(int*)((byte*)trc + 80 + 4);
		*(int*)((byte*)trc + 324) = *(int*)((byte*)trc + 80 + 12) - 1;
		int left = *(int*)((byte*)trc + 296);
		*(int*)((byte*)trc + 348) = left;
		int right = *(int*)((byte*)trc + 308);
		*(int*)((byte*)trc + 352) = right;
		int top = *(int*)((byte*)trc + 336);
		*(int*)((byte*)trc + 360) = top;
		int bottom = *(int*)((byte*)trc + 324);
		*(int*)((byte*)trc + 356) = bottom;
		*(int*)((byte*)trc + 304) = left;
		*(int*)((byte*)trc + 300) = left;
		*(int*)((byte*)trc + 316) = right;
		*(int*)((byte*)trc + 312) = right;
		*(int*)((byte*)trc + 332) = bottom;
		*(int*)((byte*)trc + 328) = bottom;
		*(int*)((byte*)trc + 344) = top;
		*(int*)((byte*)trc + 340) = top;
	}

	internal unsafe static void rescalePage(TraceStruct* trc)
	{
		*(int*)((byte*)trc + 44) = tenInchesWide(trc);
		*(int*)((byte*)trc + 48) = tenInchesHigh(trc);
	}

	internal unsafe static void invertRect(TraceStruct* trc, int Left, int Top, int Width, int Height)
	{
		int hdc = *(int*)((byte*)trc + 56);
		BitBlt(hdc, Left, Top, Width, Height, hdc, Left, Top, 5570569u);
	}

	/// <summary>
	/// Draws only when the byte at 928 is set and the corners at 912/916 and 920/924 differ. Taking
	/// the min and max of each coordinate lets the box be dragged in any direction: (50,10) and
	/// (20,30) give left 20, right 50, top 10, bottom 30. The top and bottom edges start one pixel
	/// right of the left edge and are two pixels shorter than the box.
	/// </summary>
	internal unsafe static void dispBox(TraceStruct* trc)
	{
		if (*((byte*)trc + 928) != 0)
		{
			int x1 = *(int*)((byte*)trc + 912);
			int x2 = *(int*)((byte*)trc + 920);
			int isEmpty;
			if (x1 == x2 && *(int*)((byte*)trc + 916) == *(int*)((byte*)trc + 924))
			{
				isEmpty = 1;
			}
			else
			{
				isEmpty = 0;
			}
			if ((byte)isEmpty == 0)
			{
				int left;
				if (x1 < x2)
				{
					left = x1;
				}
				else
				{
					left = x2;
				}
				int right;
				if (x1 > x2)
				{
					right = x1;
				}
				else
				{
					right = x2;
				}
				int y1 = *(int*)((byte*)trc + 916);
				int y2 = *(int*)((byte*)trc + 924);
				int top;
				if (y1 < y2)
				{
					top = y1;
				}
				else
				{
					top = y2;
				}
				int bottom;
				if (y1 > y2)
				{
					bottom = y1;
				}
				else
				{
					bottom = y2;
				}
				int height = bottom - top;
				int hdcLeft = *(int*)((byte*)trc + 56);
				BitBlt(hdcLeft, left, top, 1, height, hdcLeft, left, top, 5570569u);
				int hdcRight = *(int*)((byte*)trc + 56);
				BitBlt(hdcRight, right, top, -1, height, hdcRight, right, top, 5570569u);
				int inner = left + 1;
				int width = right - left - 2;
				int hdcTop = *(int*)((byte*)trc + 56);
				BitBlt(hdcTop, inner, top, width, 1, hdcTop, inner, top, 5570569u);
				int hdcBottom = *(int*)((byte*)trc + 56);
				BitBlt(hdcBottom, inner, bottom, width, -1, hdcBottom, inner, bottom, 5570569u);
			}
		}
	}

	/// <summary>
	/// Returns the iData-th 160-byte record in the array at 768 and clamps indices above count-1,
	/// with the count at 764. Negative indices, and any index when the count is 0, return the
	/// separate record at 800.
	/// </summary>
	internal unsafe static DataTrace* DataTraceAt(TraceStruct* trc, int iData)
	{
		if (trc == null)
		{
			return null;
		}
		int last = *(int*)((byte*)trc + 764) - 1;
		if (iData > last)
		{
			iData = last;
		}
		int result;
		if (iData < 0)
		{
			result = *(int*)((byte*)trc + 800);
		}
		else
		{
			result = iData * 160 + *(int*)((byte*)trc + 768);
		}
		return (DataTrace*)result;
	}

	/// <summary>
	/// Repeats DataTraceAt's record selection inline and returns true only when the record exists
	/// and its fields at 36 and 44 are both non-zero.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool anyData(TraceStruct* trc, int iData)
	{
		int index = iData;
		if (trc != null)
		{
			int last = *(int*)((byte*)trc + 764) - 1;
			if (iData > last)
			{
				index = last;
			}
			DataTrace* data;
			if (index < 0)
			{
				data = (DataTrace*)(*(int*)((byte*)trc + 800));
			}
			else
			{
				data = (DataTrace*)(index * 160 + *(int*)((byte*)trc + 768));
			}
			if (data != null && *(int*)((byte*)data + 36) != 0 && *(int*)((byte*)data + 44) != 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks indices 0..count-1 and stops at the first one with data; a count of 0 returns false
	/// without reading the record at 800.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool anyTracesData(TraceStruct* trc)
	{
		int index = 0;
		int count = *(int*)((byte*)trc + 764);
		if (0 < count)
		{
			do
			{
				if (anyData(trc, index))
				{
					return true;
				}
				index++;
			}
			while (index < count);
		}
		return false;
	}

	/// <summary>
	/// The _bstr_t points to a 12-byte block holding the wide string at 0, a cached ANSI copy at 4
	/// and a reference count at 8. If the cached ANSI pointer is the very same pointer as s, the
	/// call returns early. Otherwise the old block is released and a new block with count 1 is
	/// built from s. A null allocation raises a COM error.
	/// </summary>
	internal unsafe static _bstr_t* bstrAssign(_bstr_t* b, sbyte* s)
	{
		if (s != null)
		{
			uint data = (uint)(*(int*)b);
			sbyte* current;
			if (data != 0)
			{
				_bstr_t.Data_t* existing = (_bstr_t.Data_t*)data;
				// The ANSI copy is made on first use and cached in the block, so it can be
				// compared by pointer.
				if (*(int*)((byte*)existing + 4) == 0)
				{
					*(int*)((byte*)existing + 4) = (int)ansiFromBstr((char*)*(int*)existing);
				}
				current = (sbyte*)(*(int*)((byte*)existing + 4));
			}
			else
			{
				current = null;
			}
			if (current == s)
			{
				return b;
			}
		}
		uint old = (uint)(*(int*)b);
		if (old != 0)
		{
			bstrDataRelease((_bstr_t.Data_t*)old);
			*(int*)b = 0;
		}
		_bstr_t.Data_t* created = (_bstr_t.Data_t*)@new(12u);
		_bstr_t.Data_t* assigned;
		// The flag lets the finally block delete the new block only when construction did not
		// complete, for example when bstrFromAnsi throws.
		bool constructed = false;
		try
		{
			if (created != null)
			{
				*(int*)((byte*)created + 4) = 0;
				*(int*)((byte*)created + 8) = 1;
				*(int*)created = (int)bstrFromAnsi(s);
				assigned = created;
				constructed = true;
			}
			else
			{
				assigned = null;
				constructed = true;
			}
		}
		finally
		{
			if (!constructed)
			{
				delete(created);
			}
		}
		*(int*)b = (int)assigned;
		if (assigned == null)
		{
			_com_issue_error(-2147024882);
		}
		return b;
	}

	/// <summary>
	/// The four cord predicates are plain set tests; canDrawPartial and the state and pilot setters
	/// repeat the same switches inline.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isCordGroup8To11(int cord)
	{
		int result;
		switch (cord)
		{
		default:
			result = 0;
			break;
		case 8:
		case 9:
		case 10:
		case 11:
			result = 1;
			break;
		}
		return (byte)result != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isCordGroup8Or10(int cord)
	{
		int result;
		switch (cord)
		{
		default:
			result = 0;
			break;
		case 8:
		case 10:
			result = 1;
			break;
		}
		return (byte)result != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isCordGroup2To5Or16(int cord)
	{
		int result;
		switch (cord)
		{
		default:
			result = 0;
			break;
		case 2:
		case 3:
		case 4:
		case 5:
		case 16:
			result = 1;
			break;
		}
		return (byte)result != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isCordGroup12To14(int cord)
	{
		int result;
		switch (cord)
		{
		default:
			result = 0;
			break;
		case 12:
		case 13:
		case 14:
			result = 1;
			break;
		}
		return (byte)result != 0;
	}

	/// <summary>
	/// True when the record's count at 24 is positive but below tracePoints for the same index: 200
	/// of 1001 is partial, while 0 or 1001 is not.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool isPartialData(TraceStruct* trc, int iData)
	{
		DataTrace* data = DataTraceAt(trc, iData);
		int result;
		if (*(int*)((byte*)data + 24) > 0 && *(int*)((byte*)data + 24) < tracePoints(trc, iData))
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return (byte)result != 0;
	}

	/// <summary>
	/// Requires the field at 1020 to be 1. When the record at 800 holds partial data, only cords
	/// 2-5 and 16 allow drawing. Otherwise any cord outside 8-11 and 12-14 allows it.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool canDrawPartial(TraceStruct* trc)
	{
		if (*(int*)((byte*)trc + 1020) != 1)
		{
			return false;
		}
		DataTrace* data = DataTraceAt(trc, -1);
		int partial;
		if (*(int*)((byte*)data + 24) > 0 && *(int*)((byte*)data + 24) < tracePoints(trc, -1))
		{
			partial = 1;
		}
		else
		{
			partial = 0;
		}
		if ((byte)partial != 0)
		{
			int cord = *(int*)((byte*)trc + 128);
			int inGroup;
			switch (cord)
			{
			default:
				inGroup = 0;
				break;
			case 2:
			case 3:
			case 4:
			case 5:
			case 16:
				inGroup = 1;
				break;
			}
			return (byte)inGroup != 0;
		}
		int cordType = *(int*)((byte*)trc + 128);
		int inFirstGroup;
		switch (cordType)
		{
		default:
			inFirstGroup = 0;
			break;
		case 8:
		case 9:
		case 10:
		case 11:
			inFirstGroup = 1;
			break;
		}
		if ((byte)inFirstGroup == 0)
		{
			int inSecondGroup;
			switch (cordType)
			{
			default:
				inSecondGroup = 0;
				break;
			case 12:
			case 13:
			case 14:
				inSecondGroup = 1;
				break;
			}
			if ((byte)inSecondGroup == 0)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the short at 760, or the short at 758 when that value is negative.
	/// </summary>
	internal unsafe static int currentIndex(TraceStruct* trc)
	{
		short value = *(short*)((byte*)trc + 760);
		short result;
		if (value < 0)
		{
			result = *(short*)((byte*)trc + 758);
		}
		else
		{
			result = value;
		}
		return result;
	}

	/// <summary>
	/// Maps true to -1 and false to ~(-1) = 0, the VARIANT_BOOL values.
	/// </summary>
	internal static short VarBool([MarshalAs(UnmanagedType.U1)] bool bVal)
	{
		int value = -1;
		if (!bVal)
		{
			value = ~value;
		}
		return (short)value;
	}

	/// <summary>
	/// Frees the owned memory first, then closes the handle at 8; the handle field is left as it
	/// was.
	/// </summary>
	internal unsafe static void OnTraceDestruct(TraceStruct* trc)
	{
		TraceFree(trc);
		CloseHandle(*(int*)((byte*)trc + 8));
	}

	/// <summary>
	/// Gets a DC for the window at 52 and stores it at both 56 and 64, then opens the control, draw
	/// and annotation phases. TraceUpdateEnd closes them in reverse order and releases the DC at
	/// 56.
	/// </summary>
	internal unsafe static void TraceUpdateBegin(TraceStruct* trc)
	{
		HDC__* result = GetDC(*(int*)((byte*)trc + 52));
		*(int*)((byte*)trc + 56) = (int)result;
		*(int*)((byte*)trc + 64) = (int)result;
		CtlOnDrawBegin(trc);
		DrawBegin(trc);
		AnnotBegin(trc);
	}

	internal unsafe static void TraceUpdateEnd(TraceStruct* trc)
	{
		AnnotEnd(trc);
		DrawEnd(trc);
		CtlOnDrawEnd(trc);
		ReleaseDC(*(int*)((byte*)trc + 52), *(int*)((byte*)trc + 56));
	}

	/// <summary>
	/// Returns twice the count at 736 when the buffer at 732 exists, so 50 entries give 100;
	/// otherwise it returns 0. TraceFree zeroes both fields.
	/// </summary>
	internal unsafe static int TraceGetStateDataLength(TraceStruct* trc)
	{
		int count = *(int*)((byte*)trc + 736);
		if (count >= 1 && *(int*)((byte*)trc + 732) != 0)
		{
			return count << 1;
		}
		return 0;
	}

	/// <summary>
	/// Accepts only an array of type 4, which is read as floats. Any other value frees the state
	/// and, for cords 8 or 10, sets the byte at 865. A valid array is locked, passed with its size
	/// to the float overload, then unlocked.
	/// </summary>
	internal unsafe static void TraceSetStateData(TraceStruct* trc, tagVARIANT* vVal)
	{
		if (!MyArrayIsType(vVal, 4))
		{
			StateFree(trc);
			int cord = *(int*)((byte*)trc + 128);
			int inGroup;
			switch (cord)
			{
			default:
				inGroup = 0;
				break;
			case 8:
			case 10:
				inGroup = 1;
				break;
			}
			if ((byte)inGroup != 0)
			{
				*((sbyte*)trc + 865) = 1;
			}
			return;
		}
		TraceSetStateData(trc, (float*)MyArrayLockPtr(vVal), MyArraySize(vVal));
		MyArrayUnlock(vVal);
	}

	/// <summary>
	/// Follows the same rule as the state length, using the buffer at 740 and the count at 744.
	/// </summary>
	internal unsafe static int TraceGetPilotDataLength(TraceStruct* trc)
	{
		int count = *(int*)((byte*)trc + 744);
		if (count >= 1 && *(int*)((byte*)trc + 740) != 0)
		{
			return count << 1;
		}
		return 0;
	}

	/// <summary>
	/// Follows the same flow as TraceSetStateData, but frees with PilotFree on a wrong type; both
	/// setters set the same byte at 865.
	/// </summary>
	internal unsafe static void TraceSetPilotData(TraceStruct* trc, tagVARIANT* vVal)
	{
		if (!MyArrayIsType(vVal, 4))
		{
			PilotFree(trc);
			int cord = *(int*)((byte*)trc + 128);
			int inGroup;
			switch (cord)
			{
			default:
				inGroup = 0;
				break;
			case 8:
			case 10:
				inGroup = 1;
				break;
			}
			if ((byte)inGroup != 0)
			{
				*((sbyte*)trc + 865) = 1;
			}
			return;
		}
		TraceSetPilotData(trc, (float*)MyArrayLockPtr(vVal), MyArraySize(vVal));
		MyArrayUnlock(vVal);
	}

	/// <summary>
	/// The short at 1034 is the same count that clamps getMapColor; negative or zero values report
	/// 0.
	/// </summary>
	internal unsafe static int TraceGetMapColorLength(TraceStruct* trc)
	{
		short count = *(short*)((byte*)trc + 1034);
		if (count < 1)
		{
			return 0;
		}
		return count;
	}

	/// <summary>
	/// Reports the user color count at 1056 only when the array at 1052 exists.
	/// </summary>
	internal unsafe static int TraceGetMapUserColorLength(TraceStruct* trc)
	{
		int count = *(int*)((byte*)trc + 1056);
		if (count >= 1 && *(int*)((byte*)trc + 1052) != 0)
		{
			return count;
		}
		return 0;
	}

	/// <summary>
	/// Copies the stored user colors to pDst as element type vtType; nothing is written when either
	/// the count or the array is missing.
	/// </summary>
	internal unsafe static void TraceGetMapUserColorArr(TraceStruct* trc, void* pDst, int nCnt, short vtType)
	{
		int count = *(int*)((byte*)trc + 1056);
		if (count >= 1)
		{
			uint colors = (uint)(*(int*)((byte*)trc + 1052));
			if (colors != 0)
			{
				MyArrayCopy(pDst, vtType, colors, 3, count, 3);
			}
		}
	}

	/// <summary>
	/// Locks the variant array, passes its pointer, size and element type to the pointer overload,
	/// then unlocks it.
	/// </summary>
	internal unsafe static void TraceSetMapUserColorArr(TraceStruct* trc, tagVARIANT* newVal)
	{
		TraceSetMapUserColorArr(trc, MyArrayLockPtr(newVal), MyArraySize(newVal), MyArrayType(newVal));
		MyArrayUnlock(newVal);
	}
}
}

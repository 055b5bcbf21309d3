/*
 * Converts trace data coordinates to screen pixels and manages the heap blocks of a TraceStruct,
 * whose fields are all reached through raw byte offsets. scaleInit derives an x and a y scale and
 * an origin and stores them in the struct. scalePart, scaleNoRng, scaleXVal and scale read those
 * stored values back, so scaleInit has to run after the axis limits or plot rectangle change and
 * before any conversion. On a paired trace, a point whose x index is odd goes to the bottom half
 * and uses the negated y scale. Small predicates classify the trace by coordinate type, bar width
 * and point count, and each Free helper releases its block and zeroes the pointer and its
 * companion fields, so a repeated call frees nothing.
 */
namespace Agilent.SA.Graph.DrawEngine {
using System;

internal partial class Module1 {

/// <summary>
/// Sets the x log flag and draw mode in the struct, then stores pixels per data unit (per log10
/// unit on a log axis), the data value at the left edge, and the left edge pixel at 0x250. xMin and
/// xMax are written back when widened. Linear example: pixels 100 to 600 and data 0 to 1000 give a
/// scale of 0.5, and x = 200 maps to 100 + 200 * 0.5 = 200.
/// </summary>
internal static unsafe void xScaleInit(TraceStruct* trc, double* xMin, double* xMax) {
    double span;
    double margin;
    double ratio = 1.0;
    int zones = 0;

    *(bool*)((int)trc + 0x238) = isXLogCoord(trc);
    *(int*)((int)trc + 0x36C) = graphDrawMode(trc);
    // Widens a zero-width range so the scale never divides by zero. For example, 50..50 becomes
    // 45..55, and 0..0 falls back to a margin of 1, giving -1..1.
    if (Math.Abs(*xMax - *xMin) < 1.0E-30) {
        margin = Math.Abs(*xMax * 0.1);
        if (margin == 0.0) {
            margin = 1.0;
        }
        *xMax = *xMax + margin;
        *xMin = *xMin - margin;
    }
    // Draw mode 3 lays the axis out in zones, one per data index, with half a zone of margin at
    // each end.
    bool zoned = *(int*)((int)trc + 0x36C) == 3;
    if (zoned) {
        // On a paired trace each zone holds a top and a bottom index, so the index count is
        // halved.
        zones = x2inx(trc, *xMax, -1) - x2inx(trc, *xMin, -1);
        if (*(byte*)((int)trc + 0xBD) != 0) {
            zones = zones / 2;
        }
        if (zones > 0) {
            // Stretches the span by one extra zone. With 4 zones the ratio is 1.25, and the span
            // covers 5 zone widths.
            ratio = (zones + 1.0) / zones;
        } else {
            ratio = 1.0;
        }
        // This is the pixel width of one zone, using the same plot width as the x scale.
        int zoneWidth = (*(int*)((int)trc + 0x134) - *(int*)((int)trc + 0x128)) / (zones + 1);
        // The gap is a tenth of the zone width, and at least 1 pixel once a zone is 3 or more
        // pixels wide. A zone of 25 gives 2, 7 gives 1, and 2 gives 0. Outside zoned mode the gap
        // field is left untouched.
        if (*(int*)((int)trc + 0x370) == 2) {
            int gap = zoneWidth / 10;
            *(int*)((int)trc + 0x23C) = gap;
            if (gap == 0 && zoneWidth >= 3) {
                *(int*)((int)trc + 0x23C) = 1;
            }
        } else {
            *(int*)((int)trc + 0x23C) = 0;
        }
    }
    // Log axis: the span and origin are measured in log10 units of the limits.
    if (*(byte*)((int)trc + 0x238) != 0) {
        span = myLog10(*xMax) - myLog10(*xMin);
        if (zoned) {
            span = span * ratio;
        }
        // A zero span falls back to a scale of 1.0 instead of dividing by zero.
        if (span != 0.0) {
            *(double*)((int)trc + 0x240) = (*(int*)((int)trc + 0x134) - *(int*)((int)trc + 0x128)) / span;
        } else {
            *(double*)((int)trc + 0x240) = 1.0;
        }
        double logMin = myLog10(*xMin);
        *(double*)((int)trc + 0x248) = logMin;
        // Moves the origin back by half a zone. With 4 zones over a span S, the stretched span is
        // 1.25S, and one fifth of it halved is S/8.
        if (zoned && zones > 0) {
            *(double*)((int)trc + 0x248) = logMin - span / ((zones + 1) * 2.0);
        }
    } else {
        // Linear axis: the same steps as the log branch, applied to the raw limits.
        span = *xMax - *xMin;
        if (zoned) {
            span = span * ratio;
        }
        if (span != 0.0) {
            *(double*)((int)trc + 0x240) = (*(int*)((int)trc + 0x134) - *(int*)((int)trc + 0x128)) / span;
        } else {
            *(double*)((int)trc + 0x240) = 1.0;
        }
        double linMin = *xMin;
        *(double*)((int)trc + 0x248) = linMin;
        if (zoned && zones > 0) {
            *(double*)((int)trc + 0x248) = linMin - span / ((zones + 1) * 2.0);
        }
    }
    *(short*)((int)trc + 0x250) = (short)*(int*)((int)trc + 0x128);
}

/// <summary>
/// Stores the y scale at 0x258, the data value at the origin at 0x260 and the origin pixel row at
/// 0x268. Example: lowest row 400, highest row 100 and y from 0 to 10 give a height of -300 and a
/// scale of -30, so y = 5 lands on 400 - 150 = 250.
/// </summary>
internal static unsafe void yScaleInit(TraceStruct* trc) {
    double height;
    double margin;
    double span;
    // Screen y grows downward. 0x144 holds the pixel row of the lowest y value and 0x150 that of
    // the highest, so the height is negative and the scale runs upward from the lowest row.
    int lowestYRow = *(int*)((int)trc + 0x144);

    height = *(int*)((int)trc + 0x150) - lowestYRow;
    // Same zero-width widening as the x axis, written into the struct limits at 0x210 and 0x218.
    if (Math.Abs(*(double*)((int)trc + 0x218) - *(double*)((int)trc + 0x210)) < 1.0E-30) {
        margin = Math.Abs(*(double*)((int)trc + 0x218) * 0.1);
        if (margin == 0.0) {
            margin = 1.0;
        }
        *(double*)((int)trc + 0x218) = margin + *(double*)((int)trc + 0x218);
        *(double*)((int)trc + 0x210) = *(double*)((int)trc + 0x210) - margin;
    }
    *(double*)((int)trc + 0x258) = 1.0;
    *(double*)((int)trc + 0x268) = lowestYRow;
    // On a paired trace, each half gets half the height, and the origin moves to the middle line.
    // The top half then draws upward from the middle with that negative scale, and the bottom
    // half uses the negated scale.
    if (*(byte*)((int)trc + 0xBD) != 0) {
        height = height * 0.5;
        *(double*)((int)trc + 0x268) = lowestYRow + height;
    }
    // Coordinate type 3 scales y by log10.
    if (*(int*)((int)trc + 0x80) == 3) {
        span = myLog10(*(double*)((int)trc + 0x218)) - myLog10(*(double*)((int)trc + 0x210));
        // The scale keeps its default of 1.0 when the span is zero.
        if (span != 0.0) {
            *(double*)((int)trc + 0x258) = height / span;
        }
        *(double*)((int)trc + 0x260) = myLog10(*(double*)((int)trc + 0x210));
    } else {
        span = *(double*)((int)trc + 0x218) - *(double*)((int)trc + 0x210);
        if (span != 0.0) {
            *(double*)((int)trc + 0x258) = height / span;
        }
        *(double*)((int)trc + 0x260) = *(double*)((int)trc + 0x210);
    }
}

/// <summary>
/// A null trace is ignored. The struct's own x limits are passed in, so any widening done by
/// xScaleInit stays in the struct.
/// </summary>
internal static unsafe void scaleInit(TraceStruct* trc) {
    if (trc != null) {
        xScaleInit(trc, ((double*) ((int)trc + 0x200)), ((double*) ((int)trc + 0x208)));
        yScaleInit(trc);
    }
}

/// <summary>
/// A point belongs to the bottom half only when the pair flag is set and x falls on an odd index.
/// </summary>
internal static unsafe bool isScalePairBottom(TraceStruct* trc, double x) {
    return *(byte*)((int)trc + 0xBD) != 0 && (x2inx(trc, x, -1) & 1) == 1;
}

/// <summary>
/// The bottom half uses the negated scale so it draws downward from the middle line.
/// </summary>
internal static unsafe double yRatioPair(TraceStruct* trc, bool bScalePairBottom) {
    if (bScalePairBottom) {
        return -*(double*)((int)trc + 0x258);
    }
    return *(double*)((int)trc + 0x258);
}

/// <summary>
/// Combines the two methods above: the pair test on x, then the matching scale sign.
/// </summary>
internal static unsafe double yRatioPairX(TraceStruct* trc, double x) {
    if (*(byte*)((int)trc + 0xBD) != 0 && (x2inx(trc, x, -1) & 1) == 1) {
        return -*(double*)((int)trc + 0x258);
    }
    return *(double*)((int)trc + 0x258);
}

/// <summary>
/// Converts x and y in place to unrounded pixel doubles, with no clipping. A null trace yields 0,0.
/// </summary>
internal static unsafe void scalePart(TraceStruct* trc, double* x, double* y) {
    if (trc == null) {
        *y = 0.0;
        *x = 0.0;
        return;
    }
    // The pair test here is given the data x before it is converted to pixels.
    double yScale = yRatioPairX(trc, *x);
    if (*(byte*)((int)trc + 0x238) != 0) {
        *x = (myLog10(*x) - *(double*)((int)trc + 0x248)) * *(double*)((int)trc + 0x240) + *(short*)((int)trc + 0x250);
    } else {
        *x = (*x - *(double*)((int)trc + 0x248)) * *(double*)((int)trc + 0x240) + *(short*)((int)trc + 0x250);
    }
    if (*(int*)((int)trc + 0x80) == 3) {
        *y = (myLog10(*y) - *(double*)((int)trc + 0x260)) * yScale + *(double*)((int)trc + 0x268);
    } else {
        *y = (*y - *(double*)((int)trc + 0x260)) * yScale + *(double*)((int)trc + 0x268);
    }
}

/// <summary>
/// Does the same conversion as scalePart but rounds through double2Short into shorts, without
/// clipping.
/// </summary>
internal static unsafe void scaleNoRng(TraceStruct* trc, double x, double y, short* xPhy, short* yPhy) {
    if (trc == null) {
        *yPhy = 0;
        *xPhy = 0;
        return;
    }
    double yScale = yRatioPairX(trc, x);
    if (*(byte*)((int)trc + 0x238) != 0) {
        x = (myLog10(x) - *(double*)((int)trc + 0x248)) * *(double*)((int)trc + 0x240) + *(short*)((int)trc + 0x250);
    } else {
        x = (x - *(double*)((int)trc + 0x248)) * *(double*)((int)trc + 0x240) + *(short*)((int)trc + 0x250);
    }
    if (*(int*)((int)trc + 0x80) == 3) {
        y = (myLog10(y) - *(double*)((int)trc + 0x260)) * yScale + *(double*)((int)trc + 0x268);
    } else {
        y = (y - *(double*)((int)trc + 0x260)) * yScale + *(double*)((int)trc + 0x268);
    }
    *xPhy = double2Short(x);
    *yPhy = double2Short(y);
}

/// <summary>
/// Converts x alone and clamps it to the columns at 0x15C and 0x160. It returns true when clamped,
/// and also for a null trace.
/// </summary>
internal static unsafe bool scaleXVal(TraceStruct* trc, double x, short* xPhy) {
    bool clipped = false;
    if (trc == null) {
        *xPhy = 0;
        return true;
    }
    // A bottom-half x is shifted back by xDeltaData before scaling.
    if (*(byte*)((int)trc + 0xBD) != 0 && (x2inx(trc, x, -1) & 1) == 1) {
        x = x - xDeltaData(trc, -1);
    }
    if (*(byte*)((int)trc + 0x238) != 0) {
        x = (myLog10(x) - *(double*)((int)trc + 0x248)) * *(double*)((int)trc + 0x240) + *(short*)((int)trc + 0x250);
    } else {
        x = (x - *(double*)((int)trc + 0x248)) * *(double*)((int)trc + 0x240) + *(short*)((int)trc + 0x250);
    }
    double left = *(int*)((int)trc + 0x15C);
    if (x < left) {
        x = left;
        clipped = true;
    }
    double right = *(int*)((int)trc + 0x160);
    if (x > right) {
        x = right;
        clipped = true;
    }
    *xPhy = (short)(int)(x + 0.5);
    return clipped;
}

/// <summary>
/// Converts a point, reports clipped whenever it falls outside the plot rectangle, and returns true
/// for a null trace.
/// </summary>
internal static unsafe bool scale(TraceStruct* trc, double x, double y, short* xPhy, short* yPhy) {
    bool clipped = false;
    if (trc == null) {
        *yPhy = 0;
        *xPhy = 0;
        return true;
    }
    bool pairBottom = *(byte*)((int)trc + 0xBD) != 0 && (x2inx(trc, x, -1) & 1) == 1;
    double yScale;
    if (pairBottom) {
        yScale = -*(double*)((int)trc + 0x258);
    } else {
        yScale = *(double*)((int)trc + 0x258);
    }
    double xLow = *(int*)((int)trc + 0x15C);
    double xHigh = *(int*)((int)trc + 0x160);
    double yHigh = *(int*)((int)trc + 0x164);
    double yLow = *(int*)((int)trc + 0x168);
    // In clip mode 2 the clamp limits widen to the short range. An off-plot point then keeps its
    // computed position but is still reported as clipped. The upper bound of 32766.5 rounds to
    // 32767.
    if (*(int*)((int)trc + 0x380) == 2) {
        yHigh = 32766.5;
        xHigh = 32766.5;
        yLow = -32768.0;
        xLow = -32768.0;
    }
    // The pair test was done on the unshifted x, before this shift.
    if (pairBottom) {
        x = x - xDeltaData(trc, -1);
    }
    if (*(byte*)((int)trc + 0x238) != 0) {
        x = (myLog10(x) - *(double*)((int)trc + 0x248)) * *(double*)((int)trc + 0x240) + *(short*)((int)trc + 0x250);
    } else {
        x = (x - *(double*)((int)trc + 0x248)) * *(double*)((int)trc + 0x240) + *(short*)((int)trc + 0x250);
    }
    // The flag is tested against the plot edge, but the value is only pulled back to xLow, which
    // equals that edge unless clip mode 2 widened it.
    if (x < *(int*)((int)trc + 0x15C)) {
        if (x < xLow) {
            x = xLow;
        }
        clipped = true;
    }
    if (x > *(int*)((int)trc + 0x160)) {
        if (x > xHigh) {
            x = xHigh;
        }
        clipped = true;
    }
    *xPhy = (short)(int)(x + 0.5);
    double yOrigin = *(double*)((int)trc + 0x268);
    if (*(int*)((int)trc + 0x80) == 3) {
        y = (myLog10(y) - *(double*)((int)trc + 0x260)) * yScale + yOrigin;
    } else {
        y = (y - *(double*)((int)trc + 0x260)) * yScale + yOrigin;
    }
    // With y growing downward, 0x168 is the top row and 0x164 the bottom row.
    if (y < *(int*)((int)trc + 0x168)) {
        if (y < yLow) {
            y = yLow;
        }
        clipped = true;
    }
    if (y > *(int*)((int)trc + 0x164)) {
        if (y > yHigh) {
            y = yHigh;
        }
        clipped = true;
    }
    // On a paired trace, each half is kept on its own side of the middle line. The top half may
    // not go below it, and the bottom half may not go above it.
    if (*(byte*)((int)trc + 0xBD) != 0) {
        if (pairBottom) {
            if (y < yOrigin) {
                y = yOrigin;
                clipped = true;
            }
        } else if (y > yOrigin) {
            y = yOrigin;
            clipped = true;
        }
    }
    *yPhy = (short)(int)(y + 0.5);
    return clipped;
}

/// <summary>
/// Converts a whole block, x first and then y. The field at 0x6C is passed by address so
/// yScalePointBlock can read or update it.
/// </summary>
internal static unsafe void scalePointBlock(TraceStruct* trc, point* pt, tagPOINT* phy, int nCnt, int nIncr) {
    if (trc != null) {
        xScalePointBlock(trc, pt, phy, nCnt, nIncr);
        yScalePointBlock(trc, pt, phy, nCnt, nIncr, ((int*) ((int)trc + 0x6C)));
    }
}

internal static bool isCordType8To11(int cord) {
    switch (cord) {
    case 8:
    case 9:
    case 10:
    case 11:
        return true;
    }
    return false;
}

internal static bool isCordType2To5Or16(int cord) {
    switch (cord) {
    case 2:
    case 3:
    case 4:
    case 5:
    case 16:
        return true;
    }
    return false;
}

/// <summary>
/// Returns 0 for no width and at least 1 pixel for any positive width below 1. Wider values go
/// through double2Short.
/// </summary>
internal static unsafe short barWidthPixels(TraceStruct* trc) {
    if (*(float*)((int)trc + 0xB8) <= 0f) {
        return 0;
    }
    if (*(float*)((int)trc + 0xB8) < 1f) {
        return 1;
    }
    return double2Short(*(float*)((int)trc + 0xB8));
}

/// <summary>
/// Needs the count at 0x338 to be at least 1 and a positive width. Widths of 1 or more must still
/// convert to at least one pixel.
/// </summary>
internal static unsafe bool hasBarWidth(TraceStruct* trc) {
    if (*(short*)((int)trc + 0x338) < 1 || *(float*)((int)trc + 0xB8) <= 0f) {
        return false;
    }
    if (!(*(float*)((int)trc + 0xB8) < 1f)) {
        short pxWide = double2Short(*(float*)((int)trc + 0xB8));
        if (pxWide < 1) {
            return false;
        }
    }
    return true;
}

internal static bool isCordType12To14(int cord) {
    switch (cord) {
    case 12:
    case 13:
    case 14:
        return true;
    }
    return false;
}

/// <summary>
/// An index past the end is clamped to the last data trace. A negative index selects the current
/// block set by setBlockTrc, and other indexes step through 160-byte entries from the base at
/// 0x300. The point count sits at +0x18.
/// </summary>
internal static unsafe bool hasGraphPoints(TraceStruct* trc, int iData) {
    int nPt = iData;
    DataTrace* dataTrc;
    if (trc == null) {
        dataTrc = null;
    } else {
        int last = *(int*)((int)trc + 0x2FC) - 1;
        if (iData > last) {
            nPt = last;
        }
        if (nPt < 0) {
            dataTrc = (DataTrace*)*(int*)((int)trc + 0x320);
        } else {
            dataTrc = (DataTrace*)(nPt * 160 + *(int*)((int)trc + 0x300));
        }
    }
    return *(int*)((int)dataTrc + 0x18) > 0;
}

/// <summary>
/// The trace is partial when it has some points but fewer than tracePoints reports.
/// </summary>
internal static unsafe bool hasPartialGraphPoints(TraceStruct* trc, int iData) {
    int nPt = iData;
    DataTrace* dataTrc;
    if (trc == null) {
        dataTrc = null;
    } else {
        int last = *(int*)((int)trc + 0x2FC) - 1;
        if (iData > last) {
            nPt = last;
        }
        if (nPt < 0) {
            dataTrc = (DataTrace*)*(int*)((int)trc + 0x320);
        } else {
            dataTrc = (DataTrace*)(nPt * 160 + *(int*)((int)trc + 0x300));
        }
    }
    return *(int*)((int)dataTrc + 0x18) > 0 && *(int*)((int)dataTrc + 0x18) < tracePoints(trc, iData);
}

internal static unsafe bool isEmptyBarTrace(TraceStruct* trc) {
    return hasBarWidth(trc) && !hasGraphPoints(trc, -1) && isCordType12To14(*(int*)((int)trc + 0x80));
}

/// <summary>
/// Incremental drawing needs the mode at 0x3FC to be 1. Partial data then allows only types 2 to 5
/// and 16, and full data excludes types 8 to 14.
/// </summary>
internal static unsafe bool canDrawIncrementally(TraceStruct* trc) {
    if (*(int*)((int)trc + 0x3FC) != 1) {
        return false;
    }
    int cord = *(int*)((int)trc + 0x80);
    if (hasPartialGraphPoints(trc, -1)) {
        return isCordType2To5Or16(cord);
    }
    return !isCordType8To11(cord) && !isCordType12To14(cord);
}

internal static unsafe bool useBarMemory(TraceStruct* trc) {
    if (trc == null) {
        return false;
    }
    return hasBarWidth(trc) && !isEmptyBarTrace(trc) && *(byte*)((int)trc + 0x38C) != 0;
}

/// <summary>
/// The trace counts as averaged when the current data has points and the count at 0x350 is nonzero.
/// </summary>
internal static unsafe bool hasAveragedPoints(TraceStruct* trc, int iData) {
    int nPt = iData;
    DataTrace* dataTrc;
    if (trc == null) {
        dataTrc = null;
    } else {
        int last = *(int*)((int)trc + 0x2FC) - 1;
        if (iData > last) {
            nPt = last;
        }
        if (nPt < 0) {
            dataTrc = (DataTrace*)*(int*)((int)trc + 0x320);
        } else {
            dataTrc = (DataTrace*)(nPt * 160 + *(int*)((int)trc + 0x300));
        }
    }
    return *(int*)((int)dataTrc + 0x18) > 0 && *(int*)((int)trc + 0x350) != 0;
}

/// <summary>
/// The range is empty when both coordinate pairs match exactly.
/// </summary>
internal static unsafe bool isRangeEmpty(TraceStruct* trc) {
    return *(int*)((int)trc + 0x390) == *(int*)((int)trc + 0x398) && *(int*)((int)trc + 0x394) == *(int*)((int)trc + 0x39C);
}

internal static bool toBool(int bVal) {
    return bVal != 0;
}

internal static unsafe double CurrentScanTime(TraceStruct* trc) {
    return CtlTimeAtScan(trc, CtlCurrentScan(trc));
}

/// <summary>
/// Example: with current id 20 and current scan 3, id 18 gives 18 - 20 + 3 + 1 = 2. Without
/// multiple scans the result is 0.
/// </summary>
internal static unsafe int MultiScansFromId(TraceStruct* trc, int iScanId) {
    if (CtlMultiScans(trc) <= 0) {
        return 0;
    }
    return iScanId - CtlCurrentScanId(trc) + CtlCurrentScan(trc) + 1;
}

/// <summary>
/// The scan id is counted back from the value at 0x48C.
/// </summary>
internal static unsafe bool LoadTrcDataAtScan(TraceStruct* trc, int iScan, int iDataOffset) {
    int iScanId = *(int*)((int)trc + 0x48C) - iScan;
    return LoadTrcDataAtScanId(trc, iScanId, iDataOffset);
}

/// <summary>
/// Clamps the division count to the range 1 to 100.
/// </summary>
internal static unsafe int trcYDiv(TraceStruct* trc) {
    short divs = *(short*)((int)trc + 244);
    if (divs < 1) {
        return 1;
    }
    if (divs > 100) {
        return 100;
    }
    return divs;
}

/// <summary>
/// Clamps to the range 1e-30 to 1e+30. A NaN passes both tests and is returned unchanged.
/// </summary>
internal static unsafe double trcYPerDiv(TraceStruct* trc) {
    if (*(float*)((int)trc + 248) < 1.0E-30) {
        return 1.0E-30;
    }
    if (*(float*)((int)trc + 248) > 1.0E+30) {
        return 1.0E+30;
    }
    return *(float*)((int)trc + 248);
}

internal static unsafe int trcXDiv(TraceStruct* trc) {
    short divs = *(short*)((int)trc + 228);
    if (divs < 1) {
        return 1;
    }
    if (divs > 100) {
        return 100;
    }
    return divs;
}

internal static unsafe double trcXPerDiv(TraceStruct* trc) {
    if (*(float*)((int)trc + 232) < 1.0E-30) {
        return 1.0E-30;
    }
    if (*(float*)((int)trc + 232) > 1.0E+30) {
        return 1.0E+30;
    }
    return *(float*)((int)trc + 232);
}

/// <summary>
/// Frees both blocks and zeroes their pointers along with the field that follows them.
/// </summary>
internal static unsafe void ScaleFree(TraceStruct* trc) {
    void* buffer = (void*)*(uint*)((int)trc + 948);
    if (buffer != null) {
        free(buffer);
    }
    void* buffer2 = (void*)*(uint*)((int)trc + 952);
    if (buffer2 != null) {
        free(buffer2);
    }
    *(int*)((int)trc + 948) = 0;
    *(int*)((int)trc + 952) = 0;
    *(int*)((int)trc + 956) = 0;
    return;
}

internal static unsafe void StateFree(TraceStruct* trc) {
    void* buffer = (void*)*(uint*)((int)trc + 732);
    if (buffer != null) {
        free(buffer);
    }
    *(int*)((int)trc + 732) = 0;
    *(int*)((int)trc + 736) = 0;
    return;
}

internal static unsafe void PilotFree(TraceStruct* trc) {
    void* buffer = (void*)*(uint*)((int)trc + 740);
    if (buffer != null) {
        free(buffer);
    }
    *(int*)((int)trc + 740) = 0;
    *(int*)((int)trc + 744) = 0;
    return;
}

/// <summary>
/// Uses the same clamped lookup as hasGraphPoints and returns the point array pointer at +0x2C.
/// </summary>
internal static unsafe point* cordTrace(TraceStruct* trc, int iTrc) {
    int nTrc = iTrc;
    DataTrace* dataTrc;
    if (trc == null) {
        dataTrc = null;
    } else {
        int last = *(int*)((int)trc + 0x2FC) - 1;
        if (iTrc > last) {
            nTrc = last;
        }
        if (nTrc < 0) {
            dataTrc = (DataTrace*)*(int*)((int)trc + 0x320);
        } else {
            dataTrc = (DataTrace*)(nTrc * 160 + *(int*)((int)trc + 0x300));
        }
    }
    return (point*)*(int*)((int)dataTrc + 0x2C);
}

/// <summary>
/// Clamps the index to the range 0 to last. With no data traces, last is -1, so the stored index is
/// -1 and the block pointer is null.
/// </summary>
internal static unsafe void setBlockTrc(TraceStruct* trc, int iTrc) {
    if (iTrc < 0) {
        iTrc = 0;
    }
    int last = *(int*)((int)trc + 0x2FC) - 1;
    if (iTrc > last) {
        iTrc = last;
    }
    *(int*)((int)trc + 0x324) = iTrc;
    DataTrace* block;
    if (iTrc < 0) {
        block = null;
    } else {
        block = (DataTrace*)(iTrc * 160 + *(int*)((int)trc + 0x300));
    }
    *(int*)((int)trc + 0x320) = (int)block;
}

/// <summary>
/// Releases the copy block and its two fields first, then the array block, zeroing each pointer.
/// </summary>
internal static unsafe void ColorsCopyFree(TraceStruct* trc) {
    uint copy = (uint) *(int*)((int)trc + 0x470);
    if (copy != 0) {
        MyFree(copy);
    }
    *(int*)((int)trc + 0x470) = 0;
    *(int*)((int)trc + 0x478) = 0;
    *(int*)((int)trc + 0x474) = 0;
    uint array = (uint) *(int*)((int)trc + 0x468);
    if (array != 0) {
        MyFree(array);
    }
    *(int*)((int)trc + 0x468) = 0;
    *(int*)((int)trc + 0x46C) = 0;
}

/// <summary>
/// Rounds the byte count up to a multiple of 4. For example, 13 becomes 16 and 16 stays 16.
/// </summary>
internal static unsafe int BytesOneScan(TraceStruct* trc) {
    return (*(int*)((int)trc + 0x47C) + 0x3) & -0x4;
}

/// <summary>
/// Multiplies the 4-byte-aligned size of one scan by the scan count at 0x480.
/// </summary>
internal static unsafe int BytesAllScans(TraceStruct* trc) {
    return ((*(int*)((int)trc + 0x47C) + 0x3) & -0x4) * *(int*)((int)trc + 0x480);
}

internal static unsafe int MapBytesOneScan(TraceStruct* trc) {
    return (*(int*)((int)trc + 0x47C) + 0x3) & -0x4;
}

internal static unsafe void BarColorFree(TraceStruct* trc) {
    void* buffer = (void*)*(uint*)((int)trc + 0x558);
    if (buffer != null) {
        free(buffer);
    }
    *(int*)((int)trc + 0x558) = 0;
    *(int*)((int)trc + 0x55C) = 0;
    return;
}

internal static unsafe void BarDataFree(TraceStruct* trc) {
    void* buffer = (void*)*(uint*)((int)trc + 832);
    if (buffer != null) {
        free(buffer);
    }
    *(int*)((int)trc + 832) = 0;
    *(int*)((int)trc + 836) = 0;
    return;
}

internal static unsafe void BarColorInxFree(TraceStruct* trc) {
    void* buffer = (void*)*(uint*)((int)trc + 840);
    if (buffer != null) {
        free(buffer);
    }
    *(int*)((int)trc + 840) = 0;
    *(int*)((int)trc + 844) = 0;
    return;
}

/// <summary>
/// Frees one data trace's block at +112 and zeroes its pointer and the field after it.
/// </summary>
internal static unsafe void DataTraceDispRgnFree(TraceStruct* trc, DataTrace* dataTrc) {
    void* buffer = (void*)*(uint*)((int)dataTrc + 112);
    if (buffer != null) {
        free(buffer);
    }
    *(int*)((int)dataTrc + 112) = 0;
    *(int*)((int)dataTrc + 116) = 0;
    return;
}

/// <summary>
/// Applies the same release as DataTraceDispRgnFree to every data trace in turn.
/// </summary>
internal static unsafe void DispRgnDataFree(TraceStruct* trc) {
    for (int i = 0; i < *(int*)((int)trc + 0x2FC); i++) {
        DataTrace* dataTrc = (DataTrace*)(i * 160 + *(int*)((int)trc + 0x300));
        void* buffer = (void*)*(uint*)((int)dataTrc + 112);
        if (buffer != null) {
            free(buffer);
        }
        *(int*)((int)dataTrc + 112) = 0;
        *(int*)((int)dataTrc + 116) = 0;
    }
    return;
}

internal static unsafe void DataTraceAltRgnFree(TraceStruct* trc, DataTrace* dataTrc) {
    void* buffer = (void*)*(uint*)((int)dataTrc + 120);
    if (buffer != null) {
        free(buffer);
    }
    *(int*)((int)dataTrc + 120) = 0;
    *(int*)((int)dataTrc + 124) = 0;
    return;
}

/// <summary>
/// Releases the +120 block of every data trace, as DataTraceAltRgnFree does for one.
/// </summary>
internal static unsafe void AltRgnDataFree(TraceStruct* trc) {
    for (int i = 0; i < *(int*)((int)trc + 0x2FC); i++) {
        DataTrace* dataTrc = (DataTrace*)(i * 160 + *(int*)((int)trc + 0x300));
        void* buffer = (void*)*(uint*)((int)dataTrc + 120);
        if (buffer != null) {
            free(buffer);
        }
        *(int*)((int)dataTrc + 120) = 0;
        *(int*)((int)dataTrc + 124) = 0;
    }
    return;
}

internal static unsafe void DataTraceMgnRgnFree(TraceStruct* trc, DataTrace* dataTrc) {
    void* buffer = (void*)*(uint*)((int)dataTrc + 136);
    if (buffer != null) {
        free(buffer);
    }
    *(int*)((int)dataTrc + 136) = 0;
    *(int*)((int)dataTrc + 140) = 0;
    return;
}

/// <summary>
/// Releases the +136 block of every data trace, as DataTraceMgnRgnFree does for one.
/// </summary>
internal static unsafe void MgnRgnDataFree(TraceStruct* trc) {
    for (int i = 0; i < *(int*)((int)trc + 0x2FC); i++) {
        DataTrace* dataTrc = (DataTrace*)(i * 160 + *(int*)((int)trc + 0x300));
        void* buffer = (void*)*(uint*)((int)dataTrc + 136);
        if (buffer != null) {
            free(buffer);
        }
        *(int*)((int)dataTrc + 136) = 0;
        *(int*)((int)dataTrc + 140) = 0;
    }
    return;
}

internal static unsafe void SegColorFree(TraceStruct* trc) {
    void* buffer = (void*)*(uint*)((int)trc + 0x560);
    if (buffer != null) {
        free(buffer);
    }
    *(int*)((int)trc + 0x560) = 0;
    *(int*)((int)trc + 0x564) = 0;
    return;
}

internal static unsafe void SegDataFree(TraceStruct* trc) {
    void* buffer = (void*)*(uint*)((int)trc + 848);
    if (buffer != null) {
        free(buffer);
    }
    *(int*)((int)trc + 848) = 0;
    *(int*)((int)trc + 852) = 0;
    return;
}

/// <summary>
/// Frees the block at 192 and zeroes it along with the field at 196.
/// </summary>
internal static unsafe void AvgDataFree(TraceStruct* trc) {
    void* buffer = (void*)*(uint*)((int)trc + 192);
    if (buffer != null) {
        free(buffer);
    }
    *(int*)((int)trc + 192) = 0;
    *(int*)((int)trc + 196) = 0;
    return;
}

internal static unsafe void AvgCordFree(TraceStruct* trc) {
    void* buffer = (void*)*(uint*)((int)trc + 200);
    if (buffer != null) {
        free(buffer);
    }
    *(int*)((int)trc + 200) = 0;
    *(int*)((int)trc + 204) = 0;
    return;
}
}
}

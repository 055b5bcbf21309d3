/*
 * Manages the markers placed on a plotted trace: where they sit, whether they are visible, and how
 * they are drawn, erased and linked together. All state lives in the TraceStruct: its mkr array of
 * numMarkers MarkerProp entries, the iActiveMkr index, the grid bounds and the hdcPlot device
 * context. A marker is positioned in one of three ways: by a point index, by a deferred x/segment
 * value (bMkrXPosNotSet set) that clearAllMarkers turns into an index once data exists, or as an
 * x/y marker (mkrPosDefault 1). Drawing and erasing are paired: drawAMarker sets bit 2 and bDrawn,
 * and eraseAMarker restores the saved pixel images only when both are set. Clipping follows the
 * order saveClipRegion, then clipToGrid, then restoreClipRegion.
 */
namespace Agilent.SA.Graph.DrawEngine {
using System;
using System.Runtime.InteropServices;

using static TraceStruct;
using static point;
using static MarkerProp;
using static DataTrace;
using static ImageProp;

using int16_t = System.Int16;
using int32_t = System.Int32;
using ptrdiff_t = System.Int32;
using double_t = System.Double;
using uint8_t = System.Byte;
using uint16_t = System.UInt16;
using uint32_t = System.UInt32;
using size_t = System.UInt32;


internal partial class Module1
{

	/// <summary>
	/// Returns false without any overlap test unless both markers hold a valid saved marker image;
	/// otherwise the result comes from the image test, then the symbol test.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool markersCollide(TraceStruct* trc, MarkerProp* mkr1, MarkerProp* mkr2)
	{
		if ((mkr1->imgMarker.valid != 0) && (mkr2->imgMarker.valid != 0))
		{
			if (markerImagesOverlap(trc, mkr1, mkr2))
			{
				return true;
			}
			// Falls back to a second test using each marker's own xLogWide/yLogHigh when markerImagesOverlap finds
			// no collision.
			return markerSymbolsOverlap(trc, mkr1, mkr1->xLogWide, mkr1->yLogHigh, mkr2, mkr2->xLogWide, mkr2->yLogHigh);
		}
		return false;
	}

	/// <summary>
	/// Each marker with a valid image is tested against every later marker, and both members of a
	/// colliding pair get reserved0 set to 1; with three markers the pairs are (0,1), (0,2) and
	/// (1,2). This method only sets the flags and never clears them.
	/// </summary>
	internal static unsafe void markOverlappingMarkers(TraceStruct* trc)
	{
		MarkerProp* markers = trc->mkr;

		for (int i = 1; i < trc->numMarkers; i++) {
			MarkerProp* first = markers + (i - 1);
			if (first->imgMarker.valid != 0) {
				for (int j = i; j < trc->numMarkers; j++) {
					MarkerProp* second = markers + j;
					if (markersCollide(trc, first, second)) {
						second->reserved0 = 1;
						first->reserved0 = 1;
					}
				}
			}
		}
	}

	/// <summary>
	/// Saves a strip one pixel wide covering the full grid height at x. Because gridYMax is
	/// inclusive, gridYMin 10 and gridYMax 209 give a height of 200.
	/// </summary>
	internal static unsafe void saveVertical(TraceStruct* trc, MarkerProp* which, int x)
	{
		int32_t yMin = trc->gridYMin;
		saveAnImage(trc, &which->imgVertical, x, yMin, 1, trc->gridYMax - yMin + 1, 0);
	}

	/// <summary>
	/// Saves a strip one pixel high covering the full grid width at y; the +1 makes gridXMax
	/// inclusive, as in saveVertical.
	/// </summary>
	internal static unsafe void saveHorizontal(TraceStruct* trc, MarkerProp* which, int y)
	{
		int32_t xMin = trc->gridXMin;
		saveAnImage(trc, &which->imgHoriz, xMin, y, trc->gridXMax - xMin + 1, 1, 0);
	}

	internal static unsafe int mkrTagHeight(TraceStruct* trc, int mkrNum)
	{
		// mkrNum is not used; the height is always three times the width of pen 2.
		return getPenWidth(trc, 2) * 3;
	}

	internal static unsafe void drawVerticalTo(TraceStruct* trc, int x)
	{
		// The new pen is selected in and the previous pen kept, so that the previous pen can be
		// reselected at the end.
		HPEN__* oldPen = (HPEN__*)SelectObject(trc->hdcPlot, CreatePen(0, 0, (uint)getPenColor(trc, 0, 0x10)));
		drawMove(trc, x, trc->gridYMin);
		// The line goes one pixel past gridYMax so that the last grid row is covered.
		drawLine(trc, x, trc->gridYMax + 1);
		// Reselecting the old pen returns the created pen, which can be deleted only after it is
		// no longer selected in the DC.
		DeleteObject(SelectObject(trc->hdcPlot, oldPen));
	}

	internal static unsafe void drawHorizontalTo(TraceStruct* trc, int y)
	{
		// Same pen handling as drawVerticalTo; the line runs from gridXMin to one pixel past
		// gridXMax.
		HPEN__* oldPen = (HPEN__*)SelectObject(trc->hdcPlot, CreatePen(0, 0, (uint)getPenColor(trc, 0, 0x10)));
		drawMove(trc, trc->gridXMin, y);
		drawLine(trc, trc->gridXMax + 1, y);
		DeleteObject(SelectObject(trc->hdcPlot, oldPen));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool isXOutOfGrid(TraceStruct* trc, int x)
	{
		return x < trc->gridXMin || trc->gridXMax < x;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool isYOutOfGrid(TraceStruct* trc, int y)
	{
		return y < trc->gridYMin || trc->gridYMax < y;
	}

	/// <summary>
	/// Nothing is drawn when both x values lie outside the grid, or when both yTop and yBottom do.
	/// Otherwise the path runs (x1,yBottom) to (x2,yMiddle) to (x1,yTop), then one more pixel up to
	/// yTop-1.
	/// </summary>
	internal static unsafe void drawMarkerTriangle(TraceStruct* trc, int x1, int x2, int yTop, int yMiddle, int yBottom)
	{
		if (isXOutOfGrid(trc, x1) && isXOutOfGrid(trc, x2)) {
			return;
		}
		if (isYOutOfGrid(trc, yTop) && isYOutOfGrid(trc, yBottom)) {
			return;
		}
		drawMove(trc, x1, yBottom);
		drawLine(trc, x2, yMiddle);
		drawLine(trc, x1, yTop);
		drawLine(trc, x1, yTop - 1);
	}

	internal static unsafe HRGN__* saveClipRegion(TraceStruct* trc)
	{
		// GetClipRgn fills this placeholder region and returns 1 only when the DC has a clip
		// region. In any other case the placeholder is deleted and null is returned, and
		// restoreClipRegion then selects null, which removes clipping.
		HRGN__* oldRgn = CreateRectRgn(0, 0, 1, 1);
		if (GetClipRgn(trc->hdcPlot, oldRgn) != 1) {
			DeleteObject(oldRgn);
			oldRgn = null;
		}
		return oldRgn;
	}

	internal static unsafe HRGN__* clipToGrid(TraceStruct* trc)
	{
		// Region rectangles exclude their right and bottom edges, so the +1 keeps the gridXMax
		// column and the gridYMax row.
		HRGN__* gridRgn = CreateRectRgn(trc->gridXMin, trc->gridYMin, trc->gridXMax + 1, trc->gridYMax + 1);
		// SelectClipRgn selects a copy of the region, so the caller still owns gridRgn and must
		// hand it to restoreClipRegion for deletion.
		SelectClipRgn(trc->hdcPlot, gridRgn);
		return gridRgn;
	}

	internal static unsafe void restoreClipRegion(TraceStruct* trc, HRGN__* hClipRgnOld, HRGN__* hRgnGrid)
	{
		SelectClipRgn(trc->hdcPlot, hClipRgnOld);
		if (hRgnGrid != null) {
			DeleteObject(hRgnGrid);
		}
	}

	/// <summary>
	/// Returns false when the marker is not displayed or the coordinate mode is 8 to 11. Otherwise
	/// y is moved by interiorHeight and the result is true only if the point then lies outside the
	/// grid. Example: with grid y 0..100, y 105 and interiorHeight 10 give 95, which is inside, so
	/// the result is false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool isArrow(TraceStruct* trc, MarkerProp* mkr, int x, int y)
	{
		if (mkr->displayMkr == 0) {
			return false;
		}
		int cord = trc->cordinates;
		if ((cord == 8) || (cord == 9) || (cord == 10) || (cord == 11)) {
			return false;
		}
		y = y - mkr->interiorHeight;
		if ((trc->gridXMin <= x) && (x <= trc->gridXMax) && (trc->gridYMin <= y) && (y <= trc->gridYMax))
			return false;
		return true;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool drawMarkerAt(TraceStruct* trc, int mkrNum, int x, int y, int xLogWide, int yLogHigh, int yOffset)
	{
		MarkerProp* which = trc->mkr + mkrNum;
		int shape;

		// Style 0 uses the marker number as the shape and style 1 draws nothing. Any other style
		// maps to style minus 2, so style 5 gives shape 3.
		switch (which->style) {
		case 0:
			shape = mkrNum;
			break;
		case 1:
			return false;
		default:
			shape = which->style - 2;
			break;
		}
		if (hasMarkerLines(trc)) {
			drawVerticalTo(trc, x);
			// The horizontal line is drawn only for x/y markers with a non-negative y, which
			// matches the condition eraseAMarker uses when restoring imgHoriz.
			if ((which->mkrPosDefault == 1) && (0 <= y)) {
				drawHorizontalTo(trc, y);
			}
		}
		// A negative y skips the symbol unless displayMkr is set.
		if ((0 <= y) || (which->displayMkr != 0)) {
			drawMarkerTo(trc, which->displayMkr != 0, shape, x, y, xLogWide, yLogHigh, yOffset, getPenWidth(trc, 2), which);
		}
		return true;
	}

	/// <summary>
	/// The pen flag is chosen in order of priority: 0x10 when marker lines are shown, then 2 for
	/// the active marker, otherwise 4.
	/// </summary>
	internal static unsafe void setMarkerColor(TraceStruct* trc, int mkrNum)
	{
		if (hasMarkerLines(trc)) {
			selectMarkerPen(trc, mkrNum, 0x10);
			return;
		}
		if (mkrNum == trc->iActiveMkr) {
			selectMarkerPen(trc, mkrNum, 2);
			return;
		}
		selectMarkerPen(trc, mkrNum, 4);
	}

	internal static unsafe void eraseAMarker(TraceStruct* trc, MarkerProp* which)
	{
		// Images are restored only for a marker that drawAMarker drew as visible (bit 2), and
		// never while s_bPlotting is set. bDrawn is cleared in every case.
		if ((which->bDrawn != 0) && ((which->bits & 2) != 0) && !s_bPlotting) {
			if (hasMarkerLines(trc)) {
				restoreAnImage(trc, &which->imgVertical);
				if (which->mkrPosDefault == 1) {
					restoreAnImage(trc, &which->imgHoriz);
				}
			}
			restoreAnImage(trc, &which->imgMarker);
			restoreAnImage(trc, &which->imgTag);
			restoreAnImage(trc, &which->imgText);
		}
		which->bDrawn = 0;
	}

	/// <summary>
	/// Places the marker at an index and cancels any deferred x value. mkrPosDefault and the redraw
	/// flags are left unchanged.
	/// </summary>
	internal static unsafe void SetMkrPosition(TraceStruct* trc, MarkerProp* which, int mkrPos)
	{
		which->markerPosition = mkrPos;
		which->bMkrXPosNotSet = 0;
		which->posChanged = 0;
	}

	/// <summary>
	/// Defers the position: the index becomes 0, and MkrPositionZ and MkrPositionSeg return the
	/// stored x and segment until clearAllMarkers converts them.
	/// </summary>
	internal static unsafe void setMkrXValue(TraceStruct* trc, MarkerProp* which, double dVal, double dSegVal)
	{
		which->markerPosition = 0;
		which->mkrPosX = dVal;
		which->mkrSegmentPos = dSegVal;
		which->posChanged = 0;
		which->mkrPosDefault = 0;
		which->bMkrXPosNotSet = 1;
	}

	/// <summary>
	/// For every marker, clears bDrawn and resets mkrXstyle to -2. A deferred x/segment value is
	/// converted to an index through rawxSeg2inx only when pointsData reports points; otherwise it
	/// stays deferred for a later call.
	/// </summary>
	internal static unsafe void clearAllMarkers(TraceStruct* trc)
	{
		int markerNum = 0;

		if (0 < trc->numMarkers) {
			do {
				MarkerProp* which = trc->mkr + markerNum;
				which->bDrawn = 0;
				which->mkrXstyle = -2;
				if ((which->bMkrXPosNotSet != 0) && (0 < pointsData(trc, -1))) {
					which->markerPosition = rawxSeg2inx(trc, which->mkrPosX, which->mkrSegmentPos);
					which->bMkrXPosNotSet = 0;
					which->posChanged = 0;
					which->drawAllMkrs = 1;
				}
				markerNum = markerNum + 1;
			} while (markerNum < trc->numMarkers);
		}
	}

	/// <summary>
	/// Erases each marker in index order; the loop does nothing when numMarkers is 0 or less.
	/// </summary>
	internal static unsafe void eraseAllMarkers(TraceStruct* trc)
	{
		int markerNum;

		markerNum = 0;
		if (0 < trc->numMarkers)
		{
			do
			{
				eraseAMarker(trc, trc->mkr + markerNum);
				markerNum = markerNum + 1;
			} while (markerNum < trc->numMarkers);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool isMarkerVisible(TraceStruct* trc, MarkerProp* which)
	{
		int pos = MkrPosition(trc, which);
		DataTrace* data = DataTraceAt(trc, which->iTrace);

		// X/y markers and displayed markers count as visible whatever their index.
		if ((which->mkrPosDefault == 1) || (which->displayMkr != 0)) {
			return true;
		}
		// hasTraceData guarantees DataPoints is positive before the modulo. Example: DataPoints
		// 100 and pos 250 give 50, which is visible with dispTimeOffset 40 and visiblePts 20.
		if ((trc->spectrogram != 0) && hasTraceData(trc, which->iTrace)) {
			pos = pos % data->DataPoints;
			return (trc->dispTimeOffset <= pos) && (pos < trc->visiblePts + trc->dispTimeOffset);
		}
		// Here lastPoint acts as a count: the visible range is firstPoint up to, but not
		// including, firstPoint plus lastPoint.
		return (data->firstPoint <= pos) && (pos < data->lastPoint + data->firstPoint);
	}

	/// <summary>
	/// A deferred marker returns its stored x; otherwise its clamped index is converted through
	/// inx2x.
	/// </summary>
	internal static unsafe double_t MkrPositionZ(TraceStruct* trc, MarkerProp* which)
	{
		if (which->bMkrXPosNotSet != 0) {
			return which->mkrPosX;
		}
		return inx2x(trc, MkrPosition(trc, which), which->iTrace);
	}

	/// <summary>
	/// The order of precedence is the x/y segment, then the deferred segment, then the segment
	/// converted from the clamped index.
	/// </summary>
	internal static unsafe double_t MkrPositionSeg(TraceStruct* trc, MarkerProp* which)
	{
		if (which->mkrPosDefault != 0) {
			return which->xySegPos;
		}
		if (which->bMkrXPosNotSet != 0) {
			return which->mkrSegmentPos;
		}
		return inx2seg(trc, MkrPosition(trc, which), which->iTrace);
	}

	/// <summary>
	/// Computes a clamped index without changing the marker. The index is limited to 0..points-1,
	/// and a trace with zero points gives 0.
	/// </summary>
	internal static unsafe int MkrPosition(TraceStruct* trc, MarkerProp* which)
	{
		int pos = which->markerPosition;
		int points = tracePoints(trc, which->iTrace);

		if (points <= pos) {
			pos = points - 1;
		}
		if (pos < 0) {
			pos = 0;
		}
		// Snaps the index onto the dynamic-time grid only when hasDynTimeGrid reports it applies and
		// dynTimePts is positive, so a zero step never divides.
		if (hasDynTimeGrid(trc)) {
			int step = trc->dynTimePts;
			if (0 < step) {
				// Rounds to the nearest multiple of step, then steps back if the result runs past
				// the end. Example: with step 10, 47 becomes 50; with points 100, 97 becomes 100
				// and then 90.
				pos = (step / 2 + pos) / step * step;
				if (points <= pos) {
					pos = pos - step;
				}
				if (pos < 0) {
					pos = 0;
				}
			}
		}
		return pos;
	}

	/// <summary>
	/// Writes the clamped index back only for index-mode markers whose stored index differs from
	/// it; deferred markers are left alone.
	/// </summary>
	internal static unsafe void limitMarker(TraceStruct* trc, MarkerProp* which)
	{
		int pos = MkrPosition(trc, which);
		if ((pos != which->markerPosition) && (which->bMkrXPosNotSet == 0)) {
			which->markerPosition = pos;
			which->bMkrXPosNotSet = 0;
			which->posChanged = 0;
		}
	}

	internal static unsafe void drawAMarker(TraceStruct* trc, int mkrNum)
	{
		MarkerProp* which = trc->mkr + mkrNum;

		// Only active markers on an existing data trace are drawn. Bit 2 records whether the
		// marker was visible, and eraseAMarker checks it.
		if ((which->active != 0) && (which->iTrace < trc->numDataTraces)) {
			if (isMarkerVisible(trc, which)) {
				which->bits = which->bits | 2;
				drawMarkerAndReadout(trc, mkrNum, which->xLogWide, which->yLogHigh);
			}
			else {
				which->bits = which->bits & ~2;
			}
			which->bDrawn = 1;
		}
		// The previous size and position are recorded for every marker, including inactive ones.
		which->oldXLog = which->xLogWide;
		which->oldYLog = which->yLogHigh;
		which->oldPosition = MkrPosition(trc, which);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool isPeakMarker(TraceStruct* trc, int mkrNum)
	{
		MarkerProp* which = trc->mkr + mkrNum;
		bool isOn = (which->active != 0) && (which->iTrace < trc->numDataTraces);

		return isOn && ((which->mkrPeak & 1) != 0);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool isMarkerAfter(TraceStruct* trc, int i, int j)
	{
		// Compares clamped and snapped indices, not the raw markerPosition values.
		return MkrPosition(trc, trc->mkr + i) > MkrPosition(trc, trc->mkr + j);
	}

	/// <summary>
	/// Swaps only the position fields and xLogWide/yLogHigh; deferred x values, flags and style
	/// stay with their slots. Swapping a marker with itself does nothing.
	/// </summary>
	internal static unsafe void swapMarkers(TraceStruct* trc, int i, int j)
	{
		MarkerProp* first = trc->mkr + i;
		MarkerProp* second = trc->mkr + j;

		if (i != j) {
			longSwap(&first->markerPosition, &second->markerPosition);
			dblSwap(&first->xyPosX, &second->xyPosX);
			dblSwap(&first->mkrYzeroAverage, &second->mkrYzeroAverage);
			dblSwap(&first->xySegPos, &second->xySegPos);
			shortSwap(&first->xLogWide, &second->xLogWide);
			shortSwap(&first->yLogHigh, &second->yLogHigh);
		}
	}

	internal static unsafe void checkTracesData(TraceStruct* trc)
	{
		// The result of anyTracesData is discarded.
		anyTracesData(trc);
	}

	/// <summary>
	/// Runs trackPeakMarker for every marker before anyTracesData.
	/// </summary>
	internal static unsafe void calcAllMarkers(TraceStruct* trc)
	{
		int markerNum;

		markerNum = 0;
		if (0 < trc->numMarkers) {
			do {
				trackPeakMarker(trc, markerNum);
				markerNum = markerNum + 1;
			} while (markerNum < trc->numMarkers);
		}
		anyTracesData(trc);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool selectMarkerByText(TraceStruct* trc, int mkrText)
	{
		// Text ids start at 20 and go to active markers counting down from the highest index. With
		// active markers 0, 2 and 3, marker 3 gets 20, marker 2 gets 21 and marker 0 gets 22.
		int textId = 20;

		for (int markerNum = trc->numMarkers - 1; markerNum >= 0; markerNum--) {
			if (trc->mkr[markerNum].active != 0) {
				if (mkrText == textId) {
					// Choosing the marker that is already active returns false, and nothing is
					// refreshed.
					if (trc->iActiveMkr == markerNum) {
						return false;
					}
					short newActive = (short)markerNum;
					trc->iActiveMkr = newActive;
					refreshMarker(trc, newActive);
					return true;
				}
				textId = textId + 1;
			}
		}
		return false;
	}

	/// <summary>
	/// Does nothing when trc is null; otherwise it flags the marker for redraw and resets mkrXstyle
	/// to -2, as clearAllMarkers does.
	/// </summary>
	internal static unsafe void chgXMarker(TraceStruct* trc, int mkrNum)
	{
		if (trc != null) {
			MarkerProp* which = trc->mkr + mkrNum;
			which->drawAllMkrs = 1;
			which->mkrXstyle = -2;
		}
	}

	internal static unsafe void posXMarker(TraceStruct* trc, int mkrPos, int mkrNum)
	{
		rawPosXMarker(trc, mkrPos, mkrNum, true);
	}

	/// <summary>
	/// Switches the marker to index mode. The index is clamped when bLimit is set or the trace has
	/// data.
	/// </summary>
	internal static unsafe void rawPosXMarker(TraceStruct* trc, int mkrPos, int mkrNum, [MarshalAs(UnmanagedType.U1)] bool bLimit)
	{
		if (trc != null) {
			MarkerProp* which = trc->mkr + mkrNum;
			which->mkrPosDefault = 0;
			which->markerPosition = mkrPos;
			which->bMkrXPosNotSet = 0;
			which->posChanged = 0;
			if (bLimit || (0 < pointsData(trc, -1))) {
				limitMarker(trc, which);
			}
			// The clamped index is copied unchanged to every active marker on a valid trace that
			// shares the nonzero mkrCoupled value and is in index mode. The loop includes the
			// marker itself, and only mkrNum is refreshed afterwards.
			mkrPos = which->markerPosition;
			which->drawAllMkrs = 1;
			int coupled = which->mkrCoupled;
			if (coupled != 0) {
				for (int i = 0; i < trc->numMarkers; i++) {
					MarkerProp* other = trc->mkr + i;
					if ((coupled == other->mkrCoupled) && (other->active != 0) && (other->iTrace < trc->numDataTraces)
					    && (other->mkrPosDefault == 0)) {
						other->markerPosition = mkrPos;
						other->bMkrXPosNotSet = 0;
						other->posChanged = 0;
						other->drawAllMkrs = 1;
					}
				}
			}
			refreshMarker(trc, mkrNum);
		}
	}

	/// <summary>
	/// Stores a deferred x/segment value on the marker and on its coupled index-mode markers.
	/// Unlike rawPosXMarker, nothing is refreshed here.
	/// </summary>
	internal static unsafe void delaySetXMarker(TraceStruct* trc, double_t mkrX, double_t mkrSeg, int mkrNum)
	{
		if (trc != null) {
			MarkerProp* which = trc->mkr + mkrNum;
			which->markerPosition = 0;
			which->mkrPosX = mkrX;
			which->mkrSegmentPos = mkrSeg;
			which->posChanged = 0;
			which->mkrPosDefault = 0;
			which->bMkrXPosNotSet = 1;
			which->drawAllMkrs = 1;
			int coupled = which->mkrCoupled;
			if (coupled != 0) {
				for (int i = 0; i < trc->numMarkers; i++) {
					MarkerProp* other = trc->mkr + i;
					if ((coupled == other->mkrCoupled) && (other->active != 0) && (other->iTrace < trc->numDataTraces)
					    && (other->mkrPosDefault == 0)) {
						other->markerPosition = 0;
						other->mkrPosX = mkrX;
						other->mkrSegmentPos = mkrSeg;
						other->posChanged = 0;
						other->mkrPosDefault = 0;
						other->bMkrXPosNotSet = 1;
						other->drawAllMkrs = 1;
					}
				}
			}
		}
	}

	/// <summary>
	/// Switches the marker to x/y mode. The values are copied only to coupled markers that are
	/// already in x/y mode.
	/// </summary>
	internal static unsafe void setXSegYMarker(TraceStruct* trc, double_t mkrX, double_t mkrSeg, double_t mkrY, double_t mkrScanTime, int mkrNum)
	{
		if (trc != null) {
			MarkerProp* which = trc->mkr + mkrNum;
			which->mkrPosDefault = 1;
			which->xyPosX = mkrX;
			which->xySegPos = mkrSeg;
			which->mkrYzeroAverage = mkrY;
			which->scanTimeAtMkr = mkrScanTime;
			which->markerPosition = 0;
			which->bMkrXPosNotSet = 0;
			which->posChanged = 0;
			which->drawAllMkrs = 1;
			int coupled = which->mkrCoupled;
			if (coupled != 0) {
				for (int i = 0; i < trc->numMarkers; i++) {
					MarkerProp* other = trc->mkr + i;
					if ((coupled == other->mkrCoupled) && (other->active != 0) && (other->iTrace < trc->numDataTraces)
					    && (other->mkrPosDefault == 1)) {
						other->xyPosX = mkrX;
						other->xySegPos = mkrSeg;
						other->mkrYzeroAverage = mkrY;
						other->scanTimeAtMkr = mkrScanTime;
						other->markerPosition = 0;
						other->bMkrXPosNotSet = 0;
						other->posChanged = 0;
						other->drawAllMkrs = 1;
					}
				}
			}
			refreshMarker(trc, mkrNum);
		}
	}

	internal static unsafe void changedXMarkers(TraceStruct* trc)
	{
		if (trc != null) {
			// The search flag 1 is passed to findNextMarker here, where addXMarker passes 0.
			int markerNum = findNextMarker(trc, trc->iActiveMkr, 1);
			// When findNextMarker finds no marker the active index falls back to 0 and nothing is refreshed.
			if (markerNum < 0) {
				trc->iActiveMkr = 0;
			}
			else {
				trc->iActiveMkr = (short)markerNum;
				refreshMarker(trc, markerNum);
				akq(trc);
			}
		}
	}

	/// <summary>
	/// A negative result from findNextMarker leaves everything unchanged. Otherwise the slot is
	/// initialized, made active and placed at index 0 with clamping, which also moves its coupled
	/// markers.
	/// </summary>
	internal static unsafe void addXMarker(TraceStruct* trc)
	{
		if (trc != null) {
			int markerNum = findNextMarker(trc, trc->iActiveMkr, 0);
			if (-1 < markerNum) {
				initMarker(trc->mkr + markerNum, markerNum);
				trc->iActiveMkr = (short)markerNum;
				rawPosXMarker(trc, 0, markerNum, true);
			}
		}
	}

	internal static unsafe void zeroMarker(TraceStruct* trc, int mkrNum, int fromMkrNum)
	{
		// Copies the clamped index of fromMkrNum, so markers coupled to mkrNum move as well.
		int pos = MkrPosition(trc, trc->mkr + fromMkrNum);
		rawPosXMarker(trc, pos, mkrNum, true);
	}

	/// <summary>
	/// Returns the raw markerPosition, without clamping. The result is -1 when trc is null, no
	/// marker is active, or the active marker is inactive.
	/// </summary>
	internal static unsafe int activeMkrBin(TraceStruct* trc)
	{
		if (trc != null) {
			short active = trc->iActiveMkr;
			if (-1 < active) {
				MarkerProp* which = trc->mkr + active;
				if (which->active == 0) {
					return -1;
				}
				return which->markerPosition;
			}
		}
		return -1;
	}

	/// <summary>
	/// Reads point inx of the active marker's coordinate trace and returns false when that trace
	/// has no points array.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool activeMkrXY(TraceStruct* trc, int inx, double_t* x, double_t* y)
	{
		if (trc != null) {
			short active = trc->iActiveMkr;
			if (-1 < active) {
				MarkerProp* which = trc->mkr + active;
				point* pt = cordTrace(trc, which->iTrace);
				if (pt == null) {
					return false;
				}
				pt = pt + inx;
				*x = pt->x;
				*y = pt->y;
				// In coordinate mode 10 the point is converted from magnitude and phase in degrees
				// to x = cos·mag and y = sin·mag.
				if (trc->cordinates == 10) {
					double_t mag = myMag(pt->x, pt->y);
					double_t phase = polarPhase(trc, pt->x, pt->y);
					*x = myCosDeg(phase) * mag;
					*y = mySinDeg(phase) * mag;
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Clamps the value in place to the grid x range and returns true only when it was already
	/// inside. Example: with gridXMin 10, a value of 5 becomes 10 and the result is false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool xLimitGrid(TraceStruct* trc, short* val)
	{
		bool b = true;
		int limit;

		if (*val < trc->gridXMin) {
			*val = (short)trc->gridXMin;
			b = false;
		}
		limit = trc->gridXMax;
		if (limit < *val) {
			*val = (short)limit;
			b = false;
		}
		return b;
	}

	/// <summary>
	/// Works like xLimitGrid, using the grid y bounds.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool yLimitGrid(TraceStruct* trc, short* val)
	{
		bool b = true;
		int limit;

		if (*val < trc->gridYMin) {
			*val = (short)trc->gridYMin;
			b = false;
		}
		limit = trc->gridYMax;
		if (limit < *val) {
			*val = (short)limit;
			b = false;
		}
		return b;
	}

	/// <summary>
	/// Same clamping as xLimitGrid, but against graphMkrXminOffset and graphMkrXmaxOffset.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool xLimitData(TraceStruct* trc, short* val)
	{
		bool b = true;
		int limit;
		
		if (*val < trc->graphMkrXminOffset) {
			*val = (short)trc->graphMkrXminOffset;
			b = false;
		}
		limit = trc->graphMkrXmaxOffset;
		if (limit < *val) {
			*val = (short)limit;
			b = false;
		}
		return b;
	}

	/// <summary>
	/// Same clamping as xLimitGrid, but against the graphMkrY offset bounds.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool yLimitData(TraceStruct* trc, short* val)
	{
		bool b = true;
		int limit;

		if (*val < trc->graphMkrYminOffset) {
			*val = (short)trc->graphMkrYminOffset;
			b = false;
		}
		limit = trc->graphMkrYmaxOffset;
		if (limit < *val) {
			*val = (short)limit;
			b = false;
		}
		return b;
	}

	/// <summary>
	/// Only modes 8 and 10 count as polar; isArrow also excludes modes 9 and 11.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isPolarCord(int cord)
	{
		return cord == 8 || cord == 10;
	}

	/// <summary>
	/// Values of 0 or less give 0 and fractions between 0 and 1 give 1, so 0.3 gives 1. Larger
	/// values go through double2Short.
	/// </summary>
	internal static unsafe short timeBinsPerPoint(TraceStruct* trc)
	{
		if (trc->isignTBP <= 0) {
			return 0;
		}
		if (trc->isignTBP < 1) {
			return 1;
		}
		return double2Short(trc->isignTBP);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool isTimeBinned(TraceStruct* trc)
	{
		// Both minLimitStdAuto and the bins per point must be at least 1.
		return (1 <= trc->minLimitStdAuto) && (1 <= timeBinsPerPoint(trc));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool isTimeCord(int cord)
	{
		return cord == 12 || cord == 13 || cord == 14;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool hasTraceData(TraceStruct* trc, int iData)
	{
		return 0 < DataTraceAt(trc, iData)->DataPoints;
	}

	/// <summary>
	/// True when the trace holds some points but fewer than tracePoints reports, for example 40 of
	/// 100.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool isTracePartial(TraceStruct* trc, int iData)
	{
		DataTrace* data = DataTraceAt(trc, iData);

		return (0 < data->DataPoints) && (data->DataPoints < tracePoints(trc, iData));
	}
}
}

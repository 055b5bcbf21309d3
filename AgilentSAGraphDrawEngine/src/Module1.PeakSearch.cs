/*
 * Searches trace data held behind TraceStruct pointers for peaks and extremes, and supplies small
 * helpers for coordinate kinds, projector stepping and COM VARIANT inspection. Bin ranges come
 * from GetBinRange or GetBinIteration. The searches read points through cordTrace for the active
 * marker's data index, so they depend on pMarker and activeMarker being valid. Complex coordinates
 * are compared by magnitude, and segmented traces restrict or repeat a search per segment of
 * YvalSize points. The disp_ entry points choose between per-segment and whole-trace searches.
 */
namespace Agilent.SA.Graph.DrawEngine {
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsProjectionView(TraceStruct* trc)
	{
		// True only when a projector exists, data index -1 has no segments, and coordAct is 12, 13
		// or 14.
		return HasProjector(trc) && !HasSegments(trc, -1) && IsProjectionCoordType(trc->coordAct);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsProjectorActive(TraceStruct* trc)
	{
		// Checks trc for null first, so the later field reads never run on a null pointer.
		return trc != null && HasProjector(trc) && !IsProjectionView(trc) && trc->fMarkerTimeDomainFocus != 0;
	}

	internal static unsafe int ProjectorXStep(TraceStruct* trc)
	{
		// Clamps the index to at least 1 so it can serve as a loop step; 0 or a negative index
		// gives 1.
		return (trc->projectorXIndex >= 1) ? trc->projectorXIndex : 1;
	}

	internal static unsafe int ProjectorYStep(TraceStruct* trc)
	{
		return (trc->projectorYIndex >= 1) ? trc->projectorYIndex : 1;
	}

	internal static unsafe int ActiveProjectorXStep(TraceStruct* trc)
	{
		// Gives a step of 1 unless the projector is active, so callers can always multiply or
		// divide by the result.
		return (!IsProjectorActive(trc)) ? 1 : ((trc->projectorXIndex >= 1) ? trc->projectorXIndex : 1);
	}

	internal static unsafe int ActiveProjectorYStep(TraceStruct* trc)
	{
		return (!IsProjectorActive(trc)) ? 1 : ((trc->projectorYIndex >= 1) ? trc->projectorYIndex : 1);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsSegmented(TraceStruct* trc, int iData)
	{
		// Segmented means the data has a positive segment length and time coupling is on; both
		// must hold.
		return DataTraceAt(trc, iData)->YvalSize > 0 && trc->iTimeCoupleReal != 0;
	}

	internal static unsafe double PeakExcursion(TraceStruct* trc)
	{
		// The minimum drop a peak must show against its surroundings; e.g. fAmplScale10div 0 and
		// fAmplScaleBottom -100 give 4.0.
		return (trc->fAmplScale10div - trc->fAmplScaleBottom) / 25.0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsComplexCoord(TraceStruct* trc)
	{
		return trc->coordAct == 8 || trc->coordAct == 10;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLogCoord(TraceStruct* trc)
	{
		switch (trc->coordAct)
		{
		case 4:
		case 5:
		case 16:
		case 3:
			return true;
		default:
			return false;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsLogDataCoord(TraceStruct* trc)
	{
		switch (trc->coordAct)
		{
		case 4:
		case 5:
		case 16:
			return true;
		default:
			return false;
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsSpecialMode(TraceStruct* trc)
	{
		return false;
	}

	internal static unsafe double MarkerTraceValue(TraceStruct* trc, int bin)
	{
		if (trc == null)
		{
			return 0.0;
		}
		// Reads from the active marker's data trace, not from any caller-chosen data index; bin is
		// not range-checked.
		MarkerProp* ptr = trc->pMarker + trc->activeMarker;
		point* ptr2 = cordTrace(trc, ptr->iDataIndex);
		if (ptr2 == null)
		{
			return 0.0;
		}
		// Complex points yield their magnitude sqrt(x²+y²), so (3,4) gives 5; other points yield
		// y.
		if (IsComplexCoord(trc))
		{
			point* ptr3 = ptr2 + bin;
			double num = ptr3->x;
			double num2 = ptr3->y;
			return Math.Sqrt(num2 * num2 + num * num);
		}
		point* ptr4 = ptr2 + bin;
		return ptr4->y;
	}

	internal static unsafe int FindMaxRealBin(TraceStruct* trc, int start_bin, int stop_bin, double* yPeakValue)
	{
		// *yPeakValue starts at -float.MaxValue so the first eligible bin always wins; if none
		// qualifies, -1 is returned and that sentinel stays in *yPeakValue.
		int result = -1;
		*yPeakValue = -3.4028234663852886E+38;
		if (trc == null)
		{
			return -1;
		}
		MarkerProp* ptr = trc->pMarker + trc->activeMarker;
		// Same test as IsSegmented; when set, bins for which TraceSegPnt is not positive are
		// skipped.
		bool flag = DataTraceAt(trc, ptr->iDataIndex)->YvalSize > 0 && trc->iTimeCoupleReal != 0;
		point* ptr2 = cordTrace(trc, ptr->iDataIndex);
		if (ptr2 == null)
		{
			return -1;
		}
		point* ptr3 = ptr2 + start_bin;
		int num = start_bin;
		// An empty range (stop below start, e.g. 0..-1 from GetBinRange) returns -1 without
		// reading data.
		if (start_bin <= stop_bin)
		{
			do
			{
				if (!flag || TraceSegPnt(trc, num) > 0)
				{
					double y = ptr3->y;
					// Values at or above float.MaxValue are excluded, and the strict > keeps the
					// first bin on ties.
					if (y > *yPeakValue && ptr3->y < 3.4028234663852886E+38)
					{
						result = num;
						*yPeakValue = ptr3->y;
					}
				}
				num++;
				ptr3++;
			}
			while (num <= stop_bin);
		}
		return result;
	}

	internal static unsafe int FindMaxComplexBin(TraceStruct* trc, int start_bin, int stop_bin, double* yPeakValue)
	{
		int result = -1;
		*yPeakValue = -3.4028234663852886E+38;
		if (trc == null)
		{
			return -1;
		}
		MarkerProp* ptr = trc->pMarker + trc->activeMarker;
		bool flag = DataTraceAt(trc, ptr->iDataIndex)->YvalSize > 0 && trc->iTimeCoupleReal != 0;
		point* ptr2 = cordTrace(trc, ptr->iDataIndex);
		if (ptr2 == null)
		{
			return -1;
		}
		point* ptr3 = ptr2 + start_bin;
		int num = start_bin;
		if (start_bin <= stop_bin)
		{
			do
			{
				double y = ptr3->y;
				double x = ptr3->x;
				// Compares squared magnitude, so *yPeakValue receives x²+y², not the magnitude
				// MarkerTraceValue returns; (3,4) stores 25.
				double num2 = x * x + y * y;
				if (!flag || TraceSegPnt(trc, num) > 0)
				{
					if (num2 > *yPeakValue && num2 < 3.4028234663852886E+38)
					{
						result = num;
						*yPeakValue = num2;
					}
				}
				num++;
				ptr3++;
			}
			while (num <= stop_bin);
		}
		return result;
	}

	internal static unsafe int FindMaxBin(TraceStruct* trc, int start_bin, int stop_bin, double* yPeakValue)
	{
		// Callers therefore get a squared magnitude for complex coordinates and the raw y
		// otherwise.
		return IsComplexCoord(trc) ? FindMaxComplexBin(trc, start_bin, stop_bin, yPeakValue) : FindMaxRealBin(trc, start_bin, stop_bin, yPeakValue);
	}

	internal static unsafe int FindMinRealBin(TraceStruct* trc, int start_bin, int stop_bin, double* yMinValue)
	{
		// Mirror of FindMaxRealBin: starts at float.MaxValue, keeps the first of tied minima, and
		// ignores values at -float.MaxValue.
		int result = -1;
		*yMinValue = 3.4028234663852886E+38;
		if (trc == null)
		{
			return -1;
		}
		MarkerProp* ptr = trc->pMarker + trc->activeMarker;
		bool flag = DataTraceAt(trc, ptr->iDataIndex)->YvalSize > 0 && trc->iTimeCoupleReal != 0;
		point* ptr2 = cordTrace(trc, ptr->iDataIndex);
		if (ptr2 == null)
		{
			return -1;
		}
		point* ptr3 = ptr2 + start_bin;
		int num = start_bin;
		if (start_bin <= stop_bin)
		{
			do
			{
				if (!flag || TraceSegPnt(trc, num) > 0)
				{
					double y = ptr3->y;
					if (y < *yMinValue && ptr3->y > -3.4028234663852886E+38)
					{
						result = num;
						*yMinValue = ptr3->y;
					}
				}
				num++;
				ptr3++;
			}
			while (num <= stop_bin);
		}
		return result;
	}

	internal static unsafe int FindMinComplexBin(TraceStruct* trc, int start_bin, int stop_bin, double* yMinValue)
	{
		int result = -1;
		*yMinValue = 3.4028234663852886E+38;
		if (trc == null)
		{
			return -1;
		}
		MarkerProp* ptr = trc->pMarker + trc->activeMarker;
		bool flag = DataTraceAt(trc, ptr->iDataIndex)->YvalSize > 0 && trc->iTimeCoupleReal != 0;
		point* ptr2 = cordTrace(trc, ptr->iDataIndex);
		if (ptr2 == null)
		{
			return -1;
		}
		point* ptr3 = ptr2 + start_bin;
		int num = start_bin;
		if (start_bin <= stop_bin)
		{
			do
			{
				double y = ptr3->y;
				double x = ptr3->x;
				// Minimum by squared magnitude, so the value written back is x²+y².
				double num2 = x * x + y * y;
				if (!flag || TraceSegPnt(trc, num) > 0)
				{
					if (num2 < *yMinValue && num2 > -3.4028234663852886E+38)
					{
						result = num;
						*yMinValue = num2;
					}
				}
				num++;
				ptr3++;
			}
			while (num <= stop_bin);
		}
		return result;
	}

	internal static unsafe int FindMinBin(TraceStruct* trc, int start_bin, int stop_bin, double* yMinValue)
	{
		return IsComplexCoord(trc) ? FindMinComplexBin(trc, start_bin, stop_bin, yMinValue) : FindMinRealBin(trc, start_bin, stop_bin, yMinValue);
	}

	internal static unsafe void GetBinRange(TraceStruct* trc, int* start_bin, int* stop_bin, int iData)
	{
		DataTrace* ptr = DataTraceAt(trc, iData);
		// A missing or empty data trace yields 0..-1, an inclusive range that loops skip entirely.
		if (ptr != null && ptr->NumberOfPoints != 0)
		{
			// When data selection constrains all traces and the trace is segmented, the selection
			// window replaces the trace's own window; stop is inclusive, so count 10 from bin 20
			// gives 20..29.
			if (trc->fTimeDomainDataSelectionConstrainALLtrace != 0 && DataTraceAt(trc, iData)->YvalSize > 0)
			{
				*start_bin = trc->DataSelectStartBin;
				*stop_bin = trc->DataSelectStartBin + trc->DataSelectCount - 1;
			}
			else
			{
				*start_bin = ptr->iBinStart;
				*stop_bin = ptr->iBinStart + ptr->iBinCount - 1;
			}
		}
		else
		{
			*start_bin = 0;
			*stop_bin = -1;
		}
	}

	internal static unsafe void GetBinIteration(TraceStruct* trc, int* start_bin, int* stop_bin, int* incr_bin, int* incr_seg, int* cnt_seg, int iData)
	{
		// The bin step comes from the projector Y index and is 1 unless the projector is active.
		DataTrace* ptr = DataTraceAt(trc, iData);
		*incr_bin = ActiveProjectorYStep(trc);
		GetBinRange(trc, start_bin, stop_bin, iData);
		*incr_seg = 0;
		*cnt_seg = 1;
		if (*stop_bin >= 0)
		{
			// For a constrained segmented trace the outer loop steps YvalSize points over
			// tracePoints/YvalSize segments; otherwise there is one segment with zero step.
			if (trc->fTimeDomainDataSelectionConstrainALLtrace != 0 && DataTraceAt(trc, iData)->YvalSize > 0)
			{
				*incr_seg = ptr->YvalSize;
				*cnt_seg = tracePoints(trc, iData) / *incr_seg;
			}
			int num = *incr_bin;
			// Aligns the range to the step: start rounds up and stop rounds down to multiples, so
			// step 3 with 4..10 becomes 6..9.
			if (num > 1)
			{
				*start_bin = (num + *start_bin - 1) / num * num;
				int num2 = *incr_bin;
				*stop_bin = *stop_bin / num2 * num2;
			}
		}
	}

	internal static double ToLogScale(double val, double K3, [MarshalAs(UnmanagedType.U1)] bool wattOnly)
	{
		// wattOnly multiplies by 1000 before myLog10; the result is then scaled by K3.
		val = ((!wattOnly) ? myLog10(val) : myLog10(val * 1000.0));
		return val * K3;
	}

	internal unsafe static double TraceValueAt(TraceStruct* trc, int inx, [MarshalAs(UnmanagedType.U1)] bool log, [MarshalAs(UnmanagedType.U1)] bool complex, double K3, [MarshalAs(UnmanagedType.U1)] bool wattOnly)
	{
		// Reads the active marker's data trace like MarkerTraceValue; inx is not range-checked.
		MarkerProp* ptr = trc->pMarker + trc->activeMarker;
		point* ptr2 = cordTrace(trc, ptr->iDataIndex);
		if (ptr2 == null)
		{
			return 0.0;
		}
		point* ptr3 = ptr2 + inx;
		double num;
		if (complex)
		{
			double x = ptr3->x;
			double y = ptr3->y;
			num = Math.Sqrt(y * y + x * x);
		}
		else
		{
			num = ptr3->y;
		}
		if (log)
		{
			double val = ((!wattOnly) ? myLog10(num) : myLog10(num * 1000.0));
			return val * K3;
		}
		return num;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsBinInRange(int iBin, int iStart, int iStop, int iInc)
	{
		// A positive step means an ascending range; zero or negative treats iStart as the upper
		// end, so a backward search passes start above stop.
		if (iInc > 0)
		{
			return iBin >= iStart && iBin <= iStop;
		}
		return iBin >= iStop && iBin <= iStart;
	}

	internal static unsafe int FindPeakFrom(TraceStruct* trc, int first, int start, int stop, int inc, double min, double max, int iData)
	{
		// Returns the first bin from first towards stop that is a local maximum within [min, max]
		// and drops by at least PeakExcursion on both sides before anything higher appears; -1 if
		// none.
		DataTrace* ptr = DataTraceAt(trc, iData);
		int step = ActiveProjectorXStep(trc);
		bool isRealImagScaler = ptr->isRealImagScaler != 0;
		// The direction step is scaled by the projector X step, so only bins on that grid are
		// visited.
		inc *= step;
		if (step > 1)
		{
			// Snaps to the step grid, rounding up only when the remainder is exactly 1: with step
			// 4, 9 becomes 12 but 10 becomes 8.
			start = (start / step + ((start % step == 1) ? 1 : 0)) * step;
			stop = (stop / step + ((stop % step == 1) ? 1 : 0)) * step;
			first = (first / step + ((first % step == 1) ? 1 : 0)) * step;
		}
		// For real/imag scaler data only odd indexes are visited: each index is forced odd and the
		// step doubled, so first 4 becomes 5 and the walk goes 5, 7, 9.
		if (isRealImagScaler)
		{
			start |= 1;
			stop |= 1;
			first |= 1;
			inc <<= 1;
		}
		bool complex = IsComplexCoord(trc);
		double excursion = PeakExcursion(trc);
		bool log = false;
		double K3 = 0.0;
		// Log conversion applies only for coordAct 3, the one value IsLogCoord accepts and
		// IsLogDataCoord rejects; K3 is 20 when isPower is true, else 10.
		if (IsLogCoord(trc) && !IsLogDataCoord(trc))
		{
			log = true;
			K3 = ((!isPower(trc)) ? 10.0 : 20.0);
		}
		// A span of one bin or less between first and stop cannot hold a peak, so the search ends
		// at once.
		if ((inc < 0 && first - stop <= 1) || (inc > 0 && stop - first <= 1))
		{
			return -1;
		}
		int bin = first;
		while (IsBinInRange(bin, start, stop, inc))
		{
			int previous = bin;
			double value = TraceValueAt(trc, bin, log, complex, K3, false);
			double before = TraceValueAt(trc, bin - inc, log, complex, K3, false);
			// A candidate must lie in [min, max], be strictly above the previous bin, and be at
			// least the next bin unless it sits at stop.
			if (value >= min && value <= max && value > before && (bin == stop || value >= TraceValueAt(trc, bin + inc, log, complex, K3, false)))
			{
				int right = bin;
				bool excursionMet = false;
				bool higher = false;
				// Walks outward until the value drops by the excursion, a higher value appears, or
				// stop is reached.
				while (right != stop)
				{
					right += inc;
					double rightValue = TraceValueAt(trc, right, log, complex, K3, false);
					excursionMet = value - rightValue >= excursion;
					higher = value < rightValue;
					if (excursionMet || higher)
					{
						break;
					}
				}
				// A higher value on the right disqualifies this bin; setting bin one step before
				// right makes the next pass resume at that higher bin.
				if (higher)
				{
					bin = right - inc;
				}
				else if (excursionMet || right != bin)
				{
					// Reaching stop without a higher value also satisfies the right side, so a
					// peak near the edge is judged by the left side alone.
					int left = bin;
					while (left != start)
					{
						left -= inc;
						double leftValue = TraceValueAt(trc, left, log, complex, K3, false);
						// Only a left-side drop of at least the excursion confirms the peak; a
						// higher left value abandons it.
						if (value - leftValue >= excursion)
						{
							return bin;
						}
						if (value < leftValue)
						{
							break;
						}
					}
				}
			}
			bin += inc;
			// With a zero step the bin never moves, so this returns -1 instead of looping forever.
			if (bin == previous)
			{
				return -1;
			}
		}
		return -1;
	}

	internal static unsafe int FindNextSegmentPeakDown(TraceStruct* trc, int mkrBin, int iData)
	{
		if (trc == null)
		{
			return -1;
		}
		double num = MarkerTraceValue(trc, mkrBin);
		double num2 = 3.4028234663852886E+38;
		int result = -1;
		// Starts at the marker's position within the first segment and advances one segment length
		// per pass, e.g. length 100 and marker bin 250 visit 50, 150, 250. A positive YvalSize is
		// required by the division.
		int num3 = mkrBin % DataTraceAt(trc, iData)->YvalSize;
		for (int num4 = tracePoints(trc, iData) / DataTraceAt(trc, iData)->YvalSize - 1; num4 >= 0; num4--)
		{
			double num5 = num - MarkerTraceValue(trc, num3);
			// Keeps the bin whose value is below the marker's by the smallest positive amount; the
			// marker's own bin differs by 0 and is never chosen.
			if (num3 != result && num5 > 0.0 && num5 < num2)
			{
				num2 = num5;
				result = num3;
			}
			num3 = DataTraceAt(trc, iData)->YvalSize + num3;
		}
		return result;
	}

	internal static unsafe int disp_find_next_peak_down(TraceStruct* trc, int mkrBin, int iData)
	{
		// The per-segment search is used only when there is more than one segment; otherwise findNextPeakDown
		// handles the search.
		return (DataTraceAt(trc, iData)->YvalSize > 0 && DataTraceAt(trc, iData)->YvalSize < tracePoints(trc, iData)) ? FindNextSegmentPeakDown(trc, mkrBin, iData) : findNextPeakDown(trc, mkrBin, iData);
	}

	internal static unsafe int FindNextSegmentPeakUp(TraceStruct* trc, int mkrBin, int iData)
	{
		if (trc == null)
		{
			return -1;
		}
		double num = MarkerTraceValue(trc, mkrBin);
		double num2 = 3.4028234663852886E+38;
		int result = -1;
		int num3 = mkrBin % DataTraceAt(trc, iData)->YvalSize;
		for (int num4 = tracePoints(trc, iData) / DataTraceAt(trc, iData)->YvalSize - 1; num4 >= 0; num4--)
		{
			// Mirror of the downward search: the smallest positive rise above the marker value
			// wins.
			double num5 = MarkerTraceValue(trc, num3) - num;
			if (num3 != result && num5 > 0.0 && num5 < num2)
			{
				num2 = num5;
				result = num3;
			}
			num3 = DataTraceAt(trc, iData)->YvalSize + num3;
		}
		return result;
	}

	internal static unsafe int disp_find_next_peak_up(TraceStruct* trc, int mkrBin, int iData)
	{
		// The per-segment search is used only when segments exist and there is more than one.
		if (DataTraceAt(trc, iData)->YvalSize > 0 && DataTraceAt(trc, iData)->YvalSize < tracePoints(trc, iData))
		{
			return FindNextSegmentPeakUp(trc, mkrBin, iData);
		}
		int num = findNextPeakUp(trc, mkrBin, iData);
		if (num < 0)
		{
			// If no next peak is found, this falls back to findHighestBin. That result is discarded when it
			// equals the marker bin, so the marker never moves onto itself.
			num = findHighestBin(trc, iData);
			if (num == mkrBin)
			{
				num = -1;
			}
		}
		return num;
	}

	internal static unsafe int disp_find_peak(TraceStruct* trc, int iData)
	{
		return findHighestBin(trc, iData);
	}

	internal static unsafe void ChangeVariantType(_variant_t* b, ushort vartype, _variant_t* pSrc)
	{
		if (pSrc == null)
		{
			pSrc = b;
		}
		// With pSrc null the conversion is in place and is skipped when the variant already has
		// the requested type; a negative HRESULT goes to _com_issue_error.
		if (b != pSrc || vartype != *(ushort*)b)
		{
			int num = VariantChangeType((tagVARIANT*)b, (tagVARIANT*)pSrc, 0, vartype);
			if (num < 0)
			{
				_com_issue_error(num);
			}
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool MyArrayIsByRef(tagVARIANT* vVal)
	{
		// The vt field is the first ushort; 0x2000 is VT_ARRAY and 0x4000 VT_BYREF, and this is
		// true only when both flags are set.
		return (*(ushort*)vVal & 0x6000) == 24576;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool MyArrayIsArray(tagVARIANT* vVal)
	{
		return (*(ushort*)vVal & 0x2000) == 8192;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool MyArrayIsType(tagVARIANT* vVal, short iDataType)
	{
		ushort num = *(ushort*)vVal;
		// The low 12 bits hold the base type, so this matches arrays of iDataType whether or not
		// VT_BYREF is set.
		return (num & 0x2000) == 8192 && (num & 0xFFF) == iDataType;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool MyArrayIsTypeSize(tagVARIANT* vVal, short iDataType, int nCnt)
	{
		ushort num = *(ushort*)vVal;
		if ((num & 0x2000) == 8192 && (num & 0xFFF) == iDataType)
		{
			return MyArraySize(vVal) == nCnt;
		}
		return false;
	}

	internal static unsafe short MyArrayType(tagVARIANT* vVal)
	{
		// Strips the array and by-reference flags, leaving the base type and any other flag bits.
		return (short)(*(ushort*)vVal & ~0x6000);
	}

	internal static int VariantTypeSize(short iDataType)
	{
		// Sizes for VT_I2, VT_I4, VT_R4, VT_R8 and VT_VARIANT (16 bytes); other types give 0.
		// MyElementSize differs only by giving 0 for VT_VARIANT.
		switch (iDataType & ~0x6000)
		{
		case 2:
			return 2;
		case 3:
		case 4:
			return 4;
		case 5:
			return 8;
		case 12:
			return 16;
		default:
			return 0;
		}
	}

	internal static int MyElementSize(short iDataType)
	{
		switch (iDataType & ~0x6000)
		{
		case 2:
			return 2;
		case 3:
		case 4:
			return 4;
		case 5:
			return 8;
		default:
			return 0;
		}
	}

	internal static unsafe void* VariantDataPointer(tagVARIANT* vVal)
	{
		// For these scalar types the value sits in the VARIANT data union at byte offset 8; other
		// types give null.
		switch (*(ushort*)vVal & ~0x6000)
		{
		case 2:
			return (byte*)vVal + 8;
		case 3:
			return (byte*)vVal + 8;
		case 4:
			return (byte*)vVal + 8;
		case 5:
			return (byte*)vVal + 8;
		default:
			return null;
		}
	}

	internal static unsafe int MyArrayElementSize(tagVARIANT* vVal)
	{
		switch ((short)(*(ushort*)vVal) & ~0x6000)
		{
		case 2:
			return 2;
		case 3:
		case 4:
			return 4;
		case 5:
			return 8;
		default:
			return 0;
		}
	}

	internal static unsafe void MyVariantClear(tagVARIANT* vVal)
	{
		// A by-reference array is only reset with VariantInit, so the referenced data is not
		// freed; anything else goes through VariantClear.
		if ((*(ushort*)vVal & 0x6000) == 24576)
		{
			VariantInit(vVal);
		}
		else
		{
			VariantClear(vVal);
		}
	}

	internal static double pow(double _X, int _Y)
	{
		return intPowLoop(_X, _Y);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsComplexCoordType(int cord)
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
	internal static bool IsAmplitudeCoordType(int cord)
	{
		switch (cord)
		{
		case 4:
		case 5:
		case 3:
		case 2:
		case 16:
			return true;
		default:
			return false;
		}
	}

	internal static unsafe short DisplayDivisions(TraceStruct* trc)
	{
		// Values at or below 0 give 0 and values between 0 and 1 round up to 1, so 0.5 counts as
		// one division.
		if (trc->fDisplayDivisions <= 0f)
		{
			return 0;
		}
		if (trc->fDisplayDivisions < 1f)
		{
			return 1;
		}
		return double2Short(trc->fDisplayDivisions);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool HasProjector(TraceStruct* trc)
	{
		// Requires both a projector index of at least 1 and at least one display division.
		return trc->projectorXIndex >= 1 && DisplayDivisions(trc) >= 1;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsProjectionCoordType(int cord)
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
	internal static unsafe bool HasSegments(TraceStruct* trc, int iData)
	{
		return DataTraceAt(trc, iData)->YvalSize > 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsProjectionDisplay(TraceStruct* trc)
	{
		return HasProjector(trc) && !HasSegments(trc, -1) && IsProjectionCoordType(trc->coordAct);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsProjectionCoord(TraceStruct* trc)
	{
		// Narrower than IsProjectionCoordType: accepts 12 and 13 but not 14.
		return trc->coordAct == 12 || trc->coordAct == 13;
	}
}
}

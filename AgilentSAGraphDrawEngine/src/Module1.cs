/*
 * Numeric, drawing and hit-test helpers for plotting a trace held in a TraceStruct. Value helpers
 * turn complex samples into dB, magnitude or phase in degrees and fold phases into a window
 * centred on the trace's phaseCenter. The three unwrapping routines keep running totals in static
 * fields between calls, so each sweep must start with firstTime set and then feed points in order.
 * The drawing helpers share one created pen through ps.hOldPen, which DrawBegin clears and DrawEnd
 * releases. Drawn text is recorded as a singly linked list of TEXT_BLOCK rectangles on trc->text,
 * which the point and rectangle searches walk to find what a mouse position hits.
 */
namespace Agilent.SA.Graph.DrawEngine {
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module1 {
	/// <summary>
	/// Returns the level in dB of the complex value x + j·xImag, plus dbmRef, clamped below at
	/// -780. Because n holds the squared magnitude, power data uses 5·log10(n), which equals
	/// 10·log10|x|, and other data uses 10·log10(n), which equals 20·log10|x|. Example: x = 10,
	/// xImag = 0, dbmRef = 0 gives n = 100 and log10 = 2, so 20 dB normally and 10 dB for power
	/// data.
	/// </summary>
	internal static double myDb(double x, double xImag, [MarshalAs(UnmanagedType.U1)] Boolean powerData, double dbmRef) {
		double dRet;
		double n;

		// Check for zero or very small (can take log of very small positive number)
		n = x * x + xImag * xImag;
		// Squared magnitudes at or below 1e-38 become -300 before scaling, so Log10 never sees
		// zero.
		if (n <= 1.0E-38) {
			dRet = -300.0;
		} else {
			// Calculate magnitude and check within range
			n = Math.Log10(n);
			if (n > 300.0) {
				dRet = 300.0;
			} else {
				// After this step the log lies in [-300, 300], so the scaled value lies in [-3000,
				// 3000] before the floor is applied.
				dRet = (n < -300.0 ? -300.0 : n);
			}
		}

		// Convert to power
		dRet = (powerData ? dRet * 5.0 : dRet * 10.0);

		// Check for too small and adjust reference
		if (dRet < -780.0) {
			dRet = -780.0;
		} else {
			dRet = dRet + dbmRef;
			if (dRet < -780.0) {
				dRet = -780.0;
			} else if (dRet < 1e-10 && dRet > -1e-10) {
				// Results within 1e-10 of zero are snapped to exactly 0, so a value that cancels
				// against dbmRef shows as 0 rather than a tiny residue.
				dRet = 0;
			}
		}
		return (dRet);
	}

	internal static double myMag(double x, double xImag) {
		// A purely real value skips the square root and returns |x| directly.
		if (xImag == 0) {
			return x < 0 ? -x : x;
		} else {
			return Math.Sqrt(x * x + xImag * xImag);
		}
	}

	/// <summary>
	/// Returns the phase in degrees in (-180, 180]. Points on either axis get exact values such as
	/// 90 or 180 instead of going through Atan2, and the origin gives 0.
	/// </summary>
	internal static double myPhase(double x, double xImag) {
		const double dPi = 3.14159265359;

		// If zero
		if (x == 0) {
			if (xImag == 0) {
				return 0;
			} else if (xImag < 0) {
				return -90;
			} else {
				return (90);
			}
		}

		// If real axis
		if (xImag == 0) {
			if (x < 0) {
				return (180);
			} else {
				return (0);
			}
		}else {
			return Math.Atan2(xImag, x) * 180 / dPi;
		}
	}

	/// <summary>
	/// The exact answers at 90, 180, 270 and -90 avoid the small rounding residue that Math.Sin
	/// leaves with the truncated pi. Other angles go through the conversion.
	/// </summary>
	internal static double mySinDeg(double deg) {
		if (deg == 90) {
			return (1);
		} else if (deg == 180) {
			return (0);
		} else if (deg == 270 || deg == -90) {
			return (-1);
		} else {
			return (Math.Sin(deg * 3.14159265359 / 180.0));
		}
	}

	/// <summary>
	/// Same exact-angle shortcuts as mySinDeg, so cos(90) returns 0 and not about 1e-12.
	/// </summary>
	internal static double myCosDeg(double deg) {
		if (deg == 90) {
			return (0);
		} else if (deg == 180) {
			return (-1);
		} else if (deg == 270 || deg == -90) {
			return (0);
		} else {
			return (Math.Cos(deg * 3.14159265359 / 180));
		}
	}

	/// <summary>
	/// Angles within ±360 are returned unchanged. Others are reduced with %, which keeps the sign:
	/// 450 gives 90 and -450 gives -90.
	/// </summary>
	internal static double circlePhase(double phs) {
		if (phs <= 360 && phs >= (-360)) {
			return phs;
		} else {
			return phs % 360;
		}
	}

	/// <summary>
	/// Folds phs into the window (phaseCenter - 180, phaseCenter + 180] by adding or subtracting
	/// whole turns. With phaseCenter 0, -180 becomes 180 and 540 becomes 180.
	/// </summary>
	internal static double wrapPhase(TraceStruct* trc, double phs) {
		double dMaxPhs;
		double dMinPhs;
		dMaxPhs = trc->phaseCenter + 180;
		dMinPhs = trc->phaseCenter - 180;
		if (phs <= dMinPhs) {
			do {
				phs = phs + 360;
			} while (phs <= dMinPhs);
		}

		if (phs > dMaxPhs) {
			do {
				phs = phs - 360;
			} while (phs > dMaxPhs);
		}

		return (phs);
	}

	/// <summary>
	/// Same axis and origin handling as myPhase, followed by the same window fold as wrapPhase, all
	/// in one call.
	/// </summary>
	internal static double polarPhase(TraceStruct* trc, double x, double y) {
		const double dPi = 3.14159265359;
		double dMaxPhs;
		double dMinPhs;
		double phs;
		double rtnVal;

		// If zero
		if (x == 0) {
			if (y == 0) {
				phs = 0;
			} else if (y < 0) {
				phs = -90;
			} else {
				phs = 90;
			}
		}

		// If real axis
		else if (y == 0) {
			if (x < 0) {
				phs = 180;
			} else {
				phs = 0;
			}
		}

		else {
			phs = Math.Atan2(y, x) * 180 / dPi;
		}

		// The origin always ends up as 0 before the fold, whichever branch ran above.
		if (x == 0 && y == 0) {
			phs = 0;
		}

		rtnVal = phs;
		dMaxPhs = trc->phaseCenter + 180;
		dMinPhs = trc->phaseCenter - 180;
		// The test uses phs, but the loop changes rtVal. The two start equal, so the result
		// matches wrapPhase.
		if (phs <= dMinPhs) {
			do {
				rtnVal = rtnVal + 360;
			} while (rtnVal <= dMinPhs);
		}

		if (rtnVal > dMaxPhs) {
			do {
				rtnVal = rtnVal - 360;
			} while (rtnVal > dMaxPhs);
		}

		return rtnVal;
	}

	/// <summary>
	/// Returns a continuous phase in degrees across calls. The first call picks an offset of -pi or
	/// +pi when the start lies beyond ±pi/2, so the trace begins near 0. Each later jump larger
	/// than pi shifts the offset by a full turn. Example: 3.0 rad, then -3.0 rad gives about -8.1°
	/// and then +8.1°, not a swing of 343°.
	/// </summary>
	internal static double myPhsTrellis(double x, double xImag, [MarshalAs(UnmanagedType.U1)] Boolean firstTime) {
		const double dPi = 3.14159265359;
		double dPhase = Math.Atan2(xImag, x);

		double dPhaseOut;
		if (firstTime) {
			vg = 0;
			if (dPhase > 1.570796326795) {
				vg = 0 - dPi;
			} else if (dPhase < -1.570796326795) {
				vg = dPi + 0;
			}

			vj = dPhase;
		}

		double dPhaseDelta = dPhase - vj;
		// The firstTime guard stops the first point from being compared against the previous
		// sweep's stored phase.
		if (Math.Abs(dPhaseDelta) > dPi && !firstTime) {
			if (dPhaseDelta > 0) {
				vg = vg - 2 * dPi;
			} else {
				vg = vg + 2 * dPi;
			}
		}

		vj = dPhase;
		dPhaseOut = (vg + dPhase) * 180 / dPi;

		return dPhaseOut;
	}

	/// <summary>
	/// Degree-based unwrap using a stored turn counter and the previous raw input. Example: 170
	/// then -170 gives a delta of -340, so the counter becomes 1 and the output is -170 + 360 =
	/// 190.
	/// </summary>
	internal static double myUnwrap(double y, [MarshalAs(UnmanagedType.U1)] Boolean firstTime) {
		double x;
		int l;
		if (firstTime) {
			vi = 0;
			vk = y;
		}

		x = y;
		double k;
		k = y - vk;
		if (Math.Abs(k) > 180) {
			if (k > 0) {
				vi = vi - 1;
			} else {
				vi = vi + 1;
			}
		}

		l = vi;
		if (l != 0) {
			y = l * 360 + y;
		}

		// The raw input, not the corrected output, is kept so the next delta compares raw values.
		vk = x;

		return y;
	}

	/// <summary>
	/// Radian version of myUnwrap. It takes the phase with Atan2, counts turns when successive raw
	/// phases differ by more than pi, and returns degrees.
	/// </summary>
	internal static double myPhsUnwrap(double x, double xImag, [MarshalAs(UnmanagedType.U1)] Boolean firstTime) {
		const double dPi = 3.14159265359;
		double dPhase = Math.Atan2(xImag, x);
		double dPhseOut;
		if (firstTime) {
			vf = 0;
			vh = dPhase;
		}

		double dPhaseDelta;
		double k;
		k = dPhase;
		dPhaseDelta = dPhase - vh;
		if (Math.Abs(dPhaseDelta) > dPi) {
			if (dPhaseDelta > 0) {
				vf = vf - 1;
			} else {
				vf = vf + 1;
			}
		}

		// It is still necessary to correct the angle from plus or minus 180 to
		// plus or minus 360.
		if (vf != 0) {
			dPhase = vf * 2 * dPi + dPhase;
		}

		vh = k;
		dPhseOut = dPhase * 180 / dPi;

		return dPhseOut;
	}

	/// <summary>
	/// True only for a non-null trace whose y coordinate type is 8 or 10 and that isVectorOrPolar
	/// does not claim.
	/// </summary>
	internal static Boolean unitCircle( TraceStruct* trc) {
		if (trc == null) {
			return false;
		}

		Boolean rtVal = (trc->yCord.cordTyp == 8 || trc->yCord.cordTyp == 10);

		if (isVectorOrPolar(trc)) {
			rtVal = false;
		}

		return rtVal;
	}

	/// <summary>
	/// Scaler callbacks share one signature: trace plus in-place value pointers. The unity forms
	/// leave the values as they are.
	/// </summary>
	internal static void unityScaler(TraceStruct* unused, double* y) { }
	internal static void unityCmplx(TraceStruct* unused, double* r, double* i) { }
	internal static void sqrScaler(TraceStruct* unused, double* y) {
		double t;
		t = *y;
		*y = t * t;
	}

	/// <summary>
	/// Squares the complex value in place: (r + jt)² = r² - t² + j·2rt. Both inputs are copied
	/// first because real is overwritten before imag is computed.
	/// </summary>
	internal static void sqrCmplx(TraceStruct* unused, double* real, double* imag) {
		double t;
		double r;
		r = *real;
		t = *imag;
		*real = r * r - t * t;
		*imag = r * 2.0 * t;
	}

	internal static void sqrtScaler(TraceStruct* unused, double* y) {
		*y = Math.Sqrt(*y);
	}

	/// <summary>
	/// Principal complex square root: it takes the square root of the magnitude and halves the
	/// Atan2 angle. Example: -4 + j0 has magnitude 4 and angle pi, giving a root of magnitude 2 at
	/// pi/2, which is about 0 + j2.
	/// </summary>
	internal static void sqrtCmplx(TraceStruct* unused, double* real, double* imag) {
		double r, s, t;
		t = *real;
		s = *imag;

		r = Math.Sqrt(Math.Sqrt(s * s + t * t));
		s = Math.Atan2(*imag, *real) / 2.0;
		*real = Math.Cos(s) * r;
		*imag = Math.Sin(s) * r;
	}

	internal static void userScaler(TraceStruct* trc, double* y) {
		CtlOnUnitConvert(trc, y);
	}

	internal static void userScalerCmplx(TraceStruct* trc, double* real, double* imag) {
		CtlOnUnitConvert(trc, real, imag);
	}

	internal static Boolean age(TraceStruct* trc, XCordStruct* xCord) {
		return false;
	}

	/// <summary>
	/// False unless isVolt holds. Base type 3 then needs unit index 3 or 0. Base type 0 needs
	/// coordinate type 5 or 16 and unPhaseData equal to 0. Any other base type gives false.
	/// </summary>
	internal static Boolean isCoordWatts(TraceStruct* trc) {
		int cordSrc = yCordBaseType(trc);
		int horzUnitInx = yCordUnit(trc);
		if (!isVolt(trc)) {
			return false;
		}

		if (cordSrc == 3) {
			return (horzUnitInx == 3 || horzUnitInx == 0);
		} else if (cordSrc == 0) {
			return ((trc->yCord.cordTyp == 5 || trc->yCord.cordTyp == 16) && trc->unPhaseData == 0);
		} else {
			return false;
		}
	}

	/// <summary>
	/// Complex data is interleaved as real, imaginary pairs, so sample i is read at 2i, or at 2i +
	/// 1 for the imaginary part. Example: index 3, complex, imaginary reads element 7.
	/// </summary>
	internal static double dataValueAt(double* pSrc, int index, [MarshalAs(UnmanagedType.U1)] Boolean bImag, [MarshalAs(UnmanagedType.U1)] Boolean bComplex, [MarshalAs(UnmanagedType.U1)] Boolean bDbl) {
		double dRet;

		if (bComplex) {
			index = index << 1;
		}

		if (bImag) {
			index = index + 1;
		}

		if (bDbl) {
			dRet = pSrc[index];
		} else {
			dRet = pSrc[index];
		}
		return dRet;
	}

	/// <summary>
	/// Rounds |dIndex| to an int and mirrors its bits: bit 0 maps to msb, bit 1 to msb &gt;&gt; 1,
	/// and so on. Example: 6 (binary 110) with msb 4 gives 3 (binary 011). In dual mode the low bit
	/// is set aside, the rest is reversed, and that bit is put back as the least significant bit.
	/// Values outside the int range return 1.
	/// </summary>
	internal static int bitReverseIndex(double dIndex, int msb, [MarshalAs(UnmanagedType.U1)] Boolean bCordYDual) {
		var dtIndex = default(int);
		int evt = 0;
		Boolean mod = false;

		if (dIndex > 2147483647.0 || dIndex < -2147483648.0) {
			return 1;
		}

		dtIndex = (int)(Math.Abs(dIndex) + 0.5);
		if (bCordYDual) {
			mod = (dtIndex & 1) != 0;
			dtIndex = dtIndex / 2;
		}

		if (dtIndex > 0) {
			do {
				if ((dtIndex & 1) != 0) {
					evt = evt | msb;
				}

				dtIndex = dtIndex >> 1;
				msb = msb >> 1;
			}
			while (dtIndex > 0);
		}

		if (bCordYDual) {
			evt = evt << 1;
			if (mod) {
				evt = evt + 1;
			}
		}
		return evt;
	}

	// Wraps xVal into one eye width so that it maps to a position in the eye diagram.
	internal static double xEyeWrap(TraceStruct* trc, double xVal) {
		double dxStart;
		double dXInc;
		double dRetVal = xVal;
		double dToMod;
		int dInxToMod;
		int intDiv;
		Boolean cordY;
		int viewXinSymbol;

		// Traces without a hard x increment are returned unchanged, because there is no eye period
		// to wrap into.
		if (!hasHardXIncrement(trc)) {
			return dRetVal;
		}

		dxStart = xStartData(trc, -1);
		dXInc = xDeltaData(trc, -1);

		short viewXinSymbolAsShort;
		viewXinSymbol = trc->viewXinSymbol;
		if (viewXinSymbol < 1) {
			intDiv = 1;
		} else {
			intDiv = viewXinSymbol;
		}

		//Calculate the horizontal increment
		if (trc->hardXincrement <= 0) {
			viewXinSymbolAsShort = 0;
		} else if (trc->hardXincrement < 1) {
			viewXinSymbolAsShort = 1;
		} else {
			viewXinSymbolAsShort = double2Short(trc->hardXincrement);
		}

		// The period is the step count times the symbols in view times the x increment. Example:
		// hardXincrement 8, viewXinSymbol 2 and increment 1 give a period of 16, so 37 with start
		// 0 maps to 5.
		dInxToMod = viewXinSymbolAsShort * intDiv;
		dToMod = dInxToMod * dXInc;

		if (dToMod <= 0) {
			return dRetVal;
		}

		cordY = (trc->yCord.cordTyp == 12 || trc->yCord.cordTyp == 13);

		// For coordinate types 12 and 13 the window starts half a period earlier, plus half an
		// increment when the index count is odd, so it is centred on the start.
		if (cordY) {
			dxStart = (dInxToMod & 1) * 0.5 * dXInc - dToMod * 0.5 + dxStart;
		}
		if (dRetVal > dxStart) {
			// Move the floating point up/down to a zero offseted quantity.
			dRetVal = (dRetVal - dxStart) % dToMod;
			// test for zero quantity.
			if (dRetVal > (dToMod - dXInc * 0.01)) {
				// A remainder within 1% of an increment below the full period is taken back by one
				// period. This keeps rounding error from placing a point at the right edge instead
				// of near the left.
				dRetVal = dRetVal - dToMod;
			}
			// Move it back up.
			dRetVal = dxStart + dRetVal;
		}
		return dRetVal;
	}

	/// <summary>
	/// Doubles N until it reaches dMax, then halves it. 100 gives 64, 64 gives 32, and any dMax of
	/// 1 or less gives 0. Values outside the int range return 1.
	/// </summary>
	internal static int prevPowerOf2(double dMax) {
		long N = 1;

		// If out of bounds
		if (dMax > 2147483647.0 || dMax < -2147483648.0) {
			return 1;
		}

		if (1 < dMax) {
			do {
				N = N * 2;
			} while (N < dMax);
		}

		return (int)(N >> 1);
	}

	internal static Boolean hasProcInx(TraceStruct* trc, int iData) {
		DataTrace* data = DataTraceAt(trc, iData);

		return data->procInx > 0;
	}

	internal static double xStartData(TraceStruct* trc, int iData) {
		DataTrace* data = DataTraceAt(trc, iData);

		return data->pXStart;
	}

	internal static double xDeltaData(TraceStruct* trc, int iData) {
		DataTrace* data = DataTraceAt(trc, iData);

		// When unPhsRefCount is set, the stored delta is halved. inx2seg and xRight2inx also treat
		// indices in pairs under this flag.
		if (!trc->unPhsRefCount) {
			return data->pXDelta;
		} else {
			return data->pXDelta / 2.0;
		}
	}

	internal static double traceXincr(TraceStruct* trc) {
		return xDeltaData(trc, -1);
	}

	internal static Boolean isPower(TraceStruct* trc) {
		return trc->powerData;
	}

	internal static Boolean isZoomModeOn(TraceStruct* trc) {
		return false;
	}

	internal static double inputImpedance(TraceStruct* trc) {
		return 1e6;
	}

	/// <summary>
	/// Maps an x index to an eye-segment x value: the index, halved when unPhsRefCount is set, is
	/// divided by procInx and scaled by eyeWidth from eyeStart. Negative indices, no data, time
	/// data or no procInx give 0.
	/// </summary>
	internal static double inx2seg(TraceStruct* trc, int xInx, int iData) {
		// Grab the trace from the structure.
		DataTrace* data = DataTraceAt(trc, iData);

		if (xInx >= 0 && anyData(trc, -1) && data->isTime == false && hasProcInx(trc, iData)) {
			if (data->unPhsRefCount) {
				xInx = xInx / 2;
			}

			// Calculate the data
			return (xInx / data->procInx) * trc->eyeWidth + trc->eyeStart;
		} else {
			return 0;
		}
	}

	internal static int xRight2inx(TraceStruct* trc, double xVal) {
		int dRight = x2inx(trc, xVal, -1);
		// Under unPhsRefCount an odd index is moved down to the even one of its pair.
		if (trc->unPhsRefCount && (dRight & 1) == 1) {
			dRight = dRight - 1;
		}
		return dRight;
	}

	internal static double getPixelRatio(TraceStruct* trc) {
		var xDPI = default(int);
		var yDPI = default(int);
		xDPI = GetDeviceCaps(trc->ps.hdc, LOGPIXELSX);
		yDPI = GetDeviceCaps(trc->ps.hdc, LOGPIXELSY);
		// Vertical DPI over horizontal DPI of the trace's device context. This is 1.0 when both
		// are equal.
		return (yDPI / (double)xDPI);
	}

	//We need to call DrawBegin to prepare informations to draw a figure.
	internal static void DrawBegin(TraceStruct* trc) {
		// Initialize drawing stuff.
		trc->ps.hOldPen = 0;
	}

	// The function must be called explicitly when completes figure drawing.
	internal static void DrawEnd(TraceStruct* trc) {
		// Do final cleanup.
		int pDefaultPen = trc->ps.hOldPen;
		if (pDefaultPen != 0) {
			// SelectObject returns the pen it replaces, which is the pen created in
			// drawPenColorWidth, so that pen is deleted and the original is back in the DC.
			DeleteObject(SelectObject(trc->ps.hdc, pDefaultPen));
			trc->ps.hOldPen = 0;
		}
	}

	internal static int selectedTraceColor(TraceStruct* trc, int penType) {
		int iTr = trc->lv.specItemSel;

		return getPenColor(trc, iTr, penType);
	}

	internal static void selectTracePen(TraceStruct* trc, int penType) {
		int iTr = trc->lv.specItemSel;
		int penWidth;
		int lColor;

		lColor = getPenColor(trc, iTr, penType);
		penWidth = getPenWidth(trc, iTr, penType);
		drawPenColorWidth(trc, lColor, penWidth);
	}

	// Used for nondata drawing
	internal static void drawPenColorWidth(TraceStruct* trc, int lColor, int nPenWidth) {
		// Any pen made by an earlier call is put back and deleted first. This keeps at most one
		// created pen alive, and hOldPen always holds the DC's original pen.
		int pDefaultPen = trc->ps.hOldPen;
		if (pDefaultPen != 0) {
			DeleteObject(SelectObject(trc->ps.hdc, pDefaultPen));
			trc->ps.hOldPen = 0;
		}

		var NewPen = CreatePen(PS_SOLID, nPenWidth, lColor);

		//Save the previously selected pen.
		trc->ps.hOldPen = SelectObject(trc->ps.hdc, NewPen);

		//Set text to transparent and foreground color.
		SetBkMode(trc->ps.hdc, TRANSPARENT);
		SetTextColor(trc->ps.hdc, lColor);
	}

	// Used for data drawing
	internal static void selectDataPen(TraceStruct* trc, int iTrc, int penType) {
		var lColor = default(int);
		var nLineWidth = default(int);

		lColor = getPenColor(trc, iTrc, penType);
		nLineWidth = getPenWidth(trc, iTrc, penType);
		drawPenColorWidth(trc, lColor, nLineWidth);
	}

	internal static int selectedTracePenWidth(TraceStruct* trc, int penType) {
		int penWidth;
		penWidth = getPenWidth(trc, trc->lv.specItemSel, penType);
		return (penWidth);
	}

	internal static void drawLineType(TraceStruct* trc, int lineType) {
	}

	internal static void drawLine(TraceStruct* trc, int x, int y) {
		LineTo(trc->ps.hdc, x, y);
	}

	/// <summary>
	/// Both the brush and the outline pen use lColor. The previous pen is restored and the
	/// temporary one deleted, then the same is done for the brush, so the DC is left as it was
	/// found.
	/// </summary>
	internal static void fillPolygonColor(TraceStruct* trc, int lColor, tagPOINT* pt, int nPt) {
		var pBrush = default(HBRUSH__*);
		var pOldPen = default(HPEN__*);
		pBrush = (HBRUSH__*)SelectObject(trc->ps.hdc, CreateSolidBrush(lColor));
		pOldPen = (HPEN__*)SelectObject(trc->ps.hdc, CreatePen(PS_SOLID, 0, lColor));
		Polygon(trc->ps.hdc, pt, nPt);
		DeleteObject(SelectObject(trc->ps.hdc, pOldPen));
		DeleteObject(SelectObject(trc->ps.hdc, pBrush));
	}

	internal static void gotoXY(TraceStruct* trc, int x, int y) {
		// Coordinates are stored as short, so values beyond the 16-bit range wrap.
		trc->ps.x = (short)x;
		trc->ps.y = (short)y;
	}

	internal static void clearX_left(TraceStruct* trc, int x) {
		var y = trc->ps.y;
		// Fills the area from the current position to x across one text line height, using fill
		// type 5.
		fillRectPenColor(trc, 5, trc->ps.x, y, x, trc->ps.textHeight + y);
	}

	// Text manipulation routines for detecting text selection.
	internal static TEXT_BLOCK* allocTextBlock() {
		return (TEXT_BLOCK*)halloc(1, sizeof(TEXT_BLOCK));
	}

	internal static void freeTextBlock(TEXT_BLOCK* text) {
		hfree(text);
	}

	/// <summary>
	/// Walks the list and frees every node. The next pointer is read before its node is freed, and
	/// the head is cleared so later searches see an empty list.
	/// </summary>
	internal static void freeText(TraceStruct* trc) {
		TEXT_BLOCK* pTxt;
		TEXT_BLOCK* prevPtr;

		pTxt = trc->text;

		// Jump out if there are no text blocks
		if (pTxt == null) {
			return;
		}

		// Get rid of all text blocks
		do {
			prevPtr = pTxt;
			pTxt = pTxt->next;
			hfree(prevPtr);
		} while (pTxt != null);

		// Mark the head as empty
		trc->text = null;
	}

	// Marks blocks of type textType as free.  Clears the textType entries
	// to not contain text.
	internal static void beginTextGroup(TraceStruct* trc, int textType) {
		// Blocks of this type are marked with -1. The searches below skip -1, so old hits stop
		// matching until the group is drawn again.
		TEXT_BLOCK* pTxtBlock;

		pTxtBlock = trc->text;
		trc->currentTextType = textType;

		// Jump out if there are no text blocks
		if (pTxtBlock == null) {
			return;
		}

		do {
			if (pTxtBlock->textType == textType) {
				pTxtBlock->textType = -1;
			}
			pTxtBlock = pTxtBlock->next;
		}
		while (pTxtBlock != null);
	}

	internal static void endTextGroup(TraceStruct* trc) {
		trc->currentTextType = -1;
	}

	// Returns the text block that will be hit by the event.  Must
	// pass an x,y coordinate (most likely from the mouse) and the 
	// text type to search. 
	internal static TEXT_BLOCK* ptInTextType(TraceStruct* trc, short xPos, short yPos, int textType) {
		TEXT_BLOCK* pTxtWindow = trc->text;

		if (pTxtWindow != null) {
			do {
				// We found a match
				if (pTxtWindow->textType == textType && xPos >= pTxtWindow->left && xPos <= pTxtWindow->right && yPos >= pTxtWindow->top && yPos <= pTxtWindow->bottom) {
					break;
				}

				// Continue with the next item if there is one
				pTxtWindow = pTxtWindow->next;
			}
			while (pTxtWindow != null);
			return pTxtWindow;
		}

		return null;
	}

	// Returns the text block that has a matching text type.
	internal static TEXT_BLOCK* findTextType(TraceStruct* trc, int textType) {
		TEXT_BLOCK* pTxtWindow = trc->text;

		if (pTxtWindow != null) {
			do {
				// We found a match
				if (pTxtWindow->textType == textType) {
					break;
				}

				// Continue with the next item if there is one
				pTxtWindow = pTxtWindow->next;
			}
			while (pTxtWindow != null);
			return pTxtWindow;
		}
		return null;
	}

	// Returns the text block that will be hit by the event.  Must
	// pass an x,y coordinate (most likely from the mouse).
	internal static TEXT_BLOCK* ptInTextWindow(TraceStruct* trc, short xPos, short yPos) {
		TEXT_BLOCK* pTxtWindow = trc->text;
		var type = default(int);

		if (pTxtWindow != null) {
			do {
				// We found a match
				type = pTxtWindow->textType;
				// Blocks of type -1 (released) and type 13 are never hit here. Otherwise the first
				// block in list order that contains the point wins.
				if (type != -1 && type != 13 && xPos >= pTxtWindow->left && xPos <= pTxtWindow->right && yPos >= pTxtWindow->top && yPos <= pTxtWindow->bottom) {
					break;
				}

				// Continue with the next item if there is one
				pTxtWindow = pTxtWindow->next;
			}
			while (pTxtWindow != null);
			return pTxtWindow;
		}

		return null;
	}

	internal static TEXT_BLOCK* rectInTextWindow(TraceStruct* trc, MYRECT* rc) {
		TEXT_BLOCK* pTxtWindow = trc->text;
		var type = default(int);

		// We found a match
		if (pTxtWindow != null) {
			do {
				type = pTxtWindow->textType;
				// Overlap test with each block shrunk by one pixel per side, so rectangles that
				// only touch an edge do not match. Example: a block with left 10 does not match a
				// rectangle whose right edge is 11.
				if (type != -1 && type != 13 && rc->right > pTxtWindow->left + 1 && rc->left < pTxtWindow->right - 1 && rc->bottom > pTxtWindow->top + 1 && rc->top < pTxtWindow->bottom - 1) {
					break;
				}

				// Continue with the next item if there is one
				pTxtWindow = pTxtWindow->next;
			}
			while (pTxtWindow != null);
			return pTxtWindow;
		}
		return null;
	}

	// Call this after drawing a string and it is added to the list.
	internal static Boolean addTextBlockAtPos(TraceStruct* trc, int textType, short xWidth, short yHeight) {
		// Widths and heights below 1 are raised to 1 so every block covers at least one pixel.
		if (xWidth < 1) {
			xWidth = 1;
		}
		if (yHeight < 1) {
			yHeight = 1;
		}

		short stExt;
		short ctlExt;
		int x = trc->ps.x;
		int y = trc->ps.y;
		stExt = (short)x;
		int cy = (short)(yHeight + y - 1);
		// The extents are inclusive. Example: x = 100 and width 30 give left 100 and right 129.
		ctlExt = (short)(xWidth + stExt - 1);

		return addTextBlock(trc, textType, stExt, ctlExt, (short)y, (short)cy);
	}

	internal static void InvertTextColor(TraceStruct* trc, [MarshalAs(UnmanagedType.U1)] Boolean bSave) {
		if (!trc->doPrint) {
			if (bSave) {
				// bSave true stores the current background mode and switches to opaque; false puts
				// the stored mode back. Calls should therefore come in save, restore pairs.
				vv = SetBkMode(trc->ps.hdc, OPAQUE);
			} else {
				SetBkMode(trc->ps.hdc, vv);
			}

			uint c = GetTextColor(trc->ps.hdc);
			// SetBkColor returns the old background colour, which becomes the text colour, so the
			// two colours swap. A second call swaps them back. Nothing happens while printing.
			SetTextColor(trc->ps.hdc, SetBkColor(trc->ps.hdc, c));
		}
	}

	internal static Boolean drawTextAt(TraceStruct* trc, int x, int y, sbyte* s, int textType) {
		trc->ps.x = (short)x;
		trc->ps.y = (short)y;
		return drawTextAtPos(trc, s, textType);
	}

	internal static Boolean drawTextAtAlt(TraceStruct* trc, int x, int y, sbyte* s, int textType) {
		trc->ps.x = (short)x;
		trc->ps.y = (short)y;
		return drawTextRightAtPos(trc, s, textType);
	}

	internal static int isinf(double x) {
		return 0;
	}

	internal static int isnan(double x) {
		return 0;
	}

	// _bstr_t helper functions.

	internal static uint bstrLength(_bstr_t.Data_t* Data) {
		uint siz;

		// A null string handle counts as length 0 rather than being passed to SysStringLen.
		if (Data->m_wstring != 0) {
			siz = SysStringLen(Data->m_wstring);
		} else {
			siz = 0;
		}
		return (siz);
	}

	internal static Boolean isMagCord(int cord) {
		return (cord == 8 || cord == 9 || cord == 10 || cord == 11);
	}

	internal static Boolean isLogMagCord(int cord) {
		return (cord == 8 || cord == 10);
	}

	internal static Boolean isVoltCord(int cord) {
		return (cord == 2 || cord == 3 || cord == 4 || cord == 5 || cord == 16);
	}

	/// <summary>
	/// Step count from hardXincrement: 0 when it is not positive, 1 when it is below 1, otherwise
	/// the rounded short from double2Short. xEyeWrap uses the same rule.
	/// </summary>
	internal static short xIncrementSteps(TraceStruct* trc) {
		if (trc->hardXincrement <= 0) {
			return 0;
		}
		if (trc->hardXincrement < 1) {
			return 1;
		}

		return double2Short(trc->hardXincrement);
	}

	internal static Boolean isSymbolViewOn(TraceStruct* trc) {
		// Symbol view needs at least one symbol in view and a positive increment. An increment of
		// 1 or more must also convert to a step count of at least 1.
		if (trc->viewXinSymbol < 1 || trc->hardXincrement <= 0 || (trc->hardXincrement >= 1 && double2Short(trc->hardXincrement) < 1)) {
			return false;
		} else {
			return true;
		}
	}

	// Rectangular graph types.
	internal static Boolean isEyeCord(int cord) {
		return (cord == 12 || cord == 13 || cord == 14);
	}

	internal static Boolean dataHasProcInx(TraceStruct* trc, int iData) {
		DataTrace* data = DataTraceAt(trc, iData);
		return (data->procInx > 0);
	}

	internal static Boolean isPartialProcInx(TraceStruct* trc, int iData) {
		DataTrace* data = DataTraceAt(trc, iData);

		return (data->procInx > 0 && data->procInx < tracePoints(trc, iData));
	}

	internal static Boolean isEyeView(TraceStruct* trc) {
		int nRC;
		Boolean rtVal;
		if (trc->viewXinSymbol < 1 || trc->hardXincrement <= 0 || (trc->hardXincrement >= 1 && double2Short(trc->hardXincrement) < 1)) {
			rtVal = false;
		} else {
			rtVal = true;
		}

		// Eye view also needs the trace to have no procInx and a coordinate type of 12, 13 or 14.
		if (rtVal && !hasProcInx(trc, -1)) {
			// Eye diagrams
			nRC = trc->yCord.cordTyp;
			return (nRC == 12 || nRC == 13 || nRC == 14);
		} else {
			return false;
		}
	}

	internal static Boolean isWaveformView(TraceStruct* trc) {
		Boolean rtVal;
		int nRC;

		// Only symbolMode 1 can be a waveform. A partial procInx (above 0 and below the point
		// count) then allows only coordinate types 2 to 5 and 16. Otherwise any type outside 8 to
		// 14 qualifies.
		if (trc->symbolMode != 1) {
			return false;
		}
		if (isPartialProcInx(trc, -1)) {
			rtVal = true;
		} else {
			rtVal = false;
		}

		nRC = trc->yCord.cordTyp;
		if (rtVal) {
			return (nRC == 2 || nRC == 3 || nRC == 4 || nRC == 5 || nRC == 16);
		} else {
			return (!(nRC >= 8 && nRC <= 11) && (nRC < 12 || nRC > 14));
		}
	}

	internal static Boolean isTimeTraceView(TraceStruct* trc) {
		// Time traces qualify unless their coordinate type is 8 or 10 or they are shown as an eye
		// view.
		if (trc->tType == 1 && trc->yCord.cordTyp != 8 && trc->yCord.cordTyp != 10 && !isEyeView(trc)) {
			return true;
		} else {
			return false;
		}
	}

	internal static int symbolViewCount(TraceStruct* trc) {
		short viewInc;
		var rtVal = default(int);
		viewInc = trc->viewXinSymbol;
		// At least 1, so callers can divide by the result.
		if (viewInc < 1) {
			rtVal = 1;
		} else {
			rtVal = viewInc;
		}

		return (rtVal);
	}

	internal static Boolean isConversionDisabled(TraceStruct* trc) {
		return false;
	}

	internal static Boolean isConversionZoomed(TraceStruct* trc) {
		return false;
	}

	// This function determines if Change Conversion menu items
	// should be greyed or not.
	internal static Boolean isConversionGreyed(TraceStruct* trc) {
		return false;
	}

	internal static double xResolution(TraceStruct* trc) {
		return 0;
	}

	internal static void drawVertLine(TraceStruct* trc, int x, int y, int y2) {
		// Moves to (x, y), then draws to (x, y2), leaving the current position at the lower end.
		drawMove(trc, x, y);
		drawLine(trc, x, y2);
	}
}
}

using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Agilent.SA.Graph.DrawEngine
{
	internal unsafe partial class Module1
	{
		#region --- paint pipeline ---
		/// <summary>
		/// Draws the whole plot into the window hwnd: background, grid, the data traces, the
		/// annotation and the markers, with the control's Draw* events between the stages.
		/// </summary>
		internal static void TraceRefreshRaw(TraceStruct* trc, int hwnd)
		{
			if (trc == null || s_bPlotting)
				return;
			s_bPlotting = true;
			try
			{
				trc->hwnd = hwnd;
				TraceUpdateBegin(trc);
				int hdc = trc->ps.hdc;
				HDC__* h = (HDC__*)hdc;
				GdiDC dc = GdiGet(hdc) as GdiDC;
				Size client = dc != null ? dc.bitmap.Size : new Size(1, 1);

				FillRectColor(hdc, 0, 0, client.Width, client.Height, *(int*)((byte*)trc + 1228));
				layoutPlot(trc, client);
				CtlOnDrawBeforeBackground(trc, h, h);
				fillRectPenColor(trc, PenBack, trc->gridXMin, trc->gridYMax, trc->gridXMax + 1, trc->gridYMin + 1);
				for (int i = 0; i < trc->m_dataTraceCount; i++)
					convertTrace(trc, DataTraceAt(trc, i));
				scaleSetup(trc);
				drawGrid(trc);
				CtlOnDrawBackground(trc, h, h);

				CtlOnDrawBeforeData(trc, h, h);
				IntersectClipRect(hdc, trc->gridXMin, trc->gridYMax, trc->gridXMax + 1, trc->gridYMin + 1);
				for (int i = 0; i < trc->m_dataTraceCount; i++)
				{
					if (!hasTraceData(trc, i))
						continue;
					*(int*)((byte*)trc + 804) = i;
					CtlOnDrawBeforeDataTrace(trc, h, h);
					drawTraceData(trc, i);
					CtlOnDrawDataTrace(trc, h, h);
				}
				CtlOnDrawData(trc, h, h);
				CtlChainDrawData(trc, h, h);
				SelectClipRgn(hdc, 0);

				// The texts drawn below register again; earlier blocks of the engine's own types are freed.
				for (int t = (int)TextType.YTop; t <= (int)TextType.Mkr9; t++)
					beginTextGroup(trc, t);
				endTextGroup(trc);
				drawAnnotation(trc);

				CtlOnDrawBeforeMarker(trc, h, h);
				clearAllMarkers(trc);
				calcAllMarkers(trc);
				for (int i = 0; i < trc->numMarkers; i++)
					drawAMarker(trc, i);
				if (trc->isCustom != 0)
					CtlOnDrawCustomMarker(trc, h, h);
				CtlOnDrawMarker(trc, h, h);
				dispBox(trc);
				TraceUpdateEnd(trc);
				*((byte*)trc + 859) = 0;
				trc->bDataChged = 0;
				*((byte*)trc + 861) = 0;
				trc->bChanged = 0;
				trc->m_dataUpdate = false;
				trc->m_annDefaultUpdate = false;
				trc->bTlChged = 0;
			}
			finally
			{
				s_bPlotting = false;
			}
		}

		/// <summary>Paint of the control: draws and copies the picture to the paint's Graphics.</summary>
		internal static void TracePaint(TraceStruct* trc, int hwnd, Graphics g)
		{
			Graphics old = s_presentTo;
			s_presentTo = g;
			try { TraceRefreshRaw(trc, hwnd); }
			finally { s_presentTo = old; }
		}

		/// <summary>Draws this trace's data into another control's device context (a linked control).</summary>
		internal static void TraceDrawDataTo(TraceStruct* trc, int hdc)
		{
			int saved = trc->ps.hdc;
			trc->ps.hdc = hdc;
			for (int i = 0; i < trc->m_dataTraceCount; i++)
				if (hasTraceData(trc, i))
					drawTraceData(trc, i);
			DrawEnd(trc);
			trc->ps.hdc = saved;
		}

		/// <summary>
		/// Places the grid in the client area, leaving room for the Y labels on the left, the X
		/// labels and title below and the title and marker readout above.
		/// </summary>
		private static void layoutPlot(TraceStruct* trc, Size client)
		{
			int lineHeight = Math.Max(8, TextExtent(trc->ps.hdc, "0").Height);
			int charWidth = Math.Max(4, TextExtent(trc->ps.hdc, "0").Width);
			bool xAnn = trc->m_Xann.m_visible != 0, yAnn = trc->m_Yann.m_visible != 0;
			int left = yAnn ? charWidth * 9 : 4;
			int right = charWidth * 2;
			int top = lineHeight + 6;
			int bottom = xAnn ? lineHeight * 2 + 8 : 4;
			RECTLTRB* r = &trc->graphExtRect;
			r->left = left;
			r->top = top;
			r->right = Math.Max(left + 2, client.Width - right);
			r->bottom = Math.Max(top + 2, client.Height - bottom);
			TraceChanged(trc);
		}

		/// <summary>X and Y limits from the scale styles, then the pixel factors (scaleInit).</summary>
		internal static void scaleSetup(TraceStruct* trc)
		{
			double xLo = 0, xHi = 1;
			if (trc->xDataMax > trc->xDataMin)
			{
				xLo = trc->xDataMin;
				xHi = trc->xDataMax;
			}
			else
			{
				bool any = false;
				for (int t = 0; t < trc->m_dataTraceCount; t++)
				{
					DataTrace* d = DataTraceAt(trc, t);
					point* pts = (point*)(uint)d->pPoints;
					if (pts == null || d->NumberOfPoints < 1 || trc->yCord.cordTyp == 8 || trc->yCord.cordTyp == 10)
						continue;
					for (int i = 0; i < d->NumberOfPoints; i++)
					{
						double x = pts[i].x;
						if (!any) { xLo = xHi = x; any = true; }
						if (x < xLo) xLo = x;
						if (x > xHi) xHi = x;
					}
				}
			}
			trc->xScaleMin = xLo;
			trc->xScaleMax = xHi;
			switch ((YAxisType)trc->yStyle)
			{
				case YAxisType.Fixed:
					trc->yScaleMin = trc->yMin;
					trc->yScaleMax = trc->yMax;
					break;
				case YAxisType.AutoOnce:
					if (autoOnceReady(trc))
					{
						yFullScale(trc, true);
						if (trc->yCord.cordTyp != 3)
							roundLinearYScale(trc);
						// Taken once: the scale becomes Fixed at these limits.
						trc->yMin = trc->yScaleMin;
						trc->yMax = trc->yScaleMax;
						trc->yStyle = (int)YAxisType.Fixed;
					}
					else
					{
						trc->yScaleMin = trc->yMin;
						trc->yScaleMax = trc->yMax;
					}
					break;
				default:
					yFullScale(trc, trc->bDataChged == 0);
					if (trc->yCord.cordTyp != 3)
						roundLinearYScale(trc);
					break;
			}
			if (trc->yCord.cordTyp == 3 && trc->yScaleMin <= 0)
				trc->yScaleMin = trc->yScaleMax > 0 ? trc->yScaleMax * 1e-6 : 1e-6;
			scaleInit(trc);
		}

		/// <summary>One trace as a polyline, as points (symbols) or both, in the trace's pen.</summary>
		private static void drawTraceData(TraceStruct* trc, int iTrc)
		{
			DataTrace* d = DataTraceAt(trc, iTrc);
			point* pts = (point*)(uint)d->pPoints;
			int n = d->DataPoints;
			if (pts == null || n < 1)
				return;
			selectDataPen(trc, iTrc, PenData);
			DrawEngineCtl ctl = CtlOf(trc);
			GraphDrawType gt = GraphDrawType.Lines;
			if (ctl != null && ctl.m_drawGraphType.Length > 0)
				gt = ctl.m_drawGraphType[iTrc % ctl.m_drawGraphType.Length];
			bool lines = trc->pointType != (int)PointDrawType.Symbol && gt != GraphDrawType.Points && gt != GraphDrawType.Bars;
			bool symbols = trc->pointType != (int)PointDrawType.Line && trc->symType != 0;
			short baseX, baseY;
			scale(trc, pts[0].x, trc->yScaleMin, &baseX, &baseY);
			short px = 0, py = 0;
			for (int i = 0; i < n; i++)
			{
				short xs, ys;
				scale(trc, pts[i].x, pts[i].y, &xs, &ys);
				if (gt == GraphDrawType.Bars)
				{
					drawMove(trc, xs, baseY);
					drawLine(trc, xs, ys);
				}
				else if (gt == GraphDrawType.Points)
				{
					drawMove(trc, xs, ys);
					drawLine(trc, xs + 1, ys);
				}
				else if (lines)
				{
					if (i == 0)
						drawMove(trc, xs, ys);
					else if (gt == GraphDrawType.Steps)
					{
						drawLine(trc, xs, py);
						drawLine(trc, xs, ys);
					}
					else
						drawLine(trc, xs, ys);
				}
				if (symbols)
					drawCross(trc, xs, ys, 2, false);
				px = xs;
				py = ys;
			}
			if (lines && n > 0)
				drawLine(trc, px + 1, py);
		}

		/// <summary>
		/// Axis numbers at the grid divisions, the X and Y units and titles, and the control's Text
		/// as the plot title.
		/// </summary>
		private static void drawAnnotation(TraceStruct* trc)
		{
			int hdc = trc->ps.hdc;
			int lineHeight = TextExtent(hdc, "0").Height;
			string xUnit = BstrSlotGet(&trc->xUnit) ?? "";
			string yUnit = BstrSlotGet(&trc->yUnit) ?? "";
			if (trc->m_Xann.m_visible != 0)
			{
				beginTextGroup(trc, (int)TextType.XLeft);
				SetTextColor(hdc, getPenColor(trc, 0, PenAnnX));
				int divs = trcXDiv(trc);
				double res = (trc->xScaleMax - trc->xScaleMin) / divs;
				for (int i = 0; i <= divs; i += Math.Max(1, divs / 5))
				{
					double x = trc->xLog ? trc->xScaleMin * Math.Pow(trc->xScaleMax / trc->xScaleMin, (double)i / divs)
						: trc->xScaleMin + res * i;
					int px = TraceXAxisToPix(trc, x, true);
					string s = formatAxis(trc->m_Xann.m_numType, x, res, xUnit);
					int w = TextExtent(hdc, s).Width;
					int type = i == 0 ? (int)TextType.XLeft : (i == divs ? (int)TextType.XRight : (int)TextType.XCoord);
					textAt(trc, Math.Max(0, Math.Min(trc->gridXMax - w, px - w / 2)), trc->gridYMin + 4, s, type, false);
				}
				endTextGroup(trc);
				string xTitle = BstrSlotGet(&trc->xTitle);
				if (!string.IsNullOrEmpty(xTitle))
				{
					int w = TextExtent(hdc, xTitle).Width;
					textAt(trc, (trc->gridXMin + trc->gridXMax - w) / 2, trc->gridYMin + 6 + lineHeight, xTitle, (int)TextType.XTitle, false);
				}
			}
			if (trc->m_Yann.m_visible != 0)
			{
				SetTextColor(hdc, getPenColor(trc, 0, PenAnnY));
				int divs = trcYDiv(trc);
				double res = (trc->yScaleMax - trc->yScaleMin) / divs;
				for (int i = 0; i <= divs; i++)
				{
					double y = trc->yCord.cordTyp == 3 ? trc->yScaleMin * Math.Pow(trc->yScaleMax / trc->yScaleMin, (double)i / divs)
						: trc->yScaleMin + res * i;
					int py = TraceYAxisToPix(trc, y, true);
					string s = formatAxis(trc->m_Yann.m_numType, y, res, "");
					int type = i == 0 ? (int)TextType.YBottom : (i == divs ? (int)TextType.YTop : (int)TextType.YCoord);
					textAt(trc, trc->gridXMin - 3, py - lineHeight / 2, s, type, true);
				}
				string yTitle = BstrSlotGet(&trc->yTitle);
				string head = (string.IsNullOrEmpty(yTitle) ? "" : yTitle) + (yUnit.Length > 0 ? " (" + yUnit + ")" : "");
				if (head.Length > 0)
					textAt(trc, 2, 2, head, (int)TextType.YTitle, false);
			}
			DrawEngineCtl ctl = CtlOf(trc);
			if (ctl != null && !string.IsNullOrEmpty(ctl.Text))
			{
				SetTextColor(hdc, getPenColor(trc, 0, PenFore));
				int w = TextExtent(hdc, ctl.Text).Width;
				textAt(trc, (trc->gridXMin + trc->gridXMax - w) / 2, 2, ctl.Text, (int)TextType.Title, false);
			}
		}

		private static string formatAxis(NumberType type, double v, double res, string unit)
		{
			if (Math.Abs(v) < Math.Abs(res) * 1e-9)
				v = 0;
			switch (type)
			{
				case NumberType.Number:
					return v.ToString("G4", CultureInfo.InvariantCulture) + (unit.Length > 0 ? " " + unit : "");
				case NumberType.HMS:
					TimeSpan ts = TimeSpan.FromSeconds(v);
					return string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", (int)ts.TotalHours, ts.Minutes, ts.Seconds);
				default:
					return FormatMetric(v, res, unit);
			}
		}

		/// <summary>A value with a metric prefix (k, M, G, m, u, n ...) and as many decimals as res needs.</summary>
		internal static string FormatMetric(double v, double res, string unit)
		{
			string[] prefixes = { "f", "p", "n", "u", "m", "", "k", "M", "G", "T" };
			// Logarithmic units (dB, dBm ...) and percentages take no prefix.
			bool prefixed = unit.Length > 0 && !unit.StartsWith("dB", StringComparison.Ordinal) && unit != "%";
			double mag = Math.Abs(v);
			int exp3 = 0;
			if (mag > 0 && prefixed)
				exp3 = (int)Math.Floor(Math.Log10(mag) / 3);
			exp3 = Math.Max(-5, Math.Min(4, exp3));
			double scaleBy = Math.Pow(1000.0, exp3);
			int digits = digits_res(v / scaleBy, res / scaleBy, false);
			string s = (v / scaleBy).ToString("F" + digits, CultureInfo.InvariantCulture);
			string u = prefixes[exp3 + 5] + unit;
			return u.Length > 0 ? s + " " + u : s;
		}
		#endregion

		#region --- markers ---
		/// <summary>A new marker: on trace 0 at point 0, shown, shape Auto.</summary>
		internal static void initMarker(MarkerProp* mkr, int num)
		{
			*mkr = default(MarkerProp);
			mkr->active = 1;
			mkr->style = (int)MkrShapeType.Auto;
			mkr->isOnDataPoint = 1;
			mkr->mkrXstyle = -2;
			mkr->color = 0x0000FF;
		}

		/// <summary>Draws marker mkrNum at its point, then its readout in the line above the grid.</summary>
		internal static void drawMarkerAndReadout(TraceStruct* trc, int mkrNum, short xLogWide, short yLogHigh)
		{
			MarkerProp* which = trc->mkr + mkrNum;
			point* pts = cordTrace(trc, which->iTrace);
			if (pts == null)
				return;
			int pos = MkrPosition(trc, which);
			double x = which->mkrPosDefault == 1 ? which->xyPosX : pts[pos].x;
			double y = which->mkrPosDefault == 1 ? which->mkrYzeroAverage : pts[pos].y;
			short xs, ys;
			scale(trc, x, y, &xs, &ys);
			int size = xLogWide > 0 ? xLogWide : Math.Max(6, trc->shapeSize);
			which->interiorHeight = size;
			saveAnImage(trc, &which->imgMarker, xs - size, ys - 2 * size - 1, 2 * size + 1, 2 * size + 2, 0);
			setMarkerColor(trc, mkrNum);
			drawMarkerAt(trc, mkrNum, xs, ys, size, yLogHigh > 0 ? yLogHigh : size, 0);
			// The readout above the grid is the active marker's.
			if (trc->isAnnotVisible != 0 && mkrNum == trc->iActiveMkr)
			{
				string xUnit = BstrSlotGet(&trc->xUnit) ?? "";
				string yUnit = BstrSlotGet(&trc->yUnit) ?? "";
				double res = Math.Abs(inx2x(trc, 1, which->iTrace) - inx2x(trc, 0, which->iTrace));
				string s = string.Format(CultureInfo.InvariantCulture, "Mkr{0} {1}  {2}", mkrNum + 1,
					FormatMetric(x, res > 0 ? res : Math.Abs(x) * 1e-6, xUnit), y.ToString("F2", CultureInfo.InvariantCulture) + (yUnit.Length > 0 ? " " + yUnit : ""));
				int w = TextExtent(trc->ps.hdc, s).Width;
				int lineHeight = TextExtent(trc->ps.hdc, "0").Height;
				SetTextColor(trc->ps.hdc, which->color);
				beginTextGroup(trc, (int)TextType.Mkr0 + Math.Min(mkrNum, 9));
				textAt(trc, trc->gridXMax - w, trc->gridYMax - lineHeight - 3, s, (int)TextType.Mkr0 + Math.Min(mkrNum, 9), false);
				endTextGroup(trc);
			}
		}

		/// <summary>
		/// The marker symbol of a shape (Diamond, Box, Cross, Plus, triangles, Home, Splat ...) with its
		/// tip on (x, y - yOffset); filled shapes take the marker colour.
		/// </summary>
		internal static void drawMarkerTo(TraceStruct* trc, bool display, int shape, int x, int y, int w, int h, int yOffset, int width, MarkerProp* which)
		{
			y -= yOffset;
			int color = which->color;
			int half = Math.Max(2, w / 2);
			tagPOINT* p = stackalloc tagPOINT[6];
			switch (shape % 14)
			{
				case 0: // Diamond, resting on the point
					p[0].x = x; p[0].y = y; p[1].x = x - half; p[1].y = y - h / 2; p[2].x = x; p[2].y = y - h; p[3].x = x + half; p[3].y = y - h / 2;
					fillPolygonColor(trc, color, p, 4);
					break;
				case 1: // Box
					p[0].x = x - half; p[0].y = y - half; p[1].x = x + half; p[1].y = y - half; p[2].x = x + half; p[2].y = y + half; p[3].x = x - half; p[3].y = y + half;
					fillPolygonColor(trc, color, p, 4);
					break;
				case 2: // Cross
					drawMove(trc, x - half, y - half); drawLine(trc, x + half + 1, y + half + 1);
					drawMove(trc, x - half, y + half); drawLine(trc, x + half + 1, y - half - 1);
					break;
				case 3: // Plus
					drawCross(trc, x, y, half, false);
					break;
				case 4: // UpTriangle above the point
				case 8:
					p[0].x = x; p[0].y = y; p[1].x = x - half; p[1].y = y - h; p[2].x = x + half; p[2].y = y - h;
					fillPolygonColor(trc, color, p, 3);
					break;
				case 5: // DownTriangle below the point
				case 9:
					p[0].x = x; p[0].y = y; p[1].x = x - half; p[1].y = y + h; p[2].x = x + half; p[2].y = y + h;
					fillPolygonColor(trc, color, p, 3);
					break;
				case 6: // RightTriangle
					p[0].x = x; p[0].y = y; p[1].x = x - h; p[1].y = y - half; p[2].x = x - h; p[2].y = y + half;
					fillPolygonColor(trc, color, p, 3);
					break;
				case 7: // LeftTriangle
					p[0].x = x; p[0].y = y; p[1].x = x + h; p[1].y = y - half; p[2].x = x + h; p[2].y = y + half;
					fillPolygonColor(trc, color, p, 3);
					break;
				default: // Splat and the rest
					drawCross(trc, x, y, half, false);
					drawMove(trc, x - half, y - half); drawLine(trc, x + half + 1, y + half + 1);
					drawMove(trc, x - half, y + half); drawLine(trc, x + half + 1, y - half - 1);
					break;
			}
		}

		/// <summary>Keeps the peak-tracking markers on the peak.</summary>
		internal static void trackPeakMarker(TraceStruct* trc, int mkrNum)
		{
			MarkerProp* which = trc->mkr + mkrNum;
			if ((which->mkrPeak & 1) != 0 && which->active != 0 && hasTraceData(trc, which->iTrace))
			{
				int bin = peakSearch(trc, (int)MkrMoveType.Peak, mkrNum);
				if (bin >= 0)
					SetMkrPosition(trc, which, bin);
			}
		}

		/// <summary>From marker from: the next active marker (bActive 1) or the first free one (0); -1 if none.</summary>
		internal static int findNextMarker(TraceStruct* trc, int from, int bActive)
		{
			int n = trc->numMarkers;
			for (int i = 1; i <= n; i++)
			{
				int k = ((from + i) % n + n) % n;
				if ((trc->mkr[k].active != 0) == (bActive != 0))
					return k;
			}
			return -1;
		}

		internal static void akq(TraceStruct* trc) { }

		/// <summary>Marker lines across the grid are drawn for markers at X/Y positions only.</summary>
		internal static bool hasMarkerLines(TraceStruct* trc) { return false; }
		internal static bool hasDynTimeGrid(TraceStruct* trc) { return false; }

		/// <summary>The saved areas of the two markers overlap.</summary>
		internal static bool markerImagesOverlap(TraceStruct* trc, MarkerProp* a, MarkerProp* b)
		{
			if (a == b)
				return false;
			ImageProp* ia = &a->imgMarker;
			ImageProp* ib = &b->imgMarker;
			return ia->x < ib->x + ib->width && ib->x < ia->x + ia->width && ia->y < ib->y + ib->height && ib->y < ia->y + ia->height;
		}

		/// <summary>The two markers' symbols (sizes wa/ha and wb/hb) around their points overlap.</summary>
		internal static bool markerSymbolsOverlap(TraceStruct* trc, MarkerProp* a, short wa, short ha, MarkerProp* b, short wb, short hb)
		{
			if (a == b)
				return false;
			int pa = MkrPosition(trc, a), pb = MkrPosition(trc, b);
			short xa, ya, xb, yb;
			point* ta = cordTrace(trc, a->iTrace), tb = cordTrace(trc, b->iTrace);
			if (ta == null || tb == null)
				return false;
			scale(trc, ta[pa].x, ta[pa].y, &xa, &ya);
			scale(trc, tb[pb].x, tb[pb].y, &xb, &yb);
			return Math.Abs(xa - xb) < (wa + wb) / 2 + 1 && Math.Abs(ya - yb) < (ha + hb) / 2 + 1;
		}

		/// <summary>Asks the control to redraw after a marker changed (not while plotting).</summary>
		internal static void refreshMarker(TraceStruct* trc, int mkrNum)
		{
			*((byte*)trc + 861) = 1;
			if (s_bPlotting)
				return;
			DrawEngineCtl ctl = CtlOf(trc);
			if (ctl != null)
				ctl.InvalidateControl();
		}

		/// <summary>Saves the screen area (x, y, w, h) of the plot DC into a bitmap kept in the handle table.</summary>
		internal static void saveAnImage(TraceStruct* trc, ImageProp* img, int x, int y, int w, int h, int flags)
		{
			freeAnImage(img);
			GdiDC dc = GdiGet(trc->ps.hdc) as GdiDC;
			if (dc == null || w <= 0 || h <= 0)
				return;
			Rectangle rc = Rectangle.Intersect(new Rectangle(x, y, w, h), new Rectangle(Point.Empty, dc.bitmap.Size));
			if (rc.Width <= 0 || rc.Height <= 0)
				return;
			dc.g.Flush();
			Bitmap saved = dc.bitmap.Clone(rc, dc.bitmap.PixelFormat);
			img->x = rc.X;
			img->y = rc.Y;
			img->width = rc.Width;
			img->height = rc.Height;
			img->hBitmap = GdiAlloc(saved);
			img->valid = 1;
		}

		/// <summary>Puts a saved area back and frees it.</summary>
		internal static void restoreAnImage(TraceStruct* trc, ImageProp* img)
		{
			if (img->valid == 0)
				return;
			GdiDC dc = GdiGet(trc->ps.hdc) as GdiDC;
			Bitmap saved = GdiGet(img->hBitmap) as Bitmap;
			if (dc != null && saved != null)
			{
				Region clip = dc.g.Clip;
				dc.g.ResetClip();
				dc.g.DrawImageUnscaled(saved, img->x, img->y);
				dc.g.Clip = clip;
			}
			freeAnImage(img);
		}

		/// <summary>Moves marker mkrNum (MkrMoveType) and redraws it.</summary>
		internal static void moveMarkerTo(TraceStruct* trc, int move, int mkrNum)
		{
			if (mkrNum < 0 || mkrNum >= trc->numMarkers)
				return;
			int bin = peakSearch(trc, move, mkrNum);
			if (bin >= 0)
				rawPosXMarker(trc, bin, mkrNum, true);
		}

		/// <summary>The bin a move of marker mkrNum goes to, or -1.</summary>
		private static int peakSearch(TraceStruct* trc, int move, int mkrNum)
		{
			MarkerProp* which = trc->mkr + mkrNum;
			int iData = which->iTrace;
			if (!hasTraceData(trc, iData))
				return -1;
			// The search reads the points in the current Y coordinate.
			convertTrace(trc, DataTraceAt(trc, iData));
			short active = trc->iActiveMkr;
			trc->iActiveMkr = (short)mkrNum;
			try
			{
				int bin = MkrPosition(trc, which);
				switch ((MkrMoveType)move)
				{
					case MkrMoveType.Peak:
						return disp_find_peak(trc, iData);
					case MkrMoveType.Minimum:
					{
						int s, e;
						double v;
						GetBinRange(trc, &s, &e, iData);
						return FindMinBin(trc, s, Math.Min(e, pointsData(trc, iData) - 1), &v);
					}
					case MkrMoveType.NextLargerPeak:
						return disp_find_next_peak_up(trc, bin, iData);
					case MkrMoveType.NextSmallerPeak:
						return disp_find_next_peak_down(trc, bin, iData);
					case MkrMoveType.NextLeftPeak:
						for (int i = bin - 1; i >= 0; i--)
							if (isLocalPeak(trc, i, iData))
								return i;
						return -1;
					case MkrMoveType.NextRightPeak:
						for (int i = bin + 1; i < pointsData(trc, iData); i++)
							if (isLocalPeak(trc, i, iData))
								return i;
						return -1;
				}
				return -1;
			}
			finally
			{
				trc->iActiveMkr = active;
			}
		}

		/// <summary>Bin i is higher than its left neighbour and not lower than its right one.</summary>
		private static bool isLocalPeak(TraceStruct* trc, int i, int iData)
		{
			int n = pointsData(trc, iData);
			double v = MarkerTraceValue(trc, i);
			bool left = i == 0 || v > MarkerTraceValue(trc, i - 1);
			bool right = i == n - 1 || v >= MarkerTraceValue(trc, i + 1);
			return left && right && n > 1;
		}

		/// <summary>The highest bin of the trace (the peak).</summary>
		internal static int findHighestBin(TraceStruct* trc, int iData)
		{
			int s, e;
			double v;
			GetBinRange(trc, &s, &e, iData);
			return FindMaxBin(trc, s, Math.Min(e, pointsData(trc, iData) - 1), &v);
		}

		/// <summary>The highest local peak lower than the value at mkrBin, or -1.</summary>
		internal static int findNextPeakDown(TraceStruct* trc, int mkrBin, int iData)
		{
			double cur = MarkerTraceValue(trc, mkrBin), best = double.MinValue;
			int result = -1;
			for (int i = 0; i < pointsData(trc, iData); i++)
			{
				double v = MarkerTraceValue(trc, i);
				if (i != mkrBin && v < cur && v > best && isLocalPeak(trc, i, iData))
				{
					best = v;
					result = i;
				}
			}
			return result;
		}

		/// <summary>The lowest local peak higher than the value at mkrBin, or -1.</summary>
		internal static int findNextPeakUp(TraceStruct* trc, int mkrBin, int iData)
		{
			double cur = MarkerTraceValue(trc, mkrBin), best = double.MaxValue;
			int result = -1;
			for (int i = 0; i < pointsData(trc, iData); i++)
			{
				double v = MarkerTraceValue(trc, i);
				if (i != mkrBin && v > cur && v < best && isLocalPeak(trc, i, iData))
				{
					best = v;
					result = i;
				}
			}
			return result;
		}

		internal static bool TraceGetMkrPeakSearch(TraceStruct* trc, int mkrNum)
		{
			return (trc->mkr[mkrNum].mkrPeak & 1) != 0;
		}

		/// <summary>Peak tracking on or off; on moves the marker to the peak at once.</summary>
		internal static void TraceSetMkrPeakSearch(TraceStruct* trc, bool bOn, int mkrNum)
		{
			MarkerProp* which = trc->mkr + mkrNum;
			which->mkrPeak = bOn ? (which->mkrPeak | 1) : (which->mkrPeak & ~1);
			if (bOn)
				moveMarkerTo(trc, (int)MkrMoveType.Peak, mkrNum);
		}

		internal static void TraceSetMkrPosition(TraceStruct* trc, int pos, int mkrNum)
		{
			rawPosXMarker(trc, pos, mkrNum, true);
		}

		internal static void TraceSetMkrX(TraceStruct* trc, double x, int mkrNum)
		{
			MarkerProp* which = trc->mkr + mkrNum;
			if (pointsData(trc, which->iTrace) > 0)
				rawPosXMarker(trc, x2inx(trc, x, which->iTrace), mkrNum, true);
			else
				delaySetXMarker(trc, x, which->mkrSegmentPos, mkrNum);
		}

		internal static void TraceSetMkrZ(TraceStruct* trc, double z, int mkrNum) { TraceSetMkrX(trc, z, mkrNum); }

		internal static void TraceSetMkrSeg(TraceStruct* trc, double seg, int mkrNum)
		{
			trc->mkr[mkrNum].mkrSegmentPos = seg;
			trc->mkr[mkrNum].xySegPos = seg;
			refreshMarker(trc, mkrNum);
		}

		/// <summary>Puts the marker at (its X, y): an X/Y-positioned marker.</summary>
		internal static void TraceSetMkrY(TraceStruct* trc, double y, int mkrNum)
		{
			MarkerProp* which = trc->mkr + mkrNum;
			setXSegYMarker(trc, MkrPositionZ(trc, which), which->mkrSegmentPos, y, which->scanTimeAtMkr, mkrNum);
		}

		internal static void TraceSetMkrScanTime(TraceStruct* trc, double t, int mkrNum)
		{
			trc->mkr[mkrNum].scanTimeAtMkr = t;
			refreshMarker(trc, mkrNum);
		}
		#endregion

		#region --- units and number text ---
		private static string unitOf(TraceStruct* trc, bool x)
		{
			return (x ? BstrSlotGet(&trc->xUnit) : BstrSlotGet(&trc->yUnit)) ?? "";
		}

		internal static bool freqUnits(TraceStruct* trc) { return unitOf(trc, true).EndsWith("Hz", StringComparison.OrdinalIgnoreCase); }
		internal static bool AltUnits(TraceStruct* trc) { return unitOf(trc, true) == "s"; }
		internal static bool isUnitless(TraceStruct* trc) { return unitOf(trc, false).Length == 0; }
		internal static bool isRmsUnitless(TraceStruct* trc) { return unitOf(trc, false).Equals("rms", StringComparison.OrdinalIgnoreCase); }
		internal static bool isVolt(TraceStruct* trc) { return unitOf(trc, false).StartsWith("V", StringComparison.Ordinal); }
		internal static bool isXDB(TraceStruct* trc) { int c = trc->yCord.cordTyp; return c == 4 || c == 5 || c == 16; }
		internal static bool isYPercent(TraceStruct* trc) { return unitOf(trc, false) == "%"; }

		internal static bool IsCodeDomainUnit(sbyte* unit)
		{
			if (unit == null)
				return false;
			string u = new string(unit);
			return u.Equals("code", StringComparison.OrdinalIgnoreCase) || u.Equals("cd", StringComparison.OrdinalIgnoreCase);
		}

		[ThreadStatic] private static IntPtr s_numberText;

		/// <summary>Text of a number in a per-thread buffer of the low arena (read at once by the caller).</summary>
		private static char* numberText(string s)
		{
			if (s_numberText == IntPtr.Zero)
				s_numberText = (IntPtr)malloc(64 * sizeof(char));
			char* p = (char*)s_numberText;
			int n = Math.Min(s.Length, 63);
			for (int i = 0; i < n; i++)
				p[i] = s[i];
			p[n] = '\0';
			return p;
		}

		/// <summary>A number with len significant digits.</summary>
		internal static char* str_float(double value, int len)
		{
			return numberText(value.ToString("G" + Math.Max(1, Math.Min(15, len)), CultureInfo.InvariantCulture));
		}

		/// <summary>A dB value with two decimals.</summary>
		internal static char* str_db(double value)
		{
			return numberText(value.ToString("F2", CultureInfo.InvariantCulture) + " dB");
		}

		/// <summary>Decimals needed to show steps of resolution at value (frequencies: at most 3 below Hz).</summary>
		internal static int digits_res(double value, double resolution, bool isFrequency)
		{
			if (resolution <= 0 || double.IsNaN(resolution) || double.IsInfinity(resolution))
				return isFrequency ? 0 : 3;
			int digits = (int)Math.Ceiling(-Math.Log10(resolution) - 1e-9);
			if (digits < 0)
				digits = 0;
			return Math.Min(digits, isFrequency ? 3 : 12);
		}
		#endregion

		#region --- small helpers ---
		internal static short double2Short(double x)
		{
			if (double.IsNaN(x)) return 0;
			if (x >= 32767.0) return 32767;
			if (x <= -32768.0) return -32768;
			return (short)Math.Round(x);
		}

		internal static double dblLimit(double v, double lo, double hi)
		{
			if (lo > hi) { double s = lo; lo = hi; hi = s; }
			return v < lo ? lo : (v > hi ? hi : v);
		}

		internal static void dblSwap(double* a, double* b) { double t = *a; *a = *b; *b = t; }
		internal static void longSwap(int* a, int* b) { int t = *a; *a = *b; *b = t; }
		internal static void shortSwap(short* a, short* b) { short t = *a; *a = *b; *b = t; }

		/// <summary>x to the integer power n.</summary>
		internal static double intPowLoop(double x, int n)
		{
			double r = 1.0;
			bool inv = n < 0;
			for (int i = Math.Abs(n); i > 0; i--)
				r *= x;
			return inv ? 1.0 / r : r;
		}

		/// <summary>Pads s with c up to n characters.</summary>
		internal static void AppendTrailingChars(sbyte* s, sbyte c, int n)
		{
			int len = 0;
			while (s[len] != 0) len++;
			for (; len < n; len++) s[len] = c;
			s[len] = 0;
		}

		internal static sbyte* FindChar(sbyte* s, int c)
		{
			for (; *s != 0; s++) if (*s == c) return s;
			return c == 0 ? s : null;
		}

		internal static sbyte* FindLastChar(sbyte* s, int c)
		{
			sbyte* found = null;
			for (; *s != 0; s++) if (*s == c) found = s;
			return c == 0 ? s : found;
		}

		/// <summary>An ANSI copy of a BSTR in the low arena.</summary>
		internal static sbyte* ConvertBstrToAnsi(char* bstr)
		{
			if (bstr == null)
				return null;
			uint n = SysStringLen(bstr);
			sbyte* s = (sbyte*)malloc(n + 1);
			for (uint i = 0; i < n; i++) s[i] = (sbyte)(bstr[i] < 128 ? bstr[i] : '?');
			s[n] = 0;
			return s;
		}

		internal static sbyte* ansiFromBstr(char* bstr) { return ConvertBstrToAnsi(bstr); }

		/// <summary>A BSTR from an ANSI string.</summary>
		internal static char* bstrFromAnsi(sbyte* s)
		{
			return s == null ? null : BstrFromString(new string(s));
		}

		/// <summary>The text of a _bstr_t slot, or null.</summary>
		internal static string BstrSlotGet(int* slot)
		{
			_bstr_t.Data_t* data = (_bstr_t.Data_t*)(uint)*slot;
			if (data == null || data->bstr == null)
				return null;
			return new string(data->bstr, 0, (int)SysStringLen(data->bstr));
		}

		/// <summary>Assigns a text to a _bstr_t slot (bstrAssign).</summary>
		internal static void BstrSlotSet(int* slot, string value)
		{
			IntPtr p = Marshal.StringToHGlobalAnsi(value ?? "");
			try { bstrAssign((_bstr_t*)slot, (sbyte*)p); }
			finally { Marshal.FreeHGlobal(p); }
		}
		#endregion
	}
}

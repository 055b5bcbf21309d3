/*
 * Draws the grid for a trace's plot area and holds small helpers for markers, segments and
 * coordinate kinds, all reading TraceStruct fields at fixed byte offsets. drawGrid is the entry
 * point. It draws the grid text, returns early when the grid is off or the plot area is empty, and
 * selects pen 0. It then passes X lines to drawXGrid and Y lines to drawYGrid, each of which picks
 * a linear, per-division or logarithmic variant, before adding polar or segment overlays and edge
 * rectangles with pen 1. Each line is a drawMove followed by drawLine, and a line type set by
 * drawLineType stays in effect for later lines. The marker helpers release GDI objects and strings
 * held in 256-byte marker records and zero the handles they free.
 */
using System;

namespace Agilent.SA.Graph.DrawEngine {
    internal partial class Module1 {
        internal static unsafe void drawXLinearGrid(TraceStruct* trc, int y, int y2) {
            // Positions are kept in 1/16-pixel fixed point so the per-division step keeps its
            // fraction and rounding errors do not build up across divisions.
            int position = *(int*)((byte*)trc + 296) << 4;
            int divisions = trcXDiv(trc);
            // Example: ints at 296 and 308 of 0 and 100 with 3 divisions give step 1600/3 = 533,
            // so the lines land at (533+8)>>4 = 33 and (1066+8)>>4 = 67.
            int step = (*(int*)((byte*)trc + 308) - *(int*)((byte*)trc + 296)) * 16 / divisions;
            // Starting at 1 and stopping before divisions draws only the interior lines,
            // divisions-1 of them; the two edges are not drawn here, and one division draws
            // nothing.
            for (int i = 1; i < divisions; i++) {
                position = step + position;
                // Adding 8 (half of 16) before the shift rounds to the nearest pixel instead of
                // truncating.
                int x = position + 8 >> 4;
                drawMove(trc, x, y);
                drawLine(trc, x, y2);
            }
        }

        internal static unsafe void drawXLogGrid(TraceStruct* trc, int y, int y2) {
            double start = *(double*)((byte*)trc + 512);
            double stop = *(double*)((byte*)trc + 520);
            bool decadesOnly = false;
            // A logarithm is undefined for zero or negative starts, so no lines are drawn.
            if (start <= 0d) {
                return;
            }
            // step is the power of ten at or below start. Example: start 250 gives step 100, the
            // first line value 300 and the next decade 1000.
            double step = Math.Pow(10d, Math.Floor(Math.Log10(start)));
            if (step <= 0d) {
                return;
            }
            double value = Math.Floor(start / step) * step + step;
            double decade = step * 10d;
            // For starts below 1, every value is multiplied by 1/step so the stepping runs on
            // values of 1 or more. x positions depend only on log10(value) - log10(start), so the
            // common factor leaves them unchanged. Example: start 0.02 gives value 3, step 1,
            // decade 10, start 2.
            if (value < 1d) {
                double scale = 1d / step;
                value = scale * value;
                step = scale * step;
                decade = scale * decade;
                start = scale * start;
                stop = scale * stop;
            }
            double logStart = Math.Log10(start);
            // logSpan is the number of decades shown. It sets the pixels per decade, and the
            // offset places log10(start) at the int at offset 296.
            double logSpan = Math.Log10(stop) - logStart;
            int left = *(int*)((byte*)trc + 296);
            double pixelsPerDecade = (*(int*)((byte*)trc + 308) - left) / logSpan;
            double offset = -pixelsPerDecade * logStart + left;
            // When more decades are shown than the double at offset 120 allows, only decade lines
            // are drawn.
            if (logSpan > *(double*)((byte*)trc + 120)) {
                decadesOnly = true;
            }
            while (value < stop) {
                bool atDecade;
                // On reaching a decade, the step grows tenfold. Example with stop 20000: 300..900
                // by 100, 1000 by 1000 up to 9000, 10000, then 20000 ends the loop. With
                // decadesOnly, every pass jumps straight to the next decade.
                if (decadesOnly || value >= decade) {
                    step = decade;
                    value = decade;
                    decade = decade * 10d;
                    atDecade = true;
                } else {
                    atDecade = false;
                }
                if (value >= stop) {
                    break;
                }
                int lineEnd = y2;
                int style = *(int*)((byte*)trc + 220);
                // Style 2 draws decade lines with line type 1 and other lines with type 2. Styles
                // 3 and 4 shorten non-decade lines to half length, ending at the midpoint between
                // y and y2.
                if (style == 2) {
                    drawLineType(trc, atDecade ? 1 : 2);
                } else if ((style == 3 || style == 4) && !atDecade) {
                    lineEnd = (y + y2) / 2;
                }
                // The cast truncates toward zero; it does not round.
                int x = (int)(Math.Log10(value) * pixelsPerDecade + offset);
                drawMove(trc, x, y);
                drawLine(trc, x, lineEnd);
                value = value + step;
            }
        }

        internal static unsafe void drawXGrid(TraceStruct* trc, bool doSpecialGrid, int y, int y2) {
            // A logarithmic X axis takes precedence even when doSpecialGrid is set. Otherwise a
            // special (polar or segment) grid suppresses all X lines here.
            if (useXLogGrid(trc)) {
                drawXLogGrid(trc, y, y2);
            } else if (!doSpecialGrid) {
                if (aht(trc)) {
                    aie(trc, y, y2);
                } else if (*(int*)((byte*)trc + 224) == 1) {
                    drawXPerDivGrid(trc, y, y2);
                } else {
                    drawXLinearGrid(trc, y, y2);
                }
            }
        }

        internal static unsafe void drawHorizontalLine(TraceStruct* trc, int x, int x2, int y) {
            drawMove(trc, x, y);
            drawLine(trc, x2, y);
        }

        internal static unsafe void drawYLinearGrid(TraceStruct* trc, int x, int x2, bool bDualBottom) {
            // The span runs from the int at 324 to the int at 336. drawGrid returns unless 336 is
            // below 324, so height is negative there and successive lines move toward the int at
            // 336.
            double top = *(int*)((byte*)trc + 324);
            double height = *(int*)((byte*)trc + 336) - top;
            int divisions = trcYDiv(trc);
            // When the byte at 189 is set, the area is split in two. This call covers the half
            // from the midpoint onward, and a second call with bDualBottom steps back from the
            // same midpoint.
            if (*((byte*)trc + 189) != 0) {
                height = height * 0.5;
                top = height + top;
            }
            double step = height / divisions;
            if (bDualBottom) {
                step = -step;
            }
            double position = top;
            // Lines are drawn for i = 0 up to divisions-1, so the starting line is included and
            // the far edge is not. Example: 324=400, 336=0, 4 divisions gives 400, 300, 200, 100.
            // Split, it gives 200, 150, 100, 50, and with bDualBottom 200, 250, 300, 350.
            for (int i = 0; i < divisions; i++) {
                // Adding 0.5 before the cast rounds positive coordinates to the nearest pixel.
                int y = (int)(position + 0.5);
                drawMove(trc, x, y);
                drawLine(trc, x2, y);
                position = position + step;
            }
        }

        /// <summary>
        /// Follows the same stepping as drawXLogGrid, but uses the Y range doubles at 528 and 536,
        /// a fixed 5.1-decade limit for decade-only lines and the style at offset 236.
        /// </summary>
        internal static unsafe void drawYLogGrid(TraceStruct* trc, int x, int x2, bool bDualBottom) {
            double start = *(double*)((byte*)trc + 528);
            double stop = *(double*)((byte*)trc + 536);
            double top = *(int*)((byte*)trc + 324);
            double bottom = *(int*)((byte*)trc + 336);
            bool decadesOnly = false;
            double step = Math.Pow(10d, Math.Floor(Math.Log10(start)));
            if (step == 0d) {
                return;
            }
            double value = Math.Floor(start / step) * step + step;
            double decade = step * 10d;
            if (value < 1d) {
                double scale = 1d / step;
                value = scale * value;
                step = scale * step;
                decade = scale * decade;
                start = scale * start;
                stop = scale * stop;
            }
            double logStart = Math.Log10(start);
            double logSpan = Math.Log10(stop) - logStart;
            // A zero span would divide by zero when computing pixels per decade.
            if (logSpan == 0d) {
                return;
            }
            double height = bottom - top;
            if (*((byte*)trc + 189) != 0) {
                height = height * 0.5;
                top = height + top;
            }
            double pixelsPerDecade = height / logSpan;
            // Negating the scale makes the bDualBottom pass run from the midpoint in the opposite
            // direction.
            if (bDualBottom) {
                pixelsPerDecade = -pixelsPerDecade;
            }
            double offset = -pixelsPerDecade * logStart + top;
            if (logSpan > 5.1) {
                decadesOnly = true;
            }
            while (value < stop) {
                bool atDecade;
                if (decadesOnly || value >= decade) {
                    step = decade;
                    value = decade;
                    decade = decade * 10d;
                    atDecade = true;
                } else {
                    atDecade = false;
                }
                if (value >= stop) {
                    break;
                }
                int lineEnd = x2;
                int style = *(int*)((byte*)trc + 236);
                if (style == 2) {
                    drawLineType(trc, atDecade ? 1 : 2);
                } else if ((style == 3 || style == 4) && !atDecade) {
                    lineEnd = (x + x2) / 2;
                }
                int y = (int)(Math.Log10(value) * pixelsPerDecade + offset);
                drawMove(trc, x, y);
                drawLine(trc, lineEnd, y);
                value = value + step;
            }
        }

        /// <summary>
        /// Approximates the error function with a fixed five-term polynomial in t = 1/(1 +
        /// 0.3275911·|x|), scaled by exp(-x²). The result is subtracted from 1 and given the sign
        /// of x, so erf(-x) = -erf(x).
        /// </summary>
        internal static double erf(double x) {
            double sign;
            double t;
            if (x >= 0d) {
                sign = 1d;
                t = 1d / (x * 0.3275911 + 1d);
            } else {
                sign = -1d;
                t = 1d / (1d - x * 0.3275911);
            }
            double sum = t * 0.254829592;
            double power = t * t;
            sum = sum - power * 0.284496736;
            power = power * t;
            sum = power * 1.421413741 + sum;
            power = power * t;
            return (1d - Math.Exp(x * -1d * x) * (sum - power * 1.453152027 + power * t * 1.061405429)) * sign;
        }

        /// <summary>
        /// Returns erf(sqrt(pwr/2)). Example: pwr 2 gives erf(1), about 0.8427. bZoom does not
        /// affect the result.
        /// </summary>
        internal static double powerProbability(double pwr, bool bZoom) {
            return erf(Math.Sqrt(pwr * 0.5));
        }

        internal static unsafe void drawYGrid(TraceStruct* trc, bool doSpecialGrid, int x, int x2) {
            // An int of 3 at offset 128 selects logarithmic Y lines, drawn even when doSpecialGrid
            // is set. A set byte at 189 adds the second, mirrored half.
            if (*(int*)((byte*)trc + 128) == 3) {
                drawYLogGrid(trc, x, x2, false);
                if (*((byte*)trc + 189) != 0) {
                    drawYLogGrid(trc, x, x2, true);
                }
                if (isXDB(trc) && isYPercent(trc)) {
                    ain(trc);
                }
            } else if (!doSpecialGrid) {
                if (*(int*)((byte*)trc + 240) == 1) {
                    drawYPerDivGrid(trc, x, x2);
                } else {
                    drawYLinearGrid(trc, x, x2, false);
                    if (*((byte*)trc + 189) != 0) {
                        drawYLinearGrid(trc, x, x2, true);
                    }
                }
            }
        }

        /// <summary>
        /// Wraps by repeated subtraction or addition of 2π into [0, 2π]; exactly 2π is returned
        /// unchanged. Example: 7 gives about 0.7168, and -1 gives about 5.2832.
        /// </summary>
        internal static double mod_2PI(double angle) {
            while (angle > 6.28318530718) {
                angle = angle - 6.28318530718;
            }
            while (angle < 0d) {
                angle = angle + 6.28318530718;
            }
            return angle;
        }

        /// <summary>
        /// Same as mod_2PI with period π, giving a result in [0, π].
        /// </summary>
        internal static double mod_PI(double angle) {
            while (angle > 3.14159265359) {
                angle = angle - 3.14159265359;
            }
            while (angle < 0d) {
                angle = angle + 3.14159265359;
            }
            return angle;
        }

        /// <summary>
        /// Works in data units from the X doubles at 512..520 and the Y doubles at 528..536. Rings
        /// are spaced by the per-division value, or by the Y span divided by the Y division count.
        /// </summary>
        internal static unsafe void drawPolarGrid(TraceStruct* trc) {
            double yBottom = *(double*)((byte*)trc + 528);
            double yTop = *(double*)((byte*)trc + 536);
            double xLeft = *(double*)((byte*)trc + 512);
            double xRight = *(double*)((byte*)trc + 520);
            double step;
            if (*(int*)((byte*)trc + 240) == 1) {
                step = trcYPerDiv(trc);
            } else {
                step = (yTop - yBottom) / trcYDiv(trc);
            }
            double radius = step;
            double xCenter = (xLeft + xRight) * 0.5;
            double yCenter = (yBottom + yTop) * 0.5;
            // The far corner sets maxRadius, so rings are drawn out to the farthest corner of the
            // area.
            double yFar = Math.Abs(yTop - yCenter) > Math.Abs(yBottom - yCenter) ? yTop : yBottom;
            double dy = yFar - yCenter;
            double xFar = Math.Abs(xRight - xCenter) > Math.Abs(xLeft - xCenter) ? xRight : xLeft;
            double dx = xFar - xCenter;
            double maxRadius = Math.Sqrt(dx * dx + dy * dy);
            // A zero or negative step would never let radius reach maxRadius, so the method
            // returns before looping.
            if (step <= 0d) {
                return;
            }
            drawLineType(trc, 0);
            drawRadialLines(trc, xCenter, yCenter, step);
            while (radius < maxRadius) {
                // Rings are dashed only when the Y style at offset 236 is 2.
                bool dashed = *(int*)((byte*)trc + 236) == 2;
                drawCircle(trc, xCenter, yCenter, radius, dashed, false);
                radius = radius + step;
            }
        }

        internal static unsafe double clampSymbolSize(TraceStruct* trc, double symbolSize, bool circle) {
            double scale = *(double*)((byte*)trc + 576);
            // A zero scale skips the clamp. Otherwise the size is raised to at least 2/scale.
            // Example: scale 0.5 gives a minimum of 4.
            if (scale != 0d) {
                double minimum = 2d / scale;
                if (symbolSize < minimum) {
                    symbolSize = minimum;
                }
            }
            return symbolSize;
        }

        /// <summary>
        /// Coordinates pass through xRngData and yRngData before drawing. With bVertLine, the
        /// vertical stroke spans the full range between the ints at 360 and 356 instead of ±size.
        /// </summary>
        internal static unsafe void drawCross(TraceStruct* trc, int xCtr, int yCtr, int size, bool bVertLine) {
            drawMove(trc, xRngData(trc, xCtr - size), yRngData(trc, yCtr));
            drawLine(trc, xRngData(trc, xCtr + size), yRngData(trc, yCtr));
            if (bVertLine) {
                drawMove(trc, xRngData(trc, xCtr), *(int*)((byte*)trc + 360));
                drawLine(trc, xRngData(trc, xCtr), *(int*)((byte*)trc + 356));
            } else {
                drawMove(trc, xRngData(trc, xCtr), yRngData(trc, yCtr - size));
                drawLine(trc, xRngData(trc, xCtr), yRngData(trc, yCtr + size));
            }
        }

        internal static unsafe void drawSegmentGrid(TraceStruct* trc) {
            int count = *(int*)((byte*)trc + 712);
            // Both symbol sets depend only on the count at 712; the second set takes its own count
            // from the int at 720.
            if (count != 0) {
                drawSymbols(trc, *(float*)((byte*)trc + 716), count, *(int*)((byte*)trc + 732), *(int*)((byte*)trc + 736));
                drawSymbols(trc, *(float*)((byte*)trc + 724), *(int*)((byte*)trc + 720), *(int*)((byte*)trc + 740), *(int*)((byte*)trc + 744));
            }
        }

        internal static unsafe void clearGrid(TraceStruct* trc) {
            // aix runs when either the byte at 216 or the byte at 867 is set.
            if (*((byte*)trc + 216) != 0 || *((byte*)trc + 867) != 0) {
                aix(trc);
            }
        }

        internal static unsafe void drawGrid(TraceStruct* trc) {
            int coord = *(int*)((byte*)trc + 128);
            // Here only coordinate kind 10 counts as polar, and only kinds 8 or 10 with segments
            // and a unitless trace count as segmented.
            bool polar = coord == 10;
            bool segmented = (coord == 8 || coord == 10) && hasSegments(trc) && isUnitless(trc);
            bool doSpecialGrid = polar || segmented;
            // Grid text is drawn before any of the early returns, so it appears even when the grid
            // lines are off.
            drawGridText(trc);
            if (*((byte*)trc + 216) == 0 || isGridSuppressed(trc)) {
                return;
            }
            if (*(int*)((byte*)trc + 220) == 0 && *(int*)((byte*)trc + 236) == 0) {
                return;
            }
            // Returns when the int at 296 is not below the one at 308, or the int at 336 is not
            // below the one at 324. The second test is why Y heights below run negative.
            if (*(int*)((byte*)trc + 296) >= *(int*)((byte*)trc + 308) || *(int*)((byte*)trc + 336) >= *(int*)((byte*)trc + 324)) {
                return;
            }
            selectGridPen(trc, 0);
            // With both styles on, up to four connecting strokes are drawn, each only where its
            // paired corner coordinates differ.
            if (*(int*)((byte*)trc + 220) != 0 && *(int*)((byte*)trc + 236) != 0) {
                int topLeft = *(int*)((byte*)trc + 300);
                if (topLeft != *(int*)((byte*)trc + 296) || *(int*)((byte*)trc + 324) != *(int*)((byte*)trc + 328)) {
                    drawMove(trc, topLeft, *(int*)((byte*)trc + 324));
                    drawLine(trc, *(int*)((byte*)trc + 296), *(int*)((byte*)trc + 328));
                }
                int left = *(int*)((byte*)trc + 296);
                if (*(int*)((byte*)trc + 304) != left || *(int*)((byte*)trc + 336) != *(int*)((byte*)trc + 340)) {
                    drawMove(trc, left, *(int*)((byte*)trc + 340));
                    drawLine(trc, *(int*)((byte*)trc + 304), *(int*)((byte*)trc + 336));
                }
                int bottomRight = *(int*)((byte*)trc + 316);
                if (bottomRight != *(int*)((byte*)trc + 308) || *(int*)((byte*)trc + 336) != *(int*)((byte*)trc + 344)) {
                    drawMove(trc, bottomRight, *(int*)((byte*)trc + 336));
                    drawLine(trc, *(int*)((byte*)trc + 308), *(int*)((byte*)trc + 344));
                }
                int right = *(int*)((byte*)trc + 308);
                if (*(int*)((byte*)trc + 312) != right || *(int*)((byte*)trc + 324) != *(int*)((byte*)trc + 332)) {
                    drawMove(trc, right, *(int*)((byte*)trc + 332));
                    drawLine(trc, *(int*)((byte*)trc + 312), *(int*)((byte*)trc + 324));
                }
            }
            int xTenth = (*(int*)((byte*)trc + 308) - *(int*)((byte*)trc + 296)) / 10;
            int bottom = *(int*)((byte*)trc + 336);
            int top = *(int*)((byte*)trc + 324);
            int yTenth = (bottom - top) / 10;
            // The tick length is the mean of a tenth of the width and a tenth of the height,
            // divided by 4, with integer division. Example: width 800 and height -400 give
            // (80+40)/2/4 = 15. yTick becomes -15, so ticks point into the area from each edge.
            int tick = (Math.Abs(yTenth) + Math.Abs(xTenth)) / 2 / 4;
            int xTick = xTenth < 0 ? -tick : tick;
            int yTick = yTenth < 0 ? -tick : tick;
            int xStyle = *(int*)((byte*)trc + 220);
            if (xStyle != 0) {
                // Styles 3 and 4 draw only short ticks from the edge at 324. Style 4 adds ticks
                // from the edge at 336 below.
                int yEnd = (xStyle == 3 || xStyle == 4) ? top + yTick : bottom;
                drawLineType(trc, xStyle == 2 ? 2 : 0);
                drawXGrid(trc, doSpecialGrid, top, yEnd);
                if (*(int*)((byte*)trc + 220) == 4) {
                    int yBottom = *(int*)((byte*)trc + 336);
                    drawXGrid(trc, doSpecialGrid, yBottom, yBottom - yTick);
                }
            }
            int yStyle = *(int*)((byte*)trc + 236);
            if (yStyle != 0) {
                int xStart = *(int*)((byte*)trc + 296);
                // Styles 3 and 4 draw short ticks from the edge at 296. Style 4 adds ticks from
                // the edge at 308 below.
                int xEnd = (yStyle == 3 || yStyle == 4) ? xStart + xTick : *(int*)((byte*)trc + 308);
                drawLineType(trc, yStyle == 2 ? 2 : 0);
                drawYGrid(trc, doSpecialGrid, xStart, xEnd);
                if (*(int*)((byte*)trc + 236) == 4) {
                    int xRight = *(int*)((byte*)trc + 308);
                    drawYGrid(trc, doSpecialGrid, xRight, xRight - xTick);
                }
            }
            // Polar and segment overlays are drawn only when the Y style is on, and only after
            // both axis passes.
            if (doSpecialGrid && *(int*)((byte*)trc + 236) != 0) {
                if (polar) {
                    drawPolarGrid(trc);
                } else if (segmented) {
                    drawSegmentGrid(trc);
                }
            }
            selectGridPen(trc, 1);
            if (*(int*)((byte*)trc + 220) != 0) {
                int width = getPenWidth(trc, 1);
                // A zero or negative pen width is raised to 1 so the edge rectangles are always
                // visible.
                if (width < 1) {
                    width = 1;
                }
                int leftEdge = *(int*)((byte*)trc + 296);
                fillRectPenColor(trc, 1, leftEdge, *(int*)((byte*)trc + 340), leftEdge + width, *(int*)((byte*)trc + 328));
                int rightEdge = *(int*)((byte*)trc + 308);
                // The +1 on the far coordinates makes the filled rectangle reach the edge pixel at
                // 308 itself.
                fillRectPenColor(trc, 1, rightEdge - width + 1, *(int*)((byte*)trc + 344), rightEdge + 1, *(int*)((byte*)trc + 332) + 1);
            }
            if (*(int*)((byte*)trc + 236) != 0) {
                int width = getPenWidth(trc, 1);
                if (width < 1) {
                    width = 1;
                }
                int topEdge = *(int*)((byte*)trc + 324);
                fillRectPenColor(trc, 1, *(int*)((byte*)trc + 300), topEdge - width + 1, *(int*)((byte*)trc + 312) + 1, topEdge + 1);
                int bottomEdge = *(int*)((byte*)trc + 336);
                fillRectPenColor(trc, 1, *(int*)((byte*)trc + 304), bottomEdge, *(int*)((byte*)trc + 316), bottomEdge + width);
            }
            // The line type is reset to 0 so later drawing does not inherit a dashed type from the
            // grid.
            drawLineType(trc, 0);
        }

        /// <summary>
        /// Forwards to the Win32 GetObjectA call, which copies up to c bytes describing GDI object
        /// h into pv.
        /// </summary>
        internal static unsafe int GetObject(void* h, int c, void* pv) {
            return GetObjectA(h, c, pv);
        }

        internal static unsafe bool isMarkerOn(TraceStruct* trc, MarkerProp* mkr) {
            // A marker is on when its int at 16 is nonzero and its int at 8 is below the trace's
            // int at 764.
            return *(int*)((byte*)mkr + 16) != 0 && *(int*)((byte*)mkr + 8) < *(int*)((byte*)trc + 764);
        }

        /// <summary>
        /// Polar kinds are 8 through 11. drawGrid treats only 10 as polar and 8 or 10 as candidates
        /// for segments.
        /// </summary>
        internal static bool isPolarCoord(int cord) {
            return cord == 8 || cord == 9 || cord == 10 || cord == 11;
        }

        internal static bool isSweptCoord(int cord) {
            return cord == 2 || cord == 3 || cord == 4 || cord == 5 || cord == 16;
        }

        /// <summary>
        /// Any positive count below 1 is reported as one segment; zero or negative counts give 0.
        /// </summary>
        internal static unsafe short getSegmentCount(TraceStruct* trc) {
            float count = *(float*)((byte*)trc + 184);
            if (count <= 0f) {
                return 0;
            }
            if (count < 1f) {
                return 1;
            }
            return double2Short(count);
        }

        internal static unsafe bool hasSegments(TraceStruct* trc) {
            // Both the short at 824 and the float-based segment count must be at least 1.
            return *(short*)((byte*)trc + 824) >= 1 && getSegmentCount(trc) >= 1;
        }

        internal static bool isSegmentCoord(int cord) {
            return cord == 12 || cord == 13 || cord == 14;
        }

        internal static unsafe bool hasDataPoints(TraceStruct* trc, int iData) {
            // Checks the int at offset 24 of the data trace selected by iData; callers here pass
            // -1.
            return *(int*)((byte*)DataTraceAt(trc, iData) + 24) > 0;
        }

        internal static unsafe bool isSegmentView(TraceStruct* trc) {
            return hasSegments(trc) && !hasDataPoints(trc, -1) && isSegmentCoord(*(int*)((byte*)trc + 128));
        }

        internal static unsafe bool usePartialTrace(TraceStruct* trc) {
            // Partial traces require the int at 1020 to be 1. Partial data then allows only swept
            // kinds; otherwise any kind that is neither polar nor segment is allowed.
            if (*(int*)((byte*)trc + 1020) != 1) {
                return false;
            }
            int coord = *(int*)((byte*)trc + 128);
            if (isPartialData(trc, -1)) {
                return isSweptCoord(coord);
            }
            return !isPolarCoord(coord) && !isSegmentCoord(coord);
        }

        internal static unsafe bool isSegmentTableOn(TraceStruct* trc) {
            // The null test comes first so no field is read from a null trace.
            return trc != null && hasSegments(trc) && !isSegmentView(trc) && *((byte*)trc + 908) != 0;
        }

        internal static unsafe int getSegmentDivisor(TraceStruct* trc) {
            short value = *(short*)((byte*)trc + 826);
            // Values below 1 become 1, so callers can divide by the result without a zero divisor.
            return value < 1 ? 1 : value;
        }

        internal static unsafe bool IsActiveMkrOn(TraceStruct* trc) {
            if (trc == null) {
                return false;
            }
            short active = *(short*)((byte*)trc + 758);
            // The short at 758 is the active index, and it must be within the count at 748.
            if (active < 0 || active >= *(int*)((byte*)trc + 748)) {
                return false;
            }
            // Markers sit in an array whose base address is stored as a 32-bit int at 752, each
            // 256 bytes long. Example: index 2 is 512 bytes past the base.
            MarkerProp* mkr = (MarkerProp*)(*(int*)((byte*)trc + 752) + active * 256);
            return isMarkerOn(trc, mkr);
        }

        /// <summary>
        /// Zeroes the five ints at offsets 0, 4, 12, 16 and 20, including the GDI handle at 20 that
        /// freeAnImage releases.
        /// </summary>
        internal static unsafe void clearAnImage(ImageProp* img) {
            *(int*)((byte*)img + 4) = 0;
            *(int*)img = 0;
            *(int*)((byte*)img + 16) = 0;
            *(int*)((byte*)img + 12) = 0;
            *(int*)((byte*)img + 20) = 0;
        }

        internal static unsafe void clearOneMarker(MarkerProp* mkr) {
            // The five 24-byte image records start at offset 136 and end at 136 + 5·24 = 256, the
            // marker's full size.
            for (int i = 0; i < 5; i++) {
                clearAnImage((ImageProp*)((byte*)mkr + 136 + i * 24));
            }
        }

        internal static unsafe void freeAnImage(ImageProp* img) {
            uint handle = (uint)(*(int*)((byte*)img + 20));
            // A zero handle means no GDI object is held. Clearing the record afterward zeroes the
            // handle, so a second free skips DeleteObject.
            if (handle != 0u) {
                DeleteObject((void*)handle);
            }
            clearAnImage(img);
        }

        internal static unsafe void freeOneMarker(MarkerProp* mkr, bool bClear) {
            for (int i = 0; i < 5; i++) {
                freeAnImage((ImageProp*)((byte*)mkr + 136 + i * 24));
            }
            clearOneMarker(mkr);
            // Only when bClear is set is the string at offset 112 freed with SysFreeString and its
            // pointer zeroed, so repeated calls do not free it twice.
            if (bClear) {
                uint text = (uint)(*(int*)((byte*)mkr + 112));
                if (text != 0u) {
                    SysFreeString((char*)text);
                }
                *(int*)((byte*)mkr + 112) = 0;
            }
        }

        internal static unsafe void freeMarker(TraceStruct* trc) {
            MarkerProp* mkr = (MarkerProp*)(*(int*)((byte*)trc + 752));
            // The counter only counts down from the count at 748; the pointer moves forward, so
            // markers are freed from first to last. A count of zero or less frees nothing.
            for (int i = *(int*)((byte*)trc + 748) - 1; i >= 0; i--) {
                freeOneMarker(mkr, true);
                mkr = (MarkerProp*)((byte*)mkr + 256);
            }
        }
    }
}

/*
 * Provides the low-level helpers that a trace renderer uses to read and adjust fields of a
 * TraceStruct and a DRAW_INFO through fixed byte offsets. setupClip and restoreClip bracket a
 * drawing pass by saving the device context's clip region and later putting it back.
 * selectPenColor and releasePens likewise swap GDI pens and then put them back. moveToPoint and
 * lineToPoint pick box, step or plain-line output from the marker code at offset 876, and keep the
 * last x and the last two y values at offsets 936–944. addSteps and finishStep build step shapes
 * from point lists, and the scale routines order, floor, round and centre the X and Y ranges kept
 * in the trace.
 */
using System;

namespace Agilent.SA.Graph.DrawEngine
{
    internal partial class Module1
    {
        /// <summary>
        /// Reads the short count at offset 824 and raises anything below 1 to 1, so 0 or -5 both
        /// give 1 and callers can divide or multiply by the result safely.
        /// </summary>
        internal static unsafe int clampedCountA(TraceStruct* trc)
        {
            int result;
            short num = *(short*)((byte*)trc + 824);
            if (num < 1)
            {
                result = 1;
            }
            else
            {
                result = num;
            }
            return result;
        }

        /// <summary>
        /// Same clamp as clampedCountA but on the short at offset 826: values below 1 become 1,
        /// others pass through unchanged.
        /// </summary>
        internal static unsafe int clampedCountB(TraceStruct* trc)
        {
            int result;
            short num = *(short*)((byte*)trc + 826);
            if (num < 1)
            {
                result = 1;
            }
            else
            {
                result = num;
            }
            return result;
        }

        /// <summary>
        /// True only when isXAutoDelta holds, the coordinate code at offset 128 is 12 or 13, and
        /// the clamped count at 824 times the rounded scale factor at 184 is even.
        /// </summary>
        internal static unsafe bool isEvenScaledCount(TraceStruct* trc)
        {
            bool result;
            if (Module1.isXAutoDelta(trc))
            {
                int coord = *(int*)((byte*)trc + 128);
                bool flag = coord == 12 || coord == 13;
                if (flag)
                {
                    short num = *(short*)((byte*)trc + 824);
                    int num2;
                    if (num < 1)
                    {
                        num2 = 1;
                    }
                    else
                    {
                        num2 = num;
                    }
                    short num4;
                    // Rounds the float scale factor the same way scaleFactorShort does:
                    // non-positive gives 0, a value between 0 and 1 gives 1, and larger values go
                    // through double2Short.
                    if ((double)(*(float*)((byte*)trc + 184)) <= 0.0)
                    {
                        num4 = 0;
                    }
                    else if ((double)(*(float*)((byte*)trc + 184)) < 1.0)
                    {
                        num4 = 1;
                    }
                    else
                    {
                        num4 = Module1.double2Short((double)(*(float*)((byte*)trc + 184)));
                    }
                    // Tests that the product's low bit is clear. For example, count 3 and factor 2
                    // give 6, so the result is true; count 3 and factor 1 give 3, so it is false.
                    // A factor of 0 always yields true.
                    result = (~(num4 * num2) & 1) != 0;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Draw-points mode 3 is the step mode; isStepDrawPoints performs the identical test.
        /// </summary>
        internal static bool isStepPoints(int eDrawPoints)
        {
            return eDrawPoints == 3;
        }

        /// <summary>
        /// Computes the marker's pixel width and height from the size at offset 892, converted by
        /// xToPix, and writes the same value to both outputs. A negative size is treated as 0, and
        /// a size of 0 yields 0 by 0 regardless of pen width.
        /// </summary>
        internal unsafe static void getMarkerSize(TraceStruct* trc, short* x, short* y)
        {
            int num = *(int*)((byte*)trc + 892);
            int lineMarkerWidth = Module1.getPenWidth(trc, 9);
            if (num < 0)
            {
                num = 0;
            }
            short pix = Module1.xToPix(*(int*)((byte*)trc + 56), (short)num, 6);
            short num2;
            if (num > 0)
            {
                num2 = pix;
            }
            else
            {
                num2 = 0;
            }
            *x = num2;
            *y = num2;
            // A pen thicker than one pixel widens the box so the stroke fits. For example, a pixel
            // size of 7 with pen width 3 becomes 9.
            if (lineMarkerWidth > 1)
            {
                *x = (short)(lineMarkerWidth + *x - 1);
                *y = (short)(lineMarkerWidth + *y - 1);
            }
            *x = (short)(*x & -2);
            *y = (short)(*y & -2);
            // A non-zero requested size never collapses below 2 pixels after the even rounding.
            if (num > 0)
            {
                if (*x < 2)
                {
                    *x = 2;
                }
                if (*y < 2)
                {
                    *y = 2;
                }
            }
        }

        /// <summary>
        /// Undoes setupClip. It acts only when setupClip set the flag at drw+89. It reselects the
        /// saved region at drw+92 into the device context at trc+56; a zero handle there removes
        /// clipping altogether. It then deletes the saved copy and clears the handle so a second
        /// call does nothing harmful.
        /// </summary>
        internal unsafe static void restoreClip(TraceStruct* trc, DRAW_INFO* drw)
        {
            if (*(sbyte*)((byte*)drw + 89) != 0)
            {
                SelectClipRgn(*(int*)((byte*)trc + 56), *(int*)((byte*)drw + 92));
                if (*(int*)((byte*)drw + 92) != 0)
                {
                    DeleteObject(*(int*)((byte*)drw + 92));
                }
                *(int*)((byte*)drw + 92) = 0;
            }
        }

        /// <summary>
        /// Clipping applies only when the mode at trc+896 equals 2. The flag at drw+89 records that
        /// choice, so restoreClip must be called after drawing to restore the device context.
        /// </summary>
        internal unsafe static void setupClip(TraceStruct* trc, DRAW_INFO* drw)
        {
            *(int*)((byte*)drw + 92) = 0;
            bool flag = *(int*)((byte*)trc + 896) == 2;
            *((byte*)drw + 89) = (byte)(flag ? 1 : 0);
            if (flag)
            {
                // GetClipRgn fills an existing region rather than creating one, so a 1×1
                // placeholder region is created to receive the copy of the current clip region.
                HRGN__* ptr = CreateRectRgn(0, 0, 1, 1);
                *(int*)((byte*)drw + 92) = (int)ptr;
                // GetClipRgn returns 1 only when a clip region exists. Otherwise the placeholder
                // is freed and 0 is stored, which makes restoreClip select no region and thus
                // clear the clipping.
                if (1 != GetClipRgn(*(int*)((byte*)trc + 56), ptr))
                {
                    DeleteObject(*(int*)((byte*)drw + 92));
                    *(int*)((byte*)drw + 92) = 0;
                }
                // Narrows clipping to the plot rectangle given by offsets 296 (left), 336, 308
                // (right) and 324. One is added to the right and bottom bounds because
                // IntersectClipRect excludes those edges.
                IntersectClipRect(*(int*)((byte*)trc + 56), *(int*)((byte*)trc + 296), *(int*)((byte*)trc + 336), *(int*)((byte*)trc + 308) + 1, *(int*)((byte*)trc + 324) + 1);
            }
        }

        /// <summary>
        /// Does nothing when the colour matches the one cached at drw+84 or when the draw kind at
        /// drw+68 is not 12. Otherwise it creates a solid pen of width drw+4 and selects it.
        /// </summary>
        internal unsafe static void selectPenColor(TraceStruct* trc, DRAW_INFO* drw, int lPenColor)
        {
            if (lPenColor != *(int*)((byte*)drw + 84))
            {
                if (*(int*)((byte*)drw + 68) == 12)
                {
                    HPEN__* ptr = CreatePen(0, *(int*)((byte*)drw + 4), (uint)lPenColor);
                    HPEN__* ptr2 = (HPEN__*)SelectObject(*(int*)((byte*)trc + 56), ptr);
                    // The first pen displaced is kept at drw+72 so releasePens can restore it
                    // later. Pens displaced on later calls are ones created here, so they are
                    // deleted at once to avoid leaking GDI objects.
                    if (*(int*)((byte*)drw + 72) != 0)
                    {
                        DeleteObject(ptr2);
                    }
                    else
                    {
                        *(int*)((byte*)drw + 72) = (int)ptr2;
                    }
                    Module1.selectDrawPen(trc, drw, lPenColor);
                    *(int*)((byte*)drw + 84) = lPenColor;
                }
            }
        }

        /// <summary>
        /// Reselects each saved original pen at drw+72 and drw+76 into the device context and
        /// deletes the pen that this call displaces, which is the one created during drawing. It
        /// then zeroes each slot so that repeated calls are harmless.
        /// </summary>
        internal unsafe static void releasePens(TraceStruct* trc, DRAW_INFO* drw)
        {
            uint num = (uint)(*(int*)((byte*)drw + 72));
            if (num != 0u)
            {
                DeleteObject(SelectObject(*(int*)((byte*)trc + 56), num));
                *(int*)((byte*)drw + 72) = 0;
            }
            uint num2 = (uint)(*(int*)((byte*)drw + 76));
            if (num2 != 0u)
            {
                DeleteObject(SelectObject(*(int*)((byte*)trc + 56), num2));
                *(int*)((byte*)drw + 76) = 0;
            }
        }

        /// <summary>
        /// Draws a rectangle of the marker half-sizes at drw+38 and drw+40 around (x, y). Every
        /// corner first passes through xRngData and yRngData.
        /// </summary>
        internal unsafe static void drawBox(TraceStruct* trc, int x, int y, DRAW_INFO* drw)
        {
            int num3 = *(short*)((byte*)drw + 38) / 2;
            int num4 = *(short*)((byte*)drw + 40) / 2;
            int num5 = Module1.xRngData(trc, x - num3);
            int num6 = Module1.xRngData(trc, num3 + x);
            int num7 = Module1.yRngData(trc, y - num4);
            int num8 = Module1.yRngData(trc, num4 + y);
            // When both axes collapse to a single point, a line one pixel long is drawn instead.
            // Because the end point of a GDI line is excluded, this paints exactly one pixel.
            if (num5 == num6 && num7 == num8)
            {
                Module1.drawMove(trc, num5, num7);
                Module1.drawLine(trc, num5 + 1, num7);
            }
            else
            {
                Module1.drawMove(trc, num5, num7);
                Module1.drawLine(trc, num5, num8);
                Module1.drawLine(trc, num6, num8);
                Module1.drawLine(trc, num6, num7);
                Module1.drawLine(trc, num5, num7);
            }
        }

        /// <summary>
        /// Marker codes 1 and 4 are the ones that moveToPoint and lineToPoint draw as boxes.
        /// </summary>
        internal unsafe static bool isBoxMarker(TraceStruct* trc)
        {
            int num = *(int*)((byte*)trc + 876);
            bool result;
            switch (num)
            {
                case 1:
                case 4:
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Starts a new segment at a physical point. Box markers draw a box there. Step mode (code
        /// 3) moves to the left data limit at offset 348 and the y at offset 356, and records that
        /// x at 932 as the current step start.
        /// </summary>
        internal unsafe static void moveToPoint(TraceStruct* trc, int xPhy, int yPhy, DRAW_INFO* drw)
        {
            int num = *(int*)((byte*)trc + 876);
            switch (num)
            {
                case 1:
                case 4:
                    Module1.drawBox(trc, xPhy, yPhy, drw);
                    break;
                case 3:
                    {
                        int num2 = *(int*)((byte*)trc + 348);
                        *(int*)((byte*)trc + 932) = num2;
                        Module1.drawMove(trc, num2, *(int*)((byte*)trc + 356));
                        break;
                    }
                default:
                    Module1.drawMove(trc, xPhy, yPhy);
                    break;
            }
            *(int*)((byte*)trc + 936) = xPhy;
            *(int*)((byte*)trc + 944) = *(int*)((byte*)trc + 940);
            *(int*)((byte*)trc + 940) = yPhy;
        }

        /// <summary>
        /// Reverses the low bits of index, with msb as the highest output bit. For example, index 6
        /// (110) with msb 4 gives 3 (011).
        /// </summary>
        internal unsafe static int reverseBits(TraceStruct* trc, int index, int msb)
        {
            int num = 0;
            sbyte b = *(sbyte*)((byte*)trc + 189);
            bool flag = false;
            // When the flag byte at offset 189 is set, the lowest bit is held aside and only the
            // rest is reversed; it is appended again at the end. For example, index 13 with msb 4
            // reverses 6 into 3 and then gives 3·2+1 = 7.
            if (b != 0)
            {
                flag = ((index & 1) != 0);
                index /= 2;
            }
            if (index > 0)
            {
                do
                {
                    if ((index & 1) != 0)
                    {
                        num |= msb;
                    }
                    index >>= 1;
                    msb >>= 1;
                }
                while (index > 0);
            }
            if (b != 0)
            {
                num <<= 1;
                if (flag)
                {
                    num++;
                }
            }
            return num;
        }

        /// <summary>
        /// Returns how many bins the channel chosen by xbar_activeChan spans: 2 raised to (limit at
        /// 856 minus channel). For example, limit 8 and channel 3 give 32.
        /// </summary>
        internal unsafe static short xbar_bins(TraceStruct* trc, int inx)
        {
            short result;
            short num = Module1.xbar_activeChan(trc, inx);
            if (num >= 0)
            {
                short num2 = *(short*)((byte*)trc + 856);
                // Channels below 0 or at or above the limit, and traces whose field at 972 is
                // zero, all fall back to a single bin.
                if (num < num2)
                {
                    if (*(int*)((byte*)trc + 972) == 0)
                    {
                        result = 1;
                    }
                    else
                    {
                        // The difference is at least 1 here because the channel is below the
                        // limit. Powers up to 16 are returned directly, and larger ones are
                        // computed by intPow and rounded.
                        short num3 = (short)(num2 - num);
                        if (num3 == 1)
                        {
                            result = 2;
                        }
                        else if (num3 == 2)
                        {
                            result = 4;
                        }
                        else if (num3 == 3)
                        {
                            result = 8;
                        }
                        else if (num3 == 4)
                        {
                            result = 16;
                        }
                        else
                        {
                            result = (short)(int)(Module1.intPow(2.0, num3) + 0.5);
                        }
                    }
                    return result;
                }
            }
            result = 1;
            return result;
        }

        /// <summary>
        /// A point starts a bin when its index divided by the stride at drw+24 is a multiple of
        /// nBins. With stride 2 and 4 bins, index 8 gives 4, which starts a bin, while index 10
        /// gives 5, which does not. A count of 1 or less makes every point a start.
        /// </summary>
        internal unsafe static bool isBinStart(TraceStruct* trc, DRAW_INFO* drw, int inx, short nBins)
        {
            return nBins <= 1 || inx / *(int*)((byte*)drw + 24) % nBins == 0;
        }

        /// <summary>
        /// Continues the current segment to a physical point using the same marker dispatch as
        /// moveToPoint, then updates the x/y history at 936–944 in the same order.
        /// </summary>
        internal unsafe static void lineToPoint(TraceStruct* trc, int xPhy, int yPhy, DRAW_INFO* drw, int order)
        {
            int num = *(int*)((byte*)trc + 876);
            switch (num)
            {
                case 1:
                case 4:
                    Module1.drawBox(trc, xPhy, yPhy, drw);
                    break;
                case 3:
                    {
                        // In step mode the riser falls halfway between the previous x at 936 and
                        // the new x. For example, previous 10 and new 20 put the step at 15 and
                        // store a width of 10 at drw+28 for finishStep.
                        int num2 = *(int*)((byte*)trc + 936);
                        int num3 = (num2 + xPhy) / 2;
                        *(int*)((byte*)drw + 28) = xPhy - num2;
                        Module1.drawStepTo(trc, num3, drw, order);
                        *(int*)((byte*)trc + 932) = num3;
                        break;
                    }
                default:
                    Module1.drawLine(trc, xPhy, yPhy);
                    break;
            }
            *(int*)((byte*)trc + 936) = xPhy;
            *(int*)((byte*)trc + 944) = *(int*)((byte*)trc + 940);
            *(int*)((byte*)trc + 940) = yPhy;
        }

        /// <summary>
        /// Closes the last step of a run with drawStepTo order 2. The step normally runs to the
        /// right edge at offset 308.
        /// </summary>
        internal unsafe static void finishStep(TraceStruct* trc, DRAW_INFO* drw)
        {
            int num = *(int*)((byte*)trc + 308);
            int num2 = *(int*)((byte*)drw + 28);
            // When a step width is known, the last step extends half that width past the position
            // at drw+16. With width 10, position 100 and right edge 300, the step ends at 105. A
            // negative width leaves the right edge as the end.
            if (num2 >= 0)
            {
                int num3 = num2 / 2 + *(int*)((byte*)drw + 16);
                if (num > num3)
                {
                    num = num3;
                }
            }
            Module1.drawStepTo(trc, num, drw, 2);
        }

        /// <summary>
        /// Turns xPoints points (8 bytes each: x then y) into 2·xPoints points in the buffer at
        /// trc+948, so that each y becomes a horizontal run between the midpoints of its
        /// neighbours. It then redirects pScaleBlock to that buffer and returns the doubled count.
        /// When bScaled is true, only the redirect and the count happen.
        /// </summary>
        internal unsafe static int addSteps(TraceStruct* trc, tagPOINT** pScaleBlock, int xPoints, bool bScaled)
        {
            if (!bScaled)
            {
                byte* dst = (byte*)(*(int*)((byte*)trc + 948));
                byte* ptr = (byte*)(*(int*)pScaleBlock);
                int num7 = 0;
                int num2 = *(int*)ptr;
                // The first run begins half a spacing left of the first x, and never left of the
                // data limit at offset 348. For x values 10, 20 and 30, it begins at 5.
                int num3 = num2 - (*(int*)(ptr + 8) - num2) / 2;
                int num4 = *(int*)((byte*)trc + 348);
                if (num3 < num4)
                {
                    num3 = num4;
                }
                int num5 = xPoints - 1;
                if (num5 >= 1)
                {
                    uint num6 = (uint)num5;
                    do
                    {
                        num7 = *(int*)(ptr + 8) - *(int*)ptr;
                        int y = *(int*)(ptr + 4);
                        *(int*)(dst + 4) = y;
                        *(int*)(dst + 12) = y;
                        int x = *(int*)ptr;
                        *(int*)dst = num3;
                        // Each run ends at the midpoint between this x and the next, and that
                        // midpoint becomes the next run's start. With 10, 20 and 30, this gives
                        // the runs 5–15 and 15–25.
                        num3 = (*(int*)(ptr + 8) + x) / 2;
                        *(int*)(dst + 8) = num3;
                        dst += 16;
                        ptr += 8;
                        num6 -= 1u;
                    }
                    while (num6 != 0u);
                }
                int num8 = *(int*)(ptr + 4);
                *(int*)(dst + 4) = num8;
                *(int*)(dst + 12) = num8;
                *(int*)dst = num3;
                // The final run extends by the last spacing plus one, capped at the right data
                // limit at offset 352. With 10, 20 and 30, it runs 25–36, so six points are
                // produced in total.
                num3 = num7 + num3 + 1;
                int num9 = *(int*)((byte*)trc + 352);
                if (num3 > num9)
                {
                    num3 = num9;
                }
                *(int*)(dst + 8) = num3;
            }
            *(int*)pScaleBlock = *(int*)((byte*)trc + 948);
            int result = xPoints << 1;
            return result;
        }

        /// <summary>
        /// Computes _X to an integer power by repeated squaring. For 2^5, the bits 101 multiply in
        /// 2 and then 16, giving 32. A negative exponent returns the reciprocal, and an exponent of
        /// 0 returns 1.
        /// </summary>
        internal static double intPow(double _X, int _Y)
        {
            uint num;
            if (_Y >= 0)
            {
                num = (uint)_Y;
            }
            else
            {
                num = (uint)(-_Y);
            }
            double product = 1.0;
            while (true)
            {
                if ((num & 1u) != 0u)
                {
                    product *= _X;
                }
                num >>= 1;
                if (num == 0u)
                {
                    break;
                }
                _X *= _X;
            }
            double result;
            if (_Y < 0)
            {
                result = 1.0 / product;
            }
            else
            {
                result = product;
            }
            return result;
        }

        /// <summary>
        /// Coordinate codes 8 and 10 are the ones treated as centred throughout this file: they
        /// decide symmetric Y ranges and exclude log X.
        /// </summary>
        internal static bool isCenteredPolarCoord(int cord)
        {
            return cord == 8 || cord == 10;
        }

        internal static bool isOffsetPolarCoord(int cord)
        {
            // The expression holds only for codes 9 and 11: it accepts 8 to 11, then removes the
            // centred codes 8 and 10.
            return (cord == 8 || cord == 9 || cord == 10 || cord == 11) && cord != 8 && cord != 10;
        }

        /// <summary>
        /// Rounds the float scale factor at offset 184 into a short: 0 for non-positive values, 1
        /// for any value between 0 and 1, and otherwise whatever double2Short returns.
        /// </summary>
        internal unsafe static short scaleFactorShort(TraceStruct* trc)
        {
            short result;
            if ((double)(*(float*)((byte*)trc + 184)) <= 0.0)
            {
                result = 0;
            }
            else if ((double)(*(float*)((byte*)trc + 184)) < 1.0)
            {
                result = 1;
            }
            else
            {
                result = Module1.double2Short((double)(*(float*)((byte*)trc + 184)));
            }
            return result;
        }

        /// <summary>
        /// True when the count at 824 is at least 1 and the scale factor is positive. The factor
        /// must also either be below 1 or round through double2Short to at least 1.
        /// </summary>
        internal unsafe static bool isSubUnitScale(TraceStruct* trc)
        {
            short num = *(short*)((byte*)trc + 824);
            bool result = false;
            if (num >= 1 && !((double)(*(float*)((byte*)trc + 184)) <= 0.0))
            {
                result = true;
                if (!((double)(*(float*)((byte*)trc + 184)) < 1.0))
                {
                    short num2 = Module1.double2Short((double)(*(float*)((byte*)trc + 184)));
                    if (num2 < 1)
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        internal static bool isGroupCoord(int cord)
        {
            return cord == 12 || cord == 13 || cord == 14;
        }

        /// <summary>
        /// Applies the isSubUnitScale test, then also requires that the data trace returned by
        /// DataTraceAt(trc, -1) has no positive value at its offset 24 and that the coordinate code
        /// is 12, 13 or 14.
        /// </summary>
        internal unsafe static bool isSubUnitGroupTrace(TraceStruct* trc)
        {
            bool subUnit = false;
            if (*(short*)((byte*)trc + 824) >= 1 && !((double)(*(float*)((byte*)trc + 184)) <= 0.0))
            {
                subUnit = true;
                if (!((double)(*(float*)((byte*)trc + 184)) < 1.0))
                {
                    short num = Module1.double2Short((double)(*(float*)((byte*)trc + 184)));
                    if (num < 1)
                    {
                        subUnit = false;
                    }
                }
            }
            bool result = false;
            if (subUnit && !(*(int*)((byte*)Module1.DataTraceAt(trc, -1) + 24) > 0))
            {
                int num2 = *(int*)((byte*)trc + 128);
                switch (num2)
                {
                    case 12:
                    case 13:
                    case 14:
                        result = true;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// Log X applies only when the flag at offset 112 is 1, the coordinate is not centred (8 or
        /// 10), and the trace is not a sub-unit group trace.
        /// </summary>
        internal unsafe static bool isXLogScale(TraceStruct* trc)
        {
            return *(int*)((byte*)trc + 112) == 1 && !(*(int*)((byte*)trc + 128) == 8 || *(int*)((byte*)trc + 128) == 10) && !Module1.isSubUnitGroupTrace(trc);
        }

        internal unsafe static bool isDualGroupCoord(TraceStruct* trc)
        {
            int num = *(int*)((byte*)trc + 128);
            bool result;
            switch (num)
            {
                case 12:
                case 13:
                    result = true;
                    break;
                default:
                    result = false;
                    break;
            }
            return result;
        }

        internal unsafe static int clampedCount(TraceStruct* trc)
        {
            int result;
            short num = *(short*)((byte*)trc + 824);
            if (num < 1)
            {
                result = 1;
            }
            else
            {
                result = num;
            }
            return result;
        }

        /// <summary>
        /// Both conditions must hold: the selected data trace has a positive value at its offset
        /// 24, and the trace-level switch at offset 848 is non-zero.
        /// </summary>
        internal unsafe static bool hasTraceDataEnabled(TraceStruct* trc, int iData)
        {
            return *(int*)((byte*)Module1.DataTraceAt(trc, iData) + 24) > 0 && *(int*)((byte*)trc + 848) != 0;
        }

        internal static bool isStepDrawPoints(int eDrawPoints)
        {
            return eDrawPoints == 3;
        }

        /// <summary>
        /// The data range is inclusive: x equal to the left limit (348) or the right limit (352) is
        /// in range.
        /// </summary>
        internal unsafe static bool xOutOfRngData(TraceStruct* trc, int x)
        {
            return x > *(int*)((byte*)trc + 352) || x < *(int*)((byte*)trc + 348);
        }

        /// <summary>
        /// The X centre is the stored value at offset 496 only in Y scale mode 0. In every other
        /// mode it is 0.
        /// </summary>
        internal unsafe static double polarXCenter(TraceStruct* trc)
        {
            double result;
            if (*(int*)((byte*)trc + 464) == 0)
            {
                result = *(double*)((byte*)trc + 496);
            }
            else
            {
                result = 0.0;
            }
            return result;
        }

        /// <summary>
        /// In mode 0 the Y centre is the midpoint of the two range values at 472 and 480. For
        /// example, 10 and -2 give 4. Other modes centre on 0.
        /// </summary>
        internal unsafe static double polarYCenter(TraceStruct* trc)
        {
            double result;
            if (*(int*)((byte*)trc + 464) == 0)
            {
                result = (*(double*)((byte*)trc + 480) + *(double*)((byte*)trc + 472)) * 0.5;
            }
            else
            {
                result = 0.0;
            }
            return result;
        }

        /// <summary>
        /// Normalises the X range at 512 and 520: it swaps them if reversed, then floors a
        /// log-scale minimum at 1e-38 because logarithms need positive input, and finally makes
        /// sure the maximum is never below the minimum.
        /// </summary>
        internal unsafe static void scaleXCheck(TraceStruct* trc)
        {
            TraceStruct* ptr = (TraceStruct*)((byte*)trc + 512);
            TraceStruct* ptr2 = (TraceStruct*)((byte*)trc + 520);
            if (*(double*)ptr > *(double*)ptr2)
            {
                Module1.dblSwap((double*)ptr, (double*)ptr2);
            }
            if (Module1.isXLogScale(trc) && *(double*)ptr <= 1E-38)
            {
                *(double*)ptr = 1E-38;
            }
            if (*(double*)ptr2 < *(double*)ptr)
            {
                *(double*)ptr2 = *(double*)ptr;
            }
        }

        /// <summary>
        /// Swaps the Y range at 528 and 536 into order, and floors the minimum at 1e-38 when the
        /// coordinate code is 3.
        /// </summary>
        internal unsafe static void scaleYCheck(TraceStruct* trc)
        {
            TraceStruct* ptr = (TraceStruct*)((byte*)trc + 528);
            TraceStruct* ptr2 = (TraceStruct*)((byte*)trc + 536);
            if (*(double*)ptr > *(double*)ptr2)
            {
                Module1.dblSwap((double*)ptr, (double*)ptr2);
            }
            if (*(int*)((byte*)trc + 128) == 3 && *(double*)ptr <= 1E-38)
            {
                *(double*)ptr = 1E-38;
            }
            if (*(double*)((byte*)trc + 520) < *(double*)((byte*)trc + 512))
            {
                *(double*)((byte*)trc + 520) = *(double*)((byte*)trc + 512);
            }
        }

        /// <summary>
        /// Runs the X normalisation and then the Y normalisation from scaleXCheck and scaleYCheck
        /// in one pass, with identical steps and order.
        /// </summary>
        internal unsafe static void scaleCheck(TraceStruct* trc)
        {
            TraceStruct* ptr = (TraceStruct*)((byte*)trc + 512);
            TraceStruct* ptr2 = (TraceStruct*)((byte*)trc + 520);
            if (*(double*)ptr > *(double*)ptr2)
            {
                Module1.dblSwap((double*)ptr, (double*)ptr2);
            }
            if (Module1.isXLogScale(trc) && *(double*)ptr <= 1E-38)
            {
                *(double*)ptr = 1E-38;
            }
            if (*(double*)ptr2 < *(double*)ptr)
            {
                *(double*)ptr2 = *(double*)ptr;
            }
            ptr = (TraceStruct*)((byte*)trc + 528);
            ptr2 = (TraceStruct*)((byte*)trc + 536);
            if (*(double*)ptr > *(double*)ptr2)
            {
                Module1.dblSwap((double*)ptr, (double*)ptr2);
            }
            if (*(int*)((byte*)trc + 128) == 3 && *(double*)ptr <= 1E-38)
            {
                *(double*)ptr = 1E-38;
            }
            if (*(double*)((byte*)trc + 520) < *(double*)((byte*)trc + 512))
            {
                *(double*)((byte*)trc + 520) = *(double*)((byte*)trc + 512);
            }
        }

        internal unsafe static double getAspectRatio(TraceStruct* trc)
        {
            // The ratio is the plot width (308−296) over the plot height (336−324), made positive
            // and then scaled by getPixelRatio. A plot 400 wide and 200 tall gives twice the pixel
            // ratio.
            double aspect = Math.Abs((*(int*)((byte*)trc + 308) - *(int*)((byte*)trc + 296)) / (double)(*(int*)((byte*)trc + 336) - *(int*)((byte*)trc + 324)));
            return Module1.getPixelRatio(trc) * aspect;
        }

        internal unsafe static int getYScaleMode(TraceStruct* trc)
        {
            return *(int*)((byte*)trc + 464);
        }

        /// <summary>
        /// For centred coordinates, the reported range is made symmetric about the Y centre using
        /// the larger deviation. For example, centre 5, max 12 and min 1 give deviations 7 and 4,
        /// so the result is 12 and -2.
        /// </summary>
        internal unsafe static void getTrcYMaxMin(TraceStruct* trc, double* max, double* min)
        {
            int coord = *(int*)((byte*)trc + 128);
            bool flag = coord == 8 || coord == 10;
            if (flag)
            {
                double num;
                if (*(int*)((byte*)trc + 464) == 0)
                {
                    num = (*(double*)((byte*)trc + 480) + *(double*)((byte*)trc + 472)) * 0.5;
                }
                else
                {
                    num = 0.0;
                }
                double num2 = Math.Abs(*(double*)((byte*)trc + 536) - num);
                double num3 = Math.Abs(*(double*)((byte*)trc + 528) - num);
                if (num2 < num3)
                {
                    num2 = num3;
                }
                *max = num2 + num;
                *min = num - num2;
            }
            else
            {
                *max = *(double*)((byte*)trc + 536);
                *min = *(double*)((byte*)trc + 528);
            }
        }

        /// <summary>
        /// Stores the range directly unless the coordinate is centred. In that case it mirrors the
        /// larger deviation around the centre, as getTrcYMaxMin does, and recomputes the
        /// per-division value at 488.
        /// </summary>
        internal unsafe static void setTrcYMaxMin(TraceStruct* trc, double max, double min)
        {
            int coord = *(int*)((byte*)trc + 128);
            bool flag = coord == 8 || coord == 10;
            if (!flag)
            {
                *(double*)((byte*)trc + 536) = max;
                *(double*)((byte*)trc + 528) = min;
            }
            else
            {
                double num;
                if (*(int*)((byte*)trc + 464) == 0)
                {
                    num = (*(double*)((byte*)trc + 480) + *(double*)((byte*)trc + 472)) * 0.5;
                }
                else
                {
                    num = 0.0;
                }
                double num2 = Math.Abs(max - num);
                double num3 = Math.Abs(min - num);
                if (num2 < num3)
                {
                    num2 = num3;
                }
                *(double*)((byte*)trc + 536) = num2 + num;
                *(double*)((byte*)trc + 528) = num - num2;
                double* ptr;
                // When the mode at 240 is 1, the value comes from trcYPerDiv. Otherwise it is the
                // full symmetric span divided by trcYDiv. Either way it is floored at 1e-10 so
                // that later divisions by it stay finite.
                if (*(int*)((byte*)trc + 240) == 1)
                {
                    ptr = (double*)((byte*)trc + 488);
                    *ptr = Module1.trcYPerDiv(trc);
                }
                else
                {
                    ptr = (double*)((byte*)trc + 488);
                    *ptr = num2 * 2.0 / Module1.trcYDiv(trc);
                }
                if (*ptr < 1E-10)
                {
                    *ptr = 1E-10;
                }
            }
        }

        /// <summary>
        /// Rounds the log Y range outward to whole decades, so a maximum of 350 becomes 1000 and a
        /// minimum of 2 becomes 1.
        /// </summary>
        internal unsafe static void roundLogYScale(TraceStruct* trc)
        {
            double num = *(double*)((byte*)trc + 536);
            double num2 = *(double*)((byte*)trc + 528);
            // A zero-width range would round to a single decade, so it is first widened by the
            // factor 10^0.0005 on each side.
            if (num == num2)
            {
                double num3 = Math.Pow(10.0, 0.0005);
                num2 = num / num3;
                num = num3 * num;
            }
            num = Math.Pow(10.0, Module1.ceil(Math.Log10(num)));
            num2 = Math.Pow(10.0, Math.Floor(Math.Log10(num2)));
            // Ranges wider than five decades keep the maximum and raise the minimum. For example,
            // 1e6 down to 0.1 becomes 1e6 down to 10.
            if (Math.Log10(num) - Math.Log10(num2) > 5.0)
            {
                num2 = num / 100000.0;
            }
            *(double*)((byte*)trc + 536) = num;
            *(double*)((byte*)trc + 528) = num2;
        }

        /// <summary>
        /// Calls yFullScale and then rounds the resulting range, choosing log rounding for
        /// coordinate code 3 and linear rounding otherwise.
        /// </summary>
        internal unsafe static void fullScaleY(TraceStruct* trc, bool bUpOnly, bool bInitFull)
        {
            Module1.yFullScale(trc, bInitFull);
            if (bUpOnly)
            {
                // With bUpOnly, the full-scale limits at 552 and 560 replace the current range
                // only when one of them falls outside it. If the current range at 472/480 already
                // covers both, it is kept as is and rounding is skipped.
                if (*(double*)((byte*)trc + 552) <= *(double*)((byte*)trc + 472) && *(double*)((byte*)trc + 560) >= *(double*)((byte*)trc + 480))
                {
                    *(double*)((byte*)trc + 528) = *(double*)((byte*)trc + 480);
                    *(double*)((byte*)trc + 536) = *(double*)((byte*)trc + 472);
                    return;
                }
                *(double*)((byte*)trc + 536) = *(double*)((byte*)trc + 552);
                *(double*)((byte*)trc + 528) = *(double*)((byte*)trc + 560);
            }
            if (*(int*)((byte*)trc + 128) != 3)
            {
                Module1.roundLinearYScale(trc);
            }
            else
            {
                Module1.roundLogYScale(trc);
            }
        }

        internal unsafe static void scaleYDataEnd(TraceStruct* trc)
        {
            int i = 0;
            // The loop condition does not depend on i, so the body only repeats the same mode-4
            // check; it clears mode 4 once autoOnceReady reports true.
            if (i < *(int*)((byte*)trc + 764))
            {
                do
                {
                    if (*(int*)((byte*)trc + 464) == 4 && Module1.autoOnceReady(trc))
                    {
                        *(int*)((byte*)trc + 464) = 0;
                    }
                    i++;
                }
                while (i < *(int*)((byte*)trc + 764));
            }
        }

        /// <summary>
        /// Rebuilds the working Y range at 528/536 from the stored range at 472/480 according to
        /// the Y scale mode at 464, walking each data trace that nextTracesData reports. It then
        /// writes the result back to 472/480.
        /// </summary>
        internal unsafe static void scaleYData(TraceStruct* trc)
        {
            // In mode 0 the stored pair is put into order first, so that 480 holds the smaller
            // value before it is copied as the minimum.
            if (*(int*)((byte*)trc + 464) == 0)
            {
                TraceStruct* ptr = (TraceStruct*)((byte*)trc + 480);
                TraceStruct* ptr2 = (TraceStruct*)((byte*)trc + 472);
                if (*(double*)ptr > *(double*)ptr2)
                {
                    Module1.dblSwap((double*)ptr, (double*)ptr2);
                }
            }
            *(double*)((byte*)trc + 528) = *(double*)((byte*)trc + 480);
            *(double*)((byte*)trc + 536) = *(double*)((byte*)trc + 472);
            // Without any trace data, the stored range stays in place and only the flag at 544 is
            // cleared.
            if (!Module1.anyTracesData(trc))
            {
                *(sbyte*)((byte*)trc + 544) = 0;
            }
            else
            {
                bool bFirst = true;
                int num = Module1.nextTracesData(trc, -1, true);
                if (num >= 0)
                {
                    int num2;
                    do
                    {
                        Module1.setBlockTrc(trc, num);
                        num2 = Module1.nextTracesData(trc, num, true);
                        int mode = *(int*)((byte*)trc + 464);
                        // Mode 0 keeps the user range: it applies setTrcYMaxMin, records the
                        // midpoint at 504 and leaves the loop after the first trace.
                        if (mode == 0)
                        {
                            Module1.setTrcYMaxMin(trc, *(double*)((byte*)trc + 472), *(double*)((byte*)trc + 480));
                            *(double*)((byte*)trc + 504) = (*(double*)((byte*)trc + 472) + *(double*)((byte*)trc + 480)) * 0.5;
                            *(sbyte*)((byte*)trc + 544) = 0;
                            break;
                        }
                        switch (mode)
                        {
                            case 2:
                                {
                                    *(double*)((byte*)trc + 496) = 0.0;
                                    *(double*)((byte*)trc + 504) = 0.0;
                                    // bFirst is true only on the first trace, which lets
                                    // yFullScale start fresh and then accumulate over later
                                    // traces.
                                    Module1.yFullScale(trc, bFirst);
                                    break;
                                }
                            case 3:
                                {
                                    // Mode 3 applies the widen-only rule from fullScaleY once,
                                    // after the last trace (num2 < 0), so the range never shrinks.
                                    if (num2 >= 0)
                                    {
                                        Module1.yFullScale(trc, bFirst);
                                    }
                                    else
                                    {
                                        Module1.yFullScale(trc, bFirst);
                                        if (*(double*)((byte*)trc + 552) <= *(double*)((byte*)trc + 472) && *(double*)((byte*)trc + 560) >= *(double*)((byte*)trc + 480))
                                        {
                                            *(double*)((byte*)trc + 528) = *(double*)((byte*)trc + 480);
                                            *(double*)((byte*)trc + 536) = *(double*)((byte*)trc + 472);
                                        }
                                        else
                                        {
                                            *(double*)((byte*)trc + 536) = *(double*)((byte*)trc + 552);
                                            *(double*)((byte*)trc + 528) = *(double*)((byte*)trc + 560);
                                            if (*(int*)((byte*)trc + 128) != 3)
                                            {
                                                Module1.roundLinearYScale(trc);
                                            }
                                            else
                                            {
                                                Module1.roundLogYScale(trc);
                                            }
                                        }
                                    }
                                    break;
                                }
                            default:
                                {
                                    *(sbyte*)((byte*)trc + 544) = 0;
                                    *(double*)((byte*)trc + 496) = 0.0;
                                    *(double*)((byte*)trc + 504) = 0.0;
                                    // Other modes clear the centre values and the flag at 544,
                                    // accumulate full scale over every trace, and round only after
                                    // the last one.
                                    if (num2 >= 0)
                                    {
                                        Module1.yFullScale(trc, bFirst);
                                    }
                                    else
                                    {
                                        Module1.yFullScale(trc, bFirst);
                                        if (*(int*)((byte*)trc + 128) != 3)
                                        {
                                            Module1.roundLinearYScale(trc);
                                        }
                                        else
                                        {
                                            Module1.roundLogYScale(trc);
                                        }
                                    }
                                    break;
                                }
                        }
                        num = num2;
                        bFirst = false;
                    }
                    while (num2 >= 0);
                }
                // Before writing back, the minimum is floored at 1e-38 for coordinate code 3, and
                // the maximum is kept at or above the minimum.
                if (*(int*)((byte*)trc + 128) == 3 && *(double*)((byte*)trc + 528) < 1E-38)
                {
                    *(double*)((byte*)trc + 528) = 1E-38;
                }
                if (*(double*)((byte*)trc + 536) < *(double*)((byte*)trc + 528))
                {
                    *(double*)((byte*)trc + 536) = *(double*)((byte*)trc + 528);
                }
                *(double*)((byte*)trc + 480) = *(double*)((byte*)trc + 528);
                *(double*)((byte*)trc + 472) = *(double*)((byte*)trc + 536);
            }
        }

        /// <summary>
        /// Sets both ranges for a polar plot around its centre so that one unit looks the same
        /// length on each axis. The Y half-span is half the total span, and the X half-span is that
        /// value multiplied by the aspect ratio.
        /// </summary>
        internal unsafe static void scalePolarData(TraceStruct* trc)
        {
            double num = Math.Abs((*(int*)((byte*)trc + 308) - *(int*)((byte*)trc + 296)) / (double)(*(int*)((byte*)trc + 336) - *(int*)((byte*)trc + 324)));
            double pixelRatio = Module1.getPixelRatio(trc);
            double aspect = pixelRatio * num;
            double num2;
            if (*(int*)((byte*)trc + 464) == 0)
            {
                num2 = (*(double*)((byte*)trc + 480) + *(double*)((byte*)trc + 472)) * 0.5;
            }
            else
            {
                num2 = 0.0;
            }
            double num3 = (*(int*)((byte*)trc + 464) == 0) ? (*(double*)((byte*)trc + 496)) : 0.0;
            double num7;
            // In mode 1 the span is the larger half-extent rounded up to whole divisions and
            // doubled. For example, centre 0, max 7, min -3 and division 2 give ceil(3.5)=4, so
            // the span is 16. Other modes use division count times division size.
            if (*(int*)((byte*)trc + 240) == 1)
            {
                double num4 = *(double*)((byte*)trc + 536) - num2;
                double num5 = num2 - *(double*)((byte*)trc + 528);
                double num6 = (num4 > num5) ? num4 : num5;
                num7 = Module1.ceil(num6 / *(double*)((byte*)trc + 488)) * *(double*)((byte*)trc + 488) * 2.0;
            }
            else
            {
                num7 = Module1.trcYDiv(trc) * *(double*)((byte*)trc + 488);
            }
            // A zero span falls back to 2, giving a ±1 range, so the plot never has zero size.
            if (num7 == 0.0)
            {
                num7 = 2.0;
            }
            double num8 = num7 * 0.5;
            // Continuing the example, a span of 16 with aspect 1.5 gives Y of ±8 and X of ±12
            // around their centres.
            double num9 = num7 * aspect * 0.5;
            *(double*)((byte*)trc + 528) = num2 - num8;
            *(double*)((byte*)trc + 536) = num8 + num2;
            *(double*)((byte*)trc + 512) = num3 - num9;
            *(double*)((byte*)trc + 520) = num9 + num3;
        }
    }
}

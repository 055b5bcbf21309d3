using System;
using System.Drawing;
using System.Threading;
using Agilent.SA.Graph.DrawEngine;
using Xunit;

namespace ZenriVio.Tests
{
    public class DrawEngineTests
    {
        /// <summary>Runs body on an STA thread, as the control draws only there.</summary>
        static void OnSta(Action body)
        {
            Exception error = null;
            Thread t = new Thread(() => { try { body(); } catch (Exception e) { error = e; } });
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            if (error != null) throw new Exception("on the STA thread", error);
        }

        static DrawEngineCtl NewPlot(double[] y)
        {
            DrawEngineCtl g = new DrawEngineCtl { Width = 400, Height = 300 };
            g.CData.DataSet(y, false, false, y.Length, 0);
            return g;
        }

        /// <summary>Row of the topmost pixel of the trace colour in column x, or -1.</summary>
        static int TraceRow(Bitmap bmp, int x, Color trace)
        {
            for (int y = 0; y < bmp.Height; y++)
                if (bmp.GetPixel(x, y).ToArgb() == trace.ToArgb()) return y;
            return -1;
        }

        [Fact]
        public void DataSetIsReadBackThroughTheControl()
        {
            DrawEngineCtl g = NewPlot(new double[] { 1, 2.5, -3, 4 });
            Assert.Equal(4, g.CData.DataCount);
            Assert.False(g.CData.IsComplex);
            Assert.Equal(new double[] { 1, 2.5, -3, 4 }, g.CData[0].DataAsSet);

            // Complex (re, im) pairs come back as the real block, then the imaginary block.
            g.CData.DataSet(new float[] { 1, 10, 2, 20, 3, 30 }, true, false, 3, 0);
            Assert.True(g.CData.IsComplex);
            Assert.Equal(3, g.CData.DataCount);
            Assert.Equal(new double[] { 1, 2, 3, 10, 20, 30 }, g.CData[0].DataAsSet);

            // A second trace holds its own data; dropping it back to one trace clears it.
            g.DataCount = 2;
            g.CData[1].DataXYSet(new double[] { 0, 5 }, new double[] { 7, 8 }, null, 2, 0);
            Assert.True(g.CData[1].IsX);
            Assert.Equal(new double[] { 7, 8 }, g.CData[1].DataAsSet);
            g.DataCount = 1;
            Assert.Equal(1, g.CData.Count);
            g.Dispose();
        }

        [Fact]
        public void MarkerPeakSearchFindsThePeaksOfKnownData()
        {
            //                      0  1  2  3   4  5  6  7  8  9
            double[] y = new double[] { 0, 5, 1, 2, 9, 3, 0, 7, 1, -4 };
            DrawEngineCtl g = NewPlot(y);
            g.MkrsCount = 1;
            Marker m = g.CMarkers[0];

            m.MoveTo(MkrMoveType.Peak);
            Assert.Equal(4, m.Position);
            m.MoveTo(MkrMoveType.NextSmallerPeak);
            Assert.Equal(7, m.Position);
            m.MoveTo(MkrMoveType.NextSmallerPeak);
            Assert.Equal(1, m.Position);
            m.MoveTo(MkrMoveType.NextLargerPeak);
            Assert.Equal(7, m.Position);
            m.MoveTo(MkrMoveType.NextLeftPeak);
            Assert.Equal(4, m.Position);
            m.MoveTo(MkrMoveType.NextRightPeak);
            Assert.Equal(7, m.Position);
            m.MoveTo(MkrMoveType.Minimum);
            Assert.Equal(9, m.Position);

            // Keys move the active marker: Left one point, Ctrl+Left ten (held to the trace), Up to the next larger peak.
            g.CMarkers.KeyDown(System.Windows.Forms.Keys.Left, false);
            Assert.Equal(8, m.Position);
            g.CMarkers.KeyDown(System.Windows.Forms.Keys.Left, true);
            Assert.Equal(0, m.Position);
            g.CMarkers.KeyDown(System.Windows.Forms.Keys.Up, false);
            Assert.Equal(1, m.Position);

            // No peak above the highest one: the marker stays.
            m.MoveTo(MkrMoveType.Peak);
            m.MoveTo(MkrMoveType.NextLargerPeak);
            Assert.Equal(4, m.Position);

            // Positions are held to the trace, and Z is the X value of the point.
            g.CData.XFirst = 100;
            g.CData.XDelta = 10;
            m.Position = 50;
            Assert.Equal(9, m.Position);
            Assert.Equal(190.0, m.Z);
            m.Z = 131;
            Assert.Equal(3, m.Position);
            g.Dispose();
        }

        [Fact]
        public void TrackedPeakFollowsNewData()
        {
            OnSta(() =>
            {
                DrawEngineCtl g = NewPlot(new double[] { 0, 1, 5, 1, 0, 0 });
                g.MkrsCount = 1;
                g.CMarkers[0].IsTrackPeak = true;
                Assert.Equal(2, g.CMarkers[0].Position);
                g.CData.DataSet(new double[] { 0, 0, 0, 1, 6, 1 }, false, false, 6, 0);
                using (Bitmap bmp = new Bitmap(g.Width, g.Height))
                    g.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
                Assert.Equal(4, g.CMarkers[0].Position);
                g.Dispose();
            });
        }

        [Fact]
        public void ScaleChangeMovesThePlottedPoints()
        {
            OnSta(() =>
            {
                double[] flat = new double[50];
                for (int i = 0; i < flat.Length; i++) flat[i] = -50;
                DrawEngineCtl g = NewPlot(flat);
                g.DrawColor = Color.Lime;
                g.SclYStyle = YAxisType.Fixed;
                g.SclYMin = -100;
                g.SclYMax = 0;
                Rectangle all = new Rectangle(0, 0, g.Width, g.Height);
                using (Bitmap before = new Bitmap(g.Width, g.Height))
                using (Bitmap after = new Bitmap(g.Width, g.Height))
                {
                    g.DrawToBitmap(before, all);
                    Rectangle grid = g.CGrid.GridRectangle;
                    int x = (grid.Left + grid.Right) / 2;
                    int row = TraceRow(before, x, Color.Lime);
                    // -50 on a -100..0 scale is half way down the grid.
                    Assert.InRange(row, (grid.Top + grid.Bottom) / 2 - 2, (grid.Top + grid.Bottom) / 2 + 2);

                    // With the top at -40, -50 lies a sixth of the height below the top.
                    g.SclYMax = -40;
                    g.DrawToBitmap(after, all);
                    int moved = TraceRow(after, x, Color.Lime);
                    Assert.InRange(moved, grid.Top + grid.Height / 6 - 2, grid.Top + grid.Height / 6 + 2);
                }
                g.Dispose();
            });
        }
    }
}

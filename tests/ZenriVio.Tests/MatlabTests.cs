/*
 * Builds two sampled trapezoid clock legs with known edge offsets, passes them to
 * SATA6GMATLAB.SkewTest, and checks the mean skew and both edge deltas it returns, and that an
 * empty capture throws.
 */
using System;
using Agilent.SATA6GMatlab;
using MathWorks.MATLAB.NET.Arrays;
using Xunit;

namespace ZenriVio.Tests
{
    public class MatlabTests
    {
        const double Period = 1.6e-9, Step = 25e-12, Ramp = 30e-12, Amplitude = 0.4;

        /// <summary>A trapezoid clock leg, high from riseAt to fallAt (mod Period), edges Ramp wide each side.</summary>
        static double Leg(double t, double riseAt, double fallAt)
        {
            // C# % keeps the dividend's sign, so adding Period and taking % again keeps the result
            // in [0, Period): for the negative leg, -10 ps - 814 ps = -824 ps becomes 776 ps.
            double width = ((fallAt - riseAt) % Period + Period) % Period;
            double u = ((t - riseAt) % Period + Period) % Period;
            // s is a signed distance to the nearest edge, positive while high and negative while
            // low; the middle of the low part, (width + Period) / 2, decides whether the next rise
            // or the last fall is nearer.
            double s = u < (width + Period) / 2 ? Math.Min(u, width - u) : u - Period;
            // Clamping s / Ramp to [-1, 1] makes each edge a linear ramp from -Amplitude to
            // +Amplitude over 60 ps, centred on the edge time.
            return Amplitude * Math.Max(-1, Math.Min(1, s / Ramp));
        }

        static MWArray[] SkewTest(int points, double negFallAt, double negRiseAt)
        {
            double[] pos = new double[points], neg = new double[points], time = new double[points];
            for (int i = 0; i < points; i++)
            {
                // Samples lie 25 ps apart from 3 ps on, so 3360 points span 84 ns, 52.5 periods.
                time[i] = 3e-12 + i * Step;
                pos[i] = Leg(time[i], 0, Period / 2);
                neg[i] = Leg(time[i], negRiseAt, negFallAt);
            }
            return new SATA6GMATLAB().SkewTest(3, (MWNumericArray)pos, (MWNumericArray)neg,
                (MWNumericArray)time, (MWNumericArray)time, (MWNumericArray)(Period / 2));
        }

        [Fact]
        public void SkewTestGivesTheMeanSkewAndTheEdgeDeltasOfTheLegs()
        {
            // The negative leg falls 10 ps before the positive leg rises and rises 14 ps after it falls.
            MWArray[] ret = SkewTest(3360, -10e-12, Period / 2 + 14e-12);

            // The mean skew is the average size of the two deltas: (10 + 14) / 2 = 12 ps.
            Assert.Equal(12e-12, ((MWNumericArray)ret[0]).ToScalarDouble(), 15);
            Assert.Equal(-10e-12, ((MWNumericArray)ret[1]).ToScalarDouble(), 15);
            Assert.Equal(14e-12, ((MWNumericArray)ret[2]).ToScalarDouble(), 15);
        }

        [Fact]
        public void SkewTestOfAnEmptyCaptureFails()
        {
            // Zero points give empty arrays, and the exception raised names SkewTest in its
            // message.
            Exception e = Assert.Throws<Exception>(() => SkewTest(0, -10e-12, Period / 2 + 14e-12));
            Assert.Contains("SkewTest", e.Message);
        }
    }
}

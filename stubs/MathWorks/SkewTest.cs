// Stand-in for the M-function SkewTest.m of the compiled MATLAB component "SATA6GMatlab" (its CTF
// archive can't be had here), written from its only caller, AgilentVelmevioAppsSATA6G Cust_TxDifferentialSkewTest.cs:116-128,
// and the same formula as that step's scope-measured path (:301-305, :364): the deltas from each
// positive-leg mid-level edge to the opposite negative-leg edge within half a period, averaged.

using System;
using System.Collections.Generic;

namespace MathWorks.MATLAB.NET.Utility
{
    /// <summary>
    /// [TxSkewMean, deltaPosRise1MidNegFall1MidMean, deltaPosFall2MidNegRise2MidMean] =
    /// SkewTest(TxP, TxN, TxPTime, TxNTime, SinglePulse): the legs' volts and times and the half period.
    /// </summary>
    internal static class SkewTestFunction
    {
        public static double[] Evaluate(double[][] args)
        {
            if (args.Length < 5)
            {
                throw new Exception("SkewTest: not enough input arguments.");
            }
            double halfPeriod = args[4][0];
            List<double> posRise = new List<double>(), posFall = new List<double>();
            List<double> negRise = new List<double>(), negFall = new List<double>();
            MidCrossings(args[0], args[2], posRise, posFall);
            MidCrossings(args[1], args[3], negRise, negFall);

            // As the scope's DELTatime: the negative leg's edge time less the positive leg's.
            double delta1 = MeanDelta(posRise, negFall, halfPeriod);
            double delta2 = MeanDelta(posFall, negRise, halfPeriod);
            return new double[] { (Math.Abs(delta1) + Math.Abs(delta2)) / 2.0, delta1, delta2 };
        }

        /// <summary>Times of the rising and falling crossings of the level halfway between the leg's extremes.</summary>
        private static void MidCrossings(double[] volts, double[] times, List<double> rising, List<double> falling)
        {
            if (volts.Length == 0)
            {
                return;
            }
            double max = volts[0], min = volts[0];
            foreach (double v in volts)
            {
                max = Math.Max(max, v);
                min = Math.Min(min, v);
            }
            double mid = (max + min) / 2.0;
            for (int i = 1; i < volts.Length && i < times.Length; i++)
            {
                bool up = volts[i - 1] < mid && volts[i] >= mid;
                bool down = volts[i - 1] >= mid && volts[i] < mid;
                if (up || down)
                {
                    double t = times[i - 1] + (mid - volts[i - 1]) * (times[i] - times[i - 1]) / (volts[i] - volts[i - 1]);
                    (up ? rising : falling).Add(t);
                }
            }
        }

        /// <summary>Mean of (nearest other edge - edge) over the edges that have an other edge within the window.</summary>
        private static double MeanDelta(List<double> edges, List<double> others, double window)
        {
            double sum = 0.0;
            int count = 0;
            foreach (double t in edges)
            {
                double best = double.NaN;
                foreach (double o in others)
                {
                    if (Math.Abs(o - t) <= window && (double.IsNaN(best) || Math.Abs(o - t) < Math.Abs(best - t)))
                    {
                        best = o;
                    }
                }
                if (!double.IsNaN(best))
                {
                    sum += best - t;
                    count++;
                }
            }
            if (count == 0)
            {
                throw new Exception("SkewTest: no pair of opposite mid-level edges within half a period.");
            }
            return sum / count;
        }
    }
}

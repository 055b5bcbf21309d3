/*
 * Searches an oscilloscope record for a sequence of threshold crossings whose spacing matches a
 * configured pattern, then recenters the timebase on the match. SetTrigger stores the pattern, and
 * Single must be called after it. Single parses the pattern, configures the scope and walks
 * through crossings with GetTransitionTime. GetTransitionTime builds the query for the transition
 * type and hands it to GetNextEdge, which steps an edge counter until it finds a crossing later
 * than a given time. The four per-type counters are passed by reference, so an edge that has been
 * passed over is never queried again during one search.
 */
using System;
using AgtAppUtilClass;
using TestStepLib;

namespace ZenriVio
{
    public class SerialTrig
    {
        double mBitPeriod;
        double mLowThresh = -0.5, mHighThresh = 0.5;
        /// <summary>
        /// Comma-separated transition codes, e.g. "U+,L-"; each code must be one of the four that
        /// Single accepts.
        /// </summary>
        string mTrigCondition = "";
        /// <summary>
        /// Comma-separated expected spacings between successive transitions, parsed as doubles and
        /// indexed in parallel with the transition codes.
        /// </summary>
        string mTimes = "";

        /// <summary>
        /// Upper or lower threshold, crossed rising (Pos) or falling (Neg); written as U+, U-, L+,
        /// L- in the pattern string.
        /// </summary>
        public enum Transition { UpperPos = 0, UpperNeg, LowerPos, LowerNeg };

        public SerialTrig()
        {
        }

        public void SetTrigger(string trans, string times, double lo, double hi, double bitperiod)
        {
            mTrigCondition = trans;
            mTimes = times;
            mLowThresh = lo;
            mHighThresh = hi;
            mBitPeriod = bitperiod;
        }

        /*******************************
         * Assumes Thresholds are on the scope
         * 
         * This is a fairly slow method for finding edges.  It 
         * cycles through edges one at a time until it finds
         * an edge after the previous transition.  The basexxx
         * and afterxxx variables are strings used to construct a 
         * specialized time measure query that takes in the edge
         * count and returns its time relative to time 0.
         *********************************/
        public double GetNextEdge(Sicl IO, ref int edgeIndex, double tLast, string basequery, string afterquery)
        {
            // Starting below any real time forces at least one query.
            double tTransition = float.MinValue;
            while (tTransition <= tLast)
            {
                tTransition = double.Parse(IO.Query(basequery + edgeIndex + afterquery));
                // A result this large is passed straight back; callers treat it as the end of the
                // record.
                if (tTransition > 9E37)
                {
                    return tTransition;
                }
                // The counter also advances past the edge that ends the loop, so the next call for
                // this type starts after it.
                ++edgeIndex;
            }
            return tTransition;
        }

        /// <summary>
        /// The query is built from the threshold and a sign, so UpperPos with hi = 0.5 and edge 3
        /// gives ":MEAS:TVOLT? 0.5, +3, CHAN1". Only the counter for the chosen type changes.
        /// </summary>
        public double GetTransitionTime(Sicl IO, double tLast, Transition t, double lo, double hi, ref int curUPosEdge, ref int curUNegEdge, ref int curLPosEdge, ref int curLNegEdge, ref bool EndOfRecord)
        {
            string afterquery = ", CHAN1";
            string basequery = "";
            double tres = 0;
            switch (t)
            {
                case Transition.UpperPos:
                    basequery = ":MEAS:TVOLT? " + hi + ", +";
                    tres = GetNextEdge(IO, ref curUPosEdge, tLast, basequery, afterquery);
                    break;
                case Transition.UpperNeg:
                    basequery = ":MEAS:TVOLT? " + hi + ", -";
                    tres = GetNextEdge(IO, ref curUNegEdge, tLast, basequery, afterquery);
                    break;
                case Transition.LowerPos:
                    basequery = ":MEAS:TVOLT? " + lo + ", +";
                    tres = GetNextEdge(IO, ref curLPosEdge, tLast, basequery, afterquery);
                    break;
                case Transition.LowerNeg:
                    basequery = ":MEAS:TVOLT? " + lo + ", -";
                    tres = GetNextEdge(IO, ref curLNegEdge, tLast, basequery, afterquery);
                    break;
                default:
                    break;
            }
            if (tres > 9E37)
            {
                EndOfRecord = true;
            }
            return tres;
        }

        /// <summary>
        /// Returns the time of the matched transition, or 0 when the record ends without a match or
        /// any step throws.
        /// </summary>
        public double Single()
        {
            try
            {
                string[] trigs = this.mTrigCondition.Split(',');
                string[] timesstr = this.mTimes.Split(',');
                double[] times = new double[timesstr.Length];
                Transition[] transitions = new Transition[trigs.Length];
                int ix = 0;
                foreach (string t in timesstr)
                {
                    // A non-numeric entry throws here and ends up in the warning below.
                    times[ix++] = double.Parse(t);
                }
                ix = 0;
                foreach (string str in trigs)
                {
                    if (str == "U+")
                    {
                        transitions[ix++] = Transition.UpperPos;
                    }
                    else if (str == "U-")
                    {
                        transitions[ix++] = Transition.UpperNeg;
                    }
                    else if (str == "L+")
                    {
                        transitions[ix++] = Transition.LowerPos;
                    }
                    else if (str == "L-")
                    {
                        transitions[ix++] = Transition.LowerNeg;
                    }
                    else
                    {
                        throw new Exception("Invalid transition string: " + this.mTrigCondition);
                    }
                }
                Sicl IO = IOManager.I.GetConnection();
                // These scope settings are fixed values and do not use mLowThresh or mHighThresh.
                IO.Output(":MEAS:DEFINE THRESHOLDS, VOLTAGE, 0.5, 0.0, -0.5, ALL");
                IO.Output(":TIM:SCALE 20E-6");
                IO.Output(":ACQ:SRATE 20E9");

                int ixTrans = 0;
                double tFirstTrans = 0;
                ix = 0;
                bool bEndOfRecord = false;
                // Edge numbering in the query starts at 1.
                int curUpper = 1, curLower = 1, curUNeg = 1, curLNeg = 1;

                // Allowed deviation per gap; with a 1 ns bit period a gap may differ from its
                // expected time by up to 0.5 ns.
                double bitErrorMaxTiming = 0.5 * mBitPeriod;
                while (!bEndOfRecord)
                {
                    if (ixTrans == 0)
                    {
                        tFirstTrans = float.MinValue;
                        tFirstTrans = GetTransitionTime(IO, tFirstTrans, transitions[ixTrans], mLowThresh, mHighThresh, ref curUpper, ref curUNeg, ref curLower, ref curLNeg, ref bEndOfRecord);
                        if (bEndOfRecord)
                        {
                            break;
                        }
                    }
                    ++ixTrans;
                    // A pattern with only one transition matches on its first crossing.
                    if (ixTrans == trigs.Length)
                    {
                        Zoom(IO, tFirstTrans, times);
                        return tFirstTrans;
                    }

                    double t = GetTransitionTime(IO, tFirstTrans, transitions[ixTrans], mLowThresh, mHighThresh, ref curUpper, ref curUNeg, ref curLower, ref curLNeg, ref bEndOfRecord);
                    double timediff = tFirstTrans - t, dtmdiff;
                    // Only the sizes of the gaps are compared; expected 2 ns, measured 2.3 ns
                    // gives 0.3 ns. times[0] is never compared, and times must have at least as
                    // many entries as trigs.
                    dtmdiff = Math.Abs(timediff) - Math.Abs(times[ixTrans]);
                    if (dtmdiff > bitErrorMaxTiming || dtmdiff < -bitErrorMaxTiming)
                    {
                        // A mismatch restarts the pattern; its first transition is searched again,
                        // and its counter has already moved past the earlier edge.
                        ixTrans = 0;
                    }
                    else if (ixTrans == trigs.Length)
                    {
                        Zoom(IO, t, times);
                        return t;
                    }
                    // The next gap is measured from the transition just matched.
                    tFirstTrans = t;
                }
            }
            catch (Exception e)
            {
                UserMsg.Tell("Error getting serial trig:\n" + e.Message, UserMsg.EMsgType.Warning);
            }
            return 0;
        }

        void Zoom(Sicl IO, double timepos, double[] times)
        {
            double prediod = 0;

            foreach (double time in times)
            {
                prediod += time;
            }
            // The view is shifted left by half the summed spacings; times of 1, 2 and 3 ns move it
            // 3 ns before timepos.
            IO.Output(":TIM:POS " + (timepos - (prediod / 2)));
            IO.Output(":TIM:SCALE " + mBitPeriod);

            double timeUPos = double.Parse(IO.Query(":MEAS:TEDGE? UPPER, +1, CHAN1"));
            double timeUNeg = double.Parse(IO.Query(":MEAS:TEDGE? UPPER, -1, CHAN1"));
            double timeLNeg = double.Parse(IO.Query(":MEAS:TEDGE? LOWER, -1, CHAN1"));
            double timeLPos = double.Parse(IO.Query(":MEAS:TEDGE? LOWER, +1, CHAN1"));
        }
    }
}

// Stand-in for a real-time oscilloscope's analysis (see Sicl.cs and SimulatedScope.cs): math
// functions, measurements with their statistics, histograms, RJ/DJ separation, mask-test counts
// and markers, all computed from the samples of the simulated signal on the current screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace AgtAppUtilClass.Simulation
{
    public partial class SimulatedScope
    {
        /// <summary>The scope's "no result" value.</summary>
        public const string NO_RESULT = "9.99999E+37";
        private const int MAX_SCREEN_SAMPLES = 2000000;
        /// <summary>Acquisitions a second of a running scope.</summary>
        public const double ACQUISITIONS_PER_SECOND = 10;

        /// <summary>A measurement on the statistics list and its accumulated results.</summary>
        private class Measurement
        {
            public string Kind, Source, Source2, Label;
            public double Current = double.NaN, Min, Max, Sum, SumSquares;
            public int Count;
            /// <summary>The newest acquisition's value at each edge (rise and fall times).</summary>
            public readonly List<double> Each = new List<double>();

            public void Add(double v)
            {
                Current = v;
                if (double.IsNaN(v)) return;
                if (Count == 0 || v < Min) Min = v;
                if (Count == 0 || v > Max) Max = v;
                Sum += v;
                SumSquares += v * v;
                Count++;
            }
        }

        private readonly Dictionary<string, string> mStore = new Dictionary<string, string>();
        private readonly Dictionary<int, string[]> mFunctions = new Dictionary<int, string[]>();
        private readonly List<Measurement> mMeasurements = new List<Measurement>();
        private readonly List<double> mHistogram = new List<double>();
        private readonly Dictionary<string, double[]> mCache = new Dictionary<string, double[]>();
        private int mDefinitions, mMaskWaveforms;
        private double mTriggerTime;
        private DateTime mLastAcquisition = DateTime.UtcNow;

        private static readonly Dictionary<string, string> sLabels = new Dictionary<string, string>
        {
            { "VPP", "V p-p" }, { "VMAX", "V max" }, { "VMIN", "V min" }, { "VMID", "V middle" }, { "VTOP", "V top" },
            { "VBAS", "V base" }, { "VAMP", "V amptd" }, { "PER", "Period" }, { "FREQ", "Frequency" }, { "RIS", "Rise time" },
            { "FALL", "Fall time" }, { "DELT", "Delta time" }, { "DAT", "Data rate" }, { "UNIT", "Unit int" }
        };

        #region Sources

        /// <summary>The left edge of a span of time placed by the timebase reference and position.</summary>
        private double mLeftEdge(double span)
        {
            string reference = (string)Get(":TIM:REF");
            double position = GetNumber(":TIM:POS");
            return reference == "LEFT" ? position : reference == "RIGH" ? position - span : position - span / 2;
        }

        /// <summary>The screen: left edge, sample interval and number of samples.</summary>
        private void mScreen(out double left, out double dt, out int n)
        {
            double range = GetNumber(":TIM:SCAL") * DIVISIONS_X;
            left = mLeftEdge(range);
            n = (int)Math.Max(16, Math.Min(MAX_SCREEN_SAMPLES, Math.Round(range * GetNumber(":ACQ:SRAT"))));
            dt = range / n;
        }

        private double[] mScreenSamples(string source)
        {
            double left, dt;
            int n;
            mScreen(out left, out dt, out n);
            return mSamples(source, left, dt, n);
        }

        /// <summary>The samples of a source (CHANn, FUNCn, MTRend, WMEMn) from t0 on, every dt.</summary>
        private double[] mSamples(string source, double t0, double dt, int n)
        {
            string src = Canonical(source.Trim());
            if (src.StartsWith("FUNCTION")) src = "FUNC" + src.Substring(8);
            string key = src + "|" + t0.ToString("R") + "|" + dt.ToString("R") + "|" + n + "|" + mSignal.Seed + "|" + mTriggerTime.ToString("R") + "|" + mDefinitions + "|" + mSignal.Responds + "|" + mSignal.TriggerPeriodNow;
            double[] y;
            if (mCache.TryGetValue(key, out y)) return y;
            y = new double[n];
            if (src.StartsWith("CHAN"))
            {
                int ch = src[4] - '0';
                mSignal.Sync();
                for (int i = 0; i < n; i++) y[i] = mSignal.Voltage(ch, mTriggerTime + t0 + i * dt);
            }
            else if (src.StartsWith("FUNC"))
            {
                y = mFunction(src[4] - '0', t0, dt, n);
            }
            else if (src.StartsWith("MTR") || src.StartsWith("WMEM"))
            {
                // The jitter trend of the unit interval: the bit clock's period, smoothed over 200 UI.
                double h = Math.Max(dt, 100 / mSignal.BitRate);
                for (int i = 0; i < n; i++)
                {
                    double t = mTriggerTime + t0 + i * dt;
                    y[i] = 2 * h / (mSignal.BitPosition(t + h) - mSignal.BitPosition(t - h));
                }
            }
            if (mCache.Count > 12) mCache.Clear();
            mCache[key] = y;
            return y;
        }

        private double[] mFunction(int number, double t0, double dt, int n)
        {
            string[] def;
            if (!mFunctions.TryGetValue(number, out def)) return new double[n];
            string op = def[0];
            string[] args = def[1].Split(',');
            double[] y = new double[n];
            // For MATLab the user-defined function named in the first argument is ignored, and the
            // source (the second argument) only goes through a fixed 4.5 GHz first-order low-pass;
            // a real scope runs the named function on the waveform.
            if (op == "LOWP" || op == "MATL")
            {
                // A first-order low-pass; the scope-side CIC convolution is the channel's 4.5 GHz pole.
                double bandwidth = 4.5e9;
                if (op == "LOWP" && args.Length > 1) TryParseNumber(args[1], out bandwidth);
                double tau = 1 / (2 * Math.PI * bandwidth);
                int warm = (int)Math.Min(n, Math.Ceiling(10 * tau / dt));
                // :FUNCn:MATLab <udf>,<source>
                double[] x = mSamples(args[op == "MATL" && args.Length > 1 ? 1 : 0], t0 - warm * dt, dt, n + warm);
                double a = 1 - Math.Exp(-dt / tau), v = x[0];
                for (int i = 0; i < x.Length; i++)
                {
                    v += (x[i] - v) * a;
                    if (i >= warm) y[i - warm] = v;
                }
                return y;
            }
            if (op == "FFTM") return mSpectrum(number, args[0], t0, dt, n);
            double[] p = mSamples(args[0], t0, dt, n);
            double[] q = args.Length > 1 ? mSamples(args[1], t0, dt, n) : p;
            for (int i = 0; i < n; i++)
            {
                switch (op)
                {
                    case "SUBT": y[i] = p[i] - q[i]; break;
                    case "ADD": y[i] = p[i] + q[i]; break;
                    case "MULT": y[i] = p[i] * q[i]; break;
                    case "DIV": y[i] = q[i] == 0 ? 0 : p[i] / q[i]; break;
                    case "COMM": y[i] = (p[i] + q[i]) / 2; break;
                    case "SQU": y[i] = p[i] * p[i]; break;
                    default: y[i] = p[i]; break;
                }
            }
            return y;
        }

        /// <summary>
        /// FFT magnitude (dBm into 50 ohm) of the source's screen (at most 65536 samples, Hann
        /// window) over the function's span around its centre frequency, spread over n points.
        /// </summary>
        private double[] mSpectrum(int number, string source, double t0, double dt, int n)
        {
            double left, step, first, span;
            int count;
            mScreen(out left, out step, out count);
            double[] x = mSamples(source, left, step, Math.Min(count, 65536));
            mSpectrumAxis(number, out first, out span);
            double centre = first + span / 2;
            int bins = Math.Min(n, 512);
            double[] dbm = new double[bins];
            double weights = 0;
            for (int i = 0; i < x.Length; i++) weights += 0.5 - 0.5 * Math.Cos(2 * Math.PI * i / x.Length);
            for (int k = 0; k < bins; k++)
            {
                double f = centre - span / 2 + span * k / Math.Max(1, bins - 1), w = 2 * Math.PI * f * step;
                double re = 0, im = 0;
                for (int i = 0; i < x.Length; i++)
                {
                    double v = x[i] * (0.5 - 0.5 * Math.Cos(2 * Math.PI * i / x.Length));
                    re += v * Math.Cos(w * i);
                    im -= v * Math.Sin(w * i);
                }
                double amplitude = 2 * Math.Sqrt(re * re + im * im) / weights;
                dbm[k] = 10 * Math.Log10(Math.Max(1e-20, amplitude * amplitude / 2 / 50 / 1e-3));
            }
            double[] y = new double[n];
            for (int i = 0; i < n; i++) y[i] = dbm[(int)((long)i * bins / n)];
            return y;
        }

        /// <summary>The frequencies a spectrum function spans: its span around its centre frequency.</summary>
        private void mSpectrumAxis(int number, out double first, out double span)
        {
            double left, step;
            int count;
            mScreen(out left, out step, out count);
            double nyquist = 0.5 / step;
            span = mStoreNumber("FUNC" + number + ":HOR:RANG", nyquist);
            first = mStoreNumber("FUNC" + number + ":FFT:FREQ", nyquist / 2) - span / 2;
        }

        #endregion

        #region Measurements

        private static double mMax(double[] y) { double m = double.MinValue; foreach (double v in y) m = Math.Max(m, v); return m; }
        private static double mMin(double[] y) { double m = double.MaxValue; foreach (double v in y) m = Math.Min(m, v); return m; }

        /// <summary>Top and base: the most frequent levels of the upper and lower halves.</summary>
        private static bool mTopBase(double[] y, out double top, out double bas)
        {
            double max = mMax(y), min = mMin(y);
            top = max;
            bas = min;
            if (max - min <= 1e-6 * Math.Max(Math.Abs(max), Math.Abs(min))) return false;
            int[] bins = new int[256];
            foreach (double v in y) bins[Math.Min(255, (int)((v - min) / (max - min) * 256))]++;
            int hi = 128, lo = 0;
            for (int i = 128; i < 256; i++) if (bins[i] > bins[hi]) hi = i;
            for (int i = 0; i < 128; i++) if (bins[i] > bins[lo]) lo = i;
            top = min + (hi + 0.5) / 256 * (max - min);
            bas = min + (lo + 0.5) / 256 * (max - min);
            return true;
        }

        /// <summary>Times of the crossings of level (interpolated), rising and/or falling, with hysteresis.</summary>
        private static List<double> mCrossings(double[] y, double t0, double dt, double level, int direction, double hysteresis, List<bool> rising)
        {
            List<double> times = new List<double>();
            int state = 0;
            for (int i = 0; i < y.Length; i++)
            {
                int s = y[i] > level + hysteresis ? 1 : y[i] < level - hysteresis ? -1 : 0;
                if (s == 0) continue;
                if (state != 0 && s != state && (direction == 0 || direction == s))
                {
                    int j = i;
                    while (j > 0 && (y[j - 1] - level) * s > 0) j--;
                    double a = y[j - 1 < 0 ? 0 : j - 1], b = y[j];
                    times.Add(t0 + dt * (j - 1 + (b == a ? 1 : (level - a) / (b - a))));
                    if (rising != null) rising.Add(s > 0);
                }
                state = s;
            }
            return times;
        }

        /// <summary>The lower, middle and upper thresholds of a waveform (:MEASure:DEFine THResholds).</summary>
        private void mThresholds(double top, double bas, out double lower, out double middle, out double upper)
        {
            string[] def = mStoreValue("MEAS:DEF THR", "PERC,10,50,90").Split(',');
            double u, m, l;
            TryParseNumber(def[1], out u);
            TryParseNumber(def[2], out m);
            TryParseNumber(def[3], out l);
            if (NodeForm(def[0]).StartsWith("PERC"))
            {
                u = bas + (top - bas) * u / 100; m = bas + (top - bas) * m / 100; l = bas + (top - bas) * l / 100;
            }
            upper = Math.Max(u, l);
            lower = Math.Min(u, l);
            middle = m;
        }

        /// <summary>A measurement of the current screen; NaN when it has no result.</summary>
        private double mMeasure(string kind, string source, string source2, List<double> each = null)
        {
            double[] y = mScreenSamples(source);
            double left, dt;
            int n;
            mScreen(out left, out dt, out n);
            double top, bas, lower, middle, upper;
            bool levels = mTopBase(y, out top, out bas);
            mThresholds(top, bas, out lower, out middle, out upper);
            switch (kind)
            {
                case "VPP": return mMax(y) - mMin(y);
                case "VMAX": return mMax(y);
                case "VMIN": return mMin(y);
                case "VTOP": return levels ? top : double.NaN;
                case "VBAS": return levels ? bas : double.NaN;
                case "VAMP": return levels ? top - bas : double.NaN;
                case "VMID": return levels ? (top + bas) / 2 : double.NaN;
            }
            if (!levels) return double.NaN;
            double hysteresis = (top - bas) * 0.05;
            List<bool> rising = new List<bool>();
            List<double> edges = mCrossings(y, left, dt, (top + bas) / 2, 0, hysteresis, rising);
            List<double> ups = new List<double>();
            for (int i = 0; i < edges.Count; i++) if (rising[i]) ups.Add(edges[i]);
            switch (kind)
            {
                case "PER":
                case "FREQ":
                    if (ups.Count < 2) return double.NaN;
                    double period = (ups[ups.Count - 1] - ups[0]) / (ups.Count - 1);
                    return kind == "PER" ? period : 1 / period;
                case "UNIT":
                case "DAT":
                    if (edges.Count < 2) return double.NaN;
                    double ui = 1 / mSignal.BitRate;
                    double bits = Math.Round((edges[edges.Count - 1] - edges[0]) / ui);
                    double unit = (edges[edges.Count - 1] - edges[0]) / bits;
                    return kind == "UNIT" ? unit : 1 / unit;
                case "RIS":
                case "FALL":
                    List<double> lows = mCrossings(y, left, dt, lower, kind == "RIS" ? 1 : -1, 0, null);
                    List<double> highs = mCrossings(y, left, dt, upper, kind == "RIS" ? 1 : -1, 0, null);
                    double sum = 0;
                    int count = 0;
                    foreach (double a in kind == "RIS" ? lows : highs)
                    {
                        foreach (double b in kind == "RIS" ? highs : lows)
                        {
                            if (!(b > a && b - a < 0.5 / mSignal.BitRate)) continue;
                            sum += b - a;
                            count++;
                            if (each != null) each.Add(b - a);
                            break;
                        }
                    }
                    return count == 0 ? double.NaN : sum / count;
                case "DELT":
                    if (source2 == null || edges.Count == 0) return double.NaN;
                    double[] y2 = mScreenSamples(source2);
                    double top2, bas2;
                    if (!mTopBase(y2, out top2, out bas2)) return double.NaN;
                    foreach (double t in mCrossings(y2, left, dt, (top2 + bas2) / 2, 0, (top2 - bas2) * 0.05, null))
                    {
                        if (t >= edges[0]) return t - edges[0];
                    }
                    return double.NaN;
            }
            return double.NaN;
        }

        /// <summary>:MEASure:TVOLt? level,±n,source: the n-th crossing from the left edge of the screen.</summary>
        private string mTvolt(string args)
        {
            string[] a = args.Split(',');
            if (a.Length < 3) { PushError(ERR_MISSING_PARAMETER); return NO_RESULT; }
            double level, n;
            string count = string.Join("", a, 1, a.Length - 2).Trim();
            if (!TryParseNumber(a[0], out level) || !TryParseNumber(count, out n)) { PushError(ERR_DATA_TYPE); return NO_RESULT; }
            double left, dt;
            int samples;
            mScreen(out left, out dt, out samples);
            double[] y = mScreenSamples(a[a.Length - 1]);
            List<double> times = mCrossings(y, left, dt, level, count.StartsWith("-") ? -1 : 1, 0, null);
            int index = (int)Math.Abs(n) - 1;
            return index < times.Count ? mNumber(times[index]) : NO_RESULT;
        }

        private string mResult(double v)
        {
            return double.IsNaN(v) || double.IsInfinity(v) ? NO_RESULT : mNumber(v);
        }

        #endregion

        #region Acquisition

        /// <summary>
        /// A running scope acquires ACQUISITIONS_PER_SECOND times a second: a command first takes in
        /// the acquisitions due since the last one (at most a second's worth; time spent computing
        /// them does not count).
        /// </summary>
        private void mAcquireWhileRunning()
        {
            if (!mRunning) return;
            // Acquisitions come at a fixed ten a second whatever the timebase, sample rate or
            // memory depth, and only when a command arrives, catching up at most a second's worth;
            // a real running scope keeps acquiring between commands at a rate set by its settings.
            double due = Math.Min(1, (DateTime.UtcNow - mLastAcquisition).TotalSeconds) * ACQUISITIONS_PER_SECOND;
            for (int i = 0; i < (int)due; i++) mAcquire();
        }

        /// <summary>One acquisition: the statistics, histogram and mask test take in the new screen.</summary>
        private void mAcquire()
        {
            mSignal.Seed++;
            // Time 0 of the screen is the trigger event; without one the scope shows the signal as it comes.
            mTriggerTime = mFindTrigger();
            mTriggered = !double.IsNaN(mTriggerTime);
            if (!mTriggered) mTriggerTime = 0;
            foreach (Measurement m in mMeasurements)
            {
                m.Each.Clear();
                m.Add(mMeasure(m.Kind, m.Source, m.Source2, m.Each));
            }
            if (mStoreValue("MTES:STAR", null) != null) mMaskWaveforms++;
            mTakeInHistogram();
            mLastAcquisition = DateTime.UtcNow;
        }

        /// <summary>The histogram takes in the current screen (waveform mode) or the newest measurement's results.</summary>
        private void mTakeInHistogram()
        {
            string mode = mStoreValue("HIST:MODE", "OFF");
            if (mode.StartsWith("WAV"))
            {
                double left, dt;
                int n;
                mScreen(out left, out dt, out n);
                double[] y = mScreenSamples(mStoreValue("HIST:WIND:SOUR", "CHAN1"));
                double t1 = mStoreNumber("HIST:WIND:LLIM", left), t2 = mStoreNumber("HIST:WIND:RLIM", left + n * dt);
                double v1 = mStoreNumber("HIST:WIND:BLIM", double.MinValue), v2 = mStoreNumber("HIST:WIND:TLIM", double.MaxValue);
                bool vertical = mStoreValue("HIST:AXIS", "VERT").StartsWith("VERT");
                // A window narrower than a sample takes the samples within half a sample of it.
                double widen = Math.Max(0, dt - Math.Abs(t2 - t1)) / 2;
                // Folded (:MTESt:FOLDing ON), time is counted from the centre of each bit: the eye.
                bool folded = mStoreValue("MTES:FOLD", "OFF") == "ON";
                for (int i = 0; i < n; i++)
                {
                    double t = left + i * dt;
                    if (folded)
                    {
                        double position = mSignal.BitPosition(mTriggerTime + t);
                        t = (position - Math.Floor(position) - 0.5) / mSignal.BitRate;
                    }
                    if (t >= Math.Min(t1, t2) - widen && t <= Math.Max(t1, t2) + widen && y[i] >= Math.Min(v1, v2) && y[i] <= Math.Max(v1, v2))
                        mHistogram.Add(vertical ? y[i] : t);
                }
            }
            else if (mode.StartsWith("MEAS") && mMeasurements.Count > 0 && !double.IsNaN(mMeasurements[0].Current))
            {
                // Each edge that the newest measurement measures in the acquisition is a hit (rise and fall times).
                Measurement m = mMeasurements[0];
                if (m.Each.Count == 0) mHistogram.Add(m.Current);
                else mHistogram.AddRange(m.Each);
            }
        }

        /// <summary>:CDISplay: the accumulated results start again.</summary>
        private void mClearDisplay()
        {
            foreach (Measurement m in mMeasurements) { m.Count = 0; m.Sum = m.SumSquares = 0; m.Current = double.NaN; }
            mHistogram.Clear();
            mMaskWaveforms = 0;
        }

        private string mHistogramResult(string kind)
        {
            if (kind == "HITS") return mHistogram.Count.ToString(CultureInfo.InvariantCulture);
            if (mHistogram.Count == 0) return NO_RESULT;
            double sum = 0, squares = 0, max = double.MinValue, min = double.MaxValue;
            foreach (double v in mHistogram) { sum += v; squares += v * v; max = Math.Max(max, v); min = Math.Min(min, v); }
            double mean = sum / mHistogram.Count;
            switch (kind)
            {
                case "MAX": return mNumber(max);
                case "MIN": return mNumber(min);
                case "MEAN": return mNumber(mean);
                case "STDD": return mNumber(Math.Sqrt(Math.Max(0, squares / mHistogram.Count - mean * mean)));
                case "MODE":
                    int[] bins = new int[64];
                    foreach (double v in mHistogram) bins[max == min ? 0 : Math.Min(63, (int)((v - min) / (max - min) * 64))]++;
                    int best = 0;
                    for (int i = 1; i < 64; i++) if (bins[i] > bins[best]) best = i;
                    return mNumber(max == min ? min : min + (best + 0.5) / 64 * (max - min));
            }
            return NO_RESULT;
        }

        private static string mTag(string source)
        {
            string s = NodeForm(source);
            if (s.StartsWith("FUNCTION")) s = "FUNC" + s.Substring(8);
            if (s.StartsWith("CHAN")) return s.Substring(4);
            if (s.StartsWith("FUNC")) return "f" + s.Substring(4);
            if (s.StartsWith("WMEM")) return "m" + s.Substring(4);
            return "mt";
        }

        /// <summary>:MEASure:&lt;kind&gt; source[,source2]: puts the measurement on top of the statistics list.</summary>
        private void mAddMeasurement(string kind, string args)
        {
            string[] sources = args.Split(',');
            Measurement m = new Measurement();
            m.Kind = kind;
            m.Source = sources[0].Trim().Length == 0 ? "CHAN1" : sources[0].Trim();
            string second = sources.Length > 1 ? NodeForm(sources[1]) : "";
            m.Source2 = second.StartsWith("CHAN") || second.StartsWith("FUNC") || second.StartsWith("WMEM") ? sources[1].Trim() : null;
            m.Label = sLabels[kind] + "(" + mTag(m.Source) + (m.Source2 == null ? "" : "-" + mTag(m.Source2)) + ")";
            mMeasurements.RemoveAll(delegate(Measurement x) { return x.Label == m.Label; });
            mMeasurements.Insert(0, m);
            m.Add(mMeasure(kind, m.Source, m.Source2));
        }

        /// <summary>:MEASure:RESults?: label, current, min, max, mean, std dev, count per measurement, newest first.</summary>
        private string mResults()
        {
            List<string> fields = new List<string>();
            foreach (Measurement m in mMeasurements)
            {
                double mean = m.Count == 0 ? double.NaN : m.Sum / m.Count;
                double std = m.Count == 0 ? double.NaN : Math.Sqrt(Math.Max(0, m.SumSquares / m.Count - mean * mean));
                fields.Add(m.Label);
                fields.Add(mResult(m.Current));
                fields.Add(m.Count == 0 ? NO_RESULT : mNumber(m.Min));
                fields.Add(m.Count == 0 ? NO_RESULT : mNumber(m.Max));
                fields.Add(mResult(mean));
                fields.Add(mResult(std));
                fields.Add(m.Count.ToString(CultureInfo.InvariantCulture));
            }
            return string.Join(",", fields.ToArray());
        }

        #endregion

        #region Jitter

        /// <summary>
        /// :MEASure:RJDJ:ALL?: the time interval errors of the source's edges against a clock
        /// recovered over a sliding window; DCD from the rising/falling means, the deterministic
        /// part from the errors averaged over neighbouring edges, RJ from the rest, TJ at the BER.
        /// </summary>
        private string mRjDj()
        {
            // The analysis takes the whole acquisition, which may reach beyond the screen.
            string source = mStoreValue("MEAS:RJDJ:SOUR", "CHAN1");
            double left, dt;
            int n;
            mScreen(out left, out dt, out n);
            object points = Get(":ACQ:POIN");
            if (points is long && (long)points > n)
            {
                n = (int)Math.Min(MAX_SCREEN_SAMPLES, (long)points);
                dt = 1 / GetNumber(":ACQ:SRAT");
                left = mLeftEdge(n * dt);
            }
            double[] y = mSamples(source, left, dt, n);
            double top, bas;
            if (!mTopBase(y, out top, out bas)) return mJitterReply(double.NaN, 0, 0, 0, 0);
            List<bool> rising = new List<bool>();
            List<double> edges = mCrossings(y, left, dt, (top + bas) / 2, 0, (top - bas) * 0.05, rising);
            int count = edges.Count;
            if (count < 40) return mJitterReply(double.NaN, 0, 0, 0, 0);
            double ui = 1 / mSignal.BitRate;
            double[] x = new double[count];
            long k = 0;
            for (int i = 0; i < count; i++)
            {
                if (i > 0) k += (long)Math.Round((edges[i] - edges[i - 1]) / ui);
                x[i] = edges[i] - k * ui;
            }
            double[] tie = mDetrend(x, 200);
            // The recovered clock has settled once a whole window of edges lies either side.
            int first = count > 480 ? 200 : 0, last = count - first;
            double sumR = 0, sumF = 0;
            int nR = 0, nF = 0;
            for (int i = first; i < last; i++) { if (rising[i]) { sumR += tie[i]; nR++; } else { sumF += tie[i]; nF++; } }
            double dcd = nR > 0 && nF > 0 ? Math.Abs(sumR / nR - sumF / nF) : 0;
            for (int i = 0; i < count; i++) tie[i] -= rising[i] ? sumR / Math.Max(1, nR) : sumF / Math.Max(1, nF);
            double[] random = mDetrend(tie, 8);
            double squares = 0, pjMax = double.MinValue, pjMin = double.MaxValue;
            for (int i = first; i < last; i++)
            {
                squares += random[i] * random[i];
                double d = tie[i] - random[i];
                pjMax = Math.Max(pjMax, d);
                pjMin = Math.Min(pjMin, d);
            }
            double rj = Math.Sqrt(squares / (last - first));
            double pj = pjMax - pjMin;
            return mJitterReply(rj, pj, dcd, pj + dcd, ui);
        }

        /// <summary>Each value less the mean of the values within half edges either side.</summary>
        private static double[] mDetrend(double[] x, int half)
        {
            int n = x.Length;
            double[] prefix = new double[n + 1];
            for (int i = 0; i < n; i++) prefix[i + 1] = prefix[i] + x[i];
            double[] r = new double[n];
            for (int i = 0; i < n; i++)
            {
                int a = Math.Max(0, i - half), b = Math.Min(n, i + half + 1);
                r[i] = x[i] - (prefix[b] - prefix[a]) / (b - a);
            }
            return r;
        }

        private string mJitterReply(double rj, double pj, double dcd, double dj, double ui)
        {
            double ber;
            if (!TryParseNumber(mStoreValue("MEAS:RJDJ:BER", "1E-12").Replace("E", "1E"), out ber) || ber <= 0 || ber >= 0.5)
            {
                TryParseNumber(mStoreValue("MEAS:RJDJ:BER", "1E-12"), out ber);
            }
            if (ber <= 0 || ber >= 0.5) ber = 1e-12;
            double tj = dj + 2 * mQ(ber) * rj;
            bool units = mStoreValue("MEAS:RJDJ:UNIT", "SEC").StartsWith("UNIT") && ui > 0;
            Func<double, string> f = delegate(double v) { return double.IsNaN(rj) ? NO_RESULT : mNumber(units ? v / ui : v); };
            string berText = "1E" + Math.Round(Math.Log10(ber)).ToString(CultureInfo.InvariantCulture);
            // DDJ(p-p) repeats the DCD figure, and PJ(d-d) and PJ(p-p) repeat one peak-to-peak
            // value, whereas a real scope's separation reports its own estimate for each
            // component.
            string[] parts =
            {
                "TJ(" + berText + ")", f(tj), "1", "RJ(rms)", f(rj), "1", "DJ(d-d)", f(dj), "1",
                "PJ(rms)", f(pj / (2 * Math.Sqrt(2))), "1", "PJ(d-d)", f(pj), "1", "PJ(p-p)", f(pj), "1",
                "DCD", f(dcd), "1", "DDJ(p-p)", f(dcd), "1"
            };
            return string.Join(",", parts);
        }

        /// <summary>Q of a bit error ratio: 0.5·erfc(Q/√2) = ber, by bisection.</summary>
        private static double mQ(double ber)
        {
            double lo = 0, hi = 20;
            for (int i = 0; i < 80; i++)
            {
                double q = (lo + hi) / 2;
                if (0.5 * mErfc(q / Math.Sqrt(2)) > ber) lo = q; else hi = q;
            }
            return (lo + hi) / 2;
        }

        private static double mErfc(double x)
        {
            // Numerical Recipes' erfc approximation (fractional error below 1.2e-7).
            double z = Math.Abs(x), t = 1 / (1 + 0.5 * z);
            double r = t * Math.Exp(-z * z - 1.26551223 + t * (1.00002368 + t * (0.37409196 + t * (0.09678418 + t * (-0.18628806
                + t * (0.27886807 + t * (-1.13520398 + t * (1.48851587 + t * (-0.82215223 + t * 0.17087277)))))))));
            return x >= 0 ? r : 2 - r;
        }

        #endregion

        #region Settings kept as sent

        private string mStoreValue(string key, string defaultValue)
        {
            string v;
            return mStore.TryGetValue(key, out v) ? v : defaultValue;
        }

        private double mStoreNumber(string key, double defaultValue)
        {
            double v;
            return TryParseNumber(mStoreValue(key, ""), out v) ? v : defaultValue;
        }

        /// <summary>
        /// Settings of the analysis subsystems that the scope keeps as sent and reads back; a
        /// setting with a selector (":MEASure:DEFine THResholds,...") is kept per selector.
        /// </summary>
        private bool mStoreSetting(string header, bool query, string args, out byte[] reply)
        {
            reply = null;
            string root = header.Split(':')[0];
            if (Array.IndexOf(new string[] { "FUNC", "MEAS", "HIST", "MARK", "MTES", "DISP", "WMEM", "ISC", "DISK" }, root.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9')) < 0
                && header != "ACQ:AVER" && header != "ACQ:AVER:COUN")
                return false;
            string key = header;
            string value = args.Trim();
            if (header == "MEAS:DEF" && value.Length > 0)
            {
                int comma = value.IndexOf(',');
                key += " " + NodeForm(comma < 0 ? value : value.Substring(0, comma));
                value = comma < 0 ? "" : value.Substring(comma + 1);
            }
            if (query)
            {
                string v;
                if (!mStore.TryGetValue(key, out v)) return false;
                reply = Text(v);
                return true;
            }
            if (value.Length > 0 && Array.TrueForAll(value.ToCharArray(), char.IsLetter)) value = NodeForm(value);
            mStore[key] = value;
            if (root == "HIST")
            {
                // A stopped scope's histogram starts again from the waveform on screen.
                mHistogram.Clear();
                mTakeInHistogram();
            }
            return true;
        }

        #endregion
    }
}

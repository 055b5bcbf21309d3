// Stand-in for a real-time oscilloscope behind the SICL I/O library (see Sicl.cs): keeps its
// timebase, channel, acquisition, trigger and waveform settings, and answers :WAVeform:DATA?
// and the preamble/scaling queries by sampling its SimulatedSignal with those settings; its
// screen image (:DISPlay:DATA?) is drawn from the same samples. The signal is described in the
// file that the setting SimulatedSignalFile names (read again when the file changes);
// SimulatedScopeAnalysis.cs holds the measurements.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;

namespace AgtAppUtilClass.Simulation
{
    /// <summary>A simulated 4-channel oscilloscope.</summary>
    public partial class SimulatedScope : SimulatedInstrument
    {
        public const double MAX_SAMPLE_RATE = 40e9;
        public const long MAX_POINTS = 2000000;
        private const double DIVISIONS_Y = 8, DIVISIONS_X = 10;
        private const int WORD_SCREEN_CODES = 30720, BYTE_SCREEN_CODES = 120;

        private SimulatedSignal mSignal = new SimulatedSignal();
        private string mSignalFile;
        private DateTime mSignalFileTime;
        private bool mRunning = true;
        private bool mTriggered;

        public SimulatedScope(string serial)
            : base("SIMULATED", "DSOSIM90804A", serial, "01.00.0000")
        {
            Define(":SYSTem:HEADer", SettingKind.Bool, false);
            Define(":TIMebase:SCALe", SettingKind.Number, 10e-9);
            DefineRange(":TIM:SCAL", 1e-12, 20);
            Define(":TIMebase:POSition", SettingKind.Number, 0.0);
            Define(":TIMebase:REFerence", SettingKind.Keyword, "CENT", "LEFT", "CENTer", "RIGHt");
            for (int n = 1; n <= 4; n++)
            {
                string ch = ":CHANnel" + n;
                Define(ch + ":DISPlay", SettingKind.Bool, n == 1);
                Define(ch + ":SCALe", SettingKind.Number, 0.1);
                DefineRange(ch + ":SCAL", 1e-3, 5);
                Define(ch + ":OFFSet", SettingKind.Number, 0.0);
                Define(ch + ":PROBe:STYPe", SettingKind.Keyword, "SING", "SINGle", "DIFFerential");
                Define(":TRIGger:LEVel CHAN" + n, SettingKind.Number, 0.0);
            }
            Define(":ACQuire:SRATe", SettingKind.Number, MAX_SAMPLE_RATE);
            DefineRange(":ACQ:SRAT", 1e3, MAX_SAMPLE_RATE);
            Define(":ACQuire:POINts", SettingKind.Integer, "AUTO", "AUTO");
            DefineRange(":ACQ:POIN", 16, MAX_POINTS);
            Define(":ACQuire:INTerpolate", SettingKind.Bool, true);
            Define(":ACQuire:MODE", SettingKind.Keyword, "RTIM", "RTIMe", "ETIMe", "PDETect", "HRESolution", "SEGMented");
            Define(":TRIGger:MODE", SettingKind.Keyword, "EDGE", "EDGE", "GLITch", "PATTern", "STATe", "TIMeout", "TRANsition");
            Define(":TRIGger:EDGE:SOURce", SettingKind.Keyword, "CHAN1", "CHAN1", "CHAN2", "CHAN3", "CHAN4", "AUX", "LINE");
            Define(":TRIGger:EDGE:SLOPe", SettingKind.Keyword, "POS", "POSitive", "NEGative", "EITHer");
            Define(":TRIGger:SWEep", SettingKind.Keyword, "TRIG", "AUTO", "TRIGgered", "SINGle");
            Define(":WAVeform:SOURce", SettingKind.Keyword, "CHAN1", "CHAN1", "CHAN2", "CHAN3", "CHAN4", "FUNC1", "FUNC2", "FUNC3", "FUNC4", "WMEM4", "MTRend");
            Define(":WAVeform:FORMat", SettingKind.Keyword, "ASC", "ASCii", "BYTE", "WORD");
            Define(":WAVeform:BYTeorder", SettingKind.Keyword, "MSBF", "MSBFirst", "LSBFirst");
            Define(":WAVeform:VIEW", SettingKind.Keyword, "MAIN", "MAIN", "ALL", "WINDow");
        }

        /// <summary>The signals at the inputs.</summary>
        public SimulatedSignal Signal { get { return mSignal; } set { mSignal = value; mSignalFile = null; } }

        /// <summary>
        /// Reads the signal description again when the setting SimulatedSignalFile (or the
        /// environment variable of that name) names a new or changed file; links the pulse generator.
        /// </summary>
        private void mRefreshSignal()
        {
            string file = TestStepLib.Settings.GetInstance().GetSetting("SimulatedSignalFile");
            if (file.Length == 0) file = Environment.GetEnvironmentVariable("SimulatedSignalFile") ?? "";
            if (file.Length > 0 && File.Exists(file) && (file != mSignalFile || File.GetLastWriteTimeUtc(file) != mSignalFileTime))
            {
                int seed = mSignal.Seed;
                mSignal = SimulatedSignal.Load(file);
                mSignal.Seed = seed;
                mSignalFile = file;
                mSignalFileTime = File.GetLastWriteTimeUtc(file);
                mDefinitions++;
            }
            else if (file.Length == 0 && mSignalFile != null)
            {
                mSignal = new SimulatedSignal();
                mSignalFile = null;
                mDefinitions++;
            }
            mSignal.Generator = SimulatedBench.Open(mSignal.GeneratorAddress) as SimulatedPulseGenerator;
        }

        /// <summary>The scope runs the application frame.</summary>
        public override int FrameVersion { get { return 1; } }

        /// <summary>The scope is acquiring continuously (:RUN) rather than stopped.</summary>
        public bool Running { get { return mRunning; } }

        protected override void Reset()
        {
            base.Reset();
            mRunning = true;
            mStore.Clear();
            mFunctions.Clear();
            mMeasurements.Clear();
            mHistogram.Clear();
            mMaskWaveforms = 0;
            mDefinitions++;
        }

        protected override byte[] Execute(string header, bool query, string args)
        {
            mRefreshSignal();
            mAcquireWhileRunning();
            switch (header)
            {
                case "RUN":
                case "SING":
                case "DIG":
                    mRunning = header == "RUN";
                    mAcquire();
                    return null;
                case "STOP":
                    // The last acquisition of a running scope was made with the settings of now.
                    if (mRunning) mAcquire();
                    mRunning = false;
                    return null;
                case "CDIS": mClearDisplay(); return null;
                case "AUT":
                case "AUT:VERT": mAutoscale(args); return null;
                case "SYST:PRES": Reset(); return null;
                case "TER":
                    if (!query) return Undefined();
                    bool ter = mTriggered;
                    mTriggered = false;
                    return Text(ter ? "+1" : "+0");
                case "MEAS:CLE":
                case "MEAS:SCR": mMeasurements.Clear(); return null;
                case "MEAS:TVOL": return query ? Text(mTvolt(args)) : Undefined();
                case "MEAS:RES": return query ? Text(mResults()) : Undefined();
                case "MEAS:RJDJ:ALL": return query ? Text(mRjDj()) : Undefined();
                case "MEAS:HIST:MAX":
                case "MEAS:HIST:MIN":
                case "MEAS:HIST:MEAN":
                case "MEAS:HIST:STDD":
                case "MEAS:HIST:HITS":
                case "MEAS:HIST:MODE": return query ? Text(mHistogramResult(header.Substring(10))) : Undefined();
                case "HIST:MODE": if (query) return Text(mStoreValue(header, "OFF")); break;
                case "MTES:COUN:WAV": return query ? Text(mMaskWaveforms.ToString(CultureInfo.InvariantCulture)) : Undefined();
                case "MTES:STAR": mMaskWaveforms = 0; break;
                case "MARK:XDEL": return query ? Text(mNumber(mStoreNumber("MARK:X2P", 0) - mStoreNumber("MARK:X1P", 0))) : Undefined();
                // :ATER? always answers 0 in this stub, unlike the real instrument, which reports
                // whether it has been armed since the register was last read.
                case "ATER": return query ? Text("0") : Undefined();
                case "ACQ:SRAT":
                    if (query || !(args.Trim().ToUpperInvariant() == "AUTO" || args.Trim().ToUpperInvariant() == "MAX")) break;
                    Set(":ACQ:SRAT", MAX_SAMPLE_RATE);
                    return null;
                case "ACQ:POIN":
                    if (!query) break;
                    return Text(mRecord().Points.ToString(CultureInfo.InvariantCulture));
                case "TIM:RANG":
                    if (query) return Text(mNumber(GetNumber(":TIM:SCAL") * DIVISIONS_X));
                    return mSetDerived(":TIM:SCAL", args, DIVISIONS_X);
                case "SYST:SET":
                    // The set-up block is plain text, one line of header, tab and value per
                    // setting, not the real instrument's binary set-up; only blocks in this form
                    // restore anything, and lines whose header is unknown are skipped without an
                    // error.
                    return query ? Block(Encoding.ASCII.GetBytes(mSetupText())) : mRestoreSetup(args);
                case "WAV:POIN": return query ? Text(mRecord().Points.ToString(CultureInfo.InvariantCulture)) : Undefined();
                case "WAV:XINC": return query ? Text(mNumber(mRecord().XIncrement)) : Undefined();
                case "WAV:XOR": return query ? Text(mNumber(mRecord().XOrigin)) : Undefined();
                case "WAV:XREF": return query ? Text("0") : Undefined();
                case "WAV:YINC": return query ? Text(mNumber(mRecord().YIncrement)) : Undefined();
                case "WAV:YOR": return query ? Text(mNumber(mRecord().YOrigin)) : Undefined();
                case "WAV:YREF": return query ? Text("0") : Undefined();
                case "WAV:PRE": return query ? Text(mPreamble(mRecord())) : Undefined();
                case "WAV:DATA": return query ? mData(mRecord()) : Undefined();
                case "DISP:DATA": return query ? Block(mScreenImage()) : Undefined();
            }
            if (header.StartsWith("CHAN") && header.EndsWith(":RANG"))
            {
                string scale = header.Substring(0, header.Length - 4) + "SCAL";
                if (query) return Text(mNumber(GetNumber(scale) * DIVISIONS_Y));
                return mSetDerived(scale, args, DIVISIONS_Y);
            }
            if (header.StartsWith("MEAS:") && sLabels.ContainsKey(header.Substring(5)))
            {
                string kind = header.Substring(5);
                if (!query)
                {
                    mAddMeasurement(kind, args);
                    return null;
                }
                string[] sources = args.Split(',');
                string second = sources.Length > 1 && kind == "DELT" ? sources[1] : null;
                return Text(mResult(mMeasure(kind, sources[0].Trim().Length == 0 ? "CHAN1" : sources[0], second)));
            }
            string[] parts = header.Split(':');
            if (!query && parts.Length == 2 && parts[0].StartsWith("FUNC") && parts[0].Length == 5
                && Array.IndexOf(new string[] { "SUBT", "ADD", "MULT", "DIV", "COMM", "LOWP", "FFTM", "MATL", "SQU" }, parts[1]) >= 0)
            {
                mFunctions[parts[0][4] - '0'] = new string[] { parts[1], args };
                mDefinitions++;
            }
            byte[] stored;
            if (!mSettings.ContainsKey(header) && header != "TRIG:LEV" && mStoreSetting(header, query, args, out stored))
            {
                return stored;
            }
            return base.Execute(header, query, args);
        }

        private byte[] mSetDerived(string header, string args, double divisions)
        {
            double value;
            if (!TryParseNumber(args, out value))
            {
                PushError(ERR_DATA_TYPE);
                return null;
            }
            SetFromText(mSettings[Canonical(header)], (value / divisions).ToString("R", CultureInfo.InvariantCulture));
            return null;
        }

        private static string mNumber(double v)
        {
            return v.ToString("R", CultureInfo.InvariantCulture);
        }

        #region Set-up

        private string mSetupText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<string, Setting> pair in mSettings)
            {
                sb.Append(pair.Key).Append('\t').Append(FormatValue(pair.Value)).Append('\n');
            }
            return sb.ToString();
        }

        private byte[] mRestoreSetup(string args)
        {
            string a = args.Trim();
            int digits;
            int length;
            if (a.Length < 2 || a[0] != '#' || !int.TryParse(a.Substring(1, 1), out digits) || digits == 0
                || a.Length < 2 + digits || !int.TryParse(a.Substring(2, digits), out length))
            {
                PushError(ERR_DATA_TYPE);
                return null;
            }
            // The message terminator may have taken the block's last newline.
            foreach (string line in a.Substring(2 + digits, Math.Min(length, a.Length - 2 - digits)).Split('\n'))
            {
                int tab = line.IndexOf('\t');
                Setting s;
                if (tab > 0 && mSettings.TryGetValue(line.Substring(0, tab), out s))
                {
                    SetFromText(s, line.Substring(tab + 1));
                }
            }
            return null;
        }

        #endregion

        #region Waveform

        /// <summary>The waveform record of the current :WAVeform:SOURce under the current settings.</summary>
        private class Record
        {
            public string Source;
            public long Points;
            public double[] Samples;
            public double XIncrement, XOrigin, YIncrement, YOrigin;
            public int ScreenCodes;
        }

        private Record mRecord()
        {
            Record r = new Record();
            r.Source = (string)Get(":WAV:SOUR");
            double sampleRate = GetNumber(":ACQ:SRAT");
            double range = GetNumber(":TIM:SCAL") * DIVISIONS_X;
            r.XIncrement = 1.0 / sampleRate;
            object points = Get(":ACQ:POIN");
            r.Points = points is long ? (long)points : Math.Max(16, Math.Min(MAX_POINTS, (long)Math.Round(range * sampleRate)));
            r.XOrigin = mLeftEdge(r.Points * r.XIncrement);
            string format = (string)Get(":WAV:FORM");
            r.ScreenCodes = format == "BYTE" ? BYTE_SCREEN_CODES : WORD_SCREEN_CODES;
            r.Samples = mSamples(r.Source, r.XOrigin, r.XIncrement, (int)r.Points);
            string[] function;
            string source = NodeForm(r.Source);
            int number = source[source.Length - 1] - '0';
            if (source.StartsWith("FUNC") && mFunctions.TryGetValue(number, out function) && function[0] == "FFTM")
            {
                // A spectrum's points run over frequency.
                double frequencies;
                mSpectrumAxis(number, out r.XOrigin, out frequencies);
                r.XIncrement = frequencies / Math.Max(1, r.Points - 1);
            }
            if (r.Source.StartsWith("CHAN"))
            {
                r.YIncrement = GetNumber(":" + r.Source + ":SCAL") * DIVISIONS_Y / (2 * r.ScreenCodes);
                r.YOrigin = GetNumber(":" + r.Source + ":OFFS");
            }
            else
            {
                // A function's vertical scale follows its data (as in its automatic vertical mode).
                double max = r.Samples.Length == 0 ? 1 : mMax(r.Samples), min = r.Samples.Length == 0 ? -1 : mMin(r.Samples);
                r.YIncrement = Math.Max(1e-12, (max - min) * 1.25) / (2 * r.ScreenCodes);
                r.YOrigin = (max + min) / 2;
            }
            if (format == "ASC") r.YIncrement = 0;
            return r;
        }

        private string mPreamble(Record r)
        {
            string format = (string)Get(":WAV:FORM");
            int formatCode = format == "ASC" ? 0 : format == "BYTE" ? 1 : 2;
            // The preamble has only ten fields, with type and count fixed at 1 and both references
            // at 0; the real instrument's preamble goes on past the y reference with further
            // fields such as coupling, display ranges, date, time and units, so a reader that
            // expects those finds them missing here.
            string[] fields =
            {
                formatCode.ToString(), "1", r.Points.ToString(CultureInfo.InvariantCulture), "1",
                mNumber(r.XIncrement), mNumber(r.XOrigin), "0", mNumber(r.YIncrement), mNumber(r.YOrigin), "0"
            };
            return string.Join(",", fields);
        }

        /// <summary>The samples of the record in the current format: a definite-length block, or ASCII values.</summary>
        private byte[] mData(Record r)
        {
            string format = (string)Get(":WAV:FORM");
            if (format == "ASC")
            {
                StringBuilder sb = new StringBuilder();
                for (long i = 0; i < r.Points; i++)
                {
                    if (i > 0) sb.Append(',');
                    sb.Append(mNumber(r.Samples[i]));
                }
                return Text(sb.ToString());
            }
            bool word = format == "WORD";
            bool lsbFirst = (string)Get(":WAV:BYT") == "LSBF";
            byte[] data = new byte[r.Points * (word ? 2 : 1)];
            for (long i = 0; i < r.Points; i++)
            {
                double v = r.Samples[i];
                long code = (long)Math.Round((v - r.YOrigin) / r.YIncrement);
                code = Math.Max(-r.ScreenCodes, Math.Min(r.ScreenCodes, code));
                if (!word)
                {
                    data[i] = (byte)(sbyte)code;
                    continue;
                }
                byte lo = (byte)(code & 0xFF), hi = (byte)((code >> 8) & 0xFF);
                data[2 * i] = lsbFirst ? lo : hi;
                data[2 * i + 1] = lsbFirst ? hi : lo;
            }
            return Block(data);
        }

        /// <summary>The screen as a PNG: the graticule and the traces of the displayed channels.</summary>
        private byte[] mScreenImage()
        {
            // The screen image always has a fixed 640 by 480 size and holds only the graticule and
            // the channel traces, without the annotations, menus and measurement readouts a real
            // screen capture shows.
            const int W = 640, H = 480;
            Color[] colors = { Color.Yellow, Color.LimeGreen, Color.DodgerBlue, Color.HotPink };
            double range = GetNumber(":TIM:SCAL") * DIVISIONS_X;
            double start = mLeftEdge(range);
            using (Bitmap bmp = new Bitmap(W, H))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Black);
                using (Pen grid = new Pen(Color.DimGray))
                {
                    for (int i = 0; i <= DIVISIONS_X; i++) g.DrawLine(grid, i * (W - 1) / (int)DIVISIONS_X, 0, i * (W - 1) / (int)DIVISIONS_X, H);
                    for (int i = 0; i <= DIVISIONS_Y; i++) g.DrawLine(grid, 0, i * (H - 1) / (int)DIVISIONS_Y, W, i * (H - 1) / (int)DIVISIONS_Y);
                }
                mSignal.Sync();
                for (int n = 1; n <= 4; n++)
                {
                    if (!(bool)Get(":CHAN" + n + ":DISP")) continue;
                    double scale = GetNumber(":CHAN" + n + ":SCAL"), offset = GetNumber(":CHAN" + n + ":OFFS");
                    PointF[] points = new PointF[W];
                    for (int x = 0; x < W; x++)
                    {
                        double v = mSignal.Voltage(n, mTriggerTime + start + x * range / W);
                        points[x] = new PointF(x, (float)Math.Max(-1, Math.Min(H, H / 2 - (v - offset) / scale * H / DIVISIONS_Y)));
                    }
                    using (Pen pen = new Pen(colors[n - 1])) g.DrawLines(pen, points);
                }
                using (MemoryStream ms = new MemoryStream())
                {
                    bmp.Save(ms, ImageFormat.Png);
                    return ms.ToArray();
                }
            }
        }

        #endregion

        #region Autoscale and trigger

        /// <summary>A channel over a trigger period (at least the screen and 100 UI), four samples a UI.</summary>
        private double[] mSpanSamples(string channel)
        {
            double left, dt;
            int n;
            mScreen(out left, out dt, out n);
            double span = Math.Max(Math.Max(n * dt, mSignal.TriggerPeriodNow), 100 / mSignal.BitRate);
            int count = (int)Math.Min(MAX_SCREEN_SAMPLES, span * 4 * mSignal.BitRate);
            return mSamples(channel, 0, span / count, count);
        }

        /// <summary>:AUToscale[:VERTical ch]: each channel with a signal gets a scale and offset that fit it.</summary>
        private void mAutoscale(string args)
        {
            for (int n = 1; n <= 4; n++)
            {
                string ch = "CHAN" + n;
                if (args.Trim().Length > 0 && NodeForm(args) != ch) continue;
                double[] y = mSpanSamples(ch);
                double max = mMax(y), min = mMin(y);
                if (max - min < 1e-3) continue;
                Set(":" + ch + ":DISP", true);
                SetFromText(mSettings[ch + ":SCAL"], mNumber((max - min) / 6));
                Set(":" + ch + ":OFFS", (max + min) / 2);
            }
        }

        /// <summary>
        /// The signal's time of the trigger event: the first crossing of the trigger level on the
        /// trigger slope by the source channel (searched over 400000 steps of 1/8 UI); NaN when none.
        /// </summary>
        private double mFindTrigger()
        {
            string source = (string)Get(":TRIG:EDGE:SOUR");
            if (!source.StartsWith("CHAN")) return double.NaN;
            int ch = source[4] - '0';
            double level = GetNumber(":TRIG:LEV " + source);
            mSignal.Sync();
            string slope = (string)Get(":TRIG:EDGE:SLOP");
            double step = 1 / (8 * mSignal.BitRate), previous = mSignal.Voltage(ch, -step);
            for (int i = 0; i < 400000; i++)
            {
                double t = i * step, v = mSignal.Voltage(ch, t);
                bool up = previous < level && v >= level, down = previous > level && v <= level;
                previous = v;
                if (!((up && slope != "NEG") || (down && slope != "POS"))) continue;
                double a = t - step, b = t;
                for (int k = 0; k < 40; k++)
                {
                    double m = (a + b) / 2, vm = mSignal.Voltage(ch, m);
                    if ((vm >= level) == up) b = m; else a = m;
                }
                return b;
            }
            return double.NaN;
        }

        #endregion
    }
}

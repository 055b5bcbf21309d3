// Stand-in for a real-time oscilloscope behind the SICL I/O library (see Sicl.cs): keeps its
// timebase, channel, acquisition, trigger and waveform settings, and answers :WAVeform:DATA?
// and the preamble/scaling queries by sampling its SimulatedSignal with those settings; its
// screen image (:DISPlay:DATA?) is drawn from the same samples.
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
    public class SimulatedScope : SimulatedInstrument
    {
        public const double MAX_SAMPLE_RATE = 40e9;
        public const long MAX_POINTS = 2000000;
        private const double DIVISIONS_Y = 8, DIVISIONS_X = 10;
        private const int WORD_SCREEN_CODES = 30720, BYTE_SCREEN_CODES = 120;

        private readonly SimulatedSignal mSignal = new SimulatedSignal();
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
            Define(":WAVeform:SOURce", SettingKind.Keyword, "CHAN1", "CHAN1", "CHAN2", "CHAN3", "CHAN4");
            Define(":WAVeform:FORMat", SettingKind.Keyword, "ASC", "ASCii", "BYTE", "WORD");
            Define(":WAVeform:BYTeorder", SettingKind.Keyword, "MSBF", "MSBFirst", "LSBFirst");
            Define(":WAVeform:VIEW", SettingKind.Keyword, "MAIN", "MAIN", "ALL", "WINDow");
        }

        /// <summary>The signals at the inputs.</summary>
        public SimulatedSignal Signal { get { return mSignal; } }

        /// <summary>The scope runs the application frame.</summary>
        public override int FrameVersion { get { return 1; } }

        /// <summary>The scope is acquiring continuously (:RUN) rather than stopped.</summary>
        public bool Running { get { return mRunning; } }

        protected override void Reset()
        {
            base.Reset();
            mRunning = true;
        }

        protected override byte[] Execute(string header, bool query, string args)
        {
            switch (header)
            {
                case "RUN": mRunning = true; mTriggered = true; return null;
                case "STOP": mRunning = false; return null;
                case "SING":
                case "DIG": mRunning = false; mTriggered = true; return null;
                case "CDIS":
                case "AUT": return null;
                case "SYST:PRES": Reset(); return null;
                case "TER":
                    if (!query) return Undefined();
                    bool ter = mTriggered;
                    mTriggered = false;
                    return Text(ter ? "1" : "0");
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
            public int Channel;
            public long Points;
            public double XIncrement, XOrigin, YIncrement, YOrigin;
            public int ScreenCodes;
        }

        private Record mRecord()
        {
            Record r = new Record();
            r.Channel = ((string)Get(":WAV:SOUR"))[4] - '0';
            double sampleRate = GetNumber(":ACQ:SRAT");
            double range = GetNumber(":TIM:SCAL") * DIVISIONS_X;
            r.XIncrement = 1.0 / sampleRate;
            object points = Get(":ACQ:POIN");
            r.Points = points is long ? (long)points : Math.Max(16, Math.Min(MAX_POINTS, (long)Math.Round(range * sampleRate)));
            string reference = (string)Get(":TIM:REF");
            double position = GetNumber(":TIM:POS");
            double span = r.Points * r.XIncrement;
            r.XOrigin = reference == "LEFT" ? position : reference == "RIGH" ? position - span : position - span / 2;
            string ch = ":CHAN" + r.Channel;
            string format = (string)Get(":WAV:FORM");
            r.ScreenCodes = format == "BYTE" ? BYTE_SCREEN_CODES : WORD_SCREEN_CODES;
            r.YIncrement = format == "ASC" ? 0 : GetNumber(ch + ":SCAL") * DIVISIONS_Y / (2 * r.ScreenCodes);
            r.YOrigin = GetNumber(ch + ":OFFS");
            return r;
        }

        private string mPreamble(Record r)
        {
            string format = (string)Get(":WAV:FORM");
            int formatCode = format == "ASC" ? 0 : format == "BYTE" ? 1 : 2;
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
                    sb.Append(mNumber(mSignal.Voltage(r.Channel, r.XOrigin + i * r.XIncrement)));
                }
                return Text(sb.ToString());
            }
            bool word = format == "WORD";
            bool lsbFirst = (string)Get(":WAV:BYT") == "LSBF";
            byte[] data = new byte[r.Points * (word ? 2 : 1)];
            for (long i = 0; i < r.Points; i++)
            {
                double v = mSignal.Voltage(r.Channel, r.XOrigin + i * r.XIncrement);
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
            const int W = 640, H = 480;
            Color[] colors = { Color.Yellow, Color.LimeGreen, Color.DodgerBlue, Color.HotPink };
            double range = GetNumber(":TIM:SCAL") * DIVISIONS_X;
            string reference = (string)Get(":TIM:REF");
            double position = GetNumber(":TIM:POS");
            double start = reference == "LEFT" ? position : reference == "RIGH" ? position - range : position - range / 2;
            using (Bitmap bmp = new Bitmap(W, H))
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.Black);
                using (Pen grid = new Pen(Color.DimGray))
                {
                    for (int i = 0; i <= DIVISIONS_X; i++) g.DrawLine(grid, i * (W - 1) / (int)DIVISIONS_X, 0, i * (W - 1) / (int)DIVISIONS_X, H);
                    for (int i = 0; i <= DIVISIONS_Y; i++) g.DrawLine(grid, 0, i * (H - 1) / (int)DIVISIONS_Y, W, i * (H - 1) / (int)DIVISIONS_Y);
                }
                for (int n = 1; n <= 4; n++)
                {
                    if (!(bool)Get(":CHAN" + n + ":DISP")) continue;
                    double scale = GetNumber(":CHAN" + n + ":SCAL"), offset = GetNumber(":CHAN" + n + ":OFFS");
                    PointF[] points = new PointF[W];
                    for (int x = 0; x < W; x++)
                    {
                        double v = mSignal.Voltage(n, start + x * range / W);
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
    }
}

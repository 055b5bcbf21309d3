// Stand-in for a real SCPI instrument behind the SICL I/O library (see Sicl.cs): the common
// IEEE 488.2 / SCPI behaviour of the simulated scope and pulse generator. Settings sent to an
// instrument are kept and read back; the error queue, *IDN?, *OPT?, *OPC? behave as an
// instrument's do. Nothing is a canned reply: every answer comes from the instrument's state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace AgtAppUtilClass.Simulation
{
    /// <summary>How a setting's value is parsed and read back.</summary>
    public enum SettingKind { Number, Integer, SignedInteger, Bool, Keyword, Text }

    /// <summary>A settable instrument parameter: its kind, allowed keywords and current value.</summary>
    public class Setting
    {
        public SettingKind Kind;
        public string[] Keywords;
        public double Min = double.MinValue, Max = double.MaxValue;
        public object Value;
        public object Default;
    }

    /// <summary>
    /// An instrument that parses SCPI program messages. Headers are compared in their short
    /// form (":TIMebase:POSition" = ":TIM:POS" = "timebase:position").
    /// </summary>
    public abstract class SimulatedInstrument
    {
        public const int ERR_UNDEFINED_HEADER = -113;
        public const int ERR_DATA_TYPE = -104;
        public const int ERR_MISSING_PARAMETER = -109;
        public const int ERR_ILLEGAL_VALUE = -224;
        public const int ERR_DATA_OUT_OF_RANGE = -222;
        public const int ERR_QUERY_UNTERMINATED = -420;
        private const int ERROR_QUEUE_SIZE = 30;

        private static readonly Dictionary<int, string> sErrorTexts = new Dictionary<int, string>
        {
            { ERR_UNDEFINED_HEADER, "Undefined header" }, { ERR_DATA_TYPE, "Data type error" },
            { ERR_MISSING_PARAMETER, "Missing parameter" }, { ERR_ILLEGAL_VALUE, "Illegal parameter value" },
            { ERR_DATA_OUT_OF_RANGE, "Data out of range" }, { ERR_QUERY_UNTERMINATED, "Query UNTERMINATED" },
            { -350, "Queue overflow" }
        };
        private static readonly Regex reNode = new Regex(@"^([A-Za-z_]+)(\d*)$");
        private static readonly Regex reNumber = new Regex(@"^\s*([+-]?(\d+\.?\d*|\.\d+)([eE][+-]?\d+)?)\s*([A-Za-z]*)\s*$");

        protected readonly Dictionary<string, Setting> mSettings = new Dictionary<string, Setting>();
        private readonly Queue<KeyValuePair<int, string>> mErrors = new Queue<KeyValuePair<int, string>>();
        private readonly string mIdentity;
        private readonly List<string> mOptions = new List<string>();

        protected SimulatedInstrument(string maker, string model, string serial, string firmware)
        {
            mIdentity = maker + "," + model + "," + serial + "," + firmware;
        }

        /// <summary>The installed options that *OPT? lists (none unless one is installed).</summary>
        public List<string> Options { get { return mOptions; } }

        /// <summary>The scope-frame version that Sicl reports for this instrument (0 = none).</summary>
        public virtual int FrameVersion { get { return 0; } }

        /// <summary>Number of errors in the queue.</summary>
        public int ErrorCount { get { return mErrors.Count; } }

        #region Settings table

        protected void Define(string header, SettingKind kind, object defaultValue, params string[] keywords)
        {
            Setting s = new Setting();
            s.Kind = kind;
            s.Default = defaultValue;
            s.Value = defaultValue;
            s.Keywords = keywords.Length > 0 ? Array.ConvertAll(keywords, NodeForm) : null;
            mSettings[Canonical(header)] = s;
        }

        protected void DefineRange(string header, double min, double max)
        {
            Setting s = mSettings[Canonical(header)];
            s.Min = min;
            s.Max = max;
        }

        /// <summary>The current value of a setting, by header in any form.</summary>
        public object Get(string header)
        {
            return mSettings[Canonical(header)].Value;
        }

        public double GetNumber(string header)
        {
            return Convert.ToDouble(Get(header), CultureInfo.InvariantCulture);
        }

        protected void Set(string header, object value)
        {
            mSettings[Canonical(header)].Value = value;
        }

        /// <summary>Every setting back to its default (*RST).</summary>
        protected virtual void Reset()
        {
            foreach (Setting s in mSettings.Values)
            {
                s.Value = s.Default;
            }
        }

        #endregion

        #region Error queue

        public void PushError(int code)
        {
            string text;
            sErrorTexts.TryGetValue(code, out text);
            PushError(code, text ?? "Error");
        }

        public void PushError(int code, string text)
        {
            if (mErrors.Count >= ERROR_QUEUE_SIZE - 1)
            {
                if (mErrors.Count == ERROR_QUEUE_SIZE - 1) mErrors.Enqueue(new KeyValuePair<int, string>(-350, "Queue overflow"));
                return;
            }
            mErrors.Enqueue(new KeyValuePair<int, string>(code, text));
        }

        #endregion

        #region Parsing

        /// <summary>The short form of a header node or keyword: its first four letters, three when the fourth is a vowel.</summary>
        public static string ShortForm(string word)
        {
            string w = word.ToUpperInvariant();
            if (w.Length <= 4) return w;
            return "AEIOU".IndexOf(w[3]) >= 0 ? w.Substring(0, 3) : w.Substring(0, 4);
        }

        /// <summary>The short form of a keyword or header node, keeping a numeric suffix: "CHANnel1" is "CHAN1".</summary>
        public static string NodeForm(string word)
        {
            Match m = reNode.Match(word.Trim());
            return m.Success ? ShortForm(m.Groups[1].Value) + m.Groups[2].Value : word.Trim().ToUpperInvariant();
        }

        /// <summary>The canonical form of a header: short-form nodes, numeric suffixes kept, no leading colon.</summary>
        public virtual string Canonical(string header)
        {
            string h = header.Trim().TrimStart(':').TrimEnd('?');
            if (h.StartsWith("*")) return h.ToUpperInvariant();
            int blank = h.IndexOf(' ');
            if (blank > 0) return Canonical(h.Substring(0, blank)) + " " + Canonical(h.Substring(blank + 1));
            string[] nodes = h.Split(':');
            for (int i = 0; i < nodes.Length; i++)
            {
                nodes[i] = NodeForm(nodes[i]);
            }
            return string.Join(":", nodes);
        }

        /// <summary>Parses an SCPI number with an optional multiplier and unit: "40G", "150mV", "1E-9", "20 ns".</summary>
        public static bool TryParseNumber(string text, out double value)
        {
            value = 0;
            Match m = reNumber.Match(text);
            if (!m.Success) return false;
            string suffix = m.Groups[4].Value.ToUpperInvariant();
            int power = 0;
            if (suffix == "MHZ" || suffix == "MOHM")
            {
                power = 6;
            }
            else if (!mIsUnit(suffix))
            {
                string[] multipliers = { "EX", "PE", "T", "G", "MA", "K", "M", "U", "N", "P", "F", "A" };
                int[] powers = { 18, 15, 12, 9, 6, 3, -3, -6, -9, -12, -15, -18 };
                int i = Array.FindIndex(multipliers, delegate(string x) { return suffix.StartsWith(x) && mIsUnit(suffix.Substring(x.Length)); });
                if (i < 0) return false;
                power = powers[i];
            }
            // The multiplier goes into the exponent, so "150ns" parses as exactly 150e-9.
            string mantissa = m.Groups[2].Value;
            if (m.Groups[3].Value.Length > 0) power += int.Parse(m.Groups[3].Value.Substring(1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
            string sign = m.Groups[1].Value.StartsWith("-") ? "-" : "";
            value = double.Parse(sign + mantissa + "E" + power, NumberStyles.Float, CultureInfo.InvariantCulture);
            return true;
        }

        private static bool mIsUnit(string s)
        {
            return s == "" || s == "V" || s == "S" || s == "HZ" || s == "A" || s == "DB" || s == "DBM" || s == "OHM" || s == "SA" || s == "W" || s == "PCT";
        }

        /// <summary>Splits on a separator outside quotes and block data.</summary>
        public static List<string> SplitOutside(string text, char separator)
        {
            List<string> parts = new List<string>();
            StringBuilder current = new StringBuilder();
            char quote = '\0';
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quote != '\0')
                {
                    if (c == quote) quote = '\0';
                }
                else if (c == '"' || c == '\'')
                {
                    quote = c;
                }
                else if (c == '#' && i + 1 < text.Length && char.IsDigit(text[i + 1]) && text[i + 1] != '0')
                {
                    int digits = text[i + 1] - '0';
                    int length;
                    if (i + 2 + digits <= text.Length && int.TryParse(text.Substring(i + 2, digits), out length))
                    {
                        int end = Math.Min(text.Length, i + 2 + digits + length);
                        current.Append(text, i, end - i);
                        i = end - 1;
                        continue;
                    }
                }
                else if (c == separator)
                {
                    parts.Add(current.ToString());
                    current.Length = 0;
                    continue;
                }
                current.Append(c);
            }
            parts.Add(current.ToString());
            return parts;
        }

        #endregion

        #region Execution

        /// <summary>
        /// Executes one program message (commands separated by ';'). Returns the reply (the
        /// responses of its queries joined by ';' and ended by a newline), or null.
        /// </summary>
        public byte[] Process(string message)
        {
            List<byte> reply = null;
            string path = "";
            foreach (string raw in SplitOutside(message.Trim('\r', '\n', ' ', '\t'), ';'))
            {
                string command = raw.Trim();
                if (command.Length == 0) continue;
                int blank = command.IndexOfAny(new char[] { ' ', '\t' });
                string header = blank < 0 ? command : command.Substring(0, blank);
                string args = blank < 0 ? "" : command.Substring(blank + 1).Trim();
                if (!header.StartsWith(":") && !header.StartsWith("*") && path.Length > 0)
                {
                    header = path + ":" + header;
                }
                bool query = header.EndsWith("?");
                string canonical = Canonical(header);
                if (!canonical.StartsWith("*"))
                {
                    int last = canonical.LastIndexOf(':');
                    path = last < 0 ? "" : ":" + canonical.Substring(0, last);
                }
                byte[] response = Execute(canonical, query, args);
                if (response != null)
                {
                    if (reply == null) reply = new List<byte>();
                    else reply.Add((byte)';');
                    reply.AddRange(response);
                }
            }
            if (reply == null) return null;
            reply.Add((byte)'\n');
            return reply.ToArray();
        }

        /// <summary>Executes one command; the reply of a query, else null. Unknown headers queue -113.</summary>
        protected virtual byte[] Execute(string header, bool query, string args)
        {
            switch (header)
            {
                case "*IDN": return query ? Text(mIdentity) : Undefined();
                case "*OPT": return query ? Text(mOptions.Count == 0 ? "0" : string.Join(",", mOptions.ToArray())) : Undefined();
                case "*OPC": return query ? Text("1") : null;
                case "*WAI": return null;
                case "*CLS": mErrors.Clear(); return null;
                case "*RST": Reset(); return null;
                case "*ESR": return query ? Text(mErrors.Count > 0 ? "32" : "0") : Undefined();
                case "*STB": return query ? Text(mErrors.Count > 0 ? "4" : "0") : Undefined();
                case "SYST:ERR":
                    if (!query) return Undefined();
                    if (mErrors.Count == 0) return Text(args.Length > 0 ? "0,\"No error\"" : "0");
                    KeyValuePair<int, string> e = mErrors.Dequeue();
                    return Text(args.Length > 0 ? e.Key + ",\"" + e.Value + "\"" : e.Key.ToString(CultureInfo.InvariantCulture));
            }
            Setting setting;
            if (!mSettings.TryGetValue(mSettingKey(header, query, ref args), out setting))
            {
                return Undefined();
            }
            if (query)
            {
                return Text(FormatValue(setting));
            }
            SetFromText(setting, args);
            return null;
        }

        /// <summary>The key of a setting that has one value per source, e.g. ":TRIG:LEV CHAN1,0.2".</summary>
        private string mSettingKey(string header, bool query, ref string args)
        {
            if (args.Length == 0) return header;
            string first = SplitOutside(args, ',')[0].Trim();
            string indexed = header + " " + Canonical(first);
            if (mSettings.ContainsKey(indexed))
            {
                args = args.Length > first.Length ? args.Substring(args.IndexOf(',') + 1).Trim() : "";
                return indexed;
            }
            return header;
        }

        /// <summary>Parses args into the setting, queueing an error when they don't fit it.</summary>
        protected void SetFromText(Setting setting, string args)
        {
            string a = args.Trim();
            if (a.Length == 0 && setting.Kind != SettingKind.Text)
            {
                PushError(ERR_MISSING_PARAMETER);
                return;
            }
            double number;
            switch (setting.Kind)
            {
                case SettingKind.Bool:
                    string b = a.ToUpperInvariant();
                    if (b == "ON" || b == "1") setting.Value = true;
                    else if (b == "OFF" || b == "0") setting.Value = false;
                    else PushError(ERR_ILLEGAL_VALUE);
                    return;
                case SettingKind.Keyword:
                    string k = NodeForm(a);
                    if (setting.Keywords != null && Array.IndexOf(setting.Keywords, k) < 0) PushError(ERR_ILLEGAL_VALUE);
                    else setting.Value = k;
                    return;
                case SettingKind.Text:
                    setting.Value = a.Trim('"', '\'');
                    return;
                default:
                    if (setting.Keywords != null && Array.IndexOf(setting.Keywords, NodeForm(a)) >= 0)
                    {
                        setting.Value = NodeForm(a);
                        return;
                    }
                    if (!TryParseNumber(a, out number))
                    {
                        PushError(ERR_DATA_TYPE);
                        return;
                    }
                    number = Math.Max(setting.Min, Math.Min(setting.Max, number));
                    setting.Value = setting.Kind == SettingKind.Number ? number : (object)(long)Math.Round(number);
                    return;
            }
        }

        /// <summary>The reply text of a setting's value.</summary>
        protected virtual string FormatValue(Setting setting)
        {
            object v = setting.Value;
            if (v is bool) return (bool)v ? "1" : "0";
            if (v is double) return ((double)v).ToString("R", CultureInfo.InvariantCulture);
            if (v is long) return (setting.Kind == SettingKind.SignedInteger && (long)v >= 0 ? "+" : "") + ((long)v).ToString(CultureInfo.InvariantCulture);
            if (setting.Kind == SettingKind.Text) return "\"" + v + "\"";
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        protected byte[] Undefined()
        {
            PushError(ERR_UNDEFINED_HEADER);
            return null;
        }

        protected static byte[] Text(string s)
        {
            return Encoding.ASCII.GetBytes(s);
        }

        /// <summary>An IEEE 488.2 definite-length block: #&lt;n&gt;&lt;length&gt;&lt;data&gt;.</summary>
        protected static byte[] Block(byte[] data)
        {
            string length = data.Length.ToString(CultureInfo.InvariantCulture);
            byte[] head = Text("#" + length.Length + length);
            byte[] block = new byte[head.Length + data.Length];
            head.CopyTo(block, 0);
            data.CopyTo(block, head.Length);
            return block;
        }

        /// <summary>Reads a read with nothing to read: the instrument notes an unterminated query.</summary>
        public void ReadWithoutQuery()
        {
            PushError(ERR_QUERY_UNTERMINATED);
        }

        #endregion
    }
}

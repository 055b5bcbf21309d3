// Stand-in for the SICL instrument I/O library (the maker's GPIB/LAN driver, not available
// here): AgtAppUtilClass.Sicl opens sessions to the simulated instruments of SimulatedBench,
// chosen by the device's address, instead of real instruments. Reads, timeouts, error-queue
// checks and binary block transfers behave as they do with an instrument.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using AgtAppUtilClass.Simulation;

namespace AgtAppUtilClass
{
    /// <summary>
    /// An I/O session to one instrument: SCPI commands out, replies and binary blocks in.
    /// </summary>
    public class Sicl
    {
        /// <summary>Called with an instrument error found after a command.</summary>
        public delegate void ErrorCallback(int err, string msg);

        /// <summary>An I/O failure; ActionHistory lists the session's last actions.</summary>
        [Serializable]
        public class SiclIOException : Exception
        {
            private readonly string mActionHistory = "";

            public SiclIOException(string message)
                : base(message)
            {
            }

            public SiclIOException(string message, string actionHistory)
                : base(message)
            {
                mActionHistory = actionHistory;
            }

            protected SiclIOException(SerializationInfo info, StreamingContext context) : base(info, context)
            {
                mActionHistory = info.GetString("ActionHistory");
            }

            public override void GetObjectData(SerializationInfo info, StreamingContext context)
            {
                base.GetObjectData(info, context);
                info.AddValue("ActionHistory", mActionHistory);
            }

            public string ActionHistory { get { return mActionHistory; } }
        }

        /// <summary>A read that got no reply within the timeout.</summary>
        [Serializable]
        public class SiclIOTimeoutException : SiclIOException
        {
            public SiclIOTimeoutException(string message)
                : base(message)
            {
            }

            public SiclIOTimeoutException(string message, string actionHistory)
                : base(message, actionHistory)
            {
            }

            protected SiclIOTimeoutException(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }
        }

        /// <summary>Instrument errors found by CheckOutput are also shown to the user.</summary>
        public static bool sReportErrors;

        private const int HISTORY_LENGTH = 20;
        private readonly SiclDevice mDevice;
        private readonly List<string> mHistory = new List<string>();
        private SimulatedInstrument mInstrument;
        private byte[] mReply = new byte[0];
        private int mReplyPosition;
        private long mTimeout = 10000;

        private Sicl(SiclDevice device)
        {
            mDevice = device;
        }

        public static Sicl Create(SiclDevice device)
        {
            return new Sicl(device);
        }

        public string DeviceName { get { return mDevice.DeviceName; } }

        /// <summary>I/O timeout in milliseconds.</summary>
        public long Timeout { get { return mTimeout; } set { mTimeout = value; } }

        /// <summary>Version of the scope application frame at the address (0 = no frame).</summary>
        public int FrameVersion
        {
            get
            {
                SimulatedInstrument instrument = mInstrument ?? SimulatedBench.Open(mDevice.Address);
                return instrument == null ? 0 : instrument.FrameVersion;
            }
        }

        /// <summary>Opens the session; SiclIOException when no instrument answers at the address.</summary>
        public void Connect()
        {
            if (mInstrument != null) return;
            mInstrument = SimulatedBench.Open(mDevice.Address);
            mAddHistory("open " + mDevice.Address);
            if (mInstrument == null)
            {
                throw new SiclIOException("No instrument answers at address '" + mDevice.Address + "' (" + mDevice.DeviceName + ")", ActionHistoryText);
            }
        }

        public void Connect(long timeout)
        {
            Timeout = timeout;
            Connect();
        }

        public void Disconnect()
        {
            if (mInstrument != null) mAddHistory("close");
            mInstrument = null;
            mReply = new byte[0];
            mReplyPosition = 0;
        }

        public void Output(string cmd)
        {
            Output(cmd, null);
        }

        /// <summary>Sends a program message; an unread reply is discarded.</summary>
        public void Output(string cmd, string traceLabel)
        {
            mEnsureConnected();
            mAddHistory((traceLabel == null ? "" : traceLabel + ": ") + "out " + cmd.TrimEnd('\n', '\r'));
            byte[] reply;
            lock (mInstrument)
            {
                reply = mInstrument.Process(cmd);
            }
            mReply = reply ?? new byte[0];
            mReplyPosition = 0;
        }

        public string Query(string cmd)
        {
            return Query(cmd, null);
        }

        /// <summary>Sends a query and returns its reply up to and including the newline.</summary>
        public string Query(string cmd, string traceLabel)
        {
            Output(cmd, traceLabel);
            int end = Array.IndexOf(mReply, (byte)'\n', mReplyPosition);
            if (end < 0) mTimedOut();
            string reply = Encoding.ASCII.GetString(mReply, mReplyPosition, end + 1 - mReplyPosition);
            mReplyPosition = end + 1;
            mAddHistory("in " + reply.TrimEnd('\n'));
            return reply;
        }

        public double QueryDouble(string cmd)
        {
            return double.Parse(Query(cmd), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>A query whose reply is a number: true when it is not 0.</summary>
        public bool QueryBool(string cmd)
        {
            return QueryDouble(cmd) != 0;
        }

        public void CheckOutput(string cmd)
        {
            CheckOutput(cmd, null, null);
        }

        /// <summary>
        /// Sends cmd and reads the instrument's error queue: each error goes to callback, or
        /// without a callback ends in a SiclIOException.
        /// </summary>
        public void CheckOutput(string cmd, ErrorCallback callback, string traceLabel)
        {
            Output(cmd, traceLabel);
            List<string> errors = new List<string>();
            for (string[] error = mNextError(); error != null; error = mNextError())
            {
                int code = int.Parse(error[0], CultureInfo.InvariantCulture);
                string text = Math.Abs(code) + " " + error[1] + "\n";
                if (callback != null) callback(code, text);
                errors.Add(error[0] + ",\"" + error[1] + "\"");
            }
            if (errors.Count == 0 || callback != null) return;
            string message = "Instrument error after '" + cmd.TrimEnd('\n', '\r') + "' on " + DeviceName + ": " + string.Join("; ", errors.ToArray());
            if (sReportErrors) UserMsg.Tell(message, UserMsg.EMsgType.Error);
            throw new SiclIOException(message, ActionHistoryText);
        }

        /// <summary>Empties the instrument's error queue; returns the first error's code, 0 when there was none.</summary>
        public int ClearErrorQueue()
        {
            int first = 0;
            for (string[] error = mNextError(); error != null; error = mNextError())
            {
                if (first == 0) first = int.Parse(error[0], CultureInfo.InvariantCulture);
            }
            return first;
        }

        /// <summary>Runs a command file: one command per line; blank lines and lines starting with '#' or "//" are skipped.</summary>
        public void RunCmdFile(string file, ErrorCallback callback)
        {
            foreach (string line in File.ReadAllLines(Utils.LocalPath(file)))
            {
                string cmd = line.Trim();
                if (cmd.Length == 0 || cmd.StartsWith("#") || cmd.StartsWith("//")) continue;
                CheckOutput(cmd, callback, Path.GetFileName(file));
            }
        }

        public byte ReadByte()
        {
            if (mReplyPosition >= mReply.Length) mTimedOut();
            return mReply[mReplyPosition++];
        }

        public string ReadString(int n)
        {
            return Encoding.ASCII.GetString(ReadBinary(n));
        }

        /// <summary>Reads n bytes of the reply; timeout when fewer are left.</summary>
        public byte[] ReadBinary(int n)
        {
            int got = 0;
            byte[] data = ReadBinary(n, ref got);
            if (got < n) mTimedOut();
            return data;
        }

        /// <summary>Reads up to n bytes of the reply; got tells how many came.</summary>
        public byte[] ReadBinary(int n, ref int got)
        {
            if (mReplyPosition >= mReply.Length) mTimedOut();
            got = Math.Min(n, mReply.Length - mReplyPosition);
            byte[] data = new byte[n];
            Array.Copy(mReply, mReplyPosition, data, 0, got);
            mReplyPosition += got;
            return data;
        }

        /// <summary>Bytes of the current reply not read yet.</summary>
        internal int PendingBytes { get { return mReply.Length - mReplyPosition; } }

        /// <summary>The session's last actions, one per line.</summary>
        internal string ActionHistoryText
        {
            get { return "\r\nSICL actions on " + DeviceName + " (" + mDevice.Address + "):\r\n" + string.Join("\r\n", mHistory.ToArray()); }
        }

        private string[] mNextError()
        {
            string reply = Query(":SYSTem:ERRor? STRing").TrimEnd('\n');
            int comma = reply.IndexOf(',');
            string code = comma < 0 ? reply : reply.Substring(0, comma);
            if (code.Trim() == "0" || code.Trim() == "+0") return null;
            return new string[] { code.Trim(), comma < 0 ? "" : reply.Substring(comma + 1).Trim('"') };
        }

        private void mEnsureConnected()
        {
            if (mInstrument == null) Connect();
        }

        private void mTimedOut()
        {
            mAddHistory("read timed out");
            if (mInstrument != null) mInstrument.ReadWithoutQuery();
            throw new SiclIOTimeoutException("Timeout (" + mTimeout + " ms) reading from " + DeviceName + " at " + mDevice.Address, ActionHistoryText);
        }

        private void mAddHistory(string action)
        {
            if (mHistory.Count == HISTORY_LENGTH) mHistory.RemoveAt(0);
            mHistory.Add(DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + action);
        }
    }
}

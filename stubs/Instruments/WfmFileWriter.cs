// Stand-in for the scope's waveform file format writer (the scope's .wfm layout is not
// available here): writes a waveform file of this project's own simple layout - a 128-byte
// header (see WriteHeader) followed by the 16-bit little-endian data words.
using System;
using System.IO;
using System.Text;

namespace AgtAppUtilClass
{
    /// <summary>
    /// Writes a waveform file: data words first (after SeekToDataStart), the header last, once
    /// the point count and scales are known.
    /// </summary>
    public class WfmFileWriter
    {
        public enum eBaseUnits { UNKNOWN, VOLT, SEC, CONSTANT, AMP, DECIBEL, HERTZ, WATT }

        public const string MAGIC = "SIMWFM01";
        public const int HEADER_SIZE = 128;

        private readonly FileStream mStream;
        private int mMaxPt;
        private double mXInc, mXOrg, mYInc, mYOrg, mXDispOrg, mXDispRange, mYDispOrg, mYDispRange;
        private eBaseUnits mXUnits = eBaseUnits.SEC, mYUnits = eBaseUnits.VOLT;
        private short mMaxWord, mMinWord;

        public WfmFileWriter(FileStream stream)
        {
            mStream = stream;
            ClearDataStats();
        }

        /// <summary>The largest data word written since ClearDataStats.</summary>
        public short MaxWord { get { return mMaxWord; } }
        /// <summary>The smallest data word written since ClearDataStats.</summary>
        public short MinWord { get { return mMinWord; } }

        public void ClearDataStats()
        {
            mMaxWord = short.MinValue;
            mMinWord = short.MaxValue;
        }

        public void SeekToDataStart()
        {
            mStream.Seek(HEADER_SIZE, SeekOrigin.Begin);
        }

        /// <summary>Writes one data word given as its value and its two bytes (low, high).</summary>
        public void WriteDataWord(short w, byte lo, byte hi)
        {
            mStream.WriteByte(lo);
            mStream.WriteByte(hi);
            if (w > mMaxWord) mMaxWord = w;
            if (w < mMinWord) mMinWord = w;
        }

        /// <summary>The index of the last point.</summary>
        public void SetMaxPt(int maxPt) { mMaxPt = maxPt; }
        public void SetXInc(double v) { mXInc = v; }
        public void SetXOrg(double v) { mXOrg = v; }
        public void SetYInc(double v) { mYInc = v; }
        public void SetYOrg(double v) { mYOrg = v; }
        public void SetXUnits(eBaseUnits u) { mXUnits = u; }
        public void SetYUnits(eBaseUnits u) { mYUnits = u; }
        public void SetXDispOrg(double v) { mXDispOrg = v; }
        public void SetXDispRange(double v) { mXDispRange = v; }
        public void SetYDispOrg(double v) { mYDispOrg = v; }
        public void SetYDispRange(double v) { mYDispRange = v; }

        /// <summary>
        /// Writes the header at the start of the file: magic, point count (int32), x/y
        /// increment and origin, x/y display origin and range (doubles), x/y units (int32).
        /// </summary>
        public void WriteHeader()
        {
            long end = mStream.Position;
            mStream.Seek(0, SeekOrigin.Begin);
            BinaryWriter w = new BinaryWriter(mStream, Encoding.ASCII);
            w.Write(Encoding.ASCII.GetBytes(MAGIC));
            w.Write(mMaxPt + 1);
            foreach (double d in new double[] { mXInc, mXOrg, mYInc, mYOrg, mXDispOrg, mXDispRange, mYDispOrg, mYDispRange })
            {
                w.Write(d);
            }
            w.Write((int)mXUnits);
            w.Write((int)mYUnits);
            w.Flush();
            mStream.Seek(Math.Max(end, HEADER_SIZE), SeekOrigin.Begin);
        }
    }
}

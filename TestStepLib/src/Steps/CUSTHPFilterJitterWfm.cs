/*
 * Implements a test step that has the oscilloscope produce a jitter trend, reads the trend record
 * as 16-bit words over a SICL connection, and writes two waveform files. The raw file holds the
 * trend samples after optional unwrapping, and the filtered file holds the same samples passed
 * through a first-order high-pass IIR filter chosen by Filter. ImplementPerformStep resets per-run
 * state, enables the trend, opens both files and calls ReadData. ReadData queries scaling, parses
 * the block header through mSetupDataTransfer and streams the samples, skipping HOLE_VALUE words.
 * Headers are written after the data, once point count and extremes are known, and the results
 * become evaluator variables; with OutputWaveform set, the filtered file is loaded back into the
 * scope for display and an optional histogram.
 */
using System;
using System.Windows.Forms;
using System.IO;

using AgtAppUtilClass;

namespace TestStepLib.Steps
{
    public class CUSTHPFilterJitterWfm : TestStep
    {
        public enum FilterType { FILTER_5K_HP, FILTER_32K_HP};
        public enum TrendTypes { TIE, SETUP_TIME };

        /// <summary>
        /// Used as given, without TranslateParam, as the prefix of both file names and of the three
        /// variables set after reading.
        /// </summary>
        public string BaseVariable;
        public string ExpectedMeasRate;
        public bool ShowHistogram;
        public string OutputWaveform;
        public bool OutputResults = true;
        public string OutputFunction;
        /// <summary>
        /// Name of the function holding the trend. ReadData uses it as the waveform source.
        /// </summary>
        public string MTrendFunction = "FUNC4";
        public TrendTypes TrendType;

        /// <summary>
        /// Scaling from the scope. ImplementPerformStep zeroes all four, and ReadData queries them
        /// again when any is zero.
        /// </summary>
        private double mXOrg;
        private double mXInc;
        private double mYOrg;
        private double mYInc;
        /// <summary>
        /// State carried between samples in ReadData: the raw previous sample, the running unwrap
        /// offset in counts, the previous filter input and output, and whether the first good
        /// sample is still to come. ImplementPerformStep resets all of it, so ReadData called on
        /// its own continues from the last run.
        /// </summary>
        private double mPrevJitter;
        private double mCurrentOffsetQ;
        private short mPrevOutputData;
        private short mPrevInputData;
        private bool mFirstPoint = true;
        public FilterType Filter;

        /// <summary>
        /// Static, so one buffer is shared by every instance. mReadWords replaces it with the array
        /// from ReadBinary, and IIRFilterWordData and MakeWordDataUnholy work on it in place.
        /// </summary>
        private static byte[] Data = new byte[INITIAL_BUF_SIZE];

        /// <summary>
        /// Parses the IEEE 488.2 definite-length block header that answers :WAVeform:DATA?. Bytes
        /// up to '#' are dropped, the next digit gives how many length digits follow, and those
        /// digits give the byte count. For "#510000", the digit 5 leads to reading "10000", so
        /// 10000 data bytes follow. The data bytes are left unread for the caller.
        /// </summary>
        private ulong mSetupDataTransfer(Sicl IO)
        {
            IO.Output(":WAVeform:DATA?");
            ulong NumBytes;

            /* Skip ahead to where the interesting numbers start: */
            byte ch;
            do
            {
                ch = IO.ReadByte();
            } while (ch != (byte)'#');

            byte digits = IO.ReadByte();
            NumBytes = (ulong)(digits - (byte)'0');

            /* Read the # of bytes to be written to file */
            string s = IO.ReadString((int)NumBytes);
            NumBytes = ulong.Parse(s);
            return NumBytes;
        }

        /// <summary>
        /// NumBytes is cast to int, so it must fit in an int.
        /// </summary>
        private void mReadWords(Sicl IO, ulong NumBytes)
        {
            int iB = (int)NumBytes;
            Data = IO.ReadBinary(iB);
        }
        const int INITIAL_BUF_SIZE = 10000;
        const int HOLE_VALUE = 0x7A00;

        /// <summary>
        /// Computes y[k] = a·(x[k] − x[k−1]) + b·y[k−1] over the shorts in Data and writes into
        /// OutData, with y[0] fixed at 0. Each output is truncated to short before it feeds the
        /// next step. Both buffers must hold at least ActualPoints words, because the pointers are
        /// not range-checked.
        /// </summary>
        public unsafe void IIRFilterWordData(ulong ActualPoints,
                                    byte[] OutData,
                                    FilterType Type)
        {
            double a, b;

            // Same coefficient pairs as in ReadData. Any other filter type throws.
            switch (Type)
            {
                case FilterType.FILTER_32K_HP:
                    a = 0.99919639840217;
                    b = 0.99839279680435;
                    break;
                case FilterType.FILTER_5K_HP:
                    a = 0.99987435208258;
                    b = 0.99974870416516;
                    break;
                default:
                    throw new Exception("Filter Undefined");
            }

            fixed (byte* pb = Data)
            {
                short* sd = (short*)pb;
                fixed (byte* ps = OutData)
                {
                    short* sOut = (short*)ps;
                    sOut[0] = 0;

                    short o;

                    for (ulong k = 1; k < ActualPoints; k++)
                    {
                        o = (short)(a * (sd[k] - sd[k - 1])
                                       + (b * sOut[k - 1]));
                        sOut[k] = o;
                    }
                }
            }
        }

        /// <summary>
        /// Writes a text waveform: header lines, then one line per word converted as word·yInc +
        /// yOrg, e.g. word 250 with yInc 1e-12 and yOrg 0 gives 2.5E-10.
        /// </summary>
        private unsafe void WriteWordData(StreamWriter sw, byte[] data, ulong NumWords,
                               double yInc, double yOrg, double xOrg)
        {
            sw.WriteLine("XInc:               8E-9");
            sw.WriteLine("XOrg: " + Utils.FormatSci(xOrg));
            sw.WriteLine("XUnits: second");
            sw.WriteLine("YUnits: second");
            sw.WriteLine("Data:");

            fixed (byte* pb = data)
            {
                short* sd = (short*)pb;
                for (ulong i = 0; i < NumWords; i++)
                {
                    String s = String.Format("{0:g}", sd[i] * yInc + yOrg);
                    sw.WriteLine(s);
                }
            }
        }

        /// <summary>
        /// Compacts Data in place, dropping HOLE_VALUE words and unwrapping jumps between
        /// neighbouring good samples, and returns how many good words remain at the front. Writing
        /// at cnt, which never exceeds i, leaves unread words intact.
        /// </summary>
        private unsafe ulong MakeWordDataUnholy(ulong NumWords, double yInc)
        {
            ulong RetVal = 0;

            // The value 8e-9 is hardcoded since this function is only to be used with 125MHz.
            //   Other measurement rates will not work.
            short holeJumpThreshold = (short)(8e-9/yInc);
            // holeJumpThreshold is one 8 ns period in counts, and a raw change larger than this
            // half is taken as a wrap. With yInc 1e-11 the threshold is 800 and the half is 400:
            // raw values 390 then -410 differ by -800, so the offset grows by 800 and 390 is
            // stored.
            short holeBacktrackThreshold = (short)( holeJumpThreshold/2); 
            fixed (byte* pb = Data)
            {
                double currentOffset = 0;
                ulong cnt = 0;
                short* sd = (short*)pb;
                double prevVal = sd[0];
                for (ulong i = 0; i < NumWords; i++)
                {
                    if (sd[i] == HOLE_VALUE)
                    {
                    }
                    else
                    {
                        double currentVal = sd[i];

                        if (cnt > 0)  // start fixing after the first good value
                        {
                            if (currentVal - prevVal > holeBacktrackThreshold)
                                currentOffset -= holeJumpThreshold;
                            if (currentVal - prevVal < -holeBacktrackThreshold)
                                currentOffset += holeJumpThreshold;

                        }
                        sd[cnt] = (short)(currentVal + currentOffset);
                        // prevVal keeps the raw value, so each comparison is between uncorrected
                        // neighbours, and only the offset carries earlier corrections.
                        prevVal = currentVal;
                        cnt++;
                        RetVal = cnt;
                    }
                }
            }

            return RetVal; 
        }

        /// <summary>
        /// Streams the trend record from Source into both writers and returns the number of good
        /// samples. The format and byte-order commands come first so that each two-byte chunk reads
        /// correctly through a short pointer on a little-endian host. Exceptions are held until the
        /// buffered stream is closed and are then rethrown.
        /// </summary>
        public unsafe ulong ReadData(WfmFileWriter Writer, WfmFileWriter WriterRaw, Sicl IO, string Source, double MeasRate)
        {
            ulong NumBytes = 0, ActualPoints=0;
            Exception exc = null;

            SiclReadStream siclStream = null;
            BufferedStream input = null;
            try
            {
                IO.Output(":WAVeform:FORMat WORD");
                IO.Output(":WAVeform:BYTeorder LSBFirst");
                IO.Output(":WAVeform:SOURce " + Source);

                // Scaling is queried only when one of the four factors is still zero, which
                // ImplementPerformStep ensures at the start of each run.
                bool CommanderSetso = false;
                if (mXOrg == 0 || mXInc == 0 || mYOrg == 0
                    || mYInc == 0)
                    CommanderSetso = true;

                if (CommanderSetso)
                {
                    Utils.GetVoltageConversionFactors(Source, IO, ref mYInc, ref mYOrg, ref mXInc, ref mXOrg);
                }

                NumBytes = mSetupDataTransfer(IO);
                double a, b;
                switch (Filter)
                {
                    case FilterType.FILTER_32K_HP:
                        a = 0.99919639840217;
                        b = 0.99839279680435;
                        break;
                    case FilterType.FILTER_5K_HP:
                        a = 0.99987435208258;
                        b = 0.99974870416516;
                        break;
                    default:
                        throw new Exception("Filter Undefined");
                }

                // The BufferedStream reads ahead from the instrument in large blocks, so the
                // two-byte reads below mostly come from its buffer.
                siclStream = new SiclReadStream(IO);

                input = new BufferedStream(siclStream, 100000);
                ulong HOLE_VALUE_SIZE = 0x02;
                byte[] tbuff = new byte[HOLE_VALUE_SIZE];

                bool Done = false;
                Writer.SeekToDataStart();
                WriterRaw.SeekToDataStart();
                // Each output short is written through a pinned byte array viewed as a short, so
                // WriteDataWord gets the value and its low and high bytes from the same storage.
                byte[] outByte = new byte[2];
                byte[] outByteRaw = new byte[2];

                int ptCounter = 0;
                fixed (byte* ptmp = outByteRaw)
                {
                fixed (byte* td = outByte)
                { 
                  fixed (byte* tb = tbuff)
                  {
                    double retVal;
                    short jitval = 0, w = 0;
                    // Unwrap limit in counts: one measurement period divided by the vertical
                    // increment. With MeasRate 1e6 and mYInc 1e-9 the limit is 1000, and raw steps
                    // beyond ±500 shift the running offset by 1000.
                    short precDiffLimit = (short)(1.0 / MeasRate / mYInc);
                    short precBTDiffLimit = (short)(precDiffLimit / 2);
                    short* tsb = (short *)tb;
                    short* tsd = (short *)td;
                    short* ts = (short *)ptmp;
                    for (ulong index = 0; index < NumBytes; index += HOLE_VALUE_SIZE)
                    {
                        int BytesRead = input.Read(tbuff, 0, (int)HOLE_VALUE_SIZE);
                        if (-1 == BytesRead)
                        {
                            Done = true;
                            break;
                        }
                        // Hole words are skipped entirely, so they count toward NumBytes but not
                        // toward ActualPoints.
                        if (HOLE_VALUE != tsb[0])
                        {
                            ActualPoints++;

                            retVal = tsb[0];
                            if (!mFirstPoint)
                            {
                                // Only TIE trends are unwrapped; for SETUP_TIME the offset keeps
                                // its reset value of 0.
                                if (TrendType == TrendTypes.TIE)
                                {
                                    if (retVal - mPrevJitter > precBTDiffLimit)
                                        mCurrentOffsetQ -= precDiffLimit;
                                    if (retVal - mPrevJitter < -precBTDiffLimit)
                                        mCurrentOffsetQ += precDiffLimit;
                                }

                                jitval = (short)(retVal + mCurrentOffsetQ);
                                // On the second good sample, the previous input is set to the
                                // current one. The difference term is then 0 and, with
                                // mPrevOutputData at 0, the filter starts from output 0.
                                if (ptCounter == 1)
                                {
                                    mPrevInputData = jitval;
                                }
                                tsd[0] = (short)(a * (jitval - mPrevInputData) + (b * mPrevOutputData));

                                Writer.WriteDataWord(tsd[0], td[0], td[1]);
                                ts[0] = jitval;
                                WriterRaw.WriteDataWord(ts[0], ptmp[0], ptmp[1]);
                                mPrevJitter = retVal;
                                mPrevInputData = jitval;
                                mPrevOutputData = tsd[0];
                            }
                            else
                            {
                                // The first good sample only seeds mPrevJitter. Both files get a
                                // zero word for it, because jitval still holds its initial 0.
                                mPrevOutputData = 0;
                                mFirstPoint = false;
                                mPrevJitter = retVal;
                                Writer.WriteDataWord(0, 0, 0);
                                ts[0] = jitval;
                                WriterRaw.WriteDataWord(ts[0], ptmp[0], ptmp[1]);
                            }
                            ptCounter++;
                        }
                    }
                   //Check for and consume end of transmission
                   if (!Done)
                     input.Read(tbuff, 0, 1);
                  }
                }
               }
            }
            catch (Exception e)
            {
                exc = e;
            }
            finally
            {
                if (input != null)
                {

                    // Close the stream.
                    input.Close();
                }
            }
            if (null != exc)
                throw exc;

            return (ActualPoints);
        }

        /// <summary>
        /// Resets all per-run state, then translates parameters, enables the trend, reads and
        /// filters into two files, writes headers, sets variables and optionally pushes the result
        /// to the scope. Any exception goes to AppDebug.DoException and the step returns false; it
        /// returns true only when every stage completes.
        /// </summary>
        public override bool ImplementPerformStep()
        {
            bool RetVal = false;
            mPrevJitter = 0;
            mCurrentOffsetQ = 0;
            mFirstPoint = true;
            mPrevOutputData = 0;
            mPrevInputData = 0;
            mXOrg = 0;
            mXInc = 0;
            mYOrg = 0;
            mYInc = 0;
            FileStream wav = null, wavOrig = null;
            try
            {
                double measRate = 1e6;
                TranslateParam(ExpectedMeasRate, ref measRate);
                string outputFunction = "";
                TranslateParam(OutputFunction, ref outputFunction);
                string outputWaveform = "";
                TranslateParam(OutputWaveform, ref outputWaveform);
                string MTrendFunc = "";
                TranslateParam(MTrendFunction, ref MTrendFunc);
                Sicl IO = IOManager.I.GetConnection();
                IO.Output(":MEAS:JITTER:TREND ON");
                bool done = IO.QueryBool(":MEAS:JITTER:TREND?");
                // Each failed check toggles the trend OFF and ON again. The tenth toggle throws
                // before it is checked, so at most nine retries are verified.
                int timeout = 10;
                while (!done)
                {
                    IO.Output(":MEAS:JITTER:TREND OFF");
                    IO.Output(":MEAS:JITTER:TREND ON");
                    timeout--;
                    if (timeout == 0)
                        throw new Exception("Unable to turn jitter trend on");
                    done = IO.QueryBool(":MEAS:JITTER:TREND?");
                }

                if (MTrendFunc != null && MTrendFunc != "")
                {
                    IO.Output(":" + MTrendFunc + ":MAGNIFY MTREND");
                    IO.Output(":" + MTrendFunc + ":DISP ON");
                }

                base.FireStatusChanged("Analyzing Jitter...", "", mStatusInfo);

                var jitFiltFile = Settings.GetInstance().ReportDir + "\\" + BaseVariable + "_jitfilt.wfm";
                // FileMode.Truncate below needs an existing file and throws FileNotFoundException
                // otherwise, so an empty one is created first.
                if (!File.Exists(jitFiltFile))
                {
                    FileStream fs = File.Create(jitFiltFile, 1);
                    fs.Close();
                }
                var jitRawFile = Settings.GetInstance().ReportDir + "\\" + BaseVariable + "_jitraw.wfm";
                if (!File.Exists(jitRawFile))
                {
                    FileStream fs = File.Create(jitRawFile, 1);
                    fs.Close();
                }

                wav = new FileStream(jitFiltFile, FileMode.Truncate, FileAccess.Write, FileShare.Read, 100000, false);
                wavOrig = new FileStream(jitRawFile, FileMode.Truncate, FileAccess.Write, FileShare.Read, 100000, false);
                WfmFileWriter FileWriter = new WfmFileWriter(wav);
                // Stats are cleared before reading, so MaxWord and MinWord reflect only the words
                // written in this run.
                FileWriter.ClearDataStats();
                WfmFileWriter RawFileWriter = new WfmFileWriter(wavOrig);
                RawFileWriter.ClearDataStats();

                // The data is written before the header, because the header needs the point count
                // and extremes that exist only after reading.
                ulong actualPoints = ReadData(FileWriter, RawFileWriter, IO, MTrendFunc, measRate);

                // Base the size of the vertical scale based on the min and max actual data, to prevent clipping.
                double minX = 0;
                // Time of the last sample at one sample per 1/measRate: 1001 points at 1e6 give
                // 1e-3 s.
                double maxX = (double)((actualPoints - 1) / measRate);
                FileWriter.SetMaxPt((int)actualPoints - 1);
                FileWriter.SetXInc(1.0 / measRate);
                FileWriter.SetXOrg(0);

                FileWriter.SetYInc(mYInc);
                FileWriter.SetYOrg(mYOrg);
                FileWriter.SetYUnits(WfmFileWriter.eBaseUnits.SEC);
                FileWriter.SetXUnits(WfmFileWriter.eBaseUnits.SEC);

                // The filtered file's extreme words are converted to seconds with the header's own
                // scale, word·mYInc + mYOrg.
                double maxYValue = FileWriter.MaxWord * mYInc + mYOrg;
                double minYValue = FileWriter.MinWord * mYInc + mYOrg;

                RawFileWriter.SetMaxPt((int)actualPoints - 1);
                RawFileWriter.SetXInc(1.0 / measRate);
                RawFileWriter.SetXOrg(0);

                RawFileWriter.SetYInc(mYInc);
                RawFileWriter.SetYOrg(mYOrg);
                RawFileWriter.SetYUnits(WfmFileWriter.eBaseUnits.SEC);
                RawFileWriter.SetXUnits(WfmFileWriter.eBaseUnits.SEC);

                // Fatten up the scale because we have a little extra size!
                double yDispOrg = (maxYValue + minYValue) / 2.0;
                // The range is 4/3 of the span, centred on the midpoint, which leaves 1/6 of the
                // span above and below. A max of 2e-9 and a min of -1e-9 give centre 0.5e-9 and
                // range 4e-9.
                float yDispRange = (float)(Math.Abs(maxYValue - minYValue) * 8.0 / 6.0);
                // Horizontally, the whole record is shown, centred on half its duration.
                double xDispOrg = (minX + maxX) / 2.0;
                float xDispRange = (float)(maxX);

                // Now do some variable printing
                Eval.SetVar(BaseVariable + "_TrendXRange", (double)xDispRange);
                // BaseVariable_TrendXRange, _TrendXPosition and _NumEdges hand the x display
                // settings and the sample count to later steps through Eval.
                Eval.SetVar(BaseVariable + "_TrendXPosition", xDispOrg);
                Eval.SetVar(BaseVariable + "_NumEdges", actualPoints);
                AppDebug.Trace("MaxYValue " + maxYValue);
                AppDebug.Trace("MinYValue " + minYValue);
                AppDebug.Trace("YDispOrg " + yDispOrg);
                AppDebug.Trace("YDispRange " + yDispRange);

                FileWriter.SetYDispOrg(yDispOrg);
                FileWriter.SetYDispRange(yDispRange);
                FileWriter.SetXDispOrg(xDispOrg);
                FileWriter.SetXDispRange(xDispRange);
                FileWriter.WriteHeader();
                // The stream is set to null after closing, so the finally block closes only
                // streams left open by a failure.
                wav.Close();
                wav = null;

                // The raw file gets the display settings computed from the filtered file's
                // extremes.
                RawFileWriter.SetYDispOrg(yDispOrg);
                RawFileWriter.SetYDispRange(yDispRange);
                RawFileWriter.SetXDispOrg(xDispOrg);
                RawFileWriter.SetXDispRange(xDispRange);
                RawFileWriter.WriteHeader();
                wavOrig.Close();
                wavOrig = null;

                // The trend is turned off before the filtered file is loaded into the named
                // waveform memory. With OutputFunction set, the waveform is hidden and shown
                // magnified in that function, with the same offsets and ranges on both.
                if (outputWaveform != "")
                {
                    IO.Output(":MEAS:JITTER:TREND OFF");
                    IO.Output(":DISK:LOAD \"" + jitFiltFile + "\", " + outputWaveform);

                    if (outputFunction != "")
                    {
                        IO.Output(":" + outputWaveform + ":DISP OFF");
                        IO.Output(":" + outputFunction + ":MAGNIFY " + outputWaveform);
                        double xDispOrg2 = (maxX + minX) / 2.0;
                        IO.Output(":" + outputWaveform + ":XOFFSET "
                                  + Utils.FormatSci(xDispOrg2));
                        IO.Output(":" + outputWaveform + ":XRANGE "
                                  + Utils.FormatSci(xDispRange));
                        IO.Output(":" + outputWaveform + ":YOFFSET "
                                  + Utils.FormatSci(yDispOrg));
                        IO.Output(":" + outputWaveform + ":YRANGE "
                                  + Utils.FormatSci(yDispRange));

                        IO.Output(":" + outputFunction + ":DISP ON");
                        IO.Output(":" + outputFunction + ":HORIZONTAL:POSITION "
                                  + Utils.FormatSci(xDispOrg2));
                        IO.Output(":" + outputFunction + ":HORIZONTAL:RANGE "
                                  + Utils.FormatSci(xDispRange));
                        IO.Output(":" + outputFunction + ":VERTICAL:OFFSET "
                                  + Utils.FormatSci(yDispOrg));
                        IO.Output(":" + outputFunction + ":VERTICAL:RANGE "
                                  + Utils.FormatSci(yDispRange));
                    }
                    else
                    {
                        // Still need to set up the top and bottom
                        double xDispOrg2 = (maxX + minX) / 2.0;
                        IO.Output(":" + outputWaveform + ":XOFFSET "
                                  + Utils.FormatSci(xDispOrg2));
                        IO.Output(":" + outputWaveform + ":XRANGE "
                                  + Utils.FormatSci(xDispRange));
                        IO.Output(":" + outputWaveform + ":YOFFSET "
                                  + Utils.FormatSci(yDispOrg));
                        IO.Output(":" + outputWaveform + ":YRANGE "
                                  + Utils.FormatSci(yDispRange));
                    }

                    // A histogram needs an output function; without one, the exception ends the
                    // step, which then returns false. Channels 1 to 4 are hidden and the error
                    // queue is cleared before the function is shown again with the trend scaling.
                    if (ShowHistogram)
                    {
                        if (outputFunction == "")
                            throw new Exception("No Output function specified");
                        {
                            for (int displayedChannel = 1; displayedChannel <= 4; displayedChannel++)
                            {
                                IO.Output(":CHAN" + displayedChannel + ":DISP OFF");
                            }
                        }
                        IO.ClearErrorQueue();

                        IO.Output(":" + outputWaveform + ":DISP OFF");
                        IO.Output(":" + outputFunction + ":MAGNIFY " + outputWaveform);
                        double xDispOrg2 = (maxX + minX) / 2.0;
                        IO.Output(":" + outputFunction + ":DISP ON");
                        IO.Output(":" + outputFunction + ":HORIZONTAL:POSITION "
                                  + Utils.FormatSci(xDispOrg2));
                        IO.Output(":" + outputFunction + ":HORIZONTAL:RANGE "
                                  + Utils.FormatSci(xDispRange));
                        IO.Output(":" + outputFunction + ":VERTICAL:OFFSET "
                                  + Utils.FormatSci(yDispOrg));
                        IO.Output(":" + outputFunction + ":VERTICAL:RANGE "
                                  + Utils.FormatSci(yDispRange));

                        // The histogram window covers the whole record: x from 0 to maxX, and y
                        // between the filtered extremes.
                        IO.Output(":" + "HIST:MODE WAV");
                        IO.Output(":" + "HIST:AXIS VERTICAL");
                        IO.Output(":" + "HIST:SCALE:SIZE 2");
                        IO.Output(":" + "HIST:WINDOW:SOURCE " + outputFunction);
                        IO.Output(":" + "HIST:WINDOW:LLIMIT " + Utils.FormatSci(minX));
                        IO.Output(":" + "HIST:WINDOW:RLIMIT " + Utils.FormatSci(maxX));
                        IO.Output(":" + "HIST:WINDOW:TLIMIT " + Utils.FormatSci(maxYValue));
                        IO.Output(":" + "HIST:WINDOW:BLIMIT " + Utils.FormatSci(minYValue));
                    }
                }

                RetVal = true;
            }
            catch (Exception e)
            {
                AppDebug.DoException(e, "Error (Filtering Jitter Data).");
            }
            finally
            {
                if (wav != null) wav.Close();
                if (wavOrig != null) wavOrig.Close();
            }

            return (RetVal);
        }

    }
}

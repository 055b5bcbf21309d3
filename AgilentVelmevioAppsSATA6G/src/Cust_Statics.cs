using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using AgtAppUtilClass;
using TestStepLib;
using ZenriVio.Framework;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Helpers shared by the SATA steps: SCPI set-up writers for the scope, runners that create,
    /// wire and perform a step from inside another step, the pulse-generator calibration helpers
    /// and the licence option check. Set-up arguments given as "DUMMY" leave that setting alone.
    /// </summary>
    public class Cust_Statics
    {
        /// <summary>
        /// The app's configuration variables.
        /// </summary>
        public static Config cfgVar = Config.GetInstance();

        /// <summary>
        /// A threshold set-up the caller applies before a mask run.
        /// </summary>
        public delegate void Thresh();

        private const string Dummy = "DUMMY";

        /// <summary>
        /// Points per acquisition: newer frames hold 10.25 M points at 40 GSa/s, older ones 2.05 M.
        /// </summary>
        private const double mNewFramePointsPerDig = 10.25e6;
        private const double mOldFramePointsPerDig = 2.05e6;

        /// <summary>
        /// Scope amplitudes (V) of the Vthresh tests that a calibration must cover.
        /// </summary>
        private static readonly double[] mVthreshTargets = { 0.050, 0.075, 0.200 };

        private static Cust_Statics sInstance;

        public static Cust_Statics Cust_StaticsInstance()
        {
            if (sInstance == null)
                sInstance = new Cust_Statics();
            return sInstance;
        }

        private static bool mIsSet(string value)
        {
            return value != null && string.Compare(value, Dummy, true) != 0;
        }

        private static string mNum(double value)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        #region Jitter frame settings
        /// <summary>
        /// Total points the RJ/DJ analysis is given: two full acquisitions of the frame.
        /// </summary>
        public double JitterDetermineFrameSpecificTargetLength()
        {
            return 2 * mFramePointsPerDig();
        }

        /// <summary>
        /// Points per :DIG for a jitter test: the frame's record at full sample rate, no more than
        /// the scope's measured maximum (Globals.MaxMemoryAtFullSampleRate, when known). Gen 3
        /// tests (tag containing "Gen3") sample 6 Gb/s data and take the full record.
        /// </summary>
        public double JitterDetermineFrameSpecificAcqPerDig(string testTag)
        {
            double points = mFramePointsPerDig();
            if (testTag == null || testTag.IndexOf("Gen3", StringComparison.OrdinalIgnoreCase) < 0)
                points = Math.Min(points, mOldFramePointsPerDig);
            if (Globals.MaxMemoryAtFullSampleRate > 0)
                points = Math.Min(points, Globals.MaxMemoryAtFullSampleRate);
            return points;
        }

        private double mFramePointsPerDig()
        {
            return FW.IO.Scope.FrameVersion >= 1 ? mNewFramePointsPerDig : mOldFramePointsPerDig;
        }

        /// <summary>
        /// In Arbitrary mode the result is "Arbitrary,-3,11"; in every other mode it is "AUTO".
        /// </summary>
        public string PatternLengthMode()
        {
            // The rule stands in the RJ step.
            return new Cust_TXJitterRJ().PatternLengthMode();
        }
        #endregion

        #region SCPI set-up writers
        public static void AcquireSetupStatic(string mode, string points, string srate, string interpolate)
        {
            Sicl scope = FW.IO.Scope;
            if (mIsSet(mode))
                scope.Output(":ACQuire:MODE " + mode);
            if (mIsSet(points))
                scope.Output(":ACQuire:POINts " + points);
            if (mIsSet(srate))
                scope.Output(":ACQuire:SRATe " + srate);
            if (mIsSet(interpolate))
                scope.Output(":ACQuire:INTerpolate " + interpolate);
        }

        public static void AcquireAveragingStatic(string count)
        {
            Sicl scope = FW.IO.Scope;
            scope.Output(":ACQuire:AVERage:COUNt " + count);
            scope.Output(":ACQuire:AVERage ON");
        }

        public static void TriggerSetupStatic(string source, string mode, string sweep, string slope, string level)
        {
            Sicl scope = FW.IO.Scope;
            if (mIsSet(mode))
                scope.Output(":TRIGger:MODE " + mode);
            if (mIsSet(sweep))
                scope.Output(":TRIGger:SWEep " + sweep);
            if (mIsSet(source))
                scope.Output(":TRIGger:EDGE:SOURce " + source);
            if (mIsSet(slope))
                scope.Output(":TRIGger:EDGE:SLOPe " + slope);
            if (mIsSet(level))
                scope.Output(":TRIGger:LEVel " + source + "," + level);
        }

        public static void TimeBaseStatic(string position, string range, string reference)
        {
            Sicl scope = FW.IO.Scope;
            if (mIsSet(position))
                scope.Output(":TIMebase:POSition " + position);
            if (mIsSet(range))
                scope.Output(":TIMebase:RANGe " + range);
            if (mIsSet(reference))
                scope.Output(":TIMebase:REFerence " + reference);
        }

        /// <summary>
        /// Top/base method ("STANDARD", "HISTONLY"...), with explicit top and base levels where
        /// given, for one source or "ALL".
        /// </summary>
        public static void TopBaseSetupStatic(string method, string top, string bottom, string source)
        {
            string cmd = ":MEASure:DEFine TOPBase," + method.ToUpper();
            if (mIsSet(top) && mIsSet(bottom))
                cmd += "," + top + "," + bottom;
            if (mIsSet(source) && string.Compare(source, "ALL", true) != 0)
                cmd += "," + source;
            FW.IO.Scope.Output(cmd);
        }

        /// <summary>
        /// Measurement thresholds ("PERCENT" or "VOLTAGE") upper, middle, lower, for one source or
        /// "ALL".
        /// </summary>
        public static void ThresholdSetupStatic(string method, string upper, string middle, string lower, string source)
        {
            string cmd = ":MEASure:DEFine THResholds," + method.ToUpper() + "," + upper + "," + middle + "," + lower;
            if (mIsSet(source) && string.Compare(source, "ALL", true) != 0)
                cmd += "," + source;
            FW.IO.Scope.Output(cmd);
        }

        /// <summary>
        /// mode "SCALE": scale is volts per division; otherwise it is the full-screen range.
        /// </summary>
        public static void VerticalScaleSetupStatic(string channel, string mode, string offset, string scale)
        {
            Sicl scope = FW.IO.Scope;
            scope.Output(":" + channel + ":DISPlay ON");
            if (mIsSet(offset))
                scope.Output(":" + channel + ":OFFSet " + offset);
            if (mIsSet(scale))
                scope.Output(":" + channel + (string.Compare(mode, "SCALE", true) == 0 ? ":SCALe " : ":RANGe ") + scale);
        }

        /// <summary>
        /// Display, horizontal (AUTO or MANUAL position/range) and vertical (AUTO or MANUAL
        /// offset/range) scaling of a math function.
        /// </summary>
        public static void UDFScalingStatic(string function, string display, string horizontalMode, string horizontalPosition,
            string horizontalRange, string verticalMode, string verticalOffset, string verticalRange)
        {
            Sicl scope = FW.IO.Scope;
            if (mIsSet(display))
                scope.Output(":" + function + ":DISPlay " + display);
            if (mIsSet(horizontalMode))
            {
                scope.Output(":" + function + ":HORizontal " + horizontalMode);
                if (mIsSet(horizontalPosition))
                    scope.Output(":" + function + ":HORizontal:POSition " + horizontalPosition);
                if (mIsSet(horizontalRange))
                    scope.Output(":" + function + ":HORizontal:RANGe " + horizontalRange);
            }
            if (mIsSet(verticalMode))
            {
                scope.Output(":" + function + ":VERTical " + verticalMode);
                if (mIsSet(verticalOffset))
                    scope.Output(":" + function + ":VERTical:OFFSet " + verticalOffset);
                if (mIsSet(verticalRange))
                    scope.Output(":" + function + ":VERTical:RANGe " + verticalRange);
            }
        }

        /// <summary>
        /// Defines function as the scope-side MATLAB function udf applied to source, with the
        /// S-parameter file, its port count and a bandwidth limit (0 = none) as its controls.
        /// </summary>
        public static void UDFConvolutionStatic(string udf, string function, string source, string s4pFile, int ports, double bandwidth)
        {
            Sicl scope = FW.IO.Scope;
            scope.Output(":" + function + ":MATLab " + udf + "," + source);
            scope.Output(":" + function + ":MATLab:CONTrol1 \"" + s4pFile + "\"");
            scope.Output(":" + function + ":MATLab:CONTrol2 " + ports);
            scope.Output(":" + function + ":MATLab:CONTrol3 " + mNum(bandwidth));
        }

        /// <summary>
        /// Measures the function's extremes and sets Eval "&lt;function&gt;_OFFSET" (centre) and
        /// "&lt;function&gt;_RANGE" (the span filling the given fraction of the screen).
        /// </summary>
        public static void GenericScalingStatic(string function, double fill, string display)
        {
            Sicl scope = FW.IO.Scope;
            scope.Output(":" + function + ":DISPlay " + display);
            double vmax = scope.QueryDouble(":MEASure:VMAX? " + function);
            double vmin = scope.QueryDouble(":MEASure:VMIN? " + function);
            Evaluator.Instance.SetVar(function + "_OFFSET", (vmax + vmin) / 2.0);
            Evaluator.Instance.SetVar(function + "_RANGE", (vmax - vmin) / fill);
        }

        /// <summary>
        /// Histogram mode ("WAVEFORMS" or "MEASUREMENT"), axis, scale size and source; in
        /// waveform mode the window limits top, bottom, left and right.
        /// </summary>
        public static void HistogramSetup(string mode, string axis, int scaleSize, string source,
            double top, double bottom, double left, double right)
        {
            Sicl scope = FW.IO.Scope;
            scope.Output(":HISTogram:MODE " + mode);
            if (mIsSet(axis))
                scope.Output(":HISTogram:AXIS " + axis);
            if (scaleSize > 0)
                scope.Output(":HISTogram:SCALe:SIZE " + scaleSize);
            if (mIsSet(source))
            {
                scope.Output(":HISTogram:WINDow:SOURce " + source);
                scope.Output(":HISTogram:WINDow:TLIMit " + mNum(top));
                scope.Output(":HISTogram:WINDow:BLIMit " + mNum(bottom));
                scope.Output(":HISTogram:WINDow:LLIMit " + mNum(left));
                scope.Output(":HISTogram:WINDow:RLIMit " + mNum(right));
            }
        }

        /// <summary>
        /// RJ/DJ analysis: state, pattern length ("AUTO" or "Arbitrary,-3,11"), source, edges,
        /// BER, units, interpolation, RJ bandwidth and the graphs shown (bit mask).
        /// </summary>
        public static void JitterSetupStatic(string state, string patternLength, string source, string edges, string ber,
            string units, string interpolate, string bandwidth, string graphs)
        {
            Sicl scope = FW.IO.Scope;
            scope.Output(":MEASure:RJDJ:SOURce " + source);
            scope.Output(":MEASure:RJDJ:PLENgth " + patternLength);
            scope.Output(":MEASure:RJDJ:EDGE " + edges);
            scope.Output(":MEASure:RJDJ:BER " + ber);
            scope.Output(":MEASure:RJDJ:UNITs " + units);
            scope.Output(":MEASure:RJDJ:INTerpolate " + interpolate);
            scope.Output(":MEASure:RJDJ:BANDwidth " + bandwidth);
            scope.Output(":MEASure:RJDJ:GRAPhs " + graphs);
            scope.Output(":MEASure:RJDJ:STATe " + state);
        }

        public static void SetMarkersStatic(string mode, string x1Source, string x2Source, string x1, string x2, string y1, string y2)
        {
            Sicl scope = FW.IO.Scope;
            scope.Output(":MARKer:MODE " + mode);
            scope.Output(":MARKer:X1Y1source " + x1Source);
            scope.Output(":MARKer:X2Y2source " + x2Source);
            scope.Output(":MARKer:X1Position " + x1);
            scope.Output(":MARKer:X2Position " + x2);
            scope.Output(":MARKer:Y1Position " + y1);
            scope.Output(":MARKer:Y2Position " + y2);
        }

        /// <summary>
        /// Polls *OPC? every pollMs until the scope reports its operations complete, at most tries
        /// times.
        /// </summary>
        public static void VerifyOPCStatic(Sicl io, int pollMs, int tries)
        {
            for (int i = 0; i < tries; i++)
            {
                if (io.Query("*OPC?").Trim().StartsWith("1"))
                    return;
                Thread.Sleep(pollMs);
            }
        }
        #endregion

        #region Numeric helpers
        /// <summary>
        /// Time range showing the given number of bits of unit interval ui, widened by factor.
        /// </summary>
        public static double GenericHorizontalBitsDisplay(double ui, double bits, double factor)
        {
            return ui * bits * factor;
        }

        /// <summary>
        /// Points per :DIG so that whole acquisitions add up to target with as few :DIG as the
        /// per-dig maximum allows; never less than 1.
        /// </summary>
        public static int OptimizedAcquisitionPointsStatic(double target, double maxPerDig)
        {
            if (maxPerDig < 1)
                maxPerDig = 1;
            double digs = Math.Max(1, Math.Ceiling(target / maxPerDig));
            return (int)Math.Max(1, Math.Ceiling(target / digs));
        }

        /// <summary>
        /// Time range that holds the given number of points at the sample rate.
        /// </summary>
        public static double OptimizedTimeBaseFitScreenStatic(double sampleRate, int points)
        {
            return points / sampleRate;
        }
        #endregion

        #region Step runners
        public static void GetStatStepStatic(Evaluator evaluator, Test test, string measurement, string channel)
        {
            GetStatStep step = new GetStatStep();
            step.BaseVariable = measurement;
            step.Channel = channel;
            step.SetObjRefs(evaluator, test);
            step.ImplementPerformStep();
        }

        /// <summary>
        /// Reads the RJ/DJ results (label,value,state triplets starting with TJ) into Jitter_TJ,
        /// Jitter_RJ, Jitter_DJ and Jitter_DCD.
        /// </summary>
        public static void MeasTJRJDJStepStatic(Evaluator evaluator, Test test, string timeout)
        {
            MeasTJRJDJStep step = new MeasTJRJDJStep();
            step.timeout = timeout;
            step.StepDescriptor = "RJDJResults = :MEASure:RJDJ:ALL?";
            step.SetObjRefs(evaluator, test);
            step.ImplementPerformStep();
        }

        public static void Cust_DigUntilTargetMemoryDepth(Evaluator evaluator, Test test, double maxMemoryPerDig, double targetMemoryDepth, bool changeTimeBase)
        {
            Cust_DigUntilTargetMemoryDepth step = new Cust_DigUntilTargetMemoryDepth();
            step.maxMemoryPerDig = maxMemoryPerDig;
            step.targetMemoryDepth = targetMemoryDepth;
            step.ChangeTimeBase = changeTimeBase;
            step.SetObjRefs(evaluator, test);
            step.DigUntilTargetMemoryDepth();
        }

        /// <summary>
        /// Acquires until count hits (RepeatCount). The pattern and the last flag name the
        /// caller's context; RepeatCount's settings do not depend on them.
        /// </summary>
        public static void Cust_RepeatSamplesAcquisitionStatic(Evaluator evaluator, Test test, string count, string changeSetting,
            string samplingRate, string dataRate, string memoryDepth, string pattern, string timeout, string showProgress)
        {
            RepeatCount step = new RepeatCount();
            step.RepCount = count;
            step.ChangeSetting = changeSetting;
            step.SamplingRate = samplingRate;
            step.DataRate = dataRate;
            step.MemoryDepth = memoryDepth;
            step.timeout = timeout;
            step.SetObjRefs(evaluator, test);
            step.ImplementPerformStep();
        }

        public static void Cust_AskUserPutDUTIntoOOBModeStatic(Evaluator evaluator, Test test)
        {
            Cust_AskUserPutDUTIntoOOBMode step = new Cust_AskUserPutDUTIntoOOBMode();
            step.SetObjRefs(evaluator, test);
            step.ImplementPerformStep();
        }

        /// <summary>
        /// Applies the caller's thresholds, sets the mask source and runs the mask test until
        /// sampleSize waveforms.
        /// </summary>
        public static void MaskRunSampleSizeStepStatic(Evaluator evaluator, Test test, string sampleSize, string source, Thresh thresholds)
        {
            if (thresholds != null)
                thresholds();
            FW.IO.Scope.Output(":MTESt:SOURce " + source);
            MaskRunSampleSizeStep step = new MaskRunSampleSizeStep();
            step.samplesize = sampleSize;
            step.SetObjRefs(evaluator, test);
            step.ImplementPerformStep();
        }

        /// <summary>
        /// InfiniiScan serial-pattern trigger: state, the pattern to find on source, the data
        /// rate of the generation, a hold-off time (ns) and its mode.
        /// </summary>
        public static void InfiniiscanOptSetupStatic(Evaluator evaluator, Test test, string pattern, string state, string source,
            string generation, string holdoff, string holdoffMode)
        {
            Sicl scope = FW.IO.Scope;
            if (string.Compare(state, "ON", true) != 0)
            {
                scope.Output(":ISCan:MODE OFF");
                return;
            }
            scope.Output(":ISCan:MODE SERial");
            scope.Output(":ISCan:SERial:SOURce " + source);
            scope.Output(":ISCan:SERial:PATTern \"" + pattern + "\"");
            scope.Output(":ISCan:SERial:BITRate " + mNum(evaluator.GetVar("Nominal_DUT_DataRate")));
            scope.Output(":ISCan:DELay " + holdoffMode + "," + holdoff + "E-9");
        }

        public static void showDialogStatic(Evaluator evaluator, Test test, string htmlFile, string title)
        {
            ShowDialog step = new ShowDialog();
            step.HtmlInstructions = htmlFile;
            step.ShowText = title;
            step.SetObjRefs(evaluator, test);
            step.ImplementPerformStep();
        }
        #endregion

        #region Calibration and options
        /// <summary>
        /// Whether the pulse-generator calibration covers every scope amplitude the Vthresh tests
        /// need: with "Enable" (debug sweep) each step of the debug range, otherwise the test
        /// targets.
        /// </summary>
        public static bool VerifyVthreshAllTargetValueExistStatic(Evaluator evaluator, Test test, string debugMode)
        {
            Dictionary<double, double> cal = Globals.PulsegenCalValueStatic;
            if (cal == null || cal.Count == 0)
                return false;
            List<double> targets = new List<double>();
            if (debugMode == "Enable")
            {
                double step = Math.Round(Convert.ToDouble(cfgVar.GetVariable("VthreshDebugResponsetoInconsistentSteps")), 3);
                double lower = evaluator.GetVar("VthreshDebugResponsetoInconsistentStepsLowerBoundary");
                double upper = evaluator.GetVar("VthreshDebugResponsetoInconsistentStepsUpperBoundary");
                if (step <= 0)
                    return false;
                for (double v = lower; v <= upper + step / 2; v += step)
                    targets.Add(Math.Round(v, 3));
            }
            else
            {
                targets.AddRange(mVthreshTargets);
            }
            foreach (double target in targets)
            {
                if (!cal.ContainsKey(target))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Pulse-generator amplitude (V) that gives the wanted scope amplitude (V), interpolated
        /// between the calibration points; 0 when there is no calibration or the amplitude is
        /// outside it.
        /// </summary>
        public static double PulsegenCalValuesExtraction(Evaluator evaluator, Test test, string scopeAmplitude)
        {
            Dictionary<double, double> cal = Globals.PulsegenCalValueStatic;
            if (cal == null || cal.Count == 0)
                return 0;
            double wanted = Convert.ToDouble(scopeAmplitude);
            double pulsegen;
            if (cal.TryGetValue(wanted, out pulsegen))
                return pulsegen;
            List<double> scopeValues = new List<double>(cal.Keys);
            scopeValues.Sort();
            for (int i = 1; i < scopeValues.Count; i++)
            {
                double lo = scopeValues[i - 1], hi = scopeValues[i];
                if (wanted > lo && wanted < hi)
                    return cal[lo] + (cal[hi] - cal[lo]) * (wanted - lo) / (hi - lo);
            }
            return 0;
        }

        /// <summary>
        /// Loads the pulse-generator calibration from the registry into Config variables and
        /// Globals.PulsegenCalValueStatic.
        /// </summary>
        public static void LoadRegistryPulsegenCalibrationToConfigVarStatic()
        {
            SATA6GDeviceDescription.LoadRegistryPulsegenCalibrationSettings();
        }

        /// <summary>
        /// Whether the scope's *OPT? list holds the option.
        /// </summary>
        public static bool VerifyOptionStatic(string option)
        {
            Sicl scope = FW.IO.Scope;
            try
            {
                scope.Connect();
                string options = scope.Query("*OPT?");
                foreach (string item in options.Trim('\0', '\n', ' ', '"').Split(','))
                {
                    if (string.Compare(item.Trim(), option, true) == 0)
                        return true;
                }
            }
            catch (Exception e)
            {
                AppDebug.Trace("Error reading the scope's options: " + e.Message);
            }
            return false;
        }
        #endregion
    }
}

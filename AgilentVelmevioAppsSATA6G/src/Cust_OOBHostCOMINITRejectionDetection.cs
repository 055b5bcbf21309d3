using System;
using System.Threading;
using ZenriVio.Framework;
using AgtAppUtilClass;
using TestStepLib;
using TestStepLib.Steps;
using static System.Convert;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Test step that pages the scope display forward through about 2 ms of capture and fails on
    /// any sign of OOB activity on FUNC4. OOBRejectStatus ends at 0 only when the whole span was
    /// stepped through without an OOBInconsistencyException.
    /// </summary>
    public class Cust_OOBHostCOMINITRejectionDetection : TestStep
    {
        // Declaration of public variables
        public double OOBRejectStatus = 1;
        // Private IllegalValue to define minimal value for OOB Rejection
        private const double IllegalValue = 8.999999813669171E+37;
        // Define constant threshold for OOB Rejection check
        private const double OOBSignalLPFPresenceRejectThreshold = 0.01;
        // Private variable declaration
        private AgtAppUtilClass.Sicl ScopeIO;
        private AgtAppUtilClass.Sicl PulseIO;
        private double DutTxDiffStartEdge;
        private double DutTxDiffEndEdge;
        private double DutTxDiffBurstStart;
        private double DutTxDiffBurstEnd;
        private double DutTxDiffGapStart;
        private double DutTxDiffGapEnd;
        private double DutTriggerCurrentEdge;
        private double DutTriggerPreviousEdge;
        private double DutTriggerOffsetEdge;
        private double DutTriggerTimeBtwTrigger;
        private double oobSignalTime;
        private double DutTxDiffSquareLPF2TVolt;
        private int runningEdgeCounter;
        private int oobSignalCounterCOMINIT;
        private int oobSignalCounterThreshold;
        private int offsetCount;
        private double screenOffset;
        private int burstCounter;
        private int gapCounter;
        private Cust_OOBSignal[] oobSignal;
        private OOBBurst[] oobBurst;
        private OOBGap[] oobGap;
        private TriggerPulse[] triggerPulse;
        private double DutTxDiffSquareLPF2Vpp;
        // config variable
        private Config cfgVar = Config.GetInstance();
        // private variable declarations
        private string triggerPolarity = "+";
        private string diffEdgePolarity = "+";
        private int runningTriggerEdgeCounter = 1;
        private string targetOOBResponse = string.Empty;
        /// <summary>
        /// Sets only the expected OOB response, which BurstGapVerification hands to every burst and
        /// gap object it builds.
        /// </summary>
        public Cust_OOBHostCOMINITRejectionDetection(string targetOOBResponse)
        {
            this.targetOOBResponse = targetOOBResponse;
        }

        /// <summary>
        /// Sets only the stored peak-to-peak value; the threshold voltage itself is read from the
        /// "tVoltVoltagePoint" variable in InitializeDisplay.
        /// </summary>
        public Cust_OOBHostCOMINITRejectionDetection(double DutTxDiffSquareLPF2Vpp)
        {
            this.DutTxDiffSquareLPF2Vpp = DutTxDiffSquareLPF2Vpp;
        }

        public Cust_OOBHostCOMINITRejectionDetection()
        {
        }

        public override bool ImplementPerformStep()
        {
            attemptOOBRejectionDetection();
            return true;
        }

        public void attemptOOBRejectionDetection()
        {
            OOBRejectDetection();
        }

        /// <summary>
        /// Must run before InitializeDisplay and the stepping loop, because edge counters start at
        /// 1 (the scope's first edge) and screenOffset must start below the 2 ms limit for the loop
        /// to run at all.
        /// </summary>
        public void InitializeVariables()
        {
            DutTxDiffSquareLPF2TVolt = 0.0;
            burstCounter = 0;
            gapCounter = 0;
            triggerPolarity = "+";
            diffEdgePolarity = "+";
            runningEdgeCounter = 1;
            runningTriggerEdgeCounter = 1;
            oobSignalCounterCOMINIT = 0;
            offsetCount = 0;
            screenOffset = 0.0;
            oobSignal = new Cust_OOBSignal[150];
            triggerPulse = new TriggerPulse[150];
        }

        /// <summary>
        /// Needs ScopeIO to be assigned first, which OOBRejectDetection does. The first rising
        /// FUNC4 crossing of the threshold seeds DutTxDiffBurstStart, which the stepping loop then
        /// tests against IllegalValue.
        /// </summary>
        public void InitializeDisplay()
        {
            // Define horizontal axis
            // ScopeIO is called from OOBRejectDetection 
            ScopeIO.Output(":TIMebase:SCALe 5E-6");
            ScopeIO.Output(":TIMebase:POSition 1.2E-6");
            // Define vertical axis through measurement of Threshold 
            DutTxDiffSquareLPF2TVolt = Eval.GetVar("tVoltVoltagePoint");
            // The edge argument is built as polarity plus index, e.g. "+1" for the first rising
            // crossing.
            DutTxDiffStartEdge = DutTxDiffBurstStart = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+" + runningEdgeCounter + ",FUNC4"));
            ScopeIO.Output(":MARKer:X1Y1source FUNC4");
            ScopeIO.Output(":MARKER:Y1POSITION " + DutTxDiffSquareLPF2TVolt);
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffBurstStart);
            // Calculate Trigger TVOlt
            DutTriggerPreviousEdge = 0.0;
            // The trigger edge is measured at 0 V on CHAN4, and the marker Y2 is set to match.
            DutTriggerCurrentEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? 0," + triggerPolarity + runningTriggerEdgeCounter + ",CHAN4"));
            ScopeIO.Output(":MARKer:X2Y2source CHAN4");
            ScopeIO.Output(":MARKER:Y2POSITION 0");
            // Define X2 markers
            ScopeIO.Output(":MARKER:X2POSITION " + DutTriggerCurrentEdge);
        }

        /// <summary>
        /// Any OOBInconsistencyException ends the sweep early, stores its message under
        /// "OOBGapVthreshErrorMesssage" and leaves OOBRejectStatus at 1. Other exception types are
        /// not caught here.
        /// </summary>
        public void OOBRejectDetection()
        {
            try
            {
                // Step 1
                ScopeIO = FW.IO.Scope;
                // PulseIO is acquired here but is not used in this path.
                PulseIO = FW.IO.GetConnection(@"pulsegen");
                // Step 2 – horizontal axis is standard across rejection unit
                ScopeIO.Output(":TIMebase:SCALe 200E-6");
                ScopeIO.Output(":TIMebase:POSition 0E-6");
                // Acquisition starts before the fixed 3 s wait; InitializeDisplay then measures on
                // the captured record.
                ScopeIO.Output(":DIG");
                //STAP: 3 - Allow scope to time to dig
                Thread.Sleep(3000);
                // initialize variables and screen to test automation goals
                InitializeVariables();
                InitializeDisplay();
                // Step 4 - step the screen forward until the timebase position reaches 2 ms
                while (screenOffset < 0.002)
                {
                    // Step 4.1
                    // Check for any oobSignals detections on consecutive burst and gaps
                    // This use FUNC4 of signals that are of SquareLPF where it has been rectified
                    if (DutTxDiffBurstStart > IllegalValue)
                    {
                        // OOB check, raise error is found
                        double funcVmax = Convert.ToDouble(ScopeIO.Query(":Measure:Vmax? FUNC4"));
                        // FUNC4 holds the squared, low-pass filtered signal, so its peak is
                        // compared against 0.01 in squared units rather than volts.
                        if (funcVmax > OOBSignalLPFPresenceRejectThreshold)
                        {
                            // Raising this exception skips the timebase advance, so the loop ends
                            // and the catch block marks the step as failed.
                            throw new OOBInconsistencyException(string.Format("Possible OOB Continuous Stream Presence Detected.") + $" Detected Func1 OOB Amplitude of Vmax= {funcVmax}" + $"mV^2 more than optimized threshold of {OOBSignalLPFPresenceRejectThreshold}mV^2." + " The presence of OOB stream can be verified in lower screen Func1. This threshold does not apply to ASR signals");
                        }

                        // Measure the currently set timebase position
                        double scopePosition = Convert.ToDouble(ScopeIO.Query(":TIMebase:POSition?"));
                        // Measure the current timebase window duration (:TIMEBASE:RANGE)
                        double scopeTimebaseRange = Convert.ToDouble(ScopeIO.Query(":TIMEBASE:RANGE?"));
                        // Calculate the new timebase position from the window duration less 10 us
                        double newTimebasePosition = scopePosition + scopeTimebaseRange - 0.00001;
                        // Update the scope's timebase position
                        ScopeIO.Output(":TIMebase:POSition " + newTimebasePosition);
                    }
                    else
                    {
                        // Reached when the rising-edge measurement returned a value at or below
                        // IllegalValue, meaning the scope found a real edge. The scope returns a
                        // value near 9.9E+37 when no such edge exists.
                        throw new OOBInconsistencyException("Possible OOB Signal Edge Detected");
                    }

                    // Verify screen burst
                    runningEdgeCounter = 1;
                    // The edge counter is reset to 1 so the next page's edge test again looks at
                    // the first rising crossing on the new screen.
                    DutTxDiffStartEdge = DutTxDiffBurstStart = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+" + runningEdgeCounter + ",FUNC4"));
                    // Define Y axis
                    ScopeIO.Output(":MARKER:Y1POSITION " + DutTxDiffSquareLPF2TVolt);
                    ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffBurstStart);
                    // Read back the current timebase position
                    screenOffset = Convert.ToDouble(ScopeIO.Query(":TIMEBASE:POSITION?"));
                }

                // Step 6
                // Resize oobSignal count
                Array.Resize(ref oobSignal, oobSignalCounterCOMINIT);
                // The scope is put back to the starting view only on the success path; on a
                // failure the timebase is left where the sweep stopped.
                ScopeIO.Output(":TIMebase:POSition 0");
                ScopeIO.Output(":TIMebase:scale 200E-6");
                // update expected outcome variable
                OOBRejectStatus = 0;
                // Break time to verify initial screen PASS
                Thread.Sleep(3000);
            }
            // exceptional handling is enabled by generic OOBInconsistencyException
            catch (OOBInconsistencyException ex)
            {
                // return detected OOB Inconsistency to GUI for OutOfBand Commonmode Step
                cfgVar.SetVariable("OOBGapVthreshErrorMesssage", ex.Message);
                // update expected outcome variable
                OOBRejectStatus = 1;
            }
        }

        /// <summary>
        /// Builds 6 bursts and the 5 gaps between them from successive rising and falling FUNC4
        /// crossings, indexed 1 through 6. Each gap runs from the previous burst's end to the next
        /// burst's start.
        /// </summary>
        public void BurstGapVerification()
        {
            int burstNumber = 0;
            int gapNumber = 0;
            oobBurst = new OOBBurst[6];
            oobGap = new OOBGap[5];
            // Stop execution if abort button is pressed
            CheckForCancel();

            // Detect and index BURST START endtime of Burst 1(Fn1)
            runningEdgeCounter = burstNumber + 1;
            ScopeIO.Output(":MARKER:Y1POSITION " + DutTxDiffSquareLPF2TVolt);
            DutTxDiffStartEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+" + runningEdgeCounter + ",FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffStartEdge);
            // Detect and index BURST END endtime of Burst 1(Fn1)
            DutTxDiffEndEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-" + runningEdgeCounter + ",FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffEndEdge);
            DutTxDiffBurstStart = DutTxDiffStartEdge;
            DutTxDiffBurstEnd = DutTxDiffEndEdge;
            // Define OOB class
            oobBurst[burstNumber] = new OOBBurst(burstNumber, DutTxDiffBurstStart, DutTxDiffBurstEnd, targetOOBResponse, oobSignalCounterCOMINIT);
            burstNumber = burstNumber + 1;
            // burstNumber runs 1 to 5, filling oobBurst slots 1 to 5 and giving six bursts in
            // total with slot 0.
            for (; burstNumber <= 5; burstNumber++)
            {
                // Detect and index BURST START endtime of Burst 2...6 (Fn2,3,4,5,6)
                runningEdgeCounter = burstNumber + 1;
                DutTxDiffStartEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+" + runningEdgeCounter + ",FUNC4"));
                ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffStartEdge);
                // Detect and index BURST END endtime of Burst 2...6 (Fn2,3,4,5,6)
                DutTxDiffEndEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-" + runningEdgeCounter + ",FUNC4"));
                ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffEndEdge);
                DutTxDiffBurstStart = DutTxDiffStartEdge;
                DutTxDiffBurstEnd = DutTxDiffEndEdge;
                // Define OOB class
                oobBurst[burstNumber] = new OOBBurst(burstNumber, DutTxDiffBurstStart, DutTxDiffBurstEnd, targetOOBResponse, oobSignalCounterCOMINIT);
                // With burstNumber limited to 5, gapNumber reaches at most 5, so this guard never
                // skips a gap.
                if (gapNumber < 5)
                {
                    // Build gap objects between consecutive bursts
                    DutTxDiffGapStart = oobBurst[burstNumber - 1].endTime;
                    DutTxDiffGapEnd = oobBurst[burstNumber].startTime;
                    oobGap[gapNumber] = new OOBGap(gapNumber, DutTxDiffGapStart, DutTxDiffGapEnd, targetOOBResponse, oobSignalCounterCOMINIT);
                    gapNumber = gapNumber + 1;
                }
            }
        }
    }
}

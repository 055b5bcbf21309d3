/*
 * Scans a digitized scope capture for COMINIT bursts on the FUNC4 trace and rejects the capture
 * when too many are found, or when a window with no rising crossing still shows signal above a
 * fixed amplitude. OOBRejectDetection drives the whole flow: it digitizes a wide capture, resets
 * per-run state in InitializeVariables, places the first zoom window and markers in
 * InitializeDisplay, then moves the timebase position forward until the scope reports 2 ms. Each
 * window that has a rising crossing goes to BurstGapVerification, which fills the shared oobBurst
 * and oobGap arrays; the loop then wraps them into a Cust_OOBSignal. The result is reported
 * through OOBRejectStatus and, on rejection, through a config message, not through the step's
 * return value.
 */
namespace Agilent.Velmevio.Apps.SATA6G
{
    #region namespaces
    using System;
    using TestStepLib;
    using AgtAppUtilClass;
    using System.Windows.Forms;

    #endregion namespaces

    #region Agilent.Velmevio.Apps.SATA6G OOBDriveHostASROOBReject  Test Step Class

    /// <summary>
    /// Detect COMINIT signals and reject continuous OOB streams
    /// </summary>
    public class Cust_OOBDriveHostASRCOMINITRejectionDetection : TestStepLib.Steps.TestStep
    {
        #region Class constructor

        /// <summary>
        /// A FUNC4 crossing time above this value sends the scan loop down its no-burst branch
        /// instead of into burst collection.
        /// </summary>
        private const double IllegalValue = 8.999999813669171e+037;
        /// <summary>
        /// Vmax limit of 0.01 on FUNC4, checked only in windows without a rising crossing; any
        /// value above it is rejected as a continuous stream.
        /// </summary>
        private const double OOBSignalLPFPresenceRejectThreshold = 10 * 0.001;
        /// <summary>
        /// ScopeIO is fetched at the start of OOBRejectDetection, so InitializeDisplay and
        /// BurstGapVerification must only run after that point.
        /// </summary>
        private AgtAppUtilClass.Sicl ScopeIO;
        private AgtAppUtilClass.Sicl PulseIO;
        /// <summary>
        /// Shared configuration store that supplies AsyncCOMINITTol and receives the rejection
        /// message.
        /// </summary>
        private Config cfgVar = Config.GetInstance();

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
        /// <summary>
        /// Ordinal of the crossing requested from :MEASure:TVOLt?, where 1 is the first crossing on
        /// screen; BurstGapVerification sets it to the burst index plus one.
        /// </summary>
        private int runningEdgeCounter;
        /// <summary>
        /// Number of COMINIT signals found so far in this run; it is also the next free index in
        /// oobSignal and is passed into every burst and gap.
        /// </summary>
        private int oobSignalCounterCOMINIT;
        private int oobSignalCounterThreshold;
        private int offsetCount;
        /// <summary>
        /// Timebase position in seconds, read back from the scope after each step; the scan ends
        /// once it reaches 0.002.
        /// </summary>
        private double screenOffset;
        private int burstCounter;
        private int gapCounter;

        /// <summary>
        /// Holds up to 150 detections during the scan and is shrunk to the detected count when the
        /// scan finishes.
        /// </summary>
        private Cust_OOBSignal[] oobSignal;
        /// <summary>
        /// oobBurst and oobGap are replaced on every BurstGapVerification call, so they describe
        /// only the most recent COMINIT.
        /// </summary>
        private OOBBurst[] oobBurst;
        private OOBGap[] oobGap;
        private TriggerPulse[] triggerPulse;
        private string triggerPolarity = "+";
        private string diffEdgePolarity = "+";
        private int runningTriggerEdgeCounter = 1;
        private string targetOOBResponse = "";
        /// <summary>
        /// 1 means rejected or not yet completed; 0 means the 2 ms scan finished without exceeding
        /// either limit. Only OOBRejectDetection changes it.
        /// </summary>
        public double OOBRejectStatus = 1;
        private double DutTxDiffSquareLPF2Vpp;

        public Cust_OOBDriveHostASRCOMINITRejectionDetection()
        { }

        /// <summary>
        /// The stored response name is overwritten with "COMINIT" before each burst collection, so
        /// this value never reaches the stored bursts.
        /// </summary>
        public Cust_OOBDriveHostASRCOMINITRejectionDetection(string targetOOBResponse)
        {
            this.targetOOBResponse = targetOOBResponse;
        }

        public Cust_OOBDriveHostASRCOMINITRejectionDetection(double DutTxDiffSquareLPF2Vpp)
        {
            this.DutTxDiffSquareLPF2Vpp = DutTxDiffSquareLPF2Vpp;
        }

        /// <summary>
        /// Always returns true; callers read OOBRejectStatus and the OOBGapVthreshErrorMesssage
        /// config value to get the outcome.
        /// </summary>
        public override bool ImplementPerformStep()
        {
            attemptOOBRejectionDetection();
            return true;
        }

        #endregion Class constructor

        public void attemptOOBRejectionDetection()
        {
            OOBRejectDetection();
        }

        public void InitializeVariables()
        {
            DutTxDiffSquareLPF2TVolt = 0;
            burstCounter = 0;
            gapCounter = 0;
            this.triggerPolarity = "+";
            this.diffEdgePolarity = "+";
            this.runningEdgeCounter = 1;
            this.runningTriggerEdgeCounter = 1;
            oobSignalCounterCOMINIT = 0;
            // Convert.ToInt32 throws if AsyncCOMINITTol is not numeric, and OOBRejectDetection
            // does not catch that exception type.
            oobSignalCounterThreshold = Convert.ToInt32(cfgVar.GetVariable("AsyncCOMINITTol"));
            offsetCount = 0;
            screenOffset = 0;
            // Fixed capacity of 150 signals; the scan loop's threshold check throws once the count
            // passes AsyncCOMINITTol.
            oobSignal = new Cust_OOBSignal[150];
            triggerPulse = new TriggerPulse[150];

        }

        public void InitializeDisplay()
        {
            // Narrows the view to 5 us per division starting at 1 us, so that individual bursts
            // can be measured.
            ScopeIO.Output(":TIMebase:SCALe 5E-6");
            ScopeIO.Output(":TIMebase:POSition 1E-6");
            // The crossing voltage comes from the evaluator variable tVoltVoltagePoint and is used
            // in every FUNC4 edge query in this class.
            DutTxDiffSquareLPF2TVolt = Eval.GetVar("tVoltVoltagePoint");
            // Time of the first rising FUNC4 crossing at that voltage; it seeds
            // DutTxDiffBurstStart, which the scan loop tests first.
            DutTxDiffStartEdge = DutTxDiffBurstStart = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt
                    + "," + "+" + runningEdgeCounter + "," + "FUNC4"));
            ScopeIO.Output(":MARKer:X1Y1source FUNC4");
            ScopeIO.Output(":MARKER:Y1POSITION " + DutTxDiffSquareLPF2TVolt);
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffBurstStart);

            DutTriggerPreviousEdge = 0.0;
            // First rising crossing of CHAN4 through 0 V, shown with marker 2; the scan loop does
            // not refresh these trigger fields.
            DutTriggerCurrentEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + 0 + "," + triggerPolarity
                        + runningTriggerEdgeCounter + "," + "CHAN4"));
            ScopeIO.Output(":MARKer:X2Y2source CHAN4");
            ScopeIO.Output(":MARKER:Y2POSITION " + 0);
            ScopeIO.Output(":MARKER:X2POSITION " + DutTriggerCurrentEdge);
        }

        public void OOBRejectDetection()
        {
            try
            {
                ScopeIO = ZenriVio.Framework.FW.IO.Scope;
                PulseIO = ZenriVio.Framework.FW.IO.GetConnection("pulsegen");
                // A wide capture at 200 us per division is digitized first, and the 3 s pause lets
                // the acquisition finish before zooming in.
                ScopeIO.Output(":TIMebase:SCALe 200E-6");
                ScopeIO.Output(":TIMebase:POSition 0E-6");
                ScopeIO.Output(":DIG");
                System.Threading.Thread.Sleep(3000);
                // Order matters: counters and arrays must be reset and the first crossing queried
                // before the loop tests DutTxDiffBurstStart.
                InitializeVariables();
                InitializeDisplay();
                while (screenOffset < 0.002)
                {
                    // No usable rising crossing in this window: check for a continuous stream,
                    // then page forward.
                    if (DutTxDiffBurstStart > IllegalValue)
                    {
                        double measuredSignalAmp = Convert.ToDouble(ScopeIO.Query(":Measure:Vmax? FUNC4"));
                        if (measuredSignalAmp > OOBSignalLPFPresenceRejectThreshold)
                            throw new OOBInconsistencyException(
                                "Possible OOB Continuous Stream Presence Detected. Detected Func1 OOB Amplitude of Vmax= " +
                                measuredSignalAmp
                                + "mV^2 more than optimized threshold of "
                                + OOBSignalLPFPresenceRejectThreshold
                                + "mV^2. The presence of OOB stream can be verified in lower screen Func1. This threshold does not apply to ASR signals");
                        screenOffset = Convert.ToDouble(ScopeIO.Query(":TIMebase:POSition?"));
                        double screenRange = Convert.ToDouble(ScopeIO.Query(":TIMEBASE:RANGE?"));
                        // Moves forward one full screen minus 10 us of overlap, so a burst that
                        // straddles the boundary is not missed. For example, position 1 us and
                        // range 50 us give a new position of 41 us.
                        double screenOffsetCOMINIT = screenOffset + screenRange - 0.01E-3;
                        ScopeIO.Output(":TIMebase:POSition " + screenOffsetCOMINIT);
                    }
                    else
                    {
                        // Starts the window 5 us before the rising edge just found, so the edge
                        // ordinals in BurstGapVerification count from this COMINIT's first burst.
                        double screenOffsetCOMINIT = DutTxDiffStartEdge - 0.005E-3;
                        ScopeIO.Output(":TIMebase:POSition " + screenOffsetCOMINIT);

                        targetOOBResponse = "COMINIT";

                        BurstGapVerification();
                        // Wraps the oobBurst and oobGap arrays that BurstGapVerification has just
                        // filled; the counter then moves to the next slot.
                        oobSignal[oobSignalCounterCOMINIT] = new Cust_OOBSignal(oobSignalCounterCOMINIT, targetOOBResponse, oobBurst, oobGap);
                        oobSignalCounterCOMINIT++;

                        // With AsyncCOMINITTol set to 3, the fourth detected COMINIT raises the
                        // rejection.
                        if (oobSignalCounterCOMINIT > oobSignalCounterThreshold)
                            throw new OOBInconsistencyException("Number of COMINIT signal detected exceeded threshold. COMINIT Detected: "
                                + oobSignalCounterCOMINIT + " ;COMINIT Threshold: " + oobSignalCounterThreshold
                                + "\nAborted when OOB Signal Counter exceed Threshold");

                        // Index 5 is the sixth and last burst recorded by BurstGapVerification;
                        // the next window starts 5 us after its falling crossing.
                        double lastSignalEndTime = oobBurst[5].endTime;
                        screenOffset = lastSignalEndTime + 0.005E-3;
                        //Monitor for the next burst immediately after 5 us after last detected COMINIT
                        ScopeIO.Output(":TIMebase:POSition " + screenOffset);
                    }

                    // Both branches end here: the first rising crossing in the new window decides
                    // which branch the next pass takes.
                    runningEdgeCounter = 1;
                    DutTxDiffStartEdge = DutTxDiffBurstStart = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + "," + "+"
                                + runningEdgeCounter + "," + "FUNC4"));
                    ScopeIO.Output(":MARKER:Y1POSITION " + DutTxDiffSquareLPF2TVolt);
                    ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffBurstStart);

                    // Reads back the position the scope actually applied, and the while condition
                    // tests that value.
                    screenOffset = Convert.ToDouble(ScopeIO.Query(":TIMEBASE:POSITION?"));
                }

                // Trims unused slots so that oobSignal's length equals the number of COMINITs
                // found.
                Array.Resize(ref oobSignal, oobSignalCounterCOMINIT);

                // Restores the wide view at 200 us per division and position 0.
                ScopeIO.Output(":TIMebase:POSition " + 0.0);
                ScopeIO.Output(":TIMebase:scale 200E-6");

                OOBRejectStatus = 0;
                System.Threading.Thread.Sleep(3000);
            }
            catch (OOBInconsistencyException ose)
            {
                //Add user response message to indicate Gap Voltage window does not converge
                cfgVar.SetVariable("OOBGapVthreshErrorMesssage", ose.Message);
                // Only OOBInconsistencyException is handled here; any other exception leaves
                // OOBRejectStatus unchanged and propagates out of the step.
                OOBRejectStatus = 1;
            }
        }

        /// <summary>
        /// Measures six bursts and the five gaps between them in the current window. Burst n runs
        /// from the nth rising to the nth falling FUNC4 crossing at the threshold voltage.
        /// </summary>
        public void BurstGapVerification()
        {
            // These locals hide the fields of the same name, so the field counters are not
            // advanced here.
            int burstCounter = 0;
            int gapCounter = 0;
            oobBurst = new OOBBurst[6];
            oobGap = new OOBGap[5];
            // Lets the framework stop the test before the burst queries begin.
            CheckForCancel();

            // The first burst is measured before the loop because no gap comes before it.
            runningEdgeCounter = burstCounter + 1;
            ScopeIO.Output(":MARKER:Y1POSITION " + DutTxDiffSquareLPF2TVolt);
            DutTxDiffStartEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + "," + "+"
                        + runningEdgeCounter + "," + "FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffStartEdge);

            DutTxDiffEndEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + "," + "-"
                      + runningEdgeCounter + "," + "FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffEndEdge);
            DutTxDiffBurstStart = DutTxDiffStartEdge;
            DutTxDiffBurstEnd = DutTxDiffEndEdge;
            oobBurst[burstCounter] = new OOBBurst(burstCounter, DutTxDiffBurstStart, DutTxDiffBurstEnd, targetOOBResponse, oobSignalCounterCOMINIT);
             burstCounter++;

            // Covers bursts 2 to 6. Each pass also records a gap from the previous burst's falling
            // crossing to this burst's rising crossing; for example, a burst ending at 2.0 us
            // followed by one starting at 2.1 us gives a gap from 2.0 to 2.1 us.
            for (; burstCounter < 6; burstCounter++)
            {
                runningEdgeCounter = burstCounter + 1;
                DutTxDiffStartEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + "," + "+"
                            + runningEdgeCounter + "," + "FUNC4"));
                ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffStartEdge);

                DutTxDiffEndEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + "," + "-"
                          + runningEdgeCounter + "," + "FUNC4"));
                ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffEndEdge);
                DutTxDiffBurstStart = DutTxDiffStartEdge;
                DutTxDiffBurstEnd = DutTxDiffEndEdge;
                oobBurst[burstCounter] = new OOBBurst(burstCounter, DutTxDiffBurstStart, DutTxDiffBurstEnd, targetOOBResponse, oobSignalCounterCOMINIT);
                //Limit to a maximum of 5 as next gap tolerance will be TPLL
                if (gapCounter < 5)
                {
                    DutTxDiffGapStart = oobBurst[burstCounter - 1].endTime;
                    DutTxDiffGapEnd = oobBurst[burstCounter].startTime;
                    oobGap[gapCounter] = new OOBGap(gapCounter, DutTxDiffGapStart, DutTxDiffGapEnd, targetOOBResponse, oobSignalCounterCOMINIT);
                    gapCounter++;
                    
                }

            }
        }


    }//end of Cust_OOBDriveHostASRCOMINITRejectionDetection
}
#endregion Agilent.Velmevio.Apps.SATA6G OOBDriveHostASROOBReject Test Class

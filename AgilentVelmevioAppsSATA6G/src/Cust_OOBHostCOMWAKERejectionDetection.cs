/*
 * Checks, from a single acquisition, the COMWAKE bursts on the differential function FUNC4 against
 * trigger pulses on CHAN4. OOBResponseDetection digitizes once and then walks the record one
 * trigger pulse at a time. For each pulse it measures the next trigger edge, reads six bursts and
 * five gaps at the threshold voltage, and builds a COMWAKE signal checked against the pulse. It
 * then requires no seventh edge before the pulse end and moves the timebase past it, stopping once
 * the position reaches 2 ms. Counters, edge times and arrays are shared fields reset by
 * InitializeVariables. An OOBInconsistencyException during the walk stores its message in Config
 * and leaves OOBRejectStatus at 1; a completed walk sets 0.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using AgtAppUtilClass;

using TestStepLib;
using TestStepLib.Steps;
namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Implements the detection step verifying that the host rejects COMWAKE signals.
    /// </summary>
    public class Cust_OOBHostCOMWAKERejectionDetection : TestStep
    {
        #region Custom attribute properties

        private const int targetOOBSignalOnScreen = 3;
        /// <summary>
        /// Threshold above which a TVOLt result is treated as no edge found.
        /// </summary>
        private const double IllegalValue = 8.999999813669171E+37;
        private Sicl ScopeIO;
        private Sicl PulseIO;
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
        private double DutTxDiffFirstPosEdgeScreen;
        private double DutTxDiffFirstNegEdgeScreen;
        private double oobSignalTime;
        private double DutTxDiffSquareLPF2TVolt;
        private int burstCounter;
        private int gapCounter;
        /// <summary>
        /// runningEdgeCounter is the 1-based crossing index passed to :MEASure:TVOLt on FUNC4;
        /// runningEdgeMultiplier offsets it by six crossings per signal already counted on screen.
        /// </summary>
        private int runningEdgeMultiplier;
        private int runningEdgeCounter;
        private int oobSignalCounterCOMINIT;
        private int oobSignalCounterCOMWAKE;
        private int oobSignalCounterOnScreen;
        private int speedNegotiationCounter;
        private int totalTriggerEdgeCounter;
        private int offsetCount;
        private double screenOffset;
        private int triggerOutDivisor;
        private double triggerPulseTimeTarget;
        /// <summary>
        /// Result arrays sized to 150 by InitializeVariables and trimmed to their counters after a
        /// completed walk.
        /// </summary>
        private Cust_OOBSignal[] oobSignalCOMINIT;
        private Cust_OOBSignal[] oobSignalCOMWAKE;
        private OOBBurst[] oobBurst;
        private OOBGap[] oobGap;
        private TriggerPulse[] triggerPulse;
        private SpeedNegotiation[] speedNegotiation;
        private double DutTxDiffSquareLPF2Vpp;
        private int currentOOBCountRespectToType;

        Config cfgVar = Config.GetInstance();

        /// <summary>
        /// Sign prefixes for the TVOLt edge argument, e.g. "+" with index 1 gives "+1", the first
        /// rising crossing in view.
        /// </summary>
        private string triggerPolarity = "+";
        private string diffEdgePolarity = "+";
        private int runningTriggerEdgeCounter = 1;
        private bool throwOOBError = true;

        private string targetOOBResponse = "";

        #endregion

        #region Custom public data accessors


        /// <summary>
        /// Starts at 1, becomes 0 only when the walk completes, and is set back to 1 on an
        /// inconsistency.
        /// </summary>
        public double OOBRejectStatus = 1;


        #endregion
        /// <summary>
        /// Default constructor.
        /// </summary>
        public Cust_OOBHostCOMWAKERejectionDetection()
            : base()
        {
        }

        /// <summary>
        /// Constructs and initializes a new instance of Cust_OOBHostCOMWAKERejectionDetection
        /// </summary>
        /// <param name="targetOOBResponse">The OOB signal type to detect.</param>		
        public Cust_OOBHostCOMWAKERejectionDetection(string targetOOBResponse)
            : base()
        {    
            // Stored, but OOBResponseDetection sets targetOOBResponse to "COMWAKE" on each pass
            // before anything reads it.
            this.targetOOBResponse = targetOOBResponse;
        }

        #region ImplementPerformStep
        /// <summary>
        /// ImplementPerformStep is the main function that is called by the step engine
        /// to run the TestStep and perform verifications
        /// execution of the step
        /// </summary>

        public override bool ImplementPerformStep()
        {
            attemptOOBResponseDetection();
            // Always returns true; the outcome is reported through OOBRejectStatus and the Config
            // error message.
            return true;
        }

        #endregion


        #region CustomMethods

        public void attemptOOBResponseDetection()
        {
            OOBResponseDetection();
        }

        public void InitializeVariables()
        {
            // Must run before InitializeDisplay, which reloads the threshold voltage that is
            // zeroed here. The arrays get a fixed capacity of 150, so at most 150 trigger pulses
            // can be stored per walk.
            DutTxDiffSquareLPF2TVolt = 0;       
            burstCounter = 0;
            gapCounter = 0;
            triggerPolarity = "+";
            diffEdgePolarity = "+";
            DutTriggerCurrentEdge = 0;
            DutTriggerPreviousEdge = 0;
            
            runningEdgeMultiplier = 0;
            runningEdgeCounter = 1;
            runningTriggerEdgeCounter = 1;
            oobSignalCounterCOMINIT = 0;
            oobSignalCounterCOMWAKE = 0;
            speedNegotiationCounter = 0;
            oobSignalCounterOnScreen = 0;
            totalTriggerEdgeCounter = 0;
            currentOOBCountRespectToType = 0;

            offsetCount = 0;
            screenOffset = 0;
            throwOOBError = true;

            oobSignalCOMINIT = new Cust_OOBSignal[150];
            oobSignalCOMWAKE = new Cust_OOBSignal[150];
            speedNegotiation = new SpeedNegotiation[150];
            triggerPulse = new TriggerPulse[150];

        }

        public void InitializeDisplay()
        {

            ScopeIO.Output(":TIMebase:SCALe 15E-6");
            ScopeIO.Output(":TIMebase:POSition 1E-6");

            DutTxDiffSquareLPF2TVolt = base.Eval.GetVar("tVoltVoltagePoint");
            triggerOutDivisor = Convert.ToInt32(base.Eval.GetVar("CurrentTriggerOutDivisor"));
            // Expected trigger-pulse length in seconds, i.e. divisor periods of 1/1.5E+9 s;
            // divisor 3000 gives 2E-6 s. Each TriggerPulse receives it.
            triggerPulseTimeTarget = triggerOutDivisor * 1 / 1.5E+9;
        }

        public void FirstResponsePolarityScrollScreen()
        {

            // Finds the first rising and first falling FUNC4 crossings at the threshold, putting
            // marker X1 on each. A missing one throws; if the falling crossing comes first, the
            // timebase moves to 100 ns past it.
            ScopeIO.Output(":MARKer:X1Y1source FUNC4");
            ScopeIO.Output(":MARKER:Y1POSITION " + DutTxDiffSquareLPF2TVolt);

            DutTxDiffFirstPosEdgeScreen = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+1,FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffFirstPosEdgeScreen);

            DutTxDiffFirstNegEdgeScreen = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-1,FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffFirstNegEdgeScreen);

            if (DutTxDiffFirstPosEdgeScreen > IllegalValue || (DutTxDiffFirstNegEdgeScreen) > IllegalValue)
            {
                throw new OOBInconsistencyException("First positive edge and negative edge not detected on screen. Possible Failure, exiting!");
            }

            if (DutTxDiffFirstNegEdgeScreen < DutTxDiffFirstPosEdgeScreen)
            {
                ScopeIO.Output(":TIMebase:POSition " + (DutTxDiffFirstNegEdgeScreen + 0.0000001));
            }
        }

        public void OOBResponseDetection()
        {
            try
            {
                // No other :DIG is sent during the walk, so every measurement below comes from
                // this one acquisition taken at 200 us/div.
                ScopeIO = ZenriVio.Framework.FW.IO.Scope;
                PulseIO = ZenriVio.Framework.FW.IO.GetConnection("pulsegen");

                ScopeIO.Output(":TIMebase:SCALe 200E-6");
                ScopeIO.Output(":TIMebase:POSition 0E-6");

                ScopeIO.Output(":DIG");
                // Waits three seconds after :DIG before anything is queried.
                System.Threading.Thread.Sleep(3000);

                // Variables are reset first, then display setup loads the threshold voltage and
                // trigger target that every measurement below uses.
                InitializeVariables();
                InitializeDisplay();

                // Ends when the position read back from the scope reaches 2E-3 s; each pass moves
                // the position to 300 ns past the current trigger pulse end.
                while (screenOffset < 0.002)
                {

                    VerifyFirstEdgeExists();

                    // Indexes restart at each new screen position: the on-screen count returns to
                    // 0 and the trigger index to 1, so the trigger edge is the first rising CHAN4
                    // crossing of 0 V in view. The previous pass's edge (0 on the first pass) is
                    // kept for the TriggerPulse built next.
                    oobSignalCounterOnScreen = 0;
                    DutTriggerPreviousEdge = DutTriggerCurrentEdge;
                    DutTriggerCurrentEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? 0," + triggerPolarity + runningTriggerEdgeCounter + ",CHAN4"));
                    ScopeIO.Output(":MARKer:X2Y2source CHAN4");
                    ScopeIO.Output(":MARKER:Y2POSITION 0");
                    ScopeIO.Output(":MARKER:X2POSITION " + DutTriggerCurrentEdge);

                    triggerPulse[totalTriggerEdgeCounter] = new TriggerPulse(DutTriggerPreviousEdge, DutTriggerCurrentEdge, runningEdgeCounter, triggerPulseTimeTarget);

                    // Forcing COMWAKE makes DetermineOOBCountType use the COMWAKE counter as this
                    // signal's index for its bursts and gaps.
                    targetOOBResponse = "COMWAKE";  
                    DetermineOOBCountType();
                    BurstGapVerification();
                    oobSignalCOMWAKE[oobSignalCounterCOMWAKE] = new Cust_OOBSignal(oobSignalCounterCOMWAKE, targetOOBResponse, oobBurst, oobGap);                  
                    oobSignalCOMWAKE[oobSignalCounterCOMWAKE].VerifyOOBSignalWithinTriggerPulse(triggerPulse[totalTriggerEdgeCounter].startTrigEdge, triggerPulse[totalTriggerEdgeCounter].endTrigEdge);

                    // BurstGapVerification leaves runningEdgeCounter at 6 (offset 0, last burst
                    // index 5, plus 1), so after this increment VerifyNoEdgeOccurence queries the
                    // seventh rising and falling crossings.
                    oobSignalCounterCOMWAKE++;
                    oobSignalCounterOnScreen++;
                    runningEdgeCounter++;

                    VerifyNoEdgeOccurence();

                    double newPositionBasedOnTriggerEdge = triggerPulse[totalTriggerEdgeCounter].endTrigEdge;
                    ScopeIO.Output(":TIMebase:POSition " + (newPositionBasedOnTriggerEdge + 0.0000003)); //go to next trigger edge. offset applied to eliminate any measurement error
               
                    // The position is read back rather than computed, so screenOffset holds the
                    // value the scope actually applied.
                    screenOffset = Convert.ToDouble(ScopeIO.Query(":TIMEBASE:POSITION?"));
                    runningTriggerEdgeCounter = 1;
                    totalTriggerEdgeCounter++;
                }

                // In this walk only the COMWAKE and trigger-pulse counters advance, so the COMINIT
                // and speed-negotiation arrays are trimmed to empty.
                System.Array.Resize<Cust_OOBSignal>(ref oobSignalCOMINIT, oobSignalCounterCOMINIT);
                System.Array.Resize<Cust_OOBSignal>(ref oobSignalCOMWAKE, oobSignalCounterCOMWAKE);
                System.Array.Resize<SpeedNegotiation>(ref speedNegotiation, speedNegotiationCounter);
                System.Array.Resize<TriggerPulse>(ref triggerPulse, totalTriggerEdgeCounter);

                ScopeIO.Output(":TIMebase:POSition 0");
                ScopeIO.Output(":TIMebase:scale 200E-6");

                OOBRejectStatus = 0;
                System.Threading.Thread.Sleep(3000);
            }
            catch (OOBInconsistencyException check)
            {
                // Only OOBInconsistencyException is caught here; any other exception leaves this
                // method with OOBRejectStatus unchanged.
                cfgVar.SetVariable("OOBGapVthreshErrorMesssage", check.Message);
                OOBRejectStatus = 1;
            }
        }

        public void SpeedNegotiationVerification()
        {
            // Records the rising and falling threshold crossings at runningEdgeCounter as the next
            // speed-negotiation entry; the 150-entry capacity bounds how many can be recorded.
            DutTxDiffStartEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+" + runningEdgeCounter + ",FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffStartEdge);

            DutTxDiffEndEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-" + runningEdgeCounter + ",FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffEndEdge);

            speedNegotiation[speedNegotiationCounter] = new SpeedNegotiation(DutTxDiffStartEdge, DutTxDiffEndEdge, speedNegotiationCounter);

            speedNegotiationCounter++;

        }

        public void VerifyFirstEdgeExists()
        {

            ScopeIO.Output(":MARKer:X1Y1source FUNC4");

            ScopeIO.Output(":MARKER:Y1POSITION " + DutTxDiffSquareLPF2TVolt);

            DutTxDiffFirstPosEdgeScreen = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+1,FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffFirstPosEdgeScreen);

            DutTxDiffFirstNegEdgeScreen = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-1,FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffFirstNegEdgeScreen);

            // Both a rising and a falling crossing must be present on the current screen; a
            // missing one, reported above IllegalValue, throws and ends the walk.
            if (DutTxDiffFirstPosEdgeScreen > IllegalValue || (DutTxDiffFirstNegEdgeScreen) > IllegalValue)
            {
                throw new OOBInconsistencyException("First positive edge and negative edge not detected on screen. Possible Failure, exiting!");
            }


        }

        public void VerifyNoEdgeOccurence()
        {
            DutTxDiffStartEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+" + runningEdgeCounter + ",FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffStartEdge);

            DutTxDiffEndEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-" + runningEdgeCounter + ",FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffEndEdge);

            // A rising or falling crossing at runningEdgeCounter before the trigger pulse end
            // means an extra edge and throws. A missing crossing, which the code treats as a value
            // above IllegalValue, counts as later than the pulse end and passes.
            if (DutTxDiffStartEdge < triggerPulse[totalTriggerEdgeCounter].endTrigEdge || DutTxDiffEndEdge < triggerPulse[totalTriggerEdgeCounter].endTrigEdge)
            {
                throw new OOBInconsistencyException("No Rising or Falling Edge should be detected after COMINIT verification. Possible occurence of COMWAKE or Speed Negotiation Sequence");
            }
        }

        public void BurstGapVerification()
        {
            // Locals shadow the fields of the same names, so each call starts at burst 0 and gap 0
            // and leaves those fields untouched.
            int burstCounter = 0;
            int gapCounter = 0;


            oobBurst = new OOBBurst[6];
            oobGap = new OOBGap[5];

            CheckForCancel();
            // Crossings are numbered past the signals already counted on screen, six per signal: a
            // count of 0 uses crossings 1 to 6, and a count of 1 would use 7 to 12. CheckForCancel
            // gives the user a chance to stop before any query.
            runningEdgeMultiplier = oobSignalCounterOnScreen * 6;
            runningEdgeCounter = runningEdgeMultiplier + burstCounter + 1;
            ScopeIO.Output(":MARKER:Y1POSITION " + DutTxDiffSquareLPF2TVolt);

            DutTxDiffStartEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+" + runningEdgeCounter + ",FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffStartEdge);

            DutTxDiffEndEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-" + runningEdgeCounter + ",FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffEndEdge);


            DutTxDiffBurstStart = DutTxDiffStartEdge;
            DutTxDiffBurstEnd = DutTxDiffEndEdge;
            oobBurst[burstCounter] = new OOBBurst(burstCounter, DutTxDiffBurstStart, DutTxDiffBurstEnd, targetOOBResponse, currentOOBCountRespectToType);

            burstCounter++;


            for (; burstCounter < 6; burstCounter++)
            {
                runningEdgeCounter = runningEdgeMultiplier + burstCounter + 1;

                DutTxDiffStartEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+" + runningEdgeCounter + ",FUNC4"));
                ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffStartEdge);

                DutTxDiffEndEdge = Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-" + runningEdgeCounter + ",FUNC4"));
                ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffEndEdge);

                DutTxDiffBurstStart = DutTxDiffStartEdge;
                DutTxDiffBurstEnd = DutTxDiffEndEdge;

                oobBurst[burstCounter] = new OOBBurst(burstCounter, DutTxDiffBurstStart, DutTxDiffBurstEnd, targetOOBResponse, currentOOBCountRespectToType);


                // Gap i runs from the end of burst i to the start of burst i+1, so six bursts give
                // five gaps. For example, burst 0 ending at 1.0E-6 s and burst 1 starting at
                // 1.3E-6 s give gap 0 those two times.
                if (gapCounter < 5)
                {
                    DutTxDiffGapStart = oobBurst[burstCounter - 1].endTime;
                    DutTxDiffGapEnd = oobBurst[burstCounter].startTime;
                    oobGap[gapCounter] = new OOBGap(gapCounter, DutTxDiffGapStart, DutTxDiffGapEnd, targetOOBResponse, currentOOBCountRespectToType, throwOOBError);
                    gapCounter++;
                }

            }

        }

        public void DetermineOOBCountType()
        {
            // Any other target leaves the current index unchanged.
            if (this.targetOOBResponse == "COMINIT")
            {
                this.currentOOBCountRespectToType = oobSignalCounterCOMINIT;
            }
            else if (this.targetOOBResponse == "COMWAKE")
            {
                this.currentOOBCountRespectToType = oobSignalCounterCOMWAKE;
            }
        }
    }

        #endregion

}

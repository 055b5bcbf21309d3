/*
 * Scans about 2 ms of acquired out-of-band signalling. For each trigger pulse it records one
 * COMINIT signal and one COMWAKE signal, each of six bursts and five gaps, plus one
 * speed-negotiation interval. OOBResponseDetection drives everything: it acquires once, resets
 * state and zooms the timebase. It then repeats a cycle: align the screen on a rising edge,
 * measure the trigger edge on channel 4, measure bursts on FUNC4 through BurstGapVerification, and
 * step the timebase past the trigger pulse. Counters and arrays are fields shared by all methods,
 * so InitializeVariables and InitializeDisplay must run before the loop.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Threading;
using AgtAppUtilClass;
using ZenriVio.Framework;
using ZenriVio.Framework.ATFDefines;
using TestStepLib;
using TestStepLib.Steps;
using Steps = TestStepLib.Steps;
using Agilent.Velmevio.Apps.SATA6G;

namespace Agilent.Velmevio.Apps.SATA6G
{
    public class Cust_OOBDriveCOMWAKEResponseDetection : Steps.TestStep
    {
        /// <summary>
        /// Signals counted per screen; sizes oobBurst to 6 entries and oobGap to 5.
        /// </summary>
        const int targetOOBSignalOnScreen = 3;
        /// <summary>
        /// An edge-time query that returns more than this means the scope found no such edge.
        /// </summary>
        const double IllegalValue = 9.0E+37f; //defined by APPdev. never change
        Config cfgVar = Config.GetInstance();
        string targetOOBResponse = "";

        // Connection to Scope
        Sicl ScopeIO, PulseIO;
        // Variables used to store Values returned by Scope.
        double DutTxDiffStartEdge, DutTxDiffEndEdge, DutTxDiffBurstStart, DutTxDiffBurstEnd, DutTxDiffGapStart, DutTxDiffGapEnd;
        private double DutTriggerCurrentEdge = 0, DutTriggerPreviousEdge, DutTriggerOffsetEdge, DutTriggerTimeBtwTrigger;
        private double DutTxDiffFirstPosEdgeScreen = 0, DutTxDiffFirstNegEdgeScreen = 0, oobSignalTime;
        string triggerPolarity = "+";
        string diffEdgePolarity = "+";
        int burstCounter = 0, gapCounter = 0, runningEdgeMultiplier = 0, runningEdgeCounter = 1;
        int runningTriggerEdgeCounter = 1, oobSignalCounterCOMINIT = 0, oobSignalCounterCOMWAKE = 0, oobSignalCounterOnScreen = 0, speedNegotiationCounter = 0, totalTriggerEdgeCounter = 0, offsetCount=0;
        private double DutTxDiffSquareLPF2TVolt = 0;
        private double DutTxDiffSquareLPF2Vpp;
        /// <summary>
        /// Starts at 1 and is set to 0 only when the whole scan completes; an
        /// OOBInconsistencyException leaves it at 1.
        /// </summary>
        public double OOBResponseStatus = 1.0;
        double screenOffset=0.0, triggerPulseTimeTarget;
        int triggerOutDivisor, currentOOBCountRespectToType = 0;
        Cust_OOBSignal[] oobSignalCOMINIT, oobSignalCOMWAKE;
        OOBBurst[] oobBurst;
        OOBGap[] oobGap;
        TriggerPulse[] triggerPulse;
        SpeedNegotiation[] speedNegotiation;

        public Cust_OOBDriveCOMWAKEResponseDetection()
        { }

        /// <summary>
        /// The value passed here is overwritten in the scan loop, which sets COMINIT and then
        /// COMWAKE before each use.
        /// </summary>
        public Cust_OOBDriveCOMWAKEResponseDetection(string targetOOBResponse)
        {
            this.targetOOBResponse = targetOOBResponse;
        }

        /// <summary>
        /// Always returns true; the outcome is in OOBResponseStatus. Exceptions other than
        /// OOBInconsistencyException propagate out of this call.
        /// </summary>
        public override bool ImplementPerformStep()
        {
            attemptOOBResponseDetection();
            return (true);
        }

        public void attemptOOBResponseDetection()
        {
            OOBResponseDetection();
        }



        /// <summary>
        /// Must run before each scan: these arrays are recreated with 150 slots each and filled by
        /// index from the counters reset here. oobBurst and oobGap are instead created per signal
        /// in BurstGapVerification.
        /// </summary>
        public void InitializeVariables()
        {
            DutTxDiffSquareLPF2TVolt = 0;
            burstCounter = 0;
            gapCounter = 0;
            triggerPolarity = "+";
            diffEdgePolarity = "+";
            DutTriggerCurrentEdge = 0.0;
            DutTriggerPreviousEdge = 0.0;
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
            oobSignalCOMINIT = new Cust_OOBSignal[150];
            oobSignalCOMWAKE = new Cust_OOBSignal[150];
            speedNegotiation = new SpeedNegotiation[150];
            triggerPulse = new TriggerPulse[150];

        }

        /// <summary>
        /// Zooms to 14 µs per division and reads the threshold voltage and the trigger-out divisor
        /// from the engine. For example, a divisor of 64 gives a trigger-pulse time target of 64 ×
        /// 6.6667E-10 ≈ 4.267E-8 s.
        /// </summary>
        public void InitializeDisplay()
        {

            ScopeIO.Output(":TIMebase:SCALe 14E-6");
            ScopeIO.Output(":TIMebase:POSition 1E-6");
            DutTxDiffSquareLPF2TVolt = Eval.GetVar("tVoltVoltagePoint");
            triggerOutDivisor = System.Convert.ToInt32(Eval.GetVar("CurrentTriggerOutDivisor"));
            triggerPulseTimeTarget = triggerOutDivisor * (6.666666666666666E-10);
        }

        /// <summary>
        /// Finds the first rising and the first falling threshold crossing of FUNC4 on screen. If
        /// the falling edge comes first, the timebase moves to 100 ns after it, so later edge
        /// counts start at a rising edge. The marker commands only show the positions found.
        /// </summary>
        public void FirstResponsePolarityScrollScreen()
        {

            ScopeIO.Output(":MARKer:X1Y1source FUNC4");
            ScopeIO.Output(":MARKER:Y1POSITION " + DutTxDiffSquareLPF2TVolt);
            DutTxDiffFirstPosEdgeScreen = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+1,FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffFirstPosEdgeScreen);
            DutTxDiffFirstNegEdgeScreen = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-1,FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffFirstNegEdgeScreen);
            // A missing edge of either polarity throws; OOBResponseDetection catches this and sets
            // status 1.
            if (DutTxDiffFirstPosEdgeScreen > IllegalValue || DutTxDiffFirstNegEdgeScreen > IllegalValue)
            {
                throw new OOBInconsistencyException("First positive edge and negative edge not detected on screen. Possible Failure, exiting!");
            }
            if (DutTxDiffFirstNegEdgeScreen < DutTxDiffFirstPosEdgeScreen)
            {
                ScopeIO.Output(":TIMebase:POSition " + (DutTxDiffFirstNegEdgeScreen + 1E-07));
            }
        }

        public void OOBResponseDetection()
        {
            try
            {
                ScopeIO = FW.IO.Scope;
                PulseIO = FW.IO.GetConnection("pulsegen");

                ScopeIO.Output(":TIMebase:SCALe 200E-6");
                ScopeIO.Output(":TIMebase:POSition 0E-6");
                // Takes one single acquisition; the 3 s pause gives it time to finish before
                // display setup and edge queries begin.
                ScopeIO.Output(":DIG");
                Thread.Sleep(3000);
                InitializeVariables();
                InitializeDisplay();
                // Each pass handles one trigger pulse. The loop ends once the timebase position
                // read back at the bottom of the pass reaches 0.002 s.
                while (screenOffset < 0.002)
                {
                    // Reset on each pass, so BurstGapVerification starts COMINIT at edge pair 1
                    // and COMWAKE at edge pair 7 of the current screen.
                    oobSignalCounterOnScreen = 0;
                    FirstResponsePolarityScrollScreen();

                    DutTriggerPreviousEdge = DutTriggerCurrentEdge;
                    // runningTriggerEdgeCounter is 1 on every pass, so this is the first rising 0
                    // V crossing on CHAN4 after the screen shift. Paired with the previous pass's
                    // edge it forms one TriggerPulse; the first pulse starts at 0.
                    DutTriggerCurrentEdge = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? 0," + triggerPolarity + runningTriggerEdgeCounter + ",CHAN4"));
                    triggerPulse[totalTriggerEdgeCounter] = new TriggerPulse(DutTriggerPreviousEdge, DutTriggerCurrentEdge, runningEdgeCounter, triggerPulseTimeTarget);
                    ScopeIO.Output(":MARKer:X2Y2source CHAN4");
                    ScopeIO.Output(":MARKER:Y1POSITION " + 0);
                    ScopeIO.Output(":MARKER:X2POSITION " + DutTriggerCurrentEdge);
                    targetOOBResponse = "COMINIT";
                    // DetermineOOBCountType must run before BurstGapVerification so the bursts and
                    // gaps carry the COMINIT index.
                    DetermineOOBCountType();
                    BurstGapVerification();
                    oobSignalCOMINIT[oobSignalCounterCOMINIT] = new Cust_OOBSignal(oobSignalCounterCOMINIT, targetOOBResponse, oobBurst, oobGap);
                    oobSignalCOMINIT[oobSignalCounterCOMINIT].VerifyOOBSignalWithinTriggerPulse(triggerPulse[totalTriggerEdgeCounter].startTrigEdge, triggerPulse[totalTriggerEdgeCounter].endTrigEdge);
                    oobSignalCounterCOMINIT++;
                    oobSignalCounterOnScreen++;

                    targetOOBResponse = "COMWAKE";
                    DetermineOOBCountType();
                    BurstGapVerification();
                    oobSignalCOMWAKE[oobSignalCounterCOMWAKE] = new Cust_OOBSignal(oobSignalCounterCOMWAKE, targetOOBResponse, oobBurst, oobGap);
                    oobSignalCOMWAKE[oobSignalCounterCOMWAKE].VerifyOOBSignalWithinTriggerPulse(triggerPulse[totalTriggerEdgeCounter].startTrigEdge, triggerPulse[totalTriggerEdgeCounter].endTrigEdge);
                    oobSignalCounterCOMWAKE++;
                    oobSignalCounterOnScreen++;
                    // After the COMWAKE pass, runningEdgeCounter is 6 + 5 + 1 = 12; this makes it
                    // 13, the edge pair SpeedNegotiationVerification measures.
                    runningEdgeCounter++;

                    SpeedNegotiationVerification();

                    oobSignalTime = triggerPulse[totalTriggerEdgeCounter].endTrigEdge;
                    // Shifts the view to 300 ns past the end of this trigger pulse for the next
                    // pass.
                    ScopeIO.Output(":TIMebase:POSition " + (oobSignalTime + 3E-07));

                    screenOffset = System.Convert.ToDouble(ScopeIO.Query(":TIMEBASE:POSITION?"));
                    runningTriggerEdgeCounter = 1;
                    totalTriggerEdgeCounter++;
                }
                // Trims each array to the entries actually filled, so readers see only measured
                // items.
                Array.Resize<Cust_OOBSignal>(ref oobSignalCOMINIT, oobSignalCounterCOMINIT);
                Array.Resize<Cust_OOBSignal>(ref oobSignalCOMWAKE, oobSignalCounterCOMWAKE);
                Array.Resize<SpeedNegotiation>(ref speedNegotiation, speedNegotiationCounter);
                Array.Resize<TriggerPulse>(ref triggerPulse, totalTriggerEdgeCounter);
                ScopeIO.Output(":TIMebase:POSition 0");
                ScopeIO.Output(":TIMebase:scale 200E-6");
                OOBResponseStatus = 0;
                Thread.Sleep(3000);
            }
            catch (OOBInconsistencyException e)
            {
                // The message is kept in a config variable and the scan stops with status 1. The
                // arrays keep their 150-slot length in this path.
                cfgVar.SetVariable("OOBGapVthreshErrorMesssage", e.Message);
                OOBResponseStatus = 1;
            }
        }

        /// <summary>
        /// Records the interval from the rising to the falling threshold crossing numbered
        /// runningEdgeCounter on FUNC4 (edge 13 after a normal pass) as one SpeedNegotiation entry.
        /// </summary>
        public void SpeedNegotiationVerification()
        {
            DutTxDiffStartEdge = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+" + runningEdgeCounter + ",FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffStartEdge);
            DutTxDiffEndEdge = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-" + runningEdgeCounter + ",FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffEndEdge);
            speedNegotiation[speedNegotiationCounter] = new SpeedNegotiation(DutTxDiffStartEdge, DutTxDiffEndEdge, speedNegotiationCounter);
            speedNegotiationCounter++;
        }

        /// <summary>
        /// Measures six bursts as rising-to-falling crossing pairs on FUNC4, numbered from
        /// runningEdgeMultiplier + 1: pairs 1–6 when oobSignalCounterOnScreen is 0, pairs 7–12 when
        /// it is 1. Gap k runs from the end of burst k to the start of burst k+1, giving five gaps.
        /// Each call allocates fresh arrays, so every Cust_OOBSignal keeps its own bursts and gaps.
        /// </summary>
        public void BurstGapVerification()
        {
            int runCount = 0, gapCount = 0;
            oobBurst = new OOBBurst[targetOOBSignalOnScreen * 2];
            oobGap = new OOBGap[targetOOBSignalOnScreen * 2 - 1];
            CheckForCancel();

            runningEdgeMultiplier = oobSignalCounterOnScreen * 6;
            runningEdgeCounter = runningEdgeMultiplier + runCount + 1;
            ScopeIO.Output(":MARKER:Y1POSITION " + DutTxDiffSquareLPF2TVolt);
            DutTxDiffStartEdge = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+" + runningEdgeCounter + ",FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffStartEdge);
            DutTxDiffEndEdge = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-" + runningEdgeCounter + ",FUNC4"));
            ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffEndEdge);
            DutTxDiffBurstStart = DutTxDiffStartEdge;
            DutTxDiffBurstEnd = DutTxDiffEndEdge;
            // The first burst is measured before the loop because no earlier burst exists to form
            // a gap with.
            oobBurst[runCount] = new OOBBurst(runCount, DutTxDiffBurstStart, DutTxDiffBurstEnd, targetOOBResponse, currentOOBCountRespectToType);
            runCount++;
            while (runCount < 6)
            {
                runningEdgeCounter = runningEdgeMultiplier + runCount + 1;
                DutTxDiffStartEdge = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+" + runningEdgeCounter + ",FUNC4"));
                ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffStartEdge);
                DutTxDiffEndEdge = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-" + runningEdgeCounter + ",FUNC4"));
                ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffEndEdge);
                DutTxDiffBurstStart = DutTxDiffStartEdge;
                DutTxDiffBurstEnd = DutTxDiffEndEdge;
                oobBurst[runCount] = new OOBBurst(runCount, DutTxDiffBurstStart, DutTxDiffBurstEnd, targetOOBResponse, currentOOBCountRespectToType);

                // Keeps gapCount within the five-entry oobGap array.
                if (gapCount < (targetOOBSignalOnScreen*2-1)) {

                    DutTxDiffGapStart = oobBurst[runCount-1].endTime;
                    DutTxDiffGapEnd = oobBurst[runCount].startTime;
                    oobGap[gapCount] = new OOBGap(gapCount, DutTxDiffGapStart, DutTxDiffGapEnd, targetOOBResponse, currentOOBCountRespectToType);
                    gapCount++;
                }
                runCount++;
            }
        }



        /// <summary>
        /// Picks the index within the current type, so COMINIT and COMWAKE entries are each
        /// numbered from 0 independently.
        /// </summary>
        public void DetermineOOBCountType()
        {
            if (targetOOBResponse == "COMINIT")
            {
                currentOOBCountRespectToType = oobSignalCounterCOMINIT;
            }
            else if (targetOOBResponse == "COMWAKE")
            {
                currentOOBCountRespectToType = oobSignalCounterCOMWAKE;
            }
        }

    }
}

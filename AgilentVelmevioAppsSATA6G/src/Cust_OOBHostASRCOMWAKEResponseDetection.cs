/*
 * Steps a scope through a long capture and records, for each trigger pulse, the timing of six
 * differential bursts, the five gaps between them, and one extra edge pair. OOBResponseDetection
 * drives the loop. Each pass first checks the polarity of the first response on screen and then
 * measures the current trigger edge. Next, BurstGapVerification fills oobBurst and oobGap, which
 * are bundled into a Cust_OOBSignal and checked against the trigger window. The pass ends by
 * recording the edge pair and moving the timebase just past that trigger. Counters and arrays are
 * shared fields, so InitializeVariables and InitializeDisplay must run before the loop.
 */
using System;

using TestStepLib.Steps;
using TestStepLib;
using AgtAppUtilClass;

using Agilent.Velmevio.Apps.SATA6G;

namespace Agilent.Velmevio.Apps.SATA6G
{
	/// <summary>
	/// Derived class from TestStep, callable from the test flow panel
	/// </summary>
	public class Cust_OOBHostASRCOMWAKEResponseDetection : TestStep
	{
		/// <summary>
		/// Private Member Variables
		/// </summary>
		private AgtAppUtilClass.Sicl ScopeIO;
		/// <summary>
		/// Pulse generator connection is opened with the scope but not queried by the loop shown
		/// here.
		/// </summary>
		private AgtAppUtilClass.Sicl PulseIO;
		private TestStepLib.Config cfgVar = TestStepLib.Config.GetInstance();

		private double DutTxDiffStartEdge;
		private double DutTxDiffEndEdge;

		private double DutTxDiffBurstStart;
		private double DutTxDiffBurstEnd;

		private double DutTxDiffGapStart;
		private double DutTxDiffGapEnd;

		private double DutTriggerCurrentEdge;
    private double DutTriggerPreviousEdge;
    private double DutTriggerOffsetEdge;
    /// <summary>
    /// Previous and current edges are carried between loop passes, so each TriggerPulse spans from
    /// the last pass's edge to this one's.
    /// </summary>
    private double DutTriggerTimeBtwTrigger;

		/// <summary>
		/// Polarity strings are concatenated directly with an edge number, so "+" with edge 1 forms
		/// the query argument "+1".
		/// </summary>
		private string triggerPolarity = "+";
		private string diffEdgePolarity = "+";

		private double DutTxDiffSquareLPF2TVolt;
		private double DutTxDiffSquareLPF2Vpp;

    private const int targetOOBSignalOnScreen = 3;
		private int burstCounter;
		private int gapCounter;
		/// <summary>
		/// Starting edge index for a signal's bursts, computed as six edges per signal already on
		/// screen.
		/// </summary>
		private int runningEdgeMultiplier;

		private double DutTxDiffFirstPosEdgeScreen;
		private double DutTxDiffFirstNegEdgeScreen;
		private double DutTxDiffFirstPosNegDeviation;
		private int runningEdgeCounter;
		private int runningTriggerEdgeCounter = 1;

		private int oobSignalCounterCOMINIT;
		private int oobSignalCounterCOMWAKE;
		private int oobSignalCounter;
		private int oobSignalCounterOnScreen;
		private int speedNegotiationCounter;
		private int totalTriggerEdgeCounter;
		/// <summary>
		/// Static, so the value is shared by every instance, and each run resets it to zero.
		/// </summary>
		private static int prevOOBResponse;

		private Cust_OOBSignal[] oobSignalCOMINIT;
		private Cust_OOBSignal[] oobSignalCOMWAKE;
		private Cust_OOBSignal[] oobSignal;
		private OOBBurst[] oobBurst;
    private OOBGap[] oobGap;
		private TriggerPulse[] triggerPulse;
		private SpeedNegotiation[] speedNegotiation;
    
		private bool throwOOBError = true;

		private string targetOOBResponse = "";
		
    /// <summary>
    /// Stays 1 unless a full pass completes, so a failed or interrupted detection still reads as 1.
    /// </summary>
    public double OOBResponseStatus = 1;

		/// <summary>
		/// Edge queries returning more than this are treated as "edge not found".
		/// </summary>
		private const double IllegalValue = 8.999999813669171E+37;
		private double firstMeasuredDutTxDiffFirstNegEdgeScreen;

    private double oobSignalTime;
		
		private int offsetCount;
		private double screenOffset;

    private int triggerOutDivisor;
    private double triggerPulseTimeTarget;
		

		/// <summary>
		/// Constructor
		/// </summary>
		public Cust_OOBHostASRCOMWAKEResponseDetection() : base()
		{
			//Empty Constructor
		}

		public Cust_OOBHostASRCOMWAKEResponseDetection(string targetOOBResponse)
		{
			// Passed on unchanged to every OOBBurst, OOBGap and Cust_OOBSignal built during
			// detection; the parameterless constructor leaves it empty.
			this.targetOOBResponse = targetOOBResponse;
		}

		/// <summary>
		/// ImplementPerformStep. All Test Step classes require this method.
		/// </summary>
		/// <returns>Bool success</returns>
		public override bool ImplementPerformStep()
		{
			attemptOOBResponseDetection();
			// Returns true even when detection hit an inconsistency; the outcome is only in
			// OOBResponseStatus and the config message.
			return true;
		}

		public void attemptOOBResponseDetection()
		{	
			OOBResponseDetection();
		}

		public void InitializeVariables()
    { 
      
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
			oobSignalCounter = 0;
			speedNegotiationCounter = 0;
			oobSignalCounterOnScreen = 0;
			totalTriggerEdgeCounter = 0;
			prevOOBResponse = 0;

			DutTxDiffFirstPosEdgeScreen = 0;
			DutTxDiffFirstNegEdgeScreen = 0;
			DutTxDiffFirstPosNegDeviation = 0;
			
			offsetCount = 0;
			screenOffset = 0;
			
			throwOOBError = true;
			
			oobSignalCOMINIT = new Cust_OOBSignal[150];
			oobSignalCOMWAKE = new Cust_OOBSignal[150];
			oobSignal = new Cust_OOBSignal[150];
			speedNegotiation = new SpeedNegotiation[150];
			// Fixed capacity of 150 per array bounds the number of trigger pulses the loop can
			// record; the arrays are trimmed to their used length afterwards.
			triggerPulse = new TriggerPulse[150];

		}

		public void InitializeDisplay()
		{
			////Set Horizontal Timebase to 15uS
			ScopeIO.Output(":TIMebase:SCALe 15E-6");
			ScopeIO.Output(":TIMebase:POSition 0E-6");
			DutTxDiffSquareLPF2TVolt = Eval.GetVar("tVoltVoltagePoint");
      // The value comes back as a double, so Convert.ToInt32 rounds it to the nearest integer.
      triggerOutDivisor = System.Convert.ToInt32(Eval.GetVar("CurrentTriggerOutDivisor"));
      // Expected trigger pulse duration scales linearly with the divisor, e.g. a divisor of 20
      // gives 20 × 666.67 ps ≈ 13.33 ns.
      triggerPulseTimeTarget = triggerOutDivisor  * 666.6666666666666E-12;
    }

		public void FirstResponsePolarityScrollScreen()
		{
			ScopeIO.Output(":MARKer:X1Y1source FUNC4"); 
			ScopeIO.Output(":MARKER:Y1POSITION " + DutTxDiffSquareLPF2TVolt);

			// Time of the first rising crossing of FUNC4 at the threshold voltage on the current
			// screen.
			DutTxDiffFirstPosEdgeScreen = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+1,FUNC4"));
			ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffFirstPosEdgeScreen);

			DutTxDiffFirstNegEdgeScreen = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-1,FUNC4"));
			ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffFirstNegEdgeScreen);
			
			// Without both crossings the burst edge numbering cannot be anchored, so the whole
			// detection is aborted through the catch in OOBResponseDetection.
			if(DutTxDiffFirstPosEdgeScreen > IllegalValue || DutTxDiffFirstNegEdgeScreen > IllegalValue)
			{
				throw new OOBInconsistencyException("First positive edge and negative edge not detected on screen. Possible Failure, exiting!");
			}

			if (DutTxDiffFirstNegEdgeScreen < DutTxDiffFirstPosEdgeScreen)
			{
				// When a falling crossing comes first, the view is shifted 0.1 µs past it so later
				// edge counts do not start mid-burst.
				ScopeIO.Output(":TIMebase:POSition " + (DutTxDiffFirstNegEdgeScreen + .1E-6));
			}
		}

		public void OOBResponseDetection()
		{
			try
			{
			ScopeIO = ZenriVio.Framework.FW.IO.Scope;
			PulseIO = ZenriVio.Framework.FW.IO.GetConnection("pulsegen");

			ScopeIO.Output(":TIMebase:SCALe 200E-6");
			ScopeIO.Output(":TIMebase:POSition 0E-6");
			// A single acquisition at 200 µs/div is captured once; all later measurements only
			// re-window this capture.
			ScopeIO.Output(":DIG");

			System.Threading.Thread.Sleep(3000);  //wait for a bit before we read
			
			InitializeVariables();
			InitializeDisplay();

			// Steps along the capture one trigger pulse at a time until the timebase position
			// reaches 2 ms or the fixed array capacity is used up.
			while (screenOffset < .002 && totalTriggerEdgeCounter < triggerPulse.Length)
			{
				oobSignalCounterOnScreen = 0;			

				FirstResponsePolarityScrollScreen();

				DutTriggerPreviousEdge = DutTriggerCurrentEdge;

				// runningTriggerEdgeCounter is reset to 1 at the end of every pass, so this always
				// measures the first rising 0 V crossing of CHAN4 in the current window.
				DutTriggerCurrentEdge = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? 0," + triggerPolarity + runningTriggerEdgeCounter + ",CHAN4"));
			
				ScopeIO.Output(":MARKer:X2Y2source CHAN4");
				ScopeIO.Output(":MARKER:Y2POSITION 0");
				ScopeIO.Output(":MARKER:X2POSITION " + DutTriggerCurrentEdge);
        
        triggerPulse[totalTriggerEdgeCounter] = new TriggerPulse(DutTriggerPreviousEdge, DutTriggerCurrentEdge, runningEdgeCounter, triggerPulseTimeTarget);

				throwOOBError = true;
				BurstGapVerification();

        // The burst and gap arrays were just rebuilt by BurstGapVerification, so each signal
        // object gets this pass's measurements.
        oobSignal[oobSignalCounter] = new Cust_OOBSignal(oobSignalCounter, targetOOBResponse, oobBurst, oobGap);
				
        oobSignal[oobSignalCounter].VerifyOOBSignalWithinTriggerPulse(triggerPulse[totalTriggerEdgeCounter].startTrigEdge, triggerPulse[totalTriggerEdgeCounter].endTrigEdge);  
        oobSignalCounter++;
       
				oobSignalCounterOnScreen++;
				// After BurstGapVerification leaves the edge index at 6, this makes it 7, so
				// SpeedNegotiationVerification measures the seventh edge pair.
				runningEdgeCounter++;

				SpeedNegotiationVerification();

				double triggerEndEdge = triggerPulse[totalTriggerEdgeCounter].endTrigEdge;

				// Moving 0.3 µs past the trigger's end edge makes the next pass's edge 1 fall
				// after this pulse, e.g. an end edge at 40 µs puts the next window at 40.3 µs.
				ScopeIO.Output(":TIMebase:POSition " + (triggerEndEdge + .3E-6));
				
				// Position is read back from the scope rather than computed, so the 2 ms loop
				// limit uses the value the scope accepted.
				screenOffset = System.Convert.ToDouble(ScopeIO.Query(":TIMEBASE:POSITION?"));

				runningTriggerEdgeCounter = 1;
				totalTriggerEdgeCounter++;
			}
			
			System.Array.Resize(ref oobSignal, oobSignalCounter);
			// The COMINIT and COMWAKE counters are never advanced in this class, so these arrays
			// end with zero length.
			System.Array.Resize(ref oobSignalCOMINIT, oobSignalCounterCOMINIT);
			System.Array.Resize(ref oobSignalCOMWAKE, oobSignalCounterCOMWAKE);
			System.Array.Resize(ref speedNegotiation, speedNegotiationCounter);
			System.Array.Resize(ref triggerPulse, totalTriggerEdgeCounter);

			ScopeIO.Output(":TIMebase:POSition 0");
			// Restores the 200 µs/div, zero-position view used for the initial capture.
			ScopeIO.Output(":TIMebase:scale 200E-6");

			OOBResponseStatus = 0;

			System.Threading.Thread.Sleep(3000);
   }
      catch(OOBInconsistencyException e)
      {
        // Only this exception type is caught; any other error leaves the method with
        // OOBResponseStatus unchanged.
        cfgVar.SetVariable("OOBGapVthreshErrorMesssage", e.Message);
        OOBResponseStatus = 1;
      }
		}

    public void SpeedNegotiationVerification()
		{
			// Uses the edge index left by the caller, measuring the rising and falling crossings
			// of that same index number.
			DutTxDiffStartEdge = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+" + runningEdgeCounter +",FUNC4"));
			ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffStartEdge);

			DutTxDiffEndEdge = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-" + runningEdgeCounter + ",FUNC4"));
			ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffEndEdge);

			speedNegotiation[speedNegotiationCounter] = new SpeedNegotiation(DutTxDiffStartEdge, DutTxDiffEndEdge, speedNegotiationCounter);
			speedNegotiationCounter++;
    }

		public void BurstGapVerification()
		{
			//verify burst 1 of 6
			int burstCounter = 0;
			// These locals hide the fields of the same name, so the fields keep the zero set in
			// InitializeVariables.
			int gapCounter = 0;

        oobBurst = new OOBBurst[6];
        oobGap = new OOBGap[5];

		CheckForCancel();
           
			// oobSignalCounterOnScreen is reset to 0 before each pass, so the multiplier is 0 and
			// bursts use edges 1 to 6 of the window.
			runningEdgeMultiplier = oobSignalCounterOnScreen * 6;
			runningEdgeCounter = runningEdgeMultiplier + burstCounter + 1;
			
			ScopeIO.Output(":MARKER:Y1POSITION " + DutTxDiffSquareLPF2TVolt);
			DutTxDiffStartEdge = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+" + runningEdgeCounter + ",FUNC4"));
			ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffStartEdge);

			DutTxDiffEndEdge = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-" + runningEdgeCounter + ",FUNC4"));
			ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffEndEdge);

			DutTxDiffBurstStart = DutTxDiffStartEdge;
			DutTxDiffBurstEnd = DutTxDiffEndEdge;

			oobBurst[burstCounter] = new OOBBurst(burstCounter, DutTxDiffBurstStart, DutTxDiffBurstEnd, targetOOBResponse, oobSignalCounter);
			burstCounter++;
			
			// Bursts 1 to 5 are measured here. Each one also closes a gap that runs from the
			// previous burst's end to this burst's start, e.g. gap 0 spans burst 0's end to burst
			// 1's start.
			for (; burstCounter < 6; burstCounter++)
			{ 
				runningEdgeCounter = runningEdgeMultiplier + burstCounter + 1;

				DutTxDiffStartEdge = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",+" + runningEdgeCounter + ",FUNC4"));
				ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffStartEdge);

				DutTxDiffEndEdge = System.Convert.ToDouble(ScopeIO.Query(":MEASure:TVOLt? " + DutTxDiffSquareLPF2TVolt + ",-" + runningEdgeCounter + ",FUNC4"));
				ScopeIO.Output(":MARKER:X1POSITION " + DutTxDiffEndEdge);

				DutTxDiffBurstStart = DutTxDiffStartEdge;
				DutTxDiffBurstEnd = DutTxDiffEndEdge;
				
				oobBurst[burstCounter] = new OOBBurst(burstCounter, DutTxDiffBurstStart, DutTxDiffBurstEnd, targetOOBResponse, oobSignalCounter);

				// The loop runs five times, so this condition holds on every pass and exactly five
				// gaps are built.
				if (gapCounter < 5)
				{ 
				 
          DutTxDiffGapStart = oobBurst[(burstCounter - 1)].endTime;
					DutTxDiffGapEnd = oobBurst[burstCounter].startTime;

					oobGap[gapCounter] = new OOBGap(gapCounter, DutTxDiffGapStart, DutTxDiffGapEnd, targetOOBResponse, oobSignalCounter, throwOOBError);
					gapCounter++;
				}
			}
		}

		public bool CompareGapTypes(OOBGap[] oobCompareGap)
		{
			bool compareCheck = false;
			// Returns true only when all five gaps report the same alternateRequestReturnedOOB
			// value; the first mismatch returns false. The array needs at least five entries.
			int prevGapType = oobCompareGap[0].alternateRequestReturnedOOB;

			for(int gapCihldCheck = 1; gapCihldCheck < 5; gapCihldCheck++)
			{
				if(prevGapType == oobCompareGap[gapCihldCheck].alternateRequestReturnedOOB)
				{
					compareCheck = true;				
				}
				else
				{
					compareCheck = false;
					break;
				}
				prevGapType = oobCompareGap[gapCihldCheck].alternateRequestReturnedOOB;
			}

			return compareCheck;
		}
	}
}

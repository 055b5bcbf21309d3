/*
 * Measures spread-spectrum clocking on a differential transmit pair with an oscilloscope, then
 * stores the mean trend maximum, trend minimum and frequency in the evaluator.
 * ImplementPerformStep runs the steps in a fixed order: reset counters, read configuration, set up
 * the scope, run the automatic or manual collection loop, then average. Both loops write into the
 * shared SSCVmax, SSCVmin and SSCFrequency arrays at their counters. CalculateSSCResults trims
 * each array to its counter before averaging. The automatic loop fills them through
 * SpecialGetSSCStatFunc; the manual loop queries the scope and asks the operator to place markers.
 */
using System;
using System.Windows.Forms;
using Steps = TestStepLib.Steps;
using TestStepLib;
using AgtAppUtilClass;
using ZenriVio.Framework;

namespace Agilent.Velmevio.Apps.SATA6G
{
public partial class Cust_SSCFrequencyAndDeviationStep : Steps.TestStep
{
	// Variables

	Config cfgVar = Config.GetInstance();
	/// <summary>
	/// SpecialGetSSCStatFunc stores a result only when its frequency field is below this threshold.
	/// </summary>
	private const double IllegalValue = 8.999999813669171E+037;

	// Instruments
	AgtAppUtilClass.Sicl ScopeIO;

	// Variables
	private double SSC_MaxTrendUnitInterval, SSC_MinTrendUnitInterval;
	/// <summary>
	/// Set in SSCDisplaySetup from the trend maximum and minimum, then reapplied to each memory
	/// copy in the automatic loop.
	/// </summary>
	private double SSCVertRange, SSCVertScale, SSCVertOffset;
	private double optimizedNewTimeBase;
	/// <summary>
	/// Sized to NumberofSSCCyclesNeeded in ParseUserConfigVars and indexed by the matching counters
	/// below.
	/// </summary>
	private double[] SSCVmax, SSCVmin, SSCFrequency;
	private int SSCVmaxCounter, SSCVminCounter, SSCFrequencyCounter;
	private double SSCVmaxTotal, SSCVminTotal, SSCFrequencyTotal;
	private double SSCVmaxMean, SSCVminMean, SSCFrequencyMean;
	private int NumberofSSCCyclesNeeded = 10;
	private double scopeSpecificSamplingRate;
	/// <summary>
	/// Sum of the count field of every accepted automatic result, so one acquisition can add
	/// several cycles.
	/// </summary>
	private int SSCFrequencyNumberOfMeas;
	private string SSCAutoManual = "Auto";
	private double scopeMaxMemory;
	private int NumberOfSamplesPerSSCCycle;
	/// <summary>
	/// Counts rejected automatic results while the sample index has not moved; it is cleared when
	/// the index advances.
	/// </summary>
	private int specialGetStatInvalidCount;

	public Cust_SSCFrequencyAndDeviationStep()
		: base()
	{
	}

	/// <summary>
	/// A user cancel is swallowed silently; any other exception is shown as a warning and cancels
	/// the test. The base result is returned in every case.
	/// </summary>
	public override bool ImplementPerformStep()
	{
		try
		{
			CheckForCancel();  //if user hits cancel

			// Clears counters and sums so a repeated run of the step does not average in earlier
			// results.
			InitializeVars();
			// Must run before SSCDisplaySetup, which sends the sampling rate read here.
			ParseUserConfigVars();
			SSCDisplaySetup();

			// The mode is compared ignoring case. Any other value runs neither branch and
			// goes straight to result calculation.
			if(string.Equals(SSCAutoManual, "auto", StringComparison.OrdinalIgnoreCase))
			{
				RepeatAutoSSCAcquisitions();
			}
			else if(string.Equals(SSCAutoManual, "manual", StringComparison.OrdinalIgnoreCase))
			{
				ManualSSCMeasurement();
			}

			CalculateSSCResults();
		}

		catch (TestStepLib.Test.UserCancelledTestException)
		{
		}
		catch (Exception ex)
		{
			UserMsg.Tell(ex.Message, UserMsg.EMsgType.Warning);  //displays exception calling message
			CancelTest();
		}
		return base.ImplementPerformStep();
	}

	public void InitializeVars()
	{
		SSCVmaxCounter = 0;
		SSCVminCounter = 0;
		SSCFrequencyCounter = 0;
		SSCVmaxTotal = 0;
		SSCVminTotal = 0;
		SSCFrequencyTotal = 0;
		SSCVmaxMean = 0;
		SSCVminMean = 0;
		SSCFrequencyMean = 0;
		SSCFrequencyNumberOfMeas = 0;
		NumberofSSCCyclesNeeded = 10;
		scopeMaxMemory = 0;
		NumberOfSamplesPerSSCCycle = 0;
		specialGetStatInvalidCount = 0;
	}

	public void ParseUserConfigVars()
	{
		// Zero gives empty arrays, so CalculateSSCResults divides by zero lengths and yields NaN
		// means.
		NumberofSSCCyclesNeeded = Convert.ToInt32(cfgVar.GetVariable("SSCSamplingCycle"));
		SSCVmax = new double[NumberofSSCCyclesNeeded];
		SSCVmin = new double[NumberofSSCCyclesNeeded];
		SSCFrequency = new double[NumberofSSCCyclesNeeded];
		// Picks the collection loop; the value is compared ignoring case in ImplementPerformStep.
		SSCAutoManual = cfgVar.GetVariable("DebugSSCMeasurementMethod");
		scopeMaxMemory = GetScopeSpecificMaxMemoryDepth();
		scopeSpecificSamplingRate = GetScopeSpecificSamplingRate();
	}

	public void SSCDisplaySetup()
	{
		CheckForCancel();

		ScopeIO = FW.IO.Scope;
		ScopeIO.Output(":CDISPLAY");
		ScopeIO.Output(":MEASURE:CLEAR");
		ScopeIO.Output(":DISPLAY:GRATicule GRID");
		ScopeIO.Output(":DISPLAY:GRATicule:NUMBer 2");
		ScopeIO.Output(":DISPLAY:GRATicule:SETGrat FN4,2");
		ScopeIO.Output(":DISPLAY:GRATicule:SETGrat IFN3,1");
		ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":SCALe " + Eval.GetVar("DutTxPosScale"));
		ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":OFFSet " + Eval.GetVar("DutTxPosOffset"));
		ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":SCALe " + Eval.GetVar("DutTxPosScale"));
		ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":OFFSet " + Eval.GetVar("DutTxPosOffset"));
		// FUNC4 is the positive channel minus the negative channel; later measurements run on this
		// difference.
		ScopeIO.Output(":FUNC4:SUBT " + cfgVar.GetVariable("DutTxPos") + "," + cfgVar.GetVariable("DutTxNeg"));
        ScopeIO.Output(":FUNC4:VERTICAL MANUAL");
		ScopeIO.Output(":FUNC4:RANGE " + Eval.GetVar("DutTxDiffRange"));
		ScopeIO.Output(":FUNC4:OFFSET " + Eval.GetVar("DutTxDiffOffset"));
        ScopeIO.Output(":FUNC4:DISPLAY ON");
		// Only the differential function stays visible; the two single-ended channels are hidden.
		ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY OFF");
		ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY OFF");

		ScopeIO.Output(":STOP");
		ScopeIO.Output(":CDISPLAY");
		ScopeIO.Output(":ACQUIRE:SRATE " + scopeSpecificSamplingRate); 
		ScopeIO.Output(":ACQUIRE:POINTS 2050000");
		CheckForCancel();

		ScopeIO.Output(":ACQUIRE:INTERPOLATE OFF");
		ScopeIO.Output(":DISPLAY:CGRADE OFF");

		ScopeIO.Output(":TRIGGER:SWEEP TRIGGERED"); 
		ScopeIO.Output(":TRIGger:MODE EDGE");
		ScopeIO.Output(":TRIGger:EDGE:SOURCE " + cfgVar.GetVariable("DutTxPos"));
		ScopeIO.Output(":TRIGger:EDGE:SLOPE POSITIVE");
		ScopeIO.Output(":TRIGGER:LEVEL " + cfgVar.GetVariable("DutTxPos") + "," + Eval.GetVar("DutTriggerLevel"));

		ScopeIO.Output(":TIMEBASE:SCALE 10E-6");
		ScopeIO.Output(":TIMEBASE:POSITION 0");
		ScopeIO.Output(":TIMEBASE:REFERENCE CENTER");
		ScopeIO.Output(":MARKer:MODE MEASurement");

		// Unit interval is measured on FUNC4 at the nominal data rate, and its smoothed trend
		// (MTREND) is what Vmax, Vmin and frequency are taken from.
		ScopeIO.Output(":MEASURE:UNITinterval FUNC4,semi," + Eval.GetVar("Nominal_DUT_DataRate"));
		ScopeIO.Output(":MEASure:JITTer:TRENd:SMOoth:POINts " + Eval.GetVar("TrendSmooth"));
        ScopeIO.Output(":MEASure:JITTer:TRENd:SMOoth ON");
		ScopeIO.Output(":MEASure:JITTer:TRENd:VERTical AUTo");
		ScopeIO.Output(":MEASure:JITTer:TRENd ON");
		ScopeIO.Output(":MEAS:DEF TOPBASE, standard, MTREND");
		ScopeIO.Output(":MEAS:DEF THR,PERC,90,50,10,MTREND");
		ScopeIO.Output(":MEASURE:VMAX MTREnd");
		ScopeIO.Output(":MEASURE:VMIN MTREnd");
		// One acquisition so the V max and V min statistics read next belong to it.
		ScopeIO.Output(":DIG");
		CheckForCancel();

		// The helper leaves its result in GetStatResult_mean, so each read must follow its own
		// call before the next call overwrites it.
		Cust_Statics.GetStatStepStatic(Evaluator, Test, "V max", "mt");
		SSC_MaxTrendUnitInterval = Eval.GetVar("GetStatResult_mean");

		Cust_Statics.GetStatStepStatic(Evaluator, Test, "V min", "mt");
		SSC_MinTrendUnitInterval = Eval.GetVar("GetStatResult_mean");

		// The range is 20% wider than the trend swing and centred on it; a max of 1.0 and min of
		// 0.9 give range 0.12 and offset 0.95.
		SSCVertRange = (SSC_MaxTrendUnitInterval - SSC_MinTrendUnitInterval) * 1.2;
		SSCVertScale = SSCVertRange / 8.0;
		SSCVertOffset = ((SSC_MaxTrendUnitInterval - SSC_MinTrendUnitInterval) / 2) + SSC_MinTrendUnitInterval;
		ScopeIO.Output(":MEASure:JITTer:TRENd:VERTical MANual");
		ScopeIO.Output(":MEASure:JITTer:TRENd:VERTical:OFFSet " + SSCVertOffset);
		ScopeIO.Output(":MEASure:JITTER:TRENd:VERTical:RANGe " + SSCVertRange);
		ScopeIO.Output(":MEASure:CLOCK:METHOD FIXED, AUTo");
    }


	/// <summary>
	/// Acquires the unit-interval trend in chunks until enough SSC cycles are counted, growing the
	/// target when results run short.
	/// </summary>
	public void RepeatAutoSSCAcquisitions()
	{
		CheckForCancel();
		ScopeIO = FW.IO.Scope;
		bool bPassMeas = false;
		double scopeSamplingRate = scopeSpecificSamplingRate;
		double timeUiSeconds = 3.3333333333333335E-05;
		double timeBtwSamples = 1.0 / scopeSamplingRate;
		// At 20 GS/s the sample spacing is 5e-11 s, so 3.3333e-5 / 5e-11 rounds to 666667, plus 1
		// gives 666668 samples per cycle.
		NumberOfSamplesPerSSCCycle = Convert.ToInt32(Math.Round(timeUiSeconds / timeBtwSamples)) + 1; //samples per SSC cycle at the sampling rate

		// With 10 cycles at 20 GS/s this is 13 × 666668 = 8,666,684 points; at 40 GS/s it is
		// 17,333,342, above 10.25e6, so the first record is capped.
		int totalMeasWeWant = NumberofSSCCyclesNeeded + 3; //first couple fail almost all of the time, extra few are in case of failures
		int calculatedNeededAcqPts = NumberOfSamplesPerSSCCycle * totalMeasWeWant; //tells how many points we need to measure number of ssc cycles
		int stepThroughAcqPts = 0;
		if (calculatedNeededAcqPts < scopeMaxMemory)
		{
			stepThroughAcqPts = calculatedNeededAcqPts;
		}
		else
		{
			stepThroughAcqPts = Convert.ToInt32(scopeMaxMemory);
		}

		ScopeIO.Output(":ACQuire:POINts " + stepThroughAcqPts);
		optimizedNewTimeBase = OptimizedTimeBase(timeBtwSamples, stepThroughAcqPts);
		ScopeIO.Output(":TIMebase:RANGe " + optimizedNewTimeBase);
		int indexPosition = 0;
		int prevIdxPosition = 0;
		// Despite its name, this holds the samples still needed, counting down as successful
		// acquisitions advance indexPosition.
		int measuredSamplesSeen = calculatedNeededAcqPts;

		CheckForCancel();
		while (measuredSamplesSeen > 0)
		{
			// After 5 rejected results without progress the exception ends the loop;
			// ImplementPerformStep shows it and cancels the test.
			if (indexPosition == prevIdxPosition && specialGetStatInvalidCount > 0)
			{
				if(specialGetStatInvalidCount >= 5)
				{
					throw new System.Exception("Questionable SSC Frequency Results, retried " + specialGetStatInvalidCount + " times.");
				}
			}
			else if (indexPosition != prevIdxPosition)
			{
				specialGetStatInvalidCount = 0;
			}

			prevIdxPosition = indexPosition; //used to determine if having problems
			// Reaching the wanted cycle count ends the loop even if planned samples remain.
			if (SSCFrequencyNumberOfMeas >= NumberofSSCCyclesNeeded) // if numbers of measurements so far was greater than desired number of measuremenst, escape out
				break;
			stepThroughAcqPts = measuredSamplesSeen;
			// Only scopes with FrameVersion 1 or higher are clipped to 10,250,000 points here.
			stepThroughAcqPts = TrexMemoryDepthLimitation(stepThroughAcqPts);
			ScopeIO.Output(":ACQuire:POINts " + stepThroughAcqPts);
			optimizedNewTimeBase = OptimizedTimeBase(timeBtwSamples, stepThroughAcqPts);
			ScopeIO.Output(":TIMebase:RANGe " + optimizedNewTimeBase);
			ScopeIO.Output(":DIG");
			CheckForCancel();

			// The trend is copied to memory 4 with the same vertical scaling and an X range equal
			// to the time base, and the frequency is measured on that copy.
			ScopeIO.Output(":WMEMORY4:SAVE MTREND"); //create memory 4 copy of math function
			ScopeIO.Output(":WMEMORY4:YOFFSET " + SSCVertOffset);
			ScopeIO.Output(":WMEMORY4:YRANGE " + SSCVertRange);
			ScopeIO.Output(":WMEMORY4:XOFFSET " + 0);
			ScopeIO.Output(":WMEMORY4:XRANGE " + optimizedNewTimeBase);
			ScopeIO.Output(":DISPLAY:GRATicule:SETGrat MEM4,1");
			ScopeIO.Output(":WMEMORY4:DISPLAY ON");

			ScopeIO.Output(":MEASure:JITTer:STATistics ON");
			ScopeIO.Output(":MEASURE:FREQuency WMEMORY4,RISing");
			ScopeIO.Output(":MEASure:JITTer:MEASurement measurement4");
			ScopeIO.Output(":MEASure:JITTer:TRENd:VERTical MANual");
			ScopeIO.Output(":MEASure:JITTer:TRENd:VERTical:OFFSet " + SSCVertOffset);
			ScopeIO.Output(":MEASure:JITTER:TRENd:VERTical:RANGe " + SSCVertRange);
			ScopeIO.Output(":MEASure:JITTer:TRENd:SMOoth:POINts " + Eval.GetVar("TrendSmooth"));
			ScopeIO.Output(":MEASure:JITTer:TRENd:SMOoth ON");
			ScopeIO.Output(":MEASure:JITTer:TRENd ON");
			CheckForCancel();

			// True only when a result passed the threshold and was stored in the arrays.
			bPassMeas = SpecialGetSSCStatFunc(); //SpecialStatistics


			if(bPassMeas == true)
			{
				// The index advances only on success; a failed pass repeats the same record length
				// and raises the rejection count.
				indexPosition += stepThroughAcqPts;
				measuredSamplesSeen = calculatedNeededAcqPts - indexPosition; //remaining --> remaining samples/pts we have to make measurements on
			}

			int remainingCycles = NumberofSSCCyclesNeeded - SSCFrequencyNumberOfMeas;
			if(remainingCycles < 0)
				break; // we don't have any remaining cycles
			int remainingSamples = remainingCycles * NumberOfSamplesPerSSCCycle;
			int additionalSamples = NumberOfSamplesPerSSCCycle * 3;
			int totalRestAcqPts = remainingSamples + additionalSamples;
			// Keeps room for the remaining cycles plus three spare. Example at 20 GS/s: a first
			// success covering 4 cycles leaves 0 samples; 6 cycles remain, so 9 × 666668 =
			// 6,000,012 samples are set and the total grows by 2,000,004.
			if (measuredSamplesSeen < totalRestAcqPts)
			{
				totalMeasWeWant = remainingCycles + 3;
				measuredSamplesSeen = NumberOfSamplesPerSSCCycle * totalMeasWeWant;
				calculatedNeededAcqPts += additionalSamples;
			}
		}
	}

	/// <summary>
	/// One loop indexes all three arrays by SSCVmax.Length, so it relies on the three counters
	/// being equal.
	/// </summary>
	public void CalculateSSCResults()
	{
		//Resize our Arrays so that we don't have to worry about zeros weighing us down
		Array.Resize<double>(ref SSCVmax, SSCVmaxCounter);
		Array.Resize<double>(ref SSCVmin, SSCVminCounter);
		Array.Resize<double>(ref SSCFrequency, SSCFrequencyCounter);

		//Calculate SSC means
		for (int i = 0; i < SSCVmax.Length; i++)
		{
			SSCVmaxTotal += SSCVmax[i];
			SSCVminTotal += SSCVmin[i];
			SSCFrequencyTotal += SSCFrequency[i];
		}

		SSCVmaxMean = SSCVmaxTotal / SSCVmax.Length;
		SSCVminMean = SSCVminTotal / SSCVmin.Length;
		SSCFrequencyMean = SSCFrequencyTotal / SSCFrequency.Length;

		//push results back to testspecifictable
		Eval.SetVar("SSCVmaxMean", SSCVmaxMean);
		Eval.SetVar("SSCVminMean", SSCVminMean);
		Eval.SetVar("SSCFrequencyMean", SSCFrequencyMean);
		// This is the summed cycle count, which can differ from the number of averaged entries.
		Eval.SetVar("SSCCycles", Convert.ToDouble(SSCFrequencyNumberOfMeas));
	}

#region systemchange
	/// <summary>
	/// Clamps the point count to the configured ScopeMaxMemoryDepth and adds a 1% margin; 8,666,684
	/// points at 5e-11 s give about 4.3767e-4 s.
	/// </summary>
	public double OptimizedTimeBase(double timeBtwSamples, int optimizedAcqPts)
	{
		if (optimizedAcqPts > Eval.StringToInt("ScopeMaxMemoryDepth"))
		{
			optimizedAcqPts = Eval.StringToInt("ScopeMaxMemoryDepth");
		}

		double optimizedTimeBase = optimizedAcqPts * timeBtwSamples * 1.01;
		return optimizedTimeBase;
	}

	//SpecialGetStatFunc because we can't use TestStepLib statics because their result string is 999999
	public bool SpecialGetSSCStatFunc()
	{
		// Reads the measurement results, accepts them when field 4 is below IllegalValue, and then
		// stores fields 18, 11 and 4 as max, min and frequency and adds field 6 to the cycle
		// count.
		bool success = false;

		try
		{
			ScopeIO = FW.IO.Scope;
			long saveTimeOut = ScopeIO.Timeout;
			// The results query can take long after a large acquisition, so the timeout is raised
			// for this query only and restored after it.
			ScopeIO.Timeout = 180000;

			string SSCValues = ScopeIO.Query(":meas:res?");

			ScopeIO.Timeout = saveTimeOut;

			string SSCValuesString = SSCValues;
			Char delimiter = ',';

			string[] SSCString = SSCValuesString.Split(delimiter);

			//For those results that are only clearly legit results	
			double freqMax = Convert.ToDouble(SSCString[4]);
			if (freqMax < IllegalValue)
			{
				SSCVmax[SSCVmaxCounter] = Convert.ToDouble(SSCString[18]);
				SSCVmin[SSCVminCounter] = Convert.ToDouble(SSCString[11]);
				// The count field is read as a double and truncated toward zero.
				SSCFrequencyNumberOfMeas += (int)Convert.ToDouble(SSCString[6]);
				SSCFrequency[SSCFrequencyCounter] = Convert.ToDouble(SSCString[4]);

				SSCVmaxCounter++;
				SSCVminCounter++;
				SSCFrequencyCounter++;

				success = true;
			}
			else
			{
				success = false;
				// A rejected result stores nothing; the automatic loop uses this count to decide
				// when to give up.
				specialGetStatInvalidCount++;
			}
		}

		catch (Exception ex)
		{
			// Any parse, index or I/O error is reported and cancels the test, and the method
			// returns false.
			UserMsg.Tell("Error thrown: \n" + ex.Message + "\nfrom Cust_SSCFrequencyDeviationStep->SpecialGetStatFunc", UserMsg.EMsgType.Warning);
			CancelTest();
		}

		return success;
	}
	#endregion

#region TREX/ScopeSpecificVars

	// TREX capable of sample rates up to 40 GS/s, other oscilloscopes only to 20 GS/s
	public double GetScopeSpecificSamplingRate()
	{
		double samplingRate;
		if (FW.IO.Scope.FrameVersion >= 1)
			samplingRate = 40E+9;
		else
			samplingRate = 20E+9;
		return samplingRate;
	}

	// TREX has 10.25 M Sample max memory depth, other scopes use the configured max memory depth
	public double GetScopeSpecificMaxMemoryDepth()
	{
		double scopeMemoryDepth;
		if (FW.IO.Scope.FrameVersion >= 1)
			scopeMemoryDepth = 10.25E+6;
		else
			scopeMemoryDepth = Eval.StringToInt("ScopeMaxMemoryDepth");

		return scopeMemoryDepth;
	}

	// TREX has 10.25 M max acq points, other scopes are not limited here
	public int TrexMemoryDepthLimitation(int currentAcqPts)
	{
		if (FW.IO.Scope.FrameVersion >= 1)
		{
			if (currentAcqPts <= 10250000)
				return currentAcqPts;
			else
				return 10250000;
		}
		else
			return currentAcqPts;
	}

	#endregion

#region User Measure
	/// <summary>
	/// For each wanted sample, acquires a fixed record, looks for a usable trend frequency and
	/// places markers on it, then lets the operator adjust them and takes the frequency as 1 /
	/// |XDELta|.
	/// </summary>
	private void ManualSSCMeasurement()
	{
		ScopeIO = FW.IO.Scope;
		// Counts failed tries and is set to 1 on success; it is not reset between samples, so
		// three tries are allowed at first but fewer after a success or a failure limit.
		int z = 0;
		double vminGlobal = 0;
		PercentComplete = 0;
		bool vminVmaxPass = false;


		while (SSCFrequencyCounter < NumberofSSCCyclesNeeded && !Test.IsCancelled())
		{
			double X1Position = 0;
			double X2Position = 0;
			bool overIncorrectFreq = false;
			bool overRunTryLimit = false;

			while (overRunTryLimit != true && Test.IsCancelled() != true && overIncorrectFreq != true)
			{
				ScopeIO.Output(":ACQuire:POINts 2.05E+6");
				ScopeIO.Output(":ACQUIRE:SRATE 20E+9");
				// 2,050,000 × 5e-11 s × 1.01 = 1.03525e-4 s, unless the configured maximum depth
				// is lower.
				optimizedNewTimeBase = OptimizedTimeBase(50E-12, 2050000);
				ScopeIO.Output(":TIMebase:RANGe " + optimizedNewTimeBase);
				ScopeIO.Output(":MEASURE:FREQuency MTREND,RISing");
				ScopeIO.Output(":MARKer:MODE MEASurement");
				ScopeIO.Output(":DIG");
				SSCVmin[SSCVminCounter] = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:Vmin? MTREND", ScopeIO));
				SSCVminCounter++;
				SSCVmax[SSCVmaxCounter] = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:Vmax? MTREND", ScopeIO));
				SSCVmaxCounter++;
				vminGlobal = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:FREQuency? MTREnd,RISing", ScopeIO));
				// The rising-edge frequency is rejected when it equals 9.99999E+037 or exceeds
				// 300000; the falling edge is tried next under the same test.
				if (vminGlobal == 9.99999E+037 || vminGlobal > 300000)
				{
					vminGlobal = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:FREQuency? MTREnd,FALLing", ScopeIO));
					if (vminGlobal == 9.99999E+037 || vminGlobal > 300000)
					{
						z++;
					}
					else
					{
						z = 1;
						vminVmaxPass = true;
						break;
					}
				}
				else
				{
					z = 1;
					vminVmaxPass = true;
					break;
				}

				if (z > 2)
				{
					overRunTryLimit = true;
					vminVmaxPass = false;
				}
			}

			// On success the markers are read back from where the frequency measurement placed
			// them; otherwise they start at 0 for the operator to set.
			if (vminVmaxPass)
			{
				X1Position = Convert.ToDouble(MyUtils.ReturnQuery(":MARKer:X1Position?", ScopeIO));
				X2Position = Convert.ToDouble(MyUtils.ReturnQuery(":MARKer:X2Position?", ScopeIO));
			}
			else
			{
				X1Position = 0;
				X2Position = 0;
			}


			double Vmax = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:VMAX? MTREnd", ScopeIO));
			double Vmin = Convert.ToDouble(MyUtils.ReturnQuery(":MEASURE:VMIN? MTREnd", ScopeIO));
			// Both Y markers sit at the trend midpoint; a Vmin of 0.9 and Vmax of 1.0 place them
			// at 0.95.
			double Y1Position = Vmin + ((Vmax - Vmin) / 2);
			double Y2Position = Y1Position;

			ScopeIO.Output(":MARKer:MODE MANual");
			ScopeIO.Output(":MARKer:X1Position " + X1Position);
			ScopeIO.Output(":MARKer:X2Position " + X2Position);
			ScopeIO.Output(":MARKer:Y1Position " + Y1Position);
			ScopeIO.Output(":MARKer:Y2Position " + Y2Position);

			DialogResult result = UserMsg.Ask("The oscilloscope has identified the potential measurement points.\nPlease manually adjust Ax and Bx if neccessary.\nWhen finish, click on the OK button to proceed.\n\nCurrently taking sample " + (SSCFrequencyCounter + 1) + " of total " + NumberofSSCCyclesNeeded, "", MessageBoxButtons.OKCancel, MessageBoxDefaultButton.Button1);

			if (result == DialogResult.Cancel)
				CancelTest();

			double markerDelta = Math.Abs(Convert.ToDouble(MyUtils.ReturnQuery(":MARKer:XDELta?", ScopeIO)));
			// A zero marker distance stores 0 instead of dividing, and that 0 is still averaged
			// into the mean frequency.
			if (markerDelta == 0)
			{
				SSCFrequency[SSCFrequencyCounter] = 0;
			}
			else
			{
				// A marker distance of 3.3e-5 s gives about 30303 Hz.
				SSCFrequency[SSCFrequencyCounter] = 1 / markerDelta;
			}

			SSCFrequencyCounter++;

			// Progress is a fraction from 0 to 1, not a percentage.
			PercentComplete = ((double)(SSCFrequencyCounter) / NumberofSSCCyclesNeeded);
		}
	}
	#endregion
}//class
}//namespace

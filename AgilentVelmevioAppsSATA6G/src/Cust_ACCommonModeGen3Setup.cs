using System;
using System.Xml.Serialization;
using TestStepLib.Steps;
using TestStepLib;



namespace Agilent.Velmevio.Apps.SATA6G
{
	/// <summary>
	/// <para>Cust_ACCommonModeGen3Setup is the custom step which performs all required pre-run measurement setups for AC Common 
    /// Mode Gen 3 test.</para>
	/// 
	/// </summary>    
public class Cust_ACCommonModeGen3Setup : TestStepLib.Steps.TestStep
	{
		private double nominal_datarate;
		private const double InfinityValue = 9.0e37;
		private AgtAppUtilClass.Sicl ScopeIO;
		TestStepLib.Config cfgVar = TestStepLib.Config.GetInstance();		
        private double srate = 4.0E10;
        private double mdepth = 65535;

        private const double FFTPeakLeveldbm = -60;

		public Cust_ACCommonModeGen3Setup()
		{
			
		}


		/// <summary>
		/// Any setup failure is reported to the user and cancels the test, yet the method still
		/// returns true.
		/// </summary>
		public override bool ImplementPerformStep()
		{

			try
			{
				InitializeVars();	
				ACCommonModeGen3MeasurementSetup();	
			}
			catch (Exception exc)
			{
				AgtAppUtilClass.UserMsg.Tell("Error thrown: \n" + exc.Message + "\nfrom Cust_ACCommonModeGen3Setup", AgtAppUtilClass.UserMsg.EMsgType.Error);
				CancelTest();				
			}
			return true;
		}

		
	   	public void InitializeVars()
		{		

            // The nominal data rate is read here but no setup command below uses it.
            nominal_datarate = Eval.GetVar("Nominal_DUT_DataRate");
		}


		public void ACCommonModeGen3MeasurementSetup()
		{

			CheckForCancel();			
			ScopeIO = ZenriVio.Framework.FW.IO.Scope;

            //setup display grids 1 and 2
            ScopeIO.Output(":DISPLAY:GRATicule GRID");
            // Two graticules let the common-mode function sit in grid 1 and its FFT in grid 2.
            ScopeIO.Output(":DISPLAY:GRATicule:NUMBer 2");
            ScopeIO.Output(":DISPLAY:GRATicule:SETGrat FN1,1");
            ScopeIO.Output(":DISPLAY:GRATicule:SETGrat FN2,2");


            // Now setup scale and offset on channel 1 and 2
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":SCALe " + Eval.GetVar("DutTxPosScale"));
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":OFFSet " + Eval.GetVar("DutTxPosOffset"));
            // The negative leg deliberately reuses the positive leg's scale and offset so both
            // inputs share one vertical setting.
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":SCALe " + Eval.GetVar("DutTxPosScale"));
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":OFFSet " + Eval.GetVar("DutTxPosOffset"));

            double timescale = 0;
            // The timebase is derived from the fixed 40 GSa/s rate and 65535-point depth so the
            // whole record fits on screen.
            timescale = Cust_Statics.OptimizedTimeBaseFitScreenStatic(srate, System.Convert.ToInt32(mdepth));
            Cust_Statics.TimeBaseStatic("0", timescale.ToString(), "CENTER");

            // First setup acquisition to dervice V Max and V min later
            Cust_Statics.AcquireSetupStatic("RTIME", mdepth.ToString(), srate.ToString(), "OFF");

            // FUNC1 is the common-mode waveform of the two legs; later VMAX, VMIN, offset, range
            // and the FFT all act on it.
            ScopeIO.Output("FUNC1:COMMONMODE " + cfgVar.GetVariable("DutTxPos") + "," + cfgVar.GetVariable("DutTxNeg"));
            ScopeIO.Output(":FUNC1:DISPLAY ON");

            // Turn on VMax, VMin
            ScopeIO.Output(":MEASURE:VMAX FUNC1");
            ScopeIO.Output(":MEASURE:VMIN FUNC1");
            // A single digitize must complete before the V max and V min statistics below can
            // return values.
            ScopeIO.Output(":DIG");
            ScopeIO.Output(":MEASure:JITTer:STATistics ON");

            // Get the values to reset vertical window
            Cust_Statics.GetStatStepStatic(Evaluator, Test, "V max", "FUNC1");
            // GetStatStepStatic leaves its result in the shared variable GetStatResult_mean, so it
            // must be read before the next call overwrites it.
            double l_finitemax = Eval.GetVar("GetStatResult_mean");
		

            Cust_Statics.GetStatStepStatic(Evaluator, Test, "V min", "FUNC1");
            double l_finitemin = Eval.GetVar("GetStatResult_mean");


				//set the waveform offset to the mid level and the vertical range to 1.35 times the peak to peak
				double finitePeakToPeak = (l_finitemax - l_finitemin) * 1.35; 
				// Offset is the midpoint, e.g. max 0.2 and min -0.1 give offset 0.05 and range 0.3
				// times 1.35, or 0.405.
				double finiteoffset = ((l_finitemax - l_finitemin) / 2) + l_finitemin;		
				
				// Offset and range are fixed before the FFT is built on FUNC1, so the FFT is
				// computed from an unclipped waveform.
				ScopeIO.Output(":FUNC1:OFFSET " + finiteoffset);
				ScopeIO.Output(":FUNC1:RANGE " + finitePeakToPeak);

                // Ok, it is safe to setup FFT function now.
                ScopeIO.Output(":FUNCtion2:FFTMagnitude FUNCTION1");

                // Turn off the channel displays
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY OFF");
                ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY OFF");
                ScopeIO.Output(":CDISPLAY");

				//setup measurement vertical trigger prior to running to avoid false first measurement
                Cust_Statics.TriggerSetupStatic(cfgVar.GetVariable("DutTxPos"), "EDGE", "TRIGGERED", "POS", "0");
                // The display is cleared again after the trigger change so nothing acquired under
                // the old trigger remains.
                ScopeIO.Output(":CDISPLAY");
                // The scope is left stopped; the run that follows starts acquisition with
                // averaging already set.
                ScopeIO.Output(":STOP");

				//set averaging on for the measurements
                Cust_Statics.AcquireAveragingStatic("64");           
		
		}				
	}
}

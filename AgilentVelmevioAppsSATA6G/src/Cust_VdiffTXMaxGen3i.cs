/*
 * Measures peak-to-peak transmit differential voltage on the scope and publishes it. FUNCTION1 is
 * set up as DutTxPos minus DutTxNeg, scaled, triggered on the positive leg and averaged, and a
 * vertical histogram is opened on it. The histogram's max and min are then read, and their
 * difference is reported. ImplementPerformStep runs InitializeVars, setup, measurement and
 * reporting in that order, and the fields carry values between them. Any error other than a user
 * cancel is shown and cancels the test, yet the step still returns true.
 */
using System;
using TestStepLib;
using TestStepLib.Steps;
using AgtAppUtilClass;
using ZenriVio;
using ZenriVio.Framework;

namespace Agilent.Velmevio.Apps.SATA6G
{

    public class Cust_VdiffTXMaxGen3i : TestStepLib.Steps.TestStep
    {
        /// <summary>
        /// Shared configuration instance; it supplies the two channel names and the averaging
        /// sample size used in setup.
        /// </summary>
        Config cfgVar = Config.GetInstance();

        private Sicl ScopeIO;
        /// <summary>
        /// Read in InitializeVars and used for the histogram limits, so InitializeVars must run
        /// before the setup method.
        /// </summary>
        private double TXDiffRange;
        private double Vdiffpp_MIN;
        private double Vdiffpp_MAX;
        private double Vdiffpp;


        public Cust_VdiffTXMaxGen3i()
        {
        }
        public override bool ImplementPerformStep()
        {
            try
            {
                InitializeVars();
                VdiffTXMaxGen3iMeasurementSetup();
                VdiffTXMaxGen3iMeasurement();
                VdiffTXMaxGen3iReportVariables();                
            }
            catch (Test.UserCancelledTestException)
            {
                // do not rethrow
            }
            catch (Exception e)
            {
                UserMsg.Tell("Error thrown: \n" + e.Message + "\nfrom Cust_VdiffTXMaxGen3i", UserMsg.EMsgType.Critical);
                // The test is cancelled here, but control still reaches the return true below.
                CancelTest();
            }

            return true;
        }

        public void InitializeVars()
        {
            // The same variable is read again in setup to scale FUNCTION1, so both uses see one
            // value.
            TXDiffRange = Eval.GetVar("DutTxDiffRange");
           
            Vdiffpp_MIN = 0;
            Vdiffpp_MAX = 0;
            Vdiffpp = 0;
           
        }

        public void VdiffTXMaxGen3iMeasurementSetup()
        {
            ScopeIO = FW.IO.Scope;
            ScopeIO.Output(":Meas:clear");
            ScopeIO.Output(":FUNCTION1:SUBTRACT " + cfgVar.GetVariable("DutTxPos") + "," + cfgVar.GetVariable("DutTxNeg"));
            // The following values should be set correctly so that the UDF in FUNCTION1 can display the waveform
            double xrangeBits = Cust_Statics.GenericHorizontalBitsDisplay(Eval.GetVar("Nominal_DUT_UI"), 4, 1.43);
            Cust_Statics.UDFScalingStatic("FUNCTION1", "ON", "DUMMY", "DUMMY", "DUMMY", "MANUAL", Eval.GetVar("DutTxDiffOffset").ToString(), Eval.GetVar("DutTxDiffRange").ToString());
            Cust_Statics.TimeBaseStatic("0", xrangeBits.ToString(), "CENTER");

            Cust_Statics.TriggerSetupStatic(cfgVar.GetVariable("DutTxPos"), "EDGE", "TRIGGERED", "POS", "0");
            ScopeIO.Output(":STOP");
            Cust_Statics.AcquireAveragingStatic(cfgVar.GetVariable("TxVdiff_SampleSize"));
            ThresholdSettings();

            // The histogram limits sit 20 percent beyond half the range on each side; for a range
            // of 0.8 they are +0.48 and -0.48.
            double M2B1LL = (TXDiffRange / 2) * 1.2;
            double M2B2LL = -1 * ((TXDiffRange / 2) * 1.2);
            // Unlike the timebase span, this time window is fixed and not derived from
            // Nominal_DUT_UI.
            double h_xMin = -3.33e-10; // half UI only for MTJ: -3.33E-10 or -6.66E-10;
            double h_xMax = 3.33e-10; // half UI only for MTJ:, 3.33E-10 or 6.66E-10;

            Cust_Statics.HistogramSetup("WAVEFORMS", "VERTICAL", 3, "FUNCTION1", M2B1LL, M2B2LL, h_xMin, h_xMax);                        
        }

        public void VdiffTXMaxGen3iMeasurement()
        {
            ScopeIO = FW.IO.Scope;
            Vdiffpp_MAX = ScopeIO.QueryDouble(":MEASure:HISTogram:MAX?");
            Vdiffpp_MIN = ScopeIO.QueryDouble(":MEASure:HISTogram:MIN?");           
            // For example, a max of 0.35 and a min of -0.34 give 0.69.
            Vdiffpp = Vdiffpp_MAX - Vdiffpp_MIN;            
        }

        public void VdiffTXMaxGen3iReportVariables()
        {
            // These three names are how later steps read the results.
            Eval.SetVar("Vdiffpp_MAX", Vdiffpp_MAX);
            Eval.SetVar("Vdiffpp_MIN", Vdiffpp_MIN);
            Eval.SetVar("VdiffTX_Max_Gen3i", Vdiffpp); 
            
        }


        public void ThresholdSettings()
        {
            Cust_Statics.TopBaseSetupStatic("STANDARD", "DUMMY", "DUMMY", "FUNCTION1");
        }

       
    }
}

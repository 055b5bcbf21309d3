/*
 * Measures the AC common-mode voltage of the DUT transmit pair on the scope. ImplementPerformStep
 * first scales both transmit channels, then builds a chain of math functions: FUNC1 adds the two
 * channels, FUNC2 halves FUNC1, and FUNC3 low-passes FUNC2. After each stage, the mean V max and V
 * min are used to rescale that function before the next stage. The largest peak-to-peak value of
 * FUNC3 is stored as MaxACCommonModeVoltage.
 */
using System;
using System.Windows.Forms;
using AgtAppUtilClass;
using ZenriVio.Framework;
using TestStepLib;
using TestStepLib.Steps;
using static System.Convert;

namespace Agilent.Velmevio.Apps.SATA6G
{
    public class Cust_ACCommonMode : TestStep
    {
        private AgtAppUtilClass.Sicl ScopeIO;
        /// <summary>
        /// Supplies the channel names and the sample size read in both setup and measurement.
        /// </summary>
        private Config cfgVar = Config.GetInstance();

        public Cust_ACCommonMode()
        {
        }

        public override bool ImplementPerformStep()
        {
            // Setup must run before the measurement so both channels start with known vertical
            // settings.
            ACCommonModeMeasurementSetup();
            ACCommonModeMeasurement();
            // Returns true even after a failure, because ACCommonModeMeasurement handles its own
            // errors and cancels the test.
            return true;
        }

        public void ACCommonModeMeasurementSetup()
        {
            ScopeIO = FW.IO.Scope;
            ScopeIO.Output(@":" + cfgVar.GetVariable("DutTxPos") + ":SCALe " + Eval.GetVar(@"DutTxPosScale"));
            ScopeIO.Output(@":" + cfgVar.GetVariable("DutTxPos") + ":OFFSet " + Eval.GetVar("DutTxPosOffset"));
            // The negative channel is given the same scale and offset values as the positive one.
            ScopeIO.Output(@":" + cfgVar.GetVariable("DutTxNeg") + ":SCALe " + Eval.GetVar(@"DutTxPosScale"));
            ScopeIO.Output(@":" + cfgVar.GetVariable("DutTxNeg") + ":OFFSet " + Eval.GetVar("DutTxPosOffset"));
        }

        /// <summary>
        /// Call to method performs verification of AC Common Mode Voltage through use of measurements functions as described in the SATA specification document.
        /// </summary>
        /// <remarks></remarks>
        public void ACCommonModeMeasurement()
        {
            try
            {
                // Assigned again here so the measurement also works when called without
                // ACCommonModeMeasurementSetup.
                ScopeIO = FW.IO.Scope;
                ScopeIO.Output("FUNC1:ADD " + cfgVar.GetVariable("DutTxPos") + "," + cfgVar.GetVariable("DutTxNeg"));
                ScopeIO.Output(":FUNC1:VERTICAL AUTO");
                ScopeIO.Output(":FUNC1:DISPLAY ON");
                ScopeIO.Output(":MEASURE:VMAX FUNC1");
                ScopeIO.Output(":MEASURE:VMIN FUNC1");
                // Acquires repeated samples, with the sample count taken from
                // ACCommonModeVoltage_SampleSize, so the statistics read below average over many
                // acquisitions.
                Cust_Statics.Cust_RepeatSamplesAcquisitionStatic(Evaluator, Test, cfgVar.GetVariable("ACCommonModeVoltage_SampleSize"), "true", Eval.GetVar(@"ScopeMaxSamplingRate").ToString(), Eval.GetVar("Nominal_DUT_DataRate").ToString(), Eval.GetVar("ScopeMaxMemoryDepth").ToString(), cfgVar.GetVariable("CurrentTestPattern").ToString(), "40000", "false");
                // Perform measurement on FUNC1
                ScopeIO.Output(":MEASure:JITTer:STATistics ON");
                Cust_Statics.GetStatStepStatic(Evaluator, Test, "V max", "FUNC1");
                // Every GetStatStepStatic call reports through the same GetStatResult_mean
                // variable, so each value is copied right after its call.
                double resultMax = Eval.GetVar(@"GetStatResult_mean");
                Cust_Statics.GetStatStepStatic(Evaluator, Test, "V min", "FUNC1");
                double resultMin = Eval.GetVar(@"GetStatResult_mean");
                // The range is 1.35 times the measured swing and the offset is its midpoint; for
                // example, max 0.3 V and min 0.1 V give a range of 0.27 V and an offset of 0.2 V.
                double oobVertScale = (resultMax - resultMin) * 1.35;
                double oobVertOff = (resultMax - resultMin) / 2 + resultMin;
                ScopeIO.Output(":FUNC1:OFFSET " + oobVertOff);
                ScopeIO.Output(":FUNC1:RANGE " + oobVertScale);
                // FUNC2 math function equation = FUNC1/2
                ScopeIO.Output(":FUNC2:DIVide FUNC1,2.0");
                ScopeIO.Output(":FUNC2:VERTICAL AUTO");
                ScopeIO.Output(":FUNC2:DISPLAY ON");
                ScopeIO.Output(":FUNC1:DISPLAY OFF");
                // Clears the FUNC1 measurements so the following statistics refer only to FUNC2.
                ScopeIO.Output(":MEAS:CLEAR");
                ScopeIO.Output(":MEASURE:VMAX FUNC2");
                ScopeIO.Output(":MEASURE:VMIN FUNC2");
                // Perform measurement on FUNC2
                Cust_Statics.GetStatStepStatic(Evaluator, Test, "V max", "FUNC2");
                double resultMax2 = Eval.GetVar(@"GetStatResult_mean");
                Cust_Statics.GetStatStepStatic(Evaluator, Test, "V min", "FUNC2");
                double resultMin2 = Eval.GetVar(@"GetStatResult_mean");
                double oobVertScale2 = (resultMax2 - resultMin2) * 1.35;
                double oobVertOff2 = (resultMax2 - resultMin2) / 2 + resultMin2;
                ScopeIO.Output(":FUNC2:OFFSET " + oobVertOff2);
                ScopeIO.Output(":FUNC2:RANGE " + oobVertScale2);
                // FUNC3 math function equation = Low pass filter of frequency 1500MHz on FUNC2
                ScopeIO.Output(":FUNC3:LOWpass FUNC2,1.5E+9");
                ScopeIO.Output(":FUNC3:VERTICAL AUTO");
                ScopeIO.Output(":FUNC3:DISPLAY ON");
                ScopeIO.Output(":FUNC2:DISPLAY OFF");
                // Clears the FUNC2 measurements so the following statistics refer only to FUNC3.
                ScopeIO.Output(":MEAS:CLEAR");
                ScopeIO.Output(":MEASURE:VMAX FUNC3");
                ScopeIO.Output(":MEASURE:VMIN FUNC3");
                // Perform measurement on FUNC3
                Cust_Statics.GetStatStepStatic(Evaluator, Test, "V max", "FUNC3");
                double resultMax3 = Eval.GetVar(@"GetStatResult_mean");
                Cust_Statics.GetStatStepStatic(Evaluator, Test, "V min", "FUNC3");
                double resultMin3 = Eval.GetVar(@"GetStatResult_mean");
                double oobVertScale3 = (resultMax3 - resultMin3) * 1.35;
                double oobVertOff3 = (resultMax3 - resultMin3) / 2 + resultMin3;
                // Set FUNC3 vertical scale and oobVertSoff
                ScopeIO.Output(":FUNC3:OFFSET " + oobVertOff3);
                ScopeIO.Output(":FUNC3:RANGE " + oobVertScale3);
                // Clear Measurements/statistics from previous results
                ScopeIO.Output(":MEAS:CLEAR");
                // Retrieve the measured maximum value i.e. maximum Output common mode voltage
                ScopeIO.Output(":MEASure:VPP FUNC3");
                Cust_Statics.GetStatStepStatic(Evaluator, Test, "V p-p", "FUNC3");
                // Takes the maximum peak-to-peak value over all samples, not the mean used for the
                // scaling steps.
                double acCommonModeVoltagePp = Eval.GetVar(@"GetStatResult_max");
                Eval.SetVar("MaxACCommonModeVoltage", acCommonModeVoltagePp);
            }
            // Generic Exception
            catch (Exception ex)
            {
                // Any scope or statistics error shows a message naming this method, then cancels
                // the whole test instead of storing a result.
                AgtAppUtilClass.UserMsg.Tell(@"Error thrown: " + '\n' + ex.Message + '\n' + @"from Cust_ACCommonMode->ACCommonModeMeasurement", AgtAppUtilClass.UserMsg.EMsgType.Error);
                CancelTest();
            }
        }
    }
}

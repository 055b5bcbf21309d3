/*
 * Measures the rise or fall time of the differential transmit signal and stores the result as an
 * evaluator variable. ImplementPerformStep runs four steps in a fixed order. InitializeVars turns
 * the serialized attribute into a scope measurement command, a trigger slope and a result name.
 * The setup step builds FUNCTION1 from the two channels and configures trigger, acquisition,
 * scaling, timebase and 80/50/20 percent thresholds on it. The measurement step collects repeated
 * samples into a measurement histogram and reads its mode, which the last step stores under the
 * chosen name; any exception ends in a warning and CancelTest.
 */
using System;
using TestStepLib.Steps;
using TestStepLib;
using AgtAppUtilClass;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace Agilent.Velmevio.Apps.SATA6G
{
    public class Cust_TSGRiseFallTime : TestStepLib.Steps.TestStep
    {
        /// <summary>
        /// Set from the XML attribute of the same name. It is compared against RISE and FALL after
        /// upper-casing, and any other value, including an empty one, makes InitializeVars throw.
        /// </summary>
        [XmlAttribute("attribRiseFallOption")]
        public string attribRiseFallOption = "";
        Config cfgVar = Config.GetInstance();
        private Sicl ScopeIO = null;
        private string TxDiffRiseFallOption = "";
        double TxDiffRiseOrFallTimeResults = 0.0;
        string riseFallMeasString = "";
        string currentSlope = "";
        string evalVariable = "";

        public override bool ImplementPerformStep()
        {
            try
            {
                CheckForCancel();
                // InitializeVars must run first, because the slope, measurement command and result
                // name it sets are used by the three calls after it.
                InitializeVars();
                TSGRiseFallTimeSetup();
                TSGRiseFallTimeMeasurement();
                TSGRiseFallTimeCalcAndReportVariables();
            }
            catch (Exception ex)
            {
                UserMsg.Tell("Error thrown: \n" + ex.Message + "\nfrom TSGRiseFallTime", UserMsg.EMsgType.Warning);
                CancelTest();
            }

            // Returns true even after a caught error; the failure is signalled only through
            // CancelTest.
            return true;
        }

        public void InitializeVars()
        {
            TxDiffRiseOrFallTimeResults=0.0;
            // Upper-casing lets values such as "rise" or "Fall" match.
            TxDiffRiseFallOption = attribRiseFallOption.ToUpper();

                if (TxDiffRiseFallOption == "RISE")
                {
                    riseFallMeasString = ":MEASURE:RISETIME FUNC1";
                    currentSlope = "POS";
                    evalVariable = "TXDiffRiseTime_MODE";
                }
                else if (TxDiffRiseFallOption == "FALL")
                {
                    riseFallMeasString = ":MEASURE:FALLTIME FUNC1";
                    currentSlope = "NEG";
                    evalVariable = "TXDiffFallTime_MODE";
                }
                else
                {
                    throw new InternalException("[SATA Internal Exception: XML attribute: attribRiseFallOption should be set to either \"RISE\" or \"FALL\"]");
                }
        }
        public void TSGRiseFallTimeSetup()
        {
            ScopeIO = ZenriVio.Framework.FW.IO.Scope;

            ScopeIO.Output(":Meas:clear");

            Cust_Statics.TriggerSetupStatic(cfgVar.GetVariable("DutTxPos"), "EDGE", "SINGLE", currentSlope, "0");

            Cust_Statics.AcquireSetupStatic("RTIME", "DUMMY", "40G", "ON");

            // FUNCTION1 is the positive channel minus the negative channel, the differential
            // waveform that the scaling, top/base, threshold and rise/fall measurement all refer
            // to.
            ScopeIO.Output(":FUNCTION1:SUBTRACT " + cfgVar.GetVariable("DutTxPos") + "," + cfgVar.GetVariable("DutTxNeg"));

            double Nominal_Horz_Bits_To_Show = Cust_Statics.GenericHorizontalBitsDisplay(Eval.GetVar("Nominal_DUT_UI"), Convert.ToDouble(cfgVar.GetVariable("RiseFall_BitsOnScreen")), 1.25);

            Cust_Statics.UDFScalingStatic("FUNCTION1", "ON", "DUMMY", "DUMMY", "DUMMY", "MANUAL", Eval.GetVar("DutTxDiffOffset").ToString(), Eval.GetVar("DutTxDiffRange").ToString());

            Cust_Statics.TimeBaseStatic("0", Nominal_Horz_Bits_To_Show.ToString(), "CENTER");


            Cust_Statics.TopBaseSetupStatic("HISTONLY", "DUMMY", "DUMMY", "FUNCTION1");


            Cust_Statics.ThresholdSetupStatic("PERCENT", "80", "50", "20", "FUNCTION1");
        }

        public void TSGRiseFallTimeMeasurement()
        {
            ScopeIO = ZenriVio.Framework.FW.IO.Scope;

            ScopeIO.Output(riseFallMeasString);

            Cust_Statics.HistogramSetup("MEASUREMENT", "DUMMY", -1, "DUMMY", -1.0, -1.0, -1.0, -1.0);

            Cust_Statics.Cust_RepeatSamplesAcquisitionStatic(Evaluator, Test, cfgVar.GetVariable("RiseFall_SampleSize"), "false",
                Eval.GetVar("ScopeMaxSamplingRate").ToString(), Eval.GetVar("Nominal_DUT_DataRate").ToString(), Eval.GetVar("ScopeMaxMemoryDepth").ToString(), cfgVar.GetVariable("CurrentTestPattern").ToString(),
                "40000", "false");

            // The stored value is the mode of the measurement histogram built over all repeated
            // samples, not a single reading.
            TxDiffRiseOrFallTimeResults = ScopeIO.QueryDouble(":MEAS:HIST:MODE?");
        }

        public void TSGRiseFallTimeCalcAndReportVariables()
        {
            Eval.SetVar(evalVariable, TxDiffRiseOrFallTimeResults);
        }
    }
}

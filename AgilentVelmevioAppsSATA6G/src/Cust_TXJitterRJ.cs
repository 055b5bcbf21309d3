/*
 * A test step that configures the scope for a random-jitter measurement on the differential
 * transmitter signal and publishes the results. ImplementPerformStep first runs InitializeVars,
 * which reads the memory depth, acquisitions per digitize, CDR loop bandwidth and BER level.
 * TXJitterRJSetup then sets up channels, thresholds, clock recovery, trigger and acquisition, and
 * builds FUNCTION1 as positive minus negative. It measures jitter on FUNCTION1 and stores the
 * "Before" results as evaluator variables. Any exception is shown to the user and cancels the
 * test.
 */
using System;
using System.IO;

namespace Agilent.Velmevio.Apps.SATA6G
{
	public class Cust_TXJitterRJ : TestStepLib.Steps.TestStep
	{
        AgtAppUtilClass.Sicl ScopeIO;

		public Cust_TXJitterRJ()
		{
		}

        private double RJrmsBeforeCIC = 0.0;
		private double RJppBeforeCIC = 0.0;
		private double DCDBeforeCIC = 0.0;
        private double targetMemoryDepth;
        /// <summary>
        /// Its value is resolved through Eval.GetVar into CDRLoopBW by InitializeVars.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("attribCDRLoopBW")]
        public string attribCDRLoopBW = "";
        private double CDRLoopBW;
        public string attribAcqPerDig = "";
        /// <summary>
        /// Set in InitializeVars from the test header tag.
        /// </summary>
        private double acqPerDig;
        private TestStepLib.Config cfgVar = TestStepLib.Config.GetInstance();
        private string jitterAtBER = "";

        public override bool ImplementPerformStep()
        {
            try
            {
                InitializeVars();
                TXJitterRJSetup();
            }
            catch (Exception exPerformStep) 
            {
                AgtAppUtilClass.UserMsg.Tell("Error thrown: \n" + exPerformStep.Message + "\nfrom Cust_TXJitterRJ", 
                    AgtAppUtilClass.UserMsg.EMsgType.Error);
                CancelTest();
            }
            // Returns true even when an exception was caught; cancellation is signalled through
            // CancelTest instead.
            return(true);
        }

        public void InitializeVars()
        {
            // Zeroed at the start of every run, so a rerun never reports values from an earlier
            // run.
            RJrmsBeforeCIC = 0.0;
            RJppBeforeCIC = 0.0;
            DCDBeforeCIC = 0.0;
            targetMemoryDepth = Cust_Statics.Cust_StaticsInstance().JitterDetermineFrameSpecificTargetLength();
            acqPerDig = Cust_Statics.Cust_StaticsInstance().JitterDetermineFrameSpecificAcqPerDig(Test.Header.Tag);
            CDRLoopBW = Eval.GetVar(attribCDRLoopBW);
            jitterAtBER = cfgVar.GetVariable("JitterAtBER");
        }

        public void TXJitterRJSetup()
        {
            ScopeIO = ZenriVio.Framework.FW.IO.Scope;

            ScopeIO.Output(":Meas:clear");
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY ON");
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY ON");
            // Both channels use the DutTxPosScale and DutTxPosOffset variables, so they share one
            // vertical setup.
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":SCALe " + Eval.GetVar("DutTxPosScale"));
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":OFFSet " + Eval.GetVar("DutTxPosOffset"));
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":SCALe " + Eval.GetVar("DutTxPosScale"));
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":OFFSet " + Eval.GetVar("DutTxPosOffset"));
            Cust_Statics.TopBaseSetupStatic("standard", "DUMMY", "DUMMY", "ALL");
            Cust_Statics.ThresholdSetupStatic("voltage", "10E-3", "0", "-10E-3", "ALL");
            // Argument order is data rate, loop bandwidth, then damping factor.
            ScopeIO.Output(":MEASure:CLOCK:METHOD SOPLL, " + Eval.GetVar("Nominal_DUT_DataRate") + "," + CDRLoopBW + ","+ cfgVar.GetVariable("DampingFactor"));
            Cust_Statics.TriggerSetupStatic(cfgVar.GetVariable("DutTxPos"), "EDGE", "SINGLE", "POSITIVE", Eval.GetVar("DutTriggerLevel").ToString());
            Cust_Statics.AcquireSetupStatic("RTIME", "256E+3", "40G", "OFF");
            ScopeIO.Output(":DIG");
            ScopeIO.Output(":FUNCTION1:SUBTRACT " + cfgVar.GetVariable("DutTxPos") + "," + cfgVar.GetVariable("DutTxNeg"));
            Cust_Statics.UDFScalingStatic("FUNCTION1", "ON", "AUTO", "DUMMY", "DUMMY", "MANUAL", 
                Eval.GetVar("DutTxDiffOffset").ToString(), Eval.GetVar("DutTxDiffRange").ToString());
            // The raw channels are hidden once FUNCTION1 exists, since the measurement reads
            // FUNCTION1.
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY OFF");
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY OFF");

            // Must run before TXJitterRJCalculateReportVariables, which reads back the jitter
            // results produced from this acquisition.
            TXJitterRJMeasurement("FUNCTION1");

            TXJitterRJCalculateReportVariables("Before");
        }

        public void TXJitterRJMeasurement(string RJDJsource)
        {
            ScopeIO = ZenriVio.Framework.FW.IO.Scope;

            ScopeIO.Output(":CDISPLAY");

            string patternlengthmode = Cust_Statics.Cust_StaticsInstance().PatternLengthMode();

            Cust_Statics.JitterSetupStatic("ON",
                patternlengthmode, RJDJsource, "BOTH", jitterAtBER, "UNITinterval", "NONE", "NARROW", "609");

            // Digitizes repeatedly, acqPerDig at a time, until targetMemoryDepth is reached; both
            // come from InitializeVars, which must run first.
            Cust_Statics.Cust_DigUntilTargetMemoryDepth(Evaluator, Test, acqPerDig, targetMemoryDepth, false);
            
            // Wait for the Dig to complete.
            System.Threading.Thread.Sleep(1500);
        }

        #region TXJitterRJCalculateReportVariables
		public void TXJitterRJCalculateReportVariables(string beforeAfterCIC)
		{            
            // Meas RJDJ
            Cust_Statics.MeasTJRJDJStepStatic(Evaluator, Test, "1200000");
            
            // The measurement runs for any argument, but results are stored only for "Before".
            if (beforeAfterCIC == "Before")
            {
                RJrmsBeforeCIC = Eval.GetVar("Jitter_RJ");
                // Peak-to-peak is taken as 14 times rms; 2 ps rms gives 28 ps.
                RJppBeforeCIC = RJrmsBeforeCIC * 14.0;
                DCDBeforeCIC = Eval.GetVar("Jitter_DCD");

                // Publishing these values lets later steps read them by name through Eval.
                Eval.SetVar("RJrmsBeforeCIC", RJrmsBeforeCIC);
                Eval.SetVar("RJppBeforeCIC", RJppBeforeCIC);
                Eval.SetVar("DCDBeforeCIC", DCDBeforeCIC);
            }
        }
        #endregion

        #region TXJitterRJReportImage
        /// <summary>
        /// Relies on ScopeIO already being assigned by TXJitterRJSetup or TXJitterRJMeasurement.
        /// Takes the TJ screenshot with graph setting 512, then the BER screenshot with 64.
        /// </summary>
        public void TXJitterRJReportImage (string beforeAfterCIC)
		{
			if (beforeAfterCIC == "Before")
			{
                ScopeIO.Output(":MEASure:RJDJ:GRAphs 512");
                TakeScreenShot("TJ", "TJ_Image", "TJ_Image");

                ScopeIO.Output(":MEASure:RJDJ:GRAphs 64");
                TakeScreenShot("BER", "BER_Image", "BER_Image");
            }
        }
        #endregion

        #region PatternLengthMode
        public string PatternLengthMode()
        {
            if (cfgVar.GetVariable("Jitter_PatternMode") == "Arbitrary")
            {
                // Returns e.g. "Arbitrary,-3,11"; any other mode gives AUTO.
                return cfgVar.GetVariable("Jitter_PatternMode") + ",-3,11";
            }
            return "AUTO";
        }
        #endregion

        #region TakeScreenShot
        /// <summary>
        /// Raises a new scope image event for a fresh ComplianceStep. It then copies the resulting
        /// image from the report directory to ReportFilesDir as imageName.png, overwriting any
        /// earlier copy. Finally it stores that path in config variable configVar. File.Copy throws
        /// if the image file does not exist.
        /// </summary>
        public void TakeScreenShot(string actualDescriptor, string configVar, string imageName)
        {
            TestStepLib.Config cfgVars = TestStepLib.Config.GetInstance();
            TestStepLib.Settings cfgSettings = TestStepLib.Settings.GetInstance();
            TestStepLib.Steps.ComplianceStep report = new TestStepLib.Steps.ComplianceStep();
            report.ActualDescriptor = actualDescriptor;
            FireNewScopeImage(this, new ReportImageArgs(Test, report, report.GetHashCode(), false));

            string path = "";
            TranslateParam("%STG:ReportDir%", ref path);
            path += @"\" + report.Imagefile;
            File.Copy(path, cfgSettings.ReportFilesDir + @"\" + imageName + ".png", true);

            cfgVars.SetVariable(configVar, cfgSettings.ReportFilesDir + @"\" + imageName + ".png");
        }
        #endregion
	}
}

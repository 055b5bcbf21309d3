/*
 * Measures total, deterministic and duty-cycle-distortion jitter on the differential transmit
 * signal and publishes the results and two report images. ImplementPerformStep runs a fixed
 * sequence. InitializeVars loads the frame-specific acquisition settings. Setup configures
 * channels, thresholds, clock recovery and acquisition. Execute builds FUNCTION1 as positive minus
 * negative and runs the jitter acquisition on it. The results are then copied to connector-named
 * variables, and screenshots are taken. ScopeIO is assigned in Setup and reused by the later
 * steps, so the order matters.
 */
using System;
using System.Xml.Serialization;


using TestStepLib.Steps;
using TestStepLib;
using AgtAppUtilClass;


using Agilent.Velmevio.Apps.SATA6G;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Derived class from TestStep, callable from the test flow panel
    /// </summary>
    public class Cust_TXJitterTJDJRJ_AtConnector : TestStep
    {
        /// <summary>
        /// Parameters
        /// </summary>
        [XmlAttribute("attribCDRLoopBW")] public string attribCDRLoopBW = "";
        /// <summary>
        /// Not read by the code in this class; acqPerDig is taken from Cust_Statics instead.
        /// </summary>
        public string attribAcqPerDig = "";


        /// <summary>
        /// Private Variables
        /// </summary>
        private AgtAppUtilClass.Sicl ScopeIO;
        private TestStepLib.Config cfgVar = TestStepLib.Config.GetInstance();
        private string jitterAtBER = "";
        /// <summary>
        /// These values are reset to 0 on each run so a failed measurement cannot republish the
        /// previous run's numbers.
        /// </summary>
        private double TJ, DJ, DCD;
        private double targetMemoryDepth;
        private double acqPerDig;
        private double CDRLoopBW;

        /// <summary>
        /// Constructor
        /// </summary>
        public Cust_TXJitterTJDJRJ_AtConnector() : base()
        {
            //Empty Constructor
        }

        public override bool ImplementPerformStep()
        {
            try
            {
                InitializeVars();                 //Initialize the Variables used for Jitter Calculations
                TXJitterTJDJRJSetup();             //Configure the scope for Jitter measurements
                TXJitterTJDJRJExecute();          //Execute the TJDJRJmeasurement on FUNCTION1, the input to the analysis
                TXJitterTJDJRJCalculateReportVariables();        //Report the TJmeasurement
                TXJitterTJDJRJReportImage();
            }
            catch (Exception e)
            {
                UserMsg.Tell(e.Message, UserMsg.EMsgType.Error);
                // Any exception from any stage is shown to the user and cancels the test, but the
                // method still returns true.
                CancelTest();
            }
            return true;
        }

        public void InitializeVars()
        {
      TJ = 0;
      DJ = 0;
      DCD = 0;
      targetMemoryDepth = Cust_Statics.Cust_StaticsInstance().JitterDetermineFrameSpecificTargetLength();
      acqPerDig = Cust_Statics.Cust_StaticsInstance().JitterDetermineFrameSpecificAcqPerDig(this.mTest.Header.Tag);
      // The attribute holds the name of an evaluator variable, not the bandwidth itself; the
      // looked-up number is used in the clock recovery setup.
      CDRLoopBW = Eval.GetVar(attribCDRLoopBW);
      jitterAtBER = cfgVar.GetVariable("JitterAtBER");
    }

        public void TXJitterTJDJRJSetup()
        {
            ScopeIO = ZenriVio.Framework.FW.IO.Scope;
            ScopeIO.Output(":Meas:clear");

            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY ON");
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY ON");

            Cust_Statics.VerticalScaleSetupStatic(cfgVar.GetVariable("DutTxPos"), "SCALE", Eval.GetVar("DutTxPosOffset").ToString(), Eval.GetVar("DutTxPosScale").ToString());
            // The negative channel is set up with the same DutTxPos offset and scale variables as
            // the positive one.
            Cust_Statics.VerticalScaleSetupStatic(cfgVar.GetVariable("DutTxNeg"), "SCALE", Eval.GetVar("DutTxPosOffset").ToString(), Eval.GetVar("DutTxPosScale").ToString());

            Cust_Statics.TopBaseSetupStatic("standard", "DUMMY", "DUMMY", "ALL");

            // Thresholds are set at +10 mV, 0 V and −10 mV for all sources.
            Cust_Statics.ThresholdSetupStatic("voltage", "10E-3", "0", "-10E-3", "ALL");

            // Clock recovery is built from the nominal data rate, the loop bandwidth loaded in
            // InitializeVars and the configured damping factor, joined into one command string.
            ScopeIO.Output(":MEASure:CLOCK:METHOD SOPLL, " + Eval.GetVar("Nominal_DUT_DataRate") + "," + CDRLoopBW + "," + cfgVar.GetVariable("DampingFactor"));   
           
            Cust_Statics.TriggerSetupStatic(cfgVar.GetVariable("DutTxPos"), "EDGE", "SINGLE", "POSITIVE", Eval.GetVar("DutTriggerLevel").ToString());

            ScopeIO.Output(":ACQuire:Interpolate OFF");
            ScopeIO.Output(":ACQuire:SRATe 40G");
            // At 40 GSa/s, 256000 points give a record of 256000 / 40e9 = 6.4 µs.
            ScopeIO.Output(":ACQuire:POINts " + 256000);
            ScopeIO.Output(":DIG");
        }

         public void TXJitterTJDJRJMeasurement(string RJDJsource)
        {
            ScopeIO = ZenriVio.Framework.FW.IO.Scope;
            ScopeIO.Output(":CDISPLAY");
            string patternmode = Cust_Statics.Cust_StaticsInstance().PatternLengthMode();

            Cust_Statics.JitterSetupStatic("ON", patternmode, RJDJsource, "BOTH", jitterAtBER, "UNITinterval", "NONE", "NARROW", "609");

            // The acquisitions-per-dig and target memory depth loaded in InitializeVars are passed
            // in here.
            Cust_Statics.Cust_DigUntilTargetMemoryDepth(Evaluator, Test, acqPerDig, targetMemoryDepth, false);
            System.Threading.Thread.Sleep(1500); // Sleep is required for jitter measurements to return proper values

        }

        public void TXJitterTJDJRJCalculateReportVariables()
        {
            Cust_Statics.MeasTJRJDJStepStatic(Evaluator, Test, "1200000");
            // The results are read back from evaluator variables filled by MeasTJRJDJStepStatic,
            // then republished under the AtConnector names.
            TJ = Eval.GetVar("Jitter_TJ");
            DJ = Eval.GetVar("Jitter_DJ");
            DCD = Eval.GetVar("Jitter_DCD");
            Eval.SetVar("TJAtConnector", TJ);
            Eval.SetVar("DJAtConnector", DJ);
            Eval.SetVar("DCDAtConnector", DCD);
        }
        public void TXJitterTJDJRJReportImage()
        {
      // The RJDJ graph setting is changed before each screenshot so the two images show different
      // views.
      ScopeIO.Output(":MEASure:RJDJ:GRAphs 512");
      TakeScreenShot("TJ at Connector", "TJ_AtConnector_Image", "TJ_AtConnector_Image");
      ScopeIO.Output(":MEASure:RJDJ:GRAphs 64");
      TakeScreenShot("BER at Connector", "BER_AtConnector_Image", "BER_AtConnector_Image");
    }
    public void TakeScreenShot(string actualDescriptor, string configVar, string imageName)
    {
      //Screenshot of the scope
      ComplianceStep step = new ComplianceStep();
      step.ActualDescriptor = actualDescriptor;
      // Firing the image event fills step.Imagefile, which the copy below relies on.
      FireNewScopeImage(this, new ReportImageArgs(mTest, step, step.GetHashCode(), false));
      string imageDir = "";
      TranslateParam("%STG:ReportDir%", ref imageDir);
      imageDir = imageDir + @"\" + step.Imagefile;
      // The copy overwrites any earlier image of the same name. The stored config variable then
      // points at the copy in the report files folder.
      System.IO.File.Copy(imageDir, Settings.GetInstance().ReportFilesDir + @"\" + imageName + ".png", true);
      Config.GetInstance().SetVariable(configVar, Settings.GetInstance().ReportFilesDir + @"\" + imageName + ".png");
    }
        public void TXJitterTJDJRJExecute()
        {
            // Differential input to the jitter analysis
            ScopeIO.Output(":FUNCTION1:SUBTRACT " + cfgVar.GetVariable("DutTxPos") + "," + cfgVar.GetVariable("DutTxNeg"));
            Cust_Statics.UDFScalingStatic("FUNCTION1", "ON", "AUTO", "DUMMY", "DUMMY", "MANUAL", Eval.GetVar("DutTxDiffOffset").ToString(), Eval.GetVar("DutTxDiffRange").ToString());
            // Only the channel display is turned off; FUNCTION1 still reads both channels.
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY OFF");
            ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY OFF");

            // JitterMeasurement
            TXJitterTJDJRJMeasurement("FUNCTION1");

        }

        public string PatternLengthMode()
        {
            // Returns "Arbitrary,-3,11" when the mode is Arbitrary; any other mode, including an
            // unset one, yields "AUTO".
            if (cfgVar.GetVariable("Jitter_PatternMode") == "Arbitrary")
            {
                return cfgVar.GetVariable("Jitter_PatternMode") + ",-3,11";
            }
            else
            {
                return "AUTO";
            }
        }

    }
}

using System;
using System.Xml;
using System.Xml.Serialization;
using TestStepLib;
using TestStepLib.Steps;
using AgtAppUtilClass;

namespace Agilent.Velmevio.Apps.SATA6G
{
  /// <summary>
  /// Test step that measures TJ, DJ and DCD on the differential signal, either before or after the
  /// CIC filter, depending on beforeAfterCIC.
  /// </summary>
  public class Cust_TXJitterTJDJRJ_CIC : TestStep
  {
    #region Attributes Section
    [XmlAttribute("beforeAfterCIC")]
    public string beforeAfterCIC = "";

    [XmlAttribute("attribCDRLoopBW")]
    public string attribCDRLoopBW = "";

    public string attribAcqPerDig = "";
    #endregion
    
    private Sicl ScopeIO;
    private Config cfgVar = Config.GetInstance();
    private double RJppBeforeCIC_MFTP;
    private double DJddBeforeCIC;
    private double DCDBeforeCIC;
    private double TJBeforeCIC;
    private double DJddAfterCIC;
    private double DCDAfterCIC;
    private double TJAfterCIC;
    private double TJDynamicSpec;
    private double targetMemoryDepth;
    private string jitterAtBER = "";       
    private double CDRLoopBW;
    private double acqPerDig;

    public override bool ImplementPerformStep()
    {
      try
      {
      InitializeVars();  // Sets or clears all variables at the beginning
      TXJitterTJDJRJSetup();  // Setting up scope to measure this test
      TXJitterTJDJRJExecute();  // Calculates the measurement
      TXJitterTJDJRJCalculateReportVariables(beforeAfterCIC);  // Reports out the variables to the test executive
      TXJitterTJDJRJReportImage(beforeAfterCIC);  // Takes the screenshots for the report

      }
      catch (Exception ex)  // Every Cust needs a general exception flow
      {
        UserMsg.Tell("Error thrown: \n" + ex.Message + "\nfrom Cust_TXJitterTJRJDJ_CIC", UserMsg.EMsgType.Critical);
        CancelTest();
      }   
      return true;
    }

    // Sets all variables used in this step
    public void InitializeVars()
    {
      // RJppBeforeCIC_MFTP is set only when RJppBeforeCIC is defined; otherwise it keeps its
      // previous value or 0.0.
      if (Eval.IsVarDefined("RJppBeforeCIC"))
      {
        RJppBeforeCIC_MFTP = Eval.GetVar("RJppBeforeCIC");
      }
      DJddBeforeCIC = 0.0;
      TJBeforeCIC = 0.0;
      DCDBeforeCIC = 0.0;
      DJddAfterCIC = 0.0;
      TJAfterCIC = 0.0;
      DCDAfterCIC = 0.0;
      TJDynamicSpec = 0.0;
      targetMemoryDepth = Cust_Statics.Cust_StaticsInstance().JitterDetermineFrameSpecificTargetLength();
      acqPerDig = Cust_Statics.Cust_StaticsInstance().JitterDetermineFrameSpecificAcqPerDig(mTest.Header.Tag);
      CDRLoopBW = Eval.GetVar(attribCDRLoopBW);       
      jitterAtBER = cfgVar.GetVariable("JitterAtBER");
    }

    // This definition holds all state information to set up the scope for this test
    // CDI_105 TXJitter needs to be Edge trigger at 40G
    public void TXJitterTJDJRJSetup()
    {
      ScopeIO = ZenriVio.Framework.FW.IO.Scope;
      ScopeIO.Output(":Meas:clear");
      ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY ON");
      ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY ON");
      Cust_Statics.VerticalScaleSetupStatic(cfgVar.GetVariable("DutTxPos"), "SCALE", Eval.GetVar("DutTxPosOffset").ToString(), Eval.GetVar("DutTxPosScale").ToString());
      Cust_Statics.VerticalScaleSetupStatic(cfgVar.GetVariable("DutTxNeg"), "SCALE", Eval.GetVar("DutTxPosOffset").ToString(), Eval.GetVar("DutTxPosScale").ToString());
      Cust_Statics.TopBaseSetupStatic("standard", "DUMMY", "DUMMY", "ALL");
      Cust_Statics.ThresholdSetupStatic("voltage", "10E-3", "0", "-10E-3", "ALL");
      ScopeIO.Output(":MEASure:CLOCK:METHOD SOPLL, " + Eval.GetVar("Nominal_DUT_DataRate") + "," + CDRLoopBW + "," + cfgVar.GetVariable("DampingFactor"));
      Cust_Statics.TriggerSetupStatic(cfgVar.GetVariable("DutTxPos"), "EDGE", "SINGLE", "POSITIVE", Eval.GetVar("DutTriggerLevel").ToString());
      ScopeIO.Output(":ACQuire:Interpolate OFF");
      ScopeIO.Output(":ACQuire:SRATe 40G");
      ScopeIO.Output(":ACQuire:POINts 256E+3");
      ScopeIO.Output(":DIG");
    }

    // Jitter measurement 
    public void TXJitterTJDJRJMeasurement(string RJDJsource)
    {
      ScopeIO = ZenriVio.Framework.FW.IO.Scope;
      ScopeIO.Output(":CDISPLAY");      
      string patternLengthMode = Cust_Statics.Cust_StaticsInstance().PatternLengthMode();
      Cust_Statics.JitterSetupStatic("ON", patternLengthMode, RJDJsource, "BOTH", jitterAtBER, "UNITinterval", "NONE", "NARROW", "609");     
      // Keeps digitizing until the target memory depth is reached so the jitter decomposition has
      // enough edges.
      Cust_Statics.Cust_DigUntilTargetMemoryDepth(Evaluator, Test, acqPerDig, targetMemoryDepth, false);      
      // The pause lets the scope finish updating the jitter results before they are read.
      System.Threading.Thread.Sleep(1500);
    }

    // Calculation and report out variables for this test
    public void TXJitterTJDJRJCalculateReportVariables(string beforeAfterCIC)
    {
      // Fills Jitter_DJ, Jitter_TJ and Jitter_DCD, which are read back immediately below.
      Cust_Statics.MeasTJRJDJStepStatic(Evaluator, Test, "1200000");

      if (Eval.IsVarDefined("RJppBeforeCIC"))
      {
        // Values above 9e+37 are treated as no valid measurement and make the dynamic spec -1;
        // otherwise the spec is RJ plus 0.34, e.g. 0.10 gives 0.44.
        if (RJppBeforeCIC_MFTP > 9e+37)
        {
          TJDynamicSpec = -1;
        }
        else
        {
          TJDynamicSpec = RJppBeforeCIC_MFTP + .34;
        }
      }

      // Any value other than "Before", including an empty string, takes the after-CIC branch.
      if (beforeAfterCIC == "Before")  // Variable assignment Before CIC is enabled and saving BER curves
      {
        DJddBeforeCIC = Eval.GetVar("Jitter_DJ");
        TJBeforeCIC = Eval.GetVar("Jitter_TJ");
        DCDBeforeCIC = Eval.GetVar("Jitter_DCD");        
        Eval.SetVar("TJBeforeCIC_1PICO", TJBeforeCIC);
        Eval.SetVar("DJddbeforeCIC", DJddBeforeCIC);
        Eval.SetVar("DCDBeforeCIC", DCDBeforeCIC);
        // TJDynamicSpec is written as 0.0 when RJppBeforeCIC is not defined.
        Eval.SetVar("TJDynamicSpec", TJDynamicSpec);
      }

      else  // Variable assignment after CIC is enabled and saving BER curves
      {
        DJddAfterCIC = Eval.GetVar("Jitter_DJ");
        TJAfterCIC = Eval.GetVar("Jitter_TJ");
        DCDAfterCIC = Eval.GetVar("Jitter_DCD");        
        Eval.SetVar("TJAfterCIC_1PICO", TJAfterCIC);
        Eval.SetVar("DJddAfterCIC", DJddAfterCIC);
        Eval.SetVar("DCDAfterCIC", DCDAfterCIC);
        Eval.SetVar("TJDynamicSpec", TJDynamicSpec);
      }

      if (Eval.IsVarDefined("RJppBeforeCIC"))
      {
        Eval.SetVar("RJppBeforeCIC_MFTP", RJppBeforeCIC_MFTP);
      } 
    }

    // Take screenshots for the report
    public void TXJitterTJDJRJReportImage(string beforeAfterCIC)
    {
      // Save TJ graph and BER graph
      if (beforeAfterCIC=="Before")
      {      
      ScopeIO.Output(":MEASure:RJDJ:GRAphs 512");
      TakeScreenShot("TJ Before CIC", "TJ_BeforeCIC_Image", "TJ_BeforeCIC_Image");
      // Graph setting 512 shows the TJ graph and 64 shows only the BER curve; each must be set
      // before its screenshot.
      ScopeIO.Output(":MEASure:RJDJ:GRAphs 64");  // 64 BER only
      TakeScreenShot("BER Before CIC", "BER_BeforeCIC_Image", "BER_BeforeCIC_Image");
      }

      // Save TJ graph and BER graph
      else
      {
      ScopeIO.Output(":MEASure:RJDJ:GRAphs 512");
      TakeScreenShot("TJ After CIC", "TJ_AfterCIC_Image", "TJ_AfterCIC_Image");
      ScopeIO.Output(":MEASure:RJDJ:GRAphs 64");  // 64 BER only
      TakeScreenShot("BER After CIC","BER_AfterCIC_Image", "BER_AfterCIC_Image");
      }
    }

    // Take one screen shot, rename it, move and reference it in the config variable
    public void TakeScreenShot(string actualDescriptor, string configVar, string imageName)
    {
      ComplianceStep screenShot_step = new ComplianceStep();

      screenShot_step.ActualDescriptor = actualDescriptor;

      FireNewScopeImage(this, new ReportImageArgs(mTest, screenShot_step, screenShot_step.GetHashCode(), false));

      // Copy image to test executive computer
      string imgTempDir = "";
      TranslateParam("%STG:ReportDir%", ref imgTempDir);
      imgTempDir = imgTempDir + "\\" + screenShot_step.Imagefile;

      System.IO.File.Copy(imgTempDir, Settings.GetInstance().ReportFilesDir + "\\" + imageName + ".png", true);
      Config.GetInstance().SetVariable(configVar, Settings.GetInstance().ReportFilesDir + "\\" + imageName + ".png");
    }

    // Enable TJ and TJ+DJ (CIC) filter, continues to measure TJDJRJ on the scope and save BER curves, report out variables
    public void TXJitterTJDJRJExecute()
    {
      if (beforeAfterCIC == "Before")
      {
      ScopeIO.Output(":FUNCTION1:SUBTRACT " + cfgVar.GetVariable("DutTxPos") + "," + cfgVar.GetVariable("DutTxNeg"));
      Cust_Statics.UDFScalingStatic("FUNCTION1", "ON", "AUTO", "DUMMY", "DUMMY", "MANUAL", Eval.GetVar("DutTxDiffOffset").ToString(), Eval.GetVar("DutTxDiffRange").ToString());     
      ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY OFF");
      ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY OFF");
      TXJitterTJDJRJMeasurement("FUNCTION1");
      }

      else
      {
      // The after-CIC path first measures FUNCTION1 unfiltered, then builds FUNCTION2 from it and
      // measures again, so FUNCTION1 must stay defined until the convolution is set up.
      ScopeIO.Output(":FUNCTION1:SUBTRACT " + cfgVar.GetVariable("DutTxPos") + "," + cfgVar.GetVariable("DutTxNeg"));
      Cust_Statics.UDFScalingStatic("FUNCTION1", "ON", "AUTO", "DUMMY", "DUMMY", "MANUAL", Eval.GetVar("DutTxDiffOffset").ToString(), Eval.GetVar("DutTxDiffRange").ToString());
      ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY OFF");
      ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY OFF");
      TXJitterTJDJRJMeasurement("FUNCTION1");
      // Unlike the eye-height step, this convolution passes 0 instead of 20e9 as the last
      // argument.
      Cust_Statics.UDFConvolutionStatic("CConvolve", "FUNCTION2", "FUNCTION1", "SATA_CIC_Spec.s4p", 2, 0);
      Cust_Statics.UDFScalingStatic("FUNCTION2", "ON", "AUTO", "DUMMY", "DUMMY", "AUTO", "DUMMY", "DUMMY");
      Cust_Statics.GenericScalingStatic("FUNCTION2", .75, "ON");
      Cust_Statics.UDFScalingStatic("FUNCTION2", "ON", "AUTO", "DUMMY", "DUMMY", "MANUAL", TestStepLib.Evaluator.Instance.GetVar("FUNCTION2_OFFSET").ToString(), TestStepLib.Evaluator.Instance.GetVar("FUNCTION2_RANGE").ToString());
      ScopeIO.Output(":FUNCTION1:DISPLAY OFF");  // FUNCTION1 gets disabled after adding CIC filter      
      // The second measurement overwrites the jitter results, so only the filtered values are
      // reported in this branch.
      TXJitterTJDJRJMeasurement("FUNCTION2");
      }      
    }

    // Checks to see if Jitter_PatternMode is set to "arbitrary." If so then it will return arbitrary and the bit length, else it is AUTO.
    public string PatternLengthMode()
    {
      // Comparison is case-sensitive; only the exact value "Arbitrary" selects the arbitrary
      // pattern string.
      if (cfgVar.GetVariable("Jitter_PatternMode") == "Arbitrary")
      {
        return cfgVar.GetVariable("Jitter_PatternMode") + ",-3,11";
      }
      return "AUTO";
    }
  }
}

/*
 * Measures the inner eye height of the differential transmit signal after it has been convolved
 * with the CIC S-parameter file, and publishes the results as evaluator variables.
 * ImplementPerformStep runs four steps in a fixed order. First it resets the fields. Then it
 * configures the scope and builds FUNCTION1 (positive minus negative) and FUNCTION2 (FUNCTION1
 * convolved and rescaled). Next it takes vertical histograms of FUNCTION2 above and below zero.
 * Last it reports the values. The eye fields are shared between the measurement and reporting
 * methods, and each histogram also saves a screenshot to the report files directory.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using TestStepLib;
using TestStepLib.Steps;
using AgtAppUtilClass;

namespace Agilent.Velmevio.Apps.SATA6G
{
  public class Cust_VdiffTXMinGen3i : TestStep
  {
    #region Attributes Section
    [XmlAttribute("attribCDRLoopBW")]
    public string attribCDRLoopBW = "";
    #endregion
    
    private Sicl ScopeIO;
    private Config cfgVar = Config.GetInstance();
    private double CDRLoopBW;
    private double eyeHeight;
    private double eyeTop_Mean;
    private double eyeTop_StdDev;
    private double eyeBottom_Mean;
    private double eyeBottom_StdDev;
    private double eyeTopMarker;
    private double eyeBottomMarker;
    private double histogramLeft;
    private double histogramRight;
    
    /// <summary>
    /// A user cancel exception is swallowed with no message, while any other exception shows a
    /// critical message and cancels the test; true is returned in every case.
    /// </summary>
    public override bool ImplementPerformStep()
    {
      try
      {
        InitializeVars();                   // Sets or clears all variables at the beginning
        VdiffTXMinGen3iMeasurementSetup();  // Sets up Infiniium to make Vdiff TX testst
        VdiffTXMinGen3iMeasurement();       // Sets up the Histogram strobing and takes hist values and screenshots at each strobe position
        VdiffTXMinGen3iReportVariables();   // Reports out the variables to the test executive
      }
      catch (TestStepLib.Test.UserCancelledTestException)
      {
        // User cancelled, do nothing and exit implementperformstep
      }
      catch (Exception ex)
      {
        UserMsg.Tell("Error thrown: \n" + ex.Message + "\nfrom Cust_VdiffTXMinGen3i", UserMsg.EMsgType.Critical);
        CancelTest();
      }
      return true;
    }
    
    public void InitializeVars()
    {
      // The attribCDRLoopBW attribute holds the name of an evaluator variable, and the bandwidth
      // is read from that variable.
      CDRLoopBW = Eval.GetVar(attribCDRLoopBW);
      eyeHeight = 0.0;
      eyeTop_Mean = 0.0;
      eyeTop_StdDev = 0.0;
      eyeBottom_Mean = 0.0;
      eyeBottom_StdDev = 0.0;
      eyeTopMarker = 0.0;
      eyeBottomMarker = 0.0;
      // Nothing in this class changes histogramLeft or histogramRight after this line, so both
      // histograms and the markers receive 0.0 for them.
      histogramLeft = 0.0;
      histogramRight = 0.0;
    }
    
    public void VdiffTXMinGen3iMeasurementSetup()
    {
      ScopeIO = ZenriVio.Framework.FW.IO.Scope;
      ScopeIO.Output(":Meas:clear");
      ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY ON");
      ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY ON");
      Cust_Statics.VerticalScaleSetupStatic(cfgVar.GetVariable("DutTxPos"), "SCALE", Eval.GetVar("DutTxPosOffset").ToString(), Eval.GetVar("DutTxPosScale").ToString());
      Cust_Statics.VerticalScaleSetupStatic(cfgVar.GetVariable("DutTxNeg"), "SCALE", Eval.GetVar("DutTxPosOffset").ToString(), Eval.GetVar("DutTxPosScale").ToString());
      ThresholdSettings();
      Cust_Statics.TriggerSetupStatic(cfgVar.GetVariable("DutTxPos"), "EDGE", "SINGLE", "POSITIVE", Eval.GetVar("DutTriggerLevel").ToString());
      ScopeIO.Output(":ACQuire:Interpolate ON");
      ScopeIO.Output(":ACQuire:SRATe 40G");
      ScopeIO.Output(":ACQuire:POINts 262E+3");
      ScopeIO.Output(":DIG");
      // FUNCTION1 is the differential signal, and once it exists the single-ended channels are
      // hidden.
      ScopeIO.Output(":FUNCTION1:SUBTRACT " + cfgVar.GetVariable("DutTxPos") + "," + cfgVar.GetVariable("DutTxNeg"));
      Cust_Statics.UDFScalingStatic("FUNCTION1", "ON", "AUTO", "DUMMY", "DUMMY", "MANUAL", Eval.GetVar("DutTxDiffOffset").ToString(), Eval.GetVar("DutTxDiffRange").ToString());
      ScopeIO.Output(":" + cfgVar.GetVariable("DutTxPos") + ":DISPLAY OFF");
      ScopeIO.Output(":" + cfgVar.GetVariable("DutTxNeg") + ":DISPLAY OFF");
      // Enable CIC convolution
      Cust_Statics.UDFConvolutionStatic("CConvolve", "FUNCTION2", "FUNCTION1", "SATA_CIC_Spec.s4p", 2, 20e9);
      // FUNCTION2 is autoscaled, then scaled by the 0.75 factor, then fixed to a manual vertical
      // offset and range read from the FUNCTION2_OFFSET and FUNCTION2_RANGE evaluator variables.
      Cust_Statics.UDFScalingStatic("FUNCTION2", "ON", "AUTO", "DUMMY", "DUMMY", "AUTO", "DUMMY", "DUMMY");
      Cust_Statics.GenericScalingStatic("FUNCTION2", .75, "ON");
      Cust_Statics.UDFScalingStatic("FUNCTION2", "ON", "MANUAL", "0", "200E-12", "MANUAL", TestStepLib.Evaluator.Instance.GetVar("FUNCTION2_OFFSET").ToString(), TestStepLib.Evaluator.Instance.GetVar("FUNCTION2_RANGE").ToString());
      ScopeIO.Output(":FUNCTION1:DISPLAY OFF"); // FUNCTION1 gets disabled after adding CIC filter
    }
    
    public void VdiffTXMinGen3iMeasurement()
    {
      ScopeIO = ZenriVio.Framework.FW.IO.Scope;
      // Clock recovery uses the nominal data rate, the loop bandwidth read in InitializeVars and
      // the configured damping factor; folding both bits with color grade on builds the eye that
      // the histograms sample.
      ScopeIO.Output(":MEASure:CLOCK:METHOD SOPLL, " + Eval.GetVar("Nominal_DUT_DataRate") + "," + CDRLoopBW + "," + cfgVar.GetVariable("DampingFactor"));
      ScopeIO.Output(":MTESt:FOLDing:BITS BOTH");
      ScopeIO.Output(":MTESt:FOLDing ON");
      ScopeIO.Output(":DISPlay:CGRade ON");
      // This histogram window is bounded by 2 and 0 on FUNCTION2 (the upper level), and its mean
      // and standard deviation must be queried before the next setup replaces it.
      Cust_Statics.HistogramSetup("WAVEFORMS", "VERTICAL", 3, "FUNCTION2", 2, 0, histogramLeft, histogramRight);
      eyeTop_Mean = ScopeIO.QueryDouble(":measure:histogram:mean?");
      eyeTop_StdDev = ScopeIO.QueryDouble(":measure:histogram:STDDev?");
      TakeScreenShot("EyeTop", "EyeTop_Image", "EyeTop_Image");
      // This second window, bounded by 0 and -2, samples the lower level.
      Cust_Statics.HistogramSetup("WAVEFORMS", "VERTICAL", 3, "FUNCTION2", 0, -2, histogramLeft, histogramRight);
      eyeBottom_Mean = ScopeIO.QueryDouble(":measure:histogram:mean?");
      eyeBottom_StdDev = ScopeIO.QueryDouble(":measure:histogram:STDDev?");
      TakeScreenShot("EyeBottom", "EyeBottom_Image", "EyeBottom_Image");
      // Each marker sits 3 standard deviations inside its level, e.g. a top mean of 0.40 with
      // StdDev 0.01 gives 0.37, a bottom mean of -0.40 with StdDev 0.01 gives -0.37, so eyeHeight
      // is 0.74.
      eyeTopMarker = eyeTop_Mean - (3 * eyeTop_StdDev);
      eyeBottomMarker = eyeBottom_Mean + (3 * eyeBottom_StdDev);
      eyeHeight = eyeTopMarker - eyeBottomMarker;
      // Manual markers at the two 3-sigma levels show the computed eye height on the scope
      // display.
      Cust_Statics.SetMarkersStatic("MANUAL", "FUNCTION2", "FUNCTION2", histogramLeft.ToString(), histogramRight.ToString(), eyeTopMarker.ToString(), eyeBottomMarker.ToString());
    }
    
    public void VdiffTXMinGen3iReportVariables()
    {
      // Only the eye height and the histogram statistics are written here; the image paths are set
      // by TakeScreenShot.
      Eval.SetVar("VdiffTX_Min_Gen3i", eyeHeight);
      Eval.SetVar("VdiffTX_Min_Gen3i_EyeTopMean", eyeTop_Mean);
      Eval.SetVar("VdiffTX_Min_Gen3i_EyeTopStdDev", eyeTop_StdDev);
      Eval.SetVar("VdiffTX_Min_Gen3i_EyeTopMarker", eyeTopMarker);
      Eval.SetVar("VdiffTX_Min_Gen3i_EyeBottomMean", eyeBottom_Mean);
      Eval.SetVar("VdiffTX_Min_Gen3i_EyeBottomStdDev", eyeBottom_StdDev);
      Eval.SetVar("VdiffTX_Min_Gen3i_EyeBottomMarker", eyeBottomMarker);
    }
    
    public void ThresholdSettings()
    {
      Cust_Statics.TopBaseSetupStatic("STANDARD", "DUMMY", "DUMMY", "ALL");

      // Measurement thresholds are set at 10E-3, 0 and -10E-3 volts for all sources.
      ScopeIO.Output(":MEASure:DEFine THResholds,VOLTage,10E-3,0,-10E-3,ALL");

    }
    
    // Take one screen shot, rename it, move and reference it in the config variable
    public void TakeScreenShot(string actualDescriptor, string configVar, string imageName)
    {
      ComplianceStep screenShot_step = new ComplianceStep();

      screenShot_step.ActualDescriptor = actualDescriptor;

      // Imagefile is read from screenShot_step after this event is raised, so the capture must
      // have set it by then.
      FireNewScopeImage(this, new ReportImageArgs(mTest, screenShot_step, screenShot_step.GetHashCode(), false));

      // Copy image to test executive computer
      string imgTempDir = "";
      TranslateParam("%STG:ReportDir%", ref imgTempDir);
      imgTempDir = imgTempDir + "\\" + screenShot_step.Imagefile;

      // Overwrite is enabled so a rerun replaces the earlier image, and the config variable then
      // records the copied path for the report.
      System.IO.File.Copy(imgTempDir, Settings.GetInstance().ReportFilesDir + "\\" + imageName + ".png", true);
      Config.GetInstance().SetVariable(configVar, Settings.GetInstance().ReportFilesDir + "\\" + imageName + ".png");
    }
  }
}

/*
 * Runs an OOB signal-detection threshold test: it prepares the session, drives the pulse generator
 * at one or more stimulus amplitudes, and records whether the device under test responded to or
 * rejected each stimulus. ImplementPerformStep sets the order: operator prompt, attribute parsing,
 * one-time setup, connection instructions, then the stress runs. Each stress run loads an
 * amplitude into the pulse generator, runs a manual or automated detection step, then disarms the
 * output. Detection results go through the shared OOBResponseRejectStatus field, where 0 means the
 * expected behaviour was seen and 1 means it was not. The sweep logic and the reporting method
 * read that field. Results leave the class as evaluator and config variables, not as the step's
 * return value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TestStepLib.Steps;
using ZenriVio.Framework;
using TestStepLib;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Drives the pulse generator at one or more stimulus amplitudes and records whether the device
    /// responded to or rejected the OOB signal.
    /// </summary>
    public class Cust_OOBSignalDetectionThreshold : TestStep
    {
        /// <summary>
        /// Fetched again on every load or turn-off call rather than once, so each call uses the
        /// connection the framework currently returns for "pulsegen".
        /// </summary>
        private AgtAppUtilClass.Sicl PulseIO;
        private AgtAppUtilClass.Sicl ScopeIO;
        /// <summary>
        /// Config singleton taken at construction; every GetVariable/SetVariable in this class
        /// reads or writes state shared with other steps in the run.
        /// </summary>
        private TestStepLib.Config cfgVar = TestStepLib.Config.GetInstance();
        private bool useAttenuator = false;
        /// <summary>
        /// Defaults to 0. If no detection step runs, for example when the mode is neither "manual"
        /// nor "auto", the value left by the previous run is reported again.
        /// </summary>
        private double OOBResponseRejectStatus;
        private double DutTxDifftVoltPoint;
        /// <summary>
        /// Filled only by ParseUserConfigVars after a successful calibration. While it is 0, the
        /// response sweep runs only keys at or below 0 plus the forced 0.21 entry.
        /// </summary>
        private double debugResponseStartVolt;
        private double debugRejectStartVolt;
        private Cust_OOBResponseDetectionSetup cust_OOBResponseDetectionSetup;
        private Cust_OOBDriveCOMWAKEResponseDetection cust_OOBDriveHostCOMINITResponseDetection;
        private Cust_OOBDriveHostASRCOMINITRejectionDetection cust_OOBDriveHostASRCOMINITRejectionDetection;
        private Cust_OOBHostASRCOMWAKEResponseDetection cust_OOBHostASRCOMINITResponseDetection;
        private Cust_OOBGapVThreshDetectionManualTest cust_OOBGapVThreshDetectionManualTest;

        /// <summary>
        /// Besides being parsed as the amplitude, the substituted text is compared with
        /// kp.Key.ToString() during sweeps. It must therefore match the double's text form exactly:
        /// "0.2" matches a 0.2 key, but "0.20" does not.
        /// </summary>
        [XmlAttribute]
        public string attribDesiredScopeVampt = "";
        [XmlAttribute]
        public string attribTargetOOBResponse = "";
        /// <summary>
        /// Compared case-insensitively; only "COMINIT" selects a detection step in
        /// InitializeResponseRejectObjects.
        /// </summary>
        [XmlAttribute]
        public string attribOOBStimulus = "";
        [XmlAttribute]
        public string attribResponseReject = "";
        [XmlAttribute]
        public string attribDevice = "";
        [XmlAttribute]
        public string attribUseAttenuator = "";
        /// <summary>
        /// Working amplitude read by GetDesiredVoltage. Debug sweeps overwrite it at each step, so
        /// after a sweep it holds the last amplitude run, not the configured one.
        /// </summary>
        private string desiredScopeVampt = "";
        private string responseReject = "";
        private string device = "";
        private string OOBStimulus = "";

        public Cust_OOBSignalDetectionThreshold()
        {

        }

        public override bool ImplementPerformStep()
        {
            // This local shadows the ScopeIO field, so the timeout is applied to the connection
            // returned here and the field is left untouched.
            AgtAppUtilClass.Sicl ScopeIO = ZenriVio.Framework.FW.IO.Scope;
            // The long timeout covers operator prompts and detection runs; it is reduced again at
            // the end of a normal return.
            ScopeIO.Timeout = 80000;
            // Reset in shared config before this step loads its own pattern file into the pulse
            // generator.
            cfgVar.SetVariable("_cfg_PreviousTestPattern", "New");
            CheckForCancel();
            Cust_Statics.Cust_AskUserPutDUTIntoOOBModeStatic(Evaluator, Test);

            // Must run before the setup and connection checks, which depend on device, stimulus
            // and attenuator settings parsed here.
            ParseUserConfigVars();
            // Reset each run so an error message from an earlier run is not read back as this
            // run's result.
            cfgVar.SetVariable("OOBGapVthreshErrorMesssage", "N/A");
            VerifyOOBGapVThreshSetup();

            CheckChangeConnectionNeeded();

            DetermineVthreshStressModes();
            ScopeIO.Timeout = 40000;

            // Always returns true; pass or fail is conveyed only through the variables written by
            // OOBThresholdDetectionReportPassFail.
            return true;
        }

        /// <summary>
        /// Debug modes sweep the calibrated amplitude table; otherwise a single run at the
        /// configured amplitude is reported.
        /// </summary>
        public void DetermineVthreshStressModes()
        {
            string OOBPassedLimitDebugMeassage = "";
            // The flag must equal "Enable" exactly, while responseReject is upper-cased. An
            // enabled flag paired with the other mode falls through to the single normal run.
            if ((cfgVar.GetVariable("VthreshDebugResponsetoInconsistent") == "Enable") && (responseReject.ToUpper() == "RESPONSE"))
            {
                // y counts every table entry, including skipped ones. The "All Responded" report
                // therefore fires only if the table's last entry passes the filter, either because
                // it is within range or because it is 0.21.
                int y = 0;
                // Iteration follows the dictionary's enumeration order, which the sweep treats as
                // the amplitude step order.
                foreach (KeyValuePair<double, double> kp in Globals.PulsegenCalValueStatic)
                {
                    y++;

                    // Amplitudes at or below the rounded start voltage are run, and 0.21 is always
                    // included.
                    if ((kp.Key <= debugResponseStartVolt) || kp.Key == 0.21)
                    {
                        desiredScopeVampt = kp.Key.ToString();
                        VthreshStressExecution();
                        // When the step matches the configured amplitude, its status is also
                        // stored as the regular test result.
                        if (Eval.SubstituteVars(attribDesiredScopeVampt) == kp.Key.ToString())
                        {
                            OOBThresholdDetectionReportPassFail(true, "", "");
                        }
                        // The first failure to respond ends the sweep and records that amplitude
                        // in mV, e.g. 0.15 V gives "150mV".
                        if (OOBResponseRejectStatus == 1)
                        {
                            double OOBPassedLimitmV = kp.Key * 1000;
                            OOBPassedLimitDebugMeassage = OOBPassedLimitmV.ToString() + "mV";
                            OOBThresholdDetectionReportPassFail(true, OOBPassedLimitDebugMeassage, "RESPONSE");
                            break;
                        }
                        else if (OOBResponseRejectStatus == 0 && y == Globals.PulsegenCalValueStatic.Count)
                        {
                            OOBPassedLimitDebugMeassage = "All Responded within debug range steps";
                            OOBThresholdDetectionReportPassFail(true, OOBPassedLimitDebugMeassage, "RESPONSE");
                        }
                    }
                }
            }
            else if ((cfgVar.GetVariable("VthreshDebugInconsistentToReject") == "Enable") && (responseReject.ToUpper() == "REJECT"))
            {
                // xr counts every entry, as y does in the response sweep, so the final "No Total
                // Reject" report needs the last table entry itself to be run.
                int xr = 0;
                int yr = 0;
                // Starts at 1 so the in-range condition holds until the first reject is seen.
                OOBResponseRejectStatus = 1;
                foreach (KeyValuePair<double, double> kp in Globals.PulsegenCalValueStatic)
                {
                    xr++;

                    // Once a reject occurs, later entries are skipped except 0.04, which is always
                    // run.
                    if ((kp.Key <= debugRejectStartVolt && OOBResponseRejectStatus == 1) || kp.Key == 0.04)
                    {
                        desiredScopeVampt = kp.Key.ToString();
                        VthreshStressExecution();
                        if (Eval.SubstituteVars(attribDesiredScopeVampt) == kp.Key.ToString())
                        {
                            OOBThresholdDetectionReportPassFail(true, "", "");
                        }
                        // yr latches the first reject so only its amplitude is recorded.
                        if (OOBResponseRejectStatus == 0 && yr == 0)
                        {
                            double OOBPassedLimitmV = kp.Key * 1000;
                            OOBPassedLimitDebugMeassage = OOBPassedLimitmV.ToString() + "mV";
                            OOBThresholdDetectionReportPassFail(true, OOBPassedLimitDebugMeassage, "REJECT");
                            yr = 1;
                        }
                        else if (OOBResponseRejectStatus == 1 && yr == 0 && xr == Globals.PulsegenCalValueStatic.Count)
                        {
                            OOBPassedLimitDebugMeassage = "No Total Reject events occur. All Responded(either fully responded or inconsistent) within debug range steps";
                            OOBThresholdDetectionReportPassFail(true, OOBPassedLimitDebugMeassage, "REJECT");
                        }
                    }
                }
            }
            else
            {
                // Without debug mode the configured amplitude from ParseUserConfigVars is run
                // once, and its status is written unconditionally.
                VthreshStressExecution();
                OOBThresholdDetectionReportPassFail(false, "", "");
            }

        }

        /// <summary>
        /// Output is disarmed after each detection so the generator doesn't keep driving between
        /// steps.
        /// </summary>
        public void VthreshStressExecution()
        {

            // Passing false selects the test amplitude from desiredScopeVampt rather than the
            // setup amplitude.
            LoadPulsegenStimulusVpp(false);
            // Detection runs while the generator is armed by the load above; the order of these
            // three calls keeps the stimulus active only during detection.
            AutoOrManualMode();
            TurnOffPulsegenOutput();

        }

        /// <summary>
        /// Runs the setup step and publishes the transmit voltage point it measures as the
        /// evaluator variable "tVoltVoltagePoint".
        /// </summary>
        public void VerifyOOBGapVThreshSetup()
        {

            // The one-time setup runs only while this flag reads "false"; the setup step is
            // expected to change it.
            if (cfgVar.GetVariable("StartedOOBResponseDetectionSetup") == "false")
            {
                // Loads the setup amplitude, not the test amplitude, before the setup step
                // measures the transmit voltage.
                LoadPulsegenStimulusVpp(true);
                cust_OOBResponseDetectionSetup = new Cust_OOBResponseDetectionSetup();
                // Gives the child step this step's evaluator and test before it runs, so its
                // variable access and cancellation act on the same test.
                cust_OOBResponseDetectionSetup.SetObjRefs(Evaluator, Test);
                cust_OOBResponseDetectionSetup.ImplementPerformStep();
                Eval.SetVar("tVoltVoltagePoint", cust_OOBResponseDetectionSetup.DutTxDifftVoltPoint);
            }
        }

        /// <summary>
        /// The mode string must be exactly "manual" or "auto". Any other value runs no detection,
        /// so OOBResponseRejectStatus keeps its previous value.
        /// </summary>
        public void AutoOrManualMode()
        {
            if (cfgVar.GetVariable("OOBGapVThreshDetectionMode") == "manual")
            {
                // A new dialog step is built for each stress run, using the device,
                // response/reject mode and stimulus parsed for this run.
                cust_OOBGapVThreshDetectionManualTest = new Cust_OOBGapVThreshDetectionManualTest(device, responseReject, OOBStimulus);
                cust_OOBGapVThreshDetectionManualTest.SetObjRefs(Evaluator, Test);
                cust_OOBGapVThreshDetectionManualTest.ImplementPerformStep();
                // Copied before the Cancel check. When the operator cancels, the automated path
                // overwrites this value only for device/stimulus/mode combinations it handles.
                OOBResponseRejectStatus = cust_OOBGapVThreshDetectionManualTest.OOBResponseRejectStatus;

                // The operator chose Cancel, so the automated detection runs and overwrites the
                // status.
                if (cust_OOBGapVThreshDetectionManualTest.OOBAutoManual == 1)
                {
                    //run auto mode same as auto
                    InitializeResponseRejectObjects();
                }

            }
            else if (cfgVar.GetVariable("OOBGapVThreshDetectionMode") == "auto")
            {

                InitializeResponseRejectObjects();

            }
        }

        /// <summary>
        /// Selects the detection step from device, stimulus and response/reject; any other
        /// combination leaves the status unchanged.
        /// </summary>
        public void InitializeResponseRejectObjects()
        {
            // Device, stimulus and mode are upper-cased before comparison, while "HostASR" must
            // equal "Yes" exactly.
            if (device.ToUpper() == "HOST")
            {
                if (OOBStimulus.ToUpper() == "COMINIT")
                {
                    if (responseReject.ToUpper() == "RESPONSE")
                    {
                        if (cfgVar.GetVariable("HostASR") == "Yes")
                        {
                            // For hosts, the stimulus name passed in differs from the one used for
                            // the drive case.
                            cust_OOBHostASRCOMINITResponseDetection = new Cust_OOBHostASRCOMWAKEResponseDetection("ALTERNATE");
                            cust_OOBHostASRCOMINITResponseDetection.SetObjRefs(Evaluator, Test);
                            cust_OOBHostASRCOMINITResponseDetection.ImplementPerformStep();
                            // Response steps expose OOBResponseStatus and rejection steps expose
                            // OOBRejectStatus; both are folded into the one shared status field.
                            OOBResponseRejectStatus = cust_OOBHostASRCOMINITResponseDetection.OOBResponseStatus;
                        }
                        else
                        {
                            cust_OOBDriveHostCOMINITResponseDetection = new Cust_OOBDriveCOMWAKEResponseDetection("COMWAKE");
                            cust_OOBDriveHostCOMINITResponseDetection.SetObjRefs(Evaluator, Test);
                            cust_OOBDriveHostCOMINITResponseDetection.ImplementPerformStep();
                            OOBResponseRejectStatus = cust_OOBDriveHostCOMINITResponseDetection.OOBResponseStatus;
                        }
                    }
                    else if (responseReject.ToUpper() == "REJECT")
                    {
                        if (cfgVar.GetVariable("HostASR") == "Yes")
                        {
                            cust_OOBDriveHostASRCOMINITRejectionDetection = new Cust_OOBDriveHostASRCOMINITRejectionDetection();
                            cust_OOBDriveHostASRCOMINITRejectionDetection.SetObjRefs(Evaluator, Test);
                            cust_OOBDriveHostASRCOMINITRejectionDetection.ImplementPerformStep();
                            OOBResponseRejectStatus = cust_OOBDriveHostASRCOMINITRejectionDetection.OOBRejectStatus;
                        }
                        else
                        {
                            // Both HostASR branches run the same rejection step.
                            cust_OOBDriveHostASRCOMINITRejectionDetection = new Cust_OOBDriveHostASRCOMINITRejectionDetection();
                            cust_OOBDriveHostASRCOMINITRejectionDetection.SetObjRefs(Evaluator, Test);
                            cust_OOBDriveHostASRCOMINITRejectionDetection.ImplementPerformStep();
                            OOBResponseRejectStatus = cust_OOBDriveHostASRCOMINITRejectionDetection.OOBRejectStatus;
                        }
                    }
                }
            }
            else if (device.ToUpper() == "DRIVE")
            {
                if (OOBStimulus.ToUpper() == "COMINIT")
                {
                    if (responseReject.ToUpper() == "RESPONSE")
                    {
                        // The drive case passes "COMINIT" to the same response-detection class the
                        // host non-ASR branch builds with "COMWAKE".
                        cust_OOBDriveHostCOMINITResponseDetection = new Cust_OOBDriveCOMWAKEResponseDetection("COMINIT");
                        cust_OOBDriveHostCOMINITResponseDetection.SetObjRefs(Evaluator, Test);
                        cust_OOBDriveHostCOMINITResponseDetection.ImplementPerformStep();
                        OOBResponseRejectStatus = cust_OOBDriveHostCOMINITResponseDetection.OOBResponseStatus;
                    }
                    else if (responseReject.ToUpper() == "REJECT")
                    {

                        cust_OOBDriveHostASRCOMINITRejectionDetection = new Cust_OOBDriveHostASRCOMINITRejectionDetection();
                        cust_OOBDriveHostASRCOMINITRejectionDetection.SetObjRefs(Evaluator, Test);
                        cust_OOBDriveHostASRCOMINITRejectionDetection.ImplementPerformStep();
                        OOBResponseRejectStatus = cust_OOBDriveHostASRCOMINITRejectionDetection.OOBRejectStatus;
                    }
                }
            }
        }

        /// <summary>
        /// Must run before any stress run, since every other method reads the private copies and
        /// the debug start voltages set here.
        /// </summary>
        public void ParseUserConfigVars()
        {
            OOBStimulus = Eval.SubstituteVars(attribOOBStimulus);
            responseReject = Eval.SubstituteVars(attribResponseReject);
            device = Eval.SubstituteVars(attribDevice);
            desiredScopeVampt = Eval.SubstituteVars(attribDesiredScopeVampt);

            // Debug start voltages are read only after a successful calibration; otherwise they
            // stay 0.
            if (cfgVar.VariableExists("DebugCalibrationAndInterpolationStatus") && cfgVar.GetVariable("DebugCalibrationAndInterpolationStatus") == "Success")
            {
                debugResponseStartVolt = Convert.ToDouble(cfgVar.GetVariable("VthreshDebugResponsetoInconsistentStartVdiff"));
                debugRejectStartVolt = Convert.ToDouble(cfgVar.GetVariable("VthreshDebugInconsistentToRejectStartVdiff"));
                // The sweep step size is rounded to 3 decimals; a zero step would make the
                // snapping below produce NaN.
                double modVal = Math.Round(Convert.ToDouble(cfgVar.GetVariable("VthreshDebugResponsetoInconsistentSteps")), 3);
                //Round to closest		
                debugResponseStartVolt = Math.Floor(debugResponseStartVolt / modVal + 0.5) * modVal;
                // Same snapping for the reject start, using the response step size for both.
                // Example: 0.137 V with a 0.02 V step gives 0.137/0.02 = 6.85, plus 0.5 floors to
                // 7, so the start becomes 0.14.
                debugRejectStartVolt = Math.Floor(debugRejectStartVolt / modVal + 0.5) * modVal;
                // Rounding to 3 decimals strips binary residue from the multiply, so the start
                // compares cleanly against table keys in the sweeps.
                debugResponseStartVolt = Math.Round(debugResponseStartVolt, 3, MidpointRounding.AwayFromZero);
                debugRejectStartVolt = Math.Round(debugRejectStartVolt, 3, MidpointRounding.AwayFromZero);
            }

            string attenString = Eval.SubstituteVars(attribUseAttenuator);
            // An empty attribute keeps the default of false; other values must parse as a boolean
            // or the conversion throws.
            if (attenString != "")
            {
                useAttenuator = Convert.ToBoolean(attenString);
            }
        }

        public void LoadPulsegenStimulusVpp(bool isSetupVoltage)
        {

            try
            {
                // Connections are fetched here rather than in the constructor, so the framework's
                // current instruments are used for each load.
                PulseIO = ZenriVio.Framework.FW.IO.GetConnection("pulsegen");
                ScopeIO = ZenriVio.Framework.FW.IO.Scope;

                // Voltages are integer millivolts; 0 or less is taken as missing calibration.
                int desiredVoltage = GetDesiredVoltage(isSetupVoltage);

                // A value of 0 also results when calibration extraction returns 0 or less, so a
                // missing calibration ends in the exception below.
                if (desiredVoltage > 0)
                {
                    // The pattern file is loaded before the amplitudes, so the amplitudes set
                    // below are applied to it.
                    Cust_LoadPulsegen.LoadToPulsegen("Cust_OOBSignalDetectionThreshold->LoadPulsegenStimulusVpp", "\\app\\81134\\OOB\\DRIVEHOSTCOMINIT320nsIDEAL.CMD");
                    //Load Pulsegen with the desired voltage.
                    PulseIO.Output(":VOLT1 " + desiredVoltage + "mV");
                    PulseIO.Output(":VOLT2 " + desiredVoltage + "mV");
                    // Manual arm source followed by ARM:START starts output with the amplitudes
                    // just set; TurnOffPulsegenOutput later issues ARM:STOP under the same source.
                    PulseIO.Output(":ARM:SOURCE MANUAL");
                    PulseIO.Output(":ARM:START");

                    //Get the trigger output divisor.
                    int trigOutDivisor = Convert.ToInt32(PulseIO.Query(":OUTPUT0:DIV?").Substring(1));
                    // Published for later steps that need the trigger output divisor in effect for
                    // this stimulus.
                    Eval.SetVar("CurrentTriggerOutDivisor", trigOutDivisor);
                }
                else
                {
                    // Thrown only to reach the catch just below, which turns it into an error
                    // message and a test cancellation.
                    throw new CalibrationFailureException("Error retrieving calibration data. Please run the automated pulse generator calibration process again.");
                }
            }
            catch (CalibrationFailureException ce)
            {
                AgtAppUtilClass.UserMsg.Tell(ce.Message + "\nFrom Cust_OOBSignalDetectionThreshold->LoadPulsegenStimulusVpp", AgtAppUtilClass.UserMsg.EMsgType.Error);
                // After cancelling, the method returns normally, so control goes back to the
                // caller rather than unwinding.
                Test.CancelTest();
            }
        }

        public void CheckChangeConnectionNeeded()
        {
            // With no attenuator the instructions are skipped entirely and neither started flag is
            // changed.
            if (useAttenuator)
            {
                // Connection instructions are shown once per run; both flags are set after either
                // branch.
                if (cfgVar.GetVariable("StartedAttenuatorsConnections") == "false")
                {
                    // Any device value other than "DRIVE", in any case, gets the host wiring
                    // instructions.
                    if (device.ToUpper() == "DRIVE")
                    {
                        if (AgtAppUtilClass.RemoteAppUtils.IsRemote)
                        {
                            TestStepLib.Settings s = TestStepLib.Settings.GetInstance();
                            string dlgHtmlFullPath = Eval.SubstituteVars("help\\Drive_FERT_Attenuator.html");
                            // Resolves the help page relative to the test configuration directory
                            // so a remote operator gets a path instead of the HTML dialog.
                            string file = AgtAppUtilClass.Utils.GetFile(s.GetTestConfigDir(), dlgHtmlFullPath);

                            string msg = "REMOTE ONLY:\n";
                            msg += "1)Connect the SMA Cable from 81134A Trigger Out to CH4 of the oscilloscope";
                            msg += "\n";
                            msg += "2)Connect the SMA Cable from Pulse Generator CH1 Tx+ and CH2 Tx- to 2 (J2) of the test fixture via 11636B Power Splitter and 8493C (10dB or 20dB) attenuators.";
                            msg += "\n";
                            msg += "3)Connect the SMA Cable from Pulse Generator CH1 Tx- and CH2 Tx+ to 3 (J3) of the test fixture via 11636B Power Splitter and 8493C (10dB or 20dB) attenuators.";
                            msg += "\n";
                            msg += "4)Connect the SMA Cable from 5 (J4) of the test fixture to CH3 of the oscilloscope via an 11742A DC blocker.";
                            msg += "\n";
                            msg += "5)Connect the SMA Cable from 6 (J5) of the test fixture to CH1 of the oscilloscope via an 11742A DC blocker.";
                            msg += "\n";
                            msg += "\n";
                            msg += "Please refer to the connection diagram at the following path: " + file;
                            AgtAppUtilClass.UserMsg.Tell(msg, "SATA Test Connection", AgtAppUtilClass.UserMsg.EMsgType.Informational);
                        }
                        else
                        {
                            Cust_Statics.showDialogStatic(Evaluator, Test, "help\\Drive_FERT_Attenuator.html", "SATA Test Connection");
                        }
                    }
                    else
                    {
                        if (AgtAppUtilClass.RemoteAppUtils.IsRemote)
                        {
                            TestStepLib.Settings s = TestStepLib.Settings.GetInstance();
                            string dlgHtmlFullPath = Eval.SubstituteVars("help\\Host_FERT_Attenuator.html");
                            string file = AgtAppUtilClass.Utils.GetFile(s.GetTestConfigDir(), dlgHtmlFullPath);

                            string msg = "REMOTE ONLY:\n";
                            msg += "1)Connect the SMA Cable from 81134A Trigger Out to CH4 of the oscilloscope.";
                            msg += "\n";
                            msg += "2)Connect the SMA Cable from Pulse Generator CH1 Tx+ and CH2 Tx- to 6 (J5) of the test fixture via 11636B Power Splitter and 8493C (10dB or 20dB) attenuators.";
                            msg += "\n";
                            msg += "3)Connect the SMA Cable from Pulse Generator CH1 Tx- and CH2 Tx+ to 5 (J4) of the test fixture via 11636B Power Splitter and 8493C (10dB or 20dB) attenuators.";
                            msg += "\n";
                            msg += "4)Connect the SMA Cable from 3 (J3) of the test fixture to CH3 of the oscilloscope via an 11742A DC blocker.";
                            msg += "\n";
                            msg += "5)Connect the SMA Cable from 2 (J2) of the test fixture to CH1 of the oscilloscope via an 11742A DC blocker.";
                            msg += "\n";
                            msg += "Please refer to the connection diagram at the following path: " + file;
                            AgtAppUtilClass.UserMsg.Tell(msg, "SATA Test Connection", AgtAppUtilClass.UserMsg.EMsgType.Informational);
                        }
                        else
                        {
                            Cust_Statics.showDialogStatic(Evaluator, Test, "help\\Host_FERT_Attenuator.html", "SATA Test Connection");
                        }
                    }
                    // Both flags are set after either device branch, so later steps in the same
                    // run skip these instructions.
                    cfgVar.SetVariable("StartedAttenuatorsConnections", "true");
                    cfgVar.SetVariable("StartedAttenuatorsConnectionsForVthreshOnly", "true");
                }
            }
        }

        /// <summary>
        /// Returns integer millivolts. Setup values are read as integer text, while test values are
        /// converted from volts.
        /// </summary>
        public int GetDesiredVoltage(bool isSetupVoltage)
        {
            int desiredVoltage = 0;
            if (isSetupVoltage)
            {
                if (cfgVar.GetVariable("UserDebugMode") == "True")
                {
                    // UserDebugMode must equal "True" exactly. Convert.ToInt32 on the config text
                    // throws for values that are not integers, such as "250.5".
                    desiredVoltage = Convert.ToInt32(cfgVar.GetVariable("81134OOBVpp"));
                }
                else
                {
                    desiredVoltage = Convert.ToInt32(cfgVar.GetVariable("GenericScopeVppDiffSettings"));
                }

            }
            else
            {
                if (useAttenuator)
                {
                    // With attenuators, the amplitude is mapped through calibration data; without
                    // them, the scope amplitude is used directly, e.g. "0.25" gives 250 mV.
                    desiredVoltage = Convert.ToInt32(Cust_Statics.PulsegenCalValuesExtraction(Evaluator, Test, desiredScopeVampt) * 1000);
                }
                else
                {
                    desiredVoltage = Convert.ToInt32(Convert.ToDouble(desiredScopeVampt) * 1000);
                }
            }
            return desiredVoltage;
        }


        /// <summary>
        /// Any failure here, including a missing connection, is reported and cancels the test
        /// instead of throwing back into the sweep.
        /// </summary>
        public void TurnOffPulsegenOutput()
        {
            try
            {
                PulseIO = ZenriVio.Framework.FW.IO.GetConnection("pulsegen");
                PulseIO.Output(":ARM:SOURCE MANUAL");
                PulseIO.Output(":ARM:STOP");
            }
            catch (Exception e)
            {
                AgtAppUtilClass.UserMsg.Tell(e.Message + "\nFrom Cust_OOBSignalDetectionThreshold->TurnOffPulsegenOutput", AgtAppUtilClass.UserMsg.EMsgType.Error);
                CancelTest();
            }
        }

        /// <summary>
        /// In debug mode with a message, only the debug variable is written; the status variable is
        /// written only when the message is empty.
        /// </summary>
        public void OOBThresholdDetectionReportPassFail(bool debugMode, string debugVthreshStartPartialVoltageString, string responseReject)
        {
            if (debugMode)
            {
                if (debugVthreshStartPartialVoltageString != "")
                {
                    // This parameter shadows the field and is compared exactly. Callers pass
                    // "RESPONSE" or "REJECT"; any other value with a non-empty message writes
                    // nothing.
                    if (responseReject == "RESPONSE")
                    {
                        cfgVar.SetVariable("DebugVthreshStarted1stPartialResponseStimulusVamp", debugVthreshStartPartialVoltageString);
                    }
                    else if (responseReject == "REJECT")
                    {
                        cfgVar.SetVariable("DebugVthreshStarted1stNoResponseStimulusVamp", debugVthreshStartPartialVoltageString);
                    }
                }
                else
                {
                    Eval.SetVar("OOBVThreshResponseRejectStatus", OOBResponseRejectStatus);
                }
            }
            else
            {
                Eval.SetVar("OOBVThreshResponseRejectStatus", OOBResponseRejectStatus);
            }
        }

    }
}

/*
 * Hooks the app's lifecycle events. At startup it sets the license type, opens a function session
 * on the scope, probes the scope's maximum sample rate and memory depth into Globals, and seeds
 * Config and Evaluator variables; on Win32NT only, it also installs a DLL into the GAC. At exit it
 * ends the scope session. Each trial picks a comment label and a connection setting from string
 * flags in the shared Config singleton, and project loading refuses releases 1.0 through 1.19.
 * Flag values are strings compared exactly, so case matters.
 */
using System;
using System.Windows.Forms;
using TestStepLib;
using TestStepLib.Objects;
using AgtAppUtilClass;
using ZenriVio.Framework;
using System.EnterpriseServices.Internal;
using System.EnterpriseServices;

namespace Agilent.Velmevio.Apps.SATA6G
{
    /// <summary>
    /// Class AppEvents inherits from event sink template class
    /// to provide app-level logic and manage app-level events. Although
    /// it is possible to override all the available event sink functions 
    /// here, it is only necessary to override (OnAppStartup) to provide
    /// runtime state related validation and initialization for this template app.
    /// </summary>
    public class AppEvents : AppEventSink
    {
        SiclDevice mScopeDevice;

        // Magic numbers
        private const double mDeepMemoryRequired = 1e6;
        /// <summary>
        /// Lower bounds for hiding sample-rate and memory-depth choices; the upper bounds come from
        /// the scope probe in mCheckScopeCapabilities.
        /// </summary>
        private const double mMinSampleRate = 1.0;
        private const double mMinMemoryDepth = 1.0;

        // control names
        private const string mMemDepthVariable = "MemoryDepth";
        /// <summary>
        /// Names of the UserConfigs entries whose choice lists are trimmed to what the scope
        /// reports it supports.
        /// </summary>
        private const string mSRateVariable = "SRate";

        int previousTrial = 1;

        Config cfgVar = Config.GetInstance();
        Evaluator evaluator = Evaluator.Instance;

        /// <summary>
        /// Constructor for the AppEvents class
        /// </summary>
        public AppEvents()
            : base()
        { }

        /// <summary>
        /// Appcalled at application start-up time, modify or add more functions here
        /// </summary>
        public override void OnAppStartup()
        {
            // check for required licenses
            VerifyRequiredLicenses();

            // Startup order is licenses, scope address, function session, then the capability
            // probe, which fills Globals.MaxSRate and MaxMemoryAtFullSampleRate, then default
            // variables. The GAC install below returns early on any platform other than Win32NT,
            // so only that last part is skipped there.
            mScopeDevice = new SiclDevice();
            mScopeDevice.FormattedAddress = TestStepLib.Settings.GetInstance().GetScopeAddress();
            InitiateSATAUDFOptions();
            mCheckScopeCapabilities();
            SetConfigureVariables();
            // There is no GAC to install MWArray.dll into outside Windows.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return;
            Publish pub = new Publish();
            // Frame version 1 or later takes the DLL from the shared user documents folder, and
            // older frames take it from under C:\scope.
            if (FW.IO.Scope.FrameVersion >= 1)
            {
                pub.GacInstall("C:\\Documents and Settings\\All Users\\Documents\\Infiniium\\User-Defined Functions\\MWArray.dll");
            }
            else
            {
                pub.GacInstall("C:\\scope\\MATLAB\\MWArray.dll");
            }
        
        }

        public override void OnAppExit()
        {
            // Ends the session opened by InitiateSATAUDFOptions before the base exit handling
            // runs; scope errors during this are swallowed.
            TerminateSATAUDFOptions();
            base.OnAppExit();
        }

        public override void OnStartingRun()
        {
            base.OnStartingRun();
        }
        public override void OnStartingTrial()
        {
            // Exact, case-sensitive match on "True"; any other value, including "true", selects
            // the plain "Comments" label.
            if (cfgVar.GetVariable("UserDebugMode") == "True")
            {
                cfgVar.SetVariable("VthreshMaxResponseComments", "Comments(last failed Vthresh debug waveform)");
            }
            else
            {
                cfgVar.SetVariable("VthreshMaxResponseComments", "Comments");
            }

            // Either attenuator flag equal to "true" switches CurrentConnection to the attenuator
            // connection before the base trial start; otherwise the setting is left as it was.
            if (cfgVar.GetVariable("StartedAttenuatorsConnections") == "true" || cfgVar.GetVariable("StartedAttenuatorsConnectionsForVthreshOnly") == "true")
            {
                TestStepLib.Settings.GetInstance().SetSetting("CurrentConnection", "DUT_FERT_Attenuator_Connection");
            }

            base.OnStartingTrial();
        }
        public override void OnControlChanging(OneOfNCombo cbo)
        {
            base.OnControlChanging(cbo);
        }
        public override bool OnLoadProject(Version appVersion)
        {
            // Do not allow legacy projects to be loaded 
            if (appVersion.Major == 1 /*release */)
            {
                // Only major version 1 is checked: 1.19 returns false, 1.20 returns true, and a
                // 0.x or 2.x project loads.
                if (appVersion.Minor < 20 /*version*/)
                {
                    return false;
                }
            }
            return true;
        }
        public override void OnProjectLoaded()
        {
            base.OnProjectLoaded();
        }

        public void VerifyRequiredLicenses()
        {
            bool SA6license = Cust_Statics.VerifyOptionStatic("SA6");
            bool S6Ulicense = Cust_Statics.VerifyOptionStatic("S6U");
            bool SA1license = Cust_Statics.VerifyOptionStatic("SA1");
            // Checks run in precedence order. SA6 gives SATA6G; without SA6, S6U together with SA1
            // also gives SATA6G. SA1 alone gives SATA3G, and S6U without SA1, or no option, gives
            // NONE.
            if (SA6license == true)
            {
                Globals.licenseType = "SATA6G";
            }
            else if (S6Ulicense == true && SA1license == true)
            {
                Globals.licenseType = "SATA6G";
            }
            else if(SA1license == true)
            {
                Globals.licenseType ="SATA3G";
            }
            else
            {
                Globals.licenseType = "NONE";
            }
        }

        private void mAdjustControlValidSets()
        {
            // The maxima come from Globals, so this gives meaningful ranges only after
            // mCheckScopeCapabilities has filled them.
            mAdjustControlValidRange(mSRateVariable, mMinSampleRate, Globals.MaxSRate);
            mAdjustControlValidRange(mMemDepthVariable, mMinMemoryDepth, Globals.MaxMemoryAtFullSampleRate);
        }

        public void InitiateSATAUDFOptions()
        {
            Sicl localScope = FW.IO.Scope;
            try
            {
                // Opens the scope-side session for SA6; any I/O failure is ignored so startup
                // continues without it.
                localScope.Output(":FUNC:MATLAB:INIT 'SA6'");
            }
            catch { }

            base.OnAppExit();
        }

        public void TerminateSATAUDFOptions()
        {
            Sicl localScope = FW.IO.Scope;
            try
            {
                localScope.Output(":FUNC:MATLAB:TERM 'SA6'");
            }
            catch { }
        }

        #region Utilities
        private void mAdjustControlValidRange(string VariableName, double min, double max)
        {
            // A missing config changes nothing. Choices outside [min, max] are hidden; for
            // example, with max 4E+10 a choice of "8E+10" gets Show false. Choices inside the
            // range keep their current Show value, so one already hidden stays hidden. Every
            // choice value must parse as a double, or double.Parse throws.
            OneOfNCombo cfg = UserConfigs.GetInstance().GetConfig(VariableName);
            if (cfg != null)
            {
                cfg.Max = max;
                cfg.Min = min;
                foreach (Choice ch in cfg.Choices)
                {
                    double value = double.Parse(ch.Value);
                    if (value > max || value < min)
                        ch.Show = false;
                }
                cfg.UpdateChoices();
            }
        }
        private void mCheckScopeCapabilities()
        {
            Sicl localScope = FW.IO.Scope;
            try
            {
                // After a preset, the scope is asked for a 40E+9 sample rate and 2.05E+9 points.
                // The values read back are what it accepted, and these become the app-wide maxima.
                // The error queue is cleared first so errors from the large requests are not left
                // queued.
                localScope.Connect();
                localScope.Output(":SYSTEM:PRESET");
                localScope.Output("ACQ:SRATE 40E+9");
                localScope.Output("ACQ:POINTS 2.05E+9");
                localScope.ClearErrorQueue();
                Globals.MaxSRate = localScope.QueryDouble(":ACQ:SRATE?");
                Globals.MaxMemoryAtFullSampleRate = localScope.QueryDouble(":ACQ:POINTS?");
                // Deep-memory tests are shown only when at least 1e6 points are available at full
                // rate: 2E+6 shows them, 5E+5 hides them.
                Globals.ShowDeepMemoryTests = (Globals.MaxMemoryAtFullSampleRate >= mDeepMemoryRequired);
            }
            catch (Exception e)
            {
                // Failures are shown to the user rather than rethrown, so startup continues; the
                // finally block disconnects in both cases.
                AppDebug.ShowException(e, "Error checking scope capabilities", "Error checking scope capabilities");
            }
            finally
            {
                if (localScope != null)
                    localScope.Disconnect();
            }

        }

        public void SetConfigureVariables()
        {
            // Defaults written on every startup, overwriting earlier values: three Config strings
            // and three Evaluator variables, the last one set as a number.
            Config.GetInstance().SetVariable("GenericScopeVppDiffSettings", "300");
            Config.GetInstance().SetVariable("JTF", "1.55E+6");
            Config.GetInstance().SetVariable("DampingFactor", "0.707");
            Evaluator.Instance.SetVar("VthreshDebugResponsetoInconsistentStepsUpperBoundary", "0.210");
            Evaluator.Instance.SetVar("VthreshDebugResponsetoInconsistentStepsLowerBoundary", "0.040");
            Evaluator.Instance.SetVar("TJDynamicSpec", 0.52);

        }

        #endregion
    }
}

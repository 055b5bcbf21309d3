/*
 * xUnit tests that drive the SATA 6G plug-in through its static Globals and Config singletons, the
 * simulated instruments listed in devices.xml and the current user's registry. The Choose helper
 * walks a panel's control tree with All, finds the option set bound to a config variable and
 * checks one of its radio buttons. Because state is shared, each test sets the globals it relies
 * on before acting, and the registry test clears its key before and after running.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Agilent.Velmevio.Apps.SATA6G;
using TestStepLib;
using TestStepLib.Objects;
using TestStepLib.Steps;
using Xunit;

namespace ZenriVio.Tests
{
    /// <summary>
    /// The SATA 6G plug-in: its set-up panel's test filters, its start-up against the simulated
    /// scope, an OOB validator and its shipped tests.xml. Globals and Config are static, so these
    /// run one at a time.
    /// </summary>
    [Collection("UserMsg")]
    public class Sata6gTests
    {
        /// <summary>
        /// The AppData folder beside the test assembly; devices.xml and tests.xml are read from its
        /// app subfolder.
        /// </summary>
        static readonly string sAppData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData");

        /// <summary>
        /// Clicks the radio button of a choice of the panel's option set, as the user does.
        /// </summary>
        internal static void Choose(Control panel, string configVar, string value)
        {
            // Single throws when no option set, or more than one, is bound to the variable, so a
            // changed panel layout fails loudly.
            PersistentOptionSet set = All(panel).OfType<PersistentOptionSet>().Single(o => o.ConfigVar == configVar);
            // Setting Checked raises CheckedChanged only when the value changes, so choosing the
            // option already selected produces no new filter.
            set.Controls.OfType<RadioButton>().Single(b => b.Text == value).Checked = true;
        }

        /// <summary>
        /// Pre-order, depth-first walk that yields every descendant but not the control passed in.
        /// </summary>
        static IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                    yield return grandChild;
            }
        }

        [Fact]
        public void PanelFilterFollowsDeviceAndGenerationBehindTheLicence()
        {
            // Also resets the thread culture to en-US, as TestDirs.Fresh does on each call.
            TestDirs.Fresh("sata6g-panel");
            // Past the licence check, as AppEvents leaves it for a scope with the SATA 6G option.
            Globals.licenseType = "SATA6G";
            Globals.ShowDeepMemoryTests = true;
            using (SATA6GDeviceDescription panel = new SATA6GDeviceDescription())
            {
                TestFilter last = null;
                // Keeps only the most recent filter, so each assertion checks what the preceding
                // Choose raised.
                panel.TestFilterChanged += (s, e) => last = e.Filter;
                Choose(panel, "PulseGenStatusVar", "No");

                Choose(panel, "DeviceType", "Host");
                Choose(panel, "Generation", "Gen II");
                Choose(panel, "Interface", "x");
                // Assert.Equal on sequences also compares order, so the list must match the
                // panel's order.
                Assert.Equal(new[] { 20114, 20124, 21611, 21612, 21711, 21712, 10121, 20213, 20223, 20611, 20612, 20312, 20322, 10221 },
                    last.AllowedTests);

                // Gen III exists for interface i only: choosing it selects i.
                Choose(panel, "DeviceType", "Drive");
                Choose(panel, "Generation", "Gen III");
                // Reading the interface back from Config shows that the panel writes its choices
                // into the singleton.
                Assert.Equal("i", Config.GetInstance().GetVariable("Interface"));
                Assert.Equal(new[] { 10131, 10231, 20214, 20224, 20311, 20321, 21311, 21411, 21412, 21511, 21512, 20421, 20422, 20115, 20125 },
                    last.AllowedTests);

                // Without a licence every test is filtered out.
                Globals.licenseType = "NONE";
                Choose(panel, "Generation", "Gen I");
                Assert.Empty(last.AllowedTests);
            }
        }

        [Fact]
        public void AppStartupAgainstSimulatedScopeFindsNoLicenceAndProbesTheScope()
        {
            TestDirs.Fresh("sata6g-startup");
            SiclDevices.ReadFromFile(Path.Combine(sAppData, "app", "devices.xml"));
            // Cleared first, so the NONE check below shows that start-up wrote it rather than an
            // earlier test.
            Globals.licenseType = "";

            new AppEvents().OnAppStartup();

            // The simulated scope lists no SATA option.
            Assert.Equal("NONE", Globals.licenseType);
            Assert.True(Globals.MaxSRate > 0);
            // Comparing the two booleans checks both directions: deep-memory tests are shown
            // exactly when full-rate memory reaches one million points.
            Assert.Equal(Globals.MaxMemoryAtFullSampleRate >= 1e6, Globals.ShowDeepMemoryTests);
            Assert.Equal("1.55E+6", Config.GetInstance().GetVariable("JTF"));
        }

        [Fact]
        public void OOBBurstOutsideItsWindowIsInconsistentUnlessTheToleranceWidensIt()
        {
            // With no tolerance, the later failure comes from the burst window alone.
            Config.GetInstance().SetVariable("OOBResTestBurstTol", "0");
            OOBBurst burst = new OOBBurst(1, 1e-6, 1e-6 + 106.7e-9, "COMINIT", 3);
            Assert.True(burst.VerifyOOBBurst());

            // Validation runs in the constructor, so the 115 ns burst number 2 never gets built.
            OOBInconsistencyException e = Assert.Throws<OOBInconsistencyException>(() => new OOBBurst(2, 0, 115e-9, "COMINIT", 4));
            Assert.Contains("COMINIT Burst2", e.Message);

            // The tolerance is read when a burst is constructed, so the same burst now passes.
            Config.GetInstance().SetVariable("OOBResTestBurstTol", "10");
            Assert.True(new OOBBurst(2, 0, 115e-9, "COMINIT", 4).VerifyOOBBurst());
        }

        [Fact]
        public void PulseGeneratorCalibrationIsReadFromTheRegistryAndInterpolated()
        {
            const string key = @"SOFTWARE\Agilent\Infiniium Apps\SATA\PulsegenCal";
            // Passing false skips the error when the key is absent; the clean-up keeps leftovers
            // from earlier runs out of the results.
            Registry.CurrentUser.DeleteSubKeyTree(key, false);
            try
            {
                // As the calibration process leaves it: scope amplitude -> generator amplitude.
                using (RegistryKey cal = Registry.CurrentUser.CreateSubKey(key)) cal.SetValue("PulsegenCalStatus", "Success");
                // Each value name is a scope amplitude and its data is the generator amplitude,
                // both stored as strings.
                using (RegistryKey target = Registry.CurrentUser.CreateSubKey(key + @"\Target"))
                {
                    target.SetValue("0.05", "0.1");
                    target.SetValue("0.075", "0.15");
                }
                // The registry is copied into Config, so the load must run again after every
                // registry change.
                Cust_Statics.LoadRegistryPulsegenCalibrationToConfigVarStatic();
                Assert.Equal("Success", Config.GetInstance().GetVariable("PulsegenCalibrationStatus"));
                // The 200 mV target of the Vthresh tests is missing.
                Assert.False(Cust_Statics.VerifyVthreshAllTargetValueExistStatic(Evaluator.Instance, null, "Disable"));

                // CreateSubKey opens the existing key, so 0.2 joins the two earlier points.
                using (RegistryKey target = Registry.CurrentUser.CreateSubKey(key + @"\Target")) target.SetValue("0.2", "0.5");
                Cust_Statics.LoadRegistryPulsegenCalibrationToConfigVarStatic();
                Assert.True(Cust_Statics.VerifyVthreshAllTargetValueExistStatic(Evaluator.Instance, null, "Disable"));
                Assert.Equal(0.15, Cust_Statics.PulsegenCalValuesExtraction(Evaluator.Instance, null, "0.075"), 6);
                // 0.1 lies between 0.075→0.15 and 0.2→0.5: 0.15 + (0.025/0.125)·0.35 = 0.22.
                Assert.Equal(0.22, Cust_Statics.PulsegenCalValuesExtraction(Evaluator.Instance, null, "0.1"), 6);
                // 0.3 is above the highest point, 0.2, and yields 0 rather than an extrapolated
                // value.
                Assert.Equal(0, Cust_Statics.PulsegenCalValuesExtraction(Evaluator.Instance, null, "0.3"));
            }
            finally
            {
                // Runs even when an assertion fails, so the user's registry is left clean.
                Registry.CurrentUser.DeleteSubKeyTree(key, false);
            }
        }

        [Fact]
        public void TextFormatingScalesAValueToItsEngineeringPrefix()
        {
            Func<string, string> format = value =>
            {
                new TextFormating { Eval = Evaluator.Instance, BaseVariable = "tfText", ActualValue = value, Unit = "Hz" }.ImplementPerformStep();
                return Config.GetInstance().GetVariable("tfText");
            };
            Assert.Equal("2.50Hz", format("2.5"));
            // 1500 becomes 1.50 with an upper-case K, keeping two decimals.
            Assert.Equal("1.50KHz", format("1500"));
            Assert.Equal("2.50GHz", format("2.5E9"));
        }

        [Fact]
        public void FindSquelchStepSearchesTheAmplitudeOnThePulseGenerator()
        {
            TestDirs.Fresh("sata6g-squelch");
            SiclDevices.ReadFromFile(Path.Combine(sAppData, "app", "devices.xml"));
            AgtAppUtilClass.Sicl pulse = AgtAppUtilClass.Sicl.Create(SiclDevices.GetDevice("pulsegen"));
            pulse.Connect();
            // Starts the generator at 250 mV; the search should end 10–20 mV higher.
            pulse.Output(":SOUR:VOLT1:AMPL 0.25");
            // The step ends in the fine-tuning dialog.
            Assert.True(HarnessTests.ClosesWhenShown("frmFineTunePulseGenAmpl", () => new FindSquelchStep { Eval = Evaluator.Instance }.ImplementPerformStep()));
            // The simulated scope's FUNC4 swing stays under 350 mV: the search raises the amplitude to
            // the top of its 20 mV window.
            Assert.InRange(pulse.QueryDouble(":SOUR:VOLT1:AMPL?"), 0.26, 0.27);
        }

        [Fact]
        public void ShippedTestsLoadWithThePluginSteps()
        {
            // Must come before GetTests so that step elements in tests.xml resolve to the
            // plug-in's types.
            XmlTestCache.Instance.AddStepAssembly(typeof(SATA6GDeviceDescription).Assembly);
            Test[] tests = XmlTestCache.Instance.GetTests(Path.Combine(sAppData, "app", "tests.xml"));

            // Counts distinct IDs, so duplicate IDs in the file do not change the count of 90.
            Assert.Equal(90, tests.Select(t => t.Header.ID).Distinct().Count());
            Test skew = tests.Single(t => t.Header.ID == 20311);
            Assert.Contains(skew.Steps.Cast<object>(), s => s is Cust_TxDifferentialSkewTest);
            // Every test must end with its ComplianceStep; a test with no steps would throw on
            // Count - 1.
            Assert.All(tests, t => Assert.IsType<ComplianceStep>(t.Steps[t.Steps.Count - 1]));
        }
    }
}

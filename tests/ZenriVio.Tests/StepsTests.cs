/*
 * Each test gets its own instance, because xUnit creates one per fact. The constructor makes a
 * scratch folder, reloads the simulated devices, builds the test list from tests.xml and routes
 * every reported result into a compliance reporter. Run drives a test the way a runner would:
 * reset, start, perform steps until NextStep reports the last one, then end. The tests set
 * evaluator variables before a run and read them back afterward. They also check pass and fail
 * limits, cancellation, retries, the device chooser and how the scope address is kept in user
 * prefs.
 */
using System;
using System.IO;
using System.Linq;
using TestStepLib;
using TestStepLib.Steps;
using Xunit;

namespace ZenriVio.Tests
{
    /// <summary>
    /// tests.xml (data/) loaded through TestList and run step by step through Test against the
    /// simulated scope of devices.xml, the way the program's runner does.
    /// </summary>
    public class StepsTests
    {
        /// <summary>
        /// Variables set here before a run are the inputs the steps in tests.xml read, and GetVar
        /// reads what the steps wrote back.
        /// </summary>
        readonly Evaluator mEval = Evaluator.Instance;
        readonly TestList mTests;
        readonly ComplianceReporter mReporter = new ComplianceReporter();

        /// <summary>
        /// The order matters: devices are loaded and the cache is cleared before TestList reads
        /// tests.xml, so every test starts from the file and not from tests loaded by an earlier
        /// one.
        /// </summary>
        public StepsTests()
        {
            TestDirs.Fresh("steps");
            string data = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
            SiclDevices.ReadFromFile(Path.Combine(data, "devices.xml"));
            XmlTestCache.Instance.ClearCache();
            mTests = new TestList(Path.Combine(data, "tests.xml"), mEval);
            // Every result the list raises reaches the reporter with its compliance step, test,
            // result and the trial-append flag, so the summary built from it counts trials.
            mTests.NewResult += delegate(object sender, TestStep.ReportResultArgs e)
            {
                mReporter.AddItem(e.compliancestep, e.test, e.result, e.AppendTrialResults);
            };
            mTests.SetComplianceReport(mReporter);
        }

        /// <summary>
        /// Reset comes first so a test run twice starts over. When NextStep sets last, the loop
        /// exits without performing the step it returned. If CurrentStep is null, no step runs but
        /// EndTest still does.
        /// </summary>
        static void Run(Test test)
        {
            test.Reset();
            test.StartTest();
            TestStep step = test.CurrentStep();
            bool last = step == null;
            while (!last)
            {
                step.PerformStep();
                step = test.NextStep(ref last);
            }
            test.EndTest();
        }

        [Fact]
        public void ATestRunsItsStepsAndContainersAndPassesOrFailsByItsLimits()
        {
            Test test = mTests.GetTest(1);
            mEval.SetVar("stScale", 2e-9);
            mEval.SetVar("stMax", 11);
            Run(test);

            // The scope query returns the scale the test set from stScale, compared to 15 decimal
            // places.
            Assert.Equal(2e-9, double.Parse(IOManager.I.Scope.Query(":TIMebase:SCALe?")), 15);
            Assert.Equal(6, mEval.GetVar("stTotal"));   // repeat 3 times
            Assert.Equal(4, mEval.GetVar("stCount"));   // while < 4
            Assert.Equal(1, mEval.GetVar("stBranch"));  // if, not else
            // The same run passes with stMax 11 and fails with stMax 10, which places the limit
            // between the two.
            Assert.Equal(Test.TestState.PASS, test.State);
            ReportedTest result = test.GetExistingResult();
            Assert.True(result.TrialSummary.Pass);
            Assert.Equal(1, result.TrialSummary.NumTrials);
            Assert.StartsWith("Total plus count", result.TrialSummary.SummaryActualDescriptor);

            mEval.SetVar("stMax", 10);
            Run(test);
            Assert.Equal(Test.TestState.FAIL, test.State);
            // result was fetched after the first run and is only read again here, so the second
            // run's failed trial shows up in that same object.
            Assert.Equal(1, result.TrialSummary.NumFailedTrials);
        }

        [Fact]
        public void ACancelledTestStopsAtItsNextStepAndKeepsItsFormerState()
        {
            Test test = mTests.GetTest(1);
            mEval.SetVar("stScale", 1e-9);
            mEval.SetVar("stMax", 11);
            mEval.SetVar("stAfter", 0);
            // The handler cancels on the first result the test raises. The following step then
            // throws out of Run before EndTest.
            test.NewResult += delegate { test.CancelTest(); };

            Assert.Throws<Test.UserCancelledTestException>(() => Run(test));
            Assert.Equal(0, mEval.GetVar("stAfter"));
            Assert.True(test.IsCancelled());
            // stAfter is still 0, so nothing after the cancel ran. The state stays UNTESTED
            // instead of becoming PASS or FAIL.
            Assert.Equal(Test.TestState.UNTESTED, test.State);
        }

        [Fact]
        public void AFailedStepIsRetriedOnlyWhileItHasRetriesLeft()
        {
            Test test = mTests.GetTest(2);
            // With the expression empty, the first step throws. CanRetryCurrentStep then returns
            // the same step, meaning it still has a retry.
            Config.GetInstance().SetVariable("stRetryExpr", "");
            test.Reset();
            test.StartTest();
            TestStep step = test.CurrentStep();
            Assert.ThrowsAny<Exception>(() => step.PerformStep());
            Assert.Same(step, test.CanRetryCurrentStep());

            // The retry succeeds once the config variable holds an assignment, and the step writes
            // 7 into the evaluator.
            Config.GetInstance().SetVariable("stRetryExpr", "stRetried = 7");
            Assert.True(step.PerformStep());
            Assert.Equal(7, mEval.GetVar("stRetried"));
            bool last = false;
            step = test.NextStep(ref last);
            Assert.False(last);

            // The second step has no retry of its own, so the first result is null. Setting
            // AllowRetry on the header grants one retry, and after that retry also fails the
            // result is null again.
            Assert.ThrowsAny<Exception>(() => step.PerformStep());
            Assert.Null(test.CanRetryCurrentStep());
            test.Header.AllowRetry = true;   // one retry for every step
            Assert.Same(step, test.CanRetryCurrentStep());
            Assert.ThrowsAny<Exception>(() => step.PerformStep());
            Assert.Null(test.CanRetryCurrentStep());
            // last becomes true, so the second step was the test's final step.
            test.NextStep(ref last);
            Assert.True(last);
        }

        [Fact]
        public void FileConnectOffersTheSimulatedScopeAndAnotherHostReachesNothing()
        {
            // This reads the app's own devices.xml, not the data one the constructor loaded.
            SiclDevices.ReadFromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", "app", "devices.xml"));

            // The list File > Connect to Scope's chooser offers (IOManager.ChooseExternalDevice).
            System.Collections.Generic.List<AgtAppUtilClass.Visa.ExternalDeviceInfo> devices = IOManager.FindExternalDevices();
            // The chooser list holds the simulated scope, whose identity contains ",DSO", and a
            // GPIB entry at board 0, address 10.
            Assert.Contains(devices, d => d.SiclAddress == "lan[127.0.0.1]:inst0" && d.Identity.Contains(",DSO"));
            Assert.Contains(devices, d => d.SiclAddress == "gpib0,10");

            // An address outside the simulation fails with SiclIOException and returns no
            // connection.
            Assert.Throws<AgtAppUtilClass.Sicl.SiclIOException>(() => IOManager.I.GetConnection("somedevice", "lan[10.99.0.1]:inst0"));
        }

        [Fact]
        public void AChooserClosedWithoutOkConnectsNothing()
        {
            SiclDevices.ReadFromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppData", "app", "devices.xml"));
            // Closed as a remote client's ConnectAppToInstrument closes it, or by its close box.
            System.Windows.Forms.Timer close = new System.Windows.Forms.Timer { Interval = 200 };
            bool shown = false;
            close.Tick += delegate
            {
                // The |= keeps shown true once any tick has seen the dialog open, even if a later
                // tick does not.
                shown |= System.Windows.Forms.Application.OpenForms.OfType<AgtAppUtilClass.ChooseDeviceDialog>().Any();
                IOManager.I.CloseChooseExternalDeviceDialog();
            };
            close.Start();
            string address = IOManager.I.ChooseExternalDevice();
            close.Stop();
            Assert.True(shown);
            // Closing without OK returns an empty string, not an address.
            Assert.Equal(string.Empty, address);
        }

        [Fact]
        public void TheAddressTheScopeWasConnectedAtComesBackFromTheUserPrefs()
        {
            // Connecting at .2 moves the scope's address away from the .1 address in devices.xml,
            // and PersistToUserPrefsXml writes .2 into the prefs.
            IOManager.I.GetConnection("scope", "lan[127.0.0.2]:inst0");
            System.Text.StringBuilder prefs = new System.Text.StringBuilder();
            using (System.Xml.XmlWriter xml = System.Xml.XmlWriter.Create(prefs))
            {
                xml.WriteStartElement("SiclAddressHistory");
                IOManager.I.PersistToUserPrefsXml(xml);
                xml.WriteEndElement();
            }
            // Clearing the connection and reloading devices.xml puts the address back to .1, so
            // the later check can only pass if the prefs restored it.
            IOManager.I.ClearScopeConnection();
            SiclDevices.ReadFromFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "devices.xml"));
            Assert.Equal("lan[127.0.0.1]:inst0", SiclDevices.GetDevice("scope").Address);

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.LoadXml(prefs.ToString());
            IOManager.I.LoadFromUserPrefsXml(doc.DocumentElement);
            Assert.Equal("lan[127.0.0.2]:inst0", SiclDevices.GetDevice("scope").Address);
        }
    }
}

/*
 * Drives TestManager end to end against four tests defined in XML: a timebase test that passes, a
 * rise-time test that fails its limit, a test that starts on connection Tx, and a test that
 * aborts. MakeManager writes tests.xml and testgroups.xml into a fresh directory, points Settings
 * at it, loads the device list and calls WireManager. WireManager builds the TestList,
 * ComplianceReporter and TestManager and connects the reporter to result and image events. The
 * facts cover run callbacks, CSV export, keeping or overwriting trials, remote connection prompts,
 * aborts and limit-set compatibility. A scope-option check that does not use the manager comes
 * last. Static settings changed by a fact are restored in finally blocks.
 */
using System.Collections.Generic;
using System.IO;
using Agilent.Velmevio.AppFW.Remote;
using AgtAppUtilClass;
using TestStepLib;
using TestStepLib.Objects;
using TestStepLib.Steps;
using Xunit;
using ZenriVio.Events;

namespace ZenriVio.Tests
{
    /// <summary>The test executive, the limit sets and the scope-option check of the program.</summary>
    public class ServicesTests
    {
        /// <summary>
        /// Test 1 computes Range = 2 against the inclusive range 1 to 5 and passes. Test 2 computes
        /// Rise = 20 against a maximum of 10 and fails. Test 3 starts from connection tag Tx and
        /// passes with 3 ≤ 10. Test 4's only step is an AbortTestStep.
        /// </summary>
        const string TESTS_XML = @"<?xml version=""1.0""?>
<Tests xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <Test><Header><Name>Timebase range</Name><ID>1</ID></Header><Steps>
    <Step xsi:type=""CommandStep""><StepDescriptor>:TIMebase:RANGe 2E-6</StepDescriptor></Step>
    <Step xsi:type=""ComputeStep""><StepDescriptor>Range = 2</StepDescriptor></Step>
    <Step xsi:type=""ComplianceStep""><StepDescriptor>Range</StepDescriptor><ActualDescriptor>Range</ActualDescriptor><ActualValue>Range</ActualValue>
      <PassLimits><Type>RANGE_INCLUSIVE</Type><Max>5</Max><Min>1</Min></PassLimits></Step>
  </Steps></Test>
  <Test><Header><Name>Rise time</Name><ID>2</ID></Header><Steps>
    <Step xsi:type=""CommandStep""><StepDescriptor>:ACQuire:POINts 1000</StepDescriptor></Step>
    <Step xsi:type=""ComputeStep""><StepDescriptor>Rise = 20</StepDescriptor></Step>
    <Step xsi:type=""ComplianceStep""><StepDescriptor>Rise</StepDescriptor><ActualDescriptor>Rise</ActualDescriptor><ActualValue>Rise</ActualValue>
      <PassLimits><Type>MAX_INCLUSIVE</Type><Max>10</Max></PassLimits></Step>
  </Steps></Test>
  <Test><Header><Name>Tx swing</Name><ID>3</ID><StartingConfigTag>Tx</StartingConfigTag></Header><Steps>
    <Step xsi:type=""ComputeStep""><StepDescriptor>Swing = 3</StepDescriptor></Step>
    <Step xsi:type=""ComplianceStep""><StepDescriptor>Swing</StepDescriptor><ActualDescriptor>Swing</ActualDescriptor><ActualValue>Swing</ActualValue>
      <PassLimits><Type>MAX_INCLUSIVE</Type><Max>10</Max></PassLimits></Step>
  </Steps></Test>
  <Test><Header><Name>Aborts</Name><ID>4</ID></Header><Steps>
    <Step xsi:type=""AbortTestStep""/>
  </Steps></Test>
</Tests>";

        /// <summary>
        /// One group holds all four test IDs, so the test tree can reach each of them.
        /// </summary>
        const string GROUPS_XML = @"<?xml version=""1.0""?>
<TestGroup><LongName>All</LongName><SubGroups/><Tests><TestID>1</TestID><TestID>2</TestID><TestID>3</TestID><TestID>4</TestID></Tests></TestGroup>";

        /// <summary>
        /// Supplies the checked test IDs to the manager; a fact fills Ids before it calls
        /// RunCheckedTests.
        /// </summary>
        class Checked : ISelectedTestIdsProvider
        {
            public List<int> Ids = new List<int>();
            public List<int> GetCheckedTestList() { return Ids; }
        }

        static TestManager MakeManager(string dir, out TestList list, out ComplianceReporter reporter, out Checked selected)
        {
            File.WriteAllText(Path.Combine(dir, "tests.xml"), TESTS_XML);
            File.WriteAllText(Path.Combine(dir, "testgroups.xml"), GROUPS_XML);
            // ApplicationDataDir is set before UpdatePathSettings so that derived paths, including
            // the ProjectDir used for the CSV export, follow the fresh directory.
            Settings.GetInstance().ApplicationDataDir = dir;
            Settings.GetInstance().UpdatePathSettings();
            // Device definitions are read from data/devices.xml beside the test binaries, not from
            // dir.
            SiclDevices.ReadFromFile(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data", "devices.xml"));
            selected = new Checked();
            // Choosing connection Tx sets svProbe to Differential, which the remote-prompt fact
            // reads back.
            ConnectionDefinition tx = new ConnectionDefinition { Tag = "Tx", LongUserName = "Transmitter", ConfigVars = "svProbe=Differential" };
            return WireManager(dir, selected, new ConnectionDefs(new[] { tx }), out list, out reporter);
        }

        /// <summary>
        /// A TestManager on the tests.xml and testgroups.xml in dir, wired to its report as the
        /// main window wires it (TestHarness.Test_NewResult, Test_ReportNewImage).
        /// </summary>
        internal static TestManager WireManager(string dir, ISelectedTestIdsProvider selected, ConnectionDefs connections,
            out TestList list, out ComplianceReporter reporter)
        {
            // Clears the test cache so that tests.xml is parsed afresh for this dir and not taken
            // from an earlier fact.
            XmlTestCache.Instance.ClearCache();
            list = new TestList(Path.Combine(dir, "tests.xml"), Evaluator.Instance);
            ComplianceReporter r = new ComplianceReporter(list, Evaluator.Instance, new ReportHeader());
            reporter = r;
            list.SetComplianceReport(r);
            // Each NewResult becomes a report item that carries the step, the test, the result and
            // whether the trial results are appended.
            list.NewResult += (s, e) => r.AddItem(e.compliancestep, e.test, e.result, e.AppendTrialResults);
            // The test tree is built from testgroups.xml over the same list, so the manager finds
            // tests by the IDs in the group.
            TestManager manager = new TestManager(r, new TestTree(Path.Combine(dir, "testgroups.xml"), list), null, selected, null,
                Evaluator.Instance, connections, list, null, null, new AppEventConnector());
            // Images go to the reporter with the compliance step's caption and the points to
            // circle in red.
            manager.ReportNewImage += (s, e) => r.ReportImage(e.compliancestep, e.test, e.compliancestep.ImageCaption, e.CircleRedPoints);
            return manager;
        }

        [Fact]
        public void RunsTheCheckedTestsIntoTheReporter()
        {
            TestList list; ComplianceReporter reporter; Checked selected;
            TestManager tm = MakeManager(TestDirs.Fresh("services-run"), out list, out reporter, out selected);
            int completed = 0, finished = 0;
            tm.TestCompleted += delegate { completed++; };
            tm.TestingComplete += delegate { finished++; };
            // IDs are added out of order, 2 and then 1; the assertions check results per ID, not
            // their order.
            selected.Ids.AddRange(new[] { 2, 1 });

            tm.RunCheckedTests();

            // TestCompleted fires once for each test, and TestingComplete fires once for the whole
            // run.
            Assert.Equal(2, completed);
            Assert.Equal(1, finished);
            Assert.False(tm.IsRunning);
            Assert.False(tm.SkippedTestTracker.HasEntries);
            Assert.True(reporter.GetReportedTest(1).TrialSummary.Pass);
            // Test 2's Rise of 20 exceeds its maximum of 10.
            Assert.False(reporter.GetReportedTest(2).TrialSummary.Pass);
            Assert.Equal(Test.TestState.FAIL, list.GetTest(2).State);
            // Test 1's CommandStep reached the scope through IOManager, which now answers the
            // range query with 2E-06.
            Assert.Equal("2E-06", IOManager.I.Scope.Query(":TIMebase:RANGe?").Trim());

            string csv = Path.Combine(Settings.GetInstance().ProjectDir, "results.csv");
            tm.ExportToCsvFile(csv);
            string[] rows = File.ReadAllLines(csv);
            Assert.Equal("Test ID,Test Name,Trial,Actual Value,Margin,Result", rows[0]);
            // Actual values are written with three decimals. The margin column is not checked,
            // hence StartsWith and EndsWith.
            Assert.Contains(rows, r => r.StartsWith("1,Timebase range,1,2.000,") && r.EndsWith(",Pass"));
            Assert.Contains(rows, r => r.StartsWith("2,Rise time,1,20.000,") && r.EndsWith(",Fail"));
        }

        [Fact]
        public void ExistingResultsAreFollowedOrReplaced()
        {
            TestList list; ComplianceReporter reporter; Checked selected;
            TestManager tm = MakeManager(TestDirs.Fresh("services-trials"), out list, out reporter, out selected);
            // ExistingResultsAction is static, so the earlier value is saved here and put back in
            // finally.
            ExistingResultsAction before = RemoteTestUtils.ExistingResultsAction;
            try
            {
                tm.RunTests(new List<int> { 1 });
                // KeepBoth adds the second run as another trial, which gives test 1 two trials.
                RemoteTestUtils.ExistingResultsAction = ExistingResultsAction.KeepBoth;
                tm.RunTests(new List<int> { 1 });
                Assert.Equal(2, reporter.GetReportedTest(1).ReportedTestTrials.NumTrials);

                // OverWrite replaces the kept trials with the new run's single trial.
                RemoteTestUtils.ExistingResultsAction = ExistingResultsAction.OverWrite;
                tm.RunTests(new List<int> { 1 });
                Assert.Equal(1, reporter.GetReportedTest(1).ReportedTestTrials.NumTrials);
            }
            finally
            {
                RemoteTestUtils.ExistingResultsAction = before;
            }
        }

        [Fact]
        public void ARemoteRunAnswersTheConnectionPromptAsSet()
        {
            TestList list; ComplianceReporter reporter; Checked selected;
            TestManager tm = MakeManager(TestDirs.Fresh("services-connection"), out list, out reporter, out selected);
            CustomPromptAction before = RemoteTestUtils.RemoteUserConnectionPromptAction;
            RemoteAppUtils.IsRemote = true;
            try
            {
                // An unknown current connection makes test 3, which starts on Tx, ask for a
                // connection change.
                Settings.GetInstance().CurrentConnnection = "UNKNOWN";
                RemoteTestUtils.RemoteUserConnectionPromptAction = CustomPromptAction.Abort;
                // Abort cancels the whole run at test 3, so test 1, which comes after it, is not
                // reported either.
                tm.RunTests(new List<int> { 3, 1 });
                Assert.True(tm.HasCancelledTests);
                Assert.Null(reporter.GetReportedTest(3));
                Assert.Null(reporter.GetReportedTest(1));

                RemoteTestUtils.RemoteUserConnectionPromptAction = CustomPromptAction.UserQuit;
                // UserQuit skips only test 3; test 1 still runs and passes.
                tm.RunTests(new List<int> { 3, 1 });
                Assert.Null(reporter.GetReportedTest(3));
                Assert.True(reporter.GetReportedTest(1).TrialSummary.Pass);

                RemoteTestUtils.RemoteUserConnectionPromptAction = CustomPromptAction.UserContinue;
                // UserContinue switches to Tx, which applies that connection's config variables,
                // here svProbe=Differential.
                tm.RunTests(new List<int> { 3 });
                Assert.False(tm.HasCancelledTests);
                Assert.Equal("Tx", Settings.GetInstance().CurrentConnnection);
                Assert.Equal("Differential", Config.GetInstance().GetVariable("svProbe"));
                Assert.True(reporter.GetReportedTest(3).TrialSummary.Pass);
            }
            finally
            {
                RemoteAppUtils.IsRemote = false;
                RemoteTestUtils.RemoteUserConnectionPromptAction = before;
            }
        }

        [Fact]
        public void AnAbortedTestIsSkippedAndEndsTheRunIfTheRunManagerSaysSo()
        {
            TestList list; ComplianceReporter reporter; Checked selected;
            TestManager tm = MakeManager(TestDirs.Fresh("services-abort"), out list, out reporter, out selected);
            // StopRunOnTestAbort lives on the run-manager singleton, so it is saved here and
            // restored in finally.
            bool before = RunMgr.I.StopRunOnTestAbort;
            try
            {
                RunMgr.I.StopRunOnTestAbort = true;
                // Test 4 aborts first; with the flag set the run ends there and test 1 is never
                // reported.
                tm.RunTests(new List<int> { 4, 1 });
                Assert.True(tm.SkippedTestTracker.HasEntries);
                Assert.Null(reporter.GetReportedTest(1));

                RunMgr.I.StopRunOnTestAbort = false;
                // Without the flag, the aborted test 4 is skipped and left unreported while test 1
                // still runs.
                tm.RunTests(new List<int> { 4, 1 });
                Assert.True(tm.SkippedTestTracker.HasEntries);
                Assert.True(reporter.GetReportedTest(1).TrialSummary.Pass);
                Assert.Null(reporter.GetReportedTest(4));
            }
            finally
            {
                RunMgr.I.StopRunOnTestAbort = before;
            }
        }

        [Fact]
        public void LimitSetFindsTheResultsItWouldChange()
        {
            string dir = TestDirs.Fresh("services-limits");
            TestList list; ComplianceReporter reporter; Checked selected;
            TestManager tm = MakeManager(dir, out list, out reporter, out selected);
            // Produces results for test 1 (Range 2) and test 2 (Rise 20) under the limits in
            // tests.xml.
            tm.RunTests(new List<int> { 1, 2 });
            string lim = Path.Combine(dir, "user.lim");
            // Test 1 keeps its 1 to 5 range, while test 2's maximum rises from 10 to 25, which
            // would turn its 20 from a fail into a pass.
            File.WriteAllText(lim, @"<?xml version=""1.0""?>
<TestLimitSet><Name>User</Name><TestLimits>
  <TestLimit><Name>Timebase range</Name><ID>1</ID><PassLimits><Type>RANGE_INCLUSIVE</Type><Max>5</Max><Min>1</Min></PassLimits></TestLimit>
  <TestLimit><Name>Rise time</Name><ID>2</ID><PassLimits><Type>MAX_INCLUSIVE</Type><Max>25</Max></PassLimits></TestLimit>
</TestLimits></TestLimitSet>");

            LimitModel.TestInfoProvider = list;   // as the main window does
            TestLimitSet set = LimitModel.GetLimitSet(lim);

            Assert.True(set.IsValid);
            // Only test 2's limits differ from those its result was judged against, so it alone is
            // listed as incompatible.
            Assert.Equal(new List<int> { 2 }, LimitModel.GetTestIdsOfIncompatibleResults(reporter.GetTestIdsAndLimits(), set));
            // A path with no file yields a set marked invalid rather than an exception.
            Assert.False(LimitModel.GetLimitSet(Path.Combine(dir, "missing.lim")).IsValid);
        }

        [Fact]
        public void MissingRequiredScopeOptionIsReported()
        {
            ScopeOptions needs = new ScopeOptions();
            // Maps option codes to friendly names as code,name pairs separated by semicolons.
            needs.OptionFriendlyMap = "SA6,SATA 6G;S6U,SATA 6G Upgrade;SA1,SATA 3G";
            Alternative sata6 = new Alternative { Name = "SATA6G", Options = "SA6" };
            Alternative upgrade = new Alternative { Name = "Upgrade", Options = "S6U,SA1" };
            // Either alternative satisfies the requirement: SA6 on its own, or both S6U and SA1.
            needs.RequiredAlternatives = new[] { sata6, upgrade };
            ScopeOptionValidator validator = new ScopeOptionValidator();

            // The scope's *OPT? reply, parsed into codes, meets neither alternative. The message
            // names the Upgrade alternative's missing options by friendly name and code, joined by
            // '+'.
            validator.ProcessScopeOptions(Utils.HostHardwareProfile.ParseOptions(IOManager.I.Scope.Query("*OPT?")), needs);
            Assert.False(validator.RequiredOptionsPresent);
            Assert.Contains("SATA 6G Upgrade (S6U) + SATA 3G (SA1)", validator.MissingLicenseMessage);

            validator.ProcessScopeOptions(new List<string> { "S6U", "SA1" }, needs);
            Assert.True(validator.RequiredOptionsPresent);
            Assert.True(validator.IsAlternativePresent("Upgrade"));
            // SA6 is not among the codes supplied, so the SATA6G alternative is absent.
            Assert.False(validator.IsAlternativePresent("SATA6G"));
        }
    }
}

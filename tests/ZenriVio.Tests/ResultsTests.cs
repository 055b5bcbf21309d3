/*
 * Runs the compliance tests of an inline tests.xml through TestList and ComplianceReporter in a
 * fresh data directory, then checks the reported trials, report.dat saved and loaded again, the
 * HTML report and its image files, trial deletion and renumbering, extreme-trial storage, report
 * export and the upgrade of an old report.dat. The constructor points Settings at the fresh
 * directory, loads the tests, routes each test's results and images into the reporter, and resets
 * the static ComplianceReporter options. RunTrial sets the variable a ComplianceStep reads and
 * performs one trial. Dispose puts the old data directory back; the shared collection keeps these
 * singletons from being used by other classes in parallel.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using TestStepLib;
using TestStepLib.Objects;
using TestStepLib.Steps;
using Xunit;

namespace ZenriVio.Tests
{
    /// <summary>Results of tests run from tests.xml: report.dat, the HTML report, trials.</summary>
    [Collection("TestStepLib singletons")]
    public class ResultsTests : System.IDisposable
    {
        /// <summary>
        /// Each test has one ComplianceStep reading an evaluator variable: test 1 passes at rvRise
        /// &lt;= 2.5, test 2 at 0 &lt;= rvSwing &lt;= 10, and test 3 at rvEye &gt;= 0.1, also
        /// asking for an image.
        /// </summary>
        const string TestsXml = @"<?xml version=""1.0""?>
<Tests xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"">
  <Test><Header><Name>Rise Time</Name><ID>1</ID></Header><Steps>
    <Step xsi:type=""ComplianceStep""><ActualDescriptor>Rise Time</ActualDescriptor><ActualValue>rvRise</ActualValue><Units>s</Units>
      <PassLimits><Type>MAX_INCLUSIVE</Type><Max>2.5</Max></PassLimits></Step></Steps></Test>
  <Test><Header><Name>Swing</Name><ID>2</ID></Header><Steps>
    <Step xsi:type=""ComplianceStep""><ActualDescriptor>Swing</ActualDescriptor><ActualValue>rvSwing</ActualValue><Units>V</Units>
      <PassLimits><Type>RANGE_INCLUSIVE</Type><Min>0</Min><Max>10</Max></PassLimits></Step></Steps></Test>
  <Test><Header><Name>Eye</Name><ID>3</ID></Header><Steps>
    <Step xsi:type=""ComplianceStep""><ActualDescriptor>Eye Height</ActualDescriptor><ActualValue>rvEye</ActualValue><Units>V</Units>
      <PassLimits><Type>MIN_INCLUSIVE</Type><Min>0.1</Min></PassLimits><NeedImage>true</NeedImage></Step></Steps></Test>
</Tests>";

        readonly TestList mTests;
        readonly ComplianceReporter mReporter;
        /// <summary>
        /// The field initializer runs before the constructor body changes the directory, so this
        /// holds the value Dispose restores.
        /// </summary>
        readonly string mOldDataDir = Settings.GetInstance().ApplicationDataDir;

        public ResultsTests()
        {
            string dir = TestDirs.Fresh("results");
            Settings s = Settings.GetInstance();
            s.ApplicationDataDir = dir;
            s.UpdatePathSettings();
            File.WriteAllText(Path.Combine(dir, "tests.xml"), TestsXml);
            // Every test writes a new tests.xml, and the cache is cleared before TestList reads
            // it.
            XmlTestCache.Instance.ClearCache();
            mTests = new TestList(Path.Combine(dir, "tests.xml"), Evaluator.Instance);
            mReporter = new ComplianceReporter(mTests, Evaluator.Instance, new ReportHeader());
            mReporter.CoreResultsManager = new CoreResultsManager();
            // Per-trial results are kept under ProjectDir, where DoesResultExist is queried after
            // a deletion.
            mReporter.CoreResultsManager.PersistenceDirectory = s.ProjectDir;
            mTests.SetComplianceReport(mReporter);
            SiclDevices.ReadFromFile(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "data", "devices.xml"));
            // Image requests go to the reporter, which writes the testId_trial_image1.png files
            // the image tests look for.
            foreach (Test t in mTests.Tests)
                t.ReportNewImage += (o, e) => mReporter.ReportImage(e.compliancestep, e.test, e.compliancestep.ImageCaption, e.CircleRedPoints);
            // as the main window joins them
            mTests.NewResult += (o, e) => mReporter.AddItem(e.compliancestep, e.test, e.result, e.AppendTrialResults);
            // These options are static and one test changes them, so every constructor sets them
            // back before its test.
            ComplianceReporter.MaxTrialsToStoreDetails = ComplianceReporter.NUM_EXTREME_TRIALS_TO_STORE;
            ComplianceReporter.MaxTrialsToStoreFiles = ComplianceReporter.NUM_EXTREME_TRIALS_TO_STORE;
            ComplianceReporter.SetDefaultViewFilterExtremeNTrials(ComplianceReporter.NUM_EXTREME_TRIALS_TO_STORE);
            ComplianceReporter.TrialOrderingScheme = ReportedTestTrialContainer.ResultSortingScheme.EXTREME_FIRST;
        }

        public void Dispose()
        {
            // UpdatePathSettings is called again so the paths derived from the directory follow
            // the restored value.
            Settings.GetInstance().ApplicationDataDir = mOldDataDir;
            Settings.GetInstance().UpdatePathSettings();
        }

        /// <summary>Runs one more trial of a test with the given measured value.</summary>
        void RunTrial(int id, string variable, double value)
        {
            Test t = mTests.GetTest(id);
            Evaluator.Instance.SetVar(variable, value);
            // Calling ContinueMultiTrial and Reset(false) before StartTest makes each call add a
            // trial numbered 0, 1, 2, … instead of starting over, as the trial counts asserted
            // below show.
            t.ContinueMultiTrial();
            t.Reset(false);
            t.StartTest();
            bool last = false;
            // Steps are performed from CurrentStep until NextStep returns null; the last flag
            // NextStep sets is not used here.
            for (TestStep step = t.CurrentStep(); step != null; step = t.NextStep(ref last))
                step.PerformStep();
            t.EndTest();
        }

        static double[] StoredValues(ReportedTest rt)
        {
            // Only stored trials appear in mWorstTrialResults; ordering by TrialNum gives their
            // run order whatever sorting scheme the reporter uses.
            return rt.ReportedTestTrials.mWorstTrialResults.OrderBy(t => t.TrialNum).Select(t => t.SummaryDoubleActualValue).ToArray();
        }

        ComplianceReporter Reload()
        {
            ComplianceReporter loaded = new ComplianceReporter(mTests, Evaluator.Instance, new ReportHeader());
            // A separate reporter loads report.dat from ProjectDir, so what it matches can only
            // have come from the file.
            loaded.DoLoadReport("app", Path.Combine(Settings.GetInstance().ProjectDir, ComplianceReporter.REPORT_DATA_FILE), true);
            return loaded;
        }

        [Fact]
        public void TrialsOfTwoTestsGoToReportDatAndLoadBackAndTheHtmlReportShowsThem()
        {
            // Against the 2.5 limit only 3.0 fails, giving one failed trial, a failing test and
            // 3.0 as the extreme stored value; 5 and 8 both lie within 0..10.
            foreach (double v in new[] { 1.0, 2.0, 3.0 })
                RunTrial(1, "rvRise", v);
            foreach (double v in new[] { 5.0, 8.0 })
                RunTrial(2, "rvSwing", v);

            ReportedTest rise = mReporter.GetReportedTest(1);
            Assert.Equal(3, rise.TrialSummary.NumTrials);
            Assert.Equal(1, rise.TrialSummary.NumFailedTrials);
            Assert.False(rise.TrialSummary.Pass);
            Assert.Equal(3.0, rise.ReportedTestTrials.GetExtremeStoredTrialResult().SummaryDoubleActualValue);
            Assert.True(mReporter.GetReportedTest(2).TrialSummary.Pass);

            ComplianceReporter loaded = Reload();
            Assert.Equal(new List<int> { 1, 2 }, loaded.GetAllResultTestIds());
            foreach (int id in new[] { 1, 2 })
            {
                ReportedTest a = mReporter.GetReportedTest(id), b = loaded.GetReportedTest(id);
                Assert.Equal(a.TrialSummary.NumTrials, b.TrialSummary.NumTrials);
                Assert.Equal(a.TrialSummary.NumFailedTrials, b.TrialSummary.NumFailedTrials);
                Assert.Equal(a.TrialSummary.Pass, b.TrialSummary.Pass);
                Assert.Equal(a.TrialSummary.SummaryActualValue, b.TrialSummary.SummaryActualValue);
                Assert.Equal(a.TrialSummary.Margin, b.TrialSummary.Margin);
                Assert.Equal(a.TestDescription.ShortTestDescriptor, b.TestDescription.ShortTestDescriptor);
                Assert.Equal(a.ReportedTestTrials.ActualValueStats.Average, b.ReportedTestTrials.ActualValueStats.Average);
                Assert.Equal(StoredValues(a), StoredValues(b));
            }

            string html = File.ReadAllText(Settings.GetInstance().GetReportFile());
            // The summary value is matched inside a regular expression, so any dots or plus signs
            // in it are escaped.
            Assert.Matches("<tr class=\"fail\"><td>Fail</td><td><a href=\"#test1\">Rise Time</a></td><td>" + Regex.Escape(rise.TrialSummary.SummaryActualValue), html);
            Assert.Matches("<tr class=\"pass\"><td>Pass</td><td><a href=\"#test2\">Swing</a></td><td>" + Regex.Escape(mReporter.GetReportedTest(2).TrialSummary.SummaryActualValue), html);
            Assert.Contains("<h2 id=\"test1\">Rise Time</h2>", html);
        }

        [Fact]
        public void DeletingATrialNumbersTheLaterTrialsDownAndUpdatesTheStatistics()
        {
            foreach (double v in new[] { 1.0, 2.0, 3.0 })
                RunTrial(1, "rvRise", v);

            // Trial numbers start at 0, so this removes 3.0; 1.0 and 2.0 remain, with no failures
            // and an average of 1.5.
            mReporter.DeleteTrials(new List<TestIdTrialNumPair> { new TestIdTrialNumPair(1, 2) });

            ReportedTest rise = mReporter.GetReportedTest(1);
            Assert.Equal(2, rise.TrialSummary.NumTrials);
            Assert.Equal(0, rise.TrialSummary.NumFailedTrials);
            Assert.True(rise.TrialSummary.Pass);
            Assert.Equal(1.5, rise.ReportedTestTrials.ActualValueStats.Average);
            Assert.False(mReporter.CoreResultsManager.DoesResultExist(1, 2));

            // Removing trial 0 (1.0) leaves 2.0, renumbered as trial 0 both in report.dat and in
            // the test's CurrentTrialNum.
            mReporter.DeleteTrials(new List<TestIdTrialNumPair> { new TestIdTrialNumPair(1, 0) });
            ReportedTest reloaded = Reload().GetReportedTest(1);
            Assert.Equal(new[] { 2.0 }, StoredValues(reloaded));
            Assert.Equal(0, reloaded.ReportedTestTrials.mWorstTrialResults[0].TrialNum);
            Assert.Equal(0, mTests.GetTest(1).CurrentTrialNum);

            // Deleting the only remaining trial removes the reported test as a whole.
            mReporter.DeleteTrials(new List<TestIdTrialNumPair> { new TestIdTrialNumPair(1, 0) });
            Assert.Null(mReporter.GetReportedTest(1));
        }

        [Fact]
        public void OnlyTheExtremeTrialsAreStoredAndTheViewShowsTheFirstN()
        {
            // With two trials stored, the two nearest the 2.5 limit are kept: 2.25 and 2.0, trials
            // 1 and 3; 1.0 and 0.5 keep no details.
            ComplianceReporter.MaxTrialsToStoreDetails = 2;
            foreach (double v in new[] { 1.0, 2.25, 0.5, 2.0 })
                RunTrial(1, "rvRise", v);

            ReportedTest rise = mReporter.GetReportedTest(1);
            Assert.Equal(4, rise.TrialSummary.NumTrials);
            Assert.Equal(new[] { 2.25, 2.0 }, StoredValues(rise));
                        Assert.False(rise.GetTrial(0).IsExtremeTrial);

            ComplianceReporter.SetDefaultViewFilterExtremeNTrials(1);
            // The first cell is the trial number counted from 1: with EXTREME_FIRST and one row,
            // trial 1 (2.25) shows as "2"; CHRONOLOGICAL with two rows gives trials 1 and 3 as "2"
            // and "4".
            TrialSummaryTable table = TrialSummaryTable.CreateTrialSummaryTable(rise);
            Assert.Single(table.Rows);
            Assert.Equal("2", table.Rows[0].Cells[0]);

            ComplianceReporter.SetDefaultViewFilterExtremeNTrials(2);
            ComplianceReporter.TrialOrderingScheme = ReportedTestTrialContainer.ResultSortingScheme.CHRONOLOGICAL;
            table = TrialSummaryTable.CreateTrialSummaryTable(rise);
            Assert.Equal(new[] { "2", "4" }, table.Rows.Select(r => r.Cells[0]).ToArray());
        }

        [Fact]
        public void AScopeImageOfATrialIsShownInTheReportAndDeletedWithTheTrial()
        {
            // All three values are at least 0.1 and pass; each trial writes an image named after
            // its test ID and trial number.
            RunTrial(3, "rvEye", 0.25);
            RunTrial(3, "rvEye", 0.2);
            RunTrial(3, "rvEye", 0.3);
            string files = Settings.GetInstance().ReportFilesDir;
            Assert.True(File.Exists(Path.Combine(files, "3_0_image1.png")));
            Assert.True(File.Exists(Path.Combine(files, "3_1_image1.png")));
            string html = File.ReadAllText(Settings.GetInstance().GetReportFile());
            Assert.Contains("<img src=\"report_files/3_2_image1.png\"", html);

            mReporter.DeleteTrials(new List<TestIdTrialNumPair> { new TestIdTrialNumPair(3, 0) });
            Assert.False(File.Exists(Path.Combine(files, "3_0_image1.png")));
            Assert.True(File.Exists(Path.Combine(files, "3_1_image1.png")));
            // the second trial is now trial 0, with its file
            mReporter.DeleteTrials(new List<TestIdTrialNumPair> { new TestIdTrialNumPair(3, 0) });
            // After renumbering, the former trial 1 keeps its file name 3_1_image1.png, and
            // deleting it as trial 0 removes that file, leaving 3_2_image1.png.
            Assert.False(File.Exists(Path.Combine(files, "3_1_image1.png")));
            Assert.True(File.Exists(Path.Combine(files, "3_2_image1.png")));
        }

        [Fact]
        public void AnExportedReportFindsItsFilesBesideIt()
        {
            Settings s = Settings.GetInstance();
            // The support files, report.css among them, are copied into ReportFilesDir, from where
            // the export loop takes them.
            mReporter.CopyDistribFiles(s.ReportFilesDir);
            RunTrial(3, "rvEye", 0.25);
            string target = TestDirs.Fresh("results-export");

            // as the main window exports a report into one folder
            File.Copy(s.GetReportFile(), Path.Combine(target, "bench.html"));
            // The report refers to report_files/3_0_image1.png; after this call it names the bare
            // file, which matches the flat copy beside it.
            ComplianceReporter.RemoveRelativePathsInReport(Path.Combine(target, "bench.html"));
            foreach (string name in ComplianceReporter.GetNamesOfReportFilesToExport())
                File.Copy(Path.Combine(s.ReportFilesDir, name), Path.Combine(target, name));

            string html = File.ReadAllText(Path.Combine(target, "bench.html"));
            Assert.Contains("href=\"report.css\"", html);
            Assert.Contains("<img src=\"3_0_image1.png\"", html);
            Assert.Contains("href=\"#test3\"", html);
            Assert.True(File.Exists(Path.Combine(target, "report.css")));
            Assert.True(File.Exists(Path.Combine(target, "3_0_image1.png")));
        }

        [Fact]
        public void AReportDatWithoutTrialsIsUpgradedToTheCurrentDataFormat()
        {
            // A report.dat in data format 0: one result for test 2 with no trials, 12.5 V outside
            // 0..10 and a margin of -25.
            string file = Path.Combine(Settings.GetInstance().ProjectDir, ComplianceReporter.REPORT_DATA_FILE);
            Directory.CreateDirectory(Settings.GetInstance().ProjectDir);
            File.WriteAllText(file, @"<?xml version=""1.0""?>
<ComplianceReporter><DataFormat>0</DataFormat><ReportedTests><ReportedTest>
  <TestDescription><TestID>2</TestID></TestDescription>
  <Results><ComplianceResult><ActualDescriptor>Swing</ActualDescriptor><ActualValue>12.5</ActualValue>
    <DoubleActualValue>12.5</DoubleActualValue><Units>V</Units><DescriptorTag>0V &lt;= VALUE &lt;= 10V</DescriptorTag>
    <Passed>false</Passed><Margin>-25.0</Margin><DoubleMargin>-25</DoubleMargin></ComplianceResult></Results>
</ReportedTest></ReportedTests></ComplianceReporter>");

            string message = "";
            // Before loading, the file is reported as Stale, and the message mentions the current
            // data format.
            Assert.Equal(TestStepLib.Transforms.DataFormatConverter.Characteristic.Stale,
                TestStepLib.Transforms.DataFormatConverter.GetDataCharacteristicsFromFile("app", Settings.GetInstance().ProjectDir, ref message));
            Assert.Contains("current data format", message);

            // Loading converts the result into one failing trial and takes the test name from
            // tests.xml, since the old file holds only the ID.
            ReportedTest swing = Reload().GetReportedTest(2);

            Assert.Equal(1, swing.TrialSummary.NumTrials);
            Assert.False(swing.TrialSummary.Pass);
            Assert.Equal(AgtAppUtilClass.Utils.FormatSci(12.5) + "V", swing.TrialSummary.SummaryActualValue);
            Assert.Equal(-25, swing.TrialSummary.DoubleMargin);
            Assert.Equal("Swing", swing.TestDescription.TestName);
            // Loading also rewrites report.dat in format 3, which now reads as CurrentFormat.
            Assert.Contains("<DataFormat>3</DataFormat>", File.ReadAllText(file));
            Assert.Equal(TestStepLib.Transforms.DataFormatConverter.Characteristic.CurrentFormat,
                TestStepLib.Transforms.DataFormatConverter.GetDataCharacteristicsFromFile("app", Settings.GetInstance().ProjectDir, ref message));
        }
    }
}

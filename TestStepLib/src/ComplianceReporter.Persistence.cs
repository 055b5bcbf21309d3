/*
 * Keeps the project's reported test results in step with report.dat, the core results manager and
 * the live tests. When a trial finishes, the ResultAdded sink copies it as a row of common values
 * then extra values into the core results manager. SaveReport then writes report.dat (XML of this
 * object), the files database and the HTML report, and the ResultAdded event fires. Deletion
 * removes results, their files and core rows, resets or resyncs the matching Test, saves, and
 * raises ResultDeleted or ResultChanged. DoLoadReport reads report.dat into a second instance and
 * moves its results here, joining each to its Test; the static limits and view filters are shared
 * by all instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using AgtAppUtilClass;
using TestStepLib.Objects;
using TestStepLib.Transforms;

namespace TestStepLib
{
    /// <summary>
    /// The store of the project's results: view filters, report.dat (this object, serialized
    /// with root ComplianceReporter), deletion of results and trials, and the result events.
    /// </summary>
    public partial class ComplianceReporter
    {
        /// <summary>
        /// The file sits in Settings' ProjectDir when SaveReport writes it; DoLoadReport is handed
        /// the full path instead.
        /// </summary>
        public const string REPORT_DATA_FILE = "report.dat";
        /// <summary>
        /// Default for both the details limit and the files limit below.
        /// </summary>
        public const int NUM_EXTREME_TRIALS_TO_STORE = 10;
        /// <summary>Test, Trial, Actual Value, Margin, Result: the first names of GetReportedItemNames.</summary>
        public const int NUM_COMMON_RESULT_FIELDS = 5;

        /// <summary>
        /// Static, so every reporter instance shares these values; the setters store any value
        /// without a range check.
        /// </summary>
        private static int sMaxTrialsToStoreDetails = NUM_EXTREME_TRIALS_TO_STORE;
        private static int sMaxTrialsToStoreFiles = NUM_EXTREME_TRIALS_TO_STORE;
        private static int sViewFilterExtremeNTrials = 1;

        public delegate void ResultChangedHandler(object sender, ResultEventArgs e);

        /// <summary>
        /// Its test may be null when no Test with the result's ID is found, as DeleteResultById,
        /// DeleteTrials, ClearResults and DoLoadReport all still raise the event then.
        /// </summary>
        public class ResultEventArgs : EventArgs
        {
            public Test test;
            public ReportedTest result;

            public ResultEventArgs(Test test, ReportedTest result)
            {
                this.test = test;
                this.result = result;
            }
        }

        /// <summary>
        /// Raised by the ResultAdded sink after saving, and by DoLoadReport once per loaded result
        /// after it joins the list.
        /// </summary>
        public event ResultChangedHandler ResultAdded;
        /// <summary>
        /// Raised only by DeleteTrials, for each test that still has trials after the deletion.
        /// </summary>
        public event ResultChangedHandler ResultChanged;
        public event ResultChangedHandler ResultDeleted;

        /// <summary>
        /// Read only by mFindTest; while null, no result is joined to a Test.
        /// </summary>
        private TestList mTestList;
        private Evaluator mEvaluator;
        private ReportHeader mReportHeader;
        private string mApplicationName;
        private string mLimitSetName;
        private List<int> mTestTreeOrder;
        private bool mUseHyperlinksInSummaryTable = true;
        /// <summary>
        /// Optional: while null, every core-results step in this file is skipped.
        /// </summary>
        private CoreResultsManager mCoreResultsManager;

        /// <summary>
        /// XmlSerializer needs a parameterless constructor; DoLoadReport gets its loaded instance
        /// through it.
        /// </summary>
        public ComplianceReporter()
        {
        }

        public ComplianceReporter(TestList testList, Evaluator evaluator, ReportHeader reportHeader)
        {
            mTestList = testList;
            mEvaluator = evaluator;
            mReportHeader = reportHeader;
        }

        /// <summary>
        /// Its header groups are merged into mReportHeader on every SaveReport.
        /// </summary>
        private CustomDeviceDescription mDeviceDescription;

        public ComplianceReporter(TestList testList, Evaluator evaluator, ReportHeader reportHeader, CustomDeviceDescription deviceDescription)
            : this(testList, evaluator, reportHeader)
        {
            SetDeviceDescription(deviceDescription);
        }

        /// <summary>
        /// The set-up panel whose report header groups (the device description) head the report.
        /// </summary>
        public void SetDeviceDescription(CustomDeviceDescription deviceDescription)
        {
            mDeviceDescription = deviceDescription;
        }

        #region View filters and storage limits
        /// <summary>Details are stored for this many extreme trials of a test.</summary>
        public static int MaxTrialsToStoreDetails
        {
            get { return sMaxTrialsToStoreDetails; }
            set { sMaxTrialsToStoreDetails = value; }
        }

        /// <summary>Generated files are kept for this many extreme trials of a test.</summary>
        public static int MaxTrialsToStoreFiles
        {
            get { return sMaxTrialsToStoreFiles; }
            set { sMaxTrialsToStoreFiles = value; }
        }

        /// <summary>
        /// Returns the details limit, not the files limit.
        /// </summary>
        public static int NumExtremeTrialsToStore
        {
            get { return sMaxTrialsToStoreDetails; }
        }

        /// <summary>The report shows this many extreme trials per test (at most those stored).</summary>
        public static int ViewFilterExtremeNTrials
        {
            get { return sViewFilterExtremeNTrials; }
            set { sViewFilterExtremeNTrials = value; }
        }

        /// <summary>
        /// Same effect as the ViewFilterExtremeNTrials setter.
        /// </summary>
        public static void SetDefaultViewFilterExtremeNTrials(int numTrials)
        {
            sViewFilterExtremeNTrials = numTrials;
        }

        public static bool ViewFilterShowImages { get; set; } = true;

        /// <summary>The report lists tests in the order they were run instead of test tree order.</summary>
        public static bool ListResultsChronologically { get; set; }

        public static ReportedTestTrialContainer.ResultSortingScheme TrialOrderingScheme { get; set; } = ReportedTestTrialContainer.ResultSortingScheme.EXTREME_FIRST;
        #endregion

        /// <summary>The format this version writes; a loaded report.dat is upgraded to it.</summary>
        public DataFormatConverter.eDataFormat DataFormat
        {
            // The getter always reports the current format, so report.dat is written in it; the
            // setter stores nothing, so the format read back on load is dropped and only
            // Utils.AssertSerializingReport is called.
            get { return DataFormatConverter.eDataFormat.LegacyVersionMultiTrials; }
            set { Utils.AssertSerializingReport(); }
        }

        public string LimitSetName
        {
            get { return mLimitSetName; }
            set { mLimitSetName = value; }
        }

        public ReportHeader ReportHeader
        {
            get { return mReportHeader; }
            set { mReportHeader = value; }
        }

        /// <summary>
        /// XmlIgnore keeps this and the next two properties out of report.dat.
        /// </summary>
        [XmlIgnore]
        public CoreResultsManager CoreResultsManager
        {
            get { return mCoreResultsManager; }
            set { mCoreResultsManager = value; }
        }

        [XmlIgnore]
        public bool UseHyperlinksInSummaryTable
        {
            get { return mUseHyperlinksInSummaryTable; }
            set { mUseHyperlinksInSummaryTable = value; }
        }

        [XmlIgnore]
        public bool AnyTestHasMultipleTrials
        {
            // False when there are no results.
            get { return mAllReportedTests().Any(rt => rt.ReportedTestTrials.NumTrials > 1); }
        }

        public void SetApplicationName(string applicationName)
        {
            mApplicationName = applicationName;
        }

        public void SetTestTreeTestOrder(List<int> testIds)
        {
            mTestTreeOrder = testIds;
        }

        public List<int> GetAllResultTestIds()
        {
            return mAllReportedTests().Select(rt => rt.TestDescription.TestID).ToList();
        }

        /// <summary>The limits each result was tested against (its pass limits descriptor).</summary>
        public List<TestIdLimitsPair> GetTestIdsAndLimits()
        {
            return mAllReportedTests().Select(rt => new TestIdLimitsPair(rt.TestDescription.TestID, rt.TestDescription.TestDescriptor)).ToList();
        }

        /// <summary>
        /// The names of a result's columns: the NUM_COMMON_RESULT_FIELDS common ones, then the
        /// other rows its extreme trial reports.
        /// </summary>
        public List<string> GetReportedItemNames(int testId)
        {
            // Keep these in the same order as the first five CommonValues built in the ResultAdded
            // sink.
            List<string> names = new List<string> { "Test", "Trial", "Actual Value", "Margin", "Result" };
            ReportedTest rt = GetReportedTest(testId);
            // A result with no stored trial gets just the five common names; one whose extreme
            // stored trial has a compliance item and two other items gets seven.
            if (rt != null && rt.ReportedTestTrials.NumStoredTrials > 0)
                names.AddRange(mExtraItems(rt.ReportedTestTrials.GetExtremeStoredTrialResult()).Select(i => i.ActualDescriptor));
            return names;
        }

        private static IEnumerable<ReportedTestTrialItem> mExtraItems(ReportedTestTrial trial)
        {
            // Compliance items are left out because their values already fill the common fields.
            return trial.ReportedTestTrialItems.Where(i => !(i is ReportedTestTrialComplianceItem));
        }

        /// <summary>Called when a test finished a trial: records it and updates the report.</summary>
        void IResultNotifySink.ResultAdded(ReportedTest reportedTest)
        {
            reportedTest.TestDate = DateTime.Now;
            if (mCoreResultsManager != null)
            {
                // Still the finished trial: the test starts a new one after this call.
                ReportedTestTrial trial = reportedTest.CurrentTestTrial;
                // TrialNumZeroBased is the key the same trial is later removed by in DeleteTrials.
                CoreResultInfo info = new CoreResultInfo();
                info.TestId = reportedTest.TestDescription.TestID;
                info.TrialNumZeroBased = trial.TrialNum;
                // Same order as the five common names of GetReportedItemNames.
                info.CommonValues.AddRange(new string[] { reportedTest.TestDescription.TestName, trial.TrialNumOneBased.ToString(),
                    trial.SummaryActualValue, mMarginText(trial.SummaryDoubleMargin), trial.SummaryPassed ? "Pass" : "Fail" });
                // ActualText is used, or ActualValue when the text is null or empty; the order
                // matches the extra names.
                info.ExtraValues.AddRange(mExtraItems(trial).Select(i => string.IsNullOrEmpty(i.ActualText) ? i.ActualValue : i.ActualText));
                mCoreResultsManager.AddResult(info);
            }
            // The report is written before ResultAdded is raised.
            SaveReport();
            if (ResultAdded != null)
                ResultAdded(this, new ResultEventArgs(reportedTest.GetTest(), reportedTest));
        }

        #region Deletion
        public void DeleteResultById(int testId)
        {
            ReportedTest rt = GetReportedTest(testId);
            // An unknown ID changes nothing and raises no event.
            if (rt == null)
                return;
            mRemoveReportedTest(rt);
            AteFileManager.Instance.DeleteFilesForTestID(testId);
            if (mCoreResultsManager != null)
                mCoreResultsManager.DeleteTest(testId);
            // When the result holds no Test, the test list is searched by ID.
            Test test = rt.GetTest() ?? mFindTest(testId);
            if (test != null)
            {
                test.Reset(true);
                test.ResetMultiTrial();
            }
            // Saves even when no Test was found, and the event then carries a null test.
            SaveReport();
            if (ResultDeleted != null)
                ResultDeleted(this, new ResultEventArgs(test, rt));
        }

        /// <summary>
        /// Deletes trials; the later trials of each test are numbered down to fill the gap. A
        /// test that loses its last trial loses its result.
        /// </summary>
        public void DeleteTrials(List<TestIdTrialNumPair> testIdTrials)
        {
            List<ReportedTest> changed = new List<ReportedTest>();
            // Highest trial numbers go first so the renumbering cannot shift a pending pair.
            // Deleting trials 1 and 3 of trials 0 to 4: 3 goes first (4 becomes 3), then 1,
            // leaving the original 0, 2 and 4. Deleting 1 first would turn the old 3 into 2, and
            // pair 3 would remove the old 4.
            foreach (TestIdTrialNumPair pair in testIdTrials.OrderByDescending(p => p.TrialNumZeroBased))
            {
                ReportedTest rt = GetReportedTest(pair.TestId);
                if (rt == null)
                    continue;
                rt.ReportedTestTrials.DeleteTrial(pair.TrialNumZeroBased);
                if (mCoreResultsManager != null)
                    mCoreResultsManager.DeleteTrial(pair.TestId, pair.TrialNumZeroBased);
                // Each test is handled once below, however many of its trials were deleted.
                if (!changed.Contains(rt))
                    changed.Add(rt);
            }
            foreach (ReportedTest rt in changed)
            {
                if (rt.ReportedTestTrials.NumTrials == 0)
                {
                    // DeleteResultById saves and raises ResultDeleted; no ResultChanged follows
                    // for this test.
                    DeleteResultById(rt.TestDescription.TestID);
                    continue;
                }
                Test test = rt.GetTest() ?? mFindTest(rt.TestDescription.TestID);
                if (test != null)
                    test.SyncToResult(rt);
                if (ResultChanged != null)
                    ResultChanged(this, new ResultEventArgs(test, rt));
            }
            // One save for all changed tests, after any saves DeleteResultById already made.
            SaveReport();
        }

        public void ClearResults()
        {
            ClearResults(true);
        }

        /// <summary>
        /// Deletes every result and its files; with updateReport the emptied report and core results
        /// are written. With no result, as at start, the project's report and core results (a crashed
        /// session's, to restore) are left on disk; DoLoadReport reads both again.
        /// </summary>
        public void ClearResults(bool updateReport)
        {
            // A copy taken before clearing, so each removed result can still reset its Test and
            // raise ResultDeleted.
            List<ReportedTest> tests = mAllReportedTests().ToList();
            bool writeFiles = updateReport && tests.Count > 0;
            mClearReportedTests();
            // Files are deleted whatever updateReport says.
            AteFileManager.Instance.DeleteAllFiles();
            if (mCoreResultsManager != null)
                mCoreResultsManager.Clear(writeFiles);
            foreach (ReportedTest rt in tests)
            {
                Test test = rt.GetTest();
                if (test != null)
                {
                    test.Reset(true);
                    test.ResetMultiTrial();
                }
                if (ResultDeleted != null)
                    ResultDeleted(this, new ResultEventArgs(test, rt));
            }
            if (writeFiles)
                SaveReport();
        }
        #endregion

        #region report.dat
        /// <summary>Writes report.dat, the files database and the HTML report.</summary>
        public void SaveReport()
        {
            string projectDir = Settings.GetInstance().ProjectDir;
            // Creates the project folder when it is missing, so the writes below have a place to
            // go.
            Directory.CreateDirectory(projectDir);
            // the results were tested against the active limit set
            if (!string.IsNullOrEmpty(Settings.LimitSetName))
                mLimitSetName = Settings.LimitSetName;
            // Each result is prepared and its trial summary tables rebuilt before the whole object
            // is serialized.
            foreach (ReportedTest rt in mAllReportedTests())
            {
                rt.PreSerialize();
                rt.UpdateTrialSummaryTables();
            }
            // Without a device description or report header, the header is written as it stands.
            ReportHeader.ReportHeaderGroup[] groups = mDeviceDescription == null ? null : mDeviceDescription.GetReportHeaderGroups();
            if (groups != null && mReportHeader != null)
            {
                foreach (ReportHeader.ReportHeaderGroup group in groups)
                    foreach (ReportHeader.ReportHeaderItem item in group.ReportHeaderItems)
                        if (item != null)
                            mReportHeader.AddHeader(group.GroupName, item.Name, item.Value);
            }
            XmlSerializer xs = new XmlSerializer(typeof(ComplianceReporter));
            // StreamWriter overwrites any existing report.dat.
            using (StreamWriter sw = new StreamWriter(Path.Combine(projectDir, REPORT_DATA_FILE)))
            {
                xs.Serialize(sw, this);
            }
            // The files database is saved after report.dat, then the HTML report is written.
            AteFileManager.Instance.Save(projectDir);
            WriteHtmlReport();
        }

        /// <summary>
        /// Loads the results of report.dat, upgraded first to the current data format when
        /// bringUpToDate is set, and joins them to the tests of the test list.
        /// </summary>
        public void DoLoadReport(string applicationName, string reportFile, bool bringUpToDate)
        {
            // Current results are dropped without ResultDeleted events, even when reportFile does
            // not exist.
            mClearReportedTests();
            if (mCoreResultsManager != null)
                mCoreResultsManager.PersistenceDirectory = Path.GetDirectoryName(reportFile);
            if (!File.Exists(reportFile))
                return;
            // The conversion runs before reportFile is deserialized.
            if (bringUpToDate)
            {
                Directory.CreateDirectory(Settings.GetInstance().DataFormatTransformDir);
                new DataFormatConverter(this).BringDataFormatUpToDate(applicationName, reportFile);
            }

            ComplianceReporter loaded;
            XmlSerializer xs = new XmlSerializer(typeof(ComplianceReporter));
            using (StreamReader sr = new StreamReader(reportFile))
            {
                // A separate instance: only its limit set name, its header (when not null) and its
                // results are taken over below.
                loaded = (ComplianceReporter)xs.Deserialize(sr);
            }
            mLimitSetName = loaded.mLimitSetName;
            if (loaded.mReportHeader != null)
                mReportHeader = loaded.mReportHeader;

            // A snapshot of the loaded list, walked in file order.
            foreach (ReportedTest rt in loaded.mAllReportedTests().ToList())
            {
                rt.PostDeserialize();
                // Results with no stored trial are dropped: not added and no event.
                if (rt.ReportedTestTrials.NumStoredTrials == 0)
                    continue;
                // The descriptors come from the first compliance item of the extreme stored trial.
                ReportedTestTrialComplianceItem item = rt.ReportedTestTrials.GetExtremeStoredTrialResult().ReportedTestTrialComplianceItems.FirstOrDefault();
                if (item != null)
                    rt.TestDescription.SetDescriptors(item.DescriptorTag, item.ShortDescriptorTag);
                Test test = mFindTest(rt.TestDescription.TestID);
                if (test != null)
                {
                    // Static test information is copied from the Test first, then the Test is
                    // synced to the loaded trials.
                    rt.CopyTestStaticInfoFrom(test);
                    test.SyncToResult(rt);
                }
                // Added even when no Test matched, in which case the event carries a null test.
                mAddReportedTest(rt);
                if (ResultAdded != null)
                    ResultAdded(this, new ResultEventArgs(test, rt));
            }
        }
        #endregion

        /// <summary>
        /// This file reaches ReportedTests only through these four helpers.
        /// </summary>
        private List<ReportedTest> mAllReportedTests()
        {
            return ReportedTests;
        }

        private void mAddReportedTest(ReportedTest rt)
        {
            ReportedTests.Add(rt);
        }

        private void mRemoveReportedTest(ReportedTest rt)
        {
            ReportedTests.Remove(rt);
        }

        private void mClearReportedTests()
        {
            ReportedTests.Clear();
        }

        private Test mFindTest(int testId)
        {
            if (mTestList == null)
                return null;
            // First test whose Header.ID matches, or null.
            return mTestList.Tests.FirstOrDefault(t => t.Header.ID == testId);
        }
    }
}

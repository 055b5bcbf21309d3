using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace TestStepLib.TestPlan
{
    /// <summary>
    /// Keeps the test plans (per test id, the variable values to run it with) and steps a run
    /// through every combination of those values, skipping the combinations a test excludes.
    /// </summary>
    public class TestPlanMgr : ITestPlanManager
    {
        public delegate PermutationPredicateContainer CreateTestPlanDelegate(List<PermutationTerm> requestedSettings, int testId);
        public delegate ICollection<PermutationTerm> GetTestPlanDelegate(int testId);

        private static readonly TestPlanMgr sInstance = new TestPlanMgr();
        public static TestPlanMgr I
        {
            get { return sInstance; }
        }

        private const string TEST_MAP_FILE = "testmap.xml";

        private bool mCapabilityEnabled;
        private bool mTestPlanRunEnabled;
        private bool mShowFwManageButton;
        private bool mSkipCompletedPermutations;
        private readonly Dictionary<int, TestInfo> mTests = new Dictionary<int, TestInfo>();
        private readonly SortedDictionary<int, PermutationPredicateContainer> mPlans = new SortedDictionary<int, PermutationPredicateContainer>();
        private ComplianceReporter mComplianceReporter;
        private TestMapSet mTestMapSet;
        private PermutationVariableContainer mVariables = new PermutationVariableContainer();
        private int mPermutationNumber;
        private CheckBox mCheckBox;
        private Button mButton;
        private CustomDeviceDescription mSetUpGui;
        private Form mMainWindow;

        public event EventHandler TestPlanRunEnabledChanged;
        public event EventHandler SkipCompletedPermutationsChanged;
        public event EventHandler TestPlanChanged;

        private TestPlanMgr() { }

        public bool CapabilityEnabled
        {
            get { return mCapabilityEnabled; }
            set { mCapabilityEnabled = value; mUpdateControls(); }
        }

        public bool TestPlanRunEnabled
        {
            get { return mTestPlanRunEnabled; }
            set
            {
                if (mTestPlanRunEnabled == value)
                    return;
                mTestPlanRunEnabled = value;
                mUpdateControls();
                if (TestPlanRunEnabledChanged != null)
                    TestPlanRunEnabledChanged(this, EventArgs.Empty);
            }
        }

        public bool ShowFwManageButton
        {
            get { return mShowFwManageButton; }
            set { mShowFwManageButton = value; mUpdateControls(); }
        }

        public bool SkipCompletedPermutations
        {
            get { return mSkipCompletedPermutations; }
            set
            {
                if (mSkipCompletedPermutations == value)
                    return;
                mSkipCompletedPermutations = value;
                if (SkipCompletedPermutationsChanged != null)
                    SkipCompletedPermutationsChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The set-up panel, refreshed when a permutation writes new config values.
        /// </summary>
        public CustomDeviceDescription SetUpGui
        {
            set { mSetUpGui = value; }
        }

        /// <summary>
        /// The main window: the check box and button are driven from its UI thread.
        /// </summary>
        public Form MainWindow
        {
            set { mMainWindow = value; }
        }

        public void RegisterCheckBox(CheckBox checkBox)
        {
            mCheckBox = checkBox;
            mCheckBox.CheckedChanged += delegate { TestPlanRunEnabled = mCheckBox.Checked; };
            mUpdateControls();
        }

        public void RegisterButton(Button button)
        {
            mButton = button;
            mUpdateControls();
        }

        private void mUpdateControls()
        {
            if (mMainWindow != null && mMainWindow.InvokeRequired)
            {
                mMainWindow.BeginInvoke(new MethodInvoker(mUpdateControls));
                return;
            }
            if (mCheckBox != null)
            {
                mCheckBox.Visible = mCapabilityEnabled;
                mCheckBox.Checked = mTestPlanRunEnabled;
            }
            if (mButton != null)
            {
                mButton.Visible = mCapabilityEnabled && mShowFwManageButton;
            }
        }

        /// <summary>
        /// Takes the tests that plans may run (with their exclusions) and the results store, and
        /// reads the parent/child test map (testmap.xml in the config directory) when there is one.
        /// </summary>
        public void Initialize(List<TestInfo> tests, ComplianceReporter complianceReporter)
        {
            mTests.Clear();
            foreach (TestInfo test in tests)
            {
                mTests[test.ID] = test;
            }
            mComplianceReporter = complianceReporter;
            mTestMapSet = null;
            string mapFile = Path.Combine(Settings.GetInstance().ConfigDir, TEST_MAP_FILE);
            if (File.Exists(mapFile))
            {
                using (FileStream stream = File.OpenRead(mapFile))
                {
                    mTestMapSet = (TestMapSet)new XmlSerializer(typeof(TestMapSet)).Deserialize(stream);
                }
                mTestMapSet.Initialize();
            }
        }

        /// <summary>
        /// Makes (or replaces) the plan of a test: it runs with every combination of the requested
        /// values, less the combinations the test excludes.
        /// </summary>
        public PermutationPredicateContainer CreateTestPlan(List<PermutationTerm> requestedSettings, int testId)
        {
            if (!mTests.ContainsKey(testId))
            {
                throw new ArgumentException("Test id " + testId + " is not available for test plans.");
            }
            if (requestedSettings == null || requestedSettings.Count == 0)
            {
                throw new ArgumentException("A test plan needs at least one variable,value pair.");
            }
            PermutationPredicateContainer plan = new PermutationPredicateContainer(requestedSettings);
            mPlans[testId] = plan;
            mRaiseTestPlanChanged();
            return plan;
        }

        public ICollection<PermutationTerm> GetTestPlan(int testId)
        {
            PermutationPredicateContainer plan;
            return mPlans.TryGetValue(testId, out plan) ? plan.Terms : new List<PermutationTerm>();
        }

        public void RemoveTestPlan(int testId)
        {
            if (mPlans.Remove(testId))
                mRaiseTestPlanChanged();
        }

        public void RemoveAllTestPlans()
        {
            mPlans.Clear();
            mRaiseTestPlanChanged();
        }

        private void mRaiseTestPlanChanged()
        {
            if (TestPlanChanged != null)
                TestPlanChanged(this, EventArgs.Empty);
        }

        public List<int> GetChildTestIdsForParent(int parentId)
        {
            if (mTestMapSet == null)
                return new List<int>(new int[] { parentId });
            return mTestMapSet.GetChildTestIdsForParent(parentId);
        }

        public int GetParentIdForChild(int childId)
        {
            return mTestMapSet == null ? childId : mTestMapSet.GetParentTestId(childId);
        }

        /// <summary>
        /// The test tree's image of a test while test plans are on: the state of the results of
        /// the tests its plan maps it to.
        /// </summary>
        public int GetTestStatImageIndex(int testId)
        {
            return ZenriVio.TestImages.GetTestStateImage(mGetResultState(GetChildTestIdsForParent(testId)));
        }

        /// <summary>
        /// The test tree's image of a group: the state of the results of its tests.
        /// </summary>
        public int GetGroupStateImageIndex(List<int> testIds)
        {
            List<int> ids = new List<int>();
            foreach (int id in testIds)
                ids.AddRange(GetChildTestIdsForParent(id));
            return ZenriVio.TestImages.GetTestStateImage(mGetResultState(ids));
        }

        /// <summary>
        /// FAIL when a result failed, PASS when all have passing results, UNTESTED otherwise.
        /// </summary>
        private Test.TestState mGetResultState(List<int> testIds)
        {
            bool untested = testIds.Count == 0;
            foreach (int id in testIds)
            {
                ReportedTest result = mComplianceReporter == null ? null : mComplianceReporter.GetReportedTest(id);
                if (result == null)
                    untested = true;
                else if (!result.TrialSummary.Pass)
                    return Test.TestState.FAIL;
            }
            return untested ? Test.TestState.UNTESTED : Test.TestState.PASS;
        }

        #region Stepping through a run
        /// <summary>
        /// Collects the variables and values of all the plans of the given tests and selects the
        /// first combination (written to Config by NextPermutation).
        /// </summary>
        public void OnStartingRun(List<int> testIds)
        {
            mVariables = new PermutationVariableContainer();
            foreach (int testId in testIds)
            {
                PermutationPredicateContainer plan;
                if (mPlans.TryGetValue(testId, out plan))
                {
                    foreach (PermutationTerm term in plan.Terms)
                    {
                        mVariables.Add(term.Variable, term.Value);
                    }
                }
            }
            mVariables.OnStartingRun();
            mPermutationNumber = 0;
        }

        /// <summary>
        /// Moves to the next combination and writes its values to Config; false once every
        /// combination has been run.
        /// </summary>
        public bool NextPermutation()
        {
            if (mVariables.Count == 0 || !mVariables.NextPermutation())
                return false;
            mPermutationNumber++;
            if (mSetUpGui != null)
                mSetUpGui.RefreshControlsFromSettings();
            return true;
        }

        public Permutation CurrentPermutation
        {
            get { return mVariables.GetCurrentPermutation(); }
        }

        /// <summary>
        /// Whether the test runs in the current combination: it has a plan that covers the
        /// combination, does not exclude it, and (when completed permutations are skipped) its
        /// active child test has no result yet.
        /// </summary>
        public bool IsTestInCurrentPermutation(int testId)
        {
            PermutationPredicateContainer plan;
            if (!mPlans.TryGetValue(testId, out plan))
                return false;
            Permutation current = CurrentPermutation;
            if (!plan.Matches(current))
                return false;
            TestInfo info;
            if (mTests.TryGetValue(testId, out info) && info.Exclusions != null && info.Exclusions.Matches(current))
                return false;
            if (mSkipCompletedPermutations && mComplianceReporter != null)
            {
                int childId = mTestMapSet == null ? testId : mTestMapSet.GetActiveChildId(testId);
                if (mComplianceReporter.GetReportedTest(childId) != null)
                    return false;
            }
            return true;
        }
        #endregion

        public string GetCurrentStatus()
        {
            string nl = Environment.NewLine;
            string status = "Test plans: " + mPlans.Count + nl;
            foreach (KeyValuePair<int, PermutationPredicateContainer> plan in mPlans)
            {
                TestInfo info;
                string name = mTests.TryGetValue(plan.Key, out info) ? info.Name : "";
                List<string> terms = new List<string>();
                foreach (PermutationTerm term in plan.Value.Terms)
                    terms.Add(term.Variable + "=" + term.Value);
                status += "  " + plan.Key + " " + name + ": " + string.Join(", ", terms.ToArray()) + nl;
            }
            if (mPermutationNumber > 0)
            {
                status += "Current permutation (" + mPermutationNumber + "): " + CurrentPermutation + nl;
            }
            return status;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TestStepLib.Objects;

namespace TestStepLib
{
    /// <summary>
    /// Marks the plug-in application's device-description panel; CustomTypes finds the plug-in
    /// assembly (and its namespace) by it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ATEApplicationAttribute : Attribute
    {
    }

    /// <summary>
    /// The tests a set-up allows, under a name shown with the test tree.
    /// </summary>
    public class TestFilter
    {
        private readonly int[] mAllowedTests;
        private readonly string mName;

        public TestFilter(int[] allowedTests, string name)
        {
            mAllowedTests = allowedTests ?? new int[0];
            mName = name;
        }

        public TestFilter(List<int> allowedTests, string name)
            : this(allowedTests == null ? null : allowedTests.ToArray(), name)
        {
        }

        public int[] AllowedTests
        {
            get { return mAllowedTests; }
        }

        public string Name
        {
            get { return mName; }
        }

        /// <summary>
        /// The text shown for the filter, e.g. "Drive,Gen Ii (12 Tests)".
        /// </summary>
        public string FilterStatusString
        {
            get { return mName + " (" + mAllowedTests.Length + " Tests)"; }
        }
    }

    /// <summary>
    /// A new test filter from the set-up panel; a handler sets Cancel to refuse it (the panel then
    /// keeps its previous choice).
    /// </summary>
    public class TestFilterChangedEventArgs : EventArgs
    {
        public readonly TestFilter Filter;
        /// <summary>
        /// Whether the user may be asked (e.g. before results of tests no longer allowed go).
        /// </summary>
        public readonly bool AskUser;
        /// <summary>
        /// Whether the allowed tests become the selected tests.
        /// </summary>
        public readonly bool SelectAllowedTests;
        public bool Cancel;

        public TestFilterChangedEventArgs(TestFilter filter, bool askUser, bool selectAllowedTests)
        {
            Filter = filter;
            AskUser = askUser;
            SelectAllowedTests = selectAllowedTests;
        }
    }

    public delegate void TestFilterChangedHandler(object sender, TestFilterChangedEventArgs e);

    /// <summary>
    /// Base of the panels a plug-in application adds (device description, custom preferences):
    /// SetObjects hands them the framework's objects.
    /// </summary>
    public class CustomAppControl : UserControl
    {
        public Evaluator mEvaluator;
        public UserConfigs mConfigs;
        public TestList mTestList;
        public ComplianceReporter mComplianceReporter;

        public virtual void SetObjects(Evaluator evaluator, UserConfigs configs, TestList testList, ComplianceReporter complianceReporter)
        {
            mEvaluator = evaluator;
            mConfigs = configs;
            mTestList = testList;
            mComplianceReporter = complianceReporter;
        }
    }

    /// <summary>
    /// The plug-in's device-description (set-up) panel: its persistable controls hold the set-up,
    /// it supplies report header groups, and it offers test filters (the set-up's allowed tests).
    /// </summary>
    public class CustomDeviceDescription : CustomAppControl
    {
        /// <summary>
        /// Raised when the panel offers a new test filter.
        /// </summary>
        public event TestFilterChangedHandler TestFilterChanged;

        /// <summary>
        /// Offers a filter to the host; returns true when a handler refused it.
        /// </summary>
        protected bool RaiseTestFilterChanged(TestFilter filter, bool askUser, bool selectAllowedTests)
        {
            if (TestFilterChanged == null)
                return false;
            TestFilterChangedEventArgs e = new TestFilterChangedEventArgs(filter, askUser, selectAllowedTests);
            TestFilterChanged(this, e);
            return e.Cancel;
        }

        /// <summary>
        /// The filter in force before the set-up is applied (null: all tests).
        /// </summary>
        public TestFilter StartupFilter
        {
            get { return mOnNeedStartupFilter(); }
        }

        protected virtual TestFilter mOnNeedStartupFilter()
        {
            return null;
        }

        /// <summary>
        /// The persistable controls on the panel (not those inside another persistable control).
        /// </summary>
        public IEnumerable<Control> GetPersistableControlList()
        {
            List<Control> list = new List<Control>();
            mAddPersistableControls(Controls, list);
            return list;
        }

        private static void mAddPersistableControls(Control.ControlCollection controls, List<Control> list)
        {
            foreach (Control c in controls)
            {
                if (c is IPersistableControl)
                    list.Add(c);
                else
                    mAddPersistableControls(c.Controls, list);
            }
        }

        /// <summary>
        /// Shows the persisted values again (after a project load or a permutation).
        /// </summary>
        public virtual void RefreshControlsFromSettings()
        {
            foreach (Control c in GetPersistableControlList())
                ((IPersistableControl)c).SyncWithPersistedValue(false);
        }

        public virtual ReportHeader.ReportHeaderGroup[] GetReportHeaderGroups()
        {
            return new ReportHeader.ReportHeaderGroup[0];
        }
    }
}

using System;
using System.Collections.Generic;
using TestStepLib.Steps;

namespace TestStepLib
{
    /// <summary>
    /// Holds the results of the tests (one ReportedTest per test, with its trials). A trial ends
    /// with the result of the test's last compliance step (the test descriptor).
    /// </summary>
    public partial class ComplianceReporter : IResultNotifySink
    {
        private readonly List<ReportedTest> mReportedTests = new List<ReportedTest>();

        public List<ReportedTest> ReportedTests
        {
            get { return mReportedTests; }
        }

        /// <summary>
        /// The result of the test with this ID, or null.
        /// </summary>
        public ReportedTest GetReportedTest(int testId)
        {
            return mReportedTests.Find(delegate(ReportedTest r) { return r.TestDescription.TestID == testId; });
        }

        /// <summary>
        /// Records the result of a step of a test in its current trial.
        /// </summary>
        public void AddItem(ComplianceStep cs, Test test, bool passed, bool appendTrialResults)
        {
            ReportedTest result = GetReportedTest(test.Header.ID);
            if (result == null)
            {
                result = new ReportedTest();
                result.CopyTestStaticInfoFrom(test);
                mReportedTests.Add(result);
            }
            result.TestDate = DateTime.Now;
            result.AddItem(cs, test, passed, appendTrialResults, this);
            if (cs == test.GetLastComplianceStep())
            {
                result.FinishCurrentTrial(this);
            }
        }
    }
}

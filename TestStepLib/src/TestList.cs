using TestStepLib.Steps;

namespace TestStepLib
{
    /// <summary>
    /// The tests of the application (tests.xml). Each test gets the evaluator, and the results of
    /// all tests come out of NewResult.
    /// </summary>
    public class TestList
    {
        private readonly Test[] mTests;
        private ComplianceReporter mComplianceReport;

        public event TestStep.ReportResultHandler NewResult;

        public TestList(string testsXmlFile, Evaluator evaluator)
        {
            mTests = XmlTestCache.Instance.GetTests(testsXmlFile);
            foreach (Test t in mTests)
            {
                t.Evaluator = evaluator;
                t.NewResult += mForwardNewResult;
                t.NeedExistingResult += mGetExistingResult;
            }
        }

        public Test[] Tests
        {
            get { return mTests; }
        }

        /// <summary>
        /// The test with this ID, or null.
        /// </summary>
        public Test GetTest(int id)
        {
            foreach (Test t in mTests)
            {
                if (t.Header.ID == id) return t;
            }
            return null;
        }

        public void SetTestName(int id, string name)
        {
            GetTest(id).Header.Name = name;
        }

        /// <summary>
        /// The reporter that holds the results, asked for the existing result of a test.
        /// </summary>
        public void SetComplianceReport(ComplianceReporter reporter)
        {
            mComplianceReport = reporter;
        }

        private void mForwardNewResult(object sender, TestStep.ReportResultArgs e)
        {
            if (NewResult != null)
                NewResult(sender, e);
        }

        private void mGetExistingResult(object sender, TestStep.GetExistingResultEventArgs e)
        {
            Test t = sender as Test;
            if (sender is TestStep) t = ((TestStep)sender).Test;
            if (mComplianceReport != null && t != null)
                e.Result = mComplianceReport.GetReportedTest(t.Header.ID);
        }
    }
}

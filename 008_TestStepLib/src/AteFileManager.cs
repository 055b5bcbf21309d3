using System.Collections.Generic;

namespace TestStepLib
{
    /// <summary>
    /// Keeps the files that the tests and their trials make, so that the files of a dropped trial
    /// can be deleted. A trial's files start with MakeTestTrialPrefix ("&lt;test id&gt;_&lt;trial&gt;_").
    /// </summary>
    public partial class AteFileManager
    {
        private static readonly AteFileManager sInstance = new AteFileManager();
        public static AteFileManager Instance { get { return sInstance; } }

        private readonly List<TestFilesAssociation> mTestFiles = new List<TestFilesAssociation>();

        public string MakeTestTrialPrefix(Test test)
        {
            return test.Header.ID + "_" + test.CurrentTrialNum + "_";
        }

        public void DeleteFilesForTestIDTrial(int testId, long trial)
        {
            foreach (TestFilesAssociation files in mTestFiles)
            {
                if (files.TestID == testId) files.DeleteFilesForTrial(trial);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace TestStepLib
{
    /// <summary>
    /// The project's files database: which files each test and trial made, kept in
    /// files.dat beside report.dat, so the files of a discarded trial can be deleted.
    /// </summary>
    public class AteFileManager
    {
        public const string FILES_DATABASE_NAME = "files.dat";

        private static AteFileManager sInstance = new AteFileManager();
        private Dictionary<int, TestFilesAssociation> mTests = new Dictionary<int, TestFilesAssociation>();

        public static AteFileManager Instance
        {
            get { return sInstance; }
        }

        /// <summary>
        /// File names made during a trial start with this prefix, e.g. "12_3_" for trial 3 of
        /// test 12.
        /// </summary>
        public string MakeTestTrialPrefix(Test test)
        {
            return test.Header.ID + "_" + test.CurrentTrialNum + "_";
        }

        /// <summary>Records a file made by the test (in its current trial when the name says so).</summary>
        public void AddFile(Test test, string pathFileName)
        {
            mGetTest(test.Header.ID).AddFile(test, pathFileName);
        }

        public void DeleteFilesForTestIDTrial(int testId, long trial)
        {
            TestFilesAssociation tfa;
            if (mTests.TryGetValue(testId, out tfa))
                tfa.DeleteFilesForTrial(trial);
        }

        /// <summary>Deletes the files of a trial and numbers the later trials of the test down by one.</summary>
        public void DeleteTrial(int testId, long trial)
        {
            TestFilesAssociation tfa;
            if (mTests.TryGetValue(testId, out tfa))
            {
                tfa.DeleteFilesForTrial(trial);
                tfa.NumberTrialsDownAfter(trial);
            }
        }

        public void DeleteFilesForTestID(int testId)
        {
            TestFilesAssociation tfa;
            if (mTests.TryGetValue(testId, out tfa))
            {
                tfa.DeleteAllFiles();
                mTests.Remove(testId);
            }
        }

        public void DeleteAllFiles()
        {
            foreach (TestFilesAssociation tfa in mTests.Values)
                tfa.DeleteAllFiles();
            mTests.Clear();
        }

        /// <summary>The largest number of trials with files of any test in the project's database.</summary>
        public int MaxNumTrialsInFile(string projectPath)
        {
            int max = 0;
            TestFilesAssociation[] tests = mRead(projectPath);
            if (tests == null)
                return 0;
            foreach (TestFilesAssociation tfa in tests)
            {
                if (tfa.TrialFilesAssociations != null)
                    max = Math.Max(max, tfa.TrialFilesAssociations.Length);
            }
            return max;
        }

        /// <summary>Reads the database of a project; false when it exists and can't be read.</summary>
        public bool Load(string projectDir)
        {
            mTests.Clear();
            try
            {
                TestFilesAssociation[] tests = mRead(projectDir);
                if (tests != null)
                {
                    foreach (TestFilesAssociation tfa in tests)
                    {
                        if (tfa.FileNames == null)
                            tfa.FileNames = new string[0];
                        if (tfa.TrialFilesAssociations == null)
                            tfa.TrialFilesAssociations = new TrialFilesAssociation[0];
                        foreach (TrialFilesAssociation trial in tfa.TrialFilesAssociations)
                        {
                            if (trial.FileNames == null)
                                trial.FileNames = new string[0];
                        }
                        tfa.RestoreAfterDeserialization();
                        mTests[tfa.TestID] = tfa;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void Save(string projectDir)
        {
            List<TestFilesAssociation> tests = new List<TestFilesAssociation>();
            foreach (TestFilesAssociation tfa in mTests.Values)
            {
                tfa.PrepareForSerialization();
                tests.Add(tfa);
            }
            XmlSerializer xs = new XmlSerializer(typeof(TestFilesAssociation[]));
            using (StreamWriter sw = new StreamWriter(Path.Combine(projectDir, FILES_DATABASE_NAME)))
            {
                xs.Serialize(sw, tests.ToArray());
            }
        }

        private static TestFilesAssociation[] mRead(string projectDir)
        {
            string file = Path.Combine(projectDir, FILES_DATABASE_NAME);
            if (!File.Exists(file))
                return null;
            XmlSerializer xs = new XmlSerializer(typeof(TestFilesAssociation[]));
            using (StreamReader sr = new StreamReader(file))
            {
                return (TestFilesAssociation[])xs.Deserialize(sr);
            }
        }

        private TestFilesAssociation mGetTest(int testId)
        {
            TestFilesAssociation tfa;
            if (!mTests.TryGetValue(testId, out tfa))
            {
                tfa = new TestFilesAssociation(testId);
                mTests[testId] = tfa;
            }
            return tfa;
        }
    }
}

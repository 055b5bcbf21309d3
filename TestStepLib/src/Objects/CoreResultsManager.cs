using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace TestStepLib.Objects
{
    /// <summary>A test id with a zero-based trial number.</summary>
    public class TestIdTrialNumPair
    {
        public int TestId;
        public long TrialNumZeroBased;

        public TestIdTrialNumPair()
        {
        }

        public TestIdTrialNumPair(int testId, long trialNumZeroBased)
        {
            TestId = testId;
            TrialNumZeroBased = trialNumZeroBased;
        }
    }

    /// <summary>
    /// The raw result of one trial of one test: the common values (as named by
    /// ComplianceReporter.GetReportedItemNames) and the values of the test's other reported items.
    /// </summary>
    public class CoreResultInfo
    {
        public int TestId;
        public long TrialNumZeroBased;
        public List<string> CommonValues = new List<string>();
        public List<string> ExtraValues = new List<string>();

        [XmlIgnore]
        public string TestName
        {
            get { return CommonValues.Count > 0 ? CommonValues[0] : null; }
            set
            {
                if (CommonValues.Count > 0)
                    CommonValues[0] = value;
                else
                    CommonValues.Add(value);
            }
        }

        public static int GetIndexOfGroupContaining(List<CoreResultInfo> infos, int testId, long trialNumZeroBased)
        {
            return infos.FindIndex(i => i.TestId == testId && i.TrialNumZeroBased == trialNumZeroBased);
        }

        public static int GetMaxNumExtraFields(List<CoreResultInfo> infos)
        {
            return infos.Count == 0 ? 0 : infos.Max(i => i.ExtraValues.Count);
        }
    }

    /// <summary>
    /// Keeps the raw result of every trial of every test (also of trials whose details are not
    /// stored), in coreresults.dat in the persistence directory.
    /// </summary>
    public class CoreResultsManager
    {
        public const string FILE_NAME = "coreresults.dat";
        private List<CoreResultInfo> mResults = new List<CoreResultInfo>();
        private string mPersistenceDirectory;

        /// <summary>Setting the directory loads the results kept there.</summary>
        public string PersistenceDirectory
        {
            get { return mPersistenceDirectory; }
            set
            {
                mPersistenceDirectory = value;
                mResults = new List<CoreResultInfo>();
                string file = mFile;
                if (file != null && File.Exists(file))
                {
                    using (StreamReader sr = new StreamReader(file))
                    {
                        mResults = (List<CoreResultInfo>)new XmlSerializer(typeof(List<CoreResultInfo>)).Deserialize(sr);
                    }
                }
            }
        }

        public List<CoreResultInfo> GetResultsForTestIdCopy(int testId)
        {
            return mResults.Where(r => r.TestId == testId).Select(mCopy).ToList();
        }

        public bool DoesResultExist(int testId, long trialNumZeroBased)
        {
            return CoreResultInfo.GetIndexOfGroupContaining(mResults, testId, trialNumZeroBased) >= 0;
        }

        /// <summary>The results of every test made in the same trial, the given one included.</summary>
        public List<CoreResultInfo> GetCoincidentRawTrialInfo(int testId, long trialNumZeroBased)
        {
            return mResults.Where(r => r.TrialNumZeroBased == trialNumZeroBased).Select(mCopy).ToList();
        }

        internal void AddResult(CoreResultInfo info)
        {
            mResults.RemoveAll(r => r.TestId == info.TestId && r.TrialNumZeroBased == info.TrialNumZeroBased);
            mResults.Add(info);
            mSave();
        }

        /// <summary>Deletes a trial and numbers the later trials of the test down by one.</summary>
        internal void DeleteTrial(int testId, long trialNumZeroBased)
        {
            mResults.RemoveAll(r => r.TestId == testId && r.TrialNumZeroBased == trialNumZeroBased);
            foreach (CoreResultInfo r in mResults)
            {
                if (r.TestId == testId && r.TrialNumZeroBased > trialNumZeroBased)
                {
                    r.TrialNumZeroBased--;
                    if (r.CommonValues.Count > 1)
                        r.CommonValues[1] = (r.TrialNumZeroBased + 1).ToString();
                }
            }
            mSave();
        }

        internal void DeleteTest(int testId)
        {
            mResults.RemoveAll(r => r.TestId == testId);
            mSave();
        }

        /// <summary>Forgets every result; with save, coreresults.dat is emptied too.</summary>
        internal void Clear(bool save)
        {
            mResults.Clear();
            if (save)
                mSave();
        }

        private string mFile
        {
            get { return string.IsNullOrEmpty(mPersistenceDirectory) ? null : Path.Combine(mPersistenceDirectory, FILE_NAME); }
        }

        private void mSave()
        {
            string file = mFile;
            if (file == null || !Directory.Exists(mPersistenceDirectory))
                return;
            using (StreamWriter sw = new StreamWriter(file))
            {
                new XmlSerializer(typeof(List<CoreResultInfo>)).Serialize(sw, mResults);
            }
        }

        private static CoreResultInfo mCopy(CoreResultInfo r)
        {
            CoreResultInfo c = new CoreResultInfo();
            c.TestId = r.TestId;
            c.TrialNumZeroBased = r.TrialNumZeroBased;
            c.CommonValues = new List<string>(r.CommonValues);
            c.ExtraValues = new List<string>(r.ExtraValues);
            return c;
        }
    }
}

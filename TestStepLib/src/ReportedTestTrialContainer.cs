/*
 * Collects statistics over every trial of one test and keeps a bounded list of the worst trials,
 * sorted by ascending margin so that index 0 is the worst. AccumulateTrial adds each trial's
 * summary value, margin and per-reference item values to ResultStat objects and counts failures.
 * It then decides whether to store the trial, and deletes generated files through AteFileManager
 * for trials beyond the file limit. The summary properties read the first stored trial, so they
 * need at least one stored trial. For XML, reference stats are copied into _XmlResultStats by
 * PreSerialize, and PostDeserialize rebuilds the hashtable, re-sorts and trims the list.
 * DeleteTrial removes one trial, corrects the statistics and renumbers the later trials.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using AgtAppUtilClass;

namespace TestStepLib
{
    public class ReportedTestTrialContainer
    {
        /// <summary>
        /// After the margin sort, index 0 holds the lowest margin, that is, the worst trial.
        /// </summary>
        private const int WORST_TRIAL_INDEX = 0;

        public enum ResultSortingScheme
        {
            CHRONOLOGICAL,
            EXTREME_FIRST
        }

        /// <summary>
        /// Kept sorted by ascending SummaryDoubleMargin, with ties ordered by TrialNum; serialized
        /// under TrialResults.
        /// </summary>
        [System.Xml.Serialization.XmlArray("TrialResults")]
        [System.Xml.Serialization.XmlArrayItem("Reference", typeof(ReportedTestTrial))]
        public List<ReportedTestTrial> mWorstTrialResults = new List<ReportedTestTrial>();

        private int mTestID;

        public int TestID
        {
            get { return mTestID; }
            set { mTestID = value; }
        }
        private long mFailedTrialCount;  //Number of trials that failed.

        public class SummaryInfo
        {
            public bool Passed;
            public double Margin;
        }


        private SummaryInfo mOverallTrialSummaryInfo = new SummaryInfo();
        public SummaryInfo OverallTrialSummaryInfo
        {
            get { return mOverallTrialSummaryInfo; }
        }

        public long WorstTrialNum
        {
            get
            {
                // Returns -1 when no trial has been accumulated. The check uses the statistics
                // count, not the stored list.
                if (mActualValueStats.Count <= 0)
                {
                    return -1;
                }
                else
                {
                    return GetExtremeStoredTrialResult().TrialNum;
                }
            }
        }
        public string SummaryActualDescriptor
        {
            get
            {
                // With 5 trials the suffix is " (Worst of 5 Trials)"; a single trial gets no
                // suffix.
                string extra = (NumTrials > 1) ? String.Format(" (Worst of {0} Trials)", NumTrials) : "";
                return GetExtremeStoredTrialResult().SummaryActualDescriptor + extra;
            }
        }

        /// <summary>
        /// Counts every accumulated trial, including trials that were not stored, so NumTrials can
        /// be larger than NumStoredTrials.
        /// </summary>
        public ResultStat mActualValueStats = new ResultStat();

        public ResultStat MarginStats
        {
            get { return mMarginStats; }
        }

        public ResultStat ActualValueStats
        {
            get { return mActualValueStats; }
        }

        public ResultStat mMarginStats = new ResultStat("Margin", "Margin", "%");
        /// <summary>
        /// Maps the item's DescriptorTag, or its ActualDescriptor when the tag is empty, to that
        /// reference's ResultStat.
        /// </summary>
        private Hashtable mReferenceStats = new Hashtable();

        public long NumTrials
        {
            get { return mActualValueStats.Count; }
        }

        public bool WorstTrialPassed
        {
            get
            {
                return GetExtremeStoredTrialResult().SummaryPassed;
            }
        }

        public string SummaryActualValue
        {
            get
            {
                return GetExtremeStoredTrialResult().SummaryActualValue;
            }
        }
        public bool SummaryPassed
        {
            get
            {
                return GetExtremeStoredTrialResult().SummaryPassed;
            }
        }


        public long NumFailedTrials
        {
            get { return mFailedTrialCount; }
            set
            {
                // Assignment goes through Utils.AssertSerializingReport first; normal counting
                // changes mFailedTrialCount directly in AccumulateTrial, mAddTrialStats and
                // DeleteTrial.
                Utils.AssertSerializingReport();
                mFailedTrialCount = value;
            }
        }



        #region Container class functions
        public ReportedTestTrialContainer()
        {
            // Clear all existing trial result stats
            mClearStats();
        }


        /// <summary>
        /// Orders reference stats by OrderNum, the order in which their tags were first seen; a
        /// null operand throws.
        /// </summary>
        public class RefStatComparer : IComparer<ResultStat>
        {
            #region IComparer<ResultStat> Members

            public int Compare(ResultStat rs1, ResultStat rs2)
            {
                if (rs1 == null || rs2 == null)
                {
                    throw new Exception("Invalid comparision for ResultStat");
                }
                if (rs1.OrderNum > rs2.OrderNum)
                {
                    return 1;
                }
                if (rs1.OrderNum < rs2.OrderNum)
                {
                    return -1;
                }

                return 0;
            }

            #endregion
        }

        private static RefStatComparer mRefStatComparer = new RefStatComparer();

        /// <summary>
        /// Resets all statistics and the failure count but leaves the stored trial list unchanged.
        /// </summary>
        private void mClearStats()
        {
            // Clear out the hashtable of reference stats
            mReferenceStats.Clear();

            // Also clear out the mActualValue and mMargin stats
            mActualValueStats.ClearStat();
            mMarginStats.ClearStat();
            mFailedTrialCount = 0;
        }

        [System.Xml.Serialization.XmlArray("ReferenceStats")]
        [System.Xml.Serialization.XmlArrayItem("ReferenceStat", typeof(ResultStat))]
        public List<ResultStat> _XmlResultStats;

        public List<ResultStat> ResultsStatList
        {
            get
            {
                // Builds a new list on each read and sorts it by OrderNum, because Hashtable
                // enumeration order is not defined.
                List<ResultStat> resultStatList = new List<ResultStat>();

                foreach (ResultStat refStat in mReferenceStats.Values)
                {
                    resultStatList.Add(refStat);
                }
                resultStatList.Sort(mRefStatComparer);
                return resultStatList;

            }
        }

        public long NumStoredTrials
        {
            get { return mWorstTrialResults.Count; }
        }

        public void PreSerialize()
        {
            // Must run before XML serialization so that the hashtable contents reach the
            // serialized ReferenceStats array.
            _XmlResultStats = ResultsStatList;
        }

        public void PostDeserialize()
        {
            // Make sure we re-initialize the hash table and key values since they weren't deserialized
            List<ResultStat> resultStats = _XmlResultStats;
            if (resultStats != null)
            {
                foreach (ResultStat stat in resultStats)
                {
                    // Hashtable.Add throws if two deserialized stats have the same Tag.
                    mReferenceStats.Add(stat.Tag, stat);
                }
            }

            foreach (ReportedTestTrial trial in mWorstTrialResults)
            {
                trial.IsComplete = true;
            }

            // Restores margin order, which the file limits and the trimming below depend on.
            mWorstTrialResults.Sort(new ReportedTestTrialMarginComparer());

            // When settings are read-only, no files are deleted and the list is not trimmed.
            if (!Settings.GetInstance().ReadOnly)
            {
                for (int i = 0; i < mWorstTrialResults.Count; i++)
                {
                    // With MaxTrialsToStoreFiles 3 and five stored trials, the trials at indexes 3
                    // and 4 lose their files.
                    if (i >= ComplianceReporter.MaxTrialsToStoreFiles)
                    {
                        ReportedTestTrial trial = mWorstTrialResults[i];
                        DeleteGeneratedFiles(trial);
                    }
                }

                // Keeps the first NumExtremeTrialsToStore entries, which are the lowest margins.
                TrimTestTrialList(ref mWorstTrialResults, ComplianceReporter.NumExtremeTrialsToStore);
            }
        }

        private void mAccumulateResultStat(ReportedTestTrialItem r)
        {
            if (!r.IsSummaryReference)
            {
                return;
            }
            if (!r.AccumulateStatistics)
            {
                return;
            }

            string refTag = r.ActualDescriptor;

            if ((r.DescriptorTag != null) && r.DescriptorTag != "")
                refTag = r.DescriptorTag;

            ResultStat refS = (ResultStat)mReferenceStats[refTag];
            if (refS == null)
            {
                //Create a new stat to associate with
                refS = new ResultStat(refTag, r.ActualDescriptor, r.Units);
                refS.ClearStat();
                // The count before Add, so reference stats are numbered 0, 1, 2 in first-seen
                // order.
                refS.OrderNum = mReferenceStats.Count;
                mReferenceStats.Add(refTag, refS);
            }

            refS.AddStat(r.DoubleActualValue);
        }

        public void AccumulateTrial(ReportedTestTrial testTrial)
        {
            // Each trial overwrites the units, so the last accumulated trial decides them.
            mActualValueStats.SetUnits(testTrial.SummaryActualValueUnits);
            // Gather up the summary value
            mActualValueStats.AddStat(testTrial.SummaryDoubleActualValue);

            // Gather the margin value
            mMarginStats.AddStat(testTrial.SummaryDoubleMargin);

            foreach (ReportedTestTrialItem r in testTrial.ReportedTestTrialItems)
            {
                mAccumulateResultStat(r);
            }

            bool trialWorseThanBestTrial;
            // Until NumExtremeTrialsToStore trials are held, every trial is kept. After that, a
            // trial is kept only if its margin is below the highest stored margin.
            if (mWorstTrialResults.Count < ComplianceReporter.NumExtremeTrialsToStore)
            {
                trialWorseThanBestTrial = true;    
            }
            else
            {
                // Compares against the last entry, which has the highest stored margin. For
                // example, with stored margins 1, 4 and 9 and a full store, a new margin of 5 is
                // kept and 10 is dropped.
                trialWorseThanBestTrial = testTrial.SummaryDoubleMargin < GetBestStoredTrialResult().SummaryDoubleMargin;
            }

            // Failures are counted whether or not the trial is stored.
            if (!testTrial.SummaryPassed)
            {
                mFailedTrialCount++;
            }

            if (trialWorseThanBestTrial) // Keep the worst trial to date.
            {

                mWorstTrialResults.Add(testTrial);

                // The new trial is still at the end of the list here. If its margin is below the
                // entry at the file limit, that entry will move past the limit after sorting and
                // loses its files; otherwise the new trial itself loses them.
                if (mWorstTrialResults.Count > ComplianceReporter.MaxTrialsToStoreFiles)
                {
                    ReportedTestTrial furthestTrial = mWorstTrialResults[ComplianceReporter.MaxTrialsToStoreFiles - 1];
                    if (testTrial.SummaryDoubleMargin < furthestTrial.SummaryDoubleMargin)
                    {
                        DeleteGeneratedFiles(furthestTrial);
                    }
                    else
                    {
                        DeleteGeneratedFiles(testTrial);
                    }
                }

                mWorstTrialResults.Sort( new ReportedTestTrialMarginComparer());
                if (mWorstTrialResults.Count > ComplianceReporter.NumExtremeTrialsToStore)
                {
                    // Only one trial is added per call, so removing one keeps the count within
                    // NumExtremeTrialsToStore.
                    MRemoveLeastWorstStoredTrial();
                }

            }
            else
            {
                //Remove the generated files - we don't need the files associated with this trial.
                //Otherwise, disk space is at a premium - files can be multiple MBs in size.
                DeleteGeneratedFiles(testTrial);
            }

            // Publishes "1.0" when the trial was stored and "0.0" otherwise; this is always "1.0"
            // while the store is not yet full.
            Evaluator.Instance.SetVar("Test_NewWorstTrial", trialWorseThanBestTrial ? "1.0" : "0.0");
        }

        /// <summary>
        /// Removes a trial from the statistics and the store and numbers the later trials down by
        /// one. When every trial is stored the statistics are rebuilt from them; otherwise the
        /// stored trial's values are taken out (min and max stay), or only the counts when its
        /// details were not kept.
        /// </summary>
        internal void DeleteTrial(long trialNum)
        {
            // Must be computed before the removal below, which lowers NumStoredTrials.
            bool allStored = NumStoredTrials == NumTrials;
            ReportedTestTrial trial = mWorstTrialResults.Find(t => t.TrialNum == trialNum);
            if (trial != null)
            {
                trial.DeleteGeneratedFileReferences();
                mWorstTrialResults.Remove(trial);
            }
            // Runs even when the trial was not stored, because its files may still exist.
            AteFileManager.Instance.DeleteTrial(TestID, trialNum);

            if (allStored)
            {
                // Every trial is still stored, so rebuilding from the remaining trials gives exact
                // statistics.
                mClearStats();
                foreach (ReportedTestTrial t in mWorstTrialResults)
                    mAddTrialStats(t);
            }
            else if (trial != null)
            {
                mRemoveStat(mActualValueStats, trial.SummaryDoubleActualValue);
                mRemoveStat(mMarginStats, trial.SummaryDoubleMargin);
                foreach (ReportedTestTrialItem r in trial.ReportedTestTrialItems)
                {
                    // Uses the same tag choice and filters as mAccumulateResultStat, so the value
                    // is removed from the stat it was added to.
                    ResultStat refS = r.IsSummaryReference && r.AccumulateStatistics ? (ResultStat)mReferenceStats[string.IsNullOrEmpty(r.DescriptorTag) ? r.ActualDescriptor : r.DescriptorTag] : null;
                    if (refS != null)
                        mRemoveStat(refS, r.DoubleActualValue);
                }
                if (!trial.SummaryPassed)
                    mFailedTrialCount--;
            }
            else
            {
                // The trial's values are unknown, so only the counts drop. Sums and the failure
                // count still include it.
                mActualValueStats.mCount--;
                mMarginStats.mCount--;
            }

            // Deleting trial 3 renumbers trials 4 and 5 to 3 and 4.
            foreach (ReportedTestTrial t in mWorstTrialResults)
            {
                if (t.TrialNum > trialNum)
                    t.TrialNum--;
            }
        }

        /// <summary>
        /// Repeats the statistics part of AccumulateTrial without storing the trial, deleting files
        /// or setting the Evaluator variable.
        /// </summary>
        private void mAddTrialStats(ReportedTestTrial testTrial)
        {
            mActualValueStats.SetUnits(testTrial.SummaryActualValueUnits);
            mActualValueStats.AddStat(testTrial.SummaryDoubleActualValue);
            mMarginStats.AddStat(testTrial.SummaryDoubleMargin);
            foreach (ReportedTestTrialItem r in testTrial.ReportedTestTrialItems)
                mAccumulateResultStat(r);
            if (!testTrial.SummaryPassed)
                mFailedTrialCount++;
        }

        /// <summary>
        /// Reverses AddStat for the count, sum and sum of squares by editing the ResultStat fields
        /// directly.
        /// </summary>
        private static void mRemoveStat(ResultStat stat, double value)
        {
            stat.mCount--;
            stat.mSum -= value;
            stat.mSumSq -= value * value;
        }

        /// <summary>
        /// Drops the trial's file references, then deletes its data files by test ID and trial
        /// number.
        /// </summary>
        private void DeleteGeneratedFiles(ReportedTestTrial reportedTestTrial)
        {
            reportedTestTrial.DeleteGeneratedFileReferences();
            // Find and remove the data files associated with this trial.
            AteFileManager.Instance.DeleteFilesForTestIDTrial(TestID, reportedTestTrial.TrialNum);
        }

        private void MRemoveLeastWorstStoredTrial()
        {
            // The last entry has the highest margin, so it is the least bad of the stored trials.
            int indexLastItem = mWorstTrialResults.Count - 1;
            ReportedTestTrial reportedTestTrial = mWorstTrialResults[indexLastItem];
            DeleteGeneratedFiles(reportedTestTrial);


            mWorstTrialResults.RemoveAt(indexLastItem);
        }

        public ReportedTestTrial GetBestStoredTrialResult()
        {
            // The highest-margin stored trial; throws ArgumentOutOfRangeException when nothing is
            // stored.
            return mWorstTrialResults[mWorstTrialResults.Count - 1];
        }

        public ReportedTestTrial GetExtremeStoredTrialResult()
        {
            // The lowest-margin stored trial; throws ArgumentOutOfRangeException when nothing is
            // stored, as do the summary properties that use it.
            return mWorstTrialResults[0];
        }

        public List<ReportedTestTrial> GetExtremeStoredTrialResults(int numTrials)
        {
            List<ReportedTestTrial> tempList = new List<ReportedTestTrial>();
            // Returns at most numTrials trials, fewer if fewer are stored, and none for zero or a
            // negative value.
            for (int i = 0; i < numTrials && i < mWorstTrialResults.Count; i++)
            {
                tempList.Add(mWorstTrialResults[i]);
            }

            return tempList;
        }
        #endregion
        /// <summary>
        /// Orders by ascending margin, then by ascending TrialNum for equal margins.
        /// </summary>
        private class ReportedTestTrialMarginComparer : IComparer<ReportedTestTrial>
        {
            public int Compare(ReportedTestTrial reportedTestTrial1, ReportedTestTrial reportedTestTrial2)
            {
                if (reportedTestTrial1 == null || reportedTestTrial2 == null)
                {
                    throw new Exception("Invalid comparision for ReportedTestTrial");
                }
                if (reportedTestTrial1 == reportedTestTrial2)
                {
                    return 0;
                }
                if (reportedTestTrial1.SummaryDoubleMargin > reportedTestTrial2.SummaryDoubleMargin)
                {
                    return 1;
                }
                if (reportedTestTrial1.SummaryDoubleMargin < reportedTestTrial2.SummaryDoubleMargin)
                {
                    return -1;
                }
                if (reportedTestTrial1.TrialNum > reportedTestTrial2.TrialNum)
                {
                    return 1;
                }

                return -1;
            }
        }

        private class ReportedTestTrialChronologicalComparer : IComparer<ReportedTestTrial>
        {
            public int Compare(ReportedTestTrial reportedTestTrial1, ReportedTestTrial reportedTestTrial2)
            {
                if (reportedTestTrial1 == null || reportedTestTrial2 == null)
                {
                    throw new Exception("Invalid comparision for ReportedTestTrial");
                }
                if (reportedTestTrial1.TrialNum > reportedTestTrial2.TrialNum)
                {
                    return 1;
                }
                if (reportedTestTrial1.TrialNum < reportedTestTrial2.TrialNum)
                {
                    return -1;
                }

                return 0;
            }
        }

        /// <summary>
        /// Sorts a copy, so the margin order of the stored list is never disturbed. A scheme other
        /// than the two listed gives an empty result.
        /// </summary>
        public IEnumerable<ReportedTestTrial> GetStoredTrialResults(int maxTrials)
        {
            IComparer<ReportedTestTrial> comparer;
            switch (ComplianceReporter.TrialOrderingScheme)
            {
                case ResultSortingScheme.CHRONOLOGICAL:
                    comparer =new  ReportedTestTrialChronologicalComparer();
                    break;
                case ResultSortingScheme.EXTREME_FIRST:
                    comparer = new ReportedTestTrialMarginComparer();
                    break;
                default:
                    return new List<ReportedTestTrial>();
            }

            List<ReportedTestTrial> tempList = new List<ReportedTestTrial>(mWorstTrialResults);
            tempList.Sort(comparer);
            TrimTestTrialList(ref tempList, maxTrials);

            return tempList;
        }

        /// <summary>
        /// Any negative maxTrials means no limit. For example, 7 trials with maxTrials 5 removes 2
        /// entries starting at index 5.
        /// </summary>
        private void TrimTestTrialList(ref List<ReportedTestTrial> list, int maxTrials)
        {
            if (maxTrials > -1)
            {
                int numToDelete = list.Count - maxTrials;
                int numLeft = list.Count - numToDelete;
                if (numToDelete > 0)
                {
                    list.RemoveRange(numLeft, numToDelete);
                }
            }
        }

        /// <summary>
        /// Applies the same file rule as AccumulateTrial: true while fewer than
        /// MaxTrialsToStoreFiles trials are stored, or when the margin is below the entry at that
        /// limit.
        /// </summary>
        public bool WillFilesBeSavedForThisTrial(double margin)
        {
            if (mWorstTrialResults.Count < ComplianceReporter.MaxTrialsToStoreFiles)
            {
                return true;
            }
            ReportedTestTrial furthestTrial = mWorstTrialResults[ComplianceReporter.MaxTrialsToStoreFiles - 1];
            return (margin < furthestTrial.SummaryDoubleMargin);

        }
        public int GetItemId(string actualDescriptor)
        {
            // Item IDs come from the worst stored trial; this throws when nothing is stored.
            return mWorstTrialResults[WORST_TRIAL_INDEX].GetItemId(actualDescriptor);
        }

        public string GetActualDescriptor(int itemId)
        {
            return mWorstTrialResults[WORST_TRIAL_INDEX].GetActualDescriptor(itemId);
        }
    }
}

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.Serialization;
using System.Linq;
using AgtAppUtilClass;
using TestStepLib.Steps;

namespace TestStepLib
{
    /// <summary>
    /// Contains Test results.  These can be serialized to show compliance (pass/fail) results.
    /// </summary>
    /// <label>ReportedTest;ReportedTests</label>
    [Serializable]
    public class ReportedTest
    {
        [NonSerialized] // to HTML this is part of CTestStepReport's output.
        private Test mTest;

        [NonSerialized] // until there is a need to serialize the whole ReportedTest structure, we don't want to pull in Test.
        private ReportedTestTrial mCurrentTestTrial = new ReportedTestTrial();

        /// <summary>
        /// Identifies one test for the report; the test-backed strings come from the live Test and
        /// are null when none has been set, which is the case after reload because mTest is not
        /// serialized.
        /// </summary>
        public class CTestSummaryInfo
        {
            [NonSerialized] // to HTML this is part of CTestStepReport's output.
            private Test mTest;

            /// <ignore />
            /// <summary>Get the test's ShortTestDescriptor as a string.</summary>
            /// <label>ShortTestDescriptor</label>
            public string ShortTestDescriptor
            {
                get
                {
                    if (mShortTestDescriptor == null)
                    {
                        return null;
                    }

                    return mShortTestDescriptor;
                }
                set
                {
                    // The setter only asserts and discards the value, so after deserialization the
                    // short descriptor stays null until SetDescriptors runs again.
                    Utils.AssertSerializingReport();
                }
            }

            // this is an abstract step's description.  It is not known here until after the fact, so set it after reload, in the ReportedTest.
            private string mShortTestDescriptor;

            /// <ignore />
            /// <label>TestDescription</label>
            public string TestDescription
            {
                get
                {
                    if (mTest == null)
                    {
                        return null;
                    }

                    return mTest.Header.Description;
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }

            /// <ignore />
            /// <label>TestReference</label>
            public string TestReference
            {
                get
                {
                    if (mTest == null)
                    {
                        return null;
                    }

                    return mTest.Header.Reference;
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }

            /// <ignore />
            /// <label>TestDescriptor</label>
            public string TestDescriptor
            {
                get
                {
                    if (mTestDescriptor == null)
                    {
                        return null;
                    }

                    return mTestDescriptor;
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }

            // this is an abstract step's description.  It is not known here until after the fact, so set it after reload, in the ReportedTest.
            private string mTestDescriptor;

            /// <ignore />
            /// <label>Name</label>
            public string TestName
            {
                get
                {
                    if (mTest == null)
                    {
                        return null;
                    }

                    return mTest.Header.Name;
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }

            /// <summary>
            /// This is a numeric identifier for a test.  It is persisted.
            /// </summary>
            /// <label>TestID</label>
            public int TestID // This is a numeric identifier for a test.
            {
                // Once SetTest has run, the live test's header ID wins over the persisted value;
                // before that (for example after reload) the persisted ID is returned.
                get
                {
                    if (mTestSet)
                    {
                        return mTest.Header.ID;
                    }
                    return mPersistedTestID;
                }
                set 
                {
                    Utils.AssertSerializingReport();
                    // This is the only setter here that keeps its value, so TestID is the one
                    // summary field that survives a round trip without a live Test.
                    mPersistedTestID = value;
                }
            }

            /// <ignore />
            /// <label>ExtraData</label>
            public List<Test.ExtraTestDataItem> ExtraData
            {
                get
                {
                    if (mTest == null)
                    {
                        return null;
                    }

                    return mTest.Header.ExtraData;
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }

            /// <summary>
            /// Marks the live test as the source of TestID from now on; passing null still sets the
            /// flag, and TestID would then fail on mTest.Header.
            /// </summary>
            public void SetTest(Test test)
            {
                mTest = test;
                mTestSet = true;
            }

            /// <summary>
            /// Both descriptors are set together; they are the expanded text produced in
            /// CopyTestSummaryInfoFrom.
            /// </summary>
            public void SetDescriptors(String testDescriptor, String shortTestDescriptor)
            {
                mTestDescriptor = testDescriptor;
                mShortTestDescriptor = shortTestDescriptor;
                mDescriptorsSet = true;
            }

            [OnSerializing]
            internal void OnSerializingMethod(StreamingContext context)
            {
            }

            private bool mDescriptorsSet;

            private bool mTestSet;

            // This is a numeric identifier for a test.  It is persisted.
            private int mPersistedTestID;
        } // CTestSummaryInfo

        /// <summary>
        /// Read-only view over a ReportedTestTrialContainer; every getter reads the container live,
        /// and every setter only asserts, so values are recomputed rather than stored.
        /// </summary>
        public class CTrialSummary
        {
            /// <summary>
            /// Parameterless constructor kept private so a summary is never built without a
            /// container behind it.
            /// </summary>
            private CTrialSummary()
            {
            }

            public CTrialSummary(ReportedTestTrialContainer reportedTestTrials)
            {
                mReportedTestTrials = reportedTestTrials;
            }

            /// <label>WorstTrial</label>
            public ReportedTestTrial GetWorstTrialResult()
            {
                return mReportedTestTrials.GetExtremeStoredTrialResult();
            }

            /// <summary>
            /// Not serialized, so after reload this is null until ReportedTest rebuilds the summary
            /// through its ReportedTestTrials setter or constructor.
            /// </summary>
            [NonSerialized] // The ReportedTestTrialContainer object that has the real source of the data.
            private ReportedTestTrialContainer mReportedTestTrials;

            /// <summary>
            /// This value is overridden in the report.  The report makes a deeper copy for updating the report, that is
            /// based on the worst trial.
            /// </summary>
            /// <label>SummaryActualDescriptor</label>
            public string SummaryActualDescriptor
            {
                get
                {
                    return mReportedTestTrials.SummaryActualDescriptor;
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }

            /// <ignore />
            /// <label>Margin</label>
            public string Margin
            {
                get
                {
                    // Uses the smallest margin across trials, formatted for display; DoubleMargin
                    // returns the same value unformatted.
                    return Utils.FormatMargin(mReportedTestTrials.MarginStats.Min);
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }

            /// <summary>
            /// This value is overridden in the report.  The report makes a deeper copy for updating the report, that is
            /// based on the worst trial.
            /// </summary>
            /// <label>SummaryActualValue</label>
            public string SummaryActualValue
            {
                get
                {
                    return mReportedTestTrials.SummaryActualValue;
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }


            /// <label>NumFailedTrials</label>
            public long NumFailedTrials
            {
                get
                {
                    return mReportedTestTrials.NumFailedTrials;
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }

            /// <label>Pass</label>
            public bool Pass
            {
                get
                {
                    return mReportedTestTrials.WorstTrialPassed;
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }

            /// <ignore />
            /// <label>DoubleMargin</label>
            public double DoubleMargin
            {
                get
                {
                    return mReportedTestTrials.MarginStats.Min;
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }

            /// <label>NumTrials</label>
            public long NumTrials
            {
                get
                {
                    return mReportedTestTrials.NumTrials;
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }

            /// <label>NumPassedTrials</label>
            public long NumPassedTrials
            {
                get
                {
                    // Derived, not stored: for example 10 trials with 3 failed gives 7 passed.
                    return NumTrials - NumFailedTrials;
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }

            /// <label>WorstTrialNum</label>
            public long WorstTrialNumOneBased
            {
                get
                {
                    // Depends on a worst stored trial existing; with no stored trials this relies
                    // on what GetExtremeStoredTrialResult returns.
                    return mReportedTestTrials.GetExtremeStoredTrialResult().TrialNumOneBased;
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }

            /// <label>NumStoredTrials</label>
            public long NumStoredTrials
            {
                get
                {
                    return mReportedTestTrials.NumStoredTrials;
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }

            /// <label>SummaryPassed</label>
            public bool SummaryPassed
            {
                get
                {
                    return mReportedTestTrials.SummaryPassed;;
                }
                set
                {
                    Utils.AssertSerializingReport();
                }
            }
        } // CTrialSummary class

        public ReportedTest()
        {
            // The summary must wrap the same container instance that the trials accumulate into;
            // replacing the container without rebuilding the summary would leave it reading stale
            // data.
            mTrialSummary = new CTrialSummary(mReportedTestTrials);
        }

        /// <summary>
        /// Description of the test performed.  (The tests themeselves are a list - this is not
        /// a listing of the trials.)
        /// </summary>
        /// <label>TestDescription</label>
        public CTestSummaryInfo TestDescription 
        {
            get 
            {
                return this.mTestDescription;
            }
            set
            {
                Utils.AssertSerializingReport();
                this.mTestDescription = value;
                // Keeps the container's TestID in step with the description, because the container
                // is the store that gets serialized with the trials.
                mReportedTestTrials.TestID = mTestDescription.TestID;
            }
        }
        private CTestSummaryInfo mTestDescription = new CTestSummaryInfo();

        private ReportedTestTrialContainer mReportedTestTrials = new ReportedTestTrialContainer();
        /// <label>TrialResults</label>
        public ReportedTestTrialContainer ReportedTestTrials
        {
            get 
            {
                return this.mReportedTestTrials;
            }
            set
            {
                Utils.AssertSerializingReport();
                this.mReportedTestTrials = value;
                // Rebuilds the summary around the new container, since CTrialSummary holds no data
                // of its own.
                mTrialSummary = new CTrialSummary(value);
            }
        }

        /// <summary>
        /// Adds a finished trial straight to the main store, bypassing the current-trial slot.
        /// </summary>
        internal void AccumulateTrialResult(ReportedTestTrial currentTrialResult)
        {
            ReportedTestTrials.AccumulateTrial(currentTrialResult);
        }

        internal ReportedTestTrial CurrentTestTrial
        {
            get
            {
                return this.mCurrentTestTrial;
            }
            set
            {
                // The setter only asserts; the current trial is replaced only by AbortCurrentTrial
                // and FinishCurrentTrial.
                Utils.AssertSerializingReport();
            }
        }

        /// <label>TrialSummary</label>
        public CTrialSummary TrialSummary
        {
            get
            {
                return this.mTrialSummary;
            }
            set
            {
                Utils.AssertSerializingReport();
            }
        }

        private CTrialSummary mTrialSummary;

        public void PreSerialize()
        {
            ReportedTestTrials.PreSerialize();
        }

        /// <summary>
        /// The RPT file system is forward compatible.  To maintain this, distributions of the code have to be made such that older versions
        /// have to be able to load new files.  The newer files can contain new data that is not understood, in which case the older
        /// framework ignored the data.  
        /// 
        /// To simply the look up of this data, the data will be structured differently in upcoming versions.  To preserve backward compatibility,
        /// older items that were serialized will be dynamically rearranged, in this function, back into the format that newer versions
        /// expect.
        /// 
        /// This is just like code that deals with another language, specific localizations, like French or Russian for units, or command line
        /// options.  The legacy data is transformed when read in, into a native format, and operated on, with no special consideration
        /// for how dynamic it must be.
        /// </summary>
        public void PostDeserialize()
        {
            ReportedTestTrials.PostDeserialize();
        }

        internal void OnDeserializedMethod(StreamingContext context)
        {
            AppDebug.Trace("test");
        }

        // tells whether there is an image file for the trial result
        /// <ignore />
        /// <label>HasImages</label>
        public bool HasImages
        {
            get
            {
                return ReportedTestTrials.GetExtremeStoredTrialResult().HasImages;
            }
        }

        // Add a ReportedTestTrial to an existing ReportedTestTrialContainer summary. See NamedControl.Run() for
        // information about why bAppendTrialResults is needed.
        internal ReportedTestTrialItem AddItem(ComplianceStep cstep, Test test, bool bPassed, bool bAppendTrialResults, IResultNotifySink resultNotifySink)
        {
            // Every item is recorded on the in-progress trial; only compliance-result steps also
            // update the trial number and descriptors.
            ReportedTestTrialItem reportedTestTrialItem = CurrentTestTrial.AddItem(cstep);

            if (cstep.IsComplianceResult)
            {
                // test is dereferenced here before the null check below, so a null test fails at
                // this point for compliance-result steps.
                mCurrentTestTrial.TrialNum = test.CurrentTrialNum;
                CopyTestSummaryInfoFrom(cstep);
                if (test != null && test.Hidden)
                {
                    // Hidden is only ever turned on here, never cleared, so one hidden run marks
                    // the whole reported test hidden.
                    IsHidden = true;
                }
            }

            return reportedTestTrialItem;
        }

        internal void AbortCurrentTrial(IResultNotifySink resultNotifySink)
        {
            // Drops the partial trial without accumulating it, so aborted trials never count
            // toward NumTrials or the pass/fail summary.
            mCurrentTestTrial = new ReportedTestTrial();
        }

        internal void FinishCurrentTrial(IResultNotifySink resultNotifySink)
        {
            // Finish the trial before accumulating it so the store sees its final state.
            this.CurrentTestTrial.Finish();

            // transfer the current trial into the main store - (for now, don't have another interrim store.)
            mReportedTestTrials.AccumulateTrial(CurrentTestTrial);

            // Listeners are told after accumulation, so they see the updated counts; the fresh
            // trial is created last so the notified object still reflects the finished one.
            resultNotifySink.ResultAdded(this);
            this.mCurrentTestTrial = new ReportedTestTrial();
        }

        public Test GetTest()
        {
            return mTest;
        }

        /// <summary>
        /// Set information from the test itself for purposes of reporting.
        /// </summary>
        public void CopyTestStaticInfoFrom(Test test)
        {
            // Order matters: SetTest must run first so that TestID reads the live header ID when
            // it is copied into the container.
            mTestDescription.SetTest(test);
            mTest = test;
            mReportedTestTrials.TestID = mTestDescription.TestID;
        }

        /// <summary>
        /// Set information taken from the test as it ran - this includes the current parameter values.
        /// </summary>
        public void CopyTestSummaryInfoFrom(ComplianceStep cstep)
        {
            Evaluator evaluator = Evaluator.Instance;

            // Descriptors are produced with the current evaluator variables substituted, so they
            // capture parameter values as they were when the step ran.
            String testDescriptor = evaluator.SubstituteVars(cstep.GetTestDescriptor(evaluator, cstep));
            String shortTestDescriptor = evaluator.SubstituteVars(cstep.GetShortTestDescriptor(evaluator, cstep));

            mTestDescription.SetDescriptors(testDescriptor, shortTestDescriptor);
        }

        /// <label>IsHidden</label>
        public bool IsHidden;

        public DateTime TestDate;

        /// <label>TrialSummaryTables</label>
        public List<TrialSummaryTable> TrialSummaryTables = new List<TrialSummaryTable>();
        internal void UpdateTrialSummaryTables()
        {
            // The tables are regenerated from scratch, so calling this repeatedly never duplicates
            // them.
            TrialSummaryTables.Clear();
            TrialSummaryTable tbl = TrialSummaryTable.CreateTrialSummaryTable(this);
            tbl.Name = "Overall Summary ";
            // With ViewFilterExtremeNTrials = 5 and 3 trials, this gives "Overall Summary + details
            // of worst 3 trials".
            tbl.Name += string.Format("+ details of worst {0} trials", Math.Min(ComplianceReporter.ViewFilterExtremeNTrials, TrialSummary.NumTrials));
            TrialSummaryTables.Add(tbl);

            IEnumerable<TrialSummaryTable> tbls = TrialSummaryTable.CreateTrialImageSummaryTables(this);

            foreach (TrialSummaryTable t in tbls)
            {
                TrialSummaryTables.Add(t);
            }
        }

        // does a raw item id gets used to get the descriptor.
        public string GetActualDescriptor(int itemId) // does a raw item id gets used to get the descriptor.
        {
            // Before any trial has been accumulated, lookups fall back to the in-progress trial so
            // that item ids resolve during the first run.
            if (mReportedTestTrials.NumTrials == 0)
            {
                return CurrentTestTrial.GetActualDescriptor(itemId);
            }

            return mReportedTestTrials.GetActualDescriptor(itemId);
        }

        /// <label>WillFilesBeSavedForThisTrial</label>
        /// <param name="margin">pass margin to see if the trial would be designated for saving.</param>
        public bool WillFilesBeSavedForThisTrial(double margin)
        {
            return mReportedTestTrials.WillFilesBeSavedForThisTrial(margin);
        }

        /// <summary>
        /// The stored trial with this zero-based number, or a trial that stands for one whose
        /// details were not kept (IsExtremeTrial false).
        /// </summary>
        public ReportedTestTrial GetTrial(long zeroBasedTrialNum)
        {
            foreach (ReportedTestTrial trial in mReportedTestTrials.mWorstTrialResults)
            {
                if (trial.TrialNum == zeroBasedTrialNum)
                    return trial;
            }
            return new ReportedTestTrial(zeroBasedTrialNum, false);
        }

        /// <summary>The statistics hold more than one trial but only one trial is stored.</summary>
        public bool HasMultipleTrialsOnly1Extreme
        {
            get { return mReportedTestTrials.NumTrials > 1 && mReportedTestTrials.NumStoredTrials == 1; }
        }

        public int GetItemId(string actualDescriptor)
        {
            if (mReportedTestTrials.NumTrials == 0)
            {
                return CurrentTestTrial.GetItemId(actualDescriptor);
            }
            return mReportedTestTrials.GetItemId(actualDescriptor);
        }
    } // ReportedTest
} //namespace TestStepLib

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using System.Windows.Forms;
using TestStepLib.Steps;
using TestStepLib.TestPlan;

namespace TestStepLib
{
	public class Test
	{
		/// *************** Public Implementation *********************
        /// Events can be subscribed to for testing state changes and running

        /// True when test in currently in the middle of a multitrial
        /// and in a state where it can resume that operation
        private bool mInMultiTrial = false;

        /// trial number of an executed test
        private long mCurrentTrialNum = 0;

        /// Histogram for storing trial results
        private Histogram mTrialHistogram;

        /// filtered out because of startup config prompt
        private bool mFiltered = false;

        /// Current position in the steplist
        private StepList mStepList = null;

        /// True if the test is being cancelled userside
        private bool mCancelling = false;

        /// Head information for this test
        public TestHeader Header;

        /// These store timestamps related to the running of the test.
        private DateTime mStartTime;
        private TimeSpan mTestTime;

        [XmlArrayItem(typeof(TestStep), ElementName="Step")]
        [XmlArray("Steps")]
        public ArrayList Steps;

        private Evaluator mEvaluator;

        private Hashtable mLastDependsOn = null;
        public bool Filtered
        {
            get { return mFiltered; }
            set { mFiltered = value; }
        }

        private ReportedTest mGetReportedTest()
        {
            return null;
        }
        public void SetLimitVariables()
        {
            ComplianceStep lastStep = GetLastComplianceStep();
            if (null != lastStep)
            {
                lastStep.SetLimitVariables();
            }
        }
        /// <summary>
        /// Hidden tests are not show in the tree view
        /// </summary>
        [XmlIgnore]
        public bool Hidden
        {
            get { if (Header != null && Header.Hidden) return true; else return false; }
        }

        /// <summary>
        /// This method is called when a result is being loaded from the Result Database 
        /// into the Compliance Engine.  Depending on the kind of result being used
        /// we'll set up our local test for operation ranging from a regular result
        /// to a smart trial result. Whatever the settings, the local test will
        /// appear the same to the user when doing the user test flows.
        /// </summary>
        /// <param name="reportedTest"></param>
        public void SyncToResult(ReportedTest reportedTest)
        {
            // The state is taken from the stored trial summary, and the test is then marked as
            // mid-multitrial. This lets a later ContinueMultiTrial append trials after the stored
            // ones instead of starting over.
            this.State = reportedTest.TrialSummary.Pass ? TestState.PASS : TestState.FAIL;

            mInMultiTrial = true;
            // Trial numbers are zero-based, so a summary of 5 trials leaves the current trial at
            // 4. The next increment then lands on 5.
            mCurrentTrialNum = reportedTest.TrialSummary.NumTrials - 1;
        }

        /// <summary>
        /// Returns true if a test has been cancelled
        /// </summary>
        /// <returns></returns>
        public bool IsCancelled()
        {
            return mCancelling;
        }

        /// <summary>
        /// Get a string[] of variables names from the dependsOn string
        /// </summary>
        [XmlIgnore]
        public string[] DependentVariables
        {
            get
            {
                if ((Header != null) && (Header.DependsOn != null))
                {
                    return mEvaluator.SubstituteVars(Header.DependsOn).Split(new char[] { ',' });
                }
                else return null;
            }
        }

        /// <summary>
        /// Reset Cancelation stuff
        /// </summary>
        public void ResetCancelled()
        {
            mCancelling = false;
        }
        /// <summary>
        /// Called to begin running the test
        /// </summary>
        public void StartTest()
        {
            mStartTime = DateTime.Now;
            mCancelling = false;
            // The pre-run state is saved so that CancelTest can put it back. Cancelling then
            // leaves an earlier PASS or FAIL showing rather than TESTING.
            mOldState = this.State;
            this.State = TestState.TESTING;
            // The dependent variables are recorded at start, so NeedsRetest can later compare
            // against the values this run actually used.
            mSnapshotDependsOn();
        }

        private void mSnapshotDependsOn()
        {
            // With no DependsOn there is nothing to track, and the snapshot table is left as it
            // was.
            if (DependentVariables == null) return;
            if (mLastDependsOn == null) mLastDependsOn = new Hashtable();

            foreach (string v in DependentVariables)
            {
                // Existing keys are overwritten because Hashtable.Add throws on a duplicate key.
                // This matters when the same name is listed twice or the test runs again.
                if (mLastDependsOn.Contains(v))
                {
                    mLastDependsOn[v] = Config.GetInstance().GetVariable(v);
                }
                else
                {
                    mLastDependsOn.Add(v, Config.GetInstance().GetVariable(v));
                }
            }
        }

        /// <summary>
        /// Returns true when any dependent variable differs from the last snapshot. It also returns
        /// true when there are dependents but no snapshot yet, meaning the test never started.
        /// </summary>
        private bool mAnyDependentsChanged()
        {
            bool anyChanged = false;
            if (DependentVariables != null)
            {
                if (mLastDependsOn == null)
                {
                    anyChanged = true;
                }
                else
                {
                    foreach (string v in DependentVariables)
                    {
                        // We must check if the value has changed.
                        object o = Config.GetInstance().GetVariable(v);
                        // The static Equals is used, so a variable that now reads null compares
                        // without throwing. A name missing from the snapshot compares against null and
                        // counts as changed.
                        if (!object.Equals(o, mLastDependsOn[v]))
                        {
                            anyChanged = true;
                            // One changed variable is enough to require a retest, so the rest are
                            // not checked.
                            break;
                        }
                    }
                }
            }
            return anyChanged;
        }
        
        public bool NeedsRetest
        {
            get { return mAnyDependentsChanged(); }
        }
        /// <summary>
        /// Get a descriptor for this test. Typically this is generated by a complianceStep
        /// 
        /// </summary>
        [XmlIgnore]
        public string LongTestDescriptor
        {
            get
            {
                // Any failure while building the descriptor is traced and swallowed, and the
                // property then yields null instead of throwing.
                string str = null;
                try
                {
                    TestStep step = GetLastComplianceStep();
                    if (step != null && (typeof(ComplianceStep).IsInstanceOfType(step)))
                    {
                        ComplianceStep cStep = (ComplianceStep)step;
                        str = cStep.GetTestDescriptor(Evaluator, cStep);
                    }
                }
                catch (Exception ex)
                {
                    AppDebug.Trace(ex.Message);
                }
                return str;
            }
        }

		/// <summary>
		/// Returns last step in the steps list or null
		/// </summary>
		/// <returns></returns>
		public ComplianceStep GetLastComplianceStep()
		{
			// Since it is possible to have an if last test 
			// start at the end  of the list of substeps and
			// traverse up, we need to find  the last valid test step
			// too way this out, even if the list shrinks out from
			// under us-which it can easily do.
			int index = Steps.Count - 1;
			// The search walks backward until a step yields a ComplianceStep as its last substep.
			// Steps that yield none are reset as they are passed over. The index is checked on
			// every pass, so an empty list returns null.
			ComplianceStep lastStep = null;
			for (; (null == lastStep) && (0 <= index); index--)
			{
				TestStep step = Steps[index] as TestStep;
				if (null != step)
				{
					lastStep = step.GetLastSubstep() as ComplianceStep;
					if (lastStep == null)
						step.ResetStep();
				}
			}
			return lastStep;
		}

		public TestStep GetLastSubstep()
		{
			// Unlike GetLastComplianceStep, this assumes Steps is not empty. With no steps the
			// indexer throws.
			TestStep last = (TestStep) Steps[Steps.Count - 1];
			return last.GetLastSubstep();
		}

		/// <summary>
		/// Tests can be hidden from the users if they are not implemented (or set to invisible)
		/// </summary>
		public bool Available
		{
			get
			{
                try
                {
                    if (Header != null)
                    {
                        // NOT_IMPLEMENTED is never available. DEVELOPMENT_ONLY is hidden only in
                        // non-release builds when debug is off.
                        if (Header.DevelopmentStatus == TestHeader.DevelStatus.NOT_IMPLEMENTED                         
                            || (AppDebug.ReleaseStatus != AppDebug.ProductReleaseStatus.RELEASED
                                && Header.DevelopmentStatus == TestHeader.DevelStatus.DEVELOPMENT_ONLY
                                && !AppDebug.GetDebug())
                            )
                            return false;
                    }
                    // A missing Availability or EnableCondition means the test is always enabled.
                    if (Header.Availability == null || Header.Availability.EnableCondition == null)
                        return true;
                    else
                    {
                        // Only an exact evaluation result of 1.0 enables the test. Any other
                        // number disables it.
                        return 1.0 == mEvaluator.Evaluate(Header.Availability.EnableCondition);
                    }
                }
                catch (System.Exception e)
                {
                    AppDebug.Trace("Caught exception while determining test availability:\n" + e.Message);
                    // If evaluation fails, the test is still reported as available, so a bad
                    // condition does not hide it.
                    return true;
                }
			}
		}

        /// <summary>
        /// Event used for tests running
        /// </summary>
        public event TestEventHandler OnRunTest;

        /// <summary>
        /// Cancel the test.
        /// Fire CancelTest Event and mark state as cancelled
        /// </summary>
        public void CancelTest()
        {
            CancelTest(false);
        }
        public void CancelTest(bool ContinueNextTest)
        {
            // The time recorded is the elapsed time up to the cancel. The state rolls back to what
            // it was before StartTest, so a cancelled run records no result.
            mTestTime = DateTime.Now.Subtract(mStartTime);            
            mCancelling = true;
            State = mOldState;            
            OnCancelTest(ContinueNextTest);
        }
        /// <summary>
        /// Called when a test has been cancelled through the UserCancelled event
        /// </summary>
        protected void OnCancelTest(bool ContinueNextTest)
        {
            // The event is raised only when there are subscribers. ContinueNextTest tells
            // listeners whether to go on with the following test.
            if (Cancelled != null)
            {
                Cancelled(this, new TestStep.CancelTestEventArgs(ContinueNextTest));
            }
        }
        /// <summary>
        /// Called when a test complete. Need to call this
        /// yourself.
        /// </summary>
        public void EndTest()
        {
            mTestTime = DateTime.Now.Subtract(mStartTime);
            // A run that ended while still TESTING, with no result reported, falls back to
            // UNTESTED. PASS and FAIL are kept.
            if (this.State == TestState.TESTING)
                this.State = TestState.UNTESTED;
        }

        /// <summary>
        /// Returns the amount of time the test ran.
        /// </summary>
        /// <returns></returns>
        public TimeSpan GetTestTime()
        {
            return mTestTime;
        }

        /// <summary>
        /// Called to run a test. Will fire a Run event. The prior stepping of the tests was done through
        /// the use of a BackgroundWorker, but it tended to make too many GUI things difficult, so we went 
        /// back to running in the main UI thread. Because of that, this is woefully plain.
        /// </summary>
        public void FireRunTest()
        {
            if (OnRunTest != null)
                OnRunTest(this, new TestEventArgs(this));
        }

        /// <summary>
        /// This Method is called when a test reports a new result.
        /// </summary>
        /// <param name="sender">The Test object</param>
        /// <param name="e">TestStep.ReportResultArgs has the result and compliance type.</param>

        public void New_Result(object sender, TestStep.ReportResultArgs e)
        {
            if (NewResult != null)
            {          
                // The state is changed only by steps that carry a descriptor or pass limits, so
                // plain steps do not affect pass or fail. Note that && binds tighter than ||.
                if (e.compliancestep.TestDescriptor != null && e.compliancestep.TestDescriptor != "" || e.compliancestep.PassLimits != null)
                {
                    if (e.result)
                    {
                        // FAIL is sticky within a run: a later passing result never overturns an
                        // earlier failure.
                        if (State != TestState.FAIL) State = TestState.PASS;
                    }
                    else
                    {
                        State = TestState.FAIL;
                    }
                }
                // The state is updated only when NewResult has subscribers. With no listener the
                // result is ignored entirely.
                NewResult(sender, e);                
            }
        }

        /// <summary>
        /// This is the expression evaluator that is used for this test. Evaluators are shared between
        /// tests.
        /// </summary>
        [XmlIgnore]
        public Evaluator Evaluator
        {
            get
            {
                return mEvaluator;
            }
            set
            {
                mEvaluator = value;
                // Setting the evaluator also pushes it, the owning test and the header namespace
                // down to every step. Header and Steps must therefore be set first.
                foreach (TestStep s in Steps)
                {
                    s.Namespace = Header.Namespace;
                    s.SetObjRefs(mEvaluator, this);
                }
            }
        }

        /// <summary>
        /// Reset the testing state of the test to UNTESTED
        /// </summary>
        public void Reset()
        {
            mCancelling = false;
            // Reset(false) rebuilds the step cursor without touching the PASS or FAIL state.
            Reset(false);

        }

        public bool InMultiTrial
        {
            get { return mInMultiTrial; }            
        }

        /// <summary>
        /// Returns current trial number
        /// </summary>
        public long CurrentTrialNum
        {
            get { return mCurrentTrialNum; }            
        }

        /// <summary>
        /// Resets Histogram result to starting conditions
        /// and cancels its presence in a MuliTrial. Only has
        /// effect on tests with trialhists
        /// </summary>
        public void ResetMultiTrial()
        {
            mResetTrialResults();
            mInMultiTrial = false;
        }

        /// <summary>
        /// Starts a MultiTrial. Does nothing if already in mMultitrial
        /// </summary>
        public void StartMultiTrial()
        {
            // The guard keeps a restart from wiping the trial count and histogram of a multitrial
            // already in progress.
            if (InMultiTrial == false)
            {
                mResetTrialResults();
                mInMultiTrial = true;
            }
        }

        /// <summary>
        /// True if the object has recorded a FAIL, PASS, or TESTING status. 
        /// This would indicate a ComplianceTest has run or a group has meaningful 
        /// child compliance tests.
        /// </summary>
        public bool HasResult
        {
            get
            {
                return (this.State == TestState.PASS||
                this.State == TestState.FAIL||
                this.State == TestState.TESTING );
            }
        }

        /// <summary>
        /// Resumes a mutitrial. Done to get proper incrementing of trial numbers
        /// when retesting part of a test.
        /// </summary>
        public void ContinueMultiTrial()
        {   
            // If resuming a multitrial we must increment the trial count
            // so results will be saved in the right place
            mInMultiTrial = true;
            // The trial number is bumped only when a prior result exists. This keeps new results
            // from overwriting the last recorded trial, while the very first run stays at trial 0.
            if (HasResult)
            {
                mIncrementTrial();
            }
        }

        private void mIncrementTrial()
        {
            mCurrentTrialNum++;
        }

        private void mResetTrialResults()
        {
            mCurrentTrialNum = 0;
            if (mTrialHistogram != null)
                mTrialHistogram.Clear();
        }

        /// <summary>
        /// Reset the testing state of the test to UNTESTED
        /// </summary>
        public void Reset(bool ChangeTestState)
        {
            try
            {                
                // The state is changed only on request. This lets callers rewind the steps while
                // keeping the displayed result.
                if (ChangeTestState)
                {
                    State = TestState.UNTESTED;
                }
                // Try to set the reference to the step (could be a redocation
                if (mStepList == null)
                {
                    // The StepList is created once and then re-pointed at the current Steps. This
                    // keeps the cursor valid even if the Steps list was replaced.
                    mStepList = new StepList(this.Steps);
                }
                else
                {
                    mStepList.Steps = this.Steps;
                }
                
                mStepList.Reset();
            }
            catch (Exception e)
            {
                // Errors are shown to the user rather than thrown, so the caller proceeds with
                // whatever cursor state resulted.
                AppDebug.ShowException(e, "Error", "");
            }
        }

        /// <summary>
        /// Determine if the current step can be retried. In other words, this should be
        /// a leaf in the heirarchy that failed and has not exhausted its retries.
        /// </summary>
        /// <returns></returns>
        public TestStep CanRetryCurrentStep()
        {
            // These cursor methods assume Reset has run at least once. Before that, mStepList is
            // null.
            return mStepList.CanRetryCurrentStep();
        }
        /// <summary>
        /// Get the current step. Call this first to make sure
        /// that we're in the right place in the steps list
        /// </summary>
        /// <returns></returns>
        public TestStep CurrentStep()
        {
            TestStep tStep = mStepList.GetCurrentSubstep();
            return tStep;
        }
        /// <summary>
        /// Make a step transition. 
        /// </summary>
        /// <param name="LastStep"></param>
        /// <returns></returns>
        public TestStep NextStep(ref bool LastStep)
        {
            // LastStep is cleared first, so the caller only ever sees the flag the StepList sets
            // on this transition.
            LastStep = false;
            TestStep tStep = mStepList.GetNextSubstep(ref LastStep);
            return tStep;
        }

        /// <summary>
        /// Gets the testing state of the test
        /// </summary>
        [XmlIgnore]
        public TestState State
        {
            get
            {
                return mState;
            }
            set
            {                
                // StateChanged fires only on an actual change, so setting the same state twice
                // raises no event.
                if (value != mState)
                {
                    mState = value;
                    if (StateChanged != null)
                        StateChanged(this, new TestStateEventArgs(this, value));
                }
            }
        }

        public event StateHandler StateChanged;
        public override string ToString()
        {
            return Header.Name;
        }
        /// <summary>
        /// Events to make the world go round
        /// </summary>
        /// Fire events
        public void FireNeedUserConfirmation(Object sender, UserConfirmationEventArgs e)
        {
            if (NeedUserConfirmation != null)
                NeedUserConfirmation(this, e);
        }

        /// <summary>
        /// Pass on the status change event that originated in one of our tests
        /// </summary>
        public void FireStatusChanged(TestStep s, string title, string status, string instructions, bool Crunching)
        {
            if (StatusChanged != null)
                StatusChanged(s, new TestStep.StatusEventArgs(s, title, status, instructions, Crunching));
        }
        public void ForwardStatusChange(Object sender, TestStep.StatusEventArgs e)
        {
            if (StatusChanged != null)
                StatusChanged(sender, e);            
        }

        public void FireNewResult(Test t, ComplianceStep cs, bool Result)
        {
            if (NewResult != null)
            {
                NewResult(t, new TestStep.ReportResultArgs(t, cs, Result));
            }
        }
        public void FireNewResult(Object sender, TestStep.ReportResultArgs e)
        {
            if (NewResult != null)
            {
                NewResult(sender, e);                
            }
        }
        public void ForwardReportNewImage(Object sender, TestStep.ReportImageArgs e)
        {
            if (ReportNewImage != null)
            {
                ReportNewImage(sender, e);
            }
        }

        public void ForwardVerifyConnection(Object sender, TestStep.VerifyConnectionEventArgs e)
        {
            if (NeedVerifyConnection != null)
            {
                NeedVerifyConnection(sender, e);
            }
        }

        public ReportedTest GetExistingResult()
        {
            ReportedTest ret;
            TestStep.GetExistingResultEventArgs args = new TestStep.GetExistingResultEventArgs();
            ForwardGetExistingResult(this, args);
            ret = args.Result;

            return ret;
        }

        public void ForwardGetExistingResult(Object sender, TestStep.GetExistingResultEventArgs e)
        {
            if (NeedExistingResult != null)
            {
                NeedExistingResult(sender, e);
            }
        }

        private TestState mOldState = TestState.UNTESTED;
        private TestState mState = TestState.UNTESTED;
        /// <summary>
        /// Message when a test is cancelled
        /// </summary>
        public class UserCancelledTestException : Exception
        {
            public UserCancelledTestException(string failure) : base(failure) 
            { 
                test = null;
                mReason = failure;
                Console.WriteLine(failure);
            }
            /// <summary>
            /// This constructor, like the one below, leaves Reason null. Only the string-only
            /// constructor fills it in.
            /// </summary>
            public UserCancelledTestException(Test t, string str) : base("You have cancelled a Test:\nTest Name:" + str + "\nAborting any remaing tests...") 
			{
                test = t;
                Console.WriteLine(str);
            }

            public UserCancelledTestException(Test t, string str, bool continueNextTest) : base("You have cancelled a Test:\nTest Name:" + str + "\nAborting any remaing tests...")
            {
                test = t;
                ContinueNextTest = continueNextTest;
                Console.WriteLine(str);
            }

            protected UserCancelledTestException(string msg, Exception innerException) : base (msg, innerException)
            {
            }

            public bool ContinueNextTest;

            public Test test;

            private string mReason;

            public string Reason
            {
                get { return mReason; }
            }

        }

        /// <summary>
        /// Message when a test is cancelled
        /// </summary>
        public class AbortTestException : Exception
        {
            public AbortTestException(Test t, string str) : base("Aborting:\nTest Name:" + str + "\nAborting any remaing tests...") 
			{ 
				test = t;
                Console.WriteLine(str);
			}

            public Test test;
        }

        /// <summary>
        /// Exception used to wrap a general exception in a Test.ErrorException
        /// </summary>
        public class WrapperException : Exception
        {
            /// <summary>
            /// The base message includes the inner exception's type name. Message and ToString
            /// still return the inner exception's own text, so an inner exception is required.
            /// </summary>
            public WrapperException(Exception innerException) : base(innerException.GetType().ToString() + ": " + innerException.Message, innerException) {}

            private WrapperException(string str) {}
            private WrapperException() {}

            public override string ToString()
            {
                return this.InnerException.ToString();
            }
            public override string Message
            {
                get
                {
                    return this.InnerException.Message;
                }
            }

        }

        /// <summary>
        /// Exception used to wrap a general exception in a Test.UserCancelledTestException
        /// </summary>
        public class UserCancelledTestWrapperException : UserCancelledTestException
        {
            /// <summary>
            /// Message and ToString delegate to the inner exception, so this needs a non-null inner
            /// exception.
            /// </summary>
            public UserCancelledTestWrapperException(Exception innerException) : base(innerException.GetType().ToString() + ": " + innerException.Message, innerException) { }

            private UserCancelledTestWrapperException(string str) : base(str) { }

            public override string ToString()
            {
                return this.InnerException.ToString();
            }
            public override string Message
            {
                get
                {
                    return this.InnerException.Message;
                }
            }

        }

        /// <summary>
        /// The TestHeader keeps all th information for a test including the compliance settings (pass limits).
        /// </summary>
        public class TestHeader
        {
            public enum DevelStatus
            {
                    DEVELOPMENT_ONLY             // Don't show in nonrelease
                ,   NOT_IMPLEMENTED             // Not implemented yet. Never show in the DEVELOPMENT list tho
                ,   EXPERIMENTAL                // Visible, but indeterminate
                ,   PRE_ALPHA                   // Barely working; probably no default passlimits, etc.
                ,   ALPHA                       // Commands should be correct, but tweaks probably necessary
                ,   BETA                        // Commands are mostly OK
                ,   RELEASED                    // Ready to go
            }

            // Not showen in relase databases
            public DevelStatus DevelopmentStatus = DevelStatus.BETA;

            public string Name = String.Empty;
            public string ShortName = String.Empty; // Used in tree only
            public string Description = String.Empty; // Long descriptive paragraph for the user
            public string Comment = String.Empty; // Abstruse remark for curious testers

            public string Reference = String.Empty; // Specs, etc.
            public string Devices = String.Empty;


            [XmlIgnore]
            public ArrayList Prereqs = new ArrayList(); // References to prereqs like myTest[1,2].prereqs
            [XmlIgnore]
            public ArrayList GroupPrereqs = new ArrayList(); // Links the current test to other tests

            [DefaultValue("")]
            public string DependsOn;

            // Indicates whether this test should use the tag'ed methodologies from the global startup config
            [DefaultValue(false)]
            public bool DisableStartupConfigPrompt = false;

            /// <summary>
            /// This enum stores the type of histograms that are generated for trials.
            /// </summary>
            public enum TrialHistType { NONE, HIST_ACTUAL_VALUE }
            public class TrialHistSettings
            {
                public string HistTitle;
                public TrialHistType HistType = TrialHistType.HIST_ACTUAL_VALUE;
                public bool ReportImage = true;
                public string XAxisTitle = "time (s)";
                public string YAxisTitle = "hits";
            }

            [XmlIgnore]
            public TestOrderSuggestionGroup PermuteGroup;
            
            [XmlArray("CompliancePermutations")]
            [XmlArrayItem("PermuteOneOfN", typeof(string))]
            public ArrayList CompliancePermutations;

            public string DeveloperComments;

            [XmlArray("ExtraData")]
            [XmlArrayItem("ExtraDataItem", typeof(ExtraTestDataItem))]
            public List<ExtraTestDataItem> ExtraData;

            public TestAvailability Availability;

            /// <summary>
            /// This is the value of the namespace attribute from the test plan.
            /// A namespace element will be prepended to all variable names in comparison predicates (Prereqs and TestPlanExclude)
            /// </summary>
            public string Namespace
            {
                get
                {  return mNamespace; }
                set
                {  mNamespace = value; }
            }
            private string mNamespace;

            public int ID;
            public bool Hidden;
            public string Tag;

            /// <summary>
            /// Added test retry feature
            /// </summary>
            public bool AllowRetry = false;
            public string StartingConfigTag;

            [XmlArray("TestPlanExclude")]
            [XmlArrayItem("PermutationPredicate")]
            public PermutationPredicate[] TestPlanExclude = null;

            [XmlIgnore]
            public bool Experimental
            {
                get
                {
                    switch (DevelopmentStatus)
                    {
                        case DevelStatus.EXPERIMENTAL:
                        case DevelStatus.PRE_ALPHA:
                        case DevelStatus.ALPHA:
                            return true;

                        case DevelStatus.DEVELOPMENT_ONLY:
                        case DevelStatus.NOT_IMPLEMENTED:
                        case DevelStatus.BETA:
                        case DevelStatus.RELEASED:
                            return false;

                        default: 
                            // Any DevelStatus value added later must be listed here, or this
                            // property throws for it.
                            throw new Exception("Development Status not handled here");
                    }
                }
            }

            /// <summary>
            /// Return a textual reason for the unavailability of a test
            /// </summary>
            public string DisableReason
            {
                get
                {
                    if (DevelStatus.NOT_IMPLEMENTED == DevelopmentStatus)
                        return "Not Implemented";
                    else if (null != Availability && null != Availability.DisableReason)
                        return Availability.DisableReason;
                    else
                        return "This test is currently not available";
                }
            }

            /// <summary>
            /// Return a copy of this testheader
            /// </summary>
            /// <returns></returns>
            public TestHeader Clone()
            {
                TestHeader temp = new TestHeader();
                temp.AllowRetry = AllowRetry;
                // Availability, Prereqs and ExtraData items differ in how they are copied.
                // ExtraData entries are copied one by one, while Availability and the Prereqs list
                // are shared with the original. ExtraData must not be null here.
                temp.Availability = Availability;
                temp.Comment = Comment;
                temp.Description = Description;
                temp.DeveloperComments = DeveloperComments;
                temp.DevelopmentStatus = DevelopmentStatus;
                temp.DisableStartupConfigPrompt = DisableStartupConfigPrompt;
                temp.ExtraData = new List<ExtraTestDataItem>();
                foreach(ExtraTestDataItem item in ExtraData)
                {
                    temp.ExtraData.Add(new ExtraTestDataItem(item.Name, item.Value));
                }
                temp.Hidden = Hidden;
                temp.ID = ID;
                temp.Namespace = Namespace;
                temp.Name = Name;
                temp.Prereqs = Prereqs;
                temp.Reference = Reference;
                temp.StartingConfigTag = StartingConfigTag;
                temp.Tag = Tag;
                // These setters reparse the strings into fresh lists, which replaces the shared
                // Prereqs reference assigned above.
                temp.TestPrereqs = TestPrereqs;
                temp.GroupTestPrereqs = GroupTestPrereqs;
                return temp;
            }

            /// <summary>
            /// Add an extra data item
            /// </summary>
            /// <param name="name"></param>
            /// <param name="value"></param>
            public void AddExtraData(string name, string value)
            {
                bool existing = false;
                foreach(ExtraTestDataItem item in ExtraData)
                {
                    // Every entry whose name matches is updated. The loop does not stop at the
                    // first, so duplicate names all receive the new value.
                    if (item.Name.Equals(name))
                    {
                        existing = true;
                        item.Value = value;
                    }
                }
                if (false == existing)
                {
                    ExtraData.Add(new ExtraTestDataItem(name, value));
                }
            }             
           
            /// <summary>
            /// Returns the short name or if not there, the long name.
            /// </summary>
            [XmlIgnore]
            public string TreeName
            {
                get
                {
                    if (ShortName != null && ShortName != string.Empty)
                        return ShortName;
                    else
                        return Name;
                }
            }

            /// <summary>
            /// Prereqs in comma delimited string format
            /// </summary>
            public string TestPrereqs
            {
                get
                {
                    return mGetPrereqString();
                }
                set
                {
                    UpdatePrereqs(value);
                }
            }

            private string mGetPrereqString()
            {
                // Produces a string such as "1,2,5" from the list, and an empty string for an
                // empty list.
                string str = "";
                for (int i = 0; i < Prereqs.Count; i++)
                {
                    str += Prereqs[i];
                    if (i < Prereqs.Count - 1)
                        str += ",";
                }
                return str;
            }

            private string mGetGroupPrereqString()
            {
                string str = "";
                for (int i = 0; i < GroupPrereqs.Count; i++)
                {
                    str += GroupPrereqs[i];
                    if (i < GroupPrereqs.Count - 1)
                        str += ",";
                }
                return str;
            }

            public void UpdatePrereqs(String prereqstr)
            {
                Prereqs.Clear();
                // Empty pieces are skipped, so "" or "1,,2" are accepted. A non-integer piece
                // makes Int32.Parse throw, and this happens after the list was already cleared. A
                // null string throws on Split.
                string[] sarray = prereqstr.Split(new char[] { ',' });
                foreach (string s in sarray)
                {
                    if (s != "")
                    {
                        int n = Int32.Parse(s);
                        Prereqs.Add(n);
                    }
                }
            }

            public void UpdateGroupPrereqs(String prereqstr)
            {
                GroupPrereqs.Clear();
                string[] sarray = prereqstr.Split(new char[] { ',' });
                foreach (string s in sarray)
                {
                    if (s != "")
                    {
                        int n = Int32.Parse(s);
                        GroupPrereqs.Add(n);
                    }
                }
            }

            /// <summary>
            /// Deal with setting group prereqs in string form
            /// </summary>
            public string GroupTestPrereqs
            {
                get
                {
                    return mGetGroupPrereqString();
                }
                set
                {
                    UpdateGroupPrereqs(value);
                }
            }

        }

        public class ExtraTestDataItem
        {
            [XmlAttribute("Name")]
            public string Name;

            [XmlAttribute("Value")]
            public string Value;

            public ExtraTestDataItem(string name, string val)
            {
                Name = name;
                Value = val;
            }
            public ExtraTestDataItem() { }
        }

        public class TestAvailability
        {
            public string EnableCondition;
            public string DisableReason = "This Test currently not available";
        }

        public class UserConfirmationEventArgs : EventArgs
        {
            private bool mAllowNext = false;
            public bool AllowNext
            {
                get { return mAllowNext; }
                set { mAllowNext = value; }
            }

            public UserConfirmationEventArgs(bool allowNext)
            {
                mAllowNext = allowNext;
            }
        }

        /// <summary>
        /// Event args for a Run Test events
        /// </summary>
        public class TestEventArgs : EventArgs
        {
            public Test test;
            public TestEventArgs(Test t)
            {
                test = t;
            }
        }

        public class TestStateEventArgs : EventArgs
        {
            public Test test;
            public Test.TestState state;
            public TestStateEventArgs(Test t, Test.TestState s)
            {
                test = t;
                state = s;
            }
        }

        /// <summary>
        /// Possible states a test can be in.
        /// </summary>
        public enum TestState
        {
            /// <summary>
            /// These values are ordered, so code that compares or persists them by number depends
            /// on this order.
            /// </summary>
            FAIL,
            PASS,
            UNTESTED,
            TESTING
        }

        /// <summary>
        /// Delegates used to make StateHandler and Run Events
        /// </summary>
        public delegate void StateHandler(object sender, TestStateEventArgs e);
        public delegate void TestEventHandler(object sender, TestEventArgs e);
        public delegate void UserConfirmationEventHandler(object sender, UserConfirmationEventArgs e);

#region Events
        public event UserConfirmationEventHandler NeedUserConfirmation;
        public event TestStep.StatusHandler StatusChanged;
        public event TestStep.CancelTestHandler Cancelled;
        public event TestStep.ReportResultHandler NewResult;
        public event TestStep.ReportImageHandler ReportNewImage;
        public event TestStep.VerifyConnectionHandler NeedVerifyConnection;
        public event TestStep.GetWizardFormHandler NeedWizardForm;
        public event TestStep.GetExistingResultHandler NeedExistingResult;
#endregion

        public System.Windows.Forms.Form GetWizardForm()
        {
            TestStep.GetWizardFormArgs args = new TestStep.GetWizardFormArgs();

            if (NeedWizardForm != null)
            {
                NeedWizardForm(this, args);
            }

            // This is null when no handler supplies a form.
            return args.WizardForm;
        }

                 
    }
}
